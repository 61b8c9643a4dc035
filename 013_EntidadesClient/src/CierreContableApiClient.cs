/*
 * Implements ICierreContableService by posting each request as JSON to an api/cierre-contable
 * route and reading the reply. CalculoDepreciacion sends through the injected HttpClient itself,
 * while every other call sends through the client that HttpFactory.GuardadoPara returns for it.
 * The two depreciation calls return a result DTO and replace a JSON null body with a failed result
 * whose Codigo is RESPUESTA_VACIA. The document calls return the server's string and replace null
 * with a single space. A non-success status throws from EnsureSuccessStatusCode before the body is
 * read.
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
    /// Cliente HTTP del proceso de cierre contable (cálculo/contabilización de
    /// depreciación, contabilización de documentos individuales y NC).
    /// </summary>
    public class CierreContableApiClient : ICierreContableService
    {
        /// <summary>
        /// It is not null after construction, and only CalculoDepreciacion uses it directly.
        /// </summary>
        private readonly HttpClient _http;

        public CierreContableApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public CierreContableApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ActivoFijoOperacionResultDto> CalculoDepreciacion(CierreContableCalculoDepreciacionInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/cierre-contable/calculo-depreciacion", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ActivoFijoOperacionResultDto>().ConfigureAwait(false);
            // A JSON null body is turned into an explicit failure, so callers always get an object
            // with Success false and a readable Mensaje instead of null.
            if (dto == null)
            {
                dto = new ActivoFijoOperacionResultDto();
                dto.Success = false;
                dto.Codigo = "RESPUESTA_VACIA";
                dto.Mensaje = "El servidor no devolvió un resultado.";
            }
            return dto;
        }

        public async Task<ActivoFijoOperacionResultDto> ContabilizarDepreciacion(CierreContableContabilizarDepreciacionInputDto input)
        {
            // Sent through HttpFactory.GuardadoPara(_http) rather than _http, unlike the
            // calculation call above.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cierre-contable/contabilizar-depreciacion", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ActivoFijoOperacionResultDto>().ConfigureAwait(false);
            if (dto == null)
            {
                dto = new ActivoFijoOperacionResultDto();
                dto.Success = false;
                dto.Codigo = "RESPUESTA_VACIA";
                dto.Mensaje = "El servidor no devolvió un resultado.";
            }
            return dto;
        }

        public async Task<string> ContabilizarDocumentosIndividual_RegistroArqueo(long nroorigen, int codempresa)
        {
            // Only the document number and company are sent, wrapped in a
            // CierreContableArqueoInputDto.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cierre-contable/contabilizar-registro-arqueo", new CierreContableArqueoInputDto
                {
                    nroorigen = nroorigen,
                    codempresa = codempresa
                })
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes a single space, not an empty string.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? " ";
        }

        public async Task<string> ContabilizarDocumentosIndividual_Revision_Arqueo(long nroorigen, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cierre-contable/contabilizar-revision-arqueo", new CierreContableArqueoInputDto
                {
                    nroorigen = nroorigen,
                    codempresa = codempresa
                })
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? " ";
        }

        public async Task<string> ContabilizarDocumentosIndividual(CierreContableContabilizarDocumentosInputDto input)
        {
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cierre-contable/contabilizar-documentos", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? " ";
        }

        /// <summary>
        /// Shares its input DTO type with ContabilizarDocumentosIndividual but posts to its own
        /// route.
        /// </summary>
        public async Task<string> ContabilizarCobroCxc(CierreContableContabilizarDocumentosInputDto input)
        {
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cierre-contable/contabilizar-cobro-cxc", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? " ";
        }

        public async Task<string> ContabilizarDocumentosNC_Reverso(CierreContableContabilizarNCReversoInputDto input)
        {
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cierre-contable/contabilizar-nc-reverso", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? " ";
        }
    }
}
