using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de la sección "Cuentas por Sucursal" (centros contables).
    ///
    /// Usa HttpFactory.Instance, y los errores se devuelven con su texto legible
    /// (<see cref="ApiErrorHelper"/>) en vez de una excepción críptica. Las escrituras
    /// (marcar, guardar enlace, crear familia) limpian la caché de la matriz para que
    /// la siguiente lectura vuelva a consultar el valor vigente.
    /// </summary>
    public class PlanContableCentrosApiClient : IPlanContableCentrosService
    {
        private readonly HttpClient _http;

        // Última matriz recibida por empresa, con su etag. El etag evita volver a
        // transferir y parsear el payload cuando nada cambió.
        private readonly object _lock = new object();
        private readonly System.Collections.Generic.Dictionary<int, PlanCentrosMatrizDto> _ultimaMatriz
            = new System.Collections.Generic.Dictionary<int, PlanCentrosMatrizDto>();

        public PlanContableCentrosApiClient() : this(HttpFactory.Instance) { }

        public PlanContableCentrosApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<TipoCentroContableDto>> Tipos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/plan-contable-centros/tipos?codempresa={codempresa}")
                                        .ConfigureAwait(false);
            await AsegurarAsync(resp, "No se pudieron leer los tipos de centro").ConfigureAwait(false);

            return await resp.Content.ReadFromJsonAsync<List<TipoCentroContableDto>>()
                                     .ConfigureAwait(false) ?? new List<TipoCentroContableDto>();
        }

        public Task<PlanCentrosResultadoDto> GuardarTipo(TipoCentroGuardarInputDto input)
            => Post("api/plan-contable-centros/tipos/guardar", input, "No se pudo guardar el tipo de centro");

        public async Task<PlanCentrosMatrizDto> Matriz(int codempresa)
        {
            // Si ya se pidió esta empresa, se manda el etag para que el servidor responda
            // 304 cuando nada cambió y se reutilice la copia local.
            PlanCentrosMatrizDto previa;
            lock (_lock)
            {
                _ultimaMatriz.TryGetValue(codempresa, out previa);
            }

            using var req = new HttpRequestMessage(HttpMethod.Get,
                                                   $"api/plan-contable-centros/matriz?codempresa={codempresa}");
            if (previa != null && !string.IsNullOrEmpty(previa.etag))
            {
                req.Headers.TryAddWithoutValidation("If-None-Match", "\"" + previa.etag + "\"");
            }

            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotModified && previa != null)
            {
                return previa;
            }
            await AsegurarAsync(resp, "No se pudo leer la matriz de cuentas por sucursal").ConfigureAwait(false);

            var matriz = await resp.Content.ReadFromJsonAsync<PlanCentrosMatrizDto>()
                                           .ConfigureAwait(false) ?? new PlanCentrosMatrizDto { codempresa = codempresa };

            lock (_lock)
            {
                _ultimaMatriz[codempresa] = matriz;
            }
            return matriz;
        }

        public Task<PlanCentrosResultadoDto> Marcar(PlanCentrosMarcarInputDto input)
            => Post("api/plan-contable-centros/marcar", input, "No se pudo marcar la cuenta");

        public Task<PlanCentrosResultadoDto> GuardarEnlace(SucursalCentroGuardarInputDto input)
            => Post("api/plan-contable-centros/enlace/guardar", input, "No se pudo guardar el centro de la sucursal");

        public async Task<PlanCentrosFamiliaPropuestaDto> FamiliaVistaPrevia(int codempresa,
                                                                              string tipoCentro,
                                                                              string cuentaBase)
        {
            var url = "api/plan-contable-centros/familia/vista-previa"
                      + "?codempresa=" + codempresa
                        + "&tipoCentro=" + Uri.EscapeDataString(tipoCentro ?? "")
                      + "&cuentaBase=" + Uri.EscapeDataString(cuentaBase ?? "");

            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            await AsegurarAsync(resp, "No se pudo preparar la vista previa").ConfigureAwait(false);

            return await resp.Content.ReadFromJsonAsync<PlanCentrosFamiliaPropuestaDto>()
                                     .ConfigureAwait(false) ?? new PlanCentrosFamiliaPropuestaDto();
        }

        public async Task<PlanCentrosFamiliaPropuestaDto> FamiliaRevisar(PlanCentrosFamiliaCrearInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/plan-contable-centros/familia/revisar", input)
                                        .ConfigureAwait(false);
            await AsegurarAsync(resp, "No se pudo revisar la vista previa").ConfigureAwait(false);

            return await resp.Content.ReadFromJsonAsync<PlanCentrosFamiliaPropuestaDto>()
                                     .ConfigureAwait(false) ?? new PlanCentrosFamiliaPropuestaDto();
        }

        public Task<PlanCentrosResultadoDto> FamiliaCrear(PlanCentrosFamiliaCrearInputDto input)
            => Post("api/plan-contable-centros/familia/crear", input, "No se pudieron crear las cuentas");

        // POST genérico: deja leer el resultado y, si fue exitoso, invalida la caché de la
        // matriz (cualquiera de estas escrituras cambia lo que la matriz debe reflejar).
        private async Task<PlanCentrosResultadoDto> Post(string url, object body, string contexto)
        {
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            await AsegurarAsync(resp, contexto).ConfigureAwait(false);
            lock (_lock) { _ultimaMatriz.Clear(); }

            return await resp.Content.ReadFromJsonAsync<PlanCentrosResultadoDto>()
                                     .ConfigureAwait(false)
                   ?? new PlanCentrosResultadoDto { ok = true };
        }

        private static async Task AsegurarAsync(HttpResponseMessage resp, string contexto)
        {
            if (resp.IsSuccessStatusCode) return;

            // Se muestra el mensaje del servidor tal cual; si no hay, el contexto con el código.
            string texto = await ApiErrorHelper.LeerMensajeTextoAsync(resp).ConfigureAwait(false);
            throw new InvalidOperationException(
                string.IsNullOrWhiteSpace(texto) ? contexto + " (" + (int)resp.StatusCode + ")." : texto);
        }
    }
}
