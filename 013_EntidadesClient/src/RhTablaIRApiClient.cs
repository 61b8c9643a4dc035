/*
 * Implements IRhTablaIRService over HTTP, making one request per method to the api/rh-tabla-ir
 * routes, with keys in the query string and DTOs as JSON bodies. All writes use POST, including
 * deletes, which send no body. Failures surface as exceptions from EnsureSuccessStatusCode or
 * GetFromJsonAsync, except in Top1Async, which turns 404 and 400 into null.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
	public class RhTablaIRApiClient : IRhTablaIRService
	{
		private readonly System.Net.Http.HttpClient _http;

		public RhTablaIRApiClient(System.Net.Http.HttpClient http = null)
		{
			// Without an injected client it uses HttpFactory.Instance, not the time-clock factory,
			// so relative routes resolve against that client's base address.
			_http = http ?? HttpFactory.Instance;
		}

		public async Task<RhTablaIRDto> Top1Async(int anio, int numreg, int codempresa)
		{
			var resp = await _http.GetAsync(
				$"api/rh-tabla-ir/top1?anio={anio}&numreg={numreg}&codempresa={codempresa}").ConfigureAwait(false);
			// Not-found and bad-request both return null, so a caller cannot tell a missing row
			// from rejected keys.
			if (resp.StatusCode == HttpStatusCode.NotFound ||
				resp.StatusCode == HttpStatusCode.BadRequest)
				return null;
			resp.EnsureSuccessStatusCode();
			return await resp.Content.ReadFromJsonAsync<RhTablaIRDto>().ConfigureAwait(false);
		}

		/// <summary>
		/// GetFromJsonAsync throws on a non-success status instead of returning false or 0.
		/// </summary>
		public async Task<bool> ExisteRegAsync(int anio, int numreg, int codempresa)
			=> await _http.GetFromJsonAsync<bool>(
				$"api/rh-tabla-ir/existe?anio={anio}&numreg={numreg}&codempresa={codempresa}").ConfigureAwait(false);

		public async Task<int> SiguienteNumregAsync(int anio, int codempresa)
			=> await _http.GetFromJsonAsync<int>(
				$"api/rh-tabla-ir/siguiente-numreg?anio={anio}&codempresa={codempresa}").ConfigureAwait(false);

		public async Task<GalvefenTablaDto> ObtenerPorAnioAsync(int anio, int codempresa)
			=> await _http.GetFromJsonAsync<GalvefenTablaDto>(
				$"api/rh-tabla-ir/obtener-por-anio?anio={anio}&codempresa={codempresa}").ConfigureAwait(false);

		public async Task<GalvefenTablaDto> AniosDisponiblesAsync(int codempresa)
			=> await _http.GetFromJsonAsync<GalvefenTablaDto>(
				$"api/rh-tabla-ir/anios-disponibles?codempresa={codempresa}").ConfigureAwait(false);

		public async Task AgregarAsync(RhTablaIRDto input)
		{
			var resp = await _http.PostAsJsonAsync("api/rh-tabla-ir/agregar", input).ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
		}

		public async Task ModificarAsync(RhTablaIRDto input)
		{
			var resp = await _http.PostAsJsonAsync("api/rh-tabla-ir/modificar", input).ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
		}

		public async Task EliminarAsync(int anio, int numreg, int codempresa)
		{
			// The keys travel in the query string, so content is null.
			var resp = await _http.PostAsync(
				$"api/rh-tabla-ir/eliminar?anio={anio}&numreg={numreg}&codempresa={codempresa}",
				content: null).ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
		}

		public async Task EliminarAnioAsync(int anio, int codempresa)
		{
			var resp = await _http.PostAsync(
				$"api/rh-tabla-ir/eliminar-anio?anio={anio}&codempresa={codempresa}",
				content: null).ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
		}

		public async Task CopiarDesdeAnioAsync(RhTablaIRCopiarInputDto input)
		{
			var resp = await _http.PostAsJsonAsync("api/rh-tabla-ir/copiar-desde-anio", input).ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
		}

		/// <summary>
		/// The invariant culture always writes a dot as the decimal separator: 1234.5 is sent as
		/// "1234.5" even where the local culture would write "1234,5".
		/// </summary>
		public async Task<double> CalcularImpuestoAsync(int anio, int codempresa, double baseImponible)
			=> await _http.GetFromJsonAsync<double>(
				$"api/rh-tabla-ir/calcular-impuesto?anio={anio}&codempresa={codempresa}&baseImponible=" +
				baseImponible.ToString(CultureInfo.InvariantCulture)).ConfigureAwait(false);
	}
}
