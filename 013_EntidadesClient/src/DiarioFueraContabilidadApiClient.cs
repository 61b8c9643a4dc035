/*
 * Implements the diary service contract over HTTP. Each query builds a relative URL under
 * api/diario-fuera-contabilidad, sends a GET and deserializes the JSON body into a DTO list. A
 * JSON null body yields an empty list instead of null. The two date-range queries share one
 * query-string builder.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DiarioFueraContabilidadApiClient : IDiarioFueraContabilidadService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Without an injected client, the shared HttpFactory.Instance is used. The relative URLs
        /// below resolve only against that client's BaseAddress.
        /// </summary>
        public DiarioFueraContabilidadApiClient(HttpClient http = null) => _http = http ?? HttpFactory.Instance;

        public async Task<List<DiarioAnuladoDto>> ConsultarAnuladosAsync(int codempresa, DateTime desde, DateTime hasta, string origen, int numero)
            => await _http.GetFromJsonAsync<List<DiarioAnuladoDto>>(
                "api/diario-fuera-contabilidad/anulados?" + Filtros(codempresa, desde, hasta, origen, numero)).ConfigureAwait(false)
               ?? new List<DiarioAnuladoDto>();

        public async Task<List<DiarioVersionDto>> ConsultarVersionesAsync(int codempresa, DateTime desde, DateTime hasta, string origen, int numero)
            => await _http.GetFromJsonAsync<List<DiarioVersionDto>>(
                "api/diario-fuera-contabilidad/versiones?" + Filtros(codempresa, desde, hasta, origen, numero)).ConfigureAwait(false)
               ?? new List<DiarioVersionDto>();

        public async Task<List<DiarioLineaDto>> ObtenerLineasAsync(int codempresa, int numerocomprobante, Guid? idEvento)
        {
            string url = "api/diario-fuera-contabilidad/lineas?codempresa=" + codempresa + "&numerocomprobante=" + numerocomprobante;
            // Format "D" writes the Guid as 32 hex digits in hyphen-separated groups. Without a
            // value, the parameter is left out entirely.
            if (idEvento.HasValue) url += "&idEvento=" + idEvento.Value.ToString("D");
            return await _http.GetFromJsonAsync<List<DiarioLineaDto>>(url).ConfigureAwait(false)
                   ?? new List<DiarioLineaDto>();
        }

        /// <summary>
        /// Dates are written with the invariant culture as yyyy-MM-dd, so the time of day is
        /// dropped. origen is turned from null into an empty string, trimmed and escaped, so " A B
        /// " is sent as A%20B.
        /// </summary>
        private static string Filtros(int codempresa, DateTime desde, DateTime hasta, string origen, int numero)
            => "codempresa=" + codempresa + "&desde=" + desde.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
               + "&hasta=" + hasta.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
               + "&origen=" + Uri.EscapeDataString((origen ?? "").Trim()) + "&numero=" + numero;
    }
}
