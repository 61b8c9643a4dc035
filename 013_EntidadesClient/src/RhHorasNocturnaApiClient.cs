/*
 * Exposes night-hours operations through IRhHorasNocturnaService. The two writes, manual
 * registration and cancellation, are handed to a DurableHttpPostClient backed by a
 * DurableHttpOperationStore, while the lookup by registro is a plain GET on the same HttpClient.
 * RhHorasNocturna sits in front and forwards every call to the service it holds, which by default
 * is a new API client.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente API para horas nocturnas.
    /// <para><see cref="RegistrarManualAsync"/> y <see cref="AnularAsync"/> se envían con
    /// <see cref="DurableHttpPostClient"/>.</para>
    /// </summary>
    public class RhHorasNocturnaApiClient : IRhHorasNocturnaService
    {
        private readonly HttpClient _http;
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// Each instance built this way gets its own new DurableHttpOperationStore.
        /// </summary>
        public RhHorasNocturnaApiClient(HttpClient http = null)
            : this(http, new DurableHttpOperationStore())
        {
        }

        /// <param name="operations">
        /// Outbox local de operaciones HTTP — obligatorio.
        /// </param>
        public RhHorasNocturnaApiClient(HttpClient http, DurableHttpOperationStore operations)
        {
            // A null client falls back to HttpFactory.Instance, but a null store throws
            // ArgumentNullException instead of being replaced.
            _http = http ?? HttpFactory.Instance;
            _post = new DurableHttpPostClient(operations ?? throw new ArgumentNullException(nameof(operations)));
        }

        public Task<RhHorasNocturnaResultDto> RegistrarManualAsync(RhHorasNocturnaRegistrarInputDto input)
        {
            // The HttpClient is passed on each call, so the durable client posts on whichever
            // client this instance holds. A null input becomes an empty DTO.
            return _post.PostAsync<RhHorasNocturnaResultDto>(
                _http, "api/rh-horas-nocturna/registrar", input ?? new RhHorasNocturnaRegistrarInputDto());
        }

        public Task<RhHorasNocturnaResultDto> AnularAsync(RhHorasNocturnaAnularInputDto input)
        {
            return _post.PostAsync<RhHorasNocturnaResultDto>(
                _http, "api/rh-horas-nocturna/anular", input ?? new RhHorasNocturnaAnularInputDto());
        }

        public async Task<RhHorasNocturnaResultDto> ObtenerPorRegistroAsync(int codempresa, int registro)
        {
            using (var resp = await _http.GetAsync(
                $"api/rh-horas-nocturna/por-registro?codempresa={codempresa}&registro={registro}").ConfigureAwait(false))
            {
                // A 404 means no such registro and yields null; any other non-success status
                // throws. Unlike the reads in the other clients, a JSON null body also comes back
                // as null, with no fallback object.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound) return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RhHorasNocturnaResultDto>().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Capa de presentación de horas nocturnas: delega en el servicio.
    /// </summary>
    public class RhHorasNocturna
    {
        private readonly IRhHorasNocturnaService _service;

        /// <summary>
        /// Parameterless construction wires in a RhHorasNocturnaApiClient with its default client
        /// and a fresh operation store.
        /// </summary>
        public RhHorasNocturna()
            : this(new RhHorasNocturnaApiClient())
        {
        }

        public RhHorasNocturna(IRhHorasNocturnaService service)
        {
            // A null service is rejected here, so the forwarding methods need no checks of their
            // own.
            _service = service ?? throw new ArgumentNullException(nameof(service));
        }

        public Task<RhHorasNocturnaResultDto> RegistrarManualAsync(RhHorasNocturnaRegistrarInputDto input)
        {
            return _service.RegistrarManualAsync(input);
        }

        public Task<RhHorasNocturnaResultDto> AnularAsync(RhHorasNocturnaAnularInputDto input)
        {
            return _service.AnularAsync(input);
        }

        public Task<RhHorasNocturnaResultDto> ObtenerPorRegistroAsync(int codempresa, int registro)
        {
            return _service.ObtenerPorRegistroAsync(codempresa, registro);
        }
    }
}
