/*
 * Wraps the plate service reached through ServiceLocator.TransportistaPlaca in an object that both
 * holds one plate record and exposes list, lookup and write operations. Every operation exists
 * twice: an Async version that awaits the service, and a blocking version that waits on the same
 * call with GetAwaiter().GetResult(). List results are copied into freshly built DataTables whose
 * column order matches the order of the values given to Rows.Add, with nulls turned into empty
 * strings. Agregar and Modificar send the instance's current property values, so a caller loads or
 * sets the properties first and then calls them.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class TransportistaPlaca
    {
        // ==== Proxies a servicios inyectados vía ServiceLocator ====
        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.TransportistaPlaca.CantReg(codempresa)
                                                      .ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codPlaca, int codempresa)
            => await ServiceLocator.TransportistaPlaca.ExisteReg(codPlaca, codempresa)
                                                      .ConfigureAwait(false);

        public async Task<string> ObtenerUltnumAsync(int codempresa)
            => await ServiceLocator.TransportistaPlaca.ObtenerUltnum(codempresa)
                                                      .ConfigureAwait(false);

        public async Task<string> ObtenerCodPorPlacaAsync(string placa, string codExcluir, int codempresa)
            => await ServiceLocator.TransportistaPlaca.ObtenerCodPorPlaca(placa, codExcluir, codempresa)
                                                      .ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // The result is iterated directly below, so a null list from the service would make
            // the foreach throw NullReferenceException.
            var data = await ServiceLocator.TransportistaPlaca.ObtenerTodos(codempresa)
                                                        .ConfigureAwait(false);

            // Rows.Add fills columns by position, so these names and their order must match the
            // value order in the Rows.Add call below. A reordered column would receive another
            // field's value.
            var dt = new DataTable();
            dt.Columns.AddDedup("codPlaca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string));
            dt.Columns.AddDedup("Cliente", typeof(string));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("codproveedor", typeof(string));

            // Each null field becomes an empty string, so every cell holds a string and none holds
            // DBNull.
            foreach (var r in data)
                dt.Rows.Add(r.codPlaca ?? "", r.nombre ?? "", r.identificacion ?? "", r.Cliente ?? "", r.Proveedor ?? "", r.codcliente ?? "", r.codproveedor ?? "");

            // Marks every added row as Unchanged, so GetChanges on the returned table reports
            // nothing until the caller edits it.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> CboAsync(int codempresa)
        {
            var data = await ServiceLocator.TransportistaPlaca.Cbo(codempresa)
                                                        .ConfigureAwait(false);

            var dt = new DataTable();
            // This Codigo and Nombre shape is the same one the blocking Cbo builds, so both
            // versions yield identical tables.
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));

            foreach (var r in data)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");

            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> CboClienteAsync(string codcliente, int codempresa)
        {
            // The client code is passed to the service unchanged. The third column carries
            // Propietario for each entry.
            var data = await ServiceLocator.TransportistaPlaca.CboCliente(codcliente, codempresa)
                                                        .ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Propietario", typeof(string));

            foreach (var r in data)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Propietario ?? "");

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds the DTO from the current properties. Strings left null by the parameterless
        /// constructor are sent as empty strings, and codempresa is 0 if it was never set.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.TransportistaPlaca.Agregar(new TransportistaPlacaDto
            {
                codPlaca = codPlaca ?? "",
                nombre = nombre ?? "",
                identificacion = identificacion ?? "",
                codproveedor = codproveedor ?? "",
                codcliente = codcliente ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Uses the same DTO mapping as AgregarAsync, so a property added to one must be added to
        /// the other and to the blocking pair.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.TransportistaPlaca.Modificar(new TransportistaPlacaDto
            {
                codPlaca = codPlaca ?? "",
                nombre = nombre ?? "",
                identificacion = identificacion ?? "",
                codproveedor = codproveedor ?? "",
                codcliente = codcliente ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// The key comes from the arguments; the instance properties are not read.
        /// </summary>
        public async Task EliminarAsync(string codPlaca, int codempresa)
            => await ServiceLocator.TransportistaPlaca.Eliminar(codPlaca, codempresa)
                                                      .ConfigureAwait(false);

        public async Task<DataTable> BuscarAsync(int codempresa, string? codigo, string? nombre, bool descripcionContiene)
        {
            // Unlike the write DTOs, codigo and nombre are forwarded as given, including null,
            // with no empty-string substitution.
            var data = await ServiceLocator.TransportistaPlaca.Buscar(new TransportistaPlacaBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("codPlaca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string));
            // Search rows carry descripciontransportista instead of the client and supplier
            // columns that ObtenerTodosAsync returns.
            dt.Columns.AddDedup("descripciontransportista", typeof(string));

            foreach (var r in data)
                dt.Rows.Add(r.codPlaca ?? "", r.nombre ?? "", r.identificacion ?? "", r.descripciontransportista ?? "");

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Loader behind CreateAsync. On a hit it stores the requested codPlaca and codempresa
        /// rather than values read from the result. On a miss it resets every field, so a failed
        /// lookup leaves no data from an earlier load.
        /// </summary>
        private async Task InitializeFromApiAsync(string codPlaca, int codempresa)
        {
            var r = await ServiceLocator.TransportistaPlaca.Top1(codPlaca, codempresa)
                                                      .ConfigureAwait(false);
            if (r != null)
            {
                this.codPlaca = codPlaca;
                this.nombre = r.nombre ?? "";
                this.identificacion = r.identificacion ?? "";
                this.codcliente = r.codcliente ?? "";
                this.codproveedor = r.codproveedor ?? "";
                this.codempresa = codempresa;
            }
            else
            {
                // A miss leaves an empty-string snapshot with codempresa 0, which callers can test
                // to tell that no record was found.
                this.codPlaca = "";
                this.nombre = "";
                this.identificacion = "";
                this.codcliente = "";
                this.codproveedor = "";
                this.codempresa = 0;
            }
        }

        /// <summary>
        /// Async counterpart of the loading constructor, since a constructor cannot await. The
        /// instance is returned only after its properties are filled.
        /// </summary>
        public static async Task<TransportistaPlaca> CreateAsync(string codPlaca, int codempresa)
        {
            var instance = new TransportistaPlaca();
            await instance.InitializeFromApiAsync(codPlaca, codempresa).ConfigureAwait(false);
            return instance;
        }

        // =========================
        // OBJETO: estado (snapshot)
        // =========================
        public string codPlaca { get; set; }
        /// <summary>
        /// These properties form the record snapshot that Agregar and Modificar read and that the
        /// loaders fill. The parameterless constructor leaves the string properties null and
        /// codempresa at 0.
        /// </summary>
        public string nombre { get; set; }
        public string identificacion { get; set; }
        public string codproveedor { get; set; }
        public string codcliente { get; set; }
        public int codempresa { get; set; }

        // Constructor por defecto
        public TransportistaPlaca() { }

        // Constructor sincrónico: usa .GetAwaiter().GetResult() sobre el servicio inyectado
        public TransportistaPlaca(string codPlaca, int codempresa)
        {
            // Blocks the calling thread until Top1 completes. GetResult rethrows the service's own
            // exception rather than wrapping it in AggregateException.
            var r = ServiceLocator.TransportistaPlaca.Top1(codPlaca, codempresa)
                                                      .GetAwaiter().GetResult();
            // Same assignments as InitializeFromApiAsync, so a change to one must be mirrored in
            // the other.
            if (r != null)
            {
                this.codPlaca = codPlaca;
                this.nombre = r.nombre ?? "";
                this.identificacion = r.identificacion ?? "";
                this.codcliente = r.codcliente ?? "";
                this.codproveedor = r.codproveedor ?? "";
                this.codempresa = codempresa;
            }
            else
            {
                // As in the async loader, a miss clears every field and sets codempresa to 0.
                this.codPlaca = "";
                this.nombre = "";
                this.identificacion = "";
                this.codcliente = "";
                this.codproveedor = "";
                this.codempresa = 0;
            }
        }

        // ----- Métodos sincrónicos -----
        public int CantReg(int codempresa)
            => ServiceLocator.TransportistaPlaca.CantReg(codempresa)
                                                      .GetAwaiter().GetResult();

        /// <summary>
        /// Blocking wrappers from here on. Each waits on the same service call its Async twin
        /// awaits and returns the identical result.
        /// </summary>
        public bool ExisteReg(string codPlaca, int codempresa)
            => ServiceLocator.TransportistaPlaca.ExisteReg(codPlaca, codempresa)
                                                      .GetAwaiter().GetResult();

        public string ObtenerUltnum(int codempresa)
            => ServiceLocator.TransportistaPlaca.ObtenerUltnum(codempresa)
                                                      .GetAwaiter().GetResult();

        public string ObtenerCodPorPlaca(string placa, string codExcluir, int codempresa)
            => ServiceLocator.TransportistaPlaca.ObtenerCodPorPlaca(placa, codExcluir, codempresa)
                                                      .GetAwaiter().GetResult();

        /// <summary>
        /// Builds the same seven columns, in the same order, as ObtenerTodosAsync.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var data = ServiceLocator.TransportistaPlaca.ObtenerTodos(codempresa)
                                                      .GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("codPlaca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string));
            dt.Columns.AddDedup("Cliente", typeof(string));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("codproveedor", typeof(string));

            foreach (var r in data)
                dt.Rows.Add(r.codPlaca ?? "", r.nombre ?? "", r.identificacion ?? "", r.Cliente ?? "", r.Proveedor ?? "", r.codcliente ?? "", r.codproveedor ?? "");

            // Rows are accepted, so the table starts with no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        public DataTable Cbo(int codempresa)
        {
            var data = ServiceLocator.TransportistaPlaca.Cbo(codempresa)
                                                      .GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));

            foreach (var r in data)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same three-column Codigo, Nombre and Propietario table as CboClienteAsync, filtered by
        /// the given client code.
        /// </summary>
        public DataTable CboCliente(string codcliente, int codempresa)
        {
            var data = ServiceLocator.TransportistaPlaca.CboCliente(codcliente, codempresa)
                                                      .GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Propietario", typeof(string));

            foreach (var r in data)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Propietario ?? "");

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Sends the same DTO mapping as AgregarAsync and blocks until the service finishes.
        /// </summary>
        public void Agregar()
            => ServiceLocator.TransportistaPlaca.Agregar(new TransportistaPlacaDto
            {
                codPlaca = codPlaca ?? "",
                nombre = nombre ?? "",
                identificacion = identificacion ?? "",
                codproveedor = codproveedor ?? "",
                codcliente = codcliente ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Same mapping as Agregar. Any exception from the service propagates to the caller
        /// unwrapped.
        /// </summary>
        public void Modificar()
            => ServiceLocator.TransportistaPlaca.Modificar(new TransportistaPlacaDto
            {
                codPlaca = codPlaca ?? "",
                nombre = nombre ?? "",
                identificacion = identificacion ?? "",
                codproveedor = codproveedor ?? "",
                codcliente = codcliente ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// The key comes from the arguments; the instance properties are not read.
        /// </summary>
        public void Eliminar(string codPlaca, int codempresa)
            => ServiceLocator.TransportistaPlaca.Eliminar(codPlaca, codempresa)
                                                      .GetAwaiter().GetResult();

        public DataTable Buscar(int codempresa, string? codigo, string? nombre, bool descripcionContiene)
        {
            // The filter DTO is built exactly as in BuscarAsync, with null filters forwarded as
            // null.
            var data = ServiceLocator.TransportistaPlaca.Buscar(new TransportistaPlacaBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).GetAwaiter().GetResult();

            // Same four columns as BuscarAsync, in the order Rows.Add fills them below.
            var dt = new DataTable();
            dt.Columns.AddDedup("codPlaca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string));
            dt.Columns.AddDedup("descripciontransportista", typeof(string));

            foreach (var r in data)
                dt.Rows.Add(r.codPlaca ?? "", r.nombre ?? "", r.identificacion ?? "", r.descripciontransportista ?? "");

            // As in the other builders, rows are accepted so the table starts with no pending
            // changes.
            dt.AcceptChanges();
            return dt;
        }
    }
}
