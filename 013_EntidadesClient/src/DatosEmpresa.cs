/*
 * Holds five text fields (nombre, direccion, tlf, ruc, aux) and moves them to and from the service
 * behind ServiceLocator.DatosEmpresa. The parameterless constructor loads them by blocking on
 * Top1. CreateAsync builds an instance that way and then reloads the fields from an awaited Top1.
 * Writes come in blocking and async pairs: Agregar, Eliminar, and GuardarAtomico, which checks a
 * result object and throws on failure. A separate constructor only probes the connection and
 * reports through out parameters.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DatosEmpresa
    {
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string ruc { get; set; }
        public string aux { get; set; }

        public DatosEmpresa()
        {
            // Blocks the calling thread until Top1 completes. A null result leaves every field as
            // an empty string rather than null.
            var dto = ServiceLocator.DatosEmpresa.Top1().GetAwaiter().GetResult();

            if (dto != null)
            {
                nombre = dto.nombre;
                direccion = dto.direccion;
                tlf = dto.telefono;
                ruc = dto.ruc;
                aux = dto.aux;
            }
            else
            {
                nombre = "";
                direccion = "";
                tlf = "";
                ruc = "";
                aux = "";
            }
        }

        /// <summary>
        /// This constructor only probes the connection and leaves the five fields null. hayerror
        /// comes from the probe and defaults to 1 when the probe is null or the call throws; after
        /// a throw, deserror holds the exception message.
        /// </summary>
        public DatosEmpresa(out int hayerror, out string deserror)
        {
            try
            {
                var probe = ServiceLocator.DatosEmpresa.ProbarConexion().GetAwaiter().GetResult();
                hayerror = probe?.hayerror ?? 1;
                deserror = probe?.deserror ?? "";
            }
            catch (System.Exception ex)
            {
                hayerror = 1;
                deserror = ex.Message;
            }
        }

        public static async Task<DatosEmpresa> CreateAsync()
        {
            // The parameterless constructor already runs a blocking Top1. The awaited
            // InitializeFromApiAsync then overwrites all five fields with a second Top1 result.
            var instance = new DatosEmpresa();
            await instance.InitializeFromApiAsync().ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync()
        {
            var dto = await ServiceLocator.DatosEmpresa.Top1().ConfigureAwait(false);

            if (dto != null)
            {
                nombre = dto.nombre;
                direccion = dto.direccion;
                tlf = dto.telefono;
                ruc = dto.ruc;
                aux = dto.aux;
            }
            else
            {
                nombre = "";
                direccion = "";
                tlf = "";
                ruc = "";
                aux = "";
            }
        }

        public void Agregar()
        {
            // Null fields are sent as empty strings, and the call blocks until the service
            // finishes.
            ServiceLocator.DatosEmpresa.Agregar(new DatosEmpresaAgregarInputDto
            {
                nombre = nombre ?? "",
                direccion = direccion ?? "",
                tlf = tlf ?? "",
                aux = aux ?? "",
                ruc = ruc ?? ""
            }).GetAwaiter().GetResult();
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.DatosEmpresa.Agregar(new DatosEmpresaAgregarInputDto
            {
                nombre = nombre ?? "",
                direccion = direccion ?? "",
                tlf = tlf ?? "",
                aux = aux ?? "",
                ruc = ruc ?? ""
            }).ConfigureAwait(false);
        }

        public void Eliminar()
        {
            ServiceLocator.DatosEmpresa.Eliminar().GetAwaiter().GetResult();
        }

        public async Task EliminarAsync()
        {
            await ServiceLocator.DatosEmpresa.Eliminar().ConfigureAwait(false);
        }

        public void GuardarAtomico()
        {
            var r = ServiceLocator.DatosEmpresa.GuardarAtomicoAsync(new DatosEmpresaGuardarAtomicoInputDto
            {
                nombre = nombre ?? "",
                direccion = direccion ?? "",
                tlf = tlf ?? "",
                aux = aux ?? "",
                ruc = ruc ?? ""
            }).GetAwaiter().GetResult();
            // A null result counts as failure. The message is r.Error, or a fixed fallback when it
            // is empty, followed by the failing step when one is given: Error "Respuesta vacia."
            // with PasoQueFallo "respuesta" gives "Respuesta vacia. (paso: respuesta)".
            if (r == null || !r.Success)
            {
                var detalle = (r != null && !string.IsNullOrEmpty(r.PasoQueFallo)) ? (" (paso: " + r.PasoQueFallo + ")") : "";
                throw new System.Exception(((r != null && !string.IsNullOrEmpty(r.Error)) ? r.Error : "Error al guardar datos de empresa.") + detalle);
            }
        }

        public async Task GuardarAtomicoAsync()
        {
            var r = await ServiceLocator.DatosEmpresa.GuardarAtomicoAsync(new DatosEmpresaGuardarAtomicoInputDto
            {
                nombre = nombre ?? "",
                direccion = direccion ?? "",
                tlf = tlf ?? "",
                aux = aux ?? "",
                ruc = ruc ?? ""
            }).ConfigureAwait(false);
            // Follows the same failure rule and message format as GuardarAtomico, but awaits
            // instead of blocking.
            if (r == null || !r.Success)
            {
                var detalle = (r != null && !string.IsNullOrEmpty(r.PasoQueFallo)) ? (" (paso: " + r.PasoQueFallo + ")") : "";
                throw new System.Exception(((r != null && !string.IsNullOrEmpty(r.Error)) ? r.Error : "Error al guardar datos de empresa.") + detalle);
            }
        }
    }
}
