/*
 * Wraps the detail rows of a formula for callers that work with DataTable objects and mutable
 * properties. Each operation calls the service exposed by ServiceLocator.DetalleFormula. The Async
 * methods await that call, and each same-named synchronous method blocks on it with
 * GetAwaiter().GetResult(). Lists from the service are copied into newly built DataTables with
 * fixed column sets, and single-row writes send the instance properties through ToDto. An instance
 * is loaded by key through CreateAsync or the three-argument constructor, and both keep the empty
 * defaults when no row comes back.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente para detalle de fórmula. Delegado a la API REST (/api/detalle-formula).
    /// </summary>
    public class DetalleFormula
    {
        /// <summary>
        /// Returns the service's integer result for this formula and company unchanged; nothing is
        /// computed locally.
        /// </summary>
        public async Task<int> CantRegAsync(int codFormula, int codempresa) => await ServiceLocator.DetalleFormula.CantReg(codFormula, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds a three-column table from the rows ObtenerReceta returns; these column names are
        /// capitalised and one has an accent, so readers must use exactly "Artículo", "Cantidad"
        /// and "Costo".
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerRecetaAsync(string codigo, int codempresa)
        {
            var list = await ServiceLocator.DetalleFormula.ObtenerReceta(codigo, codempresa).ConfigureAwait(false);
            var tmp = new System.Data.DataTable();
            tmp.Columns.AddDedup("Artículo", typeof(string));
            tmp.Columns.AddDedup("Cantidad", typeof(double));
            tmp.Columns.AddDedup("Costo", typeof(double));
            // Values are added by position, so their order must match the column order above; a
            // null Articulo is stored as an empty string.
            foreach (var x in list) tmp.Rows.Add(x.Articulo ?? "", x.Cantidad, x.Costo);
            // Marks every added row Unchanged, so the table starts with no pending changes and
            // GetChanges returns nothing until the caller edits it.
            tmp.AcceptChanges();
            return tmp;
        }

        /// <summary>
        /// Same pattern with eight columns whose lowercase names match the DTO fields; registro is
        /// the only integer column.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosAsync(int codFormula, int codempresa)
        {
            var list = await ServiceLocator.DetalleFormula.ObtenerTodos(codFormula, codempresa).ConfigureAwait(false);
            var tmp = new System.Data.DataTable();
            tmp.Columns.AddDedup("codarticulo", typeof(string));
            tmp.Columns.AddDedup("nombrearticulo", typeof(string));
            tmp.Columns.AddDedup("codalmacen", typeof(string));
            tmp.Columns.AddDedup("codmedida", typeof(string));
            tmp.Columns.AddDedup("cantidad", typeof(double));
            tmp.Columns.AddDedup("costo", typeof(double));
            tmp.Columns.AddDedup("total", typeof(double));
            tmp.Columns.AddDedup("registro", typeof(int));
            // Each of the four string fields is coalesced to an empty string, while the three
            // doubles and registro go in as they arrive.
            foreach (var x in list) tmp.Rows.Add(x.codarticulo ?? "", x.nombrearticulo ?? "", x.codalmacen ?? "", x.codmedida ?? "", x.cantidad, x.costo, x.total, x.registro);
            tmp.AcceptChanges();
            return tmp;
        }

        /// <summary>
        /// Extends the ObtenerTodosAsync layout with two more double columns, Stock and
        /// StockFaltante, added last; almacen is passed straight to the service.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerFormulaAsync(string codarticulo, int codempresa, string almacen)
        {
            var list = await ServiceLocator.DetalleFormula.ObtenerFormula(codarticulo, codempresa, almacen).ConfigureAwait(false);
            var tmp = new System.Data.DataTable();
            tmp.Columns.AddDedup("codarticulo", typeof(string));
            tmp.Columns.AddDedup("nombrearticulo", typeof(string));
            tmp.Columns.AddDedup("codalmacen", typeof(string));
            tmp.Columns.AddDedup("codmedida", typeof(string));
            tmp.Columns.AddDedup("cantidad", typeof(double));
            tmp.Columns.AddDedup("costo", typeof(double));
            tmp.Columns.AddDedup("total", typeof(double));
            tmp.Columns.AddDedup("registro", typeof(int));
            tmp.Columns.AddDedup("Stock", typeof(double));
            tmp.Columns.AddDedup("StockFaltante", typeof(double));
            foreach (var x in list) tmp.Rows.Add(x.codarticulo ?? "", x.nombrearticulo ?? "", x.codalmacen ?? "", x.codmedida ?? "", x.cantidad, x.costo, x.total, x.registro, x.Stock, x.StockFaltante);
            tmp.AcceptChanges();
            return tmp;
        }

        /// <summary>
        /// Unlike the other calls, the formula code is passed as a string here.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codFormula, int codempresa) => await ServiceLocator.DetalleFormula.ExisteReg(registro, codFormula, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a DTO built from the current property values, so every property, including the key
        /// fields, must be set before this call.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.DetalleFormula.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync() => await ServiceLocator.DetalleFormula.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Identifies the target only by formula and company; registro and the other properties of
        /// the instance are not sent.
        /// </summary>
        public async Task EliminarAsync(int codFormula, int codempresa) => await ServiceLocator.DetalleFormula.Eliminar(codFormula, codempresa).ConfigureAwait(false);

        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codFormula { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Every string starts empty and every number at zero, and a lookup that finds no row
        /// leaves these values in place.
        /// </summary>
        public DetalleFormula()
        {
            codarticulo = ""; cantidad = 0; costo = 0; total = 0; registro = 0;
            codFormula = 0; codmedida = ""; codalmacen = ""; codempresa = 0;
        }

        /// <summary>
        /// Copies the row returned for the three keys into this instance. When the service returns
        /// null nothing is changed, so CreateAsync hands back the constructor defaults. The key
        /// properties are taken from the arguments, not from the DTO.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codFormula, int codempresa)
        {
            var dto = await ServiceLocator.DetalleFormula.Top1(registro, codFormula, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                costo = dto.costo;
                total = dto.total;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codFormula = codFormula;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
            }
        }

        /// <summary>
        /// Async alternative to the three-argument constructor, because a constructor cannot await;
        /// it builds a default instance and then loads it.
        /// </summary>
        public static async Task<DetalleFormula> CreateAsync(int registro, int codFormula, int codempresa)
        {
            var instance = new DetalleFormula();
            await instance.InitializeFromApiAsync(registro, codFormula, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the defaults are set first. It then blocks on
        /// the same lookup as InitializeFromApiAsync and applies the same field copy, so a change
        /// to one copy must be repeated in the other.
        /// </summary>
        public DetalleFormula(int registro, int codFormula, int codempresa) : this()
        {
            var dto = ServiceLocator.DetalleFormula.Top1(registro, codFormula, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                costo = dto.costo;
                total = dto.total;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codFormula = codFormula;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
            }
        }

        /// <summary>
        /// Blocking counterpart of CantRegAsync; GetResult rethrows the task's exception directly
        /// instead of wrapping it in an AggregateException.
        /// </summary>
        public int CantReg(int codFormula, int codempresa) =>
            ServiceLocator.DetalleFormula.CantReg(codFormula, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Synchronous twin of ObtenerRecetaAsync with the same columns and row mapping.
        /// </summary>
        public System.Data.DataTable ObtenerReceta(string codigo, int codempresa)
        {
            var list = ServiceLocator.DetalleFormula.ObtenerReceta(codigo, codempresa).GetAwaiter().GetResult();
            var tmp = new System.Data.DataTable();
            tmp.Columns.AddDedup("Artículo", typeof(string));
            tmp.Columns.AddDedup("Cantidad", typeof(double));
            tmp.Columns.AddDedup("Costo", typeof(double));
            foreach (var x in list) tmp.Rows.Add(x.Articulo ?? "", x.Cantidad, x.Costo);
            tmp.AcceptChanges();
            return tmp;
        }

        /// <summary>
        /// Blocking version of ObtenerTodosAsync; keep the two column lists identical so callers
        /// always see one shape.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int codFormula, int codempresa)
        {
            var list = ServiceLocator.DetalleFormula.ObtenerTodos(codFormula, codempresa).GetAwaiter().GetResult();
            var tmp = new System.Data.DataTable();
            tmp.Columns.AddDedup("codarticulo", typeof(string));
            tmp.Columns.AddDedup("nombrearticulo", typeof(string));
            tmp.Columns.AddDedup("codalmacen", typeof(string));
            tmp.Columns.AddDedup("codmedida", typeof(string));
            tmp.Columns.AddDedup("cantidad", typeof(double));
            tmp.Columns.AddDedup("costo", typeof(double));
            tmp.Columns.AddDedup("total", typeof(double));
            tmp.Columns.AddDedup("registro", typeof(int));
            foreach (var x in list) tmp.Rows.Add(x.codarticulo ?? "", x.nombrearticulo ?? "", x.codalmacen ?? "", x.codmedida ?? "", x.cantidad, x.costo, x.total, x.registro);
            tmp.AcceptChanges();
            return tmp;
        }

        /// <summary>
        /// Blocking version of ObtenerFormulaAsync, including the Stock and StockFaltante columns.
        /// </summary>
        public System.Data.DataTable ObtenerFormula(string codarticulo, int codempresa, string almacen)
        {
            var list = ServiceLocator.DetalleFormula.ObtenerFormula(codarticulo, codempresa, almacen).GetAwaiter().GetResult();
            var tmp = new System.Data.DataTable();
            tmp.Columns.AddDedup("codarticulo", typeof(string));
            tmp.Columns.AddDedup("nombrearticulo", typeof(string));
            tmp.Columns.AddDedup("codalmacen", typeof(string));
            tmp.Columns.AddDedup("codmedida", typeof(string));
            tmp.Columns.AddDedup("cantidad", typeof(double));
            tmp.Columns.AddDedup("costo", typeof(double));
            tmp.Columns.AddDedup("total", typeof(double));
            tmp.Columns.AddDedup("registro", typeof(int));
            tmp.Columns.AddDedup("Stock", typeof(double));
            tmp.Columns.AddDedup("StockFaltante", typeof(double));
            foreach (var x in list) tmp.Rows.Add(x.codarticulo ?? "", x.nombrearticulo ?? "", x.codalmacen ?? "", x.codmedida ?? "", x.cantidad, x.costo, x.total, x.registro, x.Stock, x.StockFaltante);
            tmp.AcceptChanges();
            return tmp;
        }

        public bool ExisteReg(int registro, string codFormula, int codempresa) =>
            ServiceLocator.DetalleFormula.ExisteReg(registro, codFormula, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// As in AgregarAsync, the DTO reflects the properties at the moment of the call.
        /// </summary>
        public void Agregar() => ServiceLocator.DetalleFormula.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.DetalleFormula.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codFormula, int codempresa) => ServiceLocator.DetalleFormula.Eliminar(codFormula, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Maps properties one to one onto the DTO, and any string a caller has set to null is sent
        /// as an empty string.
        /// </summary>
        private DetalleFormulaDto ToDto()
        {
            return new DetalleFormulaDto
            {
                codarticulo = codarticulo ?? "", cantidad = cantidad, costo = costo, total = total, registro = registro,
                codFormula = codFormula, codempresa = codempresa, codmedida = codmedida ?? "", codalmacen = codalmacen ?? ""
            };
        }
    }
}
