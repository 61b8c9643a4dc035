using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Caso de anomalía contable para el tablero de revisión.
    /// </summary>
    public class AnomaliaContableCasoDto
    {
        public int Numerocomprobante { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public DateTime? Fecha { get; set; }
        public string Tipo { get; set; } = "";
        public string TipoDescripcion { get; set; } = "";
        /// <summary>BLOQUEO | ALTO | MEDIO.</summary>
        public string Severidad { get; set; } = "";
        public string Origen { get; set; } = "";
        public long? Nroorigen { get; set; }
        public string Codcuenta { get; set; } = "";
        public string CuentaDescripcion { get; set; } = "";
        public decimal Monto { get; set; }
        public string Referencia { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Motivo { get; set; } = "";
        /// <summary>Estado COMPUTADO: PENDIENTE | CONFIRMADO_SIN_HUELLA | CONFIRMADO_VIGENTE | REANALIZAR.</summary>
        public string EstadoRevision { get; set; } = "";
        /// <summary>Estado vivo de la revisión: ABIERTA | RESUELTA | DESCARTADA.</summary>
        public string RevisionEstado { get; set; } = "";
        public string RevisionUsuario { get; set; } = "";
        /// <summary>Huella vigente al confirmar (si RESUELTA).</summary>
        public int? Huella { get; set; }
        public DateTime? RevisionFecha { get; set; }
        public decimal? MontoVisto { get; set; }
        public string RevisionComentario { get; set; } = "";
    }
}
