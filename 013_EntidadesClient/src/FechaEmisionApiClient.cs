/*
 * Fetches the current issue date from GET api/fecha-emision/hoy through an injected or shared
 * HttpClient and returns only its date part.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class FechaEmisionApiClient
    {
        private readonly HttpClient _http;
        public const string CodigoNoEsHoy = "FECHA_EMISION_NO_ES_HOY";

        public FechaEmisionApiClient() : this(HttpFactory.Instance) { }

        public FechaEmisionApiClient(HttpClient http) { _http = http ?? throw new System.ArgumentNullException(nameof(http)); }

        public async Task<DateTime> HoyAsync()
        {
            using var resp = await _http.GetAsync("api/fecha-emision/hoy").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var fecha = await resp.Content.ReadFromJsonAsync<DateTime>().ConfigureAwait(false);
            // .Date zeroes the time, so 15:30 on a day becomes midnight that day; the Kind is
            // kept.
            return fecha.Date;
        }
    }
}
