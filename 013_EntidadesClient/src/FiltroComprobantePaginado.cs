/*
 * Collects grid filters, a date range, a mode, paging and sorting, and fetches one page from the
 * service as a DataSet. Both fetch methods turn the filter into an input DTO with the company code
 * and call the same service method, one blocking and one awaited. ResultToDs then builds two named
 * DataTables from the result's column and row lists through TypedTableMaterializer.
 * TipoColumnaComprobanteGrid tells it which columns get a fixed type. The static methods share no
 * state; each call builds its own DTO and DataSet.
 */
using Entidades.Contracts.Dtos;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    // Cabecera del Grid de Comprobantes paginado al servidor.
    public class FiltroComprobantePaginado
    {
        public string FiltroBusqueda { get; set; }
        public string FiltroNumero { get; set; }
        public string FiltroFecha { get; set; }
        public string FiltroTipo { get; set; }
        public string FiltroDescripcionTipo { get; set; }
        public string FiltroDescripcionGeneral { get; set; }
        public string FiltroAuxiliar { get; set; }
        public string FiltroOrigen { get; set; }

        /// <summary>
        /// A new instance asks for page 1 of 50 rows, mode "DIARIO", sorted by "numerocomprobante"
        /// with direction "DESC".
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 50;
        /// <summary>
        /// DateTime.Today is read when each instance is built, so a new filter covers only the day
        /// it was created, from midnight to midnight, unless the caller widens the range.
        /// </summary>
        public System.DateTime FechaIni { get; set; } = System.DateTime.Today;
        public System.DateTime FechaFin { get; set; } = System.DateTime.Today;
        public string Modo { get; set; } = "DIARIO";
        public string OrdenCampo { get; set; } = "numerocomprobante";
        public string OrdenDireccion { get; set; } = "DESC";

        /// <summary>
        /// Maps all fifteen properties one to one onto the DTO.
        /// </summary>
        internal global::Entidades.Contracts.Dtos.FiltroComprobantePaginadoDto ToDto() => new global::Entidades.Contracts.Dtos.FiltroComprobantePaginadoDto
        {
            Pagina = Pagina, TamanoPagina = TamanoPagina, FechaIni = FechaIni, FechaFin = FechaFin,
            Modo = Modo, FiltroBusqueda = FiltroBusqueda, FiltroNumero = FiltroNumero, FiltroFecha = FiltroFecha,
            FiltroTipo = FiltroTipo, FiltroDescripcionTipo = FiltroDescripcionTipo, FiltroDescripcionGeneral = FiltroDescripcionGeneral,
            FiltroAuxiliar = FiltroAuxiliar, FiltroOrigen = FiltroOrigen, OrdenCampo = OrdenCampo, OrdenDireccion = OrdenDireccion,
        };

        /// <summary>
        /// A null filter is replaced by a fresh default instance, so the call still sends a
        /// one-day, 50-row query instead of a null filter.
        /// </summary>
        public static DataSet ObtenerPaginado(FiltroComprobantePaginado filtro, int codempresa)
        {
            var dto = new global::Entidades.Contracts.Dtos.ComprobantePaginadoInputDto
            { Filtro = (filtro ?? new FiltroComprobantePaginado()).ToDto(), Codempresa = codempresa };
            // Blocks the calling thread until the service task finishes; GetAwaiter().GetResult()
            // rethrows the task's own exception rather than wrapping it in an AggregateException.
            return ResultToDs(ServiceLocator.ComprobantePaginado.ObtenerPaginadoAsync(dto)
                .GetAwaiter().GetResult());
        }

        public static async Task<DataSet> ObtenerPaginadoAsync(FiltroComprobantePaginado filtro, int codempresa)
        {
            var dto = new global::Entidades.Contracts.Dtos.ComprobantePaginadoInputDto
            { Filtro = (filtro ?? new FiltroComprobantePaginado()).ToDto(), Codempresa = codempresa };
            // ConfigureAwait(false) lets ResultToDs run without returning to the caller's
            // synchronization context.
            return ResultToDs(await ServiceLocator.ComprobantePaginado.ObtenerPaginadoAsync(dto)
                .ConfigureAwait(false));
        }

        // Los sistemas consumidores leen las dos tablas por nombre ("Comprobantes", "Metadatos")
        // -> se materializa el DataTable con nombre + columnas tipadas.
        private static DataSet ResultToDs(global::Entidades.Contracts.Dtos.ComprobantePaginadoResultDto result)
        {
            // "Comprobantes" is added before "Metadatos", so the two tables can also be read as
            // index 0 and index 1.
            var ds = new DataSet();
            // The null-conditional chain passes null columns and rows to Build when the result or
            // its Comprobantes part is null.
            var comprobantes = TypedTableMaterializer.Build(
                result?.Comprobantes?.Columnas, result?.Comprobantes?.Filas, TipoColumnaComprobanteGrid, "Comprobantes");
            ds.Tables.Add(comprobantes);
            var metadatos = TypedTableMaterializer.Build(
                result?.Metadatos?.Columnas, result?.Metadatos?.Filas,
                TypedTableMaterializer.PaginationMetadataType, "Metadatos");
            ds.Tables.Add(metadatos);
            return ds;
        }

        // Solo se tipan las columnas consumidas por asiento/comprobante.
        private static System.Type TipoColumnaComprobanteGrid(string nombre)
        {
            // A column gets a fixed type only when its normalized name equals one of these three
            // keys: an int, a DateTime or a long. Any other name gets null.
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "NUMEROCOMPROBANTE": return typeof(int);
                case "FECHA":             return typeof(System.DateTime);
                case "NROORIGEN":         return typeof(long);
                default:                  return null;
            }
        }

        /// <summary>
        /// Converts a deserialized cell to a DataTable-friendly value: null and JSON null become
        /// DBNull; a JSON number becomes a long when it fits Int64, such as 42 giving 42L, and a
        /// double otherwise, such as 4.5; a JSON string becomes a DateTime when TryGetDateTime
        /// accepts it and stays text otherwise; other JSON kinds return their raw text; non-JSON
        /// values come back unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return System.DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:   return System.DBNull.Value;
                    case JsonValueKind.True:   return true;
                    case JsonValueKind.False:  return false;
                    case JsonValueKind.Number: return je.TryGetInt64(out var l) ? (object)l : je.GetDouble();
                    case JsonValueKind.String: return je.TryGetDateTime(out var d) ? (object)d : je.GetString() ?? "";
                    default:                   return je.GetRawText() ?? "";
                }
            }
            return v;
        }
    }
}
