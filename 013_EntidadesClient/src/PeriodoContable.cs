using Entidades.Contracts.Dtos;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    // Cliente de la validacion de periodo contable abierto.
    public class PeriodoContable
    {
        // Codigos de resultado: mes futuro que requiere confirmacion previa, y periodo bloqueado.
        public const string CodigoRequiereConfirmacion = "PERIODO_FUTURO_REQUIERE_CONFIRMACION";
        public const string CodigoBloqueado = "PERIODO_BLOQUEADO";

        // Texto unico de la pregunta.
        public const string PreguntaMesFuturo = "¿Está seguro de registrar en un mes que no es su periodo actual?";

        private readonly HttpClient _http;

        public PeriodoContable()
            : this(HttpFactory.Instance) { }

        public PeriodoContable(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        // Consulta de SOLO LECTURA.
        // 404 => "no configurado": se asume permitido.
        public async Task<PeriodoContableValidacionDto> ValidarAsync(int codempresa, DateTime fecha)
        {
            var f = fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            using (var resp = await _http
                .GetAsync($"api/periodo-contable/validar?codempresa={codempresa}&fecha={f}")
                .ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound)
                {
                    return new PeriodoContableValidacionDto { Permitido = true };
                }

                resp.EnsureSuccessStatusCode();
                return await resp.Content
                    .ReadFromJsonAsync<PeriodoContableValidacionDto>()
                    .ConfigureAwait(false)
                    ?? new PeriodoContableValidacionDto { Permitido = true };
            }
        }

        // Registra la confirmacion previa del mes futuro, sin esperar el guardado.
        public async Task RegistrarConfirmacionAsync(PeriodoContableConfirmacionInputDto input)
        {
            // Best-effort: si falla la red se ignora; el aviso no debe bloquear el guardado.
            try
            {
                using (var resp = await _http
                    .PostAsJsonAsync("api/periodo-contable/confirmar-mes-futuro", input)
                    .ConfigureAwait(false))
                {
                    return;
                }
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }
        }
    }
}
