/*
 * Provides awaitable counterparts of the Compra2 service bridge. Each method awaits the same
 * ServiceLocator.Compra2 call as its blocking twin and shapes the result the same way, so both
 * versions return the same DataTable schema and values. Every await uses ConfigureAwait(false), so
 * the code after it may run on a thread-pool thread rather than the caller's context. The
 * DataTable is built there and handed back through the task. AgregarAsync and ModificarAsync
 * snapshot the instance through ToDto at call time.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public partial class Compra2
    {
        #region Partial / Async methods

        /// <summary>
        /// A null DTO yields an empty table that still carries every BuildDt column; otherwise one
        /// row is added and then marked Unchanged.
        /// </summary>
        public async Task<DataTable> Top1Async(int codcompra, int codempresa)
        {
            // The continuation does not capture the caller's synchronization context, so building
            // the table does not depend on that context being free.
            var dto = await ServiceLocator.Compra2.Top1ByCodigo(codcompra, codempresa).ConfigureAwait(false);
            var dt = BuildDt();
            if (dto != null) AppendRow(dt, dto);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns the service count unchanged. A faulted service task surfaces its exception when
        /// the returned task is awaited.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa) =>
            await ServiceLocator.Compra2.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Appends one BuildDt row per DTO, in the order the service returns them. An empty list
        /// gives a table with columns and no rows.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var items = await ServiceLocator.Compra2.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = BuildDt();
            foreach (var d in items) AppendRow(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Repeats the seven-column schema of ObtenerTodosCriterio. A column change made in one
        /// must be made in the other, or the sync and async results will differ.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var items = await ServiceLocator.Compra2.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("codcompra", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombreproveedor", typeof(string));
            // Null strings become "", a null boxed fecemis becomes DBNull.Value and total is cast
            // to decimal, matching the blocking version value for value.
            foreach (var d in items)
                dt.Rows.Add(d.Tipo ?? "", d.codcompra, d.codproveedor ?? "",
                    (object)d.fecemis ?? DBNull.Value, d.Documento ?? "", (decimal)d.total, d.nombreproveedor ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public async Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa) =>
            await ServiceLocator.Compra2.ExisteOrdenRelacionado(codorden, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRecepcionRelacionadoAsync(int codrecepcion, int codempresa) =>
            await ServiceLocator.Compra2.ExisteRecepcionRelacionado(codrecepcion, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa) =>
            await ServiceLocator.Compra2.ExisteRequisicionRelacionado(codrequisicion, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.ExisteReg(codcompra, codempresa).ConfigureAwait(false);

        /// <summary>
        /// ToDto is evaluated before the await, so the DTO holds the property values present at
        /// call time. Changes made to the instance while the call is pending are not sent.
        /// </summary>
        public async Task AgregarAsync() =>
            await ServiceLocator.Compra2.Agregar(ToDto()).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(int codempresa) =>
            await ServiceLocator.Compra2.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async Task ModificarAsync() =>
            await ServiceLocator.Compra2.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.Eliminar(codcompra, codempresa).ConfigureAwait(false);

        public async Task ActualizarCompraDocumentoAsync(int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.ActualizarCompraDocumento(codcompra, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegCompraAsync(string codproveedor, string documento, int codempresa) =>
            await ServiceLocator.Compra2.ExisteRegCompra(codproveedor, documento, codempresa).ConfigureAwait(false);

        public async Task AnularCompraAsync(int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.AnularCompra(codcompra, codempresa).ConfigureAwait(false);

        public async Task AnularCompra_RevertirAsync(int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.AnularCompra_Revertir(codcompra, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Packs the arguments into an input DTO. This instance's saldo property is not updated by
        /// the call.
        /// </summary>
        public async Task ActualizarSaldoAsync(double saldo, int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.ActualizarSaldo(new Compra2ActualizarSaldoInputDto { saldo = saldo, codcompra = codcompra, codempresa = codempresa }).ConfigureAwait(false);

        public async Task<string> ObtenerRetencionAsync(string nrocompra, int codempresa) =>
            await ServiceLocator.Compra2.ObtenerRetencion(nrocompra, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerCodCompraAsync(string nrocompra, int codempresa) =>
            await ServiceLocator.Compra2.ObtenerCodCompra(nrocompra, codempresa).ConfigureAwait(false);

        public async Task ActualizarRetencionAsync(int retencion, int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.ActualizarRetencion(new Compra2ActualizarRetencionInputDto { retencion = retencion, codcompra = codcompra, codempresa = codempresa }).ConfigureAwait(false);

        public async Task ActualizaPreciosAsync(int codcompra, int codempresa) =>
            await ServiceLocator.Compra2.ActualizaPrecios(codcompra, codempresa).ConfigureAwait(false);

        /// <summary>
        /// As in IniciaCompra, a returned code of 0 yields an empty codCompra table, and any other
        /// value, such as 12, yields a single row holding it.
        /// </summary>
        public async Task<DataTable> IniciaCompraAsync(int codempresa)
        {
            var cod = await ServiceLocator.Compra2.IniciaCompra(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codCompra", typeof(int));
            if (cod != 0) dt.Rows.Add(cod);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Keeps the same eleven columns and casts as ObtenerTodosGrid; Impuesto, Total, Saldo and
        /// Retenido land in decimal columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosGridAsync(int codempresa)
        {
            var items = await ServiceLocator.Compra2.ObtenerTodosGrid(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(int));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("Estado", typeof(string));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Plazo", typeof(int));
            dt.Columns.AddDedup("Impuesto", typeof(decimal));
            dt.Columns.AddDedup("Total", typeof(decimal));
            dt.Columns.AddDedup("Saldo", typeof(decimal));
            dt.Columns.AddDedup("Retenido", typeof(decimal));
            dt.Columns.AddDedup("Usuario", typeof(string));
            foreach (var d in items)
                dt.Rows.Add(d.Codigo, d.Proveedor ?? "", d.Documento ?? "", d.Estado ?? "",
                    (object)d.Fecha ?? DBNull.Value, d.Plazo, (decimal)d.Impuesto, (decimal)d.Total,
                    (decimal)d.Saldo, (decimal)d.Retenido, d.Usuario ?? "");
            dt.AcceptChanges();
            return dt;
        }

        #endregion
    }
}
