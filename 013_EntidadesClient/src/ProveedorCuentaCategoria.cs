/*
 * Wraps the supplier account-category service from ServiceLocator.ProveedorCuentaCategoria in an
 * object whose properties hold one record for Agregar. Queries return DataTables. The plain
 * category DTOs go through ToDt, while the provider and client lists go through ToDtLista, which
 * carries codigo, Nombre, boton columns and account-name columns. Each operation exists as an
 * async method and a synchronous twin that blocks with GetAwaiter().GetResult(). Only Agregar
 * reads the instance properties; the other operations work from their arguments.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class ProveedorCuentaCategoria
    {
        /// <summary>
        /// These are the record fields sent by Agregar and AgregarAsync; null strings are sent as
        /// "".
        /// </summary>
        public string codcategoria { get; set; }
        public string codcuentaAdelanto { get; set; }
        public string codcuentaCxP { get; set; }
        public string codcuentaCompra { get; set; }
        public string codcuenta { get; set; }
        public string tipo { get; set; }
        public int codempresa { get; set; }

        public async Task<DataTable> ObtenerTodosAsync(string tipo, int codempresa)
        {
            var list = await ServiceLocator.ProveedorCuentaCategoria.ObtenerTodos(tipo, codempresa).ConfigureAwait(false);
            return ToDt(list);
        }
        /// <summary>
        /// This three-argument overload keeps the ObtenerTodos name but queries by category code
        /// through ObtenerPorCategoria.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codigo, string tipo, int codempresa)
        {
            var list = await ServiceLocator.ProveedorCuentaCategoria.ObtenerPorCategoria(codigo, tipo, codempresa).ConfigureAwait(false);
            return ToDt(list);
        }
        public async Task<DataTable> ObtenerTodosProvAsync(int codempresa)
        {
            var list = await ServiceLocator.ProveedorCuentaCategoria.ObtenerTodosProv(codempresa).ConfigureAwait(false);
            return ToDtLista(list);
        }
        public async Task<DataTable> ObtenerTodosCliAsync(int codempresa)
        {
            var list = await ServiceLocator.ProveedorCuentaCategoria.ObtenerTodosCli(codempresa).ConfigureAwait(false);
            return ToDtLista(list);
        }
        /// <summary>
        /// Only codempresa skips the null replacement, because it is an int; an unset instance
        /// posts "" for every code and 0 as codempresa.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.ProveedorCuentaCategoria.Agregar(new ProveedorCuentaCategoriaDto
            {
                codcategoria = this.codcategoria ?? "",
                codcuentaAdelanto = this.codcuentaAdelanto ?? "",
                codcuentaCxP = this.codcuentaCxP ?? "",
                codcuentaCompra = this.codcuentaCompra ?? "",
                codcuenta = this.codcuenta ?? "",
                codempresa = this.codempresa,
                tipo = this.tipo ?? ""
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Ignores the instance properties; the records to delete are chosen only by the given tipo
        /// and codempresa.
        /// </summary>
        public async Task EliminarAsync(string tipo, int codempresa)
        {
            await ServiceLocator.ProveedorCuentaCategoria.Eliminar(tipo, codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// Passes the input through unchanged and returns the service's result as it is.
        /// </summary>
        public async Task<ProveedorCuentaCategoriaGuardarAtomicoResultDto> GuardarAtomicoAsync(ProveedorCuentaCategoriaGuardarAtomicoInputDto input)
        {
            return await ServiceLocator.ProveedorCuentaCategoria.GuardarAtomico(input).ConfigureAwait(false);
        }

        public ProveedorCuentaCategoria() { }

        /// <summary>
        /// Same as ObtenerTodosAsync(tipo, codempresa), but blocks on the service call before
        /// building the table.
        /// </summary>
        public DataTable ObtenerTodos(string tipo, int codempresa)
        {
            var list = ServiceLocator.ProveedorCuentaCategoria.ObtenerTodos(tipo, codempresa).GetAwaiter().GetResult();
            return ToDt(list);
        }
        /// <summary>
        /// Synchronous form of the category-code query, with the same table layout as
        /// ObtenerTodos(tipo, codempresa).
        /// </summary>
        public DataTable ObtenerTodos(string codigo, string tipo, int codempresa)
        {
            var list = ServiceLocator.ProveedorCuentaCategoria.ObtenerPorCategoria(codigo, tipo, codempresa).GetAwaiter().GetResult();
            return ToDt(list);
        }
        /// <summary>
        /// Provider list for the company, shaped by ToDtLista; ObtenerTodosCli below differs only
        /// in the service method it calls.
        /// </summary>
        public DataTable ObtenerTodosProv(int codempresa)
        {
            var list = ServiceLocator.ProveedorCuentaCategoria.ObtenerTodosProv(codempresa).GetAwaiter().GetResult();
            return ToDtLista(list);
        }
        public DataTable ObtenerTodosCli(int codempresa)
        {
            var list = ServiceLocator.ProveedorCuentaCategoria.ObtenerTodosCli(codempresa).GetAwaiter().GetResult();
            return ToDtLista(list);
        }
        public void Agregar()
        {
            ServiceLocator.ProveedorCuentaCategoria.Agregar(new ProveedorCuentaCategoriaDto
            {
                codcategoria = this.codcategoria ?? "",
                codcuentaAdelanto = this.codcuentaAdelanto ?? "",
                codcuentaCxP = this.codcuentaCxP ?? "",
                codcuentaCompra = this.codcuentaCompra ?? "",
                codcuenta = this.codcuenta ?? "",
                codempresa = this.codempresa,
                tipo = this.tipo ?? ""
            }).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Blocking version of EliminarAsync; like it, it sends only tipo and codempresa.
        /// </summary>
        public void Eliminar(string tipo, int codempresa)
        {
            ServiceLocator.ProveedorCuentaCategoria.Eliminar(tipo, codempresa).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Blocking twin of GuardarAtomicoAsync; GetResult rethrows any exception from the service
        /// as it is.
        /// </summary>
        public ProveedorCuentaCategoriaGuardarAtomicoResultDto GuardarAtomico(ProveedorCuentaCategoriaGuardarAtomicoInputDto input)
        {
            return ServiceLocator.ProveedorCuentaCategoria.GuardarAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds seven typed columns and fills one row per DTO by position, so the Rows.Add
        /// arguments must follow the column order. Null strings become "" and codempresa stays an
        /// int.
        /// </summary>
        private static System.Data.DataTable ToDt(List<ProveedorCuentaCategoriaDto> list)
        {
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codcategoria", typeof(string));
            dt.Columns.AddDedup("codcuentaAdelanto", typeof(string));
            dt.Columns.AddDedup("codcuentaCxP", typeof(string));
            dt.Columns.AddDedup("codcuentaCompra", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipo", typeof(string));
            foreach (var item in list)
            {
                dt.Rows.Add(
                    item.codcategoria ?? "",
                    item.codcuentaAdelanto ?? "",
                    item.codcuentaCxP ?? "",
                    item.codcuentaCompra ?? "",
                    item.codcuenta ?? "",
                    item.codempresa,
                    item.tipo ?? ""
                );
            }
            // AcceptChanges leaves every row Unchanged, so the table starts with no pending
            // changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Fourteen string columns in a fixed order: after codigo and Nombre come four groups, each
        /// a boton column, then an account code, then that account's name column.
        /// </summary>
        private static System.Data.DataTable ToDtLista(List<ProveedorCuentaCategoriaListaDto> list)
        {
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("boton1", typeof(string));
            dt.Columns.AddDedup("codcuentaAdelanto", typeof(string));
            dt.Columns.AddDedup("nombrecuentaingreso1", typeof(string));
            dt.Columns.AddDedup("boton2", typeof(string));
            dt.Columns.AddDedup("codcuentaCxP", typeof(string));
            dt.Columns.AddDedup("nombrecuentainventario", typeof(string));
            dt.Columns.AddDedup("boton3", typeof(string));
            dt.Columns.AddDedup("codcuentaCompra", typeof(string));
            dt.Columns.AddDedup("nombrecuentacosto", typeof(string));
            dt.Columns.AddDedup("boton4", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("nombrecuenta", typeof(string));
            foreach (var item in list)
            {
                // Values are placed by position to match the column list above; every field, the
                // boton ones included, falls back to "" when null.
                dt.Rows.Add(
                    item.codigo ?? "",
                    item.Nombre ?? "",
                    item.boton1 ?? "",
                    item.codcuentaAdelanto ?? "",
                    item.nombrecuentaingreso1 ?? "",
                    item.boton2 ?? "",
                    item.codcuentaCxP ?? "",
                    item.nombrecuentainventario ?? "",
                    item.boton3 ?? "",
                    item.codcuentaCompra ?? "",
                    item.nombrecuentacosto ?? "",
                    item.boton4 ?? "",
                    item.codcuenta ?? "",
                    item.nombrecuenta ?? ""
                );
            }
            dt.AcceptChanges();
            return dt;
        }
    }
}
