/*
 * Fetches the accounting-integrity report for one company and date range over HTTP. When no client
 * is given it uses HttpFactory.LongInstance. On failure it reads the server's error code and
 * detail: a DB_TIMEOUT code becomes a TimeoutException that asks the user to narrow the date
 * range, and any other failure becomes an HttpRequestException carrying the detail.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public sealed class IntegridadContabilizacionApiClient : IIntegridadContabilizacionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Passing null or nothing selects the shared long-timeout client.
        /// </summary>
        public IntegridadContabilizacionApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.LongInstance;
        }

        public async Task<IntegridadContabilizacionReporteDto> ObtenerAsync(
            int codempresa,
            DateTime fechaDesde,
            DateTime fechaHasta,
            bool soloIncidencias,
            bool incluirCondicionales,
            decimal tolerancia,
            CancellationToken cancellationToken = default)
        {
            // Booleans are lowercased, so True is sent as "true". The tolerance uses invariant
            // culture, so 0.01m is sent as "0.01" whatever the current culture.
            string url =
                "api/integridad-contabilizacion/reporte" +
                "?codempresa=" + codempresa.ToString(CultureInfo.InvariantCulture) +
                "&fechaDesde=" + fechaDesde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                "&fechaHasta=" + fechaHasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                "&soloIncidencias=" + soloIncidencias.ToString().ToLowerInvariant() +
                "&incluirCondicionales=" + incluirCondicionales.ToString().ToLowerInvariant() +
                "&tolerancia=" + tolerancia.ToString(CultureInfo.InvariantCulture);

            using HttpResponseMessage response = await _http.GetAsync(url, cancellationToken).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                string codigo = await ApiErrorHelper.LeerCodigoAsync(response).ConfigureAwait(false);
                string detalle = await ApiErrorHelper.LeerDetalleAsync(response).ConfigureAwait(false);

                // The code match ignores case.
                if (string.Equals(codigo, "DB_TIMEOUT", StringComparison.OrdinalIgnoreCase))
                    throw new TimeoutException(
                        "El reporte de integridad excedio el tiempo de espera de la base de datos. " +
                        "Reduzca el rango de fechas y vuelva a consultar." + Environment.NewLine + detalle);

                throw new HttpRequestException(detalle);
            }

            // A JSON null body yields an empty report object instead of null. Deserialization does
            // not receive the cancellation token.
            return await response.Content
                       .ReadFromJsonAsync<IntegridadContabilizacionReporteDto>()
                       .ConfigureAwait(false)
                   ?? new IntegridadContabilizacionReporteDto();
        }
    }
}
