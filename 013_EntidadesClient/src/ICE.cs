/*
 * Client-side model whose five properties mirror one record served by ServiceLocator.ICE. Every
 * operation forwards to that service, either awaited in the Async variants or blocked on with
 * GetAwaiter().GetResult() in the sync ones. List results arrive as DTO lists and are reshaped
 * into DataTables with fixed column names and types. Agregar and Modificar send a DTO built from
 * the current property values, so those properties must be filled first. They can be filled by
 * hand, or loaded from the service's Top1 lookup through the code-taking constructor or
 * CreateAsync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// The only instance state is the five properties. Query methods ignore it and use their
    /// parameters, so a default-constructed instance is enough to run queries.
    /// </summary>
    public class ICE
    {
        // --- Conversión de las listas del API a DataTable.

        private static DataTable ListaToDt(List<ICEListaDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codICE", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("porcentaje", typeof(double));
            dt.Columns.AddDedup("tasa", typeof(double));
            // A null list still yields a table with its columns defined, just with no rows. Null
            // string fields become empty strings. Values are added positionally, so the argument
            // order must match the column order above.
            if (lista != null)
                foreach (var d in lista) dt.Rows.Add(d.codICE ?? "", d.Nombre ?? "", d.porcentaje, d.tasa);
            return dt;
        }

        /// <summary>
        /// Shared by both CboSubGrupo variants; it produces two string columns and nothing else.
        /// </summary>
        private static DataTable SubGrupoToDt(List<ICESubGrupoDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var d in lista) dt.Rows.Add(d.Codigo ?? "", d.Nombre ?? "");
            return dt;
        }

        private static DataTable GrupoToDt(List<ICEGrupoDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codICE", typeof(string));
            // This column set differs from ListaToDt: it has no tasa column and the name column is
            // spelled nombre.
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("porcentaje", typeof(double));
            if (lista != null)
                foreach (var d in lista) dt.Rows.Add(d.codICE ?? "", d.nombre ?? "", d.porcentaje);
            return dt;
        }

        // --- Async (preferido)

        public async Task<int> CantRegAsync(int codempresa)
        {
            // Returns the service result unchanged. The async variants add no processing beyond
            // the DataTable conversion where there is one.
            return await ServiceLocator.ICE.CantReg(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return ListaToDt(await ServiceLocator.ICE.ObtenerTodos(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> CboSubGrupoAsync(int codempresa)
        {
            return SubGrupoToDt(await ServiceLocator.ICE.CboSubGrupo(codempresa).ConfigureAwait(false));
        }

        public async Task<string> ObtenerUltnumAsync(int codempresa, string nombre)
        {
            return await ServiceLocator.ICE.ObtenerUltnum(codempresa, nombre).ConfigureAwait(false);
        }

        public async Task<string> ObtCodigoAsync(string porcentaje, int codempresa)
        {
            return await ServiceLocator.ICE.ObtCodigo(porcentaje, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> CboSubGrupoUnicoAsync(string nombre, int codempresa)
        {
            return SubGrupoToDt(await ServiceLocator.ICE.CboSubGrupoUnico(nombre, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosGrupoAsync(string nombre, int codempresa)
        {
            return GrupoToDt(await ServiceLocator.ICE.ObtenerTodosGrupo(nombre, codempresa).ConfigureAwait(false));
        }

        public async Task<bool> ExisteRegAsync(string codICE, int codempresa)
        {
            return await ServiceLocator.ICE.ExisteReg(codICE, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientosAsync(string codICE, int codempresa)
        {
            return await ServiceLocator.ICE.ExistenMovimientos(codICE, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegDescriAsync(string nombre, string porcentaje, int codempresa)
        {
            return await ServiceLocator.ICE.ExisteRegDescri(nombre, porcentaje, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg2Async(string nombre, string codICE, int codempresa)
        {
            return await ServiceLocator.ICE.ExisteReg2(nombre, codICE, codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            // The DTO captures the properties at call time, so changes made while the request is
            // in flight are not sent.
            var dto = BuildDto();
            await ServiceLocator.ICE.Agregar(dto).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            var dto = BuildDto();
            await ServiceLocator.ICE.Modificar(dto).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codICE, int codempresa)
        {
            // Uses its arguments and ignores the instance properties, unlike Agregar and
            // Modificar.
            await ServiceLocator.ICE.Eliminar(codICE, codempresa).ConfigureAwait(false);
        }

        // --- Properties

        public string codICE { get; set; } = "";
        public string nombre { get; set; } = "";
        /// <summary>
        /// Defaults give a fresh instance empty strings and zeros. The loaders below produce the
        /// same values when no record comes back.
        /// </summary>
        public double porcentaje { get; set; } = 0;
        public double tasa { get; set; } = 0;
        public int codempresa { get; set; } = 0;

        // --- Constructors

        public ICE() { }

        /// <summary>
        /// Blocks on the Top1 lookup inside the constructor. With a null DTO every property falls
        /// back to empty or zero, so an empty codICE afterwards is how a miss shows up.
        /// </summary>
        public ICE(string codICE, int codempresa)
        {
            var dto = ServiceLocator.ICE.Top1(codICE, codempresa).GetAwaiter().GetResult();
            this.codICE = dto?.codICE ?? "";
            nombre = dto?.nombre ?? "";
            porcentaje = dto?.porcentaje ?? 0;
            tasa = dto?.tasa ?? 0;
            // codempresa comes from the returned record, not from the argument. A lookup for
            // company 5 that finds nothing therefore leaves it at 0.
            this.codempresa = dto?.codempresa ?? 0;
        }

        // --- Methods

        public int CantReg(int codempresa) => ServiceLocator.ICE.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The sync wrappers make the same service calls and conversions as the async ones, but
        /// block the calling thread until each call completes.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa) => ListaToDt(ServiceLocator.ICE.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable CboSubGrupo(int codempresa) => SubGrupoToDt(ServiceLocator.ICE.CboSubGrupo(codempresa).GetAwaiter().GetResult());

        public string ObtenerUltnum(int codempresa, string nombre) => ServiceLocator.ICE.ObtenerUltnum(codempresa, nombre).GetAwaiter().GetResult();

        public string ObtCodigo(string porcentaje, int codempresa) => ServiceLocator.ICE.ObtCodigo(porcentaje, codempresa).GetAwaiter().GetResult();

        public DataTable CboSubGrupoUnico(string nombre, int codempresa) => SubGrupoToDt(ServiceLocator.ICE.CboSubGrupoUnico(nombre, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosGrupo(string nombre, int codempresa) => GrupoToDt(ServiceLocator.ICE.ObtenerTodosGrupo(nombre, codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(string codICE, int codempresa) => ServiceLocator.ICE.ExisteReg(codICE, codempresa).GetAwaiter().GetResult();

        public bool ExistenMovimientos(string codICE, int codempresa) => ServiceLocator.ICE.ExistenMovimientos(codICE, codempresa).GetAwaiter().GetResult();
        public bool ExisteRegDescri(string nombre, string porcentaje, int codempresa) => ServiceLocator.ICE.ExisteRegDescri(nombre, porcentaje, codempresa).GetAwaiter().GetResult();
        public bool ExisteReg2(string nombre, string codICE, int codempresa) => ServiceLocator.ICE.ExisteReg2(nombre, codICE, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The DTO is built before blocking, from the property values at this moment.
        /// </summary>
        public void Agregar() => ServiceLocator.ICE.Agregar(BuildDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.ICE.Modificar(BuildDto()).GetAwaiter().GetResult();
        public void Eliminar(string codICE, int codempresa) => ServiceLocator.ICE.Eliminar(codICE, codempresa).GetAwaiter().GetResult();

        // --- Factories

        public static async Task<ICE> CreateAsync(string codICE, int codempresa)
        {
            // Async alternative to the loading constructor. A constructor cannot await, so the
            // instance is created empty and then filled.
            var instance = new ICE();
            await instance.InitializeFromApiAsync(codICE, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync(string codICE, int codempresa)
        {
            // Fields are mapped exactly as in the loading constructor, so a field added to one
            // must be added to the other.
            var dto = await ServiceLocator.ICE.Top1(codICE, codempresa).ConfigureAwait(false);
            this.codICE = dto?.codICE ?? "";
            nombre = dto?.nombre ?? "";
            porcentaje = dto?.porcentaje ?? 0;
            tasa = dto?.tasa ?? 0;
            this.codempresa = dto?.codempresa ?? 0;
        }

        /// <summary>
        /// Copies all five properties. Agregar and Modificar send the same shape; only the service
        /// method chosen separates an insert from an update.
        /// </summary>
        private ICEDto BuildDto() => new ICEDto
        {
            codICE = codICE,
            nombre = nombre,
            porcentaje = porcentaje,
            tasa = tasa,
            codempresa = codempresa
        };
    }
}
