/*
 * Implements the delivery-line service over HTTP with JSON. Each method sends one request to a
 * path under api/detalle-entrega, carrying its keys in the query string or posting the DTO as a
 * JSON body. Failure status codes become exceptions through EnsureSuccessStatusCode. The paths are
 * relative, so the HttpClient in use needs a BaseAddress.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
	public class DetalleEntregaApiClient : IDetalleEntregaService
	{
		private readonly HttpClient _http;
		/// <summary>
		/// The parameterless constructor takes its client from HttpFactory.Instance. The other
		/// constructor lets a caller supply a client and rejects null.
		/// </summary>
		public DetalleEntregaApiClient() : this(HttpFactory.Instance) { }
		public DetalleEntregaApiClient(HttpClient http) => _http = http ?? throw new System.ArgumentNullException(nameof(http));

		public async Task<DetalleEntregaDto?> Top1(int registro, int codentrega, int codempresa)
		{
			using var resp = await _http.GetAsync($"api/detalle-entrega/top1?registro={registro}&codentrega={codentrega}&codempresa={codempresa}").ConfigureAwait(false);
			// 404 and 400 mean no row and yield null. Any other non-success status throws
			// HttpRequestException.
			if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
				return null;
			resp.EnsureSuccessStatusCode();
			return await resp.Content.ReadFromJsonAsync<DetalleEntregaDto>().ConfigureAwait(false);
		}

		public async Task<int> CantReg(int codentrega, int codempresa)
		{
			using var resp = await _http.GetAsync($"api/detalle-entrega/cant-reg?codentrega={codentrega}&codempresa={codempresa}").ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
			return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
		}

		public async Task<List<DetalleEntregaListaDto>> ObtenerTodos(int codentrega, int codempresa)
		{
			using var resp = await _http.GetAsync($"api/detalle-entrega/obtener-todos?codentrega={codentrega}&codempresa={codempresa}").ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
			// A body of JSON null yields an empty list, so callers can enumerate the result
			// without a null check.
			return await resp.Content.ReadFromJsonAsync<List<DetalleEntregaListaDto>>().ConfigureAwait(false) ?? new List<DetalleEntregaListaDto>();
		}

		public async Task<List<DetalleEntregaBuscarDto>> ObtenerTodosParaBuscar(int codentrega, int codempresa)
		{
			using var resp = await _http.GetAsync($"api/detalle-entrega/obtener-buscar?codentrega={codentrega}&codempresa={codempresa}").ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
			return await resp.Content.ReadFromJsonAsync<List<DetalleEntregaBuscarDto>>().ConfigureAwait(false) ?? new List<DetalleEntregaBuscarDto>();
		}

		public async Task Agregar(DetalleEntregaDto input)
		{
			using var r = await _http.PostAsJsonAsync("api/detalle-entrega/agregar", input).ConfigureAwait(false);
			r.EnsureSuccessStatusCode();
		}

		public async Task Eliminar(int codentrega, int codempresa)
		{
			// The request has no body; only the query string carries the keys.
			using var resp = await _http.PostAsync($"api/detalle-entrega/eliminar?codentrega={codentrega}&codempresa={codempresa}", null).ConfigureAwait(false);
			resp.EnsureSuccessStatusCode();
		}
	}
}
