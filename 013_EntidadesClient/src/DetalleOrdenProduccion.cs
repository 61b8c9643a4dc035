/*
 * Wraps one production-order detail line as a mutable object and offers lookups that return
 * DataTables. Every operation goes through ServiceLocator.DetalleOrdenProduccion, and each comes
 * in two forms: a blocking one that waits with GetAwaiter().GetResult(), and an Async one that
 * awaits with ConfigureAwait(false). A line is loaded either by the keyed constructor or by
 * CreateAsync; both call Top1 and copy the returned fields into the properties. Agregar and
 * Modificar send the current property values through ToDto, so callers must set the properties
 * first. The list methods turn DTO lists into DataTables with a fixed column order, converting
 * doubles to decimal.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleOrdenProduccion
    {
        /// <summary>
        /// Property names match the DTO fields one to one, so the loaders and ToDto copy them by
        /// name. Quantities, costs and weights are double here and become decimal only in the
        /// DataTables.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double cantidadf { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public double pesoneto { get; set; }
        public double pesobruto { get; set; }
        public int registro { get; set; }
        public int codordenproduccion { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public int codempresa { get; set; }
        public string tipoMovimiento { get; set; }
        public DateTime fecemis2 { get; set; }
        public DateTime fechainc2 { get; set; }
        public string estado { get; set; }
        public string usuario { get; set; }
        public string codcliente2 { get; set; }
        public int color { get; set; }
        public int lotemarcado { get; set; }
        public string talla { get; set; }
        public string tallaM { get; set; }

        /// <summary>
        /// Every string starts as "" so a fresh object never hands null to ToDto or to bound
        /// controls. Both dates start at a fixed early date instead of DateTime.MinValue.
        /// </summary>
        public DetalleOrdenProduccion()
        {
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            tipoMovimiento = "";
            estado = "";
            usuario = "";
            codcliente2 = "";
            talla = "";
            tallaM = "";
            fecemis2 = new DateTime(2000, 1, 1);
            fechainc2 = new DateTime(2000, 1, 1);
        }

        /// <summary>
        /// Chains to this() first, so if Top1 returns null the object keeps the empty defaults. In
        /// that case registro, codordenproduccion and codempresa stay 0, because the keys are
        /// copied only on a hit. The call blocks the constructing thread until the request
        /// finishes, and any exception from the service escapes the constructor.
        /// </summary>
        public DetalleOrdenProduccion(int registro, int codordenproduccion, int codempresa) : this()
        {
            var d = ServiceLocator.DetalleOrdenProduccion.Top1(registro, codordenproduccion, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                // Null strings from the service are replaced with "", keeping the non-null rule
                // set by the parameterless constructor.
                codarticulo = d.codarticulo ?? "";
                cantidad = d.cantidad;
                cantidadf = d.cantidadf;
                costo = d.costo;
                total = d.total;
                pesoneto = d.pesoneto;
                pesobruto = d.pesobruto;
                // The keys are taken from the arguments, not from d, so the object carries exactly
                // the keys that were asked for.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codordenproduccion = codordenproduccion;
                codmedida = d.codmedida ?? "";
                codalmacen = d.codalmacen ?? "";
                tipoMovimiento = d.tipoMovimiento ?? "";
                fecemis2 = d.fecemis2;
                fechainc2 = d.fechainc2;
                estado = d.estado ?? "";
                usuario = d.usuario ?? "";
                codcliente2 = d.codcliente2 ?? "";
                color = d.color;
                lotemarcado = d.lotemarcado;
                talla = d.talla ?? "";
                tallaM = d.tallaM ?? "";
            }
        }

        /// <summary>
        /// Blocking form of CantRegAsync. GetAwaiter().GetResult() rethrows the original exception
        /// rather than an AggregateException.
        /// </summary>
        public int CantReg(int codordenproduccion, int codempresa)
            => ServiceLocator.DetalleOrdenProduccion.CantReg(codordenproduccion, codempresa).GetAwaiter().GetResult();

        public async Task<int> CantRegAsync(int codordenproduccion, int codempresa)
            => await ServiceLocator.DetalleOrdenProduccion.CantReg(codordenproduccion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Rows.Add with an object[] fills columns by position. The column list below and the array
        /// in the loop must therefore stay in the same order, or values land in the wrong column or
        /// fail the column's type.
        /// </summary>
        public DataTable ObtenerTodos(int codordenproduccion, int codempresa)
        {
            var list = ServiceLocator.DetalleOrdenProduccion
                .ObtenerTodos(codordenproduccion, codempresa)
                .GetAwaiter().GetResult();

            var t = new DataTable();
            t.Columns.AddDedup("codarticulo", typeof(string));
            t.Columns.AddDedup("nombrearticulo", typeof(string));
            t.Columns.AddDedup("codalmacen", typeof(string));
            t.Columns.AddDedup("codmedida", typeof(string));
            t.Columns.AddDedup("cantidad", typeof(decimal));
            t.Columns.AddDedup("cantidadf", typeof(decimal));
            t.Columns.AddDedup("costo", typeof(decimal));
            t.Columns.AddDedup("total", typeof(decimal));
            t.Columns.AddDedup("registro", typeof(int));
            t.Columns.AddDedup("pesobruto", typeof(decimal));
            t.Columns.AddDedup("pesoneto", typeof(decimal));

            // Each double is cast to decimal, for example cantidad 12.5 becomes 12.5m. The
            // explicit conversion throws OverflowException for NaN, infinity or values outside the
            // decimal range, so one bad row aborts the whole table.
            foreach (var d in list)
            {
                t.Rows.Add(new object[]
                {
                    d.codarticulo ?? "", d.nombrearticulo ?? "", d.codalmacen ?? "", d.codmedida ?? "",
                    (decimal)d.cantidad, (decimal)d.cantidadf, (decimal)d.costo, (decimal)d.total,
                    d.registro, (decimal)d.pesobruto, (decimal)d.pesoneto
                });
            }
            // AcceptChanges marks every added row Unchanged, so a grid bound to this table reports
            // only later user edits through RowState or GetChanges.
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Same schema and row mapping as ObtenerTodos, only awaited; a change to one must be
        /// repeated in the other.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codordenproduccion, int codempresa)
        {
            var list = await ServiceLocator.DetalleOrdenProduccion
                .ObtenerTodos(codordenproduccion, codempresa)
                .ConfigureAwait(false);

            var t = new DataTable();
            t.Columns.AddDedup("codarticulo", typeof(string));
            t.Columns.AddDedup("nombrearticulo", typeof(string));
            t.Columns.AddDedup("codalmacen", typeof(string));
            t.Columns.AddDedup("codmedida", typeof(string));
            t.Columns.AddDedup("cantidad", typeof(decimal));
            t.Columns.AddDedup("cantidadf", typeof(decimal));
            t.Columns.AddDedup("costo", typeof(decimal));
            t.Columns.AddDedup("total", typeof(decimal));
            t.Columns.AddDedup("registro", typeof(int));
            t.Columns.AddDedup("pesobruto", typeof(decimal));
            t.Columns.AddDedup("pesoneto", typeof(decimal));

            foreach (var d in list)
            {
                t.Rows.Add(new object[]
                {
                    d.codarticulo ?? "", d.nombrearticulo ?? "", d.codalmacen ?? "", d.codmedida ?? "",
                    (decimal)d.cantidad, (decimal)d.cantidadf, (decimal)d.costo, (decimal)d.total,
                    d.registro, (decimal)d.pesobruto, (decimal)d.pesoneto
                });
            }
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Search view with its own schema: registro comes first and seleccion is a decimal column.
        /// The same positional rule ties the column list to the row array.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codordenproduccion, int codempresa)
        {
            var list = ServiceLocator.DetalleOrdenProduccion
                .ObtenerTodosParaBuscar(codordenproduccion, codempresa)
                .GetAwaiter().GetResult();

            var t = new DataTable();
            t.Columns.AddDedup("registro", typeof(int));
            t.Columns.AddDedup("seleccion", typeof(decimal));
            t.Columns.AddDedup("codarticulo", typeof(string));
            t.Columns.AddDedup("nombrearticulo", typeof(string));
            t.Columns.AddDedup("codalmacen", typeof(string));
            t.Columns.AddDedup("codimp", typeof(string));
            t.Columns.AddDedup("porcdescuento", typeof(decimal));
            t.Columns.AddDedup("codmedida", typeof(string));
            t.Columns.AddDedup("cantidad", typeof(decimal));
            t.Columns.AddDedup("precio", typeof(decimal));
            t.Columns.AddDedup("total", typeof(decimal));
            t.Columns.AddDedup("pendiente", typeof(decimal));
            t.Columns.AddDedup("totalsindesc", typeof(decimal));

            foreach (var d in list)
            {
                t.Rows.Add(new object[]
                {
                    d.registro, (decimal)d.seleccion, d.codarticulo ?? "", d.nombrearticulo ?? "",
                    d.codalmacen ?? "", d.codimp ?? "", (decimal)d.porcdescuento, d.codmedida ?? "",
                    (decimal)d.cantidad, (decimal)d.precio, (decimal)d.total, (decimal)d.pendiente, (decimal)d.totalsindesc
                });
            }
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Async twin of ObtenerTodosParaBuscar; keep both column lists and row arrays identical.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codordenproduccion, int codempresa)
        {
            var list = await ServiceLocator.DetalleOrdenProduccion
                .ObtenerTodosParaBuscar(codordenproduccion, codempresa)
                .ConfigureAwait(false);

            var t = new DataTable();
            t.Columns.AddDedup("registro", typeof(int));
            t.Columns.AddDedup("seleccion", typeof(decimal));
            t.Columns.AddDedup("codarticulo", typeof(string));
            t.Columns.AddDedup("nombrearticulo", typeof(string));
            t.Columns.AddDedup("codalmacen", typeof(string));
            t.Columns.AddDedup("codimp", typeof(string));
            t.Columns.AddDedup("porcdescuento", typeof(decimal));
            t.Columns.AddDedup("codmedida", typeof(string));
            t.Columns.AddDedup("cantidad", typeof(decimal));
            t.Columns.AddDedup("precio", typeof(decimal));
            t.Columns.AddDedup("total", typeof(decimal));
            t.Columns.AddDedup("pendiente", typeof(decimal));
            t.Columns.AddDedup("totalsindesc", typeof(decimal));

            foreach (var d in list)
            {
                t.Rows.Add(new object[]
                {
                    d.registro, (decimal)d.seleccion, d.codarticulo ?? "", d.nombrearticulo ?? "",
                    d.codalmacen ?? "", d.codimp ?? "", (decimal)d.porcdescuento, d.codmedida ?? "",
                    (decimal)d.cantidad, (decimal)d.precio, (decimal)d.total, (decimal)d.pendiente, (decimal)d.totalsindesc
                });
            }
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Unlike the other methods, the order code here is a string. The API client escapes it
        /// into the query string.
        /// </summary>
        public bool ExisteReg(int registro, string codordenproduccion, int codempresa)
            => ServiceLocator.DetalleOrdenProduccion.ExisteReg(registro, codordenproduccion, codempresa).GetAwaiter().GetResult();

        public async Task<bool> ExisteRegAsync(int registro, string codordenproduccion, int codempresa)
            => await ServiceLocator.DetalleOrdenProduccion.ExisteReg(registro, codordenproduccion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot of the current properties, keys included, and reads nothing back, so
        /// the object is not refreshed after insertion.
        /// </summary>
        public void Agregar()
            => ServiceLocator.DetalleOrdenProduccion.Agregar(ToDto()).GetAwaiter().GetResult();

        public async Task AgregarAsync()
            => await ServiceLocator.DetalleOrdenProduccion.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Overload tied to a specific order (codOP). Both formula overloads share FormulaToDt, so
        /// their tables have the same schema.
        /// </summary>
        public DataTable ObtenerFormulaOP(string codarticulo, int codOP, int codempresa, string almacen)
        {
            var list = ServiceLocator.DetalleOrdenProduccion
                .ObtenerFormulaOPPorOP(codarticulo, codOP, codempresa, almacen)
                .GetAwaiter().GetResult();

            return FormulaToDt(list);
        }

        public async Task<DataTable> ObtenerFormulaOPAsync(string codarticulo, int codOP, int codempresa, string almacen)
        {
            var list = await ServiceLocator.DetalleOrdenProduccion
                .ObtenerFormulaOPPorOP(codarticulo, codOP, codempresa, almacen)
                .ConfigureAwait(false);

            return FormulaToDt(list);
        }

        /// <summary>
        /// Same table shape as the per-order overload, but the service is asked without an order
        /// code.
        /// </summary>
        public DataTable ObtenerFormulaOP(string codarticulo, int codempresa, string almacen)
        {
            var list = ServiceLocator.DetalleOrdenProduccion
                .ObtenerFormulaOP(codarticulo, codempresa, almacen)
                .GetAwaiter().GetResult();

            return FormulaToDt(list);
        }

        public async Task<DataTable> ObtenerFormulaOPAsync(string codarticulo, int codempresa, string almacen)
        {
            var list = await ServiceLocator.DetalleOrdenProduccion
                .ObtenerFormulaOP(codarticulo, codempresa, almacen)
                .ConfigureAwait(false);

            return FormulaToDt(list);
        }

        /// <summary>
        /// Updates with the same ToDto snapshot. The row to change is identified by whatever
        /// registro, codordenproduccion and codempresa the object currently holds.
        /// </summary>
        public void Modificar()
            => ServiceLocator.DetalleOrdenProduccion.Modificar(ToDto()).GetAwaiter().GetResult();

        public async Task ModificarAsync()
            => await ServiceLocator.DetalleOrdenProduccion.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Uses only its arguments, not the object's properties, and passes no registro.
        /// </summary>
        public void Eliminar(int codordenproduccion, int codempresa)
            => ServiceLocator.DetalleOrdenProduccion.Eliminar(codordenproduccion, codempresa).GetAwaiter().GetResult();

        public async Task EliminarAsync(int codordenproduccion, int codempresa)
            => await ServiceLocator.DetalleOrdenProduccion.Eliminar(codordenproduccion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Duplicates the keyed constructor's field mapping; any change to one copy must be
        /// repeated in the other.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codordenproduccion, int codempresa)
        {
            var d = await ServiceLocator.DetalleOrdenProduccion.Top1(registro, codordenproduccion, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                codarticulo = d.codarticulo ?? "";
                cantidad = d.cantidad;
                cantidadf = d.cantidadf;
                costo = d.costo;
                total = d.total;
                pesoneto = d.pesoneto;
                pesobruto = d.pesobruto;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codordenproduccion = codordenproduccion;
                codmedida = d.codmedida ?? "";
                codalmacen = d.codalmacen ?? "";
                tipoMovimiento = d.tipoMovimiento ?? "";
                fecemis2 = d.fecemis2;
                fechainc2 = d.fechainc2;
                estado = d.estado ?? "";
                usuario = d.usuario ?? "";
                codcliente2 = d.codcliente2 ?? "";
                color = d.color;
                lotemarcado = d.lotemarcado;
                talla = d.talla ?? "";
                tallaM = d.tallaM ?? "";
            }
        }

        /// <summary>
        /// Async replacement for the keyed constructor, since a constructor cannot await. It never
        /// returns null: when no line is found, the instance comes back with its default values and
        /// zero keys.
        /// </summary>
        public static async Task<DetalleOrdenProduccion> CreateAsync(int registro, int codordenproduccion, int codempresa)
        {
            var instance = new DetalleOrdenProduccion();
            await instance.InitializeFromApiAsync(registro, codordenproduccion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Shared by all formula lookups. Stock and StockFaltante are the columns not found in the
        /// other tables, and the same positional rule applies. A null list would make the foreach
        /// throw; the HTTP client returns an empty list instead of null.
        /// </summary>
        private static DataTable FormulaToDt(System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto> list)
        {
            var t = new DataTable();
            t.Columns.AddDedup("codarticulo", typeof(string));
            t.Columns.AddDedup("nombrearticulo", typeof(string));
            t.Columns.AddDedup("codalmacen", typeof(string));
            t.Columns.AddDedup("codmedida", typeof(string));
            t.Columns.AddDedup("cantidad", typeof(decimal));
            t.Columns.AddDedup("costo", typeof(decimal));
            t.Columns.AddDedup("total", typeof(decimal));
            t.Columns.AddDedup("registro", typeof(int));
            t.Columns.AddDedup("Stock", typeof(decimal));
            t.Columns.AddDedup("StockFaltante", typeof(decimal));

            foreach (var d in list)
            {
                t.Rows.Add(new object[]
                {
                    d.codarticulo ?? "", d.nombrearticulo ?? "", d.codalmacen ?? "", d.codmedida ?? "",
                    (decimal)d.cantidad, (decimal)d.costo, (decimal)d.total, d.registro,
                    (decimal)d.Stock, (decimal)d.StockFaltante
                });
            }
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Properties have public setters and may be set to null after construction, so strings are
        /// coalesced to "" again here before being sent.
        /// </summary>
        private DetalleOrdenProduccionDto ToDto() => new DetalleOrdenProduccionDto
        {
            codarticulo = codarticulo ?? "",
            cantidad = cantidad, cantidadf = cantidadf, costo = costo, total = total,
            pesoneto = pesoneto, pesobruto = pesobruto, registro = registro,
            codordenproduccion = codordenproduccion, codempresa = codempresa,
            codmedida = codmedida ?? "", codalmacen = codalmacen ?? "",
            tipoMovimiento = tipoMovimiento ?? "", fecemis2 = fecemis2, fechainc2 = fechainc2,
            estado = estado ?? "", usuario = usuario ?? "", codcliente2 = codcliente2 ?? "",
            color = color, lotemarcado = lotemarcado,
            talla = talla ?? "", tallaM = tallaM ?? ""
        };
    }
}
