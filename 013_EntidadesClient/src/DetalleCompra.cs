/*
 * Client-side model for one line of a compra, with queries, inserts and deletion delegated to
 * ServiceLocator.DetalleCompra. Each table query returns a DetalleCompraTablaDto of column names
 * and loosely typed rows; ToDtTipado turns it into a DataTable after Unwrap converts each value.
 * Single records load through CreateAsync or the three-argument constructor from Top1.
 * AgregarMAsync sends the ToDto line together with header values supplied by the caller. caducidad
 * is a DateTime here but travels as a string: it is parsed on load and formatted as yyyyMMdd on
 * save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleCompra
    {
        /// <summary>
        /// The count comes straight from the service; CantReg blocks on this method.
        /// </summary>
        public async Task<int> CantRegAsync(int codcompra, int codempresa)
        {
            return await ServiceLocator.DetalleCompra.CantReg(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The five table queries share this shape: the service returns column names plus rows, and
        /// ToDtTipado infers each column's type from the data. The result's schema therefore
        /// depends on the server's response, not on fixed code.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codcompra, int codempresa)
        {
            DetalleCompraTablaDto src = await ServiceLocator.DetalleCompra.ObtenerTodos(codcompra, codempresa).ConfigureAwait(false);
            return ToDtTipado(src);
        }

        public async Task<DataTable> ObtenerTodos_AuxAsync(int codcompra, int codempresa)
        {
            DetalleCompraTablaDto src = await ServiceLocator.DetalleCompra.ObtenerTodosAux(codcompra, codempresa).ConfigureAwait(false);
            return ToDtTipado(src);
        }

        public async Task<DataTable> ObtenerTodosMAsync(int codcompra, int codempresa)
        {
            DetalleCompraTablaDto src = await ServiceLocator.DetalleCompra.ObtenerTodosM(codcompra, codempresa).ConfigureAwait(false);
            return ToDtTipado(src);
        }

        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codcompra, int codempresa)
        {
            DetalleCompraTablaDto src = await ServiceLocator.DetalleCompra.ObtenerTodosParaBuscar(codcompra, codempresa).ConfigureAwait(false);
            return ToDtTipado(src);
        }

        /// <summary>
        /// Sends auxiliary fields for one line identified by codcompra, codempresa and registro. It
        /// uses only its arguments, not the instance's properties, and sends null strings as empty
        /// strings.
        /// </summary>
        public async Task AgregarAuxAsync(
            int codcompra,
            int codempresa,
            int registro,
            string gramo,
            string talla,
            string certificacion,
            string piscina,
            string bl,
            string auxiliar)
        {
            DetalleCompraAgregarAuxInputDto input = new DetalleCompraAgregarAuxInputDto
            {
                codcompra = codcompra,
                codempresa = codempresa,
                registro = registro,
                gramo = gramo ?? "",
                talla = talla ?? "",
                certificacion = certificacion ?? "",
                piscina = piscina ?? "",
                bl = bl ?? "",
                auxiliar = auxiliar ?? ""
            };
            await ServiceLocator.DetalleCompra.AgregarAux(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Combines this instance's line from ToDto with header values passed by the caller. Only
        /// the header strings are coalesced here, because ToDto already coalesces the line's
        /// strings.
        /// </summary>
        public async Task AgregarMAsync(
            DateTime fecemis2,
            string estado,
            string usuario,
            string codcliente2)
        {
            DetalleCompraAgregarMInputDto input = new DetalleCompraAgregarMInputDto
            {
                Detalle = ToDto(),
                fecemis2 = fecemis2,
                estado = estado ?? "",
                usuario = usuario ?? "",
                codcliente2 = codcliente2 ?? ""
            };
            await ServiceLocator.DetalleCompra.AgregarM(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no registro, so the request is not scoped to this instance's line.
        /// </summary>
        public async Task EliminarAsync(int codcompra, int codempresa)
        {
            await ServiceLocator.DetalleCompra.Eliminar(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Here caducidad is the cutoff passed to the service, not this instance's caducidad
        /// property.
        /// </summary>
        public async Task<DataTable> ObtenerCaducadosAsync(int codempresa, DateTime caducidad)
        {
            DetalleCompraTablaDto src = await ServiceLocator.DetalleCompra.ObtenerCaducados(codempresa, caducidad).ConfigureAwait(false);
            return ToDtTipado(src);
        }

        /// <summary>
        /// On a null Top1 result no property changes, so the keys stay zero and caducidad keeps the
        /// constructor's default date. codproveedor, fecha, tipodoc and nrodoc are not copied, so
        /// they keep their defaults.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codcompra, int codempresa)
        {
            DetalleCompraDto d = await ServiceLocator.DetalleCompra.Top1(registro, codcompra, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                codarticulo = d.codarticulo ?? "";
                codigoprov = d.codigoprov ?? "";
                cantidad = d.cantidad;
                costo = d.costo;
                total = d.total;
                porcdescuento = d.porcdescuento;

                this.registro = registro;
                this.codempresa = codempresa;
                this.codcompra = codcompra;
                codmedida = d.codmedida ?? "";
                centro = d.centro ?? "";
                codalmacen = d.codalmacen ?? "";
                codimp = d.codimp ?? "";
                tipoorigen = d.tipoorigen ?? "";
                nroorigen = d.nroorigen;
                renglonorigen = d.renglonorigen;
                pendiente = d.pendiente;
                valorsec = d.valorsec;
                contenidosec = d.contenidosec;
                codmedidasec = d.codmedidasec ?? "";
                cantidadsec = d.cantidadsec;
                costosec = d.costosec;
                totalsec = d.totalsec;
                costoiva = d.costoiva;
                totaliva = d.totaliva;
                // The DTO carries caducidad as text. Null or empty maps to the same default date
                // the constructor uses. Otherwise Convert.ToDateTime parses the text with the
                // current culture, and text that culture cannot read throws FormatException.
                caducidad = string.IsNullOrEmpty(d.caducidad) ? Convert.ToDateTime("01/01/1901") : Convert.ToDateTime(d.caducidad);
                lote = d.lote ?? "";
                bonificacion = d.bonificacion;
                aux1 = d.aux1 ?? "";
                aux2 = d.aux2 ?? "";
                aux3 = d.aux3 ?? "";
            }
        }

        /// <summary>
        /// Async factory matching the blocking constructor. The returned instance is either fully
        /// loaded or left with its defaults.
        /// </summary>
        public static async Task<DetalleCompra> CreateAsync(int registro, int codcompra, int codempresa)
        {
            DetalleCompra instance = new DetalleCompra();
            await instance.InitializeFromApiAsync1(registro, codcompra, codempresa).ConfigureAwait(false);
            return instance;
        }

        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codcompra { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public double valorsec { get; set; }
        public double contenidosec { get; set; }
        public string codmedidasec { get; set; }
        public double cantidadsec { get; set; }
        public double costosec { get; set; }
        public double totalsec { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecha { get; set; }
        public string tipodoc { get; set; }
        public int nrodoc { get; set; }
        public double costoiva { get; set; }
        public double totaliva { get; set; }
        public DateTime caducidad { get; set; }
        public string lote { get; set; }
        public int bonificacion { get; set; }
        public string codigoprov { get; set; }
        public string centro { get; set; }
        public string aux1 { get; set; }
        public string aux2 { get; set; }
        public string aux3 { get; set; }

        /// <summary>
        /// Strings start empty and caducidad starts at a fixed default date, so an unloaded
        /// instance still has a date for ToDto to format.
        /// </summary>
        public DetalleCompra()
        {
            codarticulo = "";
            codigoprov = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
            codmedidasec = "";
            codproveedor = "";
            tipodoc = "";
            lote = "";
            centro = "";
            aux1 = "";
            aux2 = "";
            aux3 = "";
            caducidad = Convert.ToDateTime("01/01/1901");
        }

        /// <summary>
        /// Blocking twin of CreateAsync. Its field mapping, including the caducidad parsing, must
        /// stay identical to InitializeFromApiAsync1.
        /// </summary>
        public DetalleCompra(int registro, int codcompra, int codempresa) : this()
        {
            DetalleCompraDto d = ServiceLocator.DetalleCompra.Top1(registro, codcompra, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                codarticulo = d.codarticulo ?? "";
                codigoprov = d.codigoprov ?? "";
                cantidad = d.cantidad;
                costo = d.costo;
                total = d.total;
                porcdescuento = d.porcdescuento;

                this.registro = registro;
                this.codempresa = codempresa;
                this.codcompra = codcompra;
                codmedida = d.codmedida ?? "";
                centro = d.centro ?? "";
                codalmacen = d.codalmacen ?? "";
                codimp = d.codimp ?? "";
                tipoorigen = d.tipoorigen ?? "";
                nroorigen = d.nroorigen;
                renglonorigen = d.renglonorigen;
                pendiente = d.pendiente;
                valorsec = d.valorsec;
                contenidosec = d.contenidosec;
                codmedidasec = d.codmedidasec ?? "";
                cantidadsec = d.cantidadsec;
                costosec = d.costosec;
                totalsec = d.totalsec;
                costoiva = d.costoiva;
                totaliva = d.totaliva;
                caducidad = string.IsNullOrEmpty(d.caducidad) ? Convert.ToDateTime("01/01/1901") : Convert.ToDateTime(d.caducidad);
                lote = d.lote ?? "";
                bonificacion = d.bonificacion;
                aux1 = d.aux1 ?? "";
                aux2 = d.aux2 ?? "";
                aux3 = d.aux3 ?? "";
            }
        }

        /// <summary>
        /// This and the following synchronous methods block on their async counterparts. GetResult
        /// rethrows the original exception instead of an AggregateException.
        /// </summary>
        public int CantReg(int codcompra, int codempresa)
        {
            return CantRegAsync(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codcompra, int codempresa)
        {
            return ObtenerTodosAsync(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            return ObtenerTodos_AuxAsync(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodosM(int codcompra, int codempresa)
        {
            return ObtenerTodosMAsync(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodosParaBuscar(int codcompra, int codempresa)
        {
            return ObtenerTodosParaBuscarAsync(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public void AgregarAux(
            int codcompra,
            int codempresa,
            int registro,
            string gramo,
            string talla,
            string certificacion,
            string piscina,
            string bl,
            string auxiliar)
        {
            AgregarAuxAsync(codcompra, codempresa, registro, gramo, talla, certificacion, piscina, bl, auxiliar)
                .GetAwaiter()
                .GetResult();
        }

        public void AgregarM(
            DateTime fecemis2,
            string estado,
            string usuario,
            string codcliente2)
        {
            AgregarMAsync(fecemis2, estado, usuario, codcliente2).GetAwaiter().GetResult();
        }

        public void Eliminar(int codcompra, int codempresa)
        {
            EliminarAsync(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerCaducados(int codempresa, DateTime caducidad)
        {
            return ObtenerCaducadosAsync(codempresa, caducidad).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the payload for AgregarM. caducidad is written with the invariant culture as
        /// yyyyMMdd, so the text does not depend on the machine's date format. The default date is
        /// sent like any other date, not omitted.
        /// </summary>
        private DetalleCompraDto ToDto()
        {
            return new DetalleCompraDto
            {
                codarticulo = codarticulo ?? "",
                codigoprov = codigoprov ?? "",
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codcompra = codcompra,
                codempresa = codempresa,
                codalmacen = codalmacen ?? "",
                codmedida = codmedida ?? "",
                codimp = codimp ?? "",
                porcdescuento = porcdescuento,
                tipoorigen = tipoorigen ?? "",
                nroorigen = nroorigen,
                renglonorigen = renglonorigen,
                pendiente = pendiente,
                valorsec = valorsec,
                contenidosec = contenidosec,
                codmedidasec = codmedidasec ?? "",
                cantidadsec = cantidadsec,
                costosec = costosec,
                totalsec = totalsec,
                costoiva = costoiva,
                totaliva = totaliva,
                caducidad = caducidad.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                lote = lote ?? "",
                bonificacion = bonificacion,
                centro = centro ?? "",
                aux1 = aux1 ?? "",
                aux2 = aux2 ?? "",
                aux3 = aux3 ?? ""
            };
        }

        private static DataTable ToDt(DetalleCompraTablaDto src)
        {
            DataTable dt = new DataTable();
            if (src == null || src.Columnas == null)
            {
                return dt;
            }

            foreach (string c in src.Columnas)
            {
                dt.Columns.AddDedup(c, typeof(object));
            }

            if (src.Filas == null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (List<object> row in src.Filas)
            {
                object[] vals = new object[dt.Columns.Count];
                for (int j = 0; j < dt.Columns.Count && j < row.Count; j++)
                {
                    vals[j] = Unwrap(row[j]);
                }

                dt.Rows.Add(vals);
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts the service's column-and-row payload into a DataTable. A null src gives an
        /// empty table with no columns. Rows are unwrapped first, so the type check below sees CLR
        /// values rather than JSON elements.
        /// </summary>
        private static DataTable ToDtTipado(DetalleCompraTablaDto src)
        {
            DataTable dt = new DataTable();
            if (src == null)
            {
                return dt;
            }

            // Rows shorter than the column list leave their trailing slots null, and values beyond
            // the column count are dropped.
            int n = src.Columnas.Count;
            List<object[]> filas = new List<object[]>();
            foreach (List<object> row in src.Filas)
            {
                object[] vals = new object[n];
                for (int j = 0; j < n && j < row.Count; j++)
                {
                    vals[j] = Unwrap(row[j]);
                }

                filas.Add(vals);
            }

            // Typing for column j looks only at the first row whose slot j is non-null, then
            // stops. Unwrap turns a JSON null into DBNull, which counts as non-null here and is
            // not a string. Example: with rows ["A", null] and ["B", 5], column 0 becomes string
            // and column 1 becomes object, because the first row's DBNull is seen first.
            for (int j = 0; j < n; j++)
            {
                bool any = false;
                bool anyStr = false;
                foreach (object[] vals in filas)
                {
                    if (vals[j] != null)
                    {
                        any = true;
                        if (vals[j] is string)
                        {
                            anyStr = true;
                        }

                        break;
                    }
                }

                // When no row has a value in slot j, because there are no rows or only short ones,
                // the column defaults to string.
                dt.Columns.AddDedup(src.Columnas[j], anyStr || !any ? typeof(string) : typeof(object));
            }

            foreach (object[] vals in filas)
            {
                DataRow dr = dt.NewRow();
                for (int j = 0; j < n; j++)
                {
                    // Slots left null by short rows are stored as DBNull, the value DataRow uses
                    // for a missing field.
                    dr[j] = vals[j] ?? DBNull.Value;
                }

                dt.Rows.Add(dr);
            }

            // Marks the loaded rows as Unchanged, so later change tracking only reflects edits
            // made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns a JsonElement into a plain value: a string stays a string, a number becomes long
        /// or double, and a boolean becomes bool. A JSON null becomes DBNull, and arrays and
        /// objects become their raw JSON text. Values that are not JsonElement pass through
        /// unchanged, and a plain null becomes DBNull.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null)
            {
                return DBNull.Value;
            }

            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers are tried first so whole numbers keep an exact long value.
                        // Example: 42 gives long 42, while 4.5 fails TryGetInt64 and comes back as
                        // double 4.5.
                        if (je.TryGetInt64(out long l))
                        {
                            return l;
                        }

                        if (je.TryGetDouble(out double x))
                        {
                            return x;
                        }

                        // Fallback when neither numeric conversion succeeds: the number's raw text
                        // is returned.
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    default:
                        return je.GetRawText();
                }
            }

            return v;
        }
    }
}
