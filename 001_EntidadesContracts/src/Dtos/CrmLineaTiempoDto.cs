using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Una entrada de la línea de tiempo de un cliente. Los campos de
    /// referencia (Entidad*, Documento*, Crm*, Correo*, Chat*) permiten que
    /// cada entrada sea s un enlace a la página de detalle correspondiente;
    /// solo se llenan los que aplican según la fuente y los derechos del
    /// usuario.
    /// </summary>
    public sealed class CrmLineaTiempoItemDto
    {
        public DateTime FechaUtc { get; set; }

        public bool SoloFecha { get; set; }

        public string Categoria { get; set; } = "";

        public string Tipo { get; set; } = "";

        public string Titulo { get; set; } = "";

        public string Detalle { get; set; } = "";

        public string Estado { get; set; } = "";

        public string Usuario { get; set; } = "";

        /// <summary>Monto comercial; nulo si el usuario no tiene el Ver por CRM+.</summary>
        public decimal? Monto { get; set; }

        public Guid? EntidadId { get; set; }

        public string EntidadTipo { get; set; } = "";

        public int? DocumentoId { get; set; }

        public string DocumentoTipo { get; set; } = "";

        public Guid? CrmActividadId { get; set; }

        public long? CorreoSolicitudId { get; set; }

        public string ChatMensajeId { get; set; } = "";

        public string ChatThreadId { get; set; } = "";

        public string ChatConvId { get; set; } = "";

        public int? CodFichaReparacion { get; set; }
    }

    public sealed class CrmLineaTiempoDto
    {
        public Guid? CrmCuentaId { get; set; }

        public string CodCliente { get; set; } = "";

        public DateTime Desde { get; set; }

        public DateTime Hasta { get; set; }

        public int Pagina { get; set; }

        public int TamanoPagina { get; set; }

        public int TotalItems { get; set; }

        public bool HayMas { get; set; }

        public bool PuedeVerMontos { get; set; }

        public List<CrmLineaTiempoItemDto> Items { get; set; } = new List<CrmLineaTiempoItemDto>();
    }
}
