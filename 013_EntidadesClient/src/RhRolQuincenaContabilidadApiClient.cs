/*
 * Calls the rh-rol-quincena-contabilidad HTTP API. The period list is a plain GET on the regular
 * client. The four accounting, closing and reversal operations are posts without a body, sent
 * through one DurableHttpPostClient on the long client, and each returns a list of
 * GalvefenTablaDto tables.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using Entidades.Client.Outbox;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RhRolQuincenaContabilidadApiClient : IRhRolQuincenaContabilidadService
    {
        private readonly HttpClient _http;
        private readonly HttpClient _httpLong;
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// Each instance built this way owns a new DurableHttpOperationStore.
        /// </summary>
        public RhRolQuincenaContabilidadApiClient(HttpClient http = null)
            : this(http, new DurableHttpOperationStore())
        {
        }

        public RhRolQuincenaContabilidadApiClient(HttpClient http, DurableHttpOperationStore operations)
        {
            // An injected client serves both fields; only the default path splits between
            // HttpFactory.Instance and HttpFactory.LongInstance.
            _http = http ?? HttpFactory.Instance;
            _httpLong = http ?? HttpFactory.LongInstance;
            _post = new DurableHttpPostClient(operations);
        }

        public async Task<GalvefenTablaDto> ObtenerPeriodosAsync(int codempresa, int anio)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                   $"api/rh-rol-quincena-contabilidad/obtener-periodos?codempresa={codempresa}&anio={anio}").ConfigureAwait(false);

        public async Task<List<GalvefenTablaDto>> ContabilizarQ1Async(int codRolQuincena, int ejercicio, string usuario)
            => await PostAsync($"contabilizar-q1?codRolQuincena={codRolQuincena}&ejercicio={ejercicio}&usuario={System.Uri.EscapeDataString(usuario ?? "")}").ConfigureAwait(false);

        public async Task<List<GalvefenTablaDto>> CerrarMesV2Async(int codempresa, int mes, int anio, string usuario)
            => await PostAsync($"cerrar-mes-v2?codempresa={codempresa}&mes={mes}&anio={anio}&usuario={System.Uri.EscapeDataString(usuario ?? "")}").ConfigureAwait(false);

        public async Task<List<GalvefenTablaDto>> RevertirCierreV2Async(int codempresa, int mes, int anio, string usuario)
            => await PostAsync($"revertir-cierre-v2?codempresa={codempresa}&mes={mes}&anio={anio}&usuario={System.Uri.EscapeDataString(usuario ?? "")}").ConfigureAwait(false);

        public async Task<List<GalvefenTablaDto>> RevertirQ1Async(int codRolQuincena, string usuario)
            => await PostAsync($"revertir-q1?codRolQuincena={codRolQuincena}&usuario={System.Uri.EscapeDataString(usuario ?? "")}").ConfigureAwait(false);

        /// <summary>
        /// All posts in this class go through this method, so every operation shares the route
        /// prefix, _httpLong and the durable client.
        /// </summary>
        private async Task<List<GalvefenTablaDto>> PostAsync(string ruta)
        {
            return await _post.PostAsync<List<GalvefenTablaDto>>(_httpLong, $"api/rh-rol-quincena-contabilidad/{ruta}").ConfigureAwait(false);
        }
    }
}
