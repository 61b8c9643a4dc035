/*
 * Presents comanda data from ServiceLocator.Comanda in the DataTable shapes the forms expect, and
 * carries a comanda's fields for insertion. Each operation has an async version and a synchronous
 * twin that blocks on the same service call with GetAwaiter().GetResult(). Grid results arrive as
 * FacturaTablaDto and pass through BuildTabla, which types the named date columns as DateTime and
 * turns JsonElement cells into native values through UnwrapCelda. Instances are filled by the
 * parameterless constructor plus setters, by CreateAsync, or by the two-argument constructor.
 * Agregar sends the current property values through ToDto.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Envoltorio de Comanda sobre API. Devuelve DataTable idéntico al SPA (columnas y tipos DATE),
    /// así los formularios ven el mismo shape y no dependen del transporte.
    /// </summary>
    public class Comanda
    {
        /// <summary>
        /// Builds a fixed table of three string columns. It has one row when the service returns a
        /// record and zero rows when it returns null, so callers must check Rows.Count before
        /// reading row 0.
        /// </summary>
        public async Task<DataTable> Top1Async(int comanda, int codempresa)
        {
            var d = await ServiceLocator.Comanda.Top1Async(comanda, codempresa).ConfigureAwait(false);
            var t = new DataTable();
            t.Columns.AddDedup("codcliente", typeof(string));
            t.Columns.AddDedup("codlista", typeof(string));
            t.Columns.AddDedup("nrocontrol", typeof(string));
            if (d != null)
            {
                var dr = t.NewRow();
                // Null strings from the DTO become empty strings, so these columns never hold
                // DBNull.
                dr["codcliente"] = d.codcliente ?? "";
                dr["codlista"] = d.codlista ?? "";
                dr["nrocontrol"] = d.nrocontrol ?? "";
                t.Rows.Add(dr);
            }
            return t;
        }

        /// <summary>
        /// Only fecemis and fecvenc become DateTime columns; every other column is typed object.
        /// </summary>
        public async Task<DataTable> Top2Async(int codfactura, int codempresa)
            => BuildTabla(await ServiceLocator.Comanda.Top2Async(codfactura, codempresa).ConfigureAwait(false),
                          "fecemis", "fecvenc");

        /// <summary>
        /// Here only the Emision column is converted to DateTime.
        /// </summary>
        public async Task<DataTable> ObtenerTodoGridControlAsync(string vSucursal, int codempresa)
            => BuildTabla(await ServiceLocator.Comanda.ObtenerTodoGridControlSucursalAsync(vSucursal, codempresa).ConfigureAwait(false),
                          "Emision");

        /// <summary>
        /// Posts a snapshot of this instance's properties, taken by ToDto at the moment of the
        /// call.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.Comanda.AgregarAsync(ToDto()).ConfigureAwait(false);
        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.Comanda.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        public async Task ActualizarStatusAsync(string status, int codComanda, int codempresa)
            => await ServiceLocator.Comanda.ActualizarStatusAsync(status, codComanda, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The keys are set first, so they survive even when the service returns null. Only five
        /// fields are copied from the result; the rest keep what the parameterless constructor set.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codComanda, int codempresa)
        {
            this.codComanda = codComanda;
            this.codempresa = codempresa;
            var d = await ServiceLocator.Comanda.Top1CompletoAsync(codComanda, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                codcliente = d.codcliente ?? "";
                codvendedor = d.codvendedor ?? "";
                porcdescuento = d.porcdescuento;
                codlista = d.codlista ?? "";
                nrocontrol = d.nrocontrol ?? "";
            }
        }

        /// <summary>
        /// Variante asíncrona del ctor (codigo, empresa): crea la instancia y copia los campos del Top1 completo.
        /// </summary>
        public static async Task<Comanda> CreateAsync(int codComanda, int codempresa)
        {
            // Created through the parameterless constructor, so the string and date defaults are
            // in place before the remote fields are copied.
            var instance = new Comanda();
            await instance.InitializeFromApiAsync1(codComanda, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codComanda { get; set; }
        public string codcliente { get; set; }
        public string ruccliente { get; set; }
        public string codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double descuentoAj { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string codlista { get; set; }
        public double montocredito { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }
        public string formadepago { get; set; }
        public double costo { get; set; }
        public string autorizado { get; set; }
        public int codarqueo { get; set; }
        public double SubtotalSinDesc { get; set; }
        public double Efectivo { get; set; }
        public double Cambio { get; set; }
        public string numeroplanillaexp { get; set; }

        /// <summary>
        /// Every string property starts empty and both dates start at the fixed value shown, so
        /// ToDto sends no null strings unless a caller sets one afterwards.
        /// </summary>
        public Comanda()
        {
            codcliente = ""; ruccliente = ""; codvendedor = "";
            fecemis = new DateTime(1901, 1, 1); fecvenc = new DateTime(1901, 1, 1);
            nrocontrol = ""; descripcion = ""; impuestostring = ""; ordencompra = "";
            status = ""; codlista = ""; nroautorizacion = ""; codcorrelativo = "";
            formadepago = ""; autorizado = ""; numeroplanillaexp = "";
        }

        /// <summary>
        /// Ctor de 2 args. Pre-fetching del Top1 completo: los formularios instancian con
        /// (codigo, empresa) y esperan los campos copiados.
        /// </summary>
        public Comanda(int codComanda, int codempresa) : this()
        {
            this.codComanda = codComanda;
            this.codempresa = codempresa;
            // Blocks the constructing thread until the service call completes. The copy that
            // follows matches InitializeFromApiAsync1, so both creation paths fill the same
            // fields.
            var d = ServiceLocator.Comanda.Top1CompletoAsync(codComanda, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                codcliente = d.codcliente ?? "";
                codvendedor = d.codvendedor ?? "";
                porcdescuento = d.porcdescuento;
                codlista = d.codlista ?? "";
                nrocontrol = d.nrocontrol ?? "";
            }
        }

        /// <summary>
        /// Synchronous twin of Top1Async, with the same zero-or-one-row result.
        /// </summary>
        public DataTable Top1(int comanda, int codempresa)
        {
            var d = ServiceLocator.Comanda.Top1Async(comanda, codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("codcliente", typeof(string));
            t.Columns.AddDedup("codlista", typeof(string));
            t.Columns.AddDedup("nrocontrol", typeof(string));
            if (d != null)
            {
                var r = t.NewRow();
                r["codcliente"] = d.codcliente ?? "";
                r["codlista"] = d.codlista ?? "";
                r["nrocontrol"] = d.nrocontrol ?? "";
                t.Rows.Add(r);
            }
            return t;
        }

        public DataTable Top2(int codfactura, int codempresa)
            => BuildTabla(ServiceLocator.Comanda.Top2Async(codfactura, codempresa).GetAwaiter().GetResult(),
                          "fecemis", "fecvenc");

        public DataTable ObtenerTodoGridControl(string vSucursal, int codempresa)
            => BuildTabla(ServiceLocator.Comanda.ObtenerTodoGridControlSucursalAsync(vSucursal, codempresa).GetAwaiter().GetResult(),
                          "Emision");

        /// <summary>
        /// Blocking counterpart of AgregarAsync. GetResult rethrows the service's exception
        /// directly, not wrapped in AggregateException.
        /// </summary>
        public void Agregar() => ServiceLocator.Comanda.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public int ObtenerNumero(int codempresa)
            => ServiceLocator.Comanda.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        public void ActualizarStatus(string status, int codComanda, int codempresa)
            => ServiceLocator.Comanda.ActualizarStatusAsync(status, codComanda, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Maps properties one to one into the insert DTO. A property reaches the server only if it
        /// is listed here.
        /// </summary>
        private ComandaAgregarInputDto ToDto() => new ComandaAgregarInputDto
        {
            codComanda = codComanda,
            codcliente = codcliente,
            ruccliente = ruccliente,
            codvendedor = codvendedor,
            fecemis = fecemis,
            fecvenc = fecvenc,
            condpago = condpago,
            nrocontrol = nrocontrol,
            descripcion = descripcion,
            porcdescuento = porcdescuento,
            descuento = descuento,
            descuentoAj = descuentoAj,
            subtotal = subtotal,
            impuesto = impuesto,
            otro = otro,
            total = total,
            saldo = saldo,
            impuestostring = impuestostring,
            codempresa = codempresa,
            ordencompra = ordencompra,
            status = status,
            exento = exento,
            tarifaiva = tarifaiva,
            numeroplanillaexp = numeroplanillaexp,
            codlista = codlista,
            montocredito = montocredito,
            nroautorizacion = nroautorizacion,
            formadepago = formadepago,
            codcorrelativo = codcorrelativo,
            costo = costo,
            ice = ice,
            SubtotalSinDesc = SubtotalSinDesc,
            Efectivo = Efectivo,
            Cambio = Cambio,
            autorizado = autorizado
        };

        /// <summary>
        /// Turns the service's list of column names and row arrays into a DataTable. A null source
        /// or null column list yields an empty table with no columns.
        /// </summary>
        private static DataTable BuildTabla(FacturaTablaDto src, params string[] columnasFecha)
        {
            var t = new DataTable();
            if (src == null || src.Columnas == null) { t.AcceptChanges(); return t; }
            // Date names are compared case-insensitively, so a server column named FECEMIS still
            // becomes a DateTime column for "fecemis".
            var fechaSet = columnasFecha != null && columnasFecha.Length > 0
                ? new System.Collections.Generic.HashSet<string>(columnasFecha, StringComparer.OrdinalIgnoreCase)
                : null;
            foreach (var n in src.Columnas)
                t.Columns.AddDedup(n, fechaSet != null && fechaSet.Contains(n) ? typeof(DateTime) : typeof(object));
            if (src.Filas != null)
            {
                foreach (var fila in src.Filas)
                {
                    var vals = new object[t.Columns.Count];
                    // The loop stops at whichever is shorter. Cells past the column count are
                    // dropped, and a short row leaves nulls that Rows.Add turns into the column
                    // default, DBNull.
                    for (int i = 0; i < t.Columns.Count && i < fila.Count; i++)
                    {
                        var v = UnwrapCelda(fila[i]);
                        // Convertir DATEs serializadas como JsonElement.String a DateTime
                        // (el form cast-ea esos valores directo y NO soporta string en cast)
                        if (t.Columns[i].DataType == typeof(DateTime))
                        {
                            // A string cell such as an ISO timestamp is parsed with the invariant
                            // culture, so the result does not depend on the machine's regional
                            // settings. DBNull is kept as is.
                            v = v is DBNull ? DBNull.Value : Convert.ToDateTime(v, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        vals[i] = v;
                    }
                    t.Rows.Add(vals);
                }
            }
            // Marks every row Unchanged, so the table starts with no pending changes for
            // GetChanges or RowState checks.
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Des-serializa las celdas que System.Text.Json deja como JsonElement (DBNull, string, number, bool)
        /// a tipos .NET nativos para que el formulario los pueda castear sin problema.
        /// </summary>
        private static object UnwrapCelda(object v)
        {
            // A null cell maps to DBNull, the value DataTable uses for missing data.
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String: return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come back as long and fractions as decimal. For example, 42
                        // yields 42L, while 3.5 fails TryGetInt64 and yields 3.5m. Only values
                        // outside the decimal range, such as 1e300, fall through to double.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        if (je.TryGetDouble(out var db)) return db;
                        // Raw JSON text is the last resort for numbers that no numeric type
                        // accepts.
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // Objects and arrays are returned as their raw JSON text, not parsed.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
