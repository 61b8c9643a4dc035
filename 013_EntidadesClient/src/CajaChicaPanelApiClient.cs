/*
 * Reads panel data for a caja: rows, policy, fund state and a movement report. Each method builds
 * a relative route, escapes the caja code with CajaChicaHttp.Q and hands the route to
 * CajaChicaHttp.GetAsync. GetAsync throws on a non-success status and otherwise decodes the JSON
 * reply. The HttpClient is the only state kept.
 */
using Entidades.Contracts.CajaChicaCircuitos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CajaChicaPanelApiClient : ICajaChicaPanelService
    {
        private readonly HttpClient _http;

        public CajaChicaPanelApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<List<CajaChicaPanelFilaDto>> ObtenerFilasAsync(CajaChicaPanelFiltroDto filtro)
        {
            // A null filter becomes a new default DTO rather than failing.
            var f = filtro ?? new CajaChicaPanelFiltroDto();
            // nivel is appended only when it has a value. For example, Nivel 3 adds "&nivel=3",
            // and with no value the parameter is left out entirely.
            var nivel = f.Nivel.HasValue
                ? "&nivel=" + f.Nivel.Value.ToString(CultureInfo.InvariantCulture)
                : "";

            // The flag is written as lowercase "true" or "false", not bool.ToString's "True" or
            // "False".
            var ruta = $"api/caja-chica/panel/filas?codempresa={f.Codempresa}&codcaja={CajaChicaHttp.Q(f.Codcaja)}{nivel}" +
                       $"&incluirInactivas={(f.IncluirInactivas ? "true" : "false")}";
            return await CajaChicaHttp.GetAsync<List<CajaChicaPanelFilaDto>>(_http, ruta).ConfigureAwait(false);
        }

        public async Task<CajaChicaPoliticaDto> ObtenerPoliticaAsync(int codempresa, string codcaja)
        {
            return await CajaChicaHttp.GetAsync<CajaChicaPoliticaDto>(
                _http,
                $"api/caja-chica/panel/politica?codempresa={codempresa}&codcaja={CajaChicaHttp.Q(codcaja)}")
                .ConfigureAwait(false);
        }

        public async Task<CajaChicaEstadoFondoDto> ObtenerEstadoFondoAsync(int codempresa, string codcaja)
        {
            return await CajaChicaHttp.GetAsync<CajaChicaEstadoFondoDto>(
                _http,
                $"api/caja-chica/panel/estado-fondo?codempresa={codempresa}&codcaja={CajaChicaHttp.Q(codcaja)}")
                .ConfigureAwait(false);
        }

        public async Task<List<CajaChicaMovimientoReporteDto>> ObtenerMovimientosAsync(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            // Both dates go through Fecha, so only the day is sent and any time of day on desde or
            // hasta is dropped.
            var ruta = $"api/caja-chica/panel/movimientos?codempresa={codempresa}&codcaja={CajaChicaHttp.Q(codcaja)}" +
                       $"&desde={CajaChicaHttp.Fecha(desde)}&hasta={CajaChicaHttp.Fecha(hasta)}";
            return await CajaChicaHttp.GetAsync<List<CajaChicaMovimientoReporteDto>>(_http, ruta).ConfigureAwait(false);
        }
    }
}
