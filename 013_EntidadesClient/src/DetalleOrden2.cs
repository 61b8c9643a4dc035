/*
 * Wraps the detalle-orden-2 service behind an object whose public properties double as one
 * editable detail line and whose methods read or change lines through
 * ServiceLocator.DetalleOrden2. Read methods turn the service's DTO lists into DataTables:
 * ObtenerTodos and ObtenerTodos_Aux share one column layout built by AddListaCols and filled by
 * BuildListaValues, the Aux variant appends seven string columns, and ObtenerTodosParaBuscar has a
 * layout of its own. Write methods build input DTOs from their arguments, and only AgregarM also
 * reads the instance's properties, through ToDto, so those must be set before calling it. Every
 * operation exists as a blocking call and as an Async twin that runs the same steps.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Adapter — mantiene la firma de la clase WinForms original (DetalleOrden2)
    /// y delega el trabajo de IO al servicio de detalle de orden.
    /// Expone cada operación en versión sync y en versión Async.
    /// </summary>
    public class DetalleOrden2
    {
        // ------------------------------------------------------------------
        // Campos del detalle — permiten `new DetalleOrden2()`
        // antes de poblar campo-a-campo (caso habitual del consumer).
        // ------------------------------------------------------------------
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codorden2 { get; set; }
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
        public string lote { get; set; }
        public DateTime caducidad { get; set; }
        public int bonificacion { get; set; }
        public string codigoprov { get; set; }
        public string centro { get; set; }

        /// <summary>
        /// Gives every string property an empty value and both dates a fixed default, so an
        /// instance filled field by field carries no null strings, and no DateTime.MinValue, into
        /// ToDto for the fields the caller leaves unset.
        /// </summary>
        public DetalleOrden2()
        {
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
            codmedidasec = "";
            codproveedor = "";
            tipodoc = "";
            lote = "";
            codigoprov = "";
            centro = "";
            fecha = new DateTime(1901, 1, 1);
            caducidad = new DateTime(1901, 1, 1);
        }

        // ==================================================================
        // API sync (formato viejo) — espera el resultado del servicio.
        // ==================================================================

        // -------------------------------------------------------------
        // ObtenerTodos — sync
        // -------------------------------------------------------------
        public DataTable ObtenerTodos(int codorden, int codempresa)
        {
            // Blocks the calling thread until the service task finishes; GetAwaiter().GetResult()
            // rethrows the task's own exception rather than an AggregateException, so service
            // failures reach the caller unchanged. The codempresa parameter, not the instance
            // property of the same name, is what gets sent.
            var lista = ServiceLocator.DetalleOrden2
                .ObtenerTodos(codorden, codempresa).GetAwaiter().GetResult();

            var dt = new DataTable();
            // Rows.Add maps an object array to columns by position, so the value order in
            // BuildListaValues must stay identical to the column order in AddListaCols.
            AddListaCols(dt);
            foreach (var d in lista)
            {
                AddListaRow(dt, d);
            }
            // Marks every added row as Unchanged, so the table comes back with no pending changes
            // and GetChanges reports only edits the consumer makes later.
            dt.AcceptChanges();
            return dt;
        }

        // -------------------------------------------------------------
        // ObtenerTodos_Aux — sync
        // -------------------------------------------------------------
        public DataTable ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            // The key passed here is codcompra rather than an order code; the blocking pattern is
            // the same as in ObtenerTodos.
            var auxLista = ServiceLocator.DetalleOrden2
                .ObtenerTodos_Aux(codcompra, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            AddListaCols(dt);
            // These seven columns follow the 23 shared ones, so in each row their values sit at
            // indexes 23 to 29; caducidad is a string column here, unlike the DateTime property of
            // this class.
            dt.Columns.AddDedup("centro", typeof(string));
            dt.Columns.AddDedup("lote", typeof(string));
            dt.Columns.AddDedup("caducidad", typeof(string));
            dt.Columns.AddDedup("gramo", typeof(string));
            dt.Columns.AddDedup("talla", typeof(string));
            dt.Columns.AddDedup("certificacion", typeof(string));
            dt.Columns.AddDedup("piscina", typeof(string));
            foreach (var d in auxLista)
            {
                var vals = BuildListaValues(d);
                // The array is widened by exactly seven slots after the 23 shared values are
                // copied in; a column added above needs a matching slot here and in
                // ObtenerTodos_AuxAsync, or values shift into the wrong columns.
                var ext = new object[vals.Length + 7];
                Array.Copy(vals, ext, vals.Length);
                // Null strings from the DTO become empty strings, so these cells never hold a
                // missing value.
                ext[vals.Length + 0] = d.centro ?? "";
                ext[vals.Length + 1] = d.lote ?? "";
                ext[vals.Length + 2] = d.caducidad ?? "";
                ext[vals.Length + 3] = d.gramo ?? "";
                ext[vals.Length + 4] = d.talla ?? "";
                ext[vals.Length + 5] = d.certificacion ?? "";
                ext[vals.Length + 6] = d.piscina ?? "";
                dt.Rows.Add(ext);
            }
            dt.AcceptChanges();
            return dt;
        }

        // -------------------------------------------------------------
        // ObtenerTodosParaBuscar — sync
        // -------------------------------------------------------------
        public DataTable ObtenerTodosParaBuscar(int codorden, int codempresa)
        {
            var lista = ServiceLocator.DetalleOrden2
                .ObtenerTodosParaBuscar(codorden, codempresa).GetAwaiter().GetResult();

            // Uses a separate twelve-column layout led by registro and seleccion instead of
            // AddListaCols, so changes to the shared helpers do not affect this table.
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));

            foreach (var d in lista)
            {
                // Values follow the exact column order above; numeric DTO values are cast to
                // decimal to fit the decimal columns and null strings become empty strings.
                dt.Rows.Add(new object[]
                {
                    d.registro, (decimal)d.seleccion,
                    d.codarticulo ?? "", d.nombrearticulo ?? "",
                    d.codalmacen ?? "", d.codimp ?? "",
                    (decimal)d.porcdescuento, d.codmedida ?? "",
                    (decimal)d.cantidad, (decimal)d.costo,
                    (decimal)d.total, (decimal)d.pendiente
                });
            }
            dt.AcceptChanges();
            return dt;
        }

        // -------------------------------------------------------------
        // AgregarAux — sync wrapper.
        // -------------------------------------------------------------
        public void AgregarAux(int codorden, int codempresa, int registro,
                              string gramo, string talla, string certificacion,
                              string piscina)
        {
            // Builds the input from the arguments alone, reading no property of this instance;
            // null text arguments are sent as empty strings.
            ServiceLocator.DetalleOrden2.AgregarAux(new DetalleOrden2AgregarAuxInputDto
            {
                codorden = codorden,
                codempresa = codempresa,
                registro = registro,
                gramo = gramo ?? "",
                talla = talla ?? "",
                certificacion = certificacion ?? "",
                piscina = piscina ?? ""
            }).GetAwaiter().GetResult();
        }

        // -------------------------------------------------------------
        // AgregarM — sync wrapper.
        // -------------------------------------------------------------
        public void AgregarM(DateTime fecemis2, string estado, string usuario,
                             string codcliente2)
        {
            // ToDto copies this instance's current property values into the Detalle payload, so
            // the properties must be filled before this call, and changes made to the instance
            // afterwards are not part of the request.
            ServiceLocator.DetalleOrden2.AgregarM(new DetalleOrden2AgregarMInputDto
            {
                Detalle = ToDto(),
                fecemis2 = fecemis2,
                estado = estado ?? "",
                usuario = usuario ?? "",
                codcliente2 = codcliente2 ?? ""
            }).GetAwaiter().GetResult();
        }

        // -------------------------------------------------------------
        // Eliminar — sync wrapper.
        // -------------------------------------------------------------
        public void Eliminar(int codorden, int codempresa)
        {
            // Identifies the lines to remove only by codorden and codempresa; instance properties
            // play no part.
            ServiceLocator.DetalleOrden2.Eliminar(codorden, codempresa)
                .GetAwaiter().GetResult();
        }

        // ==================================================================
        // API async.
        // ==================================================================

        // -------------------------------------------------------------
        // ObtenerTodosAsync
        // -------------------------------------------------------------
        public async Task<DataTable> ObtenerTodosAsync(int codorden, int codempresa)
        {
            // ConfigureAwait(false) lets the rest of this method, including building the table,
            // continue off the caller's synchronization context; the caller's own await still
            // resumes on its context.
            var lista = await ServiceLocator.DetalleOrden2
                .ObtenerTodos(codorden, codempresa).ConfigureAwait(false);

            var tabla = new DataTable();
            // Same column layout and row builder as the blocking ObtenerTodos, so both versions
            // return tables with identical schemas.
            AddListaCols(tabla);
            foreach (var item in lista)
            {
                AddListaRow(tabla, item);
            }
            tabla.AcceptChanges();
            return tabla;
        }

        // -------------------------------------------------------------
        // ObtenerTodos_AuxAsync
        // -------------------------------------------------------------
        public async Task<DataTable> ObtenerTodos_AuxAsync(int codcompra, int codempresa)
        {
            var auxLista = await ServiceLocator.DetalleOrden2
                .ObtenerTodos_Aux(codcompra, codempresa).ConfigureAwait(false);

            // Repeats the extended layout of ObtenerTodos_Aux column for column; the two must be
            // changed together.
            var tabla = new DataTable();
            AddListaCols(tabla);
            tabla.Columns.AddDedup("centro", typeof(string));
            tabla.Columns.AddDedup("lote", typeof(string));
            tabla.Columns.AddDedup("caducidad", typeof(string));
            tabla.Columns.AddDedup("gramo", typeof(string));
            tabla.Columns.AddDedup("talla", typeof(string));
            tabla.Columns.AddDedup("certificacion", typeof(string));
            tabla.Columns.AddDedup("piscina", typeof(string));
            foreach (var item in auxLista)
            {
                var baseVals = BuildListaValues(item);
                var fila = new object[baseVals.Length + 7];
                Array.Copy(baseVals, fila, baseVals.Length);
                // pos equals 23, the number of shared values, so the seven aux values fill indexes
                // 23 to 29 in the same order as their columns.
                int pos = baseVals.Length;
                fila[pos] = item.centro ?? "";
                fila[pos + 1] = item.lote ?? "";
                fila[pos + 2] = item.caducidad ?? "";
                fila[pos + 3] = item.gramo ?? "";
                fila[pos + 4] = item.talla ?? "";
                fila[pos + 5] = item.certificacion ?? "";
                fila[pos + 6] = item.piscina ?? "";
                tabla.Rows.Add(fila);
            }
            tabla.AcceptChanges();
            return tabla;
        }

        // -------------------------------------------------------------
        // ObtenerTodosParaBuscarAsync
        // -------------------------------------------------------------
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codorden, int codempresa)
        {
            var lista = await ServiceLocator.DetalleOrden2
                .ObtenerTodosParaBuscar(codorden, codempresa).ConfigureAwait(false);

            // Repeats the twelve-column search layout of ObtenerTodosParaBuscar; keep both lists
            // in step.
            var tabla = new DataTable();
            tabla.Columns.AddDedup("registro", typeof(int));
            tabla.Columns.AddDedup("seleccion", typeof(decimal));
            tabla.Columns.AddDedup("codarticulo", typeof(string));
            tabla.Columns.AddDedup("nombrearticulo", typeof(string));
            tabla.Columns.AddDedup("codalmacen", typeof(string));
            tabla.Columns.AddDedup("codimp", typeof(string));
            tabla.Columns.AddDedup("porcdescuento", typeof(decimal));
            tabla.Columns.AddDedup("codmedida", typeof(string));
            tabla.Columns.AddDedup("cantidad", typeof(decimal));
            tabla.Columns.AddDedup("costo", typeof(decimal));
            tabla.Columns.AddDedup("total", typeof(decimal));
            tabla.Columns.AddDedup("pendiente", typeof(decimal));

            foreach (var item in lista)
            {
                tabla.Rows.Add(new object[]
                {
                    item.registro, (decimal)item.seleccion,
                    item.codarticulo ?? "", item.nombrearticulo ?? "",
                    item.codalmacen ?? "", item.codimp ?? "",
                    (decimal)item.porcdescuento, item.codmedida ?? "",
                    (decimal)item.cantidad, (decimal)item.costo,
                    (decimal)item.total, (decimal)item.pendiente
                });
            }
            tabla.AcceptChanges();
            return tabla;
        }

        // -------------------------------------------------------------
        // AgregarAuxAsync
        // -------------------------------------------------------------
        public async Task AgregarAuxAsync(int codorden, int codempresa, int registro,
                                          string gramo, string talla, string certificacion,
                                          string piscina)
        {
            // Null arguments are turned into empty strings before sending, as in the blocking
            // AgregarAux.
            var input = new DetalleOrden2AgregarAuxInputDto
            {
                codorden = codorden,
                codempresa = codempresa,
                registro = registro,
                gramo = gramo ?? "",
                talla = talla ?? "",
                certificacion = certificacion ?? "",
                piscina = piscina ?? ""
            };
            await ServiceLocator.DetalleOrden2.AgregarAux(input).ConfigureAwait(false);
        }

        // -------------------------------------------------------------
        // AgregarMAsync
        // -------------------------------------------------------------
        public async Task AgregarMAsync(DateTime fecemis2, string estado, string usuario,
                                        string codcliente2)
        {
            // ToDto runs here, before the await, so property changes made while the request is in
            // flight are not sent.
            var input = new DetalleOrden2AgregarMInputDto
            {
                Detalle = ToDto(),
                fecemis2 = fecemis2,
                estado = estado ?? "",
                usuario = usuario ?? "",
                codcliente2 = codcliente2 ?? ""
            };
            await ServiceLocator.DetalleOrden2.AgregarM(input).ConfigureAwait(false);
        }

        // -------------------------------------------------------------
        // EliminarAsync
        // -------------------------------------------------------------
        public async Task EliminarAsync(int codorden, int codempresa)
        {
            // Failures from the service surface through the task this method returns.
            await ServiceLocator.DetalleOrden2.Eliminar(codorden, codempresa)
                .ConfigureAwait(false);
        }

        // ------------------------------------------------------------------
        // Helpers
        // ------------------------------------------------------------------
        private static void AddListaCols(DataTable dt)
        {
            // Defines the 23 shared columns whose order BuildListaValues follows: index 0 is
            // codarticulo, index 13 is registro and index 22 is codigoprov.
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("costoiva", typeof(decimal));
            dt.Columns.AddDedup("totaliva", typeof(decimal));
            dt.Columns.AddDedup("valorsec", typeof(decimal));
            dt.Columns.AddDedup("contenidosec", typeof(decimal));
            dt.Columns.AddDedup("codmedidasec", typeof(string));
            dt.Columns.AddDedup("cantidadsec", typeof(decimal));
            dt.Columns.AddDedup("costosec", typeof(decimal));
            dt.Columns.AddDedup("totalsec", typeof(decimal));
            dt.Columns.AddDedup("codigoprov", typeof(string));
        }

        /// <summary>
        /// Used only by the ObtenerTodos pair; the Aux variants call BuildListaValues directly
        /// because they must append seven values before adding the row.
        /// </summary>
        private static void AddListaRow(DataTable dt, DetalleOrden2ListaDto d)
        {
            dt.Rows.Add(BuildListaValues(d));
        }

        /// <summary>
        /// Returns the 23 values in AddListaCols order, with null strings replaced by empty strings
        /// and numeric fields cast to decimal for the decimal columns; nroorigen, renglonorigen and
        /// registro go in without a cast for the int columns.
        /// </summary>
        private static object[] BuildListaValues(DetalleOrden2ListaDto d)
        {
            return new object[]
            {
                d.codarticulo ?? "", d.nombrearticulo ?? "",
                d.codalmacen ?? "", d.codimp ?? "",
                (decimal)d.porcdescuento, d.codmedida ?? "",
                (decimal)d.cantidad, (decimal)d.costo,
                (decimal)d.total, d.tipoorigen ?? "",
                d.nroorigen, d.renglonorigen,
                (decimal)d.pendiente, d.registro,
                (decimal)d.costoiva, (decimal)d.totaliva,
                (decimal)d.valorsec, (decimal)d.contenidosec,
                d.codmedidasec ?? "", (decimal)d.cantidadsec,
                (decimal)d.costosec, (decimal)d.totalsec, d.codigoprov ?? ""
            };
        }

        /// <summary>
        /// Copies the properties into the DTO that AgregarM sends, coalescing null strings again
        /// because any property can be set to null after construction; fecha, codproveedor, tipodoc
        /// and nrodoc are not copied, so setting them does not change what AgregarM sends.
        /// </summary>
        private DetalleOrden2Dto ToDto()
        {
            return new DetalleOrden2Dto
            {
                codarticulo = codarticulo ?? "",
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codorden2 = codorden2,
                codempresa = codempresa,
                codmedida = codmedida ?? "",
                codalmacen = codalmacen ?? "",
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
                caducidad = caducidad,
                lote = lote ?? "",
                bonificacion = bonificacion,
                codigoprov = codigoprov ?? "",
                centro = centro ?? ""
            };
        }
    }
}
