/*
 * Wraps the bank movement type service, ServiceLocator.TipoMovimientoBanco, for callers that work
 * with DataTable. Each query calls one service operation and hands the returned DTO list to one of
 * two private builders: DetalleToDt for the four-column detail layout, or MovToDt for the
 * three-column movement layout. Every query comes in a blocking form, which waits on the service
 * task with GetAwaiter().GetResult(), and an Async form, which awaits it with
 * ConfigureAwait(false). An instance can also be loaded with the codtipo, nombre and operacion of
 * a single record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using static Entidades.Client.DataColumnDedupExtensions;

namespace Entidades.Client
{
    public class TipoMovimientoBanco
    {
        /// <summary>
        /// Lets other code in the assembly build the movement layout from a list it already holds,
        /// without calling the service.
        /// </summary>
        internal static DataTable MovBancoCatalogo_ToDataTable(List<TipoMovimientoBancoMovDto> lista) => MovToDt(lista);

        /// <summary>
        /// These start as empty strings, so an instance whose lookup found nothing still holds
        /// non-null values.
        /// </summary>
        public string codtipo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string operacion { get; set; } = "";

        public TipoMovimientoBanco() { }

        /// <summary>
        /// Blocks the calling thread until Top1 completes. If Top1 returns null, the three fields
        /// keep their empty defaults and no exception reports the missing code.
        /// </summary>
        public TipoMovimientoBanco(string codtipo)
        {
            var dto = ServiceLocator.TipoMovimientoBanco.Top1(codtipo).GetAwaiter().GetResult();
            if (dto != null) { this.codtipo = dto.codtipo ?? ""; this.nombre = dto.nombre ?? ""; this.operacion = dto.operacion ?? ""; }
        }

        /// <summary>
        /// Produces the detail layout: codtipo, nombre, operacion and descripciontipo.
        /// </summary>
        public DataTable ObtenerTodos() =>
            DetalleToDt(ServiceLocator.TipoMovimientoBanco.ObtenerTodos().GetAwaiter().GetResult());

        /// <summary>
        /// The movement layout names its columns Nombre and Operacion with capitals, unlike the
        /// detail layout, so code that reads these tables by column name must use the matching
        /// spelling.
        /// </summary>
        public DataTable ObtenerTodosMovimientos() =>
            MovToDt(ServiceLocator.TipoMovimientoBanco.ObtenerTodosMovimientos().GetAwaiter().GetResult());

        public DataTable ObtenerTodosMovimientos(string operacion) =>
            MovToDt(ServiceLocator.TipoMovimientoBanco.ObtenerTodosMovimientosByOp(operacion).GetAwaiter().GetResult());

        public DataTable ObtenerTodosMovimientosPronosticoVendedor(string operacion) =>
            MovToDt(ServiceLocator.TipoMovimientoBanco.ObtenerPronosticoVendedor(operacion).GetAwaiter().GetResult());

        public DataTable ObtenerTodosMovimientosPronosticoVendedorALL() =>
            MovToDt(ServiceLocator.TipoMovimientoBanco.ObtenerPronosticoVendedorALL().GetAwaiter().GetResult());

        public DataTable ObtenerTodosObmerex() =>
            DetalleToDt(ServiceLocator.TipoMovimientoBanco.ObtenerTodosObmerex().GetAwaiter().GetResult());

        public bool ExisteReg(string codtipo) =>
            ServiceLocator.TipoMovimientoBanco.ExisteReg(codtipo).GetAwaiter().GetResult();

        /// <summary>
        /// Because of ConfigureAwait(false), the table is built on whatever thread completes the
        /// service task, not on the caller's context.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync() =>
            DetalleToDt(await ServiceLocator.TipoMovimientoBanco.ObtenerTodos().ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosMovimientosAsync() =>
            MovToDt(await ServiceLocator.TipoMovimientoBanco.ObtenerTodosMovimientos().ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosMovimientosAsync(string operacion) =>
            MovToDt(await ServiceLocator.TipoMovimientoBanco.ObtenerTodosMovimientosByOp(operacion).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosMovimientosPronosticoVendedorAsync(string operacion) =>
            MovToDt(await ServiceLocator.TipoMovimientoBanco.ObtenerPronosticoVendedor(operacion).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosMovimientosPronosticoVendedorALLAsync() =>
            MovToDt(await ServiceLocator.TipoMovimientoBanco.ObtenerPronosticoVendedorALL().ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosObmerexAsync() =>
            DetalleToDt(await ServiceLocator.TipoMovimientoBanco.ObtenerTodosObmerex().ConfigureAwait(false));

        public async Task<bool> ExisteRegAsync(string codtipo) =>
            await ServiceLocator.TipoMovimientoBanco.ExisteReg(codtipo).ConfigureAwait(false);

        /// <summary>
        /// Follows the same null handling as the blocking constructor and is used only by
        /// CreateAsync.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codtipo)
        {
            var dto = await ServiceLocator.TipoMovimientoBanco.Top1(codtipo).ConfigureAwait(false);
            if (dto != null) { this.codtipo = dto.codtipo ?? ""; this.nombre = dto.nombre ?? ""; this.operacion = dto.operacion ?? ""; }
        }

        /// <summary>
        /// Async counterpart of the string constructor. A constructor cannot await, so this creates
        /// an empty instance and then fills it.
        /// </summary>
        public static async Task<TipoMovimientoBanco> CreateAsync(string codtipo)
        {
            var instance = new TipoMovimientoBanco();
            await instance.InitializeFromApiAsync1(codtipo).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// A null list gives a table with the four columns and no rows. Each null field is stored
        /// as an empty string. Rows.Add takes its values by position, so their order must match the
        /// column order above. For example, a DTO with codtipo "01" and a null descripciontipo
        /// becomes the row ("01", nombre, operacion, "").
        /// </summary>
        private static DataTable DetalleToDt(List<TipoMovimientoBancoDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("descripciontipo", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.codtipo ?? "", d.nombre ?? "", d.operacion ?? "", d.descripciontipo ?? "");
            return dt;
        }

        /// <summary>
        /// Handles nulls the same way as DetalleToDt, but reads the DTO's Nombre and Operacion
        /// properties into three columns.
        /// </summary>
        private static DataTable MovToDt(List<TipoMovimientoBancoMovDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Operacion", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.codtipo ?? "", d.Nombre ?? "", d.Operacion ?? "");
            return dt;
        }
    }
}
