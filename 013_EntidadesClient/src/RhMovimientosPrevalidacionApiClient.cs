using Entidades.Contracts.Dtos;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente liviano del modulo RRHH → Movimientos para las prevalidaciones
    /// atomicas: contexto de licencia/sueldo y bloqueo de tesoreria.
    /// Solo lecturas — los guardados transaccionales siguen en GuardarAtomico.
    /// Todas las operaciones devuelven null si la API no soporta el endpoint
    /// (404/405), permitiendo fallback ADO para compatibilidad.
    /// </summary>
    public sealed class RhMovimientosPrevalidacionApiClient
    {
        private const string Ruta = "api/rh-movimientos/prevalidacion/";
        private readonly HttpClient _http;

        public RhMovimientosPrevalidacionApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        /// <summary>
        /// Contexto de prevalidacion de RRHH en una sola llamada: licencia,
        /// sueldo y bloqueo de tesoreria evaluado con la cuenta bancaria que usara
        /// el guardado (forma de pago, CI, cuentas de caja/banco y cuenta directa
        /// del descuento principal de egreso). <c>incluirLicencia</c> /
        /// <c>incluirSueldo</c> permiten pedir solo lo pertinente. null si la API
        /// no soporta el endpoint.
        /// </summary>
        public Task<RhMovimientosPrevalidacionContextoDto> ContextoAsync(
            int codempresa,
            DateTime fecha,
            string codempleado,
            string coddescuento,
            int codmovimiento,
            bool incluirLicencia,
            bool incluirSueldo)
        {
            var query =
                $"contexto?codempresa={codempresa.ToString(System.Globalization.CultureInfo.InvariantCulture)}" +
                $"&fecha={fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}" +
                $"&codempleado={Uri.EscapeDataString(codempleado ?? "")}" +
                $"&coddescuento={Uri.EscapeDataString(coddescuento ?? "")}" +
                $"&codmovimiento={codmovimiento.ToString(System.Globalization.CultureInfo.InvariantCulture)}" +
                $"&incluirLicencia={(incluirLicencia ? "true" : "false")}" +
                $"&incluirSueldo={(incluirSueldo ? "true" : "false")}";
            return GetAsync<RhMovimientosPrevalidacionContextoDto>(query);
        }

        /// <summary>
        /// Evalua si la tesoreria esta cerrada para la forma de pago/cuentas
        /// indicadas. Sin bloqueo devuelve <c>tesoreriaCerrada = false</c>.
        /// null si la API no soporta el endpoint.
        /// </summary>
        public Task<RhMovimientosPrevalidacionTesoreriaDto> TesoreriaAsync(
            int codempresa,
            string formapago,
            string codcaja,
            string cuentaIngEgrEfectivo,
            string cuentaIngEgrBanco,
            string cuentaBancaria,
            string coddescuento = "")
        {
            var query =
                $"tesoreria?codempresa={codempresa.ToString(System.Globalization.CultureInfo.InvariantCulture)}" +
                $"&formapago={Uri.EscapeDataString(formapago ?? "")}" +
                $"&codcaja={Uri.EscapeDataString(codcaja ?? "")}" +
                $"&cuentaIngEgrEfectivo={Uri.EscapeDataString(cuentaIngEgrEfectivo ?? "")}" +
                $"&cuentaIngEgrBanco={Uri.EscapeDataString(cuentaIngEgrBanco ?? "")}" +
                $"&cuentaBancaria={Uri.EscapeDataString(cuentaBancaria ?? "")}" +
                $"&coddescuento={Uri.EscapeDataString(coddescuento ?? "")}";
            return GetAsync<RhMovimientosPrevalidacionTesoreriaDto>(query);
        }

        private async Task<T> GetAsync<T>(string query) where T : class
        {
            using (var resp = await _http.GetAsync(Ruta + query).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound ||
                    resp.StatusCode == HttpStatusCode.MethodNotAllowed)
                    return null;

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
            }
        }
    }
}
