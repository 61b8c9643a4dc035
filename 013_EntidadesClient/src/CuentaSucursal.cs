/*
 * Holds one branch-to-accounts assignment, made of a branch code, three account codes and a
 * company number. It forwards reads and writes to ServiceLocator.CuentaSucursal, offering each
 * call in both blocking and async form. Query methods take the branch and company as arguments.
 * Agregar, Actualizar and Upsert instead send the instance's own properties, copied into a DTO by
 * BuildDto, so those properties must be set first. Returned lists become DataTables with fixed
 * columns: ListaToDt builds them for plain records and GridListaToDt for grid rows.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Asigna cuentas a una sucursal: cuentaIngreso, cuenta2 y cuenta3.
    /// </summary>
    public class CuentaSucursal
    {
        // ── Propiedades ───────────────────────────────────────────────────────

        private string _codsucursal      = "";
        private string _codcuentaIngreso = "";
        private string _codcuenta2       = "";
        private string _codcuenta3       = "";

        /// <summary>
        /// Stored trimmed and uppercased with the current culture, so " s01 " becomes "S01" and
        /// null becomes "". This normalized value is what Upsert's existence check and BuildDto
        /// see.
        /// </summary>
        public string codsucursal
        {
            get => _codsucursal;
            set => _codsucursal = (value ?? "").Trim().ToUpper();
        }

        /// <summary>
        /// Account codes are trimmed and null becomes "", but their case is kept, unlike
        /// codsucursal.
        /// </summary>
        public string codcuentaIngreso
        {
            get => _codcuentaIngreso;
            set => _codcuentaIngreso = (value ?? "").Trim();
        }

        public string codcuenta2
        {
            get => _codcuenta2;
            set => _codcuenta2 = (value ?? "").Trim();
        }

        public string codcuenta3
        {
            get => _codcuenta3;
            set => _codcuenta3 = (value ?? "").Trim();
        }

        /// <summary>
        /// Only BuildDto and Upsert read this property; the query methods use their own codempresa
        /// parameter, which hides it.
        /// </summary>
        public int codempresa { get; set; }

        // ── Constructor ───────────────────────────────────────────────────────

        public CuentaSucursal() { }

        // ── Métodos síncronos ─────────────────────────────────────────────────

        public DataTable ObtenerTodos(int codempresa) =>
            ListaToDt(ServiceLocator.CuentaSucursal.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// The synchronous methods block the caller on GetAwaiter().GetResult() until the HTTP call
        /// ends. A failure surfaces as the original exception, not as an AggregateException.
        /// </summary>
        public DataTable ObtenerTodosCuentas(int codempresa) =>
            GridListaToDt(ServiceLocator.CuentaSucursal.ObtenerTodosCuentas(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerPorSucursal(string codsucursal, int codempresa) =>
            ListaToDt(ServiceLocator.CuentaSucursal.ObtenerPorSucursal(codsucursal, codempresa).GetAwaiter().GetResult());

        public bool Existe(string codsucursal, int codempresa) =>
            ServiceLocator.CuentaSucursal.Existe(codsucursal, codempresa).GetAwaiter().GetResult();

        public void Agregar() =>
            ServiceLocator.CuentaSucursal.Agregar(BuildDto()).GetAwaiter().GetResult();

        public void Actualizar() =>
            ServiceLocator.CuentaSucursal.Actualizar(BuildDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Guarda o actualiza (upsert) según si ya existe.
        /// </summary>
        public void Upsert()
        {
            // This takes two calls: an existence check with the instance's current codsucursal and
            // codempresa, then Actualizar when the check answers true, otherwise Agregar.
            if (Existe(codsucursal, codempresa))
                Actualizar();
            else
                Agregar();
        }

        public void Eliminar(string codsucursal, int codempresa) =>
            ServiceLocator.CuentaSucursal.Eliminar(codsucursal, codempresa).GetAwaiter().GetResult();

        public void EliminarTodos(int codempresa) =>
            ServiceLocator.CuentaSucursal.EliminarTodos(codempresa).GetAwaiter().GetResult();

        // ── Wrappers async ────────────────────────────────────────────────────

        public async Task<DataTable> ObtenerTodosAsync(int codempresa) =>
            ListaToDt(await ServiceLocator.CuentaSucursal.ObtenerTodos(codempresa).ConfigureAwait(false));

        /// <summary>
        /// The async wrappers use ConfigureAwait(false), so the DataTable conversion after the
        /// await may run on a thread-pool thread rather than in the caller's context.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCuentasAsync(int codempresa) =>
            GridListaToDt(await ServiceLocator.CuentaSucursal.ObtenerTodosCuentas(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerPorSucursalAsync(string codsucursal, int codempresa) =>
            ListaToDt(await ServiceLocator.CuentaSucursal.ObtenerPorSucursal(codsucursal, codempresa).ConfigureAwait(false));

        public async Task<bool> ExisteAsync(string codsucursal, int codempresa) =>
            await ServiceLocator.CuentaSucursal.Existe(codsucursal, codempresa).ConfigureAwait(false);

        public async Task AgregarAsync() =>
            await ServiceLocator.CuentaSucursal.Agregar(BuildDto()).ConfigureAwait(false);

        public async Task ActualizarAsync() =>
            await ServiceLocator.CuentaSucursal.Actualizar(BuildDto()).ConfigureAwait(false);

        public async Task EliminarAsync(string codsucursal, int codempresa) =>
            await ServiceLocator.CuentaSucursal.Eliminar(codsucursal, codempresa).ConfigureAwait(false);

        public async Task EliminarTodosAsync(int codempresa) =>
            await ServiceLocator.CuentaSucursal.EliminarTodos(codempresa).ConfigureAwait(false);

        // ── Helpers ───────────────────────────────────────────────────────────

        private CuentaSucursalDto BuildDto() => new CuentaSucursalDto
        {
            codsucursal      = codsucursal,
            codcuentaIngreso = codcuentaIngreso,
            codcuenta2       = codcuenta2,
            codcuenta3       = codcuenta3,
            codempresa       = codempresa
        };

        /// <summary>
        /// Columns are added in the same order as the values passed to Rows.Add, which maps values
        /// by position, so reordering either side puts data in the wrong column. A null list yields
        /// an empty table that still has all five columns, and null strings become "".
        /// </summary>
        private static DataTable ListaToDt(List<CuentaSucursalDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codsucursal",      typeof(string));
            dt.Columns.AddDedup("codcuentaIngreso",  typeof(string));
            dt.Columns.AddDedup("codcuenta2",        typeof(string));
            dt.Columns.AddDedup("codcuenta3",        typeof(string));
            dt.Columns.AddDedup("codempresa",        typeof(int));

            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.codsucursal ?? "", c.codcuentaIngreso ?? "",
                                c.codcuenta2 ?? "",   c.codcuenta3 ?? "",
                                c.codempresa);
            return dt;
        }

        private static DataTable GridListaToDt(List<CuentaSucursalGridDto> lista)
        {
            var dt = new DataTable();
            // The grid gets eleven string columns, including the three boton columns, in exactly
            // the order the row values below follow; a null list gives an empty table with these
            // columns.
            foreach (var col in new[] { "codsucursal", "sucursal", "boton1",
                                        "codcuentaIngreso", "cuentaingreso", "boton2",
                                        "codcuenta2", "cuenta2", "boton3",
                                        "codcuenta3", "cuenta3" })
                dt.Columns.AddDedup(col, typeof(string));

            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(
                        c.codsucursal ?? "", c.sucursal ?? "", c.boton1 ?? "",
                        c.codcuentaIngreso ?? "", c.cuentaingreso ?? "", c.boton2 ?? "",
                        c.codcuenta2 ?? "",   c.cuenta2 ?? "",   c.boton3 ?? "",
                        c.codcuenta3 ?? "",   c.cuenta3 ?? "");
            return dt;
        }
    }
}
