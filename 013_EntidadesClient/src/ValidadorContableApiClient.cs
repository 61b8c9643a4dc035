/*
 * Validates an accounting voucher by its origin through an HTTP endpoint and adapts the result for
 * older callers. ValidadorContableApiClient posts origin, number and company as JSON and returns
 * the server's ValidacionResultadoDto, substituting a failed result when the body is JSON null.
 * The static ValidadorContable obtains the service from ServiceLocator and copies the DTO into the
 * older ValidacionResultado shape, either awaited or blocking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    #region LEGACY - Clases de resultado
    // Clase legacy para mantener compatibilidad con el cliente WinForms
    public class ValidacionResultado
    {
        public bool EsExitoso { get; set; }
        public List<string> MensajesError { get; set; }

        public ValidacionResultado()
        {
            // A new instance counts as successful with no messages until a caller changes it.
            EsExitoso = true;
            MensajesError = new List<string>();
        }

        public string ObtenerErroresTexto()
        {
            // Joins messages with \n: ["a","b"] gives "a\nb", and an empty list gives an empty
            // string.
            return string.Join("\n", MensajesError);
        }
    }
    #endregion

    #region NUEVO - API Client
    // Nuevo cliente que usa la API
    public class ValidadorContableApiClient : IValidadorContableService
    {
        private readonly HttpClient _http;

        public ValidadorContableApiClient() : this(HttpFactory.Instance) { }
        public ValidadorContableApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<ValidacionResultadoDto> ValidarPorOrigenAsync(string origen, long nroorigen, int codempresa)
        {
            var input = new ValidadorContableInputDto
            {
                origen = origen ?? "",
                nroorigen = nroorigen,
                codempresa = codempresa
            };
            using var resp = await _http.PostAsJsonAsync("api/validador-contable/validar-por-origen", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var resultado = await resp.Content.ReadFromJsonAsync<ValidacionResultadoDto>()
                .ConfigureAwait(false);
            // The collection initializer adds to the list the DTO already holds rather than
            // assigning one, so this relies on ValidacionResultadoDto creating MensajesError
            // itself.
            return resultado ?? new ValidacionResultadoDto
            {
                EsExitoso = false,
                MensajesError = { "Respuesta del servidor vacía al validar comprobante." }
            };
        }
    }
    #endregion

    #region LEGACY - Wrapper para mantener compatibilidad con interfaz estática
    // Wrapper estático para mantener compatibilidad con código existente
    public static class ValidadorContable
    {
        // Método asíncrono (nuevo)
        public static async Task<ValidacionResultado> ValidarComprobantePorOrigenAsync(string origen, long nroorigen, int codempresa)
        {
            var respuesta = await ServiceLocator.ValidadorContable
                .ValidarPorOrigenAsync(origen, nroorigen, codempresa)
                .ConfigureAwait(false);
            // A null response becomes EsExitoso false with an empty message list.
            return new ValidacionResultado
            {
                EsExitoso = respuesta?.EsExitoso ?? false,
                MensajesError = respuesta?.MensajesError ?? new()
            };
        }

        // Wrapper síncrono para código existente (por compatibilidad)
        public static ValidacionResultado ValidarComprobantePorOrigen(string origen, long nroorigen, int codempresa)
        {
            // Blocks the calling thread until the request finishes. GetResult rethrows the task's
            // exception directly rather than wrapping it in an AggregateException.
            var respuesta = ServiceLocator.ValidadorContable
                .ValidarPorOrigenAsync(origen, nroorigen, codempresa)
                .GetAwaiter()
                .GetResult();
            return new ValidacionResultado
            {
                EsExitoso = respuesta?.EsExitoso ?? false,
                MensajesError = respuesta?.MensajesError ?? new()
            };
        }
    }
    #endregion
}
