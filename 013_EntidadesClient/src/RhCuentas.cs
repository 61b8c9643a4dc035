/*
 * Wraps ServiceLocator.RhCuentas for a company's account settings per tipo, giving each operation
 * both an async form and a blocking form that waits with GetAwaiter().GetResult(). The instance
 * properties hold one row (company, tipo, cuenta1, cuentaProvision). They are loaded by the (t,
 * codEmp) constructor or by CreateAsync, edited by the caller, and sent by Agregar or Modificar
 * with nulls replaced by empty strings. Cuentas and CuentasAsync reshape the service's grid list
 * into a fixed seven-column DataTable, and GuardarAtomico sends a whole list of rows for one
 * company in a single request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhCuentas
    {
        /// <summary>
        /// Takes company then tipo, the reverse of EliminarAsync and CreateAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int codEmp, string t)
        {
            return await ServiceLocator.RhCuentas.ExisteReg(codEmp, t).ConfigureAwait(false);
        }

        /// <summary>
        /// The columns are fixed and typed string whatever the data. Missing values become empty
        /// strings, except the two button columns, which default to "...". For example, an item
        /// with only Tipo set yields Tipo, "...", "", "", "...", "", "".
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> CuentasAsync(int codEmp)
        {
            var list = await ServiceLocator.RhCuentas.Cuentas(codEmp).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("boton1", typeof(string));
            dt.Columns.AddDedup("codcuenta1", typeof(string));
            dt.Columns.AddDedup("nombrecuenta1", typeof(string));
            dt.Columns.AddDedup("boton2", typeof(string));
            dt.Columns.AddDedup("codcuenta2", typeof(string));
            dt.Columns.AddDedup("nombrecuenta2", typeof(string));
            foreach (var g in list)
            {
                dt.Rows.Add(new object[]
                {
                    g.Tipo ?? "",
                    g.boton1 ?? "...",
                    g.codcuenta1 ?? "",
                    g.nombrecuenta1 ?? "",
                    g.boton2 ?? "...",
                    g.codcuenta2 ?? "",
                    g.nombrecuenta2 ?? ""
                });
            }
            // AcceptChanges leaves the table with no pending row changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Sends the current properties as a new row; null properties travel as empty strings.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync()
        {
            await ServiceLocator.RhCuentas.Agregar(new RhCuentasDto
            {
                codempresa = codempresa,
                tipo = tipo ?? "",
                cuenta1 = cuenta1 ?? "",
                cuentaProvision = cuentaProvision ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same payload as AgregarAsync, but to the service's modify operation.
        /// </summary>
        public async System.Threading.Tasks.Task ModificarAsync()
        {
            await ServiceLocator.RhCuentas.Modificar(new RhCuentasDto
            {
                codempresa = codempresa,
                tipo = tipo ?? "",
                cuenta1 = cuenta1 ?? "",
                cuentaProvision = cuentaProvision ?? ""
            }).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(string t, int codEmp)
        {
            await ServiceLocator.RhCuentas.Eliminar(t, codEmp).ConfigureAwait(false);
        }

        /// <summary>
        /// Static because it works only from its arguments. A null list is sent as an empty list,
        /// and the service's result DTO is returned as is.
        /// </summary>
        public static async System.Threading.Tasks.Task<RhCuentasAtomicoResultDto> GuardarAtomicoAsync(int codEmp, List<RhCuentasDto> filas)
        {
            return await ServiceLocator.RhCuentas.GuardarAtomico(new RhCuentasAtomicoInputDto
            {
                codempresa = codEmp,
                filas = filas ?? new List<RhCuentasDto>()
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The properties are overwritten only when the service returns a row. On null the existing
        /// values stay, so an unknown tipo leaves the constructor's empty defaults.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(string t, int codEmp)
        {
            var dto = await ServiceLocator.RhCuentas.Top1(t, codEmp).ConfigureAwait(false);
            if (dto != null)
            {
                codempresa = dto.codempresa;
                tipo = dto.tipo ?? "";
                cuenta1 = dto.cuenta1 ?? "";
                cuentaProvision = dto.cuentaProvision ?? "";
            }
        }

        /// <summary>
        /// Async alternative to the (t, codEmp) constructor, since a constructor cannot await.
        /// </summary>
        public static async System.Threading.Tasks.Task<RhCuentas> CreateAsync(string t, int codEmp)
        {
            var instance = new RhCuentas();
            await instance.InitializeFromApiAsync1(t, codEmp).ConfigureAwait(false);
            return instance;
        }

        #region Propiedades 

        public int codempresa { get; set; }
        public string tipo { get; set; }
        public string cuenta1 { get; set; }
        public string cuentaProvision { get; set; }

        #endregion

        #region Constructores

        public RhCuentas()
        {
            codempresa = 0;
            tipo = "";
            cuenta1 = "";
            cuentaProvision = "";
        }

		/// <summary>
		/// Calling this() first gives every property a default, so a missing row leaves a usable
		/// empty object.
		/// </summary>
		public RhCuentas(string t, int codEmp) : this()
        {
            var dto = ServiceLocator.RhCuentas.Top1(t, codEmp).GetAwaiter().GetResult();
            if (dto != null)
            {
                codempresa = dto.codempresa;
                tipo = dto.tipo ?? "";
                cuenta1 = dto.cuenta1 ?? "";
                cuentaProvision = dto.cuentaProvision ?? "";
            }
        }


		#endregion

        #region Metodos

        public bool ExisteReg(int codEmp, string t)
        {
            return ServiceLocator.RhCuentas.ExisteReg(codEmp, t).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking copy of CuentasAsync; keep its column list and defaults in step with it.
        /// </summary>
        public DataTable Cuentas(int codEmp)
        {
            var list = ServiceLocator.RhCuentas.Cuentas(codEmp).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("boton1", typeof(string));
            dt.Columns.AddDedup("codcuenta1", typeof(string));
            dt.Columns.AddDedup("nombrecuenta1", typeof(string));
            dt.Columns.AddDedup("boton2", typeof(string));
            dt.Columns.AddDedup("codcuenta2", typeof(string));
            dt.Columns.AddDedup("nombrecuenta2", typeof(string));
            foreach (var g in list)
            {
                dt.Rows.Add(new object[]
                {
                    g.Tipo ?? "",
                    g.boton1 ?? "...",
                    g.codcuenta1 ?? "",
                    g.nombrecuenta1 ?? "",
                    g.boton2 ?? "...",
                    g.codcuenta2 ?? "",
                    g.nombrecuenta2 ?? ""
                });
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking form of AgregarAsync with the same null-to-empty rule.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.RhCuentas.Agregar(new RhCuentasDto
            {
                codempresa = codempresa,
                tipo = tipo ?? "",
                cuenta1 = cuenta1 ?? "",
                cuentaProvision = cuentaProvision ?? ""
            }).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RhCuentas.Modificar(new RhCuentasDto
            {
                codempresa = codempresa,
                tipo = tipo ?? "",
                cuenta1 = cuenta1 ?? "",
                cuentaProvision = cuentaProvision ?? ""
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string t, int codEmp)
        {
            ServiceLocator.RhCuentas.Eliminar(t, codEmp).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of GuardarAtomicoAsync; a null list is likewise sent as empty.
        /// </summary>
        public static RhCuentasAtomicoResultDto GuardarAtomico(int codEmp, List<RhCuentasDto> filas)
        {
            return ServiceLocator.RhCuentas.GuardarAtomico(new RhCuentasAtomicoInputDto
            {
                codempresa = codEmp,
                filas = filas ?? new List<RhCuentasDto>()
            }).GetAwaiter().GetResult();
        }

        #endregion
    }
}
