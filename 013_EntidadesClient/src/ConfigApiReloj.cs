/*
 * Provides static facades that fetch the clock-API configuration from
 * ServiceLocator.ConfigApiReloj and copy it into a plain object whose string properties are never
 * null. Each lookup comes in an async and a blocking form, and each form has one overload keyed by
 * local company code and one without. Any exception, whether from resolving the service or from
 * the call, is caught and reported as null. A service that finds no configuration also returns
 * null, so callers cannot tell the two cases apart.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // ==============================================================
    //  CAPA DE COMPATIBILIDAD (Statics). AUTO-CONTENIDA: NO usa
    //  Entidades.Contracts.Services.IConfigApiRelojService como tipo de campo.
    // ==============================================================
    public class ConfigApiReloj
    {
        // Fachadas estáticas → resuelven IConfigApiRelojService del contenedor.
        // Try/catch → devuelve null ante cualquier error.
        public static async Task<ConfigApiReloj?> ObtenerAsync(int codempresaLocal)
        {
            try
            {
                var svc = ServiceLocator.ConfigApiReloj;
                var c = await svc.Obtener(codempresaLocal).ConfigureAwait(false);
                if (c == null) return null;
                // Only the overloads keyed by company copy codempresaCentral, turning a null value
                // into 0. The parameterless overloads leave it at 0.
                return new ConfigApiReloj { clientId = c.clientId ?? "", secret = c.secret ?? "", baseUrl = c.baseUrl ?? "", codempresaCentral = c.codempresaCentral ?? 0 };
            }
            catch { return null; }
        }

        public static async Task<ConfigApiReloj?> ObtenerAsync()
        {
            try
            {
                var svc = ServiceLocator.ConfigApiReloj;
                var c = await svc.Obtener().ConfigureAwait(false);
                if (c == null) return null;
                return new ConfigApiReloj { clientId = c.clientId ?? "", secret = c.secret ?? "", baseUrl = c.baseUrl ?? "" };
            }
            catch { return null; }
        }

        /// <summary>
        /// These defaults keep every property non-null, even on an instance created directly.
        /// </summary>
        public string clientId { get; set; } = "";
        public string secret { get; set; } = "";
        public string baseUrl { get; set; } = "";
        public int codempresaCentral { get; set; } = 0;

        public static ConfigApiReloj? Obtener(int codempresaLocal)
        {
            try
            {
                var svc = ServiceLocator.ConfigApiReloj;
                // Blocks the calling thread until the service call completes. A failure is caught
                // by the same handler as in the async form.
                var c = svc.Obtener(codempresaLocal).GetAwaiter().GetResult();
                if (c == null) return null;
                return new ConfigApiReloj { clientId = c.clientId ?? "", secret = c.secret ?? "", baseUrl = c.baseUrl ?? "", codempresaCentral = c.codempresaCentral ?? 0 };
            }
            catch { return null; }
        }

        public static ConfigApiReloj? Obtener()
        {
            try
            {
                var svc = ServiceLocator.ConfigApiReloj;
                var c = svc.Obtener().GetAwaiter().GetResult();
                if (c == null) return null;
                return new ConfigApiReloj { clientId = c.clientId ?? "", secret = c.secret ?? "", baseUrl = c.baseUrl ?? "" };
            }
            catch { return null; }
        }
    }
}
