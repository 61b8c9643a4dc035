/*
 * Exposes five yearly accounting queries on ServiceLocator.ConsultasGenerales as DataTable
 * results. Each query has an async form and a blocking form that waits with
 * GetAwaiter().GetResult(). Every result goes through ToDt, which adds one object column per
 * returned name and fills the rows with values converted by Unwrap. The class keeps no state, so
 * its methods can be called in any order.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de las consultas generales. Cada metodo de negocio llama a
    /// <see cref="ServiceLocator.ConsultasGenerales"/> (el facade) y reconstruye el resultado
    /// como <see cref="DataTable"/> con las columnas que devuelve el servicio, de forma que
    /// los llamadores siguen recibiendo <c>DataTable</c>.
    /// </summary>
    public class ConsultasGenerales
    {
        /// <summary>Wrapper async sobre <see cref="ServiceLocator.ConsultasGenerales"/>. Reconstruye el resultado como <see cref="DataTable"/>.</summary>
        public async Task<DataTable> ObtenerNoContabilizadoAsync(int codempresa, int anio)
        {
            return ToDt(await ServiceLocator.ConsultasGenerales.ObtenerNoContabilizado(codempresa, anio).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerContabilizadosAsync(int codempresa, int anio)
        {
            return ToDt(await ServiceLocator.ConsultasGenerales.ObtenerContabilizados(codempresa, anio).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerSinRetencionAsync(int codempresa, int anio)
        {
            return ToDt(await ServiceLocator.ConsultasGenerales.ObtenerSinRetencion(codempresa, anio).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerAnuladosAsync(int codempresa, int anio)
        {
            return ToDt(await ServiceLocator.ConsultasGenerales.ObtenerAnulados(codempresa, anio).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerContabilizadoDescuadresAsync(int codempresa, int anio, int variacion, int descuadres)
        {
            // variacion and descuadres are passed through as given, without any range check.
            return ToDt(await ServiceLocator.ConsultasGenerales.ObtenerContabilizadoDescuadres(codempresa, anio, variacion, descuadres).ConfigureAwait(false));
        }

        // ---- wrappers SINCRONOS ----
        public DataTable ObtenerNoContabilizado(int codempresa, int anio)
        {
            // Blocks the calling thread until the facade task ends. GetResult rethrows a failure's
            // exception directly rather than wrapped.
            return ToDt(ServiceLocator.ConsultasGenerales.ObtenerNoContabilizado(codempresa, anio).GetAwaiter().GetResult());
        }
        public DataTable ObtenerContabilizados(int codempresa, int anio)
        {
            return ToDt(ServiceLocator.ConsultasGenerales.ObtenerContabilizados(codempresa, anio).GetAwaiter().GetResult());
        }
        public DataTable ObtenerSinRetencion(int codempresa, int anio)
        {
            return ToDt(ServiceLocator.ConsultasGenerales.ObtenerSinRetencion(codempresa, anio).GetAwaiter().GetResult());
        }
        public DataTable ObtenerAnulados(int codempresa, int anio)
        {
            return ToDt(ServiceLocator.ConsultasGenerales.ObtenerAnulados(codempresa, anio).GetAwaiter().GetResult());
        }
        public DataTable ObtenerContabilizadoDescuadres(int codempresa, int anio, int variacion, int descuadres)
        {
            return ToDt(ServiceLocator.ConsultasGenerales.ObtenerContabilizadoDescuadres(codempresa, anio, variacion, descuadres).GetAwaiter().GetResult());
        }

        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null DTO gives an empty table with no columns.
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var f in dto.Filas)
            {
                // No AcceptChanges follows, so these rows stay in the Added state, unlike the
                // tables built in Consultas.
                var row = dt.NewRow();
                // Cells beyond the column count are ignored, and columns past the end of a short
                // row keep their DBNull default.
                for (int i = 0; i < f.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(f[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                    {
                        var s = je.GetString();
                        // Any string that System.Text.Json reads as an ISO 8601 date becomes a
                        // DateTime, so one column can hold a mix of DateTime and string cells.
                        // Other strings stay text.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    }
                    case System.Text.Json.JsonValueKind.Number:
                        // Numbers try long before double, so 7 becomes a long here rather than an
                        // int as in Consultas, and 7.5 becomes a double.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects, arrays and undefined values become their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
