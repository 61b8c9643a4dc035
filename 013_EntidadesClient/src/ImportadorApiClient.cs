/*
 * Implements IImportadorService by posting the import input as JSON to
 * api/importador/ajuste-atomico and returning the server's result. A JSON null reply is turned
 * into a failure result, while non-2xx statuses throw.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de importación.
    /// </summary>
    public class ImportadorApiClient : IImportadorService
    {
        private readonly HttpClient _http;

        public ImportadorApiClient() : this(HttpFactory.Instance) { }

        public ImportadorApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ImportarAjusteAtomicoResultDto> ImportarAjusteAtomico(ImportarAjusteAtomicoInputDto input)
        {
            // Sends through the client returned by HttpFactory.GuardadoPara(_http), not through
            // _http directly, so any handling that method adds applies to this write.
            using (var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/importador/ajuste-atomico", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var o = await resp.Content.ReadFromJsonAsync<ImportarAjusteAtomicoResultDto>().ConfigureAwait(false);
                if (o == null)
                {
                    // Builds a result with Success = false and PasoQueFallo "respuesta", so
                    // callers can check Success instead of testing for null.
                    o = new ImportarAjusteAtomicoResultDto
                    {
                        Success = false,
                        Error = "Respuesta vacia del servidor.",
                        PasoQueFallo = "respuesta"
                    };
                }
                return o;
            }
        }
    }
}
