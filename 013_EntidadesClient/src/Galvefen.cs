/*
 * Client-side facade that turns the table-shaped results of the GALVEFEN service into ADO.NET
 * objects for the UI. Most query methods pass their arguments unchanged to
 * ServiceLocator.Galvefen, await the GalvefenTablaDto it returns and hand it to ToDt. ToDt builds
 * a DataTable with object columns and turns each JsonElement cell into a long, decimal, double,
 * DateTime, string or bool through Unwrap. The retention-notice query is instead mapped into typed
 * GalvefenAvisoRetencionCompra objects, reading cells by column name through Celda, Texto and
 * Numero. XML generation goes to GalvefenXmlApiClient rather than the locator, and each async
 * method has an obsolete synchronous twin that blocks on the same call.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Fachada GALVEFEN del cliente (modo remoto).
    /// </summary>
    public class Galvefen
    {
        /// <summary>
        /// Each async wrapper below follows one pattern: await the service call with
        /// ConfigureAwait(false), so ToDt may run off the caller's synchronization context, then
        /// convert the DTO. The caller's own await still resumes on its context. Service exceptions
        /// pass through unchanged.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerComprasAsync(int codempresa, string mes, string anio, int verGALVEFEN)
            => ToDt(await ServiceLocator.Galvefen.ObtenerCompras(codempresa, mes, anio, verGALVEFEN).ConfigureAwait(false));

        /// <summary>
        /// The service reached through ServiceLocator.Galvefen decides what happens here. When that
        /// service is GalvefenApiClient, CargaVentas throws NotSupportedException, and
        /// CargarResumenVentasAsync is the call that returns sales data.
        /// </summary>
        public async Task<System.Data.DataTable> CargaVentasAsync(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
            => ToDt(await ServiceLocator.Galvefen.CargaVentas(codempresa, mes, ano, tipo1, tipo2, semestre).ConfigureAwait(false));

        /// <summary>
        /// UI GALVEFEN: tabla de ventas visible + totales NC/VE + total, en un solo viaje.
        /// </summary>
        public async Task<GalvefenResumenVentasData> CargarResumenVentasAsync(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
        {
            // A null DTO is tolerated: each table becomes an empty DataTable through ToDt(null)
            // and the total falls back to 0, so the UI never receives null members.
            var dto = await ServiceLocator.Galvefen.CargarResumenVentas(codempresa, mes, ano, tipo1, tipo2, semestre).ConfigureAwait(false);
            // The three tables and the total come from the single response, so they describe the
            // same query arguments.
            return new GalvefenResumenVentasData
            {
                Ventas = ToDt(dto?.Ventas),
                TotalesNC = ToDt(dto?.TotalesNC),
                TotalesVentasElectronicas = ToDt(dto?.TotalesVentasElectronicas),
                TotalVentasGalvefen = dto?.TotalVentasGalvefen ?? 0m
            };
        }

        public async Task<System.Data.DataTable> CargaFormaPagoAsync(int codempresa, string mes, string codcliente)
            => ToDt(await ServiceLocator.Galvefen.CargaFormaPago(codempresa, mes, codcliente).ConfigureAwait(false));

        public async Task<System.Data.DataTable> CargaFormaPagoSemestralAsync(int codempresa, int mes1, int mes2, string codcliente)
            => ToDt(await ServiceLocator.Galvefen.CargaFormaPagoSemestral(codempresa, mes1, mes2, codcliente).ConfigureAwait(false));

        public async Task<System.Data.DataTable> CargaFormaPagoCompraAsync(int codempresa, int codcompra)
            => ToDt(await ServiceLocator.Galvefen.CargaFormaPagoCompra(codempresa, codcompra).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalesVentasElectronicasAsync(int codempresa, string mes, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalesVentasElectronicas(codempresa, mes, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalesNCAsync(int codempresa, string mes, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalesNC(codempresa, mes, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalComprasAsync(int codempresa, string mes, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalCompras(codempresa, mes, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalComprasSemestralAsync(int codempresa, int mes1, int mes2, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalComprasSemestral(codempresa, mes1, mes2, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalRetAsync(int codempresa, string mes, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalRet(codempresa, mes, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalRetSemestralAsync(int codempresa, int mes1, int mes2, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalRetSemestral(codempresa, mes1, mes2, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalRetSemestralVentasAsync(int codempresa, int mes1, int mes2, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalRetSemestralVentas(codempresa, mes1, mes2, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTotalRetVtasAsync(int codempresa, string mes, string anio, string tipo1, string tipo2)
            => ToDt(await ServiceLocator.Galvefen.ObtenerTotalRetVtas(codempresa, mes, anio, tipo1, tipo2).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObteneranuladosAsync(int codempresa, string mes, string anio)
            => ToDt(await ServiceLocator.Galvefen.Obteneranulados(codempresa, mes, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObteneranuladosSemestralAsync(int codempresa, int mes1, int mes2, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObteneranuladosSemestral(codempresa, mes1, mes2, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerSustentoAsync(int codempresa, string mes, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerSustento(codempresa, mes, anio).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerSustentoSemestralAsync(int codempresa, int mes1, int mes2, string anio)
            => ToDt(await ServiceLocator.Galvefen.ObtenerSustentoSemestral(codempresa, mes1, mes2, anio).ConfigureAwait(false));

        /// <summary>
        /// Avisos de retención de compras; las columnas se localizan por nombre sin distinguir mayúsculas.
        /// </summary>
        public async Task<System.Collections.Generic.List<GalvefenAvisoRetencionCompra>> ObtenerAvisosRetencionesComprasAsync(
            int codempresa, int mes1, int mes2, string anio)
        {
            // Returns a list rather than a DataTable so that callers get typed months, years and
            // amounts.
            var dto = await ServiceLocator.Galvefen.ObtenerAvisosRetencionesCompras(codempresa, mes1, mes2, anio).ConfigureAwait(false);
            var lista = new System.Collections.Generic.List<GalvefenAvisoRetencionCompra>();
            // A null DTO gives an empty list instead of an exception.
            if (dto == null) return lista;
            // The case-insensitive map lets the lookup keys below match whatever casing the server
            // uses, e.g. the key "nroretencion" finds a column sent as "NroRetencion". If two
            // columns differ only by case, the later index overwrites the earlier one.
            var idx = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < dto.Columnas.Count; i++) idx[dto.Columnas[i]] = i;
            // The int properties are produced by casting Numero's decimal, which truncates toward
            // zero, so 3.9 becomes 3. A missing column yields 0 for numbers and "" for text rather
            // than failing.
            foreach (var f in dto.Filas)
                lista.Add(new GalvefenAvisoRetencionCompra
                {
                    Sentido = Texto(f, idx, "sentido"),
                    TipoDocumento = Texto(f, idx, "tipoDocumento"),
                    Documento = Texto(f, idx, "documento"),
                    FechaDocumento = Texto(f, idx, "fechaDocumento"),
                    MesDocumento = (int)Numero(f, idx, "mesDocumento"),
                    AnioDocumento = (int)Numero(f, idx, "anioDocumento"),
                    NroRetencion = Texto(f, idx, "nroretencion"),
                    FechaRetencion = Texto(f, idx, "fechaRetencion"),
                    MesRetencion = (int)Numero(f, idx, "mesRetencion"),
                    AnioRetencion = (int)Numero(f, idx, "anioRetencion"),
                    Renta = Numero(f, idx, "renta"),
                    Iva = Numero(f, idx, "iva"),
                });
            return lista;
        }

        /// <summary>
        /// Yields null both when the column name is unknown and when the row is shorter than the
        /// column's index. Texto and Numero then map that null to "" and 0.
        /// </summary>
        private static object Celda(System.Collections.Generic.List<object> fila,
            System.Collections.Generic.Dictionary<string, int> idx, string columna)
        { return idx.TryGetValue(columna, out var i) && i < fila.Count ? fila[i] : null; }

        /// <summary>
        /// Reads a cell as text. JSON strings give their value, JSON null gives "", and any other
        /// JSON kind gives its raw text, so a number 15 becomes "15" and true becomes "true". Cells
        /// that are not JsonElement are formatted with the invariant culture.
        /// </summary>
        private static string Texto(System.Collections.Generic.List<object> fila,
            System.Collections.Generic.Dictionary<string, int> idx, string columna)
        {
            var v = Celda(fila, idx, columna);
            if (v is JsonElement je)
                return je.ValueKind == JsonValueKind.String ? je.GetString() ?? ""
                     : je.ValueKind == JsonValueKind.Null ? ""
                     : je.GetRawText();
            return v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a cell as a decimal. JSON numbers convert directly. JSON strings are parsed with
        /// NumberStyles.Number in the invariant culture, so "1,234.50" becomes 1234.50 and a
        /// non-numeric string throws FormatException. Null, bool, object and array kinds give 0.
        /// </summary>
        private static decimal Numero(System.Collections.Generic.List<object> fila,
            System.Collections.Generic.Dictionary<string, int> idx, string columna)
        {
            var v = Celda(fila, idx, columna);
            if (v is JsonElement je)
                return je.ValueKind == JsonValueKind.Number ? je.GetDecimal()
                     : je.ValueKind == JsonValueKind.String ? decimal.Parse(je.GetString() ?? "0", NumberStyles.Number, CultureInfo.InvariantCulture)
                     : 0m;
            // Values already deserialized to CLR types are converted with the invariant culture,
            // so a string here must use "." as the decimal separator.
            return v == null ? 0m : Convert.ToDecimal(v, CultureInfo.InvariantCulture);
        }

        /// <summary>Genera el XML GALVEFEN en el servidor.</summary>
        public async Task<GalvefenXmlResultDto> GenerarXmlAsync(
            int codempresa, string mes, string anio, bool semestrePrimero, bool semestreSegundo,
            bool electronicos, bool fisicas, string version)
            => await new GalvefenXmlApiClient().GenerarXml(
                codempresa, mes, anio, semestrePrimero, semestreSegundo,
                electronicos, fisicas, version).ConfigureAwait(false);

        /// <summary>
        /// Blocks the calling thread until the server responds. GetAwaiter().GetResult() rethrows
        /// the original exception instead of wrapping it in an AggregateException.
        /// </summary>
        [Obsolete("Mantener solo compatibilidad; el XML GALVEFEN se genera en el servidor (GenerarXmlAsync).")]
        public GalvefenXmlResultDto GenerarXml(
            int codempresa, string mes, string anio, bool semestrePrimero, bool semestreSegundo,
            bool electronicos, bool fisicas, string version)
            => new GalvefenXmlApiClient().GenerarXml(
                codempresa, mes, anio, semestrePrimero, semestreSegundo,
                electronicos, fisicas, version).GetAwaiter().GetResult();

        /// <summary>
        /// The obsolete synchronous methods from here on mirror their async counterparts one for
        /// one, using the same service call and the same ToDt conversion. Each blocks the calling
        /// thread until the call completes.
        /// </summary>
        [Obsolete("Sync-over-async; usar ObtenerComprasAsync.")]
        public DataTable ObtenerCompras(int codempresa, string mes, string anio, int verGALVEFEN)
            => ToDt(ServiceLocator.Galvefen.ObtenerCompras(codempresa, mes, anio, verGALVEFEN).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar CargaVentasAsync.")]
        public DataTable CargaVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
            => ToDt(ServiceLocator.Galvefen.CargaVentas(codempresa, mes, ano, tipo1, tipo2, semestre).GetAwaiter().GetResult());

        /// <summary>
        /// Performs the same null-tolerant mapping as CargarResumenVentasAsync, so both paths
        /// return an identical shape for the same DTO.
        /// </summary>
        [Obsolete("Sync-over-async; usar CargarResumenVentasAsync.")]
        public GalvefenResumenVentasData CargarResumenVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
        {
            var dto = ServiceLocator.Galvefen.CargarResumenVentas(codempresa, mes, ano, tipo1, tipo2, semestre).GetAwaiter().GetResult();
            return new GalvefenResumenVentasData
            {
                Ventas = ToDt(dto?.Ventas),
                TotalesNC = ToDt(dto?.TotalesNC),
                TotalesVentasElectronicas = ToDt(dto?.TotalesVentasElectronicas),
                TotalVentasGalvefen = dto?.TotalVentasGalvefen ?? 0m
            };
        }

        [Obsolete("Sync-over-async; usar CargaFormaPagoAsync.")]
        public DataTable CargaFormaPago(int codempresa, string mes, string codcliente)
            => ToDt(ServiceLocator.Galvefen.CargaFormaPago(codempresa, mes, codcliente).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar CargaFormaPagoSemestralAsync.")]
        public DataTable CargaFormaPagoSemestral(int codempresa, int mes1, int mes2, string codcliente)
            => ToDt(ServiceLocator.Galvefen.CargaFormaPagoSemestral(codempresa, mes1, mes2, codcliente).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar CargaFormaPagoCompraAsync.")]
        public DataTable CargaFormaPagoCompra(int codempresa, int codcompra)
            => ToDt(ServiceLocator.Galvefen.CargaFormaPagoCompra(codempresa, codcompra).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalesVentasElectronicasAsync.")]
        public DataTable ObtenerTotalesVentasElectronicas(int codempresa, string mes, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalesVentasElectronicas(codempresa, mes, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalesNCAsync.")]
        public DataTable ObtenerTotalesNC(int codempresa, string mes, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalesNC(codempresa, mes, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalComprasAsync.")]
        public DataTable ObtenerTotalCompras(int codempresa, string mes, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalCompras(codempresa, mes, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalComprasSemestralAsync.")]
        public DataTable ObtenerTotalComprasSemestral(int codempresa, int mes1, int mes2, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalComprasSemestral(codempresa, mes1, mes2, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalRetAsync.")]
        public DataTable ObtenerTotalRet(int codempresa, string mes, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalRet(codempresa, mes, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalRetSemestralAsync.")]
        public DataTable ObtenerTotalRetSemestral(int codempresa, int mes1, int mes2, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalRetSemestral(codempresa, mes1, mes2, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalRetSemestralVentasAsync.")]
        public DataTable ObtenerTotalRetSemestralVentas(int codempresa, int mes1, int mes2, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalRetSemestralVentas(codempresa, mes1, mes2, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerTotalRetVtasAsync.")]
        public DataTable ObtenerTotalRetVtas(int codempresa, string mes, string anio, string tipo1, string tipo2)
            => ToDt(ServiceLocator.Galvefen.ObtenerTotalRetVtas(codempresa, mes, anio, tipo1, tipo2).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObteneranuladosAsync.")]
        public DataTable Obteneranulados(int codempresa, string mes, string anio)
            => ToDt(ServiceLocator.Galvefen.Obteneranulados(codempresa, mes, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObteneranuladosSemestralAsync.")]
        public DataTable ObteneranuladosSemestral(int codempresa, int mes1, int mes2, string anio)
            => ToDt(ServiceLocator.Galvefen.ObteneranuladosSemestral(codempresa, mes1, mes2, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerSustentoAsync.")]
        public DataTable ObtenerSustento(int codempresa, string mes, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerSustento(codempresa, mes, anio).GetAwaiter().GetResult());

        [Obsolete("Sync-over-async; usar ObtenerSustentoSemestralAsync.")]
        public DataTable ObtenerSustentoSemestral(int codempresa, int mes1, int mes2, string anio)
            => ToDt(ServiceLocator.Galvefen.ObtenerSustentoSemestral(codempresa, mes1, mes2, anio).GetAwaiter().GetResult());

        /// <param name="dto">Filas/columnas; cada celda se desenvuelve desde JsonElement.</param>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            // A null DTO becomes an empty table, so every DataTable this class returns is
            // non-null.
            var tbl = new DataTable();
            if (dto == null) return tbl;
            // Every column is typed as object because the unwrapped cell types can vary from row
            // to row, e.g. long in one row and decimal in another.
            foreach (var c in dto.Columnas) tbl.Columns.AddDedup(c, typeof(object));
            foreach (var f in dto.Filas)
            {
                var row = tbl.NewRow();
                // Bounding by both counts tolerates ragged rows. Extra cells in a long row are
                // dropped, and missing cells in a short row keep the column's default, DBNull.
                for (int i = 0; i < f.Count && i < tbl.Columns.Count; i++)
                    row[i] = Unwrap(f[i]) ?? (object)DBNull.Value;
                tbl.Rows.Add(row);
            }
            return tbl;
        }

        /// <summary>
        /// Converts a deserialized JSON value to the narrowest matching CLR type. Values that are
        /// not JsonElement come back unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = e.GetString();
                        // Any string that System.Text.Json can read as an ISO 8601 date becomes a
                        // DateTime, so a text column can hold a mix of DateTime and string values.
                        return e.TryGetDateTime(out var dt) ? (object)dt : s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers are tried first, so 12 becomes long 12 while 12.50 fails that
                        // test and becomes decimal 12.50. Double catches values outside decimal's
                        // range, and the raw text is the last resort.
                        if (e.TryGetInt64(out var l)) return l;
                        if (e.TryGetDecimal(out var m)) return m;
                        if (e.TryGetDouble(out var d)) return d;
                        return e.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // Object, array and undefined kinds leave the switch and return the
                    // JsonElement itself through the final return.
                    case System.Text.Json.JsonValueKind.Null: return null;
                }
            }
            return v;
        }
    }

    /// <summary>Aviso de retención de compras.</summary>
    public sealed class GalvefenAvisoRetencionCompra
    {
        /// <summary>
        /// The string properties start as "" so an instance built without the mapper still has no
        /// null text. The mapper also sets them only to non-null values.
        /// </summary>
        public string Sentido { get; set; } = "";
        public string TipoDocumento { get; set; } = "";
        public string Documento { get; set; } = "";
        public string FechaDocumento { get; set; } = "";
        /// <summary>
        /// Months and years are integers truncated from decimals by the mapper, and they are 0 when
        /// the column is absent.
        /// </summary>
        public int MesDocumento { get; set; }
        public int AnioDocumento { get; set; }
        public string NroRetencion { get; set; } = "";
        public string FechaRetencion { get; set; } = "";
        public int MesRetencion { get; set; }
        public int AnioRetencion { get; set; }
        /// <summary>
        /// Renta and Iva keep full decimal precision from Numero.
        /// </summary>
        public decimal Renta { get; set; }
        public decimal Iva { get; set; }
    }

    /// <summary>Conjunto GALVEFEN de ventas ya mapeado para la UI.</summary>
    public sealed class GalvefenResumenVentasData
    {
        /// <summary>
        /// The tables start empty, and ToDt never returns null, so consumers can bind these without
        /// null checks.
        /// </summary>
        public DataTable Ventas { get; set; } = new DataTable();
        public DataTable TotalesNC { get; set; } = new DataTable();
        public DataTable TotalesVentasElectronicas { get; set; } = new DataTable();
        /// <summary>
        /// Stays 0 when the server DTO is null or omits the total.
        /// </summary>
        public decimal TotalVentasGalvefen { get; set; }
    }
}
