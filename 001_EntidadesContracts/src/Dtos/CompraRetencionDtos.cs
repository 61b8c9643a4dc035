using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input de la emisión server-side de la retención de compra. Todo el control
    /// (validación, escritura retención+fiscal, anticipo, contabilización+asiento y NC interna)
    /// ocurre server-side en UNA transacción.
    /// </summary>
    public class CompraRetencionEmitirInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>Compra que se está reteniendo</summary>
        public int Codcompra { get; set; }
        /// <summary>Número de retención</summary>
        public int Numero { get; set; }
        /// <summary>Fecha de la retención = fechaSustento de la compra en edición</summary>
        public DateTime Fecha { get; set; }
        /// <summary>Tipo documento de retención (usualmente FACT).</summary>
        public string Tipodoc { get; set; } = "FACT";
        public string SerieFiscal { get; set; } = "";
        public string NroRetencion { get; set; } = "";
        public string NroAutorizacion { get; set; } = "";
        public string ClaveAcceso { get; set; } = "";
        /// <summary>Descripción del documento de retención</summary>
        public string Descripcion { get; set; } = "";
        public List<CompraRetencionLineaDto> Lineas { get; set; } = new List<CompraRetencionLineaDto>();
        /// <summary>Usuario que emite la retención.</summary>
        public string Usuario { get; set; } = "";
        /// <summary>True si ya se confirmó el override del período cerrado.</summary>
        public bool AutorizaPeriodoCerrado { get; set; } = false;
        /// <summary>Decisión del usuario ante una diferencia (override, ajuste a cuenta de diferencia, o cancelar).</summary>
        public RetencionpDecisionDiferenciaDto DecisionDiferencia { get; set; }
        /// <summary>Key estable por intento (trazabilidad).</summary>
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Resultado de la emisión server-side de la retención de compra.
    /// </summary>
    public class CompraRetencionEmitirResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; } = "";
        /// <summary>Paso que falló durante la emisión.</summary>
        public string PasoQueFallo { get; set; } = "";
        public string Code { get; set; } = "";
        public int CodRetencion { get; set; }
        public string NroRetencion { get; set; } = "";
        public decimal TotalRetenido { get; set; }
        public string ClaveAcceso { get; set; } = "";
        /// <summary>Serie fiscal definitiva que se grabó.</summary>
        public string SerieFiscal { get; set; } = "";
        public bool GeneroNotaCredito { get; set; }
        public int NotaCreditoNumero { get; set; }
        public string NotaCreditoTipodoc { get; set; } = "";
        public long PendienteContabilizacionId { get; set; } // 0 = no quedó pendiente
        public decimal SaldoCompraFinal { get; set; }
        public List<string> Avisos { get; set; } = new List<string>();
    }

    /// <summary>Agrupa los datos que el formulario de retención de compra lee antes de la emisión:
    /// conceptos, series, y el estado del anticipo y de la solicitud de permiso.</summary>
    public class CompraRetencionPreparacionDto
    {
        /// <summary>Conceptos de retención.</summary>
        public List<CompraRetencionConceptoDto> Conceptos { get; set; } = new List<CompraRetencionConceptoDto>();
        public List<SerieCboDto> Series { get; set; } = new List<SerieCboDto>();
        public bool PuedeNotaCreditoInterna { get; set; }
        /// <summary>True si hay una solicitud PENDIENTE vigente del usuario.</summary>
        public bool SolicitudPermisoPendiente { get; set; }
        /// <summary>Read-only informativo (NO autoriza ni pre-valida la emisión).</summary>
        public bool SolicitudPermisoDisponible { get; set; }
        /// <summary>Cuenta del anticipo de proveedor para la empresa.</summary>
        public string CuentaAnticipoProveedor { get; set; } = "";
        public string CuentaAnticipoDescripcion { get; set; } = "";
    }

    /// <summary>Una cuenta del catálogo (PUC).</summary>
    public class CompraRetencionCuentaDto
    {
        public string Codcuenta { get; set; } = "";
        public string Descripcion { get; set; } = "";
    }

    /// <summary>Input de la escritura idempotente de la cuenta de anticipo de proveedor para la empresa.</summary>
    public class CompraRetencionCuentaAnticipoInputDto
    {
        public int Codempresa { get; set; }
        public string Codcuenta { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>Resultado de la escritura de la cuenta de anticipo de proveedor.</summary>
    public class CompraRetencionCuentaAnticipoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; } = "";
        public string Code { get; set; } = "";
        public string Codcuenta { get; set; } = "";
        public string Descripcion { get; set; } = "";
    }

    /// <summary>Input de la solicitud server-side de autorización por período cerrado.</summary>
    public class CompraRetencionSolicitudPermisoInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>Excedente del gasto sobre el promedio (informativo, arma el mensaje de aprobación).</summary>
        public decimal Excedente { get; set; }
        public string Motivo { get; set; } = "";
        public string Documento { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>Resultado de la solicitud de autorización.</summary>
    public class CompraRetencionSolicitudPermisoResultDto
    {
        public bool Success { get; set; }
        public bool Retryable { get; set; }
        public long IdSolicitud { get; set; }
        public string Error { get; set; } = "";
        public string Code { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
        public string TraceId { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
        /// <summary>Mensaje para el resumen visible del botón.</summary>
        public string Mensaje { get; set; } = "";
    }

    /// <summary>Input de la vista previa sin efectos secundarios del asiento de la retención de compra
    /// (sin contabilizar).</summary>
    public class CompraRetencionVistaPreviaInputDto
    {
        public int Codempresa { get; set; }
        public string Codproveedor { get; set; } = "";
        public string TipodocSustento { get; set; } = "";
        public string NumeroSustento { get; set; } = "";
        public DateTime FechaSustento { get; set; }
        public string SerieFiscal { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public List<CompraRetencionLineaDto> Lineas { get; set; } = new List<CompraRetencionLineaDto>();
    }

    public class CompraRetencionConceptoDto
    {
    }

    public class CompraRetencionContextoDto
    {
    }

    public class CompraRetencionDetalleInputDto
    {
    }

    public class CompraRetencionInputDto
    {
    }

    public class CompraRetencionLineaDto
    {
        public string Codconcepto { get; set; }
        public decimal MontoObjeto { get; set; }
        public decimal PorcRetenido { get; set; }
        public decimal MontoRetenido { get; set; }
    }
}
