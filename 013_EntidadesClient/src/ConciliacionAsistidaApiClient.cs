/*
 * Wraps the assisted bank-reconciliation endpoints of the server behind
 * IConciliacionAsistidaService. Read operations build a relative query-string URL, send a GET
 * through the shared HttpClient and deserialize the JSON body. Write operations hand their body to
 * DurableHttpPostClient, mostly through PostResult, which passes a fixed list of status codes. The
 * two clients are set once by the constructors and used by every call, so relative URLs resolve
 * against whatever BaseAddress the injected HttpClient has.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP del módulo Conciliación Bancaria Asistida.
    /// Todas las llamadas de escritura (EjecutarMatch, Confirmar, Desmatch,
    /// Ignorar, Crear movimiento) pasan por el POST durable.
    /// </summary>
    public class ConciliacionAsistidaApiClient : IConciliacionAsistidaService
    {
        /// <summary>
        /// Used directly by every GET and as the default client for every POST; the class never
        /// disposes it.
        /// </summary>
        private readonly HttpClient _http;
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// The parameterless chain ends in the three-argument constructor, with
        /// HttpFactory.Instance and a new DurableHttpPostClient.
        /// </summary>
        public ConciliacionAsistidaApiClient() : this(HttpFactory.Instance) { }

        public ConciliacionAsistidaApiClient(HttpClient http) : this(http, new DurableHttpPostClient()) { }

        public ConciliacionAsistidaApiClient(HttpClient http, DurableHttpPostClient durable)
        {
            // Both dependencies are checked here, so no method needs to null-check them later.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durable = durable ?? throw new ArgumentNullException(nameof(durable));
        }

        public async Task<EjecutarMatchResultDto> EjecutarMatch(
            EjecutarMatchInputDto input)
        {
            // Unlike the other writes, this one calls PostAsync without the list of status codes
            // that PostResult passes. A null input is replaced by an empty DTO, so a body is
            // always sent.
            return await _durable.PostAsync<EjecutarMatchResultDto>(
                _http, "api/conciliacion-asistida/ejecutar-match",
                input ?? new EjecutarMatchInputDto()).ConfigureAwait(false);
        }

        public async Task<ConciliacionAsistidaTablaDto> ObtenerSugerencias(
            int codempresa, string codctabco, int mes, int anio,
            int toleranciaDias, decimal toleranciaMonto)
        {
            // The amount is formatted with the invariant culture so that 1.5 travels as "1.5"
            // rather than "1,5" under a comma-decimal culture. A null codctabco becomes an empty,
            // escaped parameter instead of a null-reference failure.
            var url = string.Format("api/conciliacion-asistida/obtener-sugerencias" +
                "?codempresa={0}&codctabco={1}&mes={2}&anio={3}&toleranciaDias={4}&toleranciaMonto={5}",
                codempresa, Uri.EscapeDataString(codctabco ?? ""), mes, anio,
                toleranciaDias, toleranciaMonto.ToString(CultureInfo.InvariantCulture));

            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                // Any non-2xx status throws HttpRequestException here, so a GET never returns a
                // partial DTO on error.
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<ConciliacionAsistidaTablaDto>()
                    .ConfigureAwait(false);
                // A body of JSON null deserializes to null; the caller gets an empty DTO instead.
                return dto ?? new ConciliacionAsistidaTablaDto();
            }
        }

        public async Task<ConciliacionAsistidaTablaDto> ObtenerMovimientosPendientes(
            int codempresa, string codctabco, int mes, int anio, int toleranciaDias)
        {
            // Same pattern as ObtenerSugerencias but without the amount tolerance, so no
            // culture-sensitive value reaches the URL.
            var url = string.Format("api/conciliacion-asistida/obtener-movimientos-pendientes" +
                "?codempresa={0}&codctabco={1}&mes={2}&anio={3}&toleranciaDias={4}",
                codempresa, Uri.EscapeDataString(codctabco ?? ""), mes, anio, toleranciaDias);

            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<ConciliacionAsistidaTablaDto>()
                    .ConfigureAwait(false);
                return dto ?? new ConciliacionAsistidaTablaDto();
            }
        }

        public async Task<ConciliacionAsistidaResultDto> ConfirmarMatch(
            ConfirmarMatchInputDto input)
        {
            // Each reconciliation write below follows this shape: a null input becomes an empty
            // DTO of the matching type before posting.
            return await PostResult("api/conciliacion-asistida/confirmar-match",
                input ?? new ConfirmarMatchInputDto()).ConfigureAwait(false);
        }

        public async Task<ConciliacionAsistidaResultDto> ConfirmarMatchGrupo(
            ConfirmarMatchGrupoInputDto input)
        {
            return await PostResult("api/conciliacion-asistida/confirmar-match-grupo",
                input ?? new ConfirmarMatchGrupoInputDto()).ConfigureAwait(false);
        }

        public async Task<ConciliacionAsistidaResultDto> Desmatch(
            DesmatchInputDto input)
        {
            return await PostResult("api/conciliacion-asistida/desmatch",
                input ?? new DesmatchInputDto()).ConfigureAwait(false);
        }

        public async Task<ConciliacionAsistidaResultDto> IgnorarFila(
            IgnorarFilaInputDto input)
        {
            return await PostResult("api/conciliacion-asistida/ignorar-fila",
                input ?? new IgnorarFilaInputDto()).ConfigureAwait(false);
        }

        public async Task<ConciliacionAsistidaResultDto> CrearMovimientoDesdeExtracto(
            CrearMovDesdeExtractoInputDto input)
        {
            return await PostResult("api/conciliacion-asistida/crear-mov-desde-extracto",
                input ?? new CrearMovDesdeExtractoInputDto()).ConfigureAwait(false);
        }

        public async Task<CatalogoAjusteExtractoDto> ObtenerCatalogoAjuste(
            int codempresa, string codctabco, string operacion)
        {
            // Both string parameters are escaped, so spaces or ampersands in operacion cannot
            // break the query string.
            var url = string.Format("api/conciliacion-asistida/catalogo-ajuste" +
                "?codempresa={0}&codctabco={1}&operacion={2}",
                codempresa, Uri.EscapeDataString(codctabco ?? ""),
                Uri.EscapeDataString(operacion ?? ""));

            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<CatalogoAjusteExtractoDto>()
                    .ConfigureAwait(false);
                return dto ?? new CatalogoAjusteExtractoDto();
            }
        }

        public async Task<ConciliacionAsistidaResultDto> ContabilizarAjusteDesdeExtracto(
            ContabilizarAjusteExtractoInputDto input)
        {
            // The only write that posts through the client returned by
            // HttpFactory.GuardadoPara(_http) rather than through _http itself.
            return await PostResult("api/conciliacion-asistida/contabilizar-ajuste",
                input ?? new ContabilizarAjusteExtractoInputDto(),
                HttpFactory.GuardadoPara(_http)).ConfigureAwait(false);
        }

        public async Task<SaldoFinalExtractoDto> ObtenerSaldoFinalExtracto(
            int codempresa, string codctabco, int mes, int anio)
        {
            // The integer parameters are inserted as they are; only codctabco needs escaping.
            var url = string.Format(
                "api/conciliacion-asistida/obtener-saldo-final-extracto" +
                "?codempresa={0}&codctabco={1}&mes={2}&anio={3}",
                codempresa, Uri.EscapeDataString(codctabco ?? ""), mes, anio);

            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<SaldoFinalExtractoDto>()
                    .ConfigureAwait(false);
                return dto ?? new SaldoFinalExtractoDto();
            }
        }

        /// <summary>
        /// Escritura contra el servidor mediante el POST durable: los códigos
        /// 400, 404, 409, 410 y 422 se tratan como resultado de negocio y no
        /// como excepción, de modo que se devuelve un ConciliacionAsistidaResultDto
        /// para que la pantalla decida qué mostrar.
        /// </summary>
        private async Task<ConciliacionAsistidaResultDto> PostResult<T>(
            string url, T input, HttpClient http = null)
        {
            // A null http argument falls back to _http, which is why the optional parameter can
            // default to null.
            return await _durable.PostForResultAsync<ConciliacionAsistidaResultDto>(
                http ?? _http, url, input,
                new[] { 400, 404, 409, 410, 422 })
                .ConfigureAwait(false);
        }
    }
}
