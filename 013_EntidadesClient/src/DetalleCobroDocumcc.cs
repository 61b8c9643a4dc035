/*
 * Wraps one row of the cobro-document detail data and offers each remote operation both as an
 * async method and as a blocking sync twin. Each async method calls the matching operation on
 * ServiceLocator.DetalleCobroDocumcc. Query results are turned into a DataTable: typed lists go
 * into fixed column layouts, while the generic table DTO is rebuilt column by column, with JSON
 * values unwrapped into CLR values. Instances are loaded through CreateAsync or the lookup
 * constructors, which copy a found DTO into the properties via Fill, and Agregar sends the current
 * properties back through ToDto. Every sync method blocks on its async counterpart with
 * GetAwaiter().GetResult(), which rethrows the original exception rather than an
 * AggregateException.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Acceso por HTTP (sync + async).
    /// Datos vía ServiceLocator.DetalleCobroDocumcc.
    /// </summary>
    public class DetalleCobroDocumcc
    {
        #region Propiedades

        public int registro { get; set; }
        public int codcobro { get; set; }
        public string tipodoc { get; set; }
        public string numerodoc { get; set; }
        public int numero { get; set; }
        public double montoabono { get; set; }
        public int codempresa { get; set; }
        public string sucursal { get; set; }

        #endregion

        #region [DAL]:INSERT/DELETE/SELECT

        /// <summary>
        /// Fetches every detail line of one cobro and lays it out as a fixed 11-column table. The
        /// extra columns (operacion, saldo, montototal, fecemis, fecvenc) come from the list DTO
        /// and have no matching property on this class. An empty list yields a table with the
        /// columns and no rows.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codcobro, int codempresa)
        {
            var lista = await ServiceLocator.DetalleCobroDocumcc.ObtenerTodos(codcobro, codempresa).ConfigureAwait(false);
            var ds = new DataTable();
            ds.Columns.AddDedup("codcobro", typeof(int));
            ds.Columns.AddDedup("registro", typeof(int));
            ds.Columns.AddDedup("tipodoc", typeof(string));
            ds.Columns.AddDedup("numerodoc", typeof(string));
            ds.Columns.AddDedup("numero", typeof(int));
            ds.Columns.AddDedup("montoabono", typeof(decimal));
            ds.Columns.AddDedup("operacion", typeof(string));
            ds.Columns.AddDedup("saldo", typeof(decimal));
            ds.Columns.AddDedup("montototal", typeof(decimal));
            ds.Columns.AddDedup("fecemis", typeof(string));
            ds.Columns.AddDedup("fecvenc", typeof(string));

            foreach (var it in lista)
            {
                // Values are passed in the same order the columns were added, so adding, removing
                // or reordering a column above must be mirrored here. Null strings become "" and
                // the double amounts are cast to decimal, which throws OverflowException for NaN,
                // infinity or values outside decimal's range.
                ds.Rows.Add(
                    it.codcobro,
                    it.registro,
                    it.tipodoc ?? "",
                    it.numerodoc ?? "",
                    it.numero,
                    (decimal)it.montoabono,
                    it.operacion ?? "",
                    (decimal)it.saldo,
                    (decimal)it.montototal,
                    it.fecemis ?? "",
                    it.fecvenc ?? ""
                );
            }

            // Marks every added row as Unchanged, so code that checks GetChanges or RowState sees
            // a freshly loaded table rather than pending inserts.
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// This method and the _Sin_Anular variant call different endpoints but share the same
        /// three-column result shape, built by ListToCobroFacturaDt.
        /// </summary>
        public async Task<DataTable> ObtenerCodCobroporFacturaAsync(string tipodoc, int numero, int codempresa)
        {
            var list = await ServiceLocator.DetalleCobroDocumcc.ObtenerCodCobroporFactura(tipodoc, numero, codempresa).ConfigureAwait(false);
            return ListToCobroFacturaDt(list);
        }

        public async Task<DataTable> ObtenerCodCobroporFactura_Sin_AnularAsync(string tipodoc, int numero, int codempresa)
        {
            var list = await ServiceLocator.DetalleCobroDocumcc.ObtenerCodCobroporFacturaSinAnular(tipodoc, numero, codempresa).ConfigureAwait(false);
            return ListToCobroFacturaDt(list);
        }

        /// <summary>
        /// Builds the codcobro, Recaudacion and variasFacturas columns and adds one row per DTO in
        /// list order. An empty list gives a table with only the columns.
        /// </summary>
        private static DataTable ListToCobroFacturaDt(System.Collections.Generic.List<DetalleCobroDocumccCobroFacturaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codcobro", typeof(int));
            dt.Columns.AddDedup("Recaudacion", typeof(int));
            dt.Columns.AddDedup("variasFacturas", typeof(int));
            foreach (var r in list)
                dt.Rows.Add(r.codcobro, r.Recaudacion, r.variasFacturas);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The three ObtenerCodCaja variants differ only in the endpoint they reach. Their result
        /// has no fixed schema, so ToDt takes the column set from the server response.
        /// </summary>
        public async Task<DataTable> ObtenerCodCaja_desdeFacturaAsync(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            var t = await ServiceLocator.DetalleCobroDocumcc.ObtenerCodCajaDesdeFactura(tipodoc, ExcluirTipo, numero, codempresa).ConfigureAwait(false);
            return ToDt(t);
        }

        public async Task<DataTable> ObtenerCodCaja_desdeFacturaBcoCajAsync(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            var t = await ServiceLocator.DetalleCobroDocumcc.ObtenerCodCajaDesdeFacturaBcoCaj(tipodoc, ExcluirTipo, numero, codempresa).ConfigureAwait(false);
            return ToDt(t);
        }

        public async Task<DataTable> ObtenerCodCaja_desdeFactura_DocumccAsync(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            var t = await ServiceLocator.DetalleCobroDocumcc.ObtenerCodCajaDesdeFacturaDocumcc(tipodoc, ExcluirTipo, numero, codempresa).ConfigureAwait(false);
            return ToDt(t);
        }

        public async Task<bool> ExisteRegAsync(string tipodoc, int numero, int codempresa)
        {
            return await ServiceLocator.DetalleCobroDocumcc.ExisteReg(tipodoc, numero, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the current property values as a new record. ToDto replaces null strings with "",
        /// so the payload never carries null text fields.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleCobroDocumcc.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ActualizaSaldoDocumentoAsync(int codempresa, int factura)
        {
            await ServiceLocator.DetalleCobroDocumcc.ActualizaSaldoDocumento(codempresa, factura).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codcobro, int codempresa)
        {
            await ServiceLocator.DetalleCobroDocumcc.Eliminar(codcobro, codempresa).ConfigureAwait(false);
        }

        public async Task<double> ObtenerAbonosAsync(string tipodoc, int nroorigen, int codempresa)
        {
            return await ServiceLocator.DetalleCobroDocumcc.ObtenerAbonos(tipodoc, nroorigen, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The client returns null when no record matches, so on a miss the instance keeps its
        /// constructor defaults (0 for numbers and "" for text).
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codcobro, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCobroDocumcc.Top1(registro, codcobro, codempresa).ConfigureAwait(false);
            if (dto != null)
                Fill(dto, codempresa);
        }

        /// <summary>
        /// Async counterpart of the lookup constructor, needed because a constructor cannot await.
        /// The blank instance from the parameterless constructor is filled in place before it is
        /// returned.
        /// </summary>
        public static async Task<DetalleCobroDocumcc> CreateAsync(int registro, int codcobro, int codempresa)
        {
            var instance = new DetalleCobroDocumcc();
            await instance.InitializeFromApiAsync(registro, codcobro, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Same as the registro overload, but it looks the record up by document type and number
        /// through Top1ByDoc.
        /// </summary>
        private async Task InitializeFromApiAsync(string tipodoc, int numero, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCobroDocumcc.Top1ByDoc(tipodoc, numero, codempresa).ConfigureAwait(false);
            if (dto != null)
                Fill(dto, codempresa);
        }

        public static async Task<DetalleCobroDocumcc> CreateAsync(string tipodoc, int numero, int codempresa)
        {
            var instance = new DetalleCobroDocumcc();
            await instance.InitializeFromApiAsync(tipodoc, numero, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Strings start as "", so a record that is never filled, or whose lookup found nothing,
        /// still has non-null text fields.
        /// </summary>
        public DetalleCobroDocumcc()
        {
            tipodoc = "";
            numerodoc = "";
            sucursal = "";
        }

        /// <summary>
        /// Blocking lookup: it chains to the parameterless constructor for defaults, then waits on
        /// the HTTP call. Constructing the object therefore performs network I/O, and any HTTP
        /// failure surfaces as an exception from new.
        /// </summary>
        public DetalleCobroDocumcc(int registro, int codcobro, int codempresa)
            : this()
        {
            var dto = ServiceLocator.DetalleCobroDocumcc.Top1(registro, codcobro, codempresa).GetAwaiter().GetResult();
            if (dto != null)
                Fill(dto, codempresa);
        }

        /// <summary>
        /// By-document variant of the blocking lookup, using Top1ByDoc.
        /// </summary>
        public DetalleCobroDocumcc(string tipodoc, int numero, int codempresa)
            : this()
        {
            var dto = ServiceLocator.DetalleCobroDocumcc.Top1ByDoc(tipodoc, numero, codempresa).GetAwaiter().GetResult();
            if (dto != null)
                Fill(dto, codempresa);
        }

        /// <summary>
        /// codempresa comes from the caller's argument, not from the DTO, while every other field
        /// comes from the response. Null strings are normalized to "".
        /// </summary>
        private void Fill(DetalleCobroDocumccDto dto, int codempresa)
        {
            codcobro = dto.codcobro;
            registro = dto.registro;
            tipodoc = dto.tipodoc ?? "";
            numerodoc = dto.numerodoc ?? "";
            numero = dto.numero;
            montoabono = dto.montoabono;
            this.codempresa = codempresa;
            sucursal = dto.sucursal ?? "";
        }

        /// <summary>
        /// The sync methods from here on only block on their async versions and add no logic of
        /// their own, so behavior changes belong in the async methods.
        /// </summary>
        public DataTable ObtenerTodos(int codcobro, int codempresa)
        {
            return ObtenerTodosAsync(codcobro, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerCodCobroporFactura(string tipodoc, int numero, int codempresa)
        {
            return ObtenerCodCobroporFacturaAsync(tipodoc, numero, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerCodCobroporFactura_Sin_Anular(string tipodoc, int numero, int codempresa)
        {
            return ObtenerCodCobroporFactura_Sin_AnularAsync(tipodoc, numero, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerCodCaja_desdeFactura(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            return ObtenerCodCaja_desdeFacturaAsync(tipodoc, ExcluirTipo, numero, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerCodCaja_desdeFacturaBcoCaj(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            return ObtenerCodCaja_desdeFacturaBcoCajAsync(tipodoc, ExcluirTipo, numero, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerCodCaja_desdeFactura_Documcc(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            return ObtenerCodCaja_desdeFactura_DocumccAsync(tipodoc, ExcluirTipo, numero, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteReg(string tipodoc, int numero, int codempresa)
        {
            return ExisteRegAsync(tipodoc, numero, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            AgregarAsync().GetAwaiter().GetResult();
        }

        public void ActualizaSaldoDocumento(int codempresa, int factura)
        {
            ActualizaSaldoDocumentoAsync(codempresa, factura).GetAwaiter().GetResult();
        }

        public void Eliminar(int codcobro, int codempresa)
        {
            EliminarAsync(codcobro, codempresa).GetAwaiter().GetResult();
        }

        public double ObtenerAbonos(string tipodoc, int nroorigen, int codempresa)
        {
            return ObtenerAbonosAsync(tipodoc, nroorigen, codempresa).GetAwaiter().GetResult();
        }

        private DetalleCobroDocumccDto ToDto()
        {
            return new DetalleCobroDocumccDto
            {
                codcobro = codcobro,
                registro = registro,
                tipodoc = tipodoc ?? "",
                numerodoc = numerodoc ?? "",
                numero = numero,
                montoabono = montoabono,
                codempresa = codempresa,
                sucursal = sucursal ?? ""
            };
        }

        /// <summary>
        /// Rebuilds a generic table from column names and positional rows. A null DTO or null
        /// Columnas yields a table with no columns, and a null Filas yields columns with no rows.
        /// Every column is typed object, so cell types depend on Unwrap.
        /// </summary>
        private static DataTable ToDt(DetalleCobroDocumccTablaDto src)
        {
            var dt = new DataTable();
            if (src == null || src.Columnas == null)
                return dt;
            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas == null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (var fila in src.Filas)
            {
                // Rows are matched to columns by position. With 3 columns, a 2-value row leaves
                // the third slot null, and a 4-value row drops its fourth value.
                var arr = new object[dt.Columns.Count];
                for (var i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    arr[i] = Unwrap(fila[i]);
                dt.Rows.Add(arr);
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts a cell deserialized as object into a plain value a DataTable can hold;
        /// System.Text.Json delivers such cells as JsonElement. Values that are not JsonElement
        /// pass through unchanged, and null becomes DBNull.Value.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers are tried first, so 42 comes back as long 42. 12.5 fails
                        // TryGetInt64 and comes back as double 12.5. The raw text is a last
                        // resort.
                        if (je.TryGetInt64(out var l))
                            return l;
                        if (je.TryGetDouble(out var d))
                            return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    // Objects and arrays are kept as their raw JSON text.
                    default:
                        return je.GetRawText();
                }
            }

            return v;
        }

        #endregion
    }
}
