/*
 * Shapes for the route journal listing. A filter with date range, route, inclusion flags and
 * paging goes in. A listing comes back with detail rows, per-route totals, ventanilla rows, and
 * paging and count summaries. Amounts and dates in the output rows are strings rather than numeric
 * or DateTime types. RutaDiarioCatalogosDto carries a list of route options.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Diario de ruta
    public class RutaDiarioFiltroDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Both dates are nullable, so either end of the range can be left unset.
        /// </summary>
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        /// <summary>
        /// Codruta defaults to an empty string rather than null.
        /// </summary>
        public string Codruta { get; set; } = "";
        public bool IncluirAnulados { get; set; }
        public bool IncluirTraslados { get; set; }
        /// <summary>
        /// Paging starts at page 1 with 200 rows per page unless the caller overrides them.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int Tamano { get; set; } = 200;
    }
    public class RutaDiarioFilaDto
    {
        public string Fecha { get; set; }
        public string Codruta { get; set; }
        public string Ruta { get; set; }
        public string Tabla { get; set; }
        public int Codmovimiento { get; set; }
        public string TipoEfecto { get; set; }
        /// <summary>
        /// Ingresos, Egresos and Monto are strings, so totaling them requires parsing first.
        /// </summary>
        public string Ingresos { get; set; }
        public string Egresos { get; set; }
        public string Monto { get; set; }
        public string FormaPago { get; set; }
        public string Documento { get; set; }
        public string Comentario { get; set; }
        public string Codagente { get; set; }
        public string Agente { get; set; }
        public string RutaAgente { get; set; }
        public bool AgenteOtraRuta { get; set; }
        public string Codsucursal { get; set; }
        public bool Anulado { get; set; }
    }
    public class RutaDiarioTotalDto
    {
        public string Codruta { get; set; }
        public string Ruta { get; set; }
        public string Fecha { get; set; }
        public string Ingresos { get; set; }
        public string Egresos { get; set; }
        public string Neto { get; set; }
        /// <summary>
        /// The two Cobrado fields are separate strings next to Neto; nothing here combines them.
        /// </summary>
        public string CobradoAgentesOtrasRutas { get; set; }
        public string CobradoPorOtrasRutas { get; set; }
    }
    public class RutaDiarioVentanillaDto
    {
        public string Fecha { get; set; }
        public int IdCierre { get; set; }
        public string FechaCaja { get; set; }
        public string Codsucursal { get; set; }
        public string Sucursal { get; set; }
        public string Codcaja { get; set; }
        public string Caja { get; set; }
        public string Estado { get; set; }
        public int Ventas { get; set; }
        public string Efectivo { get; set; }
        public string EfectivoApiConect { get; set; }
        public string EfectivoWeb { get; set; }
        public string Comentario { get; set; }
        public string Tipo { get; set; }
        public string Cajero { get; set; }
        public string Remesas { get; set; }
        public string Ingresos { get; set; }
        public string Depositado { get; set; }
        public string Faltante { get; set; }
        public string Sobrante { get; set; }
        /// <summary>
        /// NumeroSobre is the only nullable number in this row, so a row may carry no envelope
        /// number.
        /// </summary>
        public int? NumeroSobre { get; set; }
        public string Papeleta { get; set; }
    }
    public class RutaDiarioListadoDto
    {
        /// <summary>
        /// The three lists start empty, so a result with no rows still has non-null collections.
        /// </summary>
        public List<RutaDiarioFilaDto> Filas { get; set; } = new List<RutaDiarioFilaDto>();
        public List<RutaDiarioTotalDto> Totales { get; set; } = new List<RutaDiarioTotalDto>();
        public List<RutaDiarioVentanillaDto> Ventanilla { get; set; } = new List<RutaDiarioVentanillaDto>();
        public int TotalFilas { get; set; }
        public int TotalPaginas { get; set; }
        public int Pagina { get; set; }
        public int Tamano { get; set; }
        public int Anulados { get; set; }
        public int Traslados { get; set; }
        /// <summary>
        /// TotalVentanilla is a string, while CierresVentanilla is an int count.
        /// </summary>
        public string TotalVentanilla { get; set; }
        public int CierresVentanilla { get; set; }
    }
    public class RutaDiarioCatalogosDto
    {
        /// <summary>
        /// Reuses IngresosEgresosGeneralOpcionDto for routes instead of a route-specific type, and
        /// starts empty.
        /// </summary>
        public List<IngresosEgresosGeneralOpcionDto> Rutas { get; set; } = new List<IngresosEgresosGeneralOpcionDto>();
    }
}
