/*
 * Wraps the adjustment-type service for callers. Each public method forwards to
 * ServiceLocator.TipoAjuste, and list queries turn the returned DTO lists into DataTables with
 * fixed string columns. An instance holds one record's fields (codempresa, codtipoajuste, nombre,
 * tipo, cuenta). CreateAsync or the two-argument constructor fills them from Top1, and the save
 * methods read them back into an input DTO. Each async method has a synchronous twin that blocks
 * on the same service call with GetAwaiter().GetResult(), so both paths build the same tables and
 * throw the same exceptions. Null strings become empty strings both in the tables and in the data
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class TipoAjuste
    {
        #region METODOS ASINCRONOS

        /// <summary>
        /// Detail rows go through DetalleToDt and come out with the columns codtipoajuste, nombre,
        /// tipo and descripciontipoajuste. A null list gives an empty table that still has those
        /// columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return DetalleToDt(await ServiceLocator.TipoAjuste.ObtenerTodos(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosPermisosAsync(string usuario, int codempresa)
        {
            return DetalleToDt(await ServiceLocator.TipoAjuste.ObtenerTodosPermisos(usuario, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Combo lists use CboToDt. Its columns (Codigo, Nombre, Tipo) differ in set and casing
        /// from the detail tables, so data bindings must use these names.
        /// </summary>
        public async Task<DataTable> ObtenerCboAsync(int codempresa)
        {
            return CboToDt(await ServiceLocator.TipoAjuste.ObtenerCbo(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerCboPermisosAsync(string usuario, int codempresa)
        {
            return CboToDt(await ServiceLocator.TipoAjuste.ObtenerCboPermisos(usuario, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosENTRADAAsync(int codempresa)
        {
            // Uses the same detail table shape as ObtenerTodosAsync, filtered on the server by
            // tipo "E". The SALIDA variant passes "S" instead.
            return DetalleToDt(await ServiceLocator.TipoAjuste.ObtenerTodosByTipo("E", codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosSALIDAAsync(int codempresa)
        {
            return DetalleToDt(await ServiceLocator.TipoAjuste.ObtenerTodosByTipo("S", codempresa).ConfigureAwait(false));
        }

        public async Task<bool> ExisteRegAsync(string codtipoajuste, int codempresa)
        {
            return await ServiceLocator.TipoAjuste.ExisteReg(codtipoajuste, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the current property values with the EsNuevo flag, and null properties go out as
        /// empty strings. A null result or Success false throws a plain Exception carrying the
        /// server's Error text, or a fixed message when Error is null.
        /// </summary>
        public async Task GuardarAtomicoAsync(bool esNuevo)
        {
            var result = await ServiceLocator.TipoAjuste.GuardarAtomico(new TipoAjusteGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                codtipoajuste = codtipoajuste ?? "",
                nombre = nombre ?? "",
                tipo = tipo ?? "",
                cuenta = cuenta ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);

            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo guardar el tipo de ajuste.");
        }

        public async Task EliminarAsync(string codtipoajuste, int codempresa)
        {
            await ServiceLocator.TipoAjuste.Eliminar(codtipoajuste, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var lista = await ServiceLocator.TipoAjuste.Buscar(new TipoAjusteBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("codtipoajuste", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("descripciontipoajuste", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.codtipoajuste ?? "", r.nombre ?? "", r.tipo ?? "", r.descripciontipoajuste ?? "");
            // AcceptChanges marks every added row Unchanged, so GetChanges on this table reports
            // only edits made after the search. DetalleToDt and CboToDt skip this step, so their
            // rows stay in the Added state.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.TipoAjuste.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Agregar, Modificar and AgregarCuenta all send the same payload from BuildInput, which
        /// leaves EsNuevo unset. The only difference between them is the endpoint chosen.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.TipoAjuste.Agregar(BuildInput()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.TipoAjuste.Modificar(BuildInput()).ConfigureAwait(false);
        }

        public async Task AgregarCuentaAsync()
        {
            await ServiceLocator.TipoAjuste.AgregarCuenta(BuildInput()).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies code, name, type and company from Top1. When Top1 returns null, the instance
        /// keeps its defaults (empty strings, codempresa 0), so the requested code is not kept
        /// either. cuenta is not loaded here and stays empty.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codtipoajuste, int codempresa)
        {
            var dto = await ServiceLocator.TipoAjuste.Top1(codtipoajuste, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codtipoajuste = dto.codtipoajuste ?? "";
                this.nombre        = dto.nombre ?? "";
                this.tipo          = dto.tipo ?? "";
                this.codempresa    = dto.codempresa;
            }
        }

        /// <summary>
        /// Async counterpart of the two-argument constructor, which cannot await. It returns an
        /// instance even when no record was found.
        /// </summary>
        public static async Task<TipoAjuste> CreateAsync(string codtipoajuste, int codempresa)
        {
            var instance = new TipoAjuste();
            await instance.InitializeFromApiAsync1(codtipoajuste, codempresa).ConfigureAwait(false);
            return instance;
        }
        #endregion

        #region SYNC (DEPRECADOS)

        /// <summary>
        /// Record state written by the loaders and read by GuardarAtomico and BuildInput. The
        /// string properties start as empty strings.
        /// </summary>
        public int codempresa { get; set; }
        public string codtipoajuste { get; set; } = "";
        public string nombre { get; set; } = "";
        public string tipo { get; set; } = "";
        public string cuenta { get; set; } = "";

        public TipoAjuste() { }

        /// <summary>
        /// Blocks on Top1 and copies the same four fields as InitializeFromApiAsync1. When nothing
        /// is found, the instance is left the same way.
        /// </summary>
        public TipoAjuste(string codtipoajuste, int codempresa)
        {
            var dto = ServiceLocator.TipoAjuste.Top1(codtipoajuste, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codtipoajuste = dto.codtipoajuste ?? "";
                this.nombre        = dto.nombre ?? "";
                this.tipo          = dto.tipo ?? "";
                this.codempresa    = dto.codempresa;
            }
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            return DetalleToDt(ServiceLocator.TipoAjuste.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodosPermisos(string usuario, int codempresa)
        {
            return DetalleToDt(ServiceLocator.TipoAjuste.ObtenerTodosPermisos(usuario, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerCbo(int codempresa)
        {
            return CboToDt(ServiceLocator.TipoAjuste.ObtenerCbo(codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerCboPermisos(string usuario, int codempresa)
        {
            return CboToDt(ServiceLocator.TipoAjuste.ObtenerCboPermisos(usuario, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodosENTRADA(int codempresa)
        {
            return DetalleToDt(ServiceLocator.TipoAjuste.ObtenerTodosByTipo("E", codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodosSALIDA(int codempresa)
        {
            return DetalleToDt(ServiceLocator.TipoAjuste.ObtenerTodosByTipo("S", codempresa).GetAwaiter().GetResult());
        }
        public bool ExisteReg(string codtipoajuste, int codempresa)
        {
            return ServiceLocator.TipoAjuste.ExisteReg(codtipoajuste, codempresa).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Synchronous twin of GuardarAtomicoAsync, with the same payload and the same exception on
        /// failure.
        /// </summary>
        public void GuardarAtomico(bool esNuevo)
        {
            var result = ServiceLocator.TipoAjuste.GuardarAtomico(new TipoAjusteGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                codtipoajuste = codtipoajuste ?? "",
                nombre = nombre ?? "",
                tipo = tipo ?? "",
                cuenta = cuenta ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();

            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo guardar el tipo de ajuste.");
        }
        public void Eliminar(string codtipoajuste, int codempresa)
        {
            ServiceLocator.TipoAjuste.Eliminar(codtipoajuste, codempresa).GetAwaiter().GetResult();
        }

        public DataTable Buscar(int codempresa, string termino)
        {
            var lista = ServiceLocator.TipoAjuste.Buscar(new TipoAjusteBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("codtipoajuste", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("descripciontipoajuste", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.codtipoajuste ?? "", r.nombre ?? "", r.tipo ?? "", r.descripciontipoajuste ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Shared by the detail queries of both paths. Each null field becomes an empty string, so
        /// these columns never hold DBNull.
        /// </summary>
        private static DataTable DetalleToDt(List<TipoAjusteDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipoajuste", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("descripciontipoajuste", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.codtipoajuste ?? "", r.nombre ?? "", r.tipo ?? "", r.descripciontipoajuste ?? "");
            return dt;
        }
        private static DataTable CboToDt(List<TipoAjusteCboDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Tipo", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Tipo ?? "");
            return dt;
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator.TipoAjuste.CantReg(codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.TipoAjuste.Agregar(BuildInput()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.TipoAjuste.Modificar(BuildInput()).GetAwaiter().GetResult();
        }

        public void AgregarCuenta()
        {
            ServiceLocator.TipoAjuste.AgregarCuenta(BuildInput()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the payload for the separate add, modify and add-account calls. It carries the
        /// same fields GuardarAtomico sends, except EsNuevo.
        /// </summary>
        private TipoAjusteGuardarAtomicoInputDto BuildInput()
        {
            return new TipoAjusteGuardarAtomicoInputDto
            {
                codtipoajuste = codtipoajuste ?? "",
                nombre = nombre ?? "",
                tipo = tipo ?? "",
                cuenta = cuenta ?? "",
                codempresa = codempresa
            };
        }

        #endregion
    }
}
