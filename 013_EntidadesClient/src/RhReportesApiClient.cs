/*
 * Calls the HR report endpoints of an HTTP API and deserializes each JSON reply into a
 * GalvefenTablaDto. Every method builds a relative query URL from its arguments, sends one GET
 * through the held HttpClient and returns the parsed table. The class keeps no other state. Text
 * arguments are escaped, with null sent as empty, dates travel in round-trip form, and integers
 * are inserted as they are.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhReportesApiClient : IRhReportesService
    {
        /// <summary>
        /// Used by every call; the relative paths below resolve against its BaseAddress, so that
        /// must be set.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// When no client is passed, the instance from HttpFactory.Instance is used, so such
        /// callers share it.
        /// </summary>
        public RhReportesApiClient(HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        /// <summary>
        /// A null status, area or cargo is sent as an empty parameter such as status=, not left
        /// out; Uri.EscapeDataString percent-encodes reserved characters, so an area of A&amp;B
        /// travels as A%26B and cannot split the query.
        /// </summary>
        public async Task<GalvefenTablaDto> ListaEmpleadosAsync(int codempresa, string status, string area, string cargo)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status, and
            // ConfigureAwait(false) resumes without the caller's synchronization context; both
            // hold for every method here.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/lista-empleados?codempresa={codempresa}&status={Uri.EscapeDataString(status ?? "")}&area={Uri.EscapeDataString(area ?? "")}&cargo={Uri.EscapeDataString(cargo ?? "")}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> SueldosEmpleadosActivosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/sueldos-empleados-activos?codempresa={codempresa}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> AreasDisponiblesAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/areas-disponibles?codempresa={codempresa}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> CargosDisponiblesAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/cargos-disponibles?codempresa={codempresa}"
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// anio is inserted as a plain integer with no range check, so any value reaches the
        /// server.
        /// </summary>
        public async Task<GalvefenTablaDto> SueldoMatrizAsync(int codempresa, int anio)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/sueldo-matriz?codempresa={codempresa}&anio={anio}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> BeneficiosLeyAsync(int codempresa, int anio, string codempleado)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/beneficios-ley?codempresa={codempresa}&anio={anio}&codempleado={Uri.EscapeDataString(codempleado ?? "")}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> SalarioDignoAsync(int codempresa, int anio)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/salario-digno?codempresa={codempresa}&anio={anio}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ConsultaPrestamosAsync(int codempresa, string codempleado, string estado)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/consulta-prestamos?codempresa={codempresa}&codempleado={Uri.EscapeDataString(codempleado ?? "")}&estado={Uri.EscapeDataString(estado ?? "")}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ConsultaCuotasPrestamoAsync(int codempresa, int codigoPrestamo)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/consulta-cuotas-prestamo?codempresa={codempresa}&codigoPrestamo={codigoPrestamo}"
            ).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> MovimientoOriginalPrestamoAsync(int codempresa, int codigoPrestamo)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/movimiento-original-prestamo?codempresa={codempresa}&codigoPrestamo={codigoPrestamo}"
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Both dates use the round-trip format "o", whose colons are escaped to %3A; its suffix
        /// follows DateTime.Kind: Z for Utc, an offset for Local, nothing for Unspecified. The same
        /// clock time can therefore reach the server with different meanings.
        /// </summary>
        public async Task<GalvefenTablaDto> FaltasMultasAsync(int codempresa, DateTime desde, DateTime hasta, string codempleado)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/faltas-multas?codempresa={codempresa}&desde={Uri.EscapeDataString(desde.ToString("o", CultureInfo.InvariantCulture))}&hasta={Uri.EscapeDataString(hasta.ToString("o", CultureInfo.InvariantCulture))}&codempleado={Uri.EscapeDataString(codempleado ?? "")}"
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Same date handling as FaltasMultasAsync, applied to fechaini and fechafin.
        /// </summary>
        public async Task<GalvefenTablaDto> ConsultaAdelantosAsync(int codempresa, DateTime fechaini, DateTime fechafin, string estado)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-reportes/consulta-adelantos?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini.ToString("o", CultureInfo.InvariantCulture))}&fechafin={Uri.EscapeDataString(fechafin.ToString("o", CultureInfo.InvariantCulture))}&estado={Uri.EscapeDataString(estado ?? "")}"
            ).ConfigureAwait(false);
        }
    }
}
