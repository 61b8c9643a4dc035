using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    // Coordina el CRUD de "naturaleza contable": los grupos de cuentas y qué
    // cuentas del plan contable pertenecen a cada grupo.
    public class NaturalezaContable
    {
        private readonly HttpClient _http;

        public NaturalezaContable()
            : this(HttpFactory.Instance)
        {
        }

        public NaturalezaContable(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        // Devuelve todos los grupos con sus cuentas para poder editarlos de un tirón.
        public async Task<List<NaturalezaGrupoDto>> ListarGruposAsync(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/plan-contable/naturaleza/grupos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<List<NaturalezaGrupoDto>>()
                .ConfigureAwait(false)
                ?? new List<NaturalezaGrupoDto>();
        }

        // Crea o actualiza un grupo (cabecera + cuentas).
        public async Task<NaturalezaGrupoGuardarResultDto> GuardarGrupoAsync(NaturalezaGrupoGuardarInputDto input)
        {
            // El guardado puede tardar: usa el cliente de timeout largo.
            using var resp = await HttpFactory.LongInstance
                .PostAsJsonAsync("api/plan-contable/naturaleza/grupo", input)
                .ConfigureAwait(false);

            await AsegurarExitoAsync(resp).ConfigureAwait(false);

            return await resp.Content
                .ReadFromJsonAsync<NaturalezaGrupoGuardarResultDto>()
                .ConfigureAwait(false) ?? new NaturalezaGrupoGuardarResultDto { Error = "Respuesta vacia del servidor." };
        }

        // Devuelve el grupo al que pertenece la cuenta, o null si no pertenece a ninguno.
        public async Task<NaturalezaCuentaDto> ObtenerCuentaAsync(int codempresa, string codcuenta)
        {
            using var resp = await _http
                .GetAsync($"api/plan-contable/naturaleza/cuenta?codempresa={codempresa}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}")
                .ConfigureAwait(false);

            if (resp.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }

            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<NaturalezaCuentaDto>()
                .ConfigureAwait(false);
        }

        // Mueve (o quita, si codgrupo queda vacío) la cuenta en el grupo indicado.
        public async Task<NaturalezaCuentaGuardarResultDto> GuardarCuentaAsync(NaturalezaCuentaGuardarInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/plan-contable/naturaleza/cuenta", input)
                .ConfigureAwait(false);

            await AsegurarExitoAsync(resp).ConfigureAwait(false);

            return await resp.Content
                .ReadFromJsonAsync<NaturalezaCuentaGuardarResultDto>()
                .ConfigureAwait(false) ?? new NaturalezaCuentaGuardarResultDto { Error = "Respuesta vacia del servidor." };
        }

        // El server devuelve razones legibles en Detalle ante un rechazo.
        private static async Task AsegurarExitoAsync(HttpResponseMessage resp)
        {
            if (resp.IsSuccessStatusCode)
            {
                return;
            }

            var detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle)
                ? $"El servidor rechazo la operacion ({(int)resp.StatusCode})."
                : detalle);
        }

        // Pre-visualiza las advertencias de naturaleza contable ANTES de guardar.
        // Best-effort puro: cualquier fallo de red/HTTP devuelve una lista vacía
        // sin lanzar (la prevalidación es informativa, no bloqueante).
        public async Task<List<NaturalezaAdvertenciaDto>> PrevalidarDiarioAsync(NaturalezaPrevalidarInputDto input)
        {
            try
            {
                using var resp = await _http
                .PostAsJsonAsync("api/comprobante/prevalidar-naturaleza", input)
                .ConfigureAwait(false);

                if (!resp.IsSuccessStatusCode)
                {
                    return new List<NaturalezaAdvertenciaDto>();
                }

                var r = await resp.Content.ReadFromJsonAsync<NaturalezaPrevalidarResultDto>().ConfigureAwait(false);
                return r?.Advertencias ?? new List<NaturalezaAdvertenciaDto>();
            }
            catch (HttpRequestException)
            {
                return new List<NaturalezaAdvertenciaDto>();
            }
            catch (TaskCanceledException)
            {
                return new List<NaturalezaAdvertenciaDto>();
            }
        }
    }
}
