/*
 * Contracts for a general income and expense listing. A filter with date range, route, branch and
 * paging goes in. A listing comes back with one page of rows, a list of totals, overall counts of
 * rows, voided entries and transfers, and the page and size used. The catalogs type supplies the
 * route and branch options that fill the filter.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class IngresosEgresosGeneralFiltroDto
    {
        public int Codempresa { get; set; }

        /// <summary>
        /// Both date bounds are nullable, so either bound can be absent from a request.
        /// </summary>
        public DateTime? FechaDesde { get; set; }

        public DateTime? FechaHasta { get; set; }

        public bool IncluirAnulados { get; set; }

        /// <summary>
        /// Defaults to "TODAS"; Codruta and Codsucursal both default to empty strings.
        /// </summary>
        public string ModoRuta { get; set; } = "TODAS";

        public string Codruta { get; set; } = "";

        public string Codsucursal { get; set; } = "";

        /// <summary>
        /// Third-party funds and transfers are included unless the caller turns them off, while
        /// voided entries start excluded because a bool defaults to false.
        /// </summary>
        public bool IncluirFondosTerceros { get; set; } = true;

        public bool IncluirTraslados { get; set; } = true;

        /// <summary>
        /// Paging defaults to page 1 with 50 rows per page.
        /// </summary>
        public int Pagina { get; set; } = 1;

        public int Tamano { get; set; } = 50;
    }

    public class IngresosEgresosGeneralFilaDto
    {
        public string? Fecha { get; set; }
        public string? Origen { get; set; }
        public string? ClaveMovimiento { get; set; }
        public string? TipoEfecto { get; set; }
        /// <summary>
        /// Amounts travel as strings, not numbers, both in rows and in totals.
        /// </summary>
        public string Ingresos { get; set; }
        public string Egresos { get; set; }
        public string Monto { get; set; }
        public string Moneda { get; set; }
        public string? Documento { get; set; }
        public string? Descripcion { get; set; }
        public string? Codruta { get; set; }
        public string? Ruta { get; set; }
        public string? EstadoRuta { get; set; }
        public string Codsucursal { get; set; }
        public string? Sucursal { get; set; }
        public bool Anulado { get; set; }
        public bool FondosTerceros { get; set; }
        public string? Referencia { get; set; }
    }

    /// <summary>
    /// Each total carries its own Moneda and row count in Filas, and Totales is a list, so several
    /// currencies can each get separate totals.
    /// </summary>
    public class IngresosEgresosGeneralTotalDto
    {
        public string Moneda { get; set; }
        public string TotalIngresos { get; set; }
        public string TotalEgresos { get; set; }
        public string Neto { get; set; }
        public string IngresosFondosTerceros { get; set; }
        public string EgresosFondosTerceros { get; set; }
        public int Filas { get; set; }
    }

    public class IngresosEgresosGeneralListadoDto
    {
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public List<IngresosEgresosGeneralFilaDto> Filas { get; set; } = new();
        public List<IngresosEgresosGeneralTotalDto> Totales { get; set; } = new();
        public int TotalFilas { get; set; }
        public int TotalPaginas { get; set; }
        public int Pagina { get; set; }
        public int Tamano { get; set; }
        public int Anulados { get; set; }
        public int Traslados { get; set; }
    }

    public class IngresosEgresosGeneralOpcionDto
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string? Estado { get; set; }
    }

    public class IngresosEgresosGeneralCatalogosDto
    {
        public List<IngresosEgresosGeneralOpcionDto> Rutas { get; set; } = new();
        public List<IngresosEgresosGeneralOpcionDto> Sucursales { get; set; } = new();
        public bool TodasLasSucursales { get; set; }
    }
}
