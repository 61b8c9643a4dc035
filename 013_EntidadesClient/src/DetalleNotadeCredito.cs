/*
 * Holds one credit-note detail row in mutable properties and moves it to and from a service
 * reached through ServiceLocator.DetalleNotadeCredito. Loading goes through Top1, either blocking
 * in a constructor or awaited in CreateAsync, and copies the returned DTO onto the properties.
 * Saving builds a DTO from the current properties with ToDto. Listing methods fetch DTO lists and
 * copy them into new DataTables whose columns are typed string, int or decimal, converting each
 * double to decimal. Each async method has a synchronous twin that blocks on the same service
 * call.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Counting, listing, existence and delete methods use only their arguments, not the instance's
    /// properties; only Agregar and Modificar, through ToDto, read the properties.
    /// </summary>
    public class DetalleNotadeCredito
    {
        #region Propiedades

        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codnotadecredito { get; set; }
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

        #endregion

        #region Constructores

        /// <summary>
        /// String properties start as empty strings so a fresh instance reads as empty rather than
        /// null; numeric properties stay at zero.
        /// </summary>
        public DetalleNotadeCredito()
        {
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
        }

        /// <summary>
        /// Blocks the calling thread until Top1 completes, because a constructor cannot await; an
        /// exception from the request surfaces unwrapped through GetResult rather than as
        /// AggregateException.
        /// </summary>
        public DetalleNotadeCredito(int registro, int codnotadecredito, int codempresa)
            : this()
        {
            var resultado = ServiceLocator.DetalleNotadeCredito.Top1(registro, codnotadecredito, codempresa).GetAwaiter().GetResult();
            // When no row matches, Top1 gives null and every property keeps its default, including
            // registro, codnotadecredito and codempresa, which stay 0 rather than taking the
            // arguments.
            if (resultado != null)
            {
                codarticulo = resultado.codarticulo ?? "";
                cantidad = resultado.cantidad;
                precio = resultado.precio;
                total = resultado.total;
                porcdescuento = resultado.porcdescuento;
                descuento = resultado.descuento;
                totalsindesc = resultado.totalsindesc;
                // The three keys come from the arguments, not from the DTO, so the instance
                // carries the keys it was asked for.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codnotadecredito = codnotadecredito;
                codmedida = resultado.codmedida ?? "";
                codalmacen = resultado.codalmacen ?? "";
                codimp = resultado.codimp ?? "";
                tipoorigen = resultado.tipoorigen ?? "";
                nroorigen = resultado.nroorigen;
                renglonorigen = resultado.renglonorigen;
                pendiente = resultado.pendiente;
            }
        }

        /// <summary>
        /// Awaitable counterpart of the three-argument constructor: it starts from the
        /// parameterless constructor and fills the same properties without blocking, so a missing
        /// row leaves the same defaults.
        /// </summary>
        public static async Task<DetalleNotadeCredito> CreateAsync(int registro, int codnotadecredito, int codempresa)
        {
            var instance = new DetalleNotadeCredito();
            await instance.InitializeFromApiAsync1(registro, codnotadecredito, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Must stay in step with the copy in the three-argument constructor; a field added to one
        /// and not the other would load differently depending on which path created the instance.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codnotadecredito, int codempresa)
        {
            var resultado = await ServiceLocator.DetalleNotadeCredito.Top1(registro, codnotadecredito, codempresa).ConfigureAwait(false);
            if (resultado != null)
            {
                codarticulo = resultado.codarticulo ?? "";
                cantidad = resultado.cantidad;
                precio = resultado.precio;
                total = resultado.total;
                porcdescuento = resultado.porcdescuento;
                descuento = resultado.descuento;
                totalsindesc = resultado.totalsindesc;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codnotadecredito = codnotadecredito;
                codmedida = resultado.codmedida ?? "";
                codalmacen = resultado.codalmacen ?? "";
                codimp = resultado.codimp ?? "";
                tipoorigen = resultado.tipoorigen ?? "";
                nroorigen = resultado.nroorigen;
                renglonorigen = resultado.renglonorigen;
                pendiente = resultado.pendiente;
            }
        }

        #endregion
        #region Metodos Async

        /// <summary>
        /// Passes straight through to the service; the count depends only on the two arguments.
        /// </summary>
        public async Task<int> CantRegAsync(int codnotadecredito, int codempresa)
        {
            return await ServiceLocator.DetalleNotadeCredito.CantReg(codnotadecredito, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a fresh table on each call; the column order below must match the positional
        /// values in Rows.Add, because Add(params object[]) assigns by position, so the third value
        /// (codalmacen) lands in the third column.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codnotadecredito, int codempresa)
        {
            var lista = await ServiceLocator.DetalleNotadeCredito.ObtenerTodos(codnotadecredito, codempresa).ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            // Amount and quantity columns are decimal while the DTO holds double; the explicit
            // cast per row converts them, for example cantidad 2.5 becomes 2.5m, and it throws
            // OverflowException for NaN, infinity or values beyond decimal's range.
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

            // An empty list leaves a table with all columns and no rows.
            foreach (var d in lista)
            {
                dt.Rows.Add(
                    d.codarticulo ?? "",
                    d.nombrearticulo ?? "",
                    d.codalmacen ?? "",
                    d.codimp ?? "",
                    (decimal)d.porcdescuento,
                    d.codmedida ?? "",
                    (decimal)d.cantidad,
                    (decimal)d.precio,
                    (decimal)d.total,
                    d.tipoorigen ?? "",
                    d.nroorigen,
                    d.renglonorigen,
                    (decimal)d.pendiente,
                    d.registro,
                    (decimal)d.totalsindesc
                );
            }

            // Marks every added row Unchanged, so GetChanges on the returned table reports only
            // edits made after it is returned.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same pattern as ObtenerTodosAsync with a narrower column set led by registro and
        /// seleccion, in the order Rows.Add supplies them.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codnotadecredito, int codempresa)
        {
            var lista = await ServiceLocator.DetalleNotadeCredito.ObtenerTodosParaBuscar(codnotadecredito, codempresa).ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            // seleccion is stored as decimal and cast per row like the amounts below.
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

            foreach (var d in lista)
            {
                dt.Rows.Add(
                    d.registro,
                    (decimal)d.seleccion,
                    d.codarticulo ?? "",
                    d.nombrearticulo ?? "",
                    d.codalmacen ?? "",
                    d.codimp ?? "",
                    (decimal)d.porcdescuento,
                    d.codmedida ?? "",
                    (decimal)d.cantidad,
                    (decimal)d.precio,
                    (decimal)d.total,
                    (decimal)d.pendiente
                );
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Takes the note key as a string and passes it unchanged to the service.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codnotadecredito, int codempresa)
        {
            return await ServiceLocator.DetalleNotadeCredito.ExisteReg(registro, codnotadecredito, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the instance's current properties as converted by ToDto, so they must be set
        /// before the call; nothing is read back afterwards.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleNotadeCredito.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.DetalleNotadeCredito.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Acts on the passed keys only, not on this instance's codnotadecredito and codempresa.
        /// </summary>
        public async Task EliminarAsync(int codnotadecredito, int codempresa)
        {
            await ServiceLocator.DetalleNotadeCredito.Eliminar(codnotadecredito, codempresa).ConfigureAwait(false);
        }

        #endregion

        #region Metodos Sync (backward-compat via GetAwaiter().GetResult())

        /// <summary>
        /// Blocks until the count arrives; an HTTP failure surfaces as its original exception type
        /// because GetResult does not wrap it.
        /// </summary>
        public int CantReg(int codnotadecredito, int codempresa)
            => ServiceLocator.DetalleNotadeCredito.CantReg(codnotadecredito, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Duplicates the column list and row mapping of ObtenerTodosAsync; the two must change
        /// together or sync and async callers get differently shaped tables.
        /// </summary>
        public DataTable ObtenerTodos(int codnotadecredito, int codempresa)
        {
            var lista = ServiceLocator.DetalleNotadeCredito.ObtenerTodos(codnotadecredito, codempresa).GetAwaiter().GetResult();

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

            foreach (var d in lista)
            {
                dt.Rows.Add(
                    d.codarticulo ?? "",
                    d.nombrearticulo ?? "",
                    d.codalmacen ?? "",
                    d.codimp ?? "",
                    (decimal)d.porcdescuento,
                    d.codmedida ?? "",
                    (decimal)d.cantidad,
                    (decimal)d.precio,
                    (decimal)d.total,
                    d.tipoorigen ?? "",
                    d.nroorigen,
                    d.renglonorigen,
                    (decimal)d.pendiente,
                    d.registro,
                    (decimal)d.totalsindesc
                );
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Mirror of ObtenerTodosParaBuscarAsync; both column lists and row mappings must stay
        /// identical.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codnotadecredito, int codempresa)
        {
            var lista = ServiceLocator.DetalleNotadeCredito.ObtenerTodosParaBuscar(codnotadecredito, codempresa).GetAwaiter().GetResult();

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

            foreach (var d in lista)
            {
                dt.Rows.Add(
                    d.registro,
                    (decimal)d.seleccion,
                    d.codarticulo ?? "",
                    d.nombrearticulo ?? "",
                    d.codalmacen ?? "",
                    d.codimp ?? "",
                    (decimal)d.porcdescuento,
                    d.codmedida ?? "",
                    (decimal)d.cantidad,
                    (decimal)d.precio,
                    (decimal)d.total,
                    (decimal)d.pendiente
                );
            }

            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int registro, string codnotadecredito, int codempresa)
            => ServiceLocator.DetalleNotadeCredito.ExisteReg(registro, codnotadecredito, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Like AgregarAsync, sends a snapshot of the properties taken when ToDto runs, before the
        /// call blocks.
        /// </summary>
        public void Agregar()
            => ServiceLocator.DetalleNotadeCredito.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.DetalleNotadeCredito.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codnotadecredito, int codempresa)
            => ServiceLocator.DetalleNotadeCredito.Eliminar(codnotadecredito, codempresa).GetAwaiter().GetResult();

        #endregion

        #region Private

        /// <summary>
        /// Copies every property into a new DTO, turning any null string set after construction
        /// back into an empty string; descuento is included here although the listing tables have
        /// no column for it.
        /// </summary>
        private DetalleNotadeCreditoDto ToDto()
        {
            return new DetalleNotadeCreditoDto
            {
                codarticulo = codarticulo ?? "",
                cantidad = cantidad,
                precio = precio,
                total = total,
                registro = registro,
                codnotadecredito = codnotadecredito,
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
                pendiente = pendiente
            };
        }

        #endregion
    }
}
