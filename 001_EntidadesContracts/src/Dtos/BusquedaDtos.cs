/*
 * Defines input and result types for a paged search over the entity named by the Entidad string,
 * plus a company-only sincronizar input.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// The optional filters are nullable (DateTime?, int?), so an unset filter can be told apart
    /// from 0 or DateTime.MinValue. Pagina and RegistrosPagina are plain ints and default to 0.
    /// </summary>
    public class BusquedaPaginadaSeguraInputDto
    {
        public string Entidad { get; set; }
        public int Codempresa { get; set; }
        public int Pagina { get; set; }
        public int RegistrosPagina { get; set; }
        public DateTime? Fecha { get; set; }
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public string Texto { get; set; }
        public string Codproveedor { get; set; }
        public string Tipodoc { get; set; }
        public string Tipodocaso { get; set; }
        public int? Numero { get; set; }
        public int? Numerodocaso { get; set; }
        public string Numerocomp { get; set; }
        public string Numerocontrol { get; set; }
        public int? Codigo { get; set; }
    }

    /// <summary>
    /// TotalPaginas travels beside Tabla rather than inside it.
    /// </summary>
    public class BusquedaPaginadaSeguraResultDto
    {
        public GalvefenTablaDto Tabla { get; set; }
        public int TotalPaginas { get; set; }
    }

    public class BusquedaTransaccionConsultaDto
    {
    }

    public class BusquedaTransaccionConteoDto
    {
    }

    public class BusquedaTransaccionEstadoIndiceDto
    {
    }

    public class BusquedaTransaccionPaginaDto
    {
    }

    public class BusquedaTransaccionSincronizacionDto
    {
    }

    public class BusquedaTransaccionSincronizarDto
    {
        public int Codempresa { get; set; }
    }
}
