/*
 * Mirrors one detail-row record as mutable public properties and connects it to a remote service
 * reached through ServiceLocator.DetalleFactura. An instance is filled either by the loading
 * constructor, by CreateAsync, or by setting properties directly. Write calls such as Agregar and
 * Modificar send a ToDto snapshot of those properties. Query calls take all their input from
 * arguments and turn tabular replies into DataTables through TablaToDtTipado and Unwrap. Every
 * service operation has a blocking form and an awaitable Async form with the same payload, so the
 * same properties must be set before either form is called.
 */
using Dtos = Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Serves two roles: its properties are the payload for write calls, and the instance is also a
    /// handle for query calls that ignore its state.
    /// </summary>
    public class DetalleFactura
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        /// <summary>
        /// Set only when the loading constructor finds a record; otherwise it stays 0, while
        /// codfactura and codempresa are set in both cases.
        /// </summary>
        public int registro { get; set; }
        public int codfactura { get; set; }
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
        public double costo { get; set; }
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
        public double ice { get; set; }
        public string aux { get; set; }
        public string aux2 { get; set; }
        public string aux3 { get; set; }
        public double ultimocosto { get; set; }
        /// <summary>
        /// Stored as double, but ToDto casts it to int, so 2.75 is sent as 2 and -1.5 as -1.
        /// </summary>
        public double cantfraccion { get; set; }
        public double precfraccion { get; set; }
        public double descfraccion { get; set; }
        /// <summary>
        /// If this was never set it equals default(DateTime), and ToDto sends the fixed date from
        /// its expression instead; fechainc2 is handled the same way.
        /// </summary>
        public DateTime fecemis2 { get; set; }
        public DateTime fechainc2 { get; set; }
        /// <summary>
        /// estado, usuario and codcliente2 travel inside ToDto's snapshot; AgregarM also sends its
        /// own parameters with the same names beside that snapshot.
        /// </summary>
        public string estado { get; set; }
        public string usuario { get; set; }
        public string codcliente2 { get; set; }

        /// <summary>Constructor vacío (Designer).</summary>
        public DetalleFactura()
        {
            // Starts every string property as empty text so that callers and ToDto never see null;
            // numeric and date properties keep their language defaults.
            codarticulo = ""; codmedida = ""; codalmacen = ""; codimp = "";
            tipoorigen = ""; codmedidasec = ""; descripciondetalle = ""; codvendedordetalle = "";
            codlista = ""; aux = ""; aux2 = ""; aux3 = ""; estado = ""; usuario = ""; codcliente2 = "";
        }

        /// <summary>Constructor (sync)</summary>
        public DetalleFactura(int registro, int codfactura, int codempresa) : this()
        {
            // Blocks the calling thread until Top1 completes, and GetAwaiter().GetResult()
            // rethrows the task's own exception rather than wrapping it in an AggregateException.
            var dto = ServiceLocator.DetalleFactura.Top1(registro, codfactura, codempresa).GetAwaiter().GetResult();
            // A null reply means nothing matched the three keys; the else branch keeps a mostly
            // blank instance instead of throwing.
            if (dto != null)
            {
                // Null strings from the DTO become empty text. Only the properties assigned in
                // this block are loaded, so descuento, totalsindesc, costo, preciouni,
                // ultimocosto, the fraction fields, the dates, estado, usuario and codcliente2
                // keep the values set by this().
                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                precio = dto.precio;
                total = dto.total;
                porcdescuento = dto.porcdescuento;
                // The key values come from the arguments, not from the DTO, so the instance always
                // carries the keys that were requested.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codfactura = codfactura;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
                codimp = dto.codimp ?? "";
                tipoorigen = dto.tipoorigen ?? "";
                nroorigen = dto.nroorigen;
                renglonorigen = dto.renglonorigen;
                pendiente = dto.pendiente;
                valorsec = dto.valorsec;
                contenidosec = dto.contenidosec;
                codmedidasec = dto.codmedidasec ?? "";
                cantidadsec = dto.cantidadsec;
                preciosec = dto.preciosec;
                totalsec = dto.totalsec;
                descripciondetalle = dto.descripciondetalle ?? "";
                codvendedordetalle = dto.codvendedordetalle ?? "";
                porcrentabilidad = dto.porcrentabilidad;
                codlista = dto.codlista ?? "";
                precioreal = dto.precioreal;
                ice = dto.ice;
                aux = dto.aux ?? "";
                aux2 = dto.aux2 ?? "";
                aux3 = dto.aux3 ?? "";
            }
            else
            {
                // With no match, registro stays 0 and every other property keeps its this()
                // default, so a later write sends a blank row under these two keys.
                this.codempresa = codempresa;
                this.codfactura = codfactura;
            }
        }

        /// <summary>Constructor asíncrono.</summary>
        public static async Task<DetalleFactura> CreateAsync(int registro, int codfactura, int codempresa)
        {
            var instance = new DetalleFactura();
            // ConfigureAwait(false) lets the load resume without the caller's synchronization
            // context; the caller's own await of CreateAsync still returns to its own context.
            await instance.InitializeFromApiAsync1(registro, codfactura, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Repeats the sync constructor's mapping field for field, so a change to either mapping
        /// must be copied to the other to keep both creation paths equal.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codfactura, int codempresa)
        {
            var dto = await ServiceLocator.DetalleFactura.Top1(registro, codfactura, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                precio = dto.precio;
                total = dto.total;
                porcdescuento = dto.porcdescuento;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codfactura = codfactura;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
                codimp = dto.codimp ?? "";
                tipoorigen = dto.tipoorigen ?? "";
                nroorigen = dto.nroorigen;
                renglonorigen = dto.renglonorigen;
                pendiente = dto.pendiente;
                valorsec = dto.valorsec;
                contenidosec = dto.contenidosec;
                codmedidasec = dto.codmedidasec ?? "";
                cantidadsec = dto.cantidadsec;
                preciosec = dto.preciosec;
                totalsec = dto.totalsec;
                descripciondetalle = dto.descripciondetalle ?? "";
                codvendedordetalle = dto.codvendedordetalle ?? "";
                porcrentabilidad = dto.porcrentabilidad;
                codlista = dto.codlista ?? "";
                precioreal = dto.precioreal;
                ice = dto.ice;
                aux = dto.aux ?? "";
                aux2 = dto.aux2 ?? "";
                aux3 = dto.aux3 ?? "";
            }
            else
            {
                this.codempresa = codempresa;
                this.codfactura = codfactura;
            }
        }

        #region Métodos (sync + async)

        /// <summary>
        /// The plain form blocks on the service task through GetAwaiter().GetResult(), and the
        /// Async form awaits without capturing the context. The same pairing applies to every
        /// operation in this region, and none of the queries reads instance properties.
        /// </summary>
        public int CantReg(int codfactura, int codempresa)
            => ServiceLocator.DetalleFactura.CantReg(codfactura, codempresa).GetAwaiter().GetResult();
        public async Task<int> CantRegAsync(int codfactura, int codempresa)
            => await ServiceLocator.DetalleFactura.CantReg(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The service reply passes through TablaToDtTipado, so a null reply becomes an empty
        /// DataTable with no columns rather than null; the same holds for each ObtenerTodos variant
        /// below.
        /// </summary>
        public DataTable ObtenerTodos(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodos(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodos(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosN(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosN(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosNAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosN(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosM(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosM(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosMAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosM(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosNC(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosNC(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosNCAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosNC(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosNC_sinLimite(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosNC_sinLimite(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosNC_sinLimiteAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosNC_sinLimite(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosParaBuscar(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosParaBuscar(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosParaBuscar(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosParaBuscar2(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosParaBuscar2(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosParaBuscar2Async(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosParaBuscar2(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosParaBuscar3(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosParaBuscar3(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosParaBuscar3Async(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosParaBuscar3(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosParaBuscarFactM(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosParaBuscarFactM(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosParaBuscarFactMAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosParaBuscarFactM(codfactura, codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosSeleccion(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerTodosSeleccion(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosSeleccionAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerTodosSeleccion(codfactura, codempresa).ConfigureAwait(false));

        /// <summary>
        /// A null codproveedor is sent as empty text, so the service never receives null for it.
        /// </summary>
        public DataTable ObtenerDetalleConPlacas(string codproveedor, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerDetalleConPlacas(codproveedor ?? "", codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerDetalleConPlacasAsync(string codproveedor, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerDetalleConPlacas(codproveedor ?? "", codempresa).ConfigureAwait(false));

        public DataTable ObtenerDetalleConPlacas_sinUso(string codproveedor, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerDetalleConPlacasSinUso(codproveedor ?? "", codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerDetalleConPlacas_sinUsoAsync(string codproveedor, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerDetalleConPlacasSinUso(codproveedor ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// fecha1 and fecha2 are passed as strings, unchanged except that null becomes empty text;
        /// no date parsing happens on this side.
        /// </summary>
        public DataTable ObtenerDetalleConPlacas_unico(string codproveedor, string fecha1, string fecha2, int codempresa)
            => TablaToDtTipado(ServiceLocator.DetalleFactura.ObtenerDetalleConPlacasUnico(codproveedor ?? "", fecha1 ?? "", fecha2 ?? "", codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerDetalleConPlacas_unicoAsync(string codproveedor, string fecha1, string fecha2, int codempresa)
            => TablaToDtTipado(await ServiceLocator.DetalleFactura.ObtenerDetalleConPlacasUnico(codproveedor ?? "", fecha1 ?? "", fecha2 ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// Builds its table by hand instead of using TablaToDtTipado: one string column and one row
        /// per item. A null list still yields the column with zero rows, and a null description
        /// becomes empty text.
        /// </summary>
        public DataTable ObtenerDescripciones(int codempresa)
        {
            var list = ServiceLocator.DetalleFactura.ObtenerDescripciones(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("descripciondetalle", typeof(string));
            if (list != null)
                foreach (var x in list)
                    dt.Rows.Add(x.descripciondetalle ?? "");
            // AcceptChanges marks the rows Unchanged, so GetChanges on the returned table reports
            // nothing until the caller edits it.
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Same construction as ObtenerDescripciones, awaited instead of blocking.
        /// </summary>
        public async Task<DataTable> ObtenerDescripcionesAsync(int codempresa)
        {
            var list = await ServiceLocator.DetalleFactura.ObtenerDescripciones(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("descripciondetalle", typeof(string));
            if (list != null)
                foreach (var x in list)
                    dt.Rows.Add(x.descripciondetalle ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// ToDto runs when the call is made, so property changes made after this call starts are
        /// not part of the request.
        /// </summary>
        public void Agregar() => ServiceLocator.DetalleFactura.Agregar(ToDto()).GetAwaiter().GetResult();
        public async Task AgregarAsync() => await ServiceLocator.DetalleFactura.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// The request carries a full ToDto snapshot plus these four parameters. The snapshot also
        /// holds the instance's own fecemis2, estado, usuario and codcliente2, which may differ
        /// from the parameter values.
        /// </summary>
        public void AgregarM(DateTime fecemis2, string estado, string usuario, string codcliente2)
            => ServiceLocator.DetalleFactura.AgregarM(new Dtos.DetalleFacturaAgregarMInputDto { Detalle = ToDto(), fecemis2 = fecemis2, estado = estado ?? "", usuario = usuario ?? "", codcliente2 = codcliente2 ?? "" }).GetAwaiter().GetResult();
        public async Task AgregarMAsync(DateTime fecemis2, string estado, string usuario, string codcliente2)
            => await ServiceLocator.DetalleFactura.AgregarM(new Dtos.DetalleFacturaAgregarMInputDto { Detalle = ToDto(), fecemis2 = fecemis2, estado = estado ?? "", usuario = usuario ?? "", codcliente2 = codcliente2 ?? "" }).ConfigureAwait(false);

        /// <summary>
        /// Sends the same snapshot as Agregar, but to the service's AgregarFM operation.
        /// </summary>
        public void AgregarFM() => ServiceLocator.DetalleFactura.AgregarFM(ToDto()).GetAwaiter().GetResult();
        public async Task AgregarFMAsync() => await ServiceLocator.DetalleFactura.AgregarFM(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// The key properties registro, codfactura and codempresa travel inside the snapshot as set
        /// on the instance, so an instance whose load found nothing sends registro 0.
        /// </summary>
        public void Modificar() => ServiceLocator.DetalleFactura.Modificar(ToDto()).GetAwaiter().GetResult();
        public async Task ModificarAsync() => await ServiceLocator.DetalleFactura.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Acts only on the two arguments; registro and the rest of the instance state are not
        /// sent.
        /// </summary>
        public void Eliminar(int codfactura, int codempresa)
            => ServiceLocator.DetalleFactura.Eliminar(codfactura, codempresa).GetAwaiter().GetResult();
        public async Task EliminarAsync(int codfactura, int codempresa)
            => await ServiceLocator.DetalleFactura.Eliminar(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Returns the service's list as received, with no DataTable conversion; null date strings
        /// are sent as empty text.
        /// </summary>
        public List<Dtos.FacturaBusquedaDto> BuscarFacturasPorRango(int codempresa, string fecha1, string fecha2)
            => ServiceLocator.DetalleFactura.BuscarFacturasPorRango(codempresa, fecha1 ?? "", fecha2 ?? "").GetAwaiter().GetResult();
        public async Task<List<Dtos.FacturaBusquedaDto>> BuscarFacturasPorRangoAsync(int codempresa, string fecha1, string fecha2)
            => await ServiceLocator.DetalleFactura.BuscarFacturasPorRango(codempresa, fecha1 ?? "", fecha2 ?? "").ConfigureAwait(false);

        /// <summary>
        /// Also returns the list untouched; the instance's costo and ultimocosto are neither read
        /// nor updated.
        /// </summary>
        public List<Dtos.DetalleFacturaCostoDto> ObtenerCostos(int codfactura, int codempresa)
            => ServiceLocator.DetalleFactura.ObtenerCostos(codfactura, codempresa).GetAwaiter().GetResult();
        public async Task<List<Dtos.DetalleFacturaCostoDto>> ObtenerCostosAsync(int codfactura, int codempresa)
            => await ServiceLocator.DetalleFactura.ObtenerCostos(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The input is built only from the parameters, with null usuario and host becoming empty
        /// text; this.costo is not changed by the call.
        /// </summary>
        public void ActualizarCosto(int registro, int codfactura, int codempresa, double costo, string usuario, string host)
            => ServiceLocator.DetalleFactura.ActualizarCosto(new Dtos.ActualizarCostoInputDto { registro = registro, codfactura = codfactura, codempresa = codempresa, costo = costo, usuario = usuario ?? "", host = host ?? "" }).GetAwaiter().GetResult();
        public async Task ActualizarCostoAsync(int registro, int codfactura, int codempresa, double costo, string usuario, string host)
            => await ServiceLocator.DetalleFactura.ActualizarCosto(new Dtos.ActualizarCostoInputDto { registro = registro, codfactura = codfactura, codempresa = codempresa, costo = costo, usuario = usuario ?? "", host = host ?? "" }).ConfigureAwait(false);

        #endregion

        #region Helpers

        /// <summary>
        /// Builds a new DTO on each call. Null strings become empty text, cantfraccion is truncated
        /// to int, and an unset date such as DateTime.MinValue is replaced by the fixed date in its
        /// expression, so the service never receives a default date.
        /// </summary>
        private Dtos.DetalleFacturaDto ToDto() => new Dtos.DetalleFacturaDto
        {
            codarticulo = codarticulo ?? "",
            cantidad = cantidad,
            precio = precio,
            total = total,
            registro = registro,
            codfactura = codfactura,
            codempresa = codempresa,
            codmedida = codmedida ?? "",
            codalmacen = codalmacen ?? "",
            codimp = codimp ?? "",
            porcdescuento = porcdescuento,
            descuento = descuento,
            totalsindesc = totalsindesc,
            tipoorigen = tipoorigen ?? "",
            nroorigen = nroorigen,
            renglonorigen = renglonorigen,
            pendiente = pendiente,
            costo = costo,
            valorsec = valorsec,
            contenidosec = contenidosec,
            codmedidasec = codmedidasec ?? "",
            cantidadsec = cantidadsec,
            preciosec = preciosec,
            totalsec = totalsec,
            descripciondetalle = descripciondetalle ?? "",
            codvendedordetalle = codvendedordetalle ?? "",
            porcrentabilidad = porcrentabilidad,
            precioreal = precioreal,
            preciouni = preciouni,
            codlista = codlista ?? "",
            ice = ice,
            aux = aux ?? "",
            aux2 = aux2 ?? "",
            aux3 = aux3 ?? "",
            ultimocosto = ultimocosto,
            cantfraccion = (int)cantfraccion,
            precfraccion = precfraccion,
            descfraccion = descfraccion,
            fecemis2 = fecemis2 == default ? new DateTime(1901, 1, 1) : fecemis2,
            fechainc2 = fechainc2 == default ? new DateTime(1901, 1, 1) : fechainc2,
            estado = estado ?? "",
            usuario = usuario ?? "",
            codcliente2 = codcliente2 ?? ""
        };

        /// <summary>
        /// Convierte DetalleFacturaTablaDto en DataTable.
        /// Una columna es string si su primer valor es string o si no hay filas; si no, object.
        /// </summary>
        private static DataTable TablaToDtTipado(Dtos.DetalleFacturaTablaDto src)
        {
            // Even the null case returns a DataTable, so callers can count rows without checking
            // for null.
            var dt = new DataTable();
            if (src is null) return dt;

            // The declared column list fixes the width, and every row array gets exactly this many
            // slots regardless of the row's own length.
            int ncols = src.Columnas.Count;

            // deserializar todas las filas one-pass
            var filas = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var vals = new object[ncols];
                // A short row leaves its trailing slots null. For example, with 3 columns and a
                // 2-cell row, vals[2] stays null, while extra cells on a long row are ignored.
                for (int i = 0; i < ncols && i < fila.Count; i++)
                    vals[i] = Unwrap(fila[i]);
                filas.Add(vals);
            }

            // inferir tipo de columna: primer valor no-null encontrado por columna
            for (int c = 0; c < ncols; c++)
            {
                // Type inference scans down the column for its first value that is neither null
                // nor DBNull.
                bool encontrado = false;
                bool esString = false;
                foreach (var vals in filas)
                {
                    if (vals[c] is null || vals[c] is DBNull) continue;
                    encontrado = true;
                    // Only that first value decides. A column holding DBNull and then "abc"
                    // becomes string, while DBNull and then 5L becomes object.
                    esString = vals[c] is string;
                    break;
                }
                // A column with no real values falls back to string. A string that Unwrap turned
                // into DateTime counts as non-string, so that column becomes object.
                dt.Columns.AddDedup(src.Columnas[c], esString || !encontrado ? typeof(string) : typeof(object));
            }

            // poblar filas
            foreach (var vals in filas)
            {
                var dr = dt.NewRow();
                for (int c = 0; c < ncols; c++)
                    dr[c] = vals[c] ?? (object)DBNull.Value;
                dt.Rows.Add(dr);
            }

            // Accepting changes leaves every row Unchanged, so the table starts with no pending
            // edits.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Simpler conversion with no type inference: every column is object, and each row array
        /// goes straight to Rows.Add.
        /// </summary>
        private static DataTable TablaToDt(Dtos.DetalleFacturaTablaDto t)
        {
            var dt = new DataTable();
            if (t is null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var filaJson in t.Filas)
            {
                var vals = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < filaJson.Count; i++)
                    vals[i] = Unwrap(filaJson[i]);
                dt.Rows.Add(vals);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Si v es JsonElement devuelve el primitivo de .NET, devolviendo DBNull para null.
        /// Los strings que son fechas se devuelven como DateTime.
        /// </summary>
        private static object Unwrap(object v)
        {
            // A missing value becomes DBNull so it can be stored in a DataRow cell.
            if (v is null) return DBNull.Value;

            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:
                        return DBNull.Value;
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Number:
                        // Whole numbers that fit in a long come back as long, so 42 becomes 42L,
                        // while 3.5 or a value beyond the long range comes back as double.
                        if (je.TryGetInt64(out long l))
                            return l;
                        return je.GetDouble();
                    case JsonValueKind.String:
                        // TryGetDateTime accepts ISO 8601 text, so such strings arrive as DateTime
                        // rather than string; any other text is returned as string.
                        if (je.TryGetDateTime(out var dt))
                            return dt;
                        return je.GetString() ?? "";
                    default:
                        // Objects and arrays are kept as their raw JSON text, not as parsed
                        // structures.
                        return je.GetRawText() ?? "";
                }
            }

            // Values that are not JsonElement, such as a number the serializer already produced,
            // pass through unchanged.
            return v;
        }

        #endregion
    }
}
