/*
 * Represents one e-mail form record with four text fields and loads those records through
 * ServiceLocator.CorreoFormulario. A single record comes from Top1, either in the blocking
 * constructor or in CreateAsync. Lists come from ObtenerTodos in sync or async form, and ListaToDt
 * shapes both list paths into the same four-column DataTable.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class CorreoFormulario
    {
        public async Task<DataTable> ObtenerTodosAsync()
            => ListaToDt(await ServiceLocator.CorreoFormulario.ObtenerTodos().ConfigureAwait(false));

        /// <summary>
        /// All four properties start empty, and the loaders below replace a missing DTO or a null
        /// field with an empty string. These properties stay non-null unless they are set from
        /// outside.
        /// </summary>
        public string codformulario { get; set; } = "";
        public string nombre        { get; set; } = "";
        public string descripcion   { get; set; } = "";
        public string modulo        { get; set; } = "";

        public CorreoFormulario() { }

        /// <summary>Kept for backward compatibility; prefer <see cref="CreateAsync"/>.</summary>
        public CorreoFormulario(string codformulario)
        {
            // Blocks the calling thread until Top1 completes. A null DTO leaves every field empty
            // instead of throwing.
            var dto = ServiceLocator.CorreoFormulario.Top1(codformulario).GetAwaiter().GetResult();
            this.codformulario = dto?.codformulario ?? "";
            nombre             = dto?.nombre        ?? "";
            descripcion        = dto?.descripcion   ?? "";
            modulo             = dto?.modulo        ?? "";
        }

        private async Task InitializeFromApiAsync(string codformulario)
        {
            var dto = await ServiceLocator.CorreoFormulario.Top1(codformulario).ConfigureAwait(false);
            this.codformulario = dto?.codformulario ?? "";
            nombre             = dto?.nombre        ?? "";
            descripcion        = dto?.descripcion   ?? "";
            modulo             = dto?.modulo        ?? "";
        }

        /// <summary>
        /// Creates the object with the parameterless constructor and then awaits the load, so no
        /// thread is blocked.
        /// </summary>
        public static async Task<CorreoFormulario> CreateAsync(string codformulario)
        {
            var instance = new CorreoFormulario();
            await instance.InitializeFromApiAsync(codformulario).ConfigureAwait(false);
            return instance;
        }

        /// <summary>Kept for backward compatibility; prefer <see cref="ObtenerTodosAsync"/>.</summary>
        public DataTable ObtenerTodos()
            => ListaToDt(ServiceLocator.CorreoFormulario.ObtenerTodos().GetAwaiter().GetResult());

        /// <summary>
        /// The columns are always created, so a null list gives an empty table with the same
        /// schema. Null fields in a row become empty strings.
        /// </summary>
        private static DataTable ListaToDt(System.Collections.Generic.List<CorreoFormularioDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codformulario",  typeof(string));
            dt.Columns.AddDedup("nombre",         typeof(string));
            dt.Columns.AddDedup("descripcion",    typeof(string));
            dt.Columns.AddDedup("modulo",         typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.codformulario ?? "", r.nombre ?? "", r.descripcion ?? "", r.modulo ?? "");
            return dt;
        }
    }
}
