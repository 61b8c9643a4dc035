/*
 * Calls three endpoints for type-01 documents whose SRI number is already used: reading one
 * document's state, listing pending documents for a company, and requesting a renumbering. Reads
 * throw on any non-success status, while renumbering turns every reply into a result object. All
 * bodies use System.Text.Json with web defaults. No cancellation token is passed to any request.
 */
using System.Net.Http;
using System.Text;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de ArtemisAPI para diagnostico y correccion autorizada de
    /// comprobantes 01 cuyo numero SRI ya estabilizo en un folio historico.
    /// </summary>
    public sealed class SriNumeroUsadoApiClient
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The relative paths below resolve against the base address of the shared client.
        /// </summary>
        public SriNumeroUsadoApiClient() : this(HttpFactory.Instance) { }
        public SriNumeroUsadoApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async System.Threading.Tasks.Task<SriNumeroUsadoEstadoDto> Obtener(
            int codempresa, int tipoOp, int idDoc)
        {
            // Path and query are built by plain concatenation of the integers; only those three
            // integers are sent.
            var uri = "api/sri/numero-usado/" + tipoOp + "/" + idDoc +
                      "?codempresa=" + codempresa;
            using (var returnValue = await _http.GetAsync(uri).ConfigureAwait(false))
            {
                // A non-success status throws HttpRequestException before the body is read.
                returnValue.EnsureSuccessStatusCode();
                var json = await returnValue.Content.ReadAsStringAsync().ConfigureAwait(false);
                var valid = System.Text.Json.JsonSerializer.Deserialize<SriNumeroUsadoEstadoDto>(
                    json, JsonOptions);
                // A JSON body of null gives an empty DTO instead of null.
                return valid ?? new SriNumeroUsadoEstadoDto();
            }
        }

        public async System.Threading.Tasks.Task<SriNumeroUsadoPendientesDto> Pendientes(int codempresa)
        {
            var uri = "api/sri/numero-usado/pendientes?codempresa=" + codempresa;
            using (var returnValue = await _http.GetAsync(uri).ConfigureAwait(false))
            {
                returnValue.EnsureSuccessStatusCode();
                var json = await returnValue.Content.ReadAsStringAsync().ConfigureAwait(false);
                return System.Text.Json.JsonSerializer.Deserialize<SriNumeroUsadoPendientesDto>(
                           json, JsonOptions) ??
                       new SriNumeroUsadoPendientesDto { CodEmpresa = codempresa };
            }
        }

        public async System.Threading.Tasks.Task<SriNumeroUsadoRenumerarResultDto> Renumerar(
            SriNumeroUsadoRenumerarInputDto input)
        {
            if (input == null)
                throw new System.ArgumentNullException(nameof(input));
            // A missing key is generated and written back into the caller's input. A retry with
            // the same object reuses the key and is idempotent.
            if (string.IsNullOrWhiteSpace(input.IdempotencyKey))
                input.IdempotencyKey = System.Guid.NewGuid().ToString();

            var uri = "api/sri/numero-usado/" + input.TipoOp + "/" + input.IdDoc + "/renumerar";
            var json = System.Text.Json.JsonSerializer.Serialize(input, JsonOptions);
            using (HttpRequestMessage request = new HttpRequestMessage(
                       System.Net.Http.HttpMethod.Post,
                       uri))
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                // The same key goes both in the JSON body and, through the helper, on the request.
                IdempotencyKeyHelper.ApplyExact(request, input.IdempotencyKey);
                // EnsureSuccessStatusCode is not called here. An error status is read like a
                // success, so a server error body that parses is returned to the caller as is.
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    var content = response.Content == null
                        ? ""
                        : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    SriNumeroUsadoRenumerarResultDto result = null;
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        // Malformed JSON is swallowed so it falls through to the generic failure
                        // result below.
                        try
                        {
                            result = System.Text.Json.JsonSerializer.Deserialize<SriNumeroUsadoRenumerarResultDto>(
                                content, JsonOptions);
                        }
                        catch (System.Text.Json.JsonException)
                        {
                        }
                    }

                    if (result != null)
                        return result;

                    // An empty, malformed or null body produces Success false with a fixed support
                    // message rather than an exception.
                    return new SriNumeroUsadoRenumerarResultDto
                    {
                        Success = false,
                        Mensaje = "No se pudo renumerar el documento. Solicite a soporte."
                    };
                }
            }
        }

        /// <summary>
        /// Web defaults use camelCase names and case-insensitive property matching, so DTO
        /// properties bind to camelCase JSON.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions JsonOptions =
            new System.Text.Json.JsonSerializerOptions(
                System.Text.Json.JsonSerializerDefaults.Web);
    }
}
