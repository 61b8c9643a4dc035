/*
 * Checks whether a record exists for a codempresa, usuario and proceso, through the service in
 * ServiceLocator.PermisosContables. PermisosContablesApiClient implements that service with one
 * GET to api/permisos-contables/existe that returns a JSON boolean.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class PermisosContables
    {
        public async Task<bool> ExisteRegAsync(int codempresa, string usuario, string proceso)
        {
            return await ServiceLocator.PermisosContables.ExisteReg(codempresa, usuario, proceso).ConfigureAwait(false);
        }

        public int codempresa { get; set; }
        public string proceso { get; set; }
        public string usuario { get; set; }

        /// <summary>
        /// Starts with codempresa 0 and empty strings, so the properties are not null after
        /// construction.
        /// </summary>
        public PermisosContables()
        {
            codempresa = 0;
            proceso = "";
            usuario = "";
        }

        /// <summary>
        /// Uses only its arguments, not the instance properties, and blocks until the service
        /// answers.
        /// </summary>
        public bool ExisteReg(int codempresa, string usuario, string proceso)
        {
            return ServiceLocator.PermisosContables.ExisteReg(codempresa, usuario, proceso).GetAwaiter().GetResult();
        }
    }

    public class PermisosContablesApiClient : IPermisosContablesService
    {
        private readonly HttpClient _http;

        public PermisosContablesApiClient() : this(HttpFactory.Instance) { }

        public PermisosContablesApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<bool> ExisteReg(int codempresa, string usuario, string proceso)
        {
            // codempresa is an int and needs no escaping. usuario and proceso are escaped after
            // null becomes an empty string. A non-success status throws before the body is read.
            var url = $"api/permisos-contables/existe?codempresa={codempresa}" + "&usuario=" + Uri.EscapeDataString(usuario ?? "") + "&proceso=" + Uri.EscapeDataString(proceso ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }
    }
}
