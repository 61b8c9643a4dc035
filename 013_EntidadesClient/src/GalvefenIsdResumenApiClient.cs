/*
 * Fetches the summary list for one company and period from api/galvefen/isd/resumen through the
 * HttpFactory.GalvefenInstance client. All four filters are always sent, with semestre alongside
 * mes. A failure status becomes InvalidOperationException with the message built by
 * ApiErrorHelper.LeerDetalleAsync. A JSON null body becomes an empty list, so callers get either a
 * list or an exception.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class GalvefenIsdResumenApiClient
    {
        private readonly HttpClient _http;

        public GalvefenIsdResumenApiClient() : this(HttpFactory.GalvefenInstance) { }

        public GalvefenIsdResumenApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<List<GalvefenIsdResumenDto>> ConsultarAsync(int codempresa, int anio, int mes, int semestre)
        {
            var url = "api/galvefen/isd/resumen?codempresa=" + codempresa + "&anio=" + anio +
                      "&mes=" + mes + "&semestre=" + semestre;
            using var response = await _http.GetAsync(url).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new System.InvalidOperationException(await ApiErrorHelper.LeerDetalleAsync(response).ConfigureAwait(false));
            }

            return await response.Content.ReadFromJsonAsync<List<GalvefenIsdResumenDto>>().ConfigureAwait(false)
                   ?? new List<GalvefenIsdResumenDto>();
        }
    }
}
