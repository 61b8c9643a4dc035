/*
 * Exposes the Compra2 service operations as blocking calls. Each method calls the matching
 * asynchronous operation on ServiceLocator.Compra2 and waits for it. List results are copied into
 * DataTables, either through the shared BuildDt/AppendRow pair or through column sets built
 * inline, and every table ends with AcceptChanges. Agregar and Modificar send the instance's
 * current property values through ToDto, so properties must be assigned before either is called.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;

namespace Entidades.Client
{
    public partial class Compra2
    {
        #region Sync methods (bridge)

        /// <summary>
        /// Fetches the one record for codcompra within codempresa and returns it in the BuildDt
        /// layout. When the service returns null, the table still has every column but zero rows,
        /// so callers should test Rows.Count before reading row 0.
        /// </summary>
        public DataTable Top1(int codcompra, int codempresa)
        {
            // GetAwaiter().GetResult() blocks the calling thread until the task completes. It
            // rethrows the task's own exception instead of wrapping it in an AggregateException,
            // and every bridge method here waits the same way.
            var dto = ServiceLocator.Compra2.Top1ByCodigo(codcompra, codempresa).GetAwaiter().GetResult();
            var dt = BuildDt();
            if (dto != null) AppendRow(dt, dto);
            // AcceptChanges marks the freshly added rows Unchanged, so RowState checks and
            // GetChanges see only edits made after the table is returned.
            dt.AcceptChanges();
            return dt;
        }

        public DataTable Top2(int codcompra, int codempresa) => new DataTable();

        public int CantReg(int codempresa) => ServiceLocator.Compra2.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
        {
            var items = ServiceLocator.Compra2.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = BuildDt();
            foreach (var d in items) AppendRow(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds its own seven-column schema, Tipo through nombreproveedor, instead of the BuildDt
        /// one. Rows.Add fills cells by position, so the argument order below must follow this
        /// column order.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            var items = ServiceLocator.Compra2.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("codcompra", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombreproveedor", typeof(string));
            // Null strings become "" so string columns never hold DBNull. Boxing fecemis before ??
            // lets a null boxed date become DBNull.Value, and total is cast to match its decimal
            // column.
            foreach (var d in items)
                dt.Rows.Add(d.Tipo ?? "", d.codcompra, d.codproveedor ?? "",
                    (object)d.fecemis ?? DBNull.Value, d.Documento ?? "", (decimal)d.total, d.nombreproveedor ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Forwards the paging arguments unchanged and splits the result: TotalPaginas goes to the
        /// out parameter and only Filas becomes rows. For example, a result with TotalPaginas 4 and
        /// 20 Filas gives totalpaginas = 4 and a 20-row table.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            var r = ServiceLocator.Compra2.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina, inicio).GetAwaiter().GetResult();
            totalpaginas = r.TotalPaginas;
            var dt = BuildDt();
            foreach (var d in r.Filas) AppendRow(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteOrdenRelacionado(int codorden, int codempresa) =>
            ServiceLocator.Compra2.ExisteOrdenRelacionado(codorden, codempresa).GetAwaiter().GetResult();

        public bool ExisteRecepcionRelacionado(int codrecepcion, int codempresa) =>
            ServiceLocator.Compra2.ExisteRecepcionRelacionado(codrecepcion, codempresa).GetAwaiter().GetResult();

        public bool ExisteRequisicionRelacionado(int codrequisicion, int codempresa) =>
            ServiceLocator.Compra2.ExisteRequisicionRelacionado(codrequisicion, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(int codcompra, int codempresa) =>
            ServiceLocator.Compra2.ExisteReg(codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Sends a snapshot of the current properties taken by ToDto, with null strings sent as "".
        /// </summary>
        public void Agregar() => ServiceLocator.Compra2.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa) =>
            ServiceLocator.Compra2.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Both out values come straight from the service result; registrospagina is passed through
        /// untouched.
        /// </summary>
        public void ObtenerPosicion(int codcompra, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var r = ServiceLocator.Compra2.ObtenerPosicion(codcompra, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = r.Pagina; fila = r.Fila;
        }

        public void Modificar() => ServiceLocator.Compra2.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codcompra, int codempresa) =>
            ServiceLocator.Compra2.Eliminar(codcompra, codempresa).GetAwaiter().GetResult();

        public void ActualizarCompraDocumento(int codcompra, int codempresa) =>
            ServiceLocator.Compra2.ActualizarCompraDocumento(codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Looks the record up by the codproveedor and documento pair within codempresa rather than
        /// by codcompra.
        /// </summary>
        public bool ExisteRegCompra(string codproveedor, string documento, int codempresa) =>
            ServiceLocator.Compra2.ExisteRegCompra(codproveedor, documento, codempresa).GetAwaiter().GetResult();

        public void AnularCompra(int codcompra, int codempresa) =>
            ServiceLocator.Compra2.AnularCompra(codcompra, codempresa).GetAwaiter().GetResult();

        public void AnularCompra_Revertir(int codcompra, int codempresa) =>
            ServiceLocator.Compra2.AnularCompra_Revertir(codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Packs the three arguments into a Compra2ActualizarSaldoInputDto; this instance's own
        /// saldo property is neither read nor changed.
        /// </summary>
        public void ActualizarSaldo(double saldo, int codcompra, int codempresa) =>
            ServiceLocator.Compra2.ActualizarSaldo(new Compra2ActualizarSaldoInputDto { saldo = saldo, codcompra = codcompra, codempresa = codempresa }).GetAwaiter().GetResult();

        public string ObtenerRetencion(string nrocompra, int codempresa) =>
            ServiceLocator.Compra2.ObtenerRetencion(nrocompra, codempresa).GetAwaiter().GetResult();

        public string ObtenerCodCompra(string nrocompra, int codempresa) =>
            ServiceLocator.Compra2.ObtenerCodCompra(nrocompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Same pattern as ActualizarSaldo: the arguments go into an input DTO and this instance's
        /// retencion property stays as it was.
        /// </summary>
        public void ActualizarRetencion(int retencion, int codcompra, int codempresa) =>
            ServiceLocator.Compra2.ActualizarRetencion(new Compra2ActualizarRetencionInputDto { retencion = retencion, codcompra = codcompra, codempresa = codempresa }).GetAwaiter().GetResult();

        public DataTable VentasPorProveedor(int codempresa, string codproveedor) => new DataTable();

        public void ActualizaPrecios(int codcompra, int codempresa) =>
            ServiceLocator.Compra2.ActualizaPrecios(codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns a one-column codCompra table. A service result of 0 produces zero rows, so 57
        /// gives one row holding 57 while 0 gives an empty table.
        /// </summary>
        public DataTable IniciaCompra(int codempresa)
        {
            var cod = ServiceLocator.Compra2.IniciaCompra(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codCompra", typeof(int));
            if (cod != 0) dt.Rows.Add(cod);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds an eleven-column layout separate from BuildDt. Impuesto, Total, Saldo and
        /// Retenido are cast to decimal, null text becomes "", and a null boxed Fecha becomes
        /// DBNull.Value.
        /// </summary>
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            var items = ServiceLocator.Compra2.ObtenerTodosGrid(codempresa).GetAwaiter().GetResult();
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

        /// <summary>Alias for ObtenerTodosGrid.</summary>
        public DataTable ObtenerTodosGrid_OLD(int codempresa) => ObtenerTodosGrid(codempresa);

        #endregion
    }
}
