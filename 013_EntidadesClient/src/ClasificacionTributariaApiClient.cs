/*
 * Wraps an HTTP API that reads and changes the tax classification of purchase or provision
 * documents. Ruta turns the document kind and code into the base route used by both public
 * methods. ConsultarAsync reads the current classification. CambiarAsync sends the change with the
 * operation id as the idempotency key and retries transient failures. If every attempt fails, it
 * uses ConsultarAsync with the same operation id to check whether the change was applied anyway.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class ClasificacionTributariaApiClient
    {
        private readonly HttpClient _http;

        public ClasificacionTributariaApiClient() : this(HttpFactory.Instance) { }

        public ClasificacionTributariaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Only the exact, case-sensitive values "COMPR" and "PROVI" are accepted; for example
        /// ("COMPR", 15) gives "api/compra/15" and ("PROVI", 15) gives "api/provision/15".
        /// </summary>
        private static string Ruta(string documento, int codigo)
        {
            if (documento != "COMPR" && documento != "PROVI")
                throw new ArgumentException("Documento invalido");

            return $"api/{(documento == "COMPR" ? "compra" : "provision")}/{codigo}";
        }

        public async Task<ClasificacionTributariaResultDto> ConsultarAsync(
            string documento,
            int codigo,
            int empresa,
            Guid operationId)
        {
            using var response =
                await _http.GetAsync(
                    $"{Ruta(documento, codigo)}/clasificacion?codempresa={empresa}&operationId={operationId:D}"
                ).ConfigureAwait(false);

            // A 404 means no classification is found, so null is returned; any other non-success
            // status throws HttpRequestException.
            if (response.StatusCode == HttpStatusCode.NotFound)
                return null;

            response.EnsureSuccessStatusCode();

            return await response
                .Content
                .ReadFromJsonAsync<ClasificacionTributariaResultDto>()
                .ConfigureAwait(false);
        }

        public async Task<ClasificacionTributariaResultDto> CambiarAsync(
            string documento,
            int codigo,
            string campo,
            int? pago,
            ClasificacionTributariaInputDto input)
        {
            // The operation id is required because it serves both as the idempotency key and as
            // the lookup key for the final confirmation.
            if (input == null || input.OperationId == Guid.Empty)
                throw new ArgumentException("operationId requerido");

            // "PAGO" also needs a payment number; for example pago 2 gives "pago/2/forma-sri",
            // while "PAGO" with no payment number throws like an unknown field.
            var action = campo == "SUSTENTO"
                ? "sustento"
                : campo == "FORMAPAGO"
                    ? "forma-pago"
                    : campo == "PAGO" && pago.HasValue
                        ? $"pago/{pago.Value}/forma-sri"
                        : throw new ArgumentException("Campo invalido");

            // At most three attempts are made. The request is rebuilt each time because an
            // HttpRequestMessage cannot be sent twice.
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    using var request = new HttpRequestMessage(
                        HttpMethod.Put,
                        $"{Ruta(documento, codigo)}/{action}"
                    );

                    request.Content = JsonContent.Create(input);

                    IdempotencyKeyHelper.ApplyExact(
                        request,
                        input.OperationId.ToString("D")
                    );

                    using var response =
                        await _http.SendAsync(request).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response
                            .Content
                            .ReadFromJsonAsync<ClasificacionTributariaResultDto>()
                            .ConfigureAwait(false);
                    }

                    // Server errors (5xx) and 408 are treated as transient and retried.
                    if (
                        (int)response.StatusCode >= 500 ||
                        response.StatusCode == HttpStatusCode.RequestTimeout
                    )
                    {
                        continue;
                    }

                    // Other failures are not retried. If the body cannot be parsed as JSON, error
                    // stays null and a generic error is built instead, for example with Ref
                    // "HTTP_409".
                    ClasificacionTributariaErrorDto error = null;

                    try
                    {
                        error = await response
                            .Content
                            .ReadFromJsonAsync<ClasificacionTributariaErrorDto>()
                            .ConfigureAwait(false);
                    }
                    catch (System.Text.Json.JsonException)
                    {
                    }

                    throw new ClasificacionTributariaApiException(
                        response.StatusCode,
                        error ?? new ClasificacionTributariaErrorDto
                        {
                            Title = "Cambio rechazado",
                            Ref = "HTTP_" + (int)response.StatusCode
                        }
                    );
                }
                catch (HttpRequestException)
                {
                }
                catch (TaskCanceledException)
                {
                }
            }

            // After all attempts fail, the change may still have been applied, so the same
            // operation id is looked up. A null result or another transport failure falls through
            // to the exception below.
            try
            {
                var consulta = await ConsultarAsync(
                    documento,
                    codigo,
                    input.Codempresa,
                    input.OperationId
                ).ConfigureAwait(false);

                if (consulta != null)
                    return consulta;
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }

            throw new InvalidOperationException(
                "No se pudo confirmar el cambio."
            );
        }
    }
}
