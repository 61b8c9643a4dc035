/*
 * Fetches the latest cierre record for one company code and caja code with a single GET through
 * CajaChicaHttp, which escapes the caja code and decodes the JSON reply.
 */
using Entidades.Contracts.CajaChicaCircuitos;
using System.Net.Http;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CajaChicaCierreConsultaApiClient : ICajaChicaCierreConsultaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Passing null or nothing falls back to HttpFactory.Instance.
        /// </summary>
        public CajaChicaCierreConsultaApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<CajaChicaCierreDto> ObtenerUltimoCierreAsync(int codempresa, string codcaja)
        {
            return await CajaChicaHttp.GetAsync<CajaChicaCierreDto>(
                _http,
                $"api/caja-chica/cierres/ultimo?codempresa={codempresa}&codcaja={CajaChicaHttp.Q(codcaja)}")
                .ConfigureAwait(false);
        }
    }
}
