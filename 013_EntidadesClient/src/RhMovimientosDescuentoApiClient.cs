/*
 * Client for the rh-movimientos-descuento endpoints behind IRhMovimientosDescuentoService. Lookups
 * issue GETs with keys in the query string and deserialize JSON, most of them as GalvefenTablaDto
 * tables. Every change, including saldo updates and the reversal of a single installment, goes
 * through a DurableHttpPostClient over the operation store given at construction. One HttpClient
 * serves both reads and writes.
 */
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RhMovimientosDescuentoApiClient : IRhMovimientosDescuentoService
    {
        private readonly HttpClient _http;
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// Chains to the two-argument constructor with a new operation store, so each instance
        /// built this way records its writes in its own store.
        /// </summary>
        public RhMovimientosDescuentoApiClient(HttpClient http = null)
            : this(http, new DurableHttpOperationStore())
        {
        }

        public RhMovimientosDescuentoApiClient(HttpClient http, DurableHttpOperationStore operations)
        {
            // Falls back to HttpFactory.Instance when null, so unlike RhMovimientosApiClient's
            // three-argument constructor a null client never throws here.
            _http = http ?? HttpFactory.Instance;
            _post = new DurableHttpPostClient(operations);
        }

        public async Task<RhMovimientosDescuentoDto> Top1Async(int codmovimientoOrigen, int codempresa)
        {
            var resp = await _http.GetAsync(
                $"api/rh-movimientos-descuento/top1?codmovimientoOrigen={codmovimientoOrigen}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 both map to null; other failures throw from EnsureSuccessStatusCode
            // before deserialization.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhMovimientosDescuentoDto>().ConfigureAwait(false);
        }
        public async Task<bool> ExisteRegAsync(int codigo, int codempresa)
        {
            // GetFromJsonAsync throws on any non-success status, so a 404 here is an exception,
            // not false.
            return await _http.GetFromJsonAsync<bool>(
                $"api/rh-movimientos-descuento/existe?codigo={codigo}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>(
                $"api/rh-movimientos-descuento/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AgregarAsync(RhMovimientosDescuentoDto input)
        {
            // Posts the full DTO as the body through the durable wrapper; nothing is read back.
            await _post.PostAsync(_http, "api/rh-movimientos-descuento/agregar", input)
                .ConfigureAwait(false);
        }

        public async Task ModificarAsync(RhMovimientosDescuentoDto input)
        {
            await _post.PostAsync(_http, "api/rh-movimientos-descuento/modificar", input)
                .ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codigo, int codempresa)
        {
            // Only the URL is posted, with codigo and codempresa in the query string.
            await _post.PostAsync(
                    _http,
                    $"api/rh-movimientos-descuento/eliminar?codigo={codigo}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-movimientos-descuento/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerPorEmpleadoAsync(int codempresa, string codempleado)
        {
            // codempleado is escaped and a null becomes empty, because Uri.EscapeDataString throws
            // on null; e.g. "A B" is sent as "A%20B".
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-movimientos-descuento/obtener-por-empleado?codempresa={codempresa}&codempleado={System.Uri.EscapeDataString(codempleado ?? "")}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerPorMovimientoOrigenAsync(int codempresa, int codmovOrigen)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-movimientos-descuento/obtener-por-movimiento-origen?codempresa={codempresa}&codmovOrigen={codmovOrigen}").ConfigureAwait(false);
        }

        public async Task ActualizarSaldoAsync(int codigo, int codempresa, double nuevoSaldo)
        {
            // nuevoSaldo uses the invariant culture, so 150.75 is sent as "150.75" and not
            // "150,75" under a comma-decimal culture.
            await _post.PostAsync(
                    _http,
                    $"api/rh-movimientos-descuento/actualizar-saldo?codigo={codigo}&codempresa={codempresa}&nuevoSaldo={nuevoSaldo.ToString(CultureInfo.InvariantCulture)}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerPendientesEmpleadoAsync(int codempresa, string codempleado)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-movimientos-descuento/obtener-pendientes-empleado?codempresa={codempresa}&codempleado={System.Uri.EscapeDataString(codempleado ?? "")}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ConsultarCuotasAsync(int codigoPrestamo, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-movimientos-descuento/consultar-cuotas?codigoPrestamo={codigoPrestamo}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> RevertirCuotaIndividualAsync(int idCuota, int codempresa)
        {
            // A POST that returns data: the generic overload deserializes the response as a table
            // instead of discarding it.
            return await _post.PostAsync<GalvefenTablaDto>(
                    _http,
                    $"api/rh-movimientos-descuento/revertir-cuota-individual?idCuota={idCuota}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }
    }
}
