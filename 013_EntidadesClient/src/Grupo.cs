/*
 * Holds a group's code, description and company number and passes every group operation to the
 * service at ServiceLocator.Grupo. Async methods await that service and turn list results into
 * DataTables of string columns, with null fields replaced by empty strings. Sync methods block on
 * their async twins through GetAwaiter().GetResult(). Agregar and Modificar send the instance's
 * current property values through BuildDto, so those properties must be filled in first. An
 * instance is loaded either by the blocking constructor or by CreateAsync, and both map a null
 * Top1 result to blank values.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Grupo
    {
        /// <summary>
        /// Defaults to 0 and is set to 0 again when a load finds no group.
        /// </summary>
        public int codempresa { get; set; }
        public string codgrupo { get; set; } = "";
        public string descripcion { get; set; } = "";

        // ========== Async ==========

        public async Task<int> CantRegAsync(int codempresa)
        => await ServiceLocator.Grupo.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// The list goes through ListaToDt, so a null list still yields an empty table with the
        /// three group columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ListaToDt(await ServiceLocator.Grupo.ObtenerTodos(codempresa).ConfigureAwait(false));

        /// <summary>
        /// Combo rows come back in a two-column table named Codigo and Nombre, unlike the
        /// three-column list tables.
        /// </summary>
        public async Task<DataTable> CboGrupoAsync(int codempresa)
            => CboToDt(await ServiceLocator.Grupo.CboGrupo(codempresa).ConfigureAwait(false));

        public async Task<bool> ExisteRegAsync(string codgrupo, int codempresa)
            => await ServiceLocator.Grupo.ExisteReg(codgrupo, codempresa).ConfigureAwait(false);

        public async Task<bool> ExistenMovimientosAsync(string codgrupo, int codempresa)
            => await ServiceLocator.Grupo.ExistenMovimientos(codgrupo, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegNombreAsync(string nombre, int codempresa)
            => await ServiceLocator.Grupo.ExisteRegNombre(nombre, codempresa).ConfigureAwait(false);

        public async Task<string> ObtCodigoAsync(string descripcion, int codempresa)
            => await ServiceLocator.Grupo.ObtCodigo(descripcion, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerUltnumAsync(int codempresa)
            => await ServiceLocator.Grupo.ObtenerUltnum(codempresa).ConfigureAwait(false);

        /// <summary>
        /// BuildDto copies the properties at the moment of the call, so later changes to this
        /// instance do not affect the request.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Grupo.Agregar(BuildDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Grupo.Modificar(BuildDto()).ConfigureAwait(false);

        public async Task EliminarAsync(string codgrupo, int codempresa)
            => await ServiceLocator.Grupo.Eliminar(codgrupo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The input is passed through unchanged; none of this instance's properties are used.
        /// </summary>
        public async Task<GrupoGuardarAtomicoResultDto> GuardarAtomicoAsync(GrupoGuardarAtomicoInputDto input)
            => await ServiceLocator.Grupo.GuardarAtomico(input).ConfigureAwait(false);

        /// <summary>
        /// Search criteria go to the service as one input object, and the results come back in the
        /// same three columns as ObtenerTodosAsync.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string codigo, string nombre, bool descripcionContiene)
        {
            var lista = await ServiceLocator.Grupo.Buscar(new GrupoBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("codgrupo", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripciongrupo", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.codgrupo ?? "", r.descripcion ?? "", r.descripciongrupo ?? "");
            // AcceptChanges marks the rows Unchanged, so callers checking RowState do not see them
            // as Added; tables from ListaToDt skip this step and keep their rows Added.
            dt.AcceptChanges();
            return dt;
        }

        // ========== Constructores ==========

        public Grupo() { }

        /// <summary>
        /// Constructor sync — carga el grupo indicado desde el servicio.
        /// </summary>
        public Grupo(string codgrupo, int codempresa)
        {
            // Blocks the calling thread until Top1 finishes. If the DTO is null, the fields become
            // "", "" and 0 instead of staying at the requested values.
            var dto = ServiceLocator.Grupo.Top1(codgrupo, codempresa).GetAwaiter().GetResult();
            this.codgrupo = dto?.codgrupo ?? "";
            this.descripcion = dto?.descripcion ?? "";
            this.codempresa = dto?.codempresa ?? 0;
        }

        // ========== Sync ==========

        public int CantReg(int codempresa) => CantRegAsync(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
            => ObtenerTodosAsync(codempresa).GetAwaiter().GetResult();

        public DataTable CboGrupo(int codempresa)
            => CboGrupoAsync(codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(string codgrupo, int codempresa)
            => ExisteRegAsync(codgrupo, codempresa).GetAwaiter().GetResult();

        public bool ExistenMovimientos(string codgrupo, int codempresa)
            => ExistenMovimientosAsync(codgrupo, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegNombre(string nombre, int codempresa)
            => ExisteRegNombreAsync(nombre, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Unlike its neighbours, this returns the service task directly without awaiting it, and
        /// it has no blocking counterpart.
        /// </summary>
        public Task<GrupoValidarNombreDto> ValidarNombreAsync(string nombre, string codgrupo, int codempresa)
            => ServiceLocator.Grupo.ValidarNombre(nombre, codgrupo, codempresa);

        public string ObtCodigo(string descripcion, int codempresa)
            => ObtCodigoAsync(descripcion, codempresa).GetAwaiter().GetResult();

        public string ObtenerUltnum(int codempresa)
            => ObtenerUltnumAsync(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking forms of the add, modify and delete calls; any failure from the async call is
        /// rethrown directly to the caller.
        /// </summary>
        public void Agregar() => AgregarAsync().GetAwaiter().GetResult();
        public void Modificar() => ModificarAsync().GetAwaiter().GetResult();
        public void Eliminar(string codgrupo, int codempresa)
            => EliminarAsync(codgrupo, codempresa).GetAwaiter().GetResult();

        public GrupoGuardarAtomicoResultDto GuardarAtomico(GrupoGuardarAtomicoInputDto input)
            => GuardarAtomicoAsync(input).GetAwaiter().GetResult();

        public DataTable Buscar(int codempresa, string codigo, string nombre, bool descripcionContiene)
            => BuscarAsync(codempresa, codigo, nombre, descripcionContiene).GetAwaiter().GetResult();

        // ========== Helpers ==========

        /// <summary>
        /// Async static factory. Retorna
        /// <c>Task&lt;Grupo&gt;</c> para soportar
        /// <c>await Grupo.CreateAsync(codgrupo, empresa)</c>.
        /// </summary>
        public static async Task<Grupo> CreateAsync(string codgrupo, int codempresa)
        {
            // Use this from async code instead of the constructor so loading does not block a
            // thread.
            var instance = new Grupo();
            await instance.InitializeFromApiAsync1(codgrupo, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(string codgrupo, int codempresa)
        {
            // Uses the same null-to-default mapping as the blocking constructor, so both ways of
            // loading give identical state.
            var dto = await ServiceLocator.Grupo.Top1(codgrupo, codempresa).ConfigureAwait(false);
            this.codgrupo = dto?.codgrupo ?? "";
            this.descripcion = dto?.descripcion ?? "";
            this.codempresa = dto?.codempresa ?? 0;
        }

        /// <summary>
        /// Copies only the three properties; nothing else is sent on add or modify.
        /// </summary>
        private GrupoDto BuildDto() => new GrupoDto
        {
            codgrupo = codgrupo,
            descripcion = descripcion,
            codempresa = codempresa
        };

        /// <summary>
        /// Column order must match the positional values in Rows.Add: code, description, then group
        /// description.
        /// </summary>
        private static DataTable ListaToDt(List<GrupoListaDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codgrupo", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripciongrupo", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.codgrupo ?? "", r.descripcion ?? "", r.descripciongrupo ?? "");
            return dt;
        }

        /// <summary>
        /// A null list produces an empty table with the two columns still defined.
        /// </summary>
        private static DataTable CboToDt(List<GrupoCboDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            return dt;
        }
    }
}
