using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Un hilo del expediente: un conversación de chat CRM o una solicitud de correo.
    /// </summary>
    public sealed class CrmExpedienteHiloDto
    {
        public string TipoOperacion { get; set; } = "";

        public string OrigenId { get; set; } = "";

        public string NumeroVisible { get; set; } = "";

        public string Titulo { get; set; } = "";

        public string Estado { get; set; } = "";

        public string ThreadId { get; set; } = "";

        public string UltimoRemitente { get; set; } = "";

        public int Mensajes { get; set; }

        public DateTime? UltimoMensajeUtc { get; set; }
    }

    public sealed class CrmExpedienteDto
    {
        public int CodEmpresa { get; set; }

        public Guid? CrmCuentaId { get; set; }

        public string CodCliente { get; set; } = "";

        public string Nombre { get; set; } = "";

        public List<CrmExpedienteHiloDto> Hilos { get; set; } = new List<CrmExpedienteHiloDto>();
    }

    /// <summary>
    /// Crear una actividad (seguimiento) desde un mensaje del expediente, de
    /// forma que un correo o chat pueda convertirse directamente en un
    /// pendiente del agente.
    /// </summary>
    public sealed class CrmActividadDesdeMensajeInputDto
    {
        public int CodEmpresa { get; set; }

        public string ChatMensajeId { get; set; } = "";

        public string ChatThreadId { get; set; } = "";

        public string Tipo { get; set; } = "SEGUIMIENTO";

        public string Asunto { get; set; } = "";

        public string Detalle { get; set; } = "";

        public byte Prioridad { get; set; } = 3;

        public DateTime? FechaProgramadaUtc { get; set; }

        public string UsuarioResponsable { get; set; } = "";
    }
}
