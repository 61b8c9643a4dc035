/*
 * Activity-log shapes for several operations: a full activity row, an untyped table, a paged query
 * with its filter, rows and page envelope, and inputs for adding an activity and for listing by
 * user and dates. The paged request supplies company, date range, user, document type, page number
 * and page size. The response carries the rows, plus the global count and page total once. The
 * lowercase classes share one field layout, while the paged ones use PascalCase names and decimal
 * totals instead of double.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ActividadesDto
    {
        public int codempresa { get; set; }
        public string usuario { get; set; } = string.Empty;
        public string tipodoc { get; set; } = string.Empty;
        public int numero { get; set; }
        public string accion { get; set; } = string.Empty;
        public string detalles { get; set; } = string.Empty;
        public double total { get; set; }
        public DateTime fechainc { get; set; }
        public string pc { get; set; } = string.Empty;
        /// <summary>
        /// Only this row shape has Top1Found and fechainc; the add inputs below have neither.
        /// </summary>
        public bool Top1Found { get; set; }
    }

    /// <summary>Resultado tabular del árbol de actividades.</summary>
    public class ActividadesTablaDto
    {
        /// <summary>
        /// Cells are untyped nullable objects, and nothing here ties each row's length to Columnas,
        /// so producers and readers must keep positions aligned.
        /// </summary>
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object?>> Filas { get; set; } = new List<List<object?>>();
    }

    /// <summary>Parámetros de la consulta paginada del árbol de actividades.</summary>
    public sealed class ActividadesConsultaDto
    {
        public int Codempresa { get; set; }
        public System.DateTime FechaInicio { get; set; }
        public System.DateTime FechaFin { get; set; }
        public string Usuario { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        /// <summary>
        /// Paging starts at page 1 with 100 rows per page unless the caller sets other values;
        /// neither value is range-checked in this type.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
    }

    /// <summary>Fila materializada de la consulta paginada; el total global viaja una sola vez en
    /// <see cref="ActividadesPaginadoDto"/> y no se repite en cada fila.</summary>
    public sealed class ActividadesConsultaFilaDto
    {
        public int Numero { get; set; }
        /// <summary>
        /// Decimal here, while ActividadesDto.total is double, so copying between the two needs a
        /// conversion.
        /// </summary>
        public decimal Total { get; set; }
        public System.DateTime FechaInc { get; set; }
        public string Usuario { get; set; } = "";
        public string Pc { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Accion { get; set; } = "";
        public string Detalles { get; set; } = "";
    }

    /// <summary>Respuesta paginada del árbol de actividades.</summary>
    public sealed class ActividadesPaginadoDto
    {
        public System.Collections.Generic.List<ActividadesConsultaFilaDto> Items { get; set; } = new();
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        /// <summary>
        /// Declared long, unlike the int page fields, so it can hold counts beyond the int range.
        /// </summary>
        public long TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
    }

    /// <summary>
    /// Same fields as ActividadesDto minus fechainc and Top1Found; this shape has no date field for
    /// the caller to fill.
    /// </summary>
    public class ActividadesAgregarInputDto
    {
        public int codempresa { get; set; }
        public string usuario { get; set; } = string.Empty;
        public string tipodoc { get; set; } = string.Empty;
        public int numero { get; set; }
        public string accion { get; set; } = string.Empty;
        public string detalles { get; set; } = string.Empty;
        public double total { get; set; }
        public string pc { get; set; } = string.Empty;
    }

    /// <summary>
    /// Entrada del procedimiento que agrega una actividad.
    /// </summary>
    public class ActividadesAgregarProcedureInputDto
    {
        public int codempresa { get; set; }
        public string usuario { get; set; } = string.Empty;
        public string tipodoc { get; set; } = string.Empty;
        public int numero { get; set; }
        public string accion { get; set; } = string.Empty;
        public string detalles { get; set; } = string.Empty;
        public double total { get; set; }
        /// <summary>
        /// Only difference from ActividadesAgregarInputDto: an extra double aux passed along with
        /// the other fields.
        /// </summary>
        public double aux { get; set; }
        public string pc { get; set; } = string.Empty;
    }

    public class ActividadesObtenerPorUsuarioInputDto
    {
        public int codempresa { get; set; }
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }
        /// <summary>
        /// Named codusuario here, where the other activity shapes say usuario.
        /// </summary>
        public string codusuario { get; set; } = string.Empty;
        public string tipodoc { get; set; } = string.Empty;
    }

}
