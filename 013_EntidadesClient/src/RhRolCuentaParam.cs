/*
 * Adapts the account-parameter service reached through ServiceLocator.RhRolCuentaParam to
 * DataTable form. Each read fetches the list and builds a four-column table of concepto,
 * nombreCuenta, codcuenta and activo, turning null strings into empty ones. Each update wraps its
 * arguments in an RhRolCuentaParamActualizarInputDto with the same null-to-empty rule. The async
 * methods await the service. ObtenerTodos and ActualizarCuenta run the same calls synchronously by
 * blocking on GetAwaiter().GetResult().
 */
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Text.Json;

namespace Entidades.Client
{
    public class RhRolCuentaParam
    {
        /// <summary>
        /// Obtiene las cuentas contables configuradas por concepto.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codEmpresa)
        {
            var lista = await ServiceLocator.RhRolCuentaParam.ObtenerTodos(codEmpresa)
                .ConfigureAwait(false);
            var dt = new DataTable();
            // Rows.Add below passes values by position, so the column order here and the argument
            // order in the loop must stay in step.
            dt.Columns.AddDedup("concepto", typeof(string));
            dt.Columns.AddDedup("nombreCuenta", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("activo", typeof(bool));
            foreach (var row in lista)
                dt.Rows.Add(row.concepto ?? "", row.nombreCuenta ?? "",
                            row.codcuenta ?? "", row.activo);
            // AcceptChanges marks the loaded rows Unchanged, so later GetChanges or row-state
            // checks see only edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Actualiza la cuenta contable de un concepto.
        /// </summary>
        public async Task ActualizarCuentaAsync(
            int codEmpresa,
            string concepto,
            string codcuenta)
        {
            // A null concepto or codcuenta is sent as an empty string rather than null.
            await ServiceLocator.RhRolCuentaParam.ActualizarCuenta(
                new Entidades.Contracts.Dtos.RhRolCuentaParamActualizarInputDto
                {
                    codempresa = codEmpresa,
                    concepto = concepto ?? "",
                    codcuenta = codcuenta ?? ""
                }).ConfigureAwait(false);
        }

        public DataTable ObtenerTodos(int codEmpresa)
        {
            // Blocks the calling thread until the service call completes; GetResult rethrows the
            // call's own exception rather than an AggregateException.
            var lista = ServiceLocator.RhRolCuentaParam.ObtenerTodos(codEmpresa)
                .GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("concepto", typeof(string));
            dt.Columns.AddDedup("nombreCuenta", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("activo", typeof(bool));
            foreach (var row in lista)
                dt.Rows.Add(row.concepto ?? "", row.nombreCuenta ?? "",
                            row.codcuenta ?? "", row.activo);
            dt.AcceptChanges();
            return dt;
        }

        public void ActualizarCuenta(int codEmpresa, string concepto,
            string codcuenta)
        {
            // Blocks like ObtenerTodos, with the same null-to-empty mapping as
            // ActualizarCuentaAsync.
            ServiceLocator.RhRolCuentaParam.ActualizarCuenta(
                new Entidades.Contracts.Dtos.RhRolCuentaParamActualizarInputDto
                {
                    codempresa = codEmpresa,
                    concepto = concepto ?? "",
                    codcuenta = codcuenta ?? ""
                }).GetAwaiter().GetResult();
        }
    }
}
