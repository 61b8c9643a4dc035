/*
 * Holds one purchase-detail row on the client and talks to the detail service synchronously. The
 * loading constructor and the query and write methods call ServiceLocator.DetalleCompra2 and block
 * on the returned task with GetAwaiter().GetResult(). Queries come back as lists that ListaToDt
 * flattens into a DataTable. Writes build input DTOs, and AgregarM packs the instance's own
 * properties through ToDto. Text values are coalesced to empty strings when they enter the
 * instance, when they go into DTOs and when they go into table rows, so nulls from callers or from
 * the service are not passed on.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;

namespace Entidades.Client
{
    public partial class DetalleCompra2
    {
        #region Constructors

        /// <summary>
        /// Constructor sin parámetros
        /// </summary>
        public DetalleCompra2()
        {
            // Every string property is set to empty here, so a freshly built instance exposes no
            // null text. fecha and caducidad get their starting values from the property
            // initializers instead.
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
        }

        /// <summary>
        /// Constructor que carga los datos directamente desde la API
        /// </summary>
        /// <param name="registro">El registro</param>
        /// <param name="codcompra">El codcompra</param>
        /// <param name="codempresa">El codempresa</param>
        public DetalleCompra2(int registro, int codcompra, int codempresa) : this()
        {
            // Cargar desde API
            var model = ServiceLocator.DetalleCompra2.Top1(registro, codcompra, codempresa).GetAwaiter().GetResult();

            // Because this() has already run, a null model leaves the empty strings and zero
            // numbers in place. GetAwaiter().GetResult() rethrows the task's own exception rather
            // than an AggregateException.
            if (model != null)
            {
                this.codarticulo = model.codarticulo ?? "";
                this.codigoprov = model.codigoprov ?? "";
                this.cantidad = model.cantidad;
                this.costo = model.costo;
                this.total = model.total;
                this.porcdescuento = model.porcdescuento;
                // The keys are taken from the arguments, not from the model.
                // InitializeFromApiAsync1 copies the same fields in the same way, so both loading
                // paths yield the same state.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codcompra = codcompra;
                this.codmedida = model.codmedida ?? "";
                this.centro = model.centro ?? "";
                this.codalmacen = model.codalmacen ?? "";
                this.codimp = model.codimp ?? "";
                this.tipoorigen = model.tipoorigen ?? "";
                this.nroorigen = model.nroorigen;
                this.renglonorigen = model.renglonorigen;
                this.pendiente = model.pendiente;
                this.valorsec = model.valorsec;
                this.contenidosec = model.contenidosec;
                this.codmedidasec = model.codmedidasec ?? "";
                this.cantidadsec = model.cantidadsec;
                this.costosec = model.costosec;
                this.totalsec = model.totalsec;
                this.costoiva = model.costoiva;
                this.totaliva = model.totaliva;
                this.caducidad = model.caducidad;
                this.lote = model.lote ?? "";
                this.bonificacion = model.bonificacion;
            }
        }

        #endregion

        #region Public Properties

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
        public string tipodoc { get; set; }
        public int nrodoc { get; set; }
        public double costoiva { get; set; }
        public double totaliva { get; set; }
        public string lote { get; set; }
        public int bonificacion { get; set; }
        public string codigoprov { get; set; }
        public string centro { get; set; }
        /// <summary>
        /// Both DateTime properties start at a fixed default set by their initializers, which run
        /// before any constructor body. No loading path in this class assigns fecha.
        /// </summary>
        public DateTime fecha { get; set; } = new DateTime(1901, 1, 1);
        public DateTime caducidad { get; set; } = new DateTime(1901, 1, 1);

        #endregion

        #region Public Methods

        /// <summary>
        /// Metodo publico que devuelve los campos del detalle de la compra desde la fuente de datos
        /// </summary>
        /// <param name="codcompra">codcompra</param>
        /// <param name="codempresa">codempresa</param>
        /// <returns>La tabla con los campos que cumple la condición desde la API</returns>
        public DataTable ObtenerTodos(int codcompra, int codempresa)
        {
            // Blocks until the list arrives; an exception from the service call surfaces here
            // unwrapped.
            var list = ServiceLocator.DetalleCompra2.ObtenerTodos(codcompra, codempresa).GetAwaiter().GetResult();
            return ListaToDt(list, includeAux: false);
        }

        /// <summary>
        /// Metodo publico que devuelve los campos del detalle de la compra y de Aux desde la fuente de datos
        /// </summary>
        /// <param name="codcompra">codcompra</param>
        /// <param name="codempresa">codempresa</param>
        /// <returns>La tabla con los campos que cumple la condición desde la API</returns>
        public DataTable ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            // Blocking form of the Aux query; the resulting table carries the four extra Aux
            // columns after the 26 base ones.
            var list = ServiceLocator.DetalleCompra2.ObtenerTodos_Aux(codcompra, codempresa).GetAwaiter().GetResult();
            return ListaToDt(list, includeAux: true);
        }

        /// <summary>
        /// Metodo publico que envía los datos complementarios de un registro especifico del detalle
        /// </summary>
        /// <param name="codcompra">codcompra</param>
        /// <param name="codempresa">codempresa</param>
        /// <param name="registro">registro</param>
        /// <param name="gramo">gramo</param>
        /// <param name="talla">talla</param>
        /// <param name="certificacion">certificacion</param>
        /// <param name="piscina">piscina</param>
        public void AgregarAux(int codcompra, int codempresa, int registro, string gramo, string talla, string certificacion, string piscina)
        {
            // Blocking counterpart of AgregarAuxAsync, with the same null-to-empty handling of the
            // four text values.
            ServiceLocator.DetalleCompra2.AgregarAux(new Entidades.Contracts.Dtos.DetalleCompra2AgregarAuxInputDto
            {
                codcompra = codcompra,
                codempresa = codempresa,
                registro = registro,
                gramo = gramo ?? "",
                talla = talla ?? "",
                certificacion = certificacion ?? "",
                piscina = piscina ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Envía el detalle junto con fecha de emisión, estado, usuario y cliente
        /// </summary>
        /// <param name="fecemis2">fecemis2</param>
        /// <param name="estado">estado</param>
        /// <param name="usuario">usuario</param>
        /// <param name="codcliente2">codcliente2</param>
        public void AgregarM(DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            // ToDto is evaluated when the object initializer runs, so the posted detail reflects
            // the properties as they stand at this call.
            ServiceLocator.DetalleCompra2.AgregarM(new Entidades.Contracts.Dtos.DetalleCompra2AgregarMInputDto
            {
                Detalle = ToDto(),
                fecemis2 = fecemis2,
                estado = estado ?? "",
                usuario = usuario ?? "",
                codcliente2 = codcliente2 ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Metodo para borrar registro en detalle
        /// </summary>
        public void Eliminar(int codcompra, int codempresa)
        {
            // Sends only the two keys; no property of this instance is read.
            ServiceLocator.DetalleCompra2.Eliminar(codcompra, codempresa).GetAwaiter().GetResult();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a new DataTable whose column order is the contract for the positional rows added
        /// below. values[i] lands in the i-th column, so the column list and the index assignments
        /// must change together.
        /// </summary>
        private static DataTable ListaToDt(
            System.Collections.Generic.List<Entidades.Contracts.Dtos.DetalleCompra2ListaDto> list,
            bool includeAux)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            // Numeric amounts are exposed as decimal columns, which matches the explicit (decimal)
            // casts applied to the row values below.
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
            dt.Columns.AddDedup("centro", typeof(string));
            dt.Columns.AddDedup("lote", typeof(string));
            // caducidad is a string column here, filled from the row's caducidad with empty text
            // for null. It is not a DateTime like the property of the same name.
            dt.Columns.AddDedup("caducidad", typeof(string));

            // The Aux columns go last, so indices 0 to 25 mean the same thing in both table
            // shapes.
            if (includeAux)
            {
                dt.Columns.AddDedup("gramo", typeof(string));
                dt.Columns.AddDedup("talla", typeof(string));
                dt.Columns.AddDedup("certificacion", typeof(string));
                dt.Columns.AddDedup("piscina", typeof(string));
            }

            foreach (var row in list)
            {
                // Array length must equal the column count: 26 base columns, or 30 with Aux. For
                // example, with includeAux true, piscina is column 29 and goes in values[29]. A
                // longer array makes Rows.Add throw, and a shorter one leaves the trailing columns
                // at their default value.
                var values = new object[includeAux ? 30 : 26];
                values[0]  = row.codarticulo ?? "";
                values[1]  = row.nombrearticulo ?? "";
                values[2]  = row.codalmacen ?? "";
                values[3]  = row.codimp ?? "";
                // If a source value is floating-point, the explicit decimal cast throws
                // OverflowException for NaN, infinity or magnitudes beyond decimal's range.
                values[4]  = (decimal)row.porcdescuento;
                values[5]  = row.codmedida ?? "";
                values[6]  = (decimal)row.cantidad;
                values[7]  = (decimal)row.costo;
                values[8]  = (decimal)row.total;
                values[9]  = row.tipoorigen ?? "";
                values[10] = row.nroorigen;
                values[11] = row.renglonorigen;
                values[12] = (decimal)row.pendiente;
                values[13] = row.registro;
                values[14] = (decimal)row.costoiva;
                values[15] = (decimal)row.totaliva;
                values[16] = (decimal)row.valorsec;
                values[17] = (decimal)row.contenidosec;
                values[18] = row.codmedidasec ?? "";
                values[19] = (decimal)row.cantidadsec;
                values[20] = (decimal)row.costosec;
                values[21] = (decimal)row.totalsec;
                values[22] = row.codigoprov ?? "";
                values[23] = row.centro ?? "";
                values[24] = row.lote ?? "";
                values[25] = row.caducidad ?? "";
                if (includeAux)
                {
                    values[26] = row.gramo ?? "";
                    values[27] = row.talla ?? "";
                    values[28] = row.certificacion ?? "";
                    values[29] = row.piscina ?? "";
                }
                // Rows.Add maps the array onto the columns defined above by position.
                dt.Rows.Add(values);
            }

            // AcceptChanges marks every added row as Unchanged, so the table starts with no
            // pending changes for callers that inspect RowState or GetChanges.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Copies the properties into the service DTO used by AgregarM. Null strings are coalesced
        /// to empty, so a caller that set a text property to null still sends text.
        /// </summary>
        private Entidades.Contracts.Dtos.DetalleCompra2Dto ToDto()
        {
            return new Entidades.Contracts.Dtos.DetalleCompra2Dto
            {
                codarticulo = codarticulo ?? "",
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codcompra = codcompra,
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

        #endregion
    }
}
