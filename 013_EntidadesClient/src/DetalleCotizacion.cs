/*
 * Represents one detail line of a quotation and passes reads and writes for such lines to the
 * service reached through ServiceLocator.DetalleCotizacion. The add and modify methods copy the
 * instance's properties into input DTOs, so a caller fills the properties (or loads them through
 * the three-key constructor or CreateAsync) before calling them. The list, count, existence and
 * delete methods use only their arguments. List results are turned into DataTables with fixed
 * column layouts, converting double values to decimal. Each operation comes in an awaitable form
 * and a blocking form that waits on the same service call with GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// An instance has two roles: its properties hold one detail row, and its methods call the
    /// service. Queries and Eliminar ignore the properties, so one instance can run lookups without
    /// touching a row that is being edited in it.
    /// </summary>
    public class DetalleCotizacion
    {
        /// <summary>
        /// Returns the service's count as is, with no local check of the two keys; the blocking
        /// CantReg below makes the same call.
        /// </summary>
        public async Task<int> CantRegAsync(int codcotizacion, int codempresa)
            => await Entidades.Client.ServiceLocator.DetalleCotizacion.CantRegAsync(codcotizacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds a 15-column table from the plain detail list; ObtenerTodos repeats this layout,
        /// so a column change has to be made in both places.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codcotizacion, int codempresa)
        {
            var list = await Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosAsync(codcotizacion, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Rows.Add below fills cells by position, so the order of these column definitions
            // must match the order of the values passed for each row.
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            // The DTO holds doubles but the columns are decimal. The explicit casts in the loop
            // throw OverflowException for NaN, infinity or magnitudes beyond decimal's range,
            // instead of storing them.
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            // A null list is treated as empty, so the caller still gets a table with all 15
            // columns and zero rows. A list of three DTOs gives three rows, each with 15 values in
            // column order.
            foreach (var row in (list ?? new List<DetalleCotizacionListaDto>()))
                dt.Rows.Add(row.codarticulo, row.nombrearticulo, row.codalmacen, row.codimp,
                    (decimal)row.porcdescuento, row.codmedida, (decimal)row.cantidad, (decimal)row.precio,
                    (decimal)row.total, row.tipoorigen, row.nroorigen, row.renglonorigen, (decimal)row.pendiente,
                    row.registro, (decimal)row.totalsindesc);
            return dt;
        }

        /// <summary>
        /// Shares BuildMDt with the blocking ObtenerTodosM. Passing true adds codlista as the 27th
        /// and last column.
        /// </summary>
        public async Task<DataTable> ObtenerTodosMAsync(int codcotizacion, int codempresa)
        {
            var list = await Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosMAsync(codcotizacion, codempresa).ConfigureAwait(false);
            return BuildMDt(list, includeCodlista: true);
        }

        /// <summary>
        /// Unlike ObtenerTodosMAsync it also sends a registro to the service, and its table has no
        /// codlista column (26 columns). Code that reads row["codlista"] from this table finds no
        /// such column.
        /// </summary>
        public async Task<DataTable> ObtenerTodosM2Async(int codcotizacion, int registro, int codempresa)
        {
            var list = await Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosM2Async(codcotizacion, registro, codempresa).ConfigureAwait(false);
            return BuildMDt(list, includeCodlista: false);
        }

        /// <summary>
        /// This layout differs from the other lists: registro comes first, a decimal seleccion
        /// column follows, the three origin columns are left out and codlista is last, for 14
        /// columns in all.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codcotizacion, int codempresa)
        {
            var list = await Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosParaBuscarAsync(codcotizacion, codempresa).ConfigureAwait(false);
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
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            dt.Columns.AddDedup("codlista", typeof(string));
            // seleccion, like the other numeric DTO fields, is cast from double to decimal and is
            // subject to the same overflow rule.
            foreach (var item in (list ?? new List<DetalleCotizacionParaBuscarDto>()))
                dt.Rows.Add(item.registro, (decimal)item.seleccion, item.codarticulo, item.nombrearticulo,
                    item.codalmacen, item.codimp, (decimal)item.porcdescuento, item.codmedida,
                    (decimal)item.cantidad, (decimal)item.precio, (decimal)item.total, (decimal)item.pendiente,
                    (decimal)item.totalsindesc, item.codlista);
            return dt;
        }

        /// <summary>
        /// Takes the quotation key as a string, unlike every other method here, and converts it to
        /// an int before calling the service.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codcotizacion, int codempresa)
        {
            // int.TryParse accepts an optional sign and surrounding whitespace, so "120" and " 120
            // " both give 120. Null, empty text, "12a" or a number outside int range fail the
            // parse and are sent as 0.
            if (!int.TryParse(codcotizacion, out var cc))
                cc = 0;
            return await Entidades.Client.ServiceLocator.DetalleCotizacion.ExisteRegAsync(registro, cc, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends 18 properties, including descuento and totalsindesc, which the loading constructor
        /// never fills. String properties are sent as they are, so a null codarticulo or codalmacen
        /// reaches the service as null.
        /// </summary>
        public async Task AgregarAsync()
        {
            var input = new DetalleCotizacionAgregarInputDto
            {
                codarticulo = this.codarticulo,
                cantidad = this.cantidad,
                precio = this.precio,
                total = this.total,
                registro = this.registro,
                codcotizacion = this.codcotizacion,
                codempresa = this.codempresa,
                codalmacen = this.codalmacen,
                codmedida = this.codmedida,
                codimp = this.codimp,
                porcdescuento = this.porcdescuento,
                descuento = this.descuento,
                totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen,
                nroorigen = this.nroorigen,
                renglonorigen = this.renglonorigen,
                pendiente = this.pendiente,
                codmedidasec = this.codmedidasec
            };
            await Entidades.Client.ServiceLocator.DetalleCotizacion.AgregarAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends 29 properties, adding the secondary-unit values, detail text, seller code, list
        /// code and unit prices. Only descripciondetalle, codvendedordetalle and codlista are
        /// turned from null into empty strings; other strings pass through unchanged.
        /// </summary>
        public async Task AgregarMAsync()
        {
            var input = new DetalleCotizacionAgregarMInputDto
            {
                codarticulo = this.codarticulo,
                cantidad = this.cantidad,
                precio = this.precio,
                total = this.total,
                registro = this.registro,
                codcotizacion = this.codcotizacion,
                codempresa = this.codempresa,
                codalmacen = this.codalmacen,
                codmedida = this.codmedida,
                codimp = this.codimp,
                porcdescuento = this.porcdescuento,
                descuento = this.descuento,
                totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen,
                nroorigen = this.nroorigen,
                renglonorigen = this.renglonorigen,
                pendiente = this.pendiente,
                valorsec = this.valorsec,
                contenidosec = this.contenidosec,
                codmedidasec = this.codmedidasec,
                cantidadsec = this.cantidadsec,
                preciosec = this.preciosec,
                totalsec = this.totalsec,
                descripciondetalle = this.descripciondetalle ?? "",
                codvendedordetalle = this.codvendedordetalle ?? "",
                porcrentabilidad = this.porcrentabilidad,
                codlista = this.codlista ?? "",
                precioreal = this.precioreal,
                preciouni = this.preciouni
            };
            await Entidades.Client.ServiceLocator.DetalleCotizacion.AgregarMAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends 17 properties. pendiente, codmedidasec and the secondary-unit values are not part
        /// of this input; codlista is the only string changed from null to empty.
        /// </summary>
        public async Task ModificarAsync()
        {
            var input = new DetalleCotizacionModificarInputDto
            {
                codarticulo = this.codarticulo,
                cantidad = this.cantidad,
                precio = this.precio,
                total = this.total,
                registro = this.registro,
                codcotizacion = this.codcotizacion,
                codempresa = this.codempresa,
                codalmacen = this.codalmacen,
                codmedida = this.codmedida,
                codimp = this.codimp,
                porcdescuento = this.porcdescuento,
                descuento = this.descuento,
                totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen,
                nroorigen = this.nroorigen,
                renglonorigen = this.renglonorigen,
                codlista = this.codlista ?? ""
            };
            await Entidades.Client.ServiceLocator.DetalleCotizacion.ModificarAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same 16 core properties as ModificarAsync plus the two detail strings, each
        /// turned from null into empty. codlista and the secondary values are not included.
        /// </summary>
        public async Task ModificarMAsync()
        {
            var input = new DetalleCotizacionModificarMInputDto
            {
                codarticulo = this.codarticulo,
                cantidad = this.cantidad,
                precio = this.precio,
                total = this.total,
                registro = this.registro,
                codcotizacion = this.codcotizacion,
                codempresa = this.codempresa,
                codalmacen = this.codalmacen,
                codmedida = this.codmedida,
                codimp = this.codimp,
                porcdescuento = this.porcdescuento,
                descuento = this.descuento,
                totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen,
                nroorigen = this.nroorigen,
                renglonorigen = this.renglonorigen,
                descripciondetalle = this.descripciondetalle ?? "",
                codvendedordetalle = this.codvendedordetalle ?? ""
            };
            await Entidades.Client.ServiceLocator.DetalleCotizacion.ModificarMAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the quotation and company keys are sent, not registro. The parameters hide the
        /// properties of the same names, so the instance's own key values play no part here.
        /// </summary>
        public async Task EliminarAsync(int codcotizacion, int codempresa)
            => await Entidades.Client.ServiceLocator.DetalleCotizacion.EliminarAsync(codcotizacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Plain auto-properties with no validation. Numeric values are double here and in the
        /// DTOs, and only the DataTable builders convert them to decimal.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codcotizacion { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double totalsindesc { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public double valorsec { get; set; }
        public double contenidosec { get; set; }
        public string codmedidasec { get; set; }
        public double cantidadsec { get; set; }
        public double preciosec { get; set; }
        public double totalsec { get; set; }
        public string descripciondetalle { get; set; }
        public string codvendedordetalle { get; set; }
        public double porcrentabilidad { get; set; }
        public double precioreal { get; set; }
        public double preciouni { get; set; }
        public string codlista { get; set; }

        /// <summary>
        /// Leaves strings null and numbers zero. Add and modify replace null with empty only for
        /// the strings they coalesce, so other nulls reach the service as they are.
        /// </summary>
        public DetalleCotizacion() { }

        /// <summary>
        /// Loads one row by its three keys and blocks the calling thread until the service answers.
        /// CreateAsync does the same load without blocking.
        /// </summary>
        public DetalleCotizacion(int registro, int codcotizacion, int codempresa)
        {
            var dto = Entidades.Client.ServiceLocator.DetalleCotizacion.Top1Async(registro, codcotizacion, codempresa).GetAwaiter().GetResult();
            // When a row is found, the three keys are taken from the arguments rather than from
            // the DTO, so the instance keeps exactly the keys it was asked for.
            if (dto != null)
            {
                codarticulo = dto.codarticulo;
                cantidad = dto.cantidad;
                precio = dto.precio;
                total = dto.total;
                porcdescuento = dto.porcdescuento;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codcotizacion = codcotizacion;
                codmedida = dto.codmedida;
                codalmacen = dto.codalmacen;
                codimp = dto.codimp;
                tipoorigen = dto.tipoorigen;
                nroorigen = dto.nroorigen;
                renglonorigen = dto.renglonorigen;
                pendiente = dto.pendiente;
                valorsec = dto.valorsec;
                contenidosec = dto.contenidosec;
                codmedidasec = dto.codmedidasec;
                cantidadsec = dto.cantidadsec;
                preciosec = dto.preciosec;
                totalsec = dto.totalsec;
                descripciondetalle = dto.descripciondetalle;
                codvendedordetalle = dto.codvendedordetalle;
                porcrentabilidad = dto.porcrentabilidad;
                codlista = dto.codlista;
                // descuento, totalsindesc and preciouni are not read from the result, so after
                // loading they keep their default of zero.
                precioreal = dto.precioreal;
            }
            else
            {
                // When nothing is found, all strings become empty and all keys become 0, whatever
                // was requested. Unless the requested keys were themselves 0, comparing registro
                // with the requested value tells the caller the row was absent.
                codarticulo = "";
                cantidad = precio = total = porcdescuento = 0;
                this.registro = this.codempresa = this.codcotizacion = 0;
                codmedida = codalmacen = codimp = "";
                tipoorigen = "";
                nroorigen = renglonorigen = 0;
                pendiente = valorsec = contenidosec = cantidadsec = preciosec = totalsec = porcrentabilidad = precioreal = 0;
                descripciondetalle = codvendedordetalle = codmedidasec = codlista = "";
            }
        }

        /// <summary>
        /// Uses the same mapping as the loading constructor but awaits the service call. It is
        /// private and is reached only through CreateAsync.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codcotizacion, int codempresa)
        {
            var dto = await Entidades.Client.ServiceLocator.DetalleCotizacion.Top1Async(registro, codcotizacion, codempresa).ConfigureAwait(false);
            if (dto == null)
            {
                codarticulo = "";
                cantidad = precio = total = porcdescuento = 0;
                this.registro = this.codempresa = this.codcotizacion = 0;
                codmedida = codalmacen = codimp = "";
                tipoorigen = "";
                nroorigen = renglonorigen = 0;
                pendiente = valorsec = contenidosec = cantidadsec = preciosec = totalsec = porcrentabilidad = precioreal = 0;
                descripciondetalle = codvendedordetalle = codmedidasec = codlista = "";
                // Returning here skips the mapping below, which would otherwise read fields from a
                // null DTO.
                return;
            }

            // The keys come from the arguments, as in the constructor; the remaining fields come
            // from the DTO, again without descuento, totalsindesc or preciouni.
            this.registro = registro;
            this.codempresa = codempresa;
            this.codcotizacion = codcotizacion;
            codarticulo = dto.codarticulo;
            cantidad = dto.cantidad;
            precio = dto.precio;
            total = dto.total;
            porcdescuento = dto.porcdescuento;
            codmedida = dto.codmedida;
            codalmacen = dto.codalmacen;
            codimp = dto.codimp;
            tipoorigen = dto.tipoorigen;
            nroorigen = dto.nroorigen;
            renglonorigen = dto.renglonorigen;
            pendiente = dto.pendiente;
            valorsec = dto.valorsec;
            contenidosec = dto.contenidosec;
            codmedidasec = dto.codmedidasec;
            cantidadsec = dto.cantidadsec;
            preciosec = dto.preciosec;
            totalsec = dto.totalsec;
            descripciondetalle = dto.descripciondetalle;
            codvendedordetalle = dto.codvendedordetalle;
            porcrentabilidad = dto.porcrentabilidad;
            codlista = dto.codlista;
            precioreal = dto.precioreal;
        }

        /// <summary>
        /// A constructor cannot await, so this creates an empty instance and then awaits its
        /// initialisation. The result is the same as the three-key constructor, without blocking
        /// the caller.
        /// </summary>
        public static async Task<DetalleCotizacion> CreateAsync(int registro, int codcotizacion, int codempresa)
        {
            var instance = new DetalleCotizacion();
            await instance.InitializeFromApiAsync(registro, codcotizacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Blocking form of CantRegAsync: it waits on the same service task and returns its count.
        /// </summary>
        public int CantReg(int codcotizacion, int codempresa)
            => (Entidades.Client.ServiceLocator.DetalleCotizacion.CantRegAsync(codcotizacion, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking twin of ObtenerTodosAsync with the same 15-column layout and the same
        /// null-to-empty handling.
        /// </summary>
        public DataTable ObtenerTodos(int codcotizacion, int codempresa)
        {
            var list = Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosAsync(codcotizacion, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            foreach (var row in (list ?? new List<DetalleCotizacionListaDto>()))
                dt.Rows.Add(row.codarticulo, row.nombrearticulo, row.codalmacen, row.codimp,
                    (decimal)row.porcdescuento, row.codmedida, (decimal)row.cantidad, (decimal)row.precio,
                    (decimal)row.total, row.tipoorigen, row.nroorigen, row.renglonorigen, (decimal)row.pendiente,
                    row.registro, (decimal)row.totalsindesc);
            return dt;
        }

        /// <summary>
        /// Blocking form of ObtenerTodosMAsync, with codlista included for 27 columns.
        /// </summary>
        public DataTable ObtenerTodosM(int codcotizacion, int codempresa)
        {
            var list = Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosMAsync(codcotizacion, codempresa).GetAwaiter().GetResult();
            return BuildMDt(list, includeCodlista: true);
        }

        /// <summary>
        /// Blocking form of ObtenerTodosM2Async, without codlista (26 columns).
        /// </summary>
        public DataTable ObtenerTodosM2(int codcotizacion, int registro, int codempresa)
        {
            var list = Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosM2Async(codcotizacion, registro, codempresa).GetAwaiter().GetResult();
            return BuildMDt(list, includeCodlista: false);
        }

        /// <summary>
        /// Shared by the four M list methods. The flag decides whether codlista is added as a final
        /// column, and each row's values are laid out in the same order as the columns.
        /// </summary>
        private static DataTable BuildMDt(List<DetalleCotizacionListaMDto> list, bool includeCodlista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("valorsec", typeof(decimal));
            dt.Columns.AddDedup("contenidosec", typeof(decimal));
            dt.Columns.AddDedup("codmedidasec", typeof(string));
            dt.Columns.AddDedup("cantidadsec", typeof(decimal));
            dt.Columns.AddDedup("preciosec", typeof(decimal));
            dt.Columns.AddDedup("totalsec", typeof(decimal));
            dt.Columns.AddDedup("descripciondetalle", typeof(string));
            dt.Columns.AddDedup("codvendedordetalle", typeof(string));
            dt.Columns.AddDedup("porcrentabilidad", typeof(decimal));
            dt.Columns.AddDedup("precioreal", typeof(decimal));
            dt.Columns.AddDedup("preciouni", typeof(decimal));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            // codlista is added last so that the first 26 columns keep the same positions in both
            // layouts.
            if (includeCodlista)
                dt.Columns.AddDedup("codlista", typeof(string));
            foreach (var row in (list ?? new List<DetalleCotizacionListaMDto>()))
            {
                // Two separate Rows.Add calls are needed because passing more values than there
                // are columns throws an ArgumentException. The codlista value must therefore be
                // left out when its column does not exist.
                if (includeCodlista)
                    dt.Rows.Add(row.codarticulo, row.nombrearticulo, row.codalmacen, row.codimp,
                        (decimal)row.porcdescuento, row.codmedida, (decimal)row.cantidad, (decimal)row.precio,
                        (decimal)row.total, row.tipoorigen, row.nroorigen, row.renglonorigen, (decimal)row.pendiente,
                        row.registro, (decimal)row.valorsec, (decimal)row.contenidosec, row.codmedidasec,
                        (decimal)row.cantidadsec, (decimal)row.preciosec, (decimal)row.totalsec,
                        row.descripciondetalle, row.codvendedordetalle, (decimal)row.porcrentabilidad,
                        (decimal)row.precioreal, (decimal)row.preciouni, (decimal)row.totalsindesc, row.codlista);
                else
                    dt.Rows.Add(row.codarticulo, row.nombrearticulo, row.codalmacen, row.codimp,
                        (decimal)row.porcdescuento, row.codmedida, (decimal)row.cantidad, (decimal)row.precio,
                        (decimal)row.total, row.tipoorigen, row.nroorigen, row.renglonorigen, (decimal)row.pendiente,
                        row.registro, (decimal)row.valorsec, (decimal)row.contenidosec, row.codmedidasec,
                        (decimal)row.cantidadsec, (decimal)row.preciosec, (decimal)row.totalsec,
                        row.descripciondetalle, row.codvendedordetalle, (decimal)row.porcrentabilidad,
                        (decimal)row.precioreal, (decimal)row.preciouni, (decimal)row.totalsindesc);
            }
            return dt;
        }

        /// <summary>
        /// Blocking twin of ObtenerTodosParaBuscarAsync, with the same 14-column layout that starts
        /// with registro and seleccion.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codcotizacion, int codempresa)
        {
            var list = Entidades.Client.ServiceLocator.DetalleCotizacion.ObtenerTodosParaBuscarAsync(codcotizacion, codempresa).GetAwaiter().GetResult();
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
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            dt.Columns.AddDedup("codlista", typeof(string));
            foreach (var item in (list ?? new List<DetalleCotizacionParaBuscarDto>()))
                dt.Rows.Add(item.registro, (decimal)item.seleccion, item.codarticulo, item.nombrearticulo,
                    item.codalmacen, item.codimp, (decimal)item.porcdescuento, item.codmedida,
                    (decimal)item.cantidad, (decimal)item.precio, (decimal)item.total, (decimal)item.pendiente,
                    (decimal)item.totalsindesc, item.codlista);
            return dt;
        }

        /// <summary>
        /// Parses the quotation key the same way as ExisteRegAsync: text that does not parse as an
        /// int is sent as 0.
        /// </summary>
        public bool ExisteReg(int registro, string codcotizacion, int codempresa)
        {
            if (!int.TryParse(codcotizacion, out var cc))
                cc = 0;
            return Entidades.Client.ServiceLocator.DetalleCotizacion.ExisteRegAsync(registro, cc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of AgregarAsync, sending the same 18 properties with strings passed
        /// unchanged.
        /// </summary>
        public void Agregar()
        {
            var input = new DetalleCotizacionAgregarInputDto
            {
                codarticulo = this.codarticulo, cantidad = this.cantidad, precio = this.precio, total = this.total,
                registro = this.registro, codcotizacion = this.codcotizacion, codempresa = this.codempresa,
                codalmacen = this.codalmacen, codmedida = this.codmedida, codimp = this.codimp,
                porcdescuento = this.porcdescuento, descuento = this.descuento, totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen, nroorigen = this.nroorigen, renglonorigen = this.renglonorigen,
                pendiente = this.pendiente, codmedidasec = this.codmedidasec
            };
            Entidades.Client.ServiceLocator.DetalleCotizacion.AgregarAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of AgregarMAsync, with the same 29 properties and the same three
        /// null-to-empty strings.
        /// </summary>
        public void AgregarM()
        {
            var input = new DetalleCotizacionAgregarMInputDto
            {
                codarticulo = this.codarticulo, cantidad = this.cantidad, precio = this.precio, total = this.total,
                registro = this.registro, codcotizacion = this.codcotizacion, codempresa = this.codempresa,
                codalmacen = this.codalmacen, codmedida = this.codmedida, codimp = this.codimp,
                porcdescuento = this.porcdescuento, descuento = this.descuento, totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen, nroorigen = this.nroorigen, renglonorigen = this.renglonorigen,
                pendiente = this.pendiente, valorsec = this.valorsec, contenidosec = this.contenidosec,
                codmedidasec = this.codmedidasec, cantidadsec = this.cantidadsec, preciosec = this.preciosec,
                totalsec = this.totalsec, descripciondetalle = this.descripciondetalle ?? "",
                codvendedordetalle = this.codvendedordetalle ?? "", porcrentabilidad = this.porcrentabilidad,
                codlista = this.codlista ?? "", precioreal = this.precioreal, preciouni = this.preciouni
            };
            Entidades.Client.ServiceLocator.DetalleCotizacion.AgregarMAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of ModificarAsync, with the same 17 properties; only codlista is turned
        /// from null into empty.
        /// </summary>
        public void Modificar()
        {
            var input = new DetalleCotizacionModificarInputDto
            {
                codarticulo = this.codarticulo, cantidad = this.cantidad, precio = this.precio, total = this.total,
                registro = this.registro, codcotizacion = this.codcotizacion, codempresa = this.codempresa,
                codalmacen = this.codalmacen, codmedida = this.codmedida, codimp = this.codimp,
                porcdescuento = this.porcdescuento, descuento = this.descuento, totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen, nroorigen = this.nroorigen, renglonorigen = this.renglonorigen,
                codlista = this.codlista ?? ""
            };
            Entidades.Client.ServiceLocator.DetalleCotizacion.ModificarAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of ModificarMAsync: the core properties plus the two detail strings,
        /// without codlista.
        /// </summary>
        public void ModificarM()
        {
            var input = new DetalleCotizacionModificarMInputDto
            {
                codarticulo = this.codarticulo, cantidad = this.cantidad, precio = this.precio, total = this.total,
                registro = this.registro, codcotizacion = this.codcotizacion, codempresa = this.codempresa,
                codalmacen = this.codalmacen, codmedida = this.codmedida, codimp = this.codimp,
                porcdescuento = this.porcdescuento, descuento = this.descuento, totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen, nroorigen = this.nroorigen, renglonorigen = this.renglonorigen,
                descripciondetalle = this.descripciondetalle ?? "", codvendedordetalle = this.codvendedordetalle ?? ""
            };
            Entidades.Client.ServiceLocator.DetalleCotizacion.ModificarMAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of EliminarAsync. It also sends only the quotation and company keys from
        /// its parameters and ignores the instance's properties.
        /// </summary>
        public void Eliminar(int codcotizacion, int codempresa)
            => Entidades.Client.ServiceLocator.DetalleCotizacion.EliminarAsync(codcotizacion, codempresa).GetAwaiter().GetResult();
    }
}
