using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Client.CajaChicaCircuitos.D;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Cliente de los reportes de caja chica desde la app cliente. Consulta
    // el API de reportes de caja chica y devuelve el GalvefenTablaDto deserializado.
    public class ReporteCajaChicaApiClient : IReporteCajaChicaService
    {
        private readonly HttpClient _http;

        // Usa el HttpClient recibido o, si no se indica, la instancia compartida de larga duración.
        // El cliente simplemente envía codempresa+codcaja y consume la fila resultante.
        public ReporteCajaChicaApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.LongInstance;
        }

        // Helper privado: GET tipado del GalvefenTablaDto. Encapsula la validación de la respuesta
        // y la descarga asíncrona para mantener los métodos públicos breves y consistentes.
        // Se devuelve el DTO directamente y los errores HTTP se traducen en excepciones.
        private async Task<GalvefenTablaDto> Leer(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (!resp.IsSuccessStatusCode)
                {
                    var txt = resp.Content == null
                        ? ""
                        : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new ReporteCajaChicaConsultaException((int)resp.StatusCode, txt);
                }

                var dto = await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
                if (dto == null)
                    throw new ReporteCajaChicaConsultaException((int)resp.StatusCode, "Respuesta vacia del reporte.");
                return dto;
            }
        }

        // Formatea la fecha al formato que espera el API: "yyyy-MM-dd".
        private static string D(System.DateTime d) => d.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        private static string E(string s) => System.Uri.EscapeDataString(s ?? "");

        public System.Threading.Tasks.Task<GalvefenTablaDto> SustentoEgresos(int codempresa, string codcaja, System.DateTime desde, System.DateTime hasta, string codsucursal) =>
            Leer($"api/reportecajachica/sustento-egresos?codempresa={codempresa}&codcaja={E(codcaja)}&desde={D(desde)}&hasta={D(hasta)}&codsucursal={E(codsucursal)}");

        public System.Threading.Tasks.Task<GalvefenTablaDto> Reposicion(int codempresa, string codcaja) =>
            Leer($"api/reportecajachica/reposicion?codempresa={codempresa}&codcaja={E(codcaja)}");

        public System.Threading.Tasks.Task<GalvefenTablaDto> EgresosSinSustento(int codempresa, string codcaja, System.DateTime desde, System.DateTime hasta) =>
            Leer($"api/reportecajachica/egresos-sin-sustento?codempresa={codempresa}&codcaja={E(codcaja)}&desde={D(desde)}&hasta={D(hasta)}");

        public System.Threading.Tasks.Task<GalvefenTablaDto> GastosCentroCosto(int codempresa, string codcaja, System.DateTime desde, System.DateTime hasta) =>
            Leer($"api/reportecajachica/gastos-centro-costo?codempresa={codempresa}&codcaja={E(codcaja)}&desde={D(desde)}&hasta={D(hasta)}");

        public System.Threading.Tasks.Task<GalvefenTablaDto> TopCuentas(int codempresa, string codcaja, System.DateTime desde, System.DateTime hasta, int topN) =>
            Leer($"api/reportecajachica/top-cuentas?codempresa={codempresa}&codcaja={E(codcaja)}&desde={D(desde)}&hasta={D(hasta)}&topN={topN}");

        public System.Threading.Tasks.Task<GalvefenTablaDto> GastosBeneficiario(int codempresa, string codcaja, System.DateTime desde, System.DateTime hasta) =>
            Leer($"api/reportecajachica/gastos-beneficiario?codempresa={codempresa}&codcaja={E(codcaja)}&desde={D(desde)}&hasta={D(hasta)}");

        public System.Threading.Tasks.Task<GalvefenTablaDto> ComparativoMesMes(int codempresa, string codcaja, int anio) =>
            Leer($"api/reportecajachica/comparativo-mes-mes?codempresa={codempresa}&codcaja={E(codcaja)}&anio={anio}");

        public System.Threading.Tasks.Task<GalvefenTablaDto> ObtenerCajasChica(int codempresa) =>
            Leer($"api/reportecajachica/cajas-chica?codempresa={codempresa}");
    }
}
