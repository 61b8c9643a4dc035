/*
 * Wraps a remote profile service as a profile entity. Every operation exists twice: an async
 * method that awaits the service call, and a synchronous twin that blocks on the same call with
 * GetAwaiter().GetResult(). The perfil and descripcion properties are the state that the add,
 * modify and atomic-save calls send. CreateAsync or the constructors fill that state from a
 * single-record lookup. List and search results come back as a DataTable with string columns
 * perfil and descripcion, built the same way in every list method.
 */
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Perfil
    {
        /// <summary>
        /// Each async method awaits with ConfigureAwait(false), so the code after the await does
        /// not resume on the caller's synchronization context; exceptions from the service reach
        /// the caller unchanged.
        /// </summary>
        public async Task<int> CantRegAsync()
        {
            return await ServiceLocator.Perfil.CantReg().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(string perfil)
        {
            return await ServiceLocator.Perfil.ExisteReg(perfil).ConfigureAwait(false);
        }

        /// <summary>
        /// The licencia overload is a separate service operation (ExisteRegConLicencia), not a
        /// filter applied to the result of the one-argument version.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string perfil, string licencia)
        {
            return await ServiceLocator.Perfil.ExisteRegConLicencia(perfil, licencia).ConfigureAwait(false);
        }

        public async Task<bool> PerfilenUsoAsync(string perfil)
        {
            return await ServiceLocator.Perfil.PerfilenUso(perfil).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync()
        {
            var lista = await ServiceLocator.Perfil.ObtenerTodos().ConfigureAwait(false);
            // ObtenerTodosAsync, its licencia overload, BuscarAsync and their sync twins all build
            // this same two-column table, so grids bound to one can be bound to the others.
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var p in lista)
            {
                // Null fields from the service are stored as "", so readers of the table get an
                // empty string rather than a null cell.
                dt.Rows.Add(p.perfil ?? "", p.descripcion ?? "");
            }
            // AcceptChanges marks the freshly added rows as Unchanged, so RowState and GetChanges
            // report only edits the user makes afterwards, not the initial load.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerTodosAsync(string licencia)
        {
            var lista = await ServiceLocator.Perfil.ObtenerTodosConLicencia(licencia).ConfigureAwait(false);
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var p in lista)
            {
                dt.Rows.Add(p.perfil ?? "", p.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Sends the current perfil and descripcion properties, with nulls sent as "". The company
        /// code comes from the argument, so set both properties before calling.
        /// </summary>
        public async Task AgregarAsync(int codempresa)
        {
            await ServiceLocator.Perfil.Agregar(new Contracts.Dtos.PerfilAgregarInputDto
            {
                perfil = perfil ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only perfil and descripcion go to the service. Both must already hold the values to
        /// save, for example after CreateAsync or after setting them by hand.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Perfil.Modificar(new Contracts.Dtos.PerfilDto
            {
                perfil = perfil ?? "",
                descripcion = descripcion ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes by the argument, not by the instance's perfil property.
        /// </summary>
        public async Task EliminarAsync(string perfil)
        {
            await ServiceLocator.Perfil.Eliminar(perfil).ConfigureAwait(false);
        }

        /// <summary>
        /// Bundles the instance's perfil and descripcion with the extra arguments into one request.
        /// Every string is sent as "" when null, so the service never receives a null string field
        /// from here.
        /// </summary>
        public async Task GuardarAtomicoAsync(bool esNuevo, int codempresaPerfil, int codempresaActividad,
            string usuario, string accion, string detalles, string pc)
        {
            var r = await ServiceLocator.Perfil.GuardarAtomico(new Contracts.Dtos.PerfilGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                perfil = perfil ?? "",
                descripcion = descripcion ?? "",
                codempresaPerfil = codempresaPerfil,
                codempresaActividad = codempresaActividad,
                usuario = usuario ?? "",
                accion = accion ?? "",
                detalles = detalles ?? "",
                pc = pc ?? ""
            }).ConfigureAwait(false);
            // A null reply and a reply with Success false are both turned into an exception. Its
            // message is the service's Error text, or the fixed fallback message when Error is
            // null or there is no reply.
            if (r == null || !r.Success)
            {
                throw new Exception(r?.Error ?? "No se pudo guardar el perfil.");
            }
        }

        public async Task<DataTable> BuscarAsync(string licencia, string codigo, string nombre, bool descripcionContiene)
        {
            // The search arguments are passed as given, nulls included, unlike the save methods,
            // which replace null with "".
            var lista = await ServiceLocator.Perfil.Buscar(new Contracts.Dtos.PerfilBuscarInputDto
            {
                licencia = licencia,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).ConfigureAwait(false);
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var p in lista)
            {
                dt.Rows.Add(p.perfil ?? "", p.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// On a match, perfil is set to the argument rather than to a value read from the reply,
        /// and descripcion comes from the reply. With no match both become "". Callers can
        /// therefore test perfil == "" after CreateAsync("X") to learn that no profile "X" was
        /// found.
        /// </summary>
        private async Task InitializeFromApiAsync1(string perfil)
        {
            var dto = await ServiceLocator.Perfil.Top1(perfil).ConfigureAwait(false);
            if (dto != null)
            {
                this.perfil = perfil;
                descripcion = dto.descripcion ?? "";
            }
            else
            {
                this.perfil = "";
                descripcion = "";
            }
        }

        /// <summary>
        /// Async counterpart of the Perfil(string) constructor: it creates an empty instance and
        /// awaits the lookup, so no thread blocks.
        /// </summary>
        public static async System.Threading.Tasks.Task<Perfil> CreateAsync(string perfil)
        {
            var instance = new Perfil();
            await instance.InitializeFromApiAsync1(perfil).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Same fill rule as InitializeFromApiAsync1, but the lookup goes through Top1ConLicencia
        /// with both values.
        /// </summary>
        private async Task InitializeFromApiAsync2(string perfil, string licencia)
        {
            var dto = await ServiceLocator.Perfil.Top1ConLicencia(perfil, licencia).ConfigureAwait(false);
            if (dto != null)
            {
                this.perfil = perfil;
                descripcion = dto.descripcion ?? "";
            }
            else
            {
                this.perfil = "";
                descripcion = "";
            }
        }

        public static async System.Threading.Tasks.Task<Perfil> CreateAsync(string perfil, string licencia)
        {
            var instance = new Perfil();
            await instance.InitializeFromApiAsync2(perfil, licencia).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// perfil and descripcion are the fields read by Agregar, Modificar and GuardarAtomico and
        /// their async forms.
        /// </summary>
        public string perfil { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Leaves every property at its default (null strings, codempresa 0). Both CreateAsync
        /// overloads start from this constructor.
        /// </summary>
        public Perfil()
        {
        }
        /// <summary>
        /// Runs the same lookup and fill rule as InitializeFromApiAsync1, but blocks the
        /// constructing thread until the service replies. GetAwaiter().GetResult() rethrows the
        /// original exception rather than an AggregateException.
        /// </summary>
        public Perfil(string perfil)
        {
            var dto = ServiceLocator.Perfil.Top1(perfil).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.perfil = perfil;
                descripcion = dto.descripcion ?? "";
            }
            else
            {
                this.perfil = "";
                descripcion = "";
            }
        }

        /// <summary>
        /// Blocking form of CreateAsync(perfil, licencia), with the same found and not-found
        /// results.
        /// </summary>
        public Perfil(string perfil, string licencia)
        {
            var dto = ServiceLocator.Perfil.Top1ConLicencia(perfil, licencia).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.perfil = perfil;
                descripcion = dto.descripcion ?? "";
            }
            else
            {
                this.perfil = "";
                descripcion = "";
            }
        }
        /// <summary>
        /// From here on each synchronous method mirrors its async twin and blocks the calling
        /// thread on the same service call.
        /// </summary>
        public int CantReg()
        {
            return ServiceLocator.Perfil.CantReg().GetAwaiter().GetResult();
        }

        public bool ExisteReg(string perfil)
        {
            return ServiceLocator.Perfil.ExisteReg(perfil).GetAwaiter().GetResult();
        }

        public bool ExisteReg(string perfil, string licencia)
        {
            return ServiceLocator.Perfil.ExisteRegConLicencia(perfil, licencia).GetAwaiter().GetResult();
        }

        public bool PerfilenUso(string perfil)
        {
            return ServiceLocator.Perfil.PerfilenUso(perfil).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Same table shape, null handling and AcceptChanges step as ObtenerTodosAsync.
        /// </summary>
        public DataTable ObtenerTodos()
        {
            var lista = ServiceLocator.Perfil.ObtenerTodos().GetAwaiter().GetResult();
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var p in lista)
            {
                dt.Rows.Add(p.perfil ?? "", p.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodos(string licencia)
        {
            var lista = ServiceLocator.Perfil.ObtenerTodosConLicencia(licencia).GetAwaiter().GetResult();
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var p in lista)
            {
                dt.Rows.Add(p.perfil ?? "", p.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Same payload as AgregarAsync: the perfil and descripcion properties plus the codempresa
        /// argument.
        /// </summary>
        public void Agregar(int codempresa)
        {
            ServiceLocator.Perfil.Agregar(new Contracts.Dtos.PerfilAgregarInputDto
            {
                perfil = perfil ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.Perfil.Modificar(new Contracts.Dtos.PerfilDto
            {
                perfil = perfil ?? "",
                descripcion = descripcion ?? ""
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string perfil)
        {
            ServiceLocator.Perfil.Eliminar(perfil).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same payload and failure rule as GuardarAtomicoAsync: a null reply or Success false
        /// throws.
        /// </summary>
        public void GuardarAtomico(bool esNuevo, int codempresaPerfil, int codempresaActividad,
            string usuario, string accion, string detalles, string pc)
        {
            var r = ServiceLocator.Perfil.GuardarAtomico(new Contracts.Dtos.PerfilGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                perfil = perfil ?? "",
                descripcion = descripcion ?? "",
                codempresaPerfil = codempresaPerfil,
                codempresaActividad = codempresaActividad,
                usuario = usuario ?? "",
                accion = accion ?? "",
                detalles = detalles ?? "",
                pc = pc ?? ""
            }).GetAwaiter().GetResult();
            if (r == null || !r.Success)
            {
                throw new Exception(r?.Error ?? "No se pudo guardar el perfil.");
            }
        }

        /// <summary>
        /// Blocking form of BuscarAsync; the criteria are sent as given and the result becomes the
        /// standard two-column table.
        /// </summary>
        public DataTable Buscar(string licencia, string codigo, string nombre, bool descripcionContiene)
        {
            var lista = ServiceLocator.Perfil.Buscar(new Contracts.Dtos.PerfilBuscarInputDto
            {
                licencia = licencia,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).GetAwaiter().GetResult();
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var p in lista)
            {
                dt.Rows.Add(p.perfil ?? "", p.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }
    }
}
