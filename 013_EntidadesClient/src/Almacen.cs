/*
 * Client-side warehouse entity that wraps the warehouse service reached through
 * ServiceLocator.Almacen and reshapes its DTO results for the UI. Each query exists as an awaited
 * Async method and as a synchronous twin that blocks on the same service call with
 * GetAwaiter().GetResult(). Lists come back as DataTables: full records through ToDataTable, combo
 * lists through CboToDataTable, and search hits built inline. The instance's own properties hold
 * one warehouse record, filled from Top1 by the constructor or CreateAsync. Agregar and Modificar,
 * in both forms, send that current state through ToWriteDto, so the properties must be set before
 * saving.
 */
using Entidades.Client;
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Almacen
    {
        /// <summary>
        /// Uses the same service call and conversion as ObtenerTodosAsync and returns every
        /// warehouse of the company as a table with one column per AlmacenDto property plus
        /// descripcionalmacen.
        /// </summary>
        public async Task<DataTable> ObtenerTodosLegacyAsync(int codempresa)
            => ToDataTable(await ServiceLocator.Almacen.ObtenerTodos(codempresa).ConfigureAwait(false));

        /// <summary>
        /// Combo list results become a two-column Codigo/Nombre table, and a null list from the
        /// service yields an empty table that still has those columns.
        /// </summary>
        public async Task<DataTable> ObtenerAlmacenCboAsync(int codempresa)
            => CboToDataTable(await ServiceLocator.Almacen.ObtenerAlmacenCbo(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerAlmacenCboProdAsync(int codempresa)
            => CboToDataTable(await ServiceLocator.Almacen.ObtenerAlmacenCboProd(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerAlmacenCboOrigenAsync(int codempresa, string usuario)
            => CboToDataTable(await ServiceLocator.Almacen.ObtenerAlmacenCboOrigen(codempresa, usuario).ConfigureAwait(false));

        /// <summary>
        /// This overload routes to the per-company origin endpoint instead of the plain origin one.
        /// </summary>
        public async Task<DataTable> ObtenerAlmacenCboOrigenAsync(int codempresa, string usuario, int codempresa2)
            => CboToDataTable(await ServiceLocator.Almacen.ObtenerAlmacenCboOrigenPorEmpresa(codempresa, usuario).ConfigureAwait(false));

        public async Task<DataTable> ObtenerAlmacenCboDestinoAsync(int codempresa, string usuario)
            => CboToDataTable(await ServiceLocator.Almacen.ObtenerAlmacenCboDestino(codempresa, usuario).ConfigureAwait(false));

        public async Task<DataTable> ObtenerAlmacenCboDestinoAsync(int codempresa, string usuario, int codempresa2)
            => CboToDataTable(await ServiceLocator.Almacen.ObtenerAlmacenCboDestinoPorEmpresa(codempresa, usuario).ConfigureAwait(false));

        /// <summary>
        /// Passes the service result straight through; ConfigureAwait(false) keeps the continuation
        /// from returning to the caller's synchronization context.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codalmacen, int codempresa)
            => await ServiceLocator.Almacen.ExisteReg(codalmacen, codempresa).ConfigureAwait(false);

        public async Task<bool> ExistenMovimientosAsync(string codalmacen, int codempresa)
            => await ServiceLocator.Almacen.ExistenMovimientos(codalmacen, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Returns the service's string unchanged; when the service is AlmacenApiClient, a JSON
        /// null body arrives here as "0".
        /// </summary>
        public async Task<string> ObtenerVentasAsync(int codempresa)
            => await ServiceLocator.Almacen.ObtenerVentas(codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerComprasAsync(int codempresa)
            => await ServiceLocator.Almacen.ObtenerCompras(codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerUltnumAsync(int codempresa)
            => await ServiceLocator.Almacen.ObtenerUltnum(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Column order codalmacen, nombre, descripcionalmacen must match the object array added
        /// per row, so the two must change together. Null fields become empty strings, and
        /// AcceptChanges marks every row Unchanged, so the returned table reports no pending
        /// changes.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var lista = await ServiceLocator.Almacen.Buscar(new AlmacenBuscarInputDto { codempresa = codempresa, termino = termino }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripcionalmacen", typeof(string));
            foreach (var d in lista)
                dt.Rows.Add(new object[] { d.codalmacen ?? "", d.nombre ?? "", d.descripcionalmacen ?? "" });
            dt.AcceptChanges();
            return dt;
        }

        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Almacen.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot of this instance's current properties rather than arguments, so load or
        /// set them first.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Almacen.Agregar(ToWriteDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Almacen.Modificar(ToWriteDto()).ConfigureAwait(false);

        /// <summary>
        /// Deletes by the key passed in, not by this instance's codalmacen and codempresa.
        /// </summary>
        public async Task EliminarAsync(string codalmacen, int codempresa)
            => await ServiceLocator.Almacen.Eliminar(codalmacen, codempresa).ConfigureAwait(false);

        /// <summary>
        /// A blank code or a codempresa of zero or less skips the service call entirely. A null
        /// result, which AlmacenApiClient returns on 404 or 400, leaves the default values in
        /// place, so for example codalmacen stays empty.
        /// </summary>
        private async Task InitializeFromApiAsync(string codalmacen, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codalmacen) || codempresa <= 0) return;
            var dto = await ServiceLocator.Almacen.Top1(codalmacen, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Async factory, since constructors cannot await: it builds an empty instance and then
        /// loads it. With invalid keys the returned object is simply the default one.
        /// </summary>
        public static async Task<Almacen> CreateAsync(string codalmacen, int codempresa)
        {
            var instance = new Almacen();
            await instance.InitializeFromApiAsync(codalmacen, codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// String properties start as empty strings so a failed lookup still leaves non-null
        /// values; numeric ones start at 0.
        /// </summary>
        public string codalmacen { get; set; } = "";
        public int codempresa { get; set; }
        public string nombre { get; set; } = "";
        public int compras { get; set; }
        public int ventas { get; set; }
        public int mp { get; set; }
        public int planta { get; set; }

        public Almacen() { }

        /// <summary>
        /// Synchronous counterpart of CreateAsync with the same guard and copy, but it blocks the
        /// calling thread on Top1. GetAwaiter().GetResult() rethrows the service's exception
        /// directly rather than wrapping it in an AggregateException.
        /// </summary>
        public Almacen(string codalmacen, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codalmacen) || codempresa <= 0) return;
            var dto = ServiceLocator.Almacen.Top1(codalmacen, codempresa).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Blocking version of ObtenerTodosAsync; the synchronous methods below follow the same
        /// pattern for their Async twins.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => ToDataTable(ServiceLocator.Almacen.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ToDataTable(await ServiceLocator.Almacen.ObtenerTodos(codempresa).ConfigureAwait(false));

        public DataTable ObtenerAlmacenCbo(int codempresa)
            => CboToDataTable(ServiceLocator.Almacen.ObtenerAlmacenCbo(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerAlmacenCboProd(int codempresa)
            => CboToDataTable(ServiceLocator.Almacen.ObtenerAlmacenCboProd(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerAlmacenCboOrigen(int codempresa, string usuario)
            => CboToDataTable(ServiceLocator.Almacen.ObtenerAlmacenCboOrigen(codempresa, usuario).GetAwaiter().GetResult());

        public DataTable ObtenerAlmacenCboOrigen(int codempresa, string usuario, int codempresa2)
            => CboToDataTable(ServiceLocator.Almacen.ObtenerAlmacenCboOrigenPorEmpresa(codempresa, usuario).GetAwaiter().GetResult());

        public DataTable ObtenerAlmacenCboDestino(int codempresa, string usuario)
            => CboToDataTable(ServiceLocator.Almacen.ObtenerAlmacenCboDestino(codempresa, usuario).GetAwaiter().GetResult());

        public DataTable ObtenerAlmacenCboDestino(int codempresa, string usuario, int codempresa2)
            => CboToDataTable(ServiceLocator.Almacen.ObtenerAlmacenCboDestinoPorEmpresa(codempresa, usuario).GetAwaiter().GetResult());

        public bool ExisteReg(string codalmacen, int codempresa)
            => ServiceLocator.Almacen.ExisteReg(codalmacen, codempresa).GetAwaiter().GetResult();

        public bool ExistenMovimientos(string codalmacen, int codempresa)
            => ServiceLocator.Almacen.ExistenMovimientos(codalmacen, codempresa).GetAwaiter().GetResult();

        public string ObtenerVentas(int codempresa)
            => ServiceLocator.Almacen.ObtenerVentas(codempresa).GetAwaiter().GetResult();

        public string ObtenerCompras(int codempresa)
            => ServiceLocator.Almacen.ObtenerCompras(codempresa).GetAwaiter().GetResult();

        public int ObtenerUltnum(int codempresa)
            => ServiceLocator.Almacen.ObtenerUltnum(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Builds the same table shape as BuscarAsync and calls AcceptChanges the same way, but
        /// fetches synchronously.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var lista = ServiceLocator.Almacen.Buscar(new AlmacenBuscarInputDto { codempresa = codempresa, termino = termino }).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripcionalmacen", typeof(string));
            foreach (var d in lista)
                dt.Rows.Add(new object[] { d.codalmacen ?? "", d.nombre ?? "", d.descripcionalmacen ?? "" });
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Overwrites all seven properties; null strings from the DTO become empty strings so the
        /// properties keep their non-null defaults.
        /// </summary>
        private void CopyFrom(AlmacenDto d)
        {
            codalmacen = d.codalmacen ?? "";
            nombre = d.nombre ?? "";
            codempresa = d.codempresa;
            compras = d.compras;
            ventas = d.ventas;
            mp = d.mp;
            planta = d.planta;
        }

        /// <summary>
        /// Builds the full-record table: one column per DTO property plus a composed display
        /// column, with one row per DTO.
        /// </summary>
        private static DataTable ToDataTable(List<AlmacenDto> lista)
        {
            var dt = new DataTable();
            // Columns come from the public instance properties of AlmacenDto through reflection,
            // so a property added to the DTO becomes a column without any change here.
            var props = typeof(AlmacenDto).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var p in props)
            {
                // DataColumn does not accept Nullable<T> types, so an int? property gets an int
                // column and a missing value is stored as DBNull.
                var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                dt.Columns.Add(p.Name, type);
            }
            dt.Columns.AddDedup("descripcionalmacen", typeof(string));

            // A null list yields an empty table that still has all its columns.
            if (lista != null)
            {
                foreach (var item in lista)
                {
                    var row = dt.NewRow();
                    foreach (var p in props)
                        row[p.Name] = p.GetValue(item) ?? DBNull.Value;
                    // The display text joins name and code, so nombre "Central" with codalmacen
                    // "01" gives "Central - 01". A null part concatenates as empty, giving " -
                    // 01".
                    row["descripcionalmacen"] = item.nombre + " - " + item.codalmacen;
                    dt.Rows.Add(row);
                }
            }
            // No AcceptChanges is called here, so rows stay in the Added state, unlike the search
            // tables.
            return dt;
        }

        /// <summary>
        /// Builds the Codigo/Nombre table used for combo lists; null values become empty strings
        /// and a null list gives an empty table.
        /// </summary>
        private static DataTable CboToDataTable(List<AlmacenCboDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var item in lista)
                    dt.Rows.Add(new object[] { item.Codigo ?? "", item.Nombre ?? "" });
            return dt;
        }

        #region API con DTO (preferir esto en UI)

        public int CantReg(int codempresa)
            => ServiceLocator.Almacen.CantReg(codempresa).GetAwaiter().GetResult();

        public void Agregar()
            => ServiceLocator.Almacen.Agregar(ToWriteDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.Almacen.Modificar(ToWriteDto()).GetAwaiter().GetResult();

        public void Eliminar(string codalmacen, int codempresa)
            => ServiceLocator.Almacen.Eliminar(codalmacen, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// A new DTO is built on each call with null strings sent as empty strings, so property
        /// changes made after a call do not affect a DTO already sent.
        /// </summary>
        private AlmacenWriteDto ToWriteDto() => new AlmacenWriteDto
        {
            codalmacen = codalmacen ?? "",
            nombre = nombre ?? "",
            codempresa = codempresa,
            compras = compras,
            ventas = ventas,
            mp = mp,
            planta = planta
        };

        #endregion

    }
}
