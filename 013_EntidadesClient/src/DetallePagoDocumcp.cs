/*
 * Wraps the service at ServiceLocator.DetallePagoDocumcp so callers can count, list, check, load,
 * add, modify and delete records. Each operation has an awaitable form and a blocking form that
 * waits on the same service task. An instance holds one record's fields: the constructors and
 * CreateAsync factories fetch a single DTO and copy it in through CopyFrom, and the add and modify
 * methods send the current fields back through ToDto. List queries return DataTables that use the
 * shared BuildListaTable layout. Lookups by invoice return a one-column table built by
 * CodPagosToDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Only the add and modify methods, in every variant, read the instance's own fields, through
    /// ToDto. Every other method takes codpago, codempresa and its other keys as arguments and
    /// leaves the instance unchanged.
    /// </summary>
    public class DetallePagoDocumcp
    {
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codpago, int codempresa)
        {
            // ConfigureAwait(false) lets the rest of the method resume on any thread instead of
            // the caller's synchronization context. Every await in this class uses it.
            return await ServiceLocator.DetallePagoDocumcp.CantReg(codpago, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codpago, int codempresa)
        {
            // Fetches the rows for one codpago and company and copies each one into the
            // BuildListaTable layout. Null strings become empty, and the three amounts are cast to
            // decimal to match their columns. An empty list gives a table with all columns and no
            // rows.
            var list = await ServiceLocator.DetallePagoDocumcp.ObtenerTodos(codpago, codempresa).ConfigureAwait(false);
            var dt = BuildListaTable();
            foreach (var d in list)
                dt.Rows.Add(d.codpago, d.registro, d.tipodoc ?? "", d.numero, d.numerodocprov ?? "", (decimal)d.montoabono, d.operacion ?? "", (decimal)d.saldo, (decimal)d.montototal, d.fecemis ?? "", d.fecvenc ?? "");
            // AcceptChanges marks the added rows Unchanged, so RowState and GetChanges show the
            // table as freshly loaded rather than as pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosPlacaAsync(int codpago, int codempresa)
        {
            // Maps rows the same way as ObtenerTodosAsync; only the service query differs.
            var list = await ServiceLocator.DetallePagoDocumcp.ObtenerTodosPlaca(codpago, codempresa).ConfigureAwait(false);
            var dt = BuildListaTable();
            foreach (var d in list)
                dt.Rows.Add(d.codpago, d.registro, d.tipodoc ?? "", d.numero, d.numerodocprov ?? "", (decimal)d.montoabono, d.operacion ?? "", (decimal)d.saldo, (decimal)d.montototal, d.fecemis ?? "", d.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int registro, string codpago, int codempresa)
        {
            // A null codpago becomes "0", and a string that fails to parse also leaves cp at 0. So
            // "12" queries code 12, while both "abc" and null query code 0.
            int.TryParse(codpago ?? "0", out var cp);
            return await ServiceLocator.DetallePagoDocumcp.ExisteReg(registro, cp, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegCompraAsync(int numero, int codempresa)
        {
            return await ServiceLocator.DetallePagoDocumcp.ExisteRegCompra(numero, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            await ServiceLocator.DetallePagoDocumcp.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task ModificarAsync()
        {
            await ServiceLocator.DetallePagoDocumcp.Modificar(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(int codpago, int codempresa)
        {
            await ServiceLocator.DetallePagoDocumcp.Eliminar(codpago, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<double> ObtenerAbonosLegacyAsync(string tipodoc, int nroorigen, int codempresa)
        {
            // A null tipodoc is sent as an empty string.
            return await ServiceLocator.DetallePagoDocumcp.ObtenerAbonos(tipodoc ?? "", nroorigen, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerCodPagoporFacturaLegacyAsync(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            return CodPagosToDataTable(await ServiceLocator.DetallePagoDocumcp.ObtenerCodPagoporFactura(tipodoc ?? "", numero, multiFactura, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// These two send the same service calls as AgregarAsync and EliminarAsync; no transaction
        /// object is created or passed here.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarConTransaccionAsync() => await ServiceLocator.DetallePagoDocumcp.Agregar(ToDto()).ConfigureAwait(false);
        public async System.Threading.Tasks.Task EliminarConTransaccionAsync(int codpago, int codempresa) => await ServiceLocator.DetallePagoDocumcp.Eliminar(codpago, codempresa).ConfigureAwait(false);

        /// <summary>
        /// When registro or codempresa is not positive, the service is not called and the instance
        /// keeps its defaults: empty strings and zeros. Otherwise it fetches one DTO through Top1
        /// and hands it to CopyFrom.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync(int registro, int codpago, int codempresa)
        {
            if (registro <= 0 || codempresa <= 0) return;
            var dto = await ServiceLocator.DetallePagoDocumcp.Top1(registro, codpago, codempresa).ConfigureAwait(false);
            CopyFrom(dto, codempresa);
        }

        /// <summary>
        /// A constructor cannot await, so the factory builds a default instance first and then
        /// awaits the loader.
        /// </summary>
        public static async System.Threading.Tasks.Task<DetallePagoDocumcp> CreateAsync(int registro, int codpago, int codempresa)
        {
            var o = new DetallePagoDocumcp();
            await o.InitializeFromApiAsync(registro, codpago, codempresa).ConfigureAwait(false);
            return o;
        }

        /// <summary>
        /// Works like the registro overload but is keyed by tipodoc. A null, empty or whitespace
        /// tipodoc skips the service call.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync(string tipodoc, int codpago, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(tipodoc) || codempresa <= 0) return;
            var dto = await ServiceLocator.DetallePagoDocumcp.Top1PorTipoDoc(tipodoc ?? "", codpago, codempresa).ConfigureAwait(false);
            CopyFrom(dto, codempresa);
        }

        public static async System.Threading.Tasks.Task<DetallePagoDocumcp> CreateAsync(string tipodoc, int codpago, int codempresa)
        {
            var o = new DetallePagoDocumcp();
            await o.InitializeFromApiAsync(tipodoc, codpago, codempresa).ConfigureAwait(false);
            return o;
        }

        /// <summary>
        /// registro, codpago and codempresa are also the arguments the registro loaders pass to
        /// Top1.
        /// </summary>
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string numerodocprov { get; set; }
        public double montoabono { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Starts both string fields as empty, so a fresh instance never reports null for them.
        /// </summary>
        public DetallePagoDocumcp() { tipodoc = ""; numerodocprov = ""; }

        /// <summary>
        /// Blocking loader with the same guard as its async counterpart. GetAwaiter().GetResult()
        /// waits on the calling thread and rethrows the task's exception directly, not wrapped in
        /// AggregateException.
        /// </summary>
        public DetallePagoDocumcp(int registro, int codpago, int codempresa) : this()
        {
            if (registro <= 0 || codempresa <= 0) return;
            var dto = ServiceLocator.DetallePagoDocumcp.Top1(registro, codpago, codempresa).GetAwaiter().GetResult();
            CopyFrom(dto, codempresa);
        }

        public DetallePagoDocumcp(string tipodoc, int codpago, int codempresa) : this()
        {
            if (string.IsNullOrWhiteSpace(tipodoc) || codempresa <= 0) return;
            var dto = ServiceLocator.DetallePagoDocumcp.Top1PorTipoDoc(tipodoc ?? "", codpago, codempresa).GetAwaiter().GetResult();
            CopyFrom(dto, codempresa);
        }

        /// <summary>
        /// Copies every field from the DTO but takes codempresa from the argument. A null DTO sets
        /// codempresa to 0 and leaves the other fields as they were. For example, new
        /// DetallePagoDocumcp(4, 7, 5) with no match ends with codempresa 0, registro 0 and tipodoc
        /// "".
        /// </summary>
        private void CopyFrom(DetallePagoDocumcpDto dto, int codempresa)
        {
            if (dto != null)
            {
                codpago = dto.codpago;
                registro = dto.registro;
                tipodoc = dto.tipodoc ?? "";
                numero = dto.numero;
                numerodocprov = dto.numerodocprov ?? "";
                montoabono = dto.montoabono;
                this.codempresa = codempresa;
            }
            else
                this.codempresa = 0;
        }

        /// <summary>
        /// The blocking methods from here on mirror the Async ones above, waiting on the same
        /// service tasks with GetAwaiter().GetResult().
        /// </summary>
        public int CantReg(int codpago, int codempresa)
            => ServiceLocator.DetallePagoDocumcp.CantReg(codpago, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codpago, int codempresa)
        {
            var list = ServiceLocator.DetallePagoDocumcp.ObtenerTodos(codpago, codempresa).GetAwaiter().GetResult();
            var dt = BuildListaTable();
            foreach (var d in list)
                dt.Rows.Add(d.codpago, d.registro, d.tipodoc ?? "", d.numero, d.numerodocprov ?? "", (decimal)d.montoabono, d.operacion ?? "", (decimal)d.saldo, (decimal)d.montototal, d.fecemis ?? "", d.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosPlaca(int codpago, int codempresa)
        {
            var list = ServiceLocator.DetallePagoDocumcp.ObtenerTodosPlaca(codpago, codempresa).GetAwaiter().GetResult();
            var dt = BuildListaTable();
            foreach (var d in list)
                dt.Rows.Add(d.codpago, d.registro, d.tipodoc ?? "", d.numero, d.numerodocprov ?? "", (decimal)d.montoabono, d.operacion ?? "", (decimal)d.saldo, (decimal)d.montototal, d.fecemis ?? "", d.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds eleven columns in the order the four list methods pass values to Rows.Add by
        /// position. Reordering or inserting a column here must be matched in each of those calls,
        /// or values land in the wrong column or fail to convert.
        /// </summary>
        private static DataTable BuildListaTable()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("numerodocprov", typeof(string));
            dt.Columns.AddDedup("montoabono", typeof(decimal));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("fecemis", typeof(string));
            dt.Columns.AddDedup("fecvenc", typeof(string));
            return dt;
        }

        public bool ExisteReg(int registro, string codpago, int codempresa)
        {
            // Parses codpago the same way as ExisteRegAsync, so unparsable or null input queries
            // code 0.
            int.TryParse(codpago ?? "0", out var cp);
            return ServiceLocator.DetallePagoDocumcp.ExisteReg(registro, cp, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteRegCompra(int numero, int codempresa)
            => ServiceLocator.DetallePagoDocumcp.ExisteRegCompra(numero, codempresa).GetAwaiter().GetResult();

        public void Agregar()
            => ServiceLocator.DetallePagoDocumcp.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.DetallePagoDocumcp.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codpago, int codempresa)
            => ServiceLocator.DetallePagoDocumcp.Eliminar(codpago, codempresa).GetAwaiter().GetResult();

        public double ObtenerAbonos(string tipodoc, int nroorigen, int codempresa)
            => ServiceLocator.DetallePagoDocumcp.ObtenerAbonos(tipodoc ?? "", nroorigen, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service task without awaiting it. Null tipodoc still becomes empty first.
        /// </summary>
        public System.Threading.Tasks.Task<double> ObtenerAbonosAsync(string tipodoc, int nroorigen, int codempresa)
            => ServiceLocator.DetallePagoDocumcp.ObtenerAbonos(tipodoc ?? "", nroorigen, codempresa);

        public DataTable ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            return CodPagosToDataTable(ServiceLocator.DetallePagoDocumcp.ObtenerCodPagoporFactura(tipodoc ?? "", numero, multiFactura, codempresa).GetAwaiter().GetResult());
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerCodPagoporFacturaAsync(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            return CodPagosToDataTable(await ServiceLocator.DetallePagoDocumcp.ObtenerCodPagoporFactura(tipodoc ?? "", numero, multiFactura, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Produces one int column named codpago with one row per DTO. An empty list gives a table
        /// with the column and no rows.
        /// </summary>
        private static DataTable CodPagosToDataTable(List<DetallePagoDocumcpCodPagoDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            foreach (var x in list)
                dt.Rows.Add(x.codpago);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Takes a snapshot of the current fields for the add and modify calls, turning null
        /// strings into empty ones. codempresa is sent as held, which is 0 after a load that found
        /// nothing.
        /// </summary>
        private DetallePagoDocumcpDto ToDto()
        {
            return new DetallePagoDocumcpDto
            {
                codpago = codpago,
                registro = registro,
                tipodoc = tipodoc ?? "",
                numero = numero,
                numerodocprov = numerodocprov ?? "",
                montoabono = montoabono,
                codempresa = codempresa
            };
        }

        public void AgregarConTransaccion() => ServiceLocator.DetallePagoDocumcp.Agregar(ToDto()).GetAwaiter().GetResult();
        public void EliminarConTransaccion(int codpago, int codempresa) => ServiceLocator.DetallePagoDocumcp.Eliminar(codpago, codempresa).GetAwaiter().GetResult();
    }
}
