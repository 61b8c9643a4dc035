/*
 * Implements ISalonService over HTTP against the api/salon routes, plus api/v2/salon for creation.
 * Reads issue GET requests and throw on a failure status, except Top1, which maps not-found and
 * bad-request to null. List and string results fall back to empty values when the body is JSON
 * null. Agregar, Modificar and Eliminar post a SalonGuardarDto directly, while CrearV2 goes
 * through the injected or default DurableHttpPostClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class SalonApiClient : ISalonService
    {
        private readonly HttpClient _http;
        /// <summary>Canal durable usado para crear salones (CrearV2).</summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Delegates to the injecting constructor with the shared HttpFactory.Instance client and a
        /// new durable channel.
        /// </summary>
        public SalonApiClient() : this(HttpFactory.Instance) { }

        /// <summary>Permite inyectar el HttpClient y el canal durable.</summary>
        public SalonApiClient(HttpClient http, DurableHttpPostClient durable = null)
        {
            // A null client is rejected here, not replaced with a default.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durable = durable ?? new DurableHttpPostClient();
        }

        public async Task<SalonDto> Top1(String id_Salon, int codempresa)
        {
            // A null id is sent as an empty value.
            using (var resp = await _http.GetAsync($"api/salon/top1?id_Salon={Uri.EscapeDataString(id_Salon ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // These two statuses mean "no row", so callers get null and can reset their
                // fields. Any other failure throws below.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<SalonDto>().ConfigureAwait(false);
            }
        }

        public async Task<List<SalonGridDto>> ObtenerTodos_Grid(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/salon/obtener-todos-grid?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, so callers can iterate without a null
                // check.
                return await resp.Content.ReadFromJsonAsync<List<SalonGridDto>>().ConfigureAwait(false) ?? new List<SalonGridDto>();
            }
        }

        public async Task<List<SalonCboDto>> CboBanco(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/salon/cbo-banco?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<SalonCboDto>>().ConfigureAwait(false) ?? new List<SalonCboDto>();
            }
        }

        public async Task<string> ObtenerUltimoCod(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/salon/ultimo-cod?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes "", so this method never returns null.
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
            }
        }

        public async Task<bool> ExisteReg(String id_Salon)
        {
            // Only the id is sent; codempresa is not part of this query.
            using (var resp = await _http.GetAsync($"api/salon/existe?id_Salon={Uri.EscapeDataString(id_Salon ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(SalonGuardarDto input)
        {
            using (var r = await _http.PostAsJsonAsync("api/salon/agregar", input).ConfigureAwait(false))
                r.EnsureSuccessStatusCode();
        }

        public Task<SalonCrearV2ResultDto> CrearV2(SalonCrearV2InputDto input)
        {
            // A null input is replaced by a default DTO, so the durable client always has a body
            // to serialize.
            input = input ?? new SalonCrearV2InputDto();
            return _durable.PostConfirmedAsync<SalonCrearV2ResultDto>(_http, "api/v2/salon", input);
        }

        public async Task Modificar(SalonGuardarDto input)
        {
            using (var r = await _http.PostAsJsonAsync("api/salon/modificar", input).ConfigureAwait(false))
                r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(String id_Salon)
        {
            // Only id_Salon is set; the other DTO fields are sent with their defaults.
            var input = new SalonGuardarDto { id_Salon = id_Salon };
            using (var r = await _http.PostAsJsonAsync("api/salon/eliminar", input).ConfigureAwait(false))
                r.EnsureSuccessStatusCode();
        }
    }
}
