/*
 * Exposes menu and permission data from ServiceLocator.Formulario to callers that work with
 * DataTable, in both async and blocking forms. Each list method fetches DTOs from the service and
 * passes them to one of three private mappers, which build a table with a fixed column schema and
 * one row per DTO. An instance also holds the fields of a single menu entry, filled from the
 * service's Top1 result either by the blocking constructor or by the async CreateAsync factory. A
 * null result leaves every field at 0 or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Formulario
    {
        //=================== Métodos públicos async =====================//
        public async Task<DataTable> ObtenerTodosAsync(string perfil)
            => PermisoToDt(await ServiceLocator.Formulario.ObtenerTodos(perfil).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosAsync(string perfil, int codempresa)
            => PermisoToDt(await ServiceLocator.Formulario.ObtenerTodos(perfil, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodos2Async()
            => MenuToDt(await ServiceLocator.Formulario.ObtenerTodos2().ConfigureAwait(false));
        public async Task<bool> ExisteRegAsync(string nombre)
            => await ServiceLocator.Formulario.ExisteReg(nombre).ConfigureAwait(false);
        public async Task<bool> ExisteRegMenuAsync(string nombremenu)
            => await ServiceLocator.Formulario.ExisteRegMenu(nombremenu).ConfigureAwait(false);
        public async Task<DataTable> ObtenerMenuInicioAsync(string perfil)
            => MenuInicioToDt(await ServiceLocator.Formulario.ObtenerMenuInicio(perfil).ConfigureAwait(false));

        /// <summary>
        /// Null-conditional reads mean that a null DTO, or any null field in it, leaves that
        /// property at 0 or an empty string rather than null.
        /// </summary>
        private async Task InitializeFromApiAsync1(string nombremenu)
        {
            var dto = await ServiceLocator.Formulario.Top1(nombremenu).ConfigureAwait(false);
            codformulario = dto?.codformulario ?? 0;
            nombre = dto?.nombre ?? "";
            descripcion = dto?.descripcion ?? "";
            grupo = dto?.grupo ?? "";
            this.nombremenu = dto?.nombremenu ?? "";
            form = dto?.form ?? "";
        }
        /// <summary>
        /// A non-blocking alternative to the string constructor: it builds an empty instance and
        /// then awaits the same Top1 lookup, since a constructor cannot await.
        /// </summary>
        public static async Task<Formulario> CreateAsync(string nombremenu)
        {
            var instance = new Formulario();
            await instance.InitializeFromApiAsync1(nombremenu).ConfigureAwait(false);
            return instance;
        }

        public int codformulario { get; set; }
        public string nombre { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string grupo { get; set; } = "";
        public string nombremenu { get; set; } = "";
        public string form { get; set; } = "";
        public Formulario() { }

        /// <summary>
        /// Blocks the calling thread until Top1 completes; GetAwaiter().GetResult() rethrows the
        /// service's exception directly instead of wrapping it in an AggregateException.
        /// </summary>
        public Formulario(string nombremenu)
        {
            var dto = ServiceLocator.Formulario.Top1(nombremenu).GetAwaiter().GetResult();
            codformulario = dto?.codformulario ?? 0;
            nombre = dto?.nombre ?? "";
            descripcion = dto?.descripcion ?? "";
            grupo = dto?.grupo ?? "";
            this.nombremenu = dto?.nombremenu ?? "";
            form = dto?.form ?? "";
        }

        /// <summary>
        /// The blocking overloads mirror the async ones one for one and feed the same mappers.
        /// </summary>
        public DataTable ObtenerTodos(string perfil)
            => PermisoToDt(ServiceLocator.Formulario.ObtenerTodos(perfil).GetAwaiter().GetResult());
        public DataTable ObtenerTodos(string perfil, int codempresa)
            => PermisoToDt(ServiceLocator.Formulario.ObtenerTodos(perfil, codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodos2()
            => MenuToDt(ServiceLocator.Formulario.ObtenerTodos2().GetAwaiter().GetResult());
        public bool ExisteReg(string nombre)
            => ServiceLocator.Formulario.ExisteReg(nombre).GetAwaiter().GetResult();
        public bool ExisteRegMenu(string nombremenu)
            => ServiceLocator.Formulario.ExisteRegMenu(nombremenu).GetAwaiter().GetResult();
        public DataTable ObtenerMenuInicio(string perfil)
            => MenuInicioToDt(ServiceLocator.Formulario.ObtenerMenuInicio(perfil).GetAwaiter().GetResult());

        // =================== Mappers DTO -> DataTable ===================
        private static DataTable PermisoToDt(List<FormularioPermisoDto> lista)
        {
            var dt = new DataTable();
            // Column order here must match the argument order in the Rows.Add call below, because
            // rows are added by position.
            dt.Columns.AddDedup("codformulario", typeof(int));
            dt.Columns.AddDedup("nombre",        typeof(string));
            dt.Columns.AddDedup("descripcion",   typeof(string));
            dt.Columns.AddDedup("grupo",         typeof(string));
            dt.Columns.AddDedup("permiso",       typeof(int));
            dt.Columns.AddDedup("codpadre",      typeof(int));
            dt.Columns.AddDedup("nivel",         typeof(int));
            dt.Columns.AddDedup("orden",         typeof(int));
            dt.Columns.AddDedup("isImplicitFullAccess", typeof(bool));
            // A null list produces a table with the full schema and zero rows, so callers can bind
            // or read columns without a null check.
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    // codpadre, nivel and orden are boxed first, so a value that boxes to null is
                    // stored as DBNull.Value in its int column; null strings become empty strings
                    // instead.
                    dt.Rows.Add(
                        x.codformulario,
                        x.nombre ?? "",
                        x.descripcion ?? "",
                        x.grupo ?? "",
                        x.permiso,
                        (object)x.codpadre ?? DBNull.Value,
                        (object)x.nivel ?? DBNull.Value,
                        (object)x.orden ?? DBNull.Value,
                        x.isImplicitFullAccess);
                }
            }
            return dt;
        }

        private static DataTable MenuToDt(List<FormularioMenuDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codformulario", typeof(int));
            dt.Columns.AddDedup("nombre",        typeof(string));
            dt.Columns.AddDedup("descripcion",   typeof(string));
            dt.Columns.AddDedup("grupo",         typeof(string));
            dt.Columns.AddDedup("nombremenu",    typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    // Same positional mapping, with null text fields stored as empty strings.
                    dt.Rows.Add(x.codformulario, x.nombre ?? "", x.descripcion ?? "", x.grupo ?? "", x.nombremenu ?? "");
                }
            }
            return dt;
        }

        private static DataTable MenuInicioToDt(List<FormularioMenuInicioDto> lista)
        {
            var dt = new DataTable();
            // codformulario is a string column in this table, unlike the int column of the other
            // two mappers, and null values become empty strings.
            dt.Columns.AddDedup("codformulario", typeof(string));
            dt.Columns.AddDedup("nombre",        typeof(string));
            dt.Columns.AddDedup("descripcion",   typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    dt.Rows.Add(x.codformulario ?? "", x.nombre ?? "", x.descripcion ?? "");
                }
            }
            return dt;
        }
    }
}
