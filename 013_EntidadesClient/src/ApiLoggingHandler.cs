using System;
using System.Net;
using System.Diagnostics;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client
{
    // Punto único: registra en un log APARTE toda llamada al API que falle
    // (salvo 404) y notifica a la UI a través de ApiClientLog.
    //
    // La etiqueta de operación la fija el cliente (ApiCallContext) antes de
    // llamar; la correlación la crea el handler (cabecera de salida) y reutiliza
    // la que ya traiga la petición si es válida.
    public sealed class ApiLoggingHandler : DelegatingHandler
    {
        public const string CorrelationHeader = "X-Correlation-Id";
        private static readonly Regex SafeCorrelation = new Regex(
            "^[A-Za-z0-9][A-Za-z0-9._:-]{7,99}$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public ApiLoggingHandler(HttpMessageHandler inner) : base(inner) { }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string correlationId = ObtenerOAsignarCorrelation(request);

            // Cabecera de versión del cliente, si la petición aún no la lleva.
            if (!request.Headers.Contains(VersionClienteInfo.CabeceraVersion))
                request.Headers.TryAddWithoutValidation(VersionClienteInfo.CabeceraVersion, VersionClienteInfo.Cabecera());

            Stopwatch sw = Stopwatch.StartNew();
            string url = request.RequestUri != null ? request.RequestUri.ToString() : "";
            string metodo = request.Method != null ? request.Method.Method : "";
            try
            {
                HttpResponseMessage resp = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                sw.Stop();
                if (!resp.IsSuccessStatusCode && resp.StatusCode != HttpStatusCode.NotFound)
                {
                    ApiClientLog.Log(correlationId, ApiCallContext.Current, metodo, url,
                                     (int)resp.StatusCode, sw.ElapsedMilliseconds, null, null);
                }
                return resp;
            }
            catch (Exception ex)
            {
                sw.Stop();
                ApiClientLog.Log(correlationId, ApiCallContext.Current, metodo, url,
                                 null, sw.ElapsedMilliseconds, null, ex);
                throw;
            }
        }

        private static string ObtenerOAsignarCorrelation(HttpRequestMessage request)
        {
            if (request.Headers.TryGetValues(CorrelationHeader, out var valores))
            {
                foreach (string valor in valores)
                {
                    if (IsValidCorrelationId(valor))
                        return valor;
                }
                request.Headers.Remove(CorrelationHeader);
            }

            string correlationId = Guid.NewGuid().ToString("N");
            request.Headers.TryAddWithoutValidation(CorrelationHeader, correlationId);
            return correlationId;
        }

        public static bool IsValidCorrelationId(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && SafeCorrelation.IsMatch(value);
        }
    }
}
