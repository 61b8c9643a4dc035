/*
 * Defines a lead's read shape and the input for converting it into an opportunity. The lead
 * exposes VersionActual and a nullable CrmOportunidadConvertidaId. The conversion input carries
 * VersionEsperada with the new opportunity's title, value and optional expected close date.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public sealed class CrmLeadDto
    {
        public Guid CrmLeadId { get; set; }

        public int CodEmpresa { get; set; }

        public Guid? CrmCuentaId { get; set; }

        public string Nombre { get; set; }

        public string Empresa { get; set; }

        public string Correo { get; set; }

        public string Telefono { get; set; }

        public string Identificacion { get; set; }

        public string Fuente { get; set; }

        public string Campania { get; set; }

        public string Estado { get; set; }

        public string UsuarioResponsable { get; set; }

        public DateTime? ProximaAccionUtc { get; set; }

        public Guid? CrmOportunidadConvertidaId { get; set; }

        public int VersionActual { get; set; }

        public DateTime FechaModificacionUtc { get; set; }
    }

    public sealed class CrmLeadConvertirInputDto
    {
        public int CodEmpresa { get; set; }

        public int VersionEsperada { get; set; }

        public string TituloOportunidad { get; set; }

        /// <summary>
        /// ValorEstimado is a non-nullable decimal, so an unset value arrives as 0 rather than
        /// null.
        /// </summary>
        public decimal ValorEstimado { get; set; }

        public DateTime? FechaCierreEsperada { get; set; }
    }
}
