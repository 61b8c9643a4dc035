/*
 * Asks the server to generate the XML for one company and period through the
 * HttpFactory.GalvefenInstance client and returns the result DTO. Every argument goes into the GET
 * query string. A failure status raises HttpRequestException, and a JSON null body gives a new
 * empty result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class GalvefenXmlApiClient
    {
        private readonly HttpClient _http;

        public GalvefenXmlApiClient() : this(HttpFactory.GalvefenInstance) { }

        public GalvefenXmlApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<GalvefenXmlResultDto> GenerarXml(
            int codempresa,
            string mes,
            string anio,
            bool semestrePrimero,
            bool semestreSegundo,
            bool electronicos,
            bool fisicas,
            string version)
        {
            // String arguments are escaped through E and the flags are spelled by B. codempresa
            // needs no escaping because it is an int.
            var url = $"api/galvefen/xml?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}" +
                      $"&semestrePrimero={B(semestrePrimero)}&semestreSegundo={B(semestreSegundo)}" +
                      $"&electronicos={B(electronicos)}&fisicas={B(fisicas)}&version={E(version)}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenXmlResultDto>().ConfigureAwait(false)
                       ?? new GalvefenXmlResultDto();
            }
        }

        /// <summary>
        /// Null becomes an empty parameter value, and characters such as &amp; or spaces are
        /// percent-encoded so they cannot split the query.
        /// </summary>
        private static string E(string v) => Uri.EscapeDataString(v ?? "");
        /// <summary>
        /// Spells the flags in lowercase, whereas bool.ToString would give True or False.
        /// </summary>
        private static string B(bool b) => b ? "true" : "false";
    }
}
