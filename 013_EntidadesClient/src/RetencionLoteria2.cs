/*
 * Wraps the Lotería 2 service from ServiceLocator for callers that want DataTable results or
 * blocking calls. Each method reads ServiceLocator.RetencionLoteria2 at call time and delegates to
 * it. The listing methods convert the returned GalvefenTablaDto with ToDt, which uses Unwrap to
 * turn JsonElement cells into CLR values. The synchronous methods block on the async service with
 * GetAwaiter().GetResult().
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Façade para Retención Lotería 2: devuelve DataTable.
    /// </summary>
    public class RetencionLoteria2
    {
        public async Task<DataTable> ListarFacturasDelDiaAsync(int codempresa, DateTime fecha, string sucursal)
        {
            var dto = await ServiceLocator.RetencionLoteria2.ListarFacturasDelDia(codempresa, fecha, sucursal ?? "").ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<RetencionLoteria2AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria2AtomicoInputDto input)
        {
            return await ServiceLocator.RetencionLoteria2.GenerarAtomicoAsync(input).ConfigureAwait(false);
        }

        public RetencionLoteria2() { }

        public DataTable ListarFacturasDelDia(int codempresa, DateTime fecha, string sucursal)
        {
            // Blocks the calling thread until the service task completes, and a failure is
            // rethrown as the original exception rather than as an AggregateException.
            var dto = ServiceLocator.RetencionLoteria2.ListarFacturasDelDia(codempresa, fecha, sucursal ?? "").GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public RetencionLoteria2AtomicoResultDto GenerarAtomico(RetencionLoteria2AtomicoInputDto input)
        {
            return ServiceLocator.RetencionLoteria2.GenerarAtomicoAsync(input).GetAwaiter().GetResult();
        }

        public async Task<RetencionLoteria2AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria2AtomicoInputDto input, string idempotencyKey)
        {
            // The idempotency key is forwarded only when the located service is the HTTP client.
            // Any other implementation receives the call without the key.
            if (ServiceLocator.RetencionLoteria2 is RetencionLoteria2ApiClient apiClient)
            {
                return await apiClient.GenerarAtomicoAsync(input, idempotencyKey).ConfigureAwait(false);
            }
            return await ServiceLocator.RetencionLoteria2.GenerarAtomicoAsync(input).ConfigureAwait(false);
        }

        public Task<RetencionLoteria2PorFacturaDto> ObtenerPorFacturaAsync(int codfactura, int codempresa)
        {
            return ServiceLocator.RetencionLoteria2.ObtenerPorFacturaAsync(codfactura, codempresa);
        }

        // ---------------------------------------------------------
        // Converter
        // ---------------------------------------------------------
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null DTO yields an empty table with no columns.
            if (dto == null) return dt;

            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));

            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                // Cells beyond the column count are dropped, and short rows leave their remaining
                // cells unset. A null value is stored as DBNull.Value, the ADO.NET marker for a
                // missing value.
                for (int i = 0; i < row.Count && i < dt.Columns.Count; i++)
                    dr[i] = Unwrap(row[i]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = el.GetString();
                        // Only strings that TryGetDateTime accepts, which means ISO 8601 text,
                        // become DateTime values; all other text stays a string.
                        if (el.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers become long. A value that does not fit, such as 1.5, falls back
                        // to double, and the raw text is kept only when neither parse succeeds.
                        if (el.TryGetInt64(out var lg)) return lg;
                        if (el.TryGetDouble(out var d)) return d;
                        return el.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                }
            }
            // Objects, arrays and values that are not JsonElement are returned unchanged.
            return v;
        }
    }
}
