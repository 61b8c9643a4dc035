/*
 * Wraps the remission-linking service reached through ServiceLocator.RemisionVinculo and turns its
 * tabular results into DataTable objects. Each operation exists twice: an awaitable version, and a
 * blocking version that waits on the same service call. Results come back as column names plus
 * rows of loosely typed cells, and ToDt rebuilds them as a table whose cells are unwrapped by
 * Unwrap. Linking and unlinking calls are skipped when the invoice code is not positive. Null
 * strings and null cancellation results are replaced with empty values so callers need not check
 * for null.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RemisionVinculo
    {
        public async Task<DataTable> BuscarAsync(int codempresa, string codcliente, DateTime? fecdesde, DateTime? fechasta, bool soloPendientes)
        {
            // ConfigureAwait(false) resumes after the call without returning to the caller's
            // synchronization context, and ToDt then turns the returned rows into a table.
            var r = await ServiceLocator.RemisionVinculo.Buscar(new BuscarRemisionInputDto
            {
                Codempresa     = codempresa,
                Codcliente     = codcliente,
                Fecdesde       = fecdesde,
                Fechasta       = fechasta,
                SoloPendientes = soloPendientes
            }).ConfigureAwait(false);
            return ToDt(r);
        }

        public async Task<DataTable> ObtenerDetalleParaFacturarAsync(int codempresa, long codremision)
        {
            var r = await ServiceLocator.RemisionVinculo.ObtenerDetalleParaFacturar(new DetalleRemisionInputDto
            {
                Codempresa  = codempresa,
                Codremision = codremision
            }).ConfigureAwait(false);
            return ToDt(r);
        }

        public async Task VincularFacturaAsync(int codempresa, int codFactura, IEnumerable<long> codsRemision, string usuario)
        {
            // A non-positive invoice code or a null remission list returns without contacting the
            // service, so the caller gets no error and nothing is linked.
            if (codFactura <= 0 || codsRemision == null) return;
            // Copying into a new List enumerates codsRemision once, before the request is built,
            // so the dto holds a concrete list even if a deferred query was passed in.
            await ServiceLocator.RemisionVinculo.VincularFactura(new VincularFacturaInputDto
            {
                Codempresa  = codempresa,
                Codfactura  = codFactura,
                CodsRemision = new List<long>(codsRemision),
                Usuario     = usuario
            }).ConfigureAwait(false);
        }

        public async Task<DataTable> ListarPorFacturaAsync(int codempresa, int codFactura)
        {
            var r = await ServiceLocator.RemisionVinculo.ListarPorFactura(new ListarPorFacturaInputDto
            {
                Codempresa = codempresa,
                Codfactura = codFactura
            }).ConfigureAwait(false);
            return ToDt(r);
        }

        public async Task<string> ObtenerFacturaVinculadaInfoAsync(int codempresa, long codremision)
        {
            var s = await ServiceLocator.RemisionVinculo.ObtenerFacturaVinculadaInfo(new FacturaVinculadaInfoInputDto
            {
                Codempresa  = codempresa,
                Codremision = codremision
            }).ConfigureAwait(false);
            // Callers always receive a string, never null; an absent link comes back as "".
            return s ?? "";
        }

        public async Task<DataTable> ReporteFacturacionAsync(int codempresa, DateTime? fecdesde, DateTime? fechasta, string codcliente = null, string soloEstado = null)
        {
            var r = await ServiceLocator.RemisionVinculo.ReporteFacturacion(new ReporteFacturacionInputDto
            {
                Codempresa = codempresa,
                Fecdesde   = fecdesde,
                Fechasta   = fechasta,
                Codcliente = codcliente,
                SoloEstado = soloEstado
            }).ConfigureAwait(false);
            return ToDt(r);
        }

        public async Task<ResultadoAnularRemision> AnularRemisionAsync(int codempresa, long codremision, string usuario)
        {
            // A null service result is replaced with a freshly constructed dto, so the mapping
            // below never dereferences null and Mensaje ends up as "" rather than null.
            var x = await ServiceLocator.RemisionVinculo.AnularRemision(new AnularRemisionInputDto
            {
                Codempresa  = codempresa,
                Codremision = codremision,
                Usuario     = usuario
            }).ConfigureAwait(false) ?? new ResultadoAnularRemisionDto();

            return new ResultadoAnularRemision
            {
                Anulada           = x.Anulada,
                CodFacturaVinculada = x.CodFacturaVinculada,
                Mensaje            = x.Mensaje ?? ""
            };
        }

        public async Task DesvincularPorFacturaAsync(int codempresa, int codFactura)
        {
            if (codFactura <= 0) return;
            await ServiceLocator.RemisionVinculo.DesvincularPorFactura(new DesvincularPorFacturaInputDto
            {
                Codempresa = codempresa,
                Codfactura = codFactura
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The blocking versions wait with GetAwaiter().GetResult(), which rethrows a failure as
        /// the original exception rather than wrapping it in an AggregateException.
        /// </summary>
        public DataTable Buscar(int codempresa, string codcliente, DateTime? fecdesde, DateTime? fechasta, bool soloPendientes)
        {
            var r = ServiceLocator.RemisionVinculo.Buscar(new BuscarRemisionInputDto
            {
                Codempresa = codempresa, Codcliente = codcliente, Fecdesde = fecdesde,
                Fechasta = fechasta, SoloPendientes = soloPendientes
            }).GetAwaiter().GetResult();
            return ToDt(r);
        }

        public DataTable ObtenerDetalleParaFacturar(int codempresa, long codremision)
        {
            var r = ServiceLocator.RemisionVinculo.ObtenerDetalleParaFacturar(new DetalleRemisionInputDto
            {
                Codempresa = codempresa, Codremision = codremision
            }).GetAwaiter().GetResult();
            return ToDt(r);
        }

        /// <summary>
        /// Merges the detail rows of several remissions into one table by calling the single-code
        /// overload once per code, in the order given. A null sequence, or one with no codes,
        /// returns null rather than an empty table, so callers must check for null.
        /// </summary>
        public DataTable ObtenerDetalleParaFacturar(int codempresa, IEnumerable<long> codsRemision)
        {
            DataTable acum = null;
            if (codsRemision == null) return acum;
            foreach (var cod in codsRemision)
            {
                var d = ObtenerDetalleParaFacturar(codempresa, cod);
                if (d == null) continue;
                // The first table supplies the schema through Clone, which copies the columns but
                // no rows; every table, including the first, then contributes its rows through
                // ImportRow.
                if (acum == null) acum = d.Clone();
                foreach (DataRow row in d.Rows)
                    acum.ImportRow(row);
            }
            return acum;
        }

        public void VincularFactura(int codempresa, int codFactura, IEnumerable<long> codsRemision, string usuario)
        {
            // Same guard as VincularFacturaAsync: a non-positive invoice or null list makes the
            // call a no-op.
            if (codFactura <= 0 || codsRemision == null) return;
            ServiceLocator.RemisionVinculo.VincularFactura(new VincularFacturaInputDto
            {
                Codempresa = codempresa, Codfactura = codFactura,
                CodsRemision = new List<long>(codsRemision), Usuario = usuario
            }).GetAwaiter().GetResult();
        }

        public DataTable ListarPorFactura(int codempresa, int codFactura)
        {
            var r = ServiceLocator.RemisionVinculo.ListarPorFactura(new ListarPorFacturaInputDto
            {
                Codempresa = codempresa, Codfactura = codFactura
            }).GetAwaiter().GetResult();
            return ToDt(r);
        }

        public string ObtenerFacturaVinculadaInfo(int codempresa, long codremision)
        {
            var s = ServiceLocator.RemisionVinculo.ObtenerFacturaVinculadaInfo(new FacturaVinculadaInfoInputDto
            {
                Codempresa = codempresa, Codremision = codremision
            }).GetAwaiter().GetResult();
            return s ?? "";
        }

        public DataTable ReporteFacturacion(int codempresa, DateTime? fecdesde, DateTime? fechasta, string codcliente = null, string soloEstado = null)
        {
            var r = ServiceLocator.RemisionVinculo.ReporteFacturacion(new ReporteFacturacionInputDto
            {
                Codempresa = codempresa, Fecdesde = fecdesde, Fechasta = fechasta,
                Codcliente = codcliente, SoloEstado = soloEstado
            }).GetAwaiter().GetResult();
            return ToDt(r);
        }

        public ResultadoAnularRemision AnularRemision(int codempresa, long codremision, string usuario)
        {
            var x = ServiceLocator.RemisionVinculo.AnularRemision(new AnularRemisionInputDto
            {
                Codempresa = codempresa, Codremision = codremision, Usuario = usuario
            }).GetAwaiter().GetResult() ?? new ResultadoAnularRemisionDto();

            return new ResultadoAnularRemision
            {
                Anulada             = x.Anulada,
                CodFacturaVinculada = x.CodFacturaVinculada,
                Mensaje             = x.Mensaje ?? ""
            };
        }

        public void DesvincularPorFactura(int codempresa, int codFactura)
        {
            // A non-positive invoice code returns without calling the service.
            if (codFactura <= 0) return;
            ServiceLocator.RemisionVinculo.DesvincularPorFactura(new DesvincularPorFacturaInputDto
            {
                Codempresa = codempresa, Codfactura = codFactura
            }).GetAwaiter().GetResult();
        }

        // ---- Helpers ----

        private static DataTable ToDt(RemisionVinculoTablaDto src)
        {
            // Builds a table from a column list and a list of rows. Every column is typed as
            // object, so values keep whatever type Unwrap produced.
            var dt = new DataTable();
            // A null dto or null column list yields a table with no columns and no rows, never
            // null.
            if (src == null || src.Columnas == null) return dt;
            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            // Columns with no rows still give a usable, empty table that has a schema.
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var fila in src.Filas)
            {
                var arr = new object[dt.Columns.Count];
                // Cells are matched by position. With 3 columns and a row of 2 cells, the third
                // array slot stays null, so the row takes the column default; with a row of 4
                // cells, the fourth cell is dropped.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    arr[i] = Unwrap(fila[i]);
                dt.Rows.Add(arr);
            }
            // AcceptChanges marks the loaded rows as unchanged, so change tracking reports only
            // edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Turns a null cell, or a JSON null, into DBNull.Value, which is how DataTable marks a
            // missing value.
            if (v == null) return System.DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:    return System.DBNull.Value;
                    case JsonValueKind.String:  return je.GetString() ?? "";
                    // Whole numbers become long, so 3 becomes 3L; non-integers such as 2.5 become
                    // double. The raw text is the last resort when neither conversion succeeds.
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True:    return true;
                    case JsonValueKind.False:   return false;
                    // Objects and arrays are kept as their raw JSON text instead of being turned
                    // into nested structures.
                    default:                    return je.GetRawText();
                }
            }
            return v;
        }
    }

    /// <summary>
    /// Client-side result of cancelling a remission, mapped field by field from
    /// ResultadoAnularRemisionDto; Mensaje is never null when built by RemisionVinculo.
    /// </summary>
    public class ResultadoAnularRemision
    {
        public bool   Anulada             { get; set; }
        public int    CodFacturaVinculada { get; set; }
        public string Mensaje             { get; set; }
    }
}
