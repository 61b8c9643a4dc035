/*
 * Calls the plan-cxp-detalle endpoints over one injected HttpClient: it reads a single installment
 * by its four key values and posts new ones, throwing HttpRequestException on any non-success
 * status.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Cliente HTTP del servicio IPlanCxPdetalleService.
    public class PlanCxPdetalleApiClient : IPlanCxPdetalleService
    {
        private readonly HttpClient _http;

        public PlanCxPdetalleApiClient() : this(HttpFactory.Instance) { }
        public PlanCxPdetalleApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Devuelve el detalle vigente de una cuota.
        /// </summary>
        public async Task<PlanCxPdetalleDto> Top1(string tipo, int codcompra, int nCuota, int codempresa)
        {
            // tipo is escaped and a null tipo is sent as empty text; the numbers go unescaped.
            var url = $"api/plan-cxp-detalle/top1?tipo={System.Uri.EscapeDataString(tipo ?? "")}"
                    + $"&codcompra={codcompra}&nCuota={nCuota}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<PlanCxPdetalleDto>().ConfigureAwait(false);
                // A null body yields a DTO with an empty tipo, which PlanCxPdetalle treats as not
                // found.
                return dto ?? new PlanCxPdetalleDto { tipo = "", comentario = "" };
            }
        }

        /// <summary>
        /// Crea una cuota de plan de pagos en PlanCxPdetalle.
        /// </summary>
        public async Task Agregar(PlanCxPdetalleDto input)
        {
            // No idempotency key is attached here, unlike the plan-cxp writes.
            using (var resp = await _http.PostAsJsonAsync("api/plan-cxp-detalle/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
