#nullable enable
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class TarjetasApiClient : ITarjetasService
    {
        private readonly HttpClient _http;

        public TarjetasApiClient() : this(HttpFactory.Instance) { }

        public TarjetasApiClient(HttpClient http) =>
            _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<TarjetasDto?> Top1(string codtarjeta, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tarjetas/top1?codtarjeta={Uri.EscapeDataString(codtarjeta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TarjetasDto?>().ConfigureAwait(false);
        }

        public async Task<List<TarjetasDto>> ObtenerTodos(int codempresa)
        {
            return await GetList<TarjetasDto>($"api/tarjetas/obtener-todos?codempresa={codempresa}");
        }

        public async Task<List<TarjetasCboDto>> CboTarjetas(int codempresa)
        {
            return await GetList<TarjetasCboDto>($"api/tarjetas/cbo?codempresa={codempresa}");
        }

        public async Task<List<TarjetasBancoTarjDto>> ObtenerTodosTarj(int codempresa)
        {
            return await GetList<TarjetasBancoTarjDto>($"api/tarjetas/banco-tarj?codempresa={codempresa}");
        }

        public async Task<List<TarjetasDto>> ObtenerTodosDeposito(int codempresa)
        {
            return await GetList<TarjetasDto>($"api/tarjetas/deposito?codempresa={codempresa}");
        }

        public async Task<bool> ExisteReg(string codtarjeta, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tarjetas/existe?codtarjeta={Uri.EscapeDataString(codtarjeta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientos(string codcuenta, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tarjetas/existen-movs?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tarjetas/ult-num?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<TarjetasConciliacionDto>> ObtenerConciliacion(int codempresa, string codbanco)
        {
            return await GetList<TarjetasConciliacionDto>($"api/tarjetas/conciliacion?codempresa={codempresa}&codbanco={Uri.EscapeDataString(codbanco ?? "")}");
        }

        public async Task<List<TarjetasConciliacionDto>> ObtenerConciliacionTodas(int codempresa)
        {
            return await GetList<TarjetasConciliacionDto>($"api/tarjetas/conciliacion-todas?codempresa={codempresa}");
        }

        public async Task<List<TarjetasConciliacionDto>> ObtenerConciliacionDepositado(int codempresa, int nrodeposito)
        {
            return await GetList<TarjetasConciliacionDto>($"api/tarjetas/conciliacion-depositado?codempresa={codempresa}&nrodeposito={nrodeposito}");
        }

        public async Task<List<TarjetasBuscarDto>> Buscar(TarjetasBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tarjetas/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TarjetasBuscarDto>>().ConfigureAwait(false) ?? new List<TarjetasBuscarDto>();
        }

        public async Task Agregar(TarjetasDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tarjetas/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(TarjetasDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tarjetas/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codtarjeta, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/tarjetas/eliminar?codtarjeta={Uri.EscapeDataString(codtarjeta ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
