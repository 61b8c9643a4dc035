/*
 * Exposes the management-analysis operations to callers as a thin facade over
 * ServiceLocator.AnalisisGerencial, in two forms: async methods that await the service with
 * ConfigureAwait(false), and synchronous twins that block on the same service calls through
 * GetAwaiter().GetResult(). Most calls pass their arguments straight through and return the
 * service's value unchanged, so the scalar figures reach callers as strings. The two list calls
 * differ: ObtenerTodosAsync and TipoAsync turn the returned DTO lists into DataTable objects.
 * Their synchronous forms reuse those async methods, so both paths build the same table shape.
 */
using Entidades.Client;
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class AnalisisGerencial
    {
        public int codempresa { get; set; }
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }

        /// <summary>
        /// Each async method awaits without capturing the caller's synchronization context, so its
        /// continuation runs on a pool thread instead of being posted back to, for example, a UI
        /// thread.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int mes, int anio, int codempresa)
            => await ServiceLocator.AnalisisGerencial.ExisteReg(mes, anio, codempresa).ConfigureAwait(false);

        public async Task AnalisisGerenAsync(int codempresa)
            => await ServiceLocator.AnalisisGerencial.AnalisisGeren(codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerValorInvCeroAsync(int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerValorInvCero(codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerValorInvIVAAsync(int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerValorInvIVA(codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerSaldoCxCAsync(string fecha, int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerSaldoCxC(fecha, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerSaldoCxPAsync(string fecha, int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerSaldoCxP(fecha, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerUndVendidasAsync(string fechaini, string fechafin, int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerUndVendidas(fechaini, fechafin, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerVentasAsync(string fechaini, string fechafin, int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerVentas(fechaini, fechafin, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerComprasAsync(string fechaini, string fechafin, int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerCompras(fechaini, fechafin, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerCostodeVentasAsync(string fechaini, string fechafin, int codempresa)
            => await ServiceLocator.AnalisisGerencial.ObtenerCostodeVentas(fechaini, fechafin, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var items = await ServiceLocator.AnalisisGerencial.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Column order matters because rows below are added positionally: the eleventh value
            // of each Rows.Add call lands in the eleventh column. Adding, removing or reordering a
            // column here needs the same change in the Rows.Add argument list.
            dt.Columns.AddDedup("año", typeof(int));
            dt.Columns.AddDedup("mes", typeof(int));
            dt.Columns.AddDedup("vtasiniva", typeof(double));
            dt.Columns.AddDedup("compsiniva", typeof(double));
            dt.Columns.AddDedup("utilsiniva", typeof(double));
            dt.Columns.AddDedup("porcutilidad", typeof(double));
            dt.Columns.AddDedup("capitaloperativo", typeof(double));
            dt.Columns.AddDedup("vtaund", typeof(double));
            dt.Columns.AddDedup("invmasiva", typeof(double));
            dt.Columns.AddDedup("cxcmasiva", typeof(double));
            dt.Columns.AddDedup("cxpmasiva", typeof(double));
            // A null list still returns a table with all eleven columns and zero rows, so callers
            // binding to it see the schema even when there is no data.
            if (items != null)
                foreach (var x in items)
                    dt.Rows.Add(x.año, x.mes, x.vtasiniva, x.compsiniva, x.utilsiniva, x.porcutilidad,
                                x.capitaloperativo, x.vtaund, x.invmasiva, x.cxcmasiva, x.cxpmasiva);
            return dt;
        }

        public async Task<DataTable> TipoAsync()
        {
            // Unlike the other calls, Tipo takes no company code, so the list is requested without
            // any empresa filter.
            var items = await ServiceLocator.AnalisisGerencial.Tipo().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("tipo", typeof(string));
            if (items != null)
                foreach (var x in items) dt.Rows.Add(x.tipo ?? "");
            return dt;
        }

        /// <summary>
        /// The synchronous forms block the calling thread until the service task finishes;
        /// GetResult rethrows the task's original exception rather than wrapping it in an
        /// AggregateException.
        /// </summary>
        public bool ExisteReg(int mes, int anio, int codempresa)
            => ServiceLocator.AnalisisGerencial.ExisteReg(mes, anio, codempresa).GetAwaiter().GetResult();

        public void AnalisisGeren(int codempresa)
            => ServiceLocator.AnalisisGerencial.AnalisisGeren(codempresa).GetAwaiter().GetResult();

        public string ObtenerValorInvCero(int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerValorInvCero(codempresa).GetAwaiter().GetResult();

        public string ObtenerValorInvIVA(int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerValorInvIVA(codempresa).GetAwaiter().GetResult();

        public string ObtenerSaldoCxC(string fecha, int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerSaldoCxC(fecha, codempresa).GetAwaiter().GetResult();

        public string ObtenerSaldoCxP(string fecha, int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerSaldoCxP(fecha, codempresa).GetAwaiter().GetResult();

        public string ObtenerUndVendidas(string fechaini, string fechafin, int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerUndVendidas(fechaini, fechafin, codempresa).GetAwaiter().GetResult();

        public string ObtenerVentas(string fechaini, string fechafin, int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerVentas(fechaini, fechafin, codempresa).GetAwaiter().GetResult();

        public string ObtenerCompras(string fechaini, string fechafin, int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerCompras(fechaini, fechafin, codempresa).GetAwaiter().GetResult();

        public string ObtenerCostodeVentas(string fechaini, string fechafin, int codempresa)
            => ServiceLocator.AnalisisGerencial.ObtenerCostodeVentas(fechaini, fechafin, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Delegates to ObtenerTodosAsync so the table-building logic exists once; because that
        /// method awaits with ConfigureAwait(false), its remaining work does not need the blocked
        /// caller's context.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => ObtenerTodosAsync(codempresa).GetAwaiter().GetResult();

        public DataTable Tipo()
            => TipoAsync().GetAwaiter().GetResult();
    }
}
