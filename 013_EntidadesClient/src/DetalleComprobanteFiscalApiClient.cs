/*
 * Fetches fiscal detail lines over HTTP and returns them as a list of DTOs, throwing on any
 * non-success status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Services;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleComprobanteFiscalApiClient : IDetalleComprobanteFiscalService
    {
        private readonly HttpClient _http;
        public DetalleComprobanteFiscalApiClient() : this(HttpFactory.Instance) { }
        public DetalleComprobanteFiscalApiClient(HttpClient http)
        { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<List<DetalleComprobanteFiscalDto>> ObtenerTodos(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-comprobante-fiscal/obtener-todos?numerocomprobante={numerocomprobante}&mes={mes}&anio={anio}&ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body yields an empty list, so a successful call never returns null.
                // The response is disposed when the using block ends.
                return await resp.Content.ReadFromJsonAsync<List<DetalleComprobanteFiscalDto>>().ConfigureAwait(false) ?? new List<DetalleComprobanteFiscalDto>();
            }
        }
    }
}
