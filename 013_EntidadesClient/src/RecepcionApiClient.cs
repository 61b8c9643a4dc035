/*
 * Implements IRecepcionService over HTTP against the api/recepcion routes: reads are GET requests
 * with values in the query string and JSON replies, while agregar and modificar POST the DTO as
 * JSON and throw on a non-success status. Deleting, voiding and the atomic save go through an
 * InventoryDurableHttpPostClient; the atomic save uses a second HttpClient, and the same durable
 * client later confirms or recovers that save by its route. InventoryClientActions builds the
 * action DTOs for delete and void. LegacyPaginadoFilterParser pulls typed filter values out of
 * SQL-style WHERE text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación RecepcionApiClient: cliente HTTP de IRecepcionService.
    /// </summary>
    public class RecepcionApiClient : IRecepcionService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Client used only by AgregarRecepcionAtomica.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// One instance serves delete, void, atomic save, confirmation and recovery, so
        /// confirmation and recovery act on the same durable client that posted the save.
        /// </summary>
        private readonly InventoryDurableHttpPostClient _durable;

        /// <summary>
        /// Posted through the client HttpFactory.GuardadoPara returns for _http rather than through
        /// _http directly.
        /// </summary>
        public Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input)
            => _durable.PostAsync<InventoryMutationResultDto>(
                HttpFactory.GuardadoPara(_http),
                "api/recepcion/eliminar-atomico",
                input);

        public Task<InventoryMutationResultDto> AnularAtomicoAsync(InventoryDocumentActionDto input)
            => _durable.PostAsync<InventoryMutationResultDto>(
                HttpFactory.GuardadoPara(_http),
                "api/recepcion/anular-atomico",
                input);

        /// <summary>
        /// When a client is passed it is used for both ordinary and atomic requests; when none is
        /// passed, they fall back to HttpFactory.Instance and HttpFactory.LongInstance
        /// respectively.
        /// </summary>
        public RecepcionApiClient(HttpClient http = null, InventoryDurableHttpPostClient durable = null)
            : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, durable) { }

        /// <summary>
        /// Both clients are required here and null throws ArgumentNullException; a missing durable
        /// client is replaced by a new one.
        /// </summary>
        public RecepcionApiClient(
            HttpClient http,
            HttpClient atomicHttp,
            InventoryDurableHttpPostClient durable = null)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? new InventoryDurableHttpPostClient();
        }

        /// <summary>
        /// Returns null for 404 and 400 instead of throwing, so a missing or rejected key reads as
        /// no record; any other non-success status throws HttpRequestException from
        /// EnsureSuccessStatusCode.
        /// </summary>
        public async Task<RecepcionDto> Top1Async(int codrecepcion, int codempresa)
        {
            var response = await _http.GetAsync($"api/recepcion/top1?codrecepcion={codrecepcion}&codempresa={codempresa}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound || response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<RecepcionDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, so this and the other GET lookups
        /// report a failed request as an exception rather than a default value.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>($"api/recepcion/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/recepcion/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            // The criterion is escaped so characters such as & stay inside the value, for example
            // "a&b" is sent as a%26b; a null criterion is sent as an empty string.
            var q = Uri.EscapeDataString(criterio ?? "");
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/recepcion/obtener-todos-criterio?criterio={q}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosCriterio2Async(string criterio, int codempresa)
        {
            var q = Uri.EscapeDataString(criterio ?? "");
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/recepcion/obtener-todos-criterio2?criterio={q}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/recepcion/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
        }

        public async Task<RecepcionPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            // Both filter fragments travel escaped in the query string, null ones as empty values.
            var url = $"api/recepcion/obtener-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}&strsql2={Uri.EscapeDataString(strsql2 ?? "")}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            return await _http.GetFromJsonAsync<RecepcionPaginadoBusquedaResultDto>(url).ConfigureAwait(false);
        }

        public async Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/recepcion/existe-orden-relacionado?codorden={codorden}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/recepcion/existe-requisicion-relacionado?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int codrecepcion, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/recepcion/existe?codrecepcion={codrecepcion}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AgregarAsync(RecepcionDto input)
        {
            // Plain POST with no durable handling.
            var response = await _http.PostAsJsonAsync("api/recepcion/agregar", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>($"api/recepcion/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<RecepcionPosicionDto> ObtenerPosicionAsync(int codrecepcion, int codempresa, int registrospagina)
        {
            return await _http.GetFromJsonAsync<RecepcionPosicionDto>($"api/recepcion/obtener-posicion?codrecepcion={codrecepcion}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
        }

        public async Task ModificarAsync(RecepcionDto input)
        {
            var response = await _http.PostAsJsonAsync("api/recepcion/modificar", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codrecepcion, int codempresa)
        {
            // Wraps the key in an action DTO with motive "ELIMINAR" and posts it through the
            // durable client; the mutation result is awaited but discarded, so callers get no
            // result back.
            await EliminarAtomicoAsync(InventoryClientActions.Create(
                codrecepcion, codempresa, "ELIMINAR")).ConfigureAwait(false);
        }

        public async Task AnularRecepcionAsync(int codrecepcion, int codempresa)
        {
            // Same pattern as EliminarAsync, with motive "ANULAR" and the anular-atomico route.
            await AnularAtomicoAsync(InventoryClientActions.Create(
                codrecepcion, codempresa, "ANULAR")).ConfigureAwait(false);
        }

        public async Task<RecepcionAtomicoResultDto> AgregarRecepcionAtomica(RecepcionAtomicoInputDto input)
        {
            // A null input is replaced by an empty DTO before posting, and the request goes
            // through _atomicHttp rather than _http.
            return await _durable.PostForConfirmedResultAsync<RecepcionAtomicoResultDto>(
                _atomicHttp,
                "api/recepcion/guardar-atomico",
                input ?? new RecepcionAtomicoInputDto()).ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionAtomica(string idempotencyKey)
        {
            // Passes the idempotency key to the durable client and returns its answer unchanged.
            return _durable.MarkApplied(idempotencyKey);
        }

        public bool TryRecuperarGuardadoAtomico(int codempresa, out RecepcionAtomicoInputDto input)
        {
            // The route string must match the one AgregarRecepcionAtomica posts to, since the
            // lookup is by route; only a payload whose Codempresa equals codempresa qualifies.
            return _durable.TryGetResumablePayload(
                "api/recepcion/guardar-atomico",
                value => value.Codempresa == codempresa,
                out input);
        }
    }

    internal static class InventoryClientActions
    {
        /// <summary>
        /// Stamps the action with the operating-system user name and machine name of the calling
        /// process and stores the action word in Motivo.
        /// </summary>
        internal static InventoryDocumentActionDto Create(int number, int company, string action)
        {
            return new InventoryDocumentActionDto
            {
                Numero = number,
                Codempresa = company,
                Usuario = Environment.UserName,
                Pc = Environment.MachineName,
                Motivo = action
            };
        }
    }
    /// <summary>
    /// Reads legacy WHERE text and extracts a record code, one exact date, a date range and one
    /// LIKE text, returning them as typed values in Result.
    /// </summary>
    internal static class LegacyPaginadoFilterParser
    {
        public static Result Parse(string strsql, string strsql2, string codigoColumna, string fechaColumna)
        {
            // strsql wins when it has text; strsql2 is used only when strsql is null or blank.
            var query = !string.IsNullOrWhiteSpace(strsql) ? strsql : strsql2;
            // Blank text or a no-op filter such as "1=1" or "1 = 1 AND" returns an empty Result
            // instead of throwing.
            if (string.IsNullOrWhiteSpace(query)
                || Regex.IsMatch(query, @"^\s*1\s*=\s*1\s*(and)?\s*$", RegexOptions.IgnoreCase))
                return new Result();

            int? codigo = null;
            // Takes the first "column = digits" match; the leading word boundary lets a qualified
            // name match. Example: with codigoColumna "codrecepcion", "r.codrecepcion = 15" yields
            // 15, while digits too large for int fail TryParse and leave codigo null.
            var match = Regex.Match(query,
                @"\b" + Regex.Escape(codigoColumna) + @"\s*=\s*(?<value>\d+)",
                RegexOptions.IgnoreCase);
            if (match.Success
                && int.TryParse(match.Groups["value"].Value, out var parsedCodigo))
                codigo = parsedCodigo;

            DateTime? fecha = null;
            // Matches exactly eight digits between single or doubled quotes and keeps them only if
            // they form a valid yyyyMMdd date; an impossible month or day leaves fecha null.
            var fechaMatch = Regex.Match(query,
                @"\b" + Regex.Escape(fechaColumna) + @"\s*=\s*'{1,2}(?<value>\d{8})'{1,2}",
                RegexOptions.IgnoreCase);
            if (fechaMatch.Success
                && DateTime.TryParseExact(fechaMatch.Groups["value"].Value, "yyyyMMdd",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedFecha))
                fecha = parsedFecha;

            DateTime? fechaDesde = null;
            DateTime? fechaHasta = null;
            // BETWEEN bounds are parsed independently with DateTime.TryParse under the current
            // culture and cut to midnight with Date, so one unparsable bound leaves only that side
            // null.
            var rangoMatch = Regex.Match(query,
                @"\b" + Regex.Escape(fechaColumna)
                + @"\s+between\s+'{1,2}(?<from>[^']+)'{1,2}\s+and\s+'{1,2}(?<to>[^']+)'{1,2}",
                RegexOptions.IgnoreCase);
            if (rangoMatch.Success)
            {
                if (DateTime.TryParse(rangoMatch.Groups["from"].Value, out var parsedDesde))
                    fechaDesde = parsedDesde.Date;
                if (DateTime.TryParse(rangoMatch.Groups["to"].Value, out var parsedHasta))
                    fechaHasta = parsedHasta.Date;
            }

            var criterio = string.Empty;
            var valores = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Collects every LIKE value, trims spaces and surrounding % signs, and skips blanks.
            // Example: LIKE '%abc%' gives abc, and '%%' is dropped.
            foreach (Match value in Regex.Matches(query, @"\bLIKE\s*'{1,2}(?<value>[^']*)'{1,2}", RegexOptions.IgnoreCase))
            {
                var normalized = value.Groups["value"].Value.Replace("''", "'").Trim().Trim('%');
                if (!string.IsNullOrWhiteSpace(normalized))
                    valores.Add(normalized);
            }

            // The set ignores case, so '%abc%' and '%ABC%' count once; two different texts are
            // rejected rather than one being chosen.
            if (valores.Count > 1)
                throw new ArgumentException("El filtro legacy contiene criterios incompatibles.", nameof(strsql));

            // With at most one value left, this copies it into criterio or leaves it empty.
            foreach (var value in valores)
                criterio = value;

            // Non-blank text from which nothing was recognized throws instead of yielding an empty
            // Result.
            if (codigo == null && fecha == null && fechaDesde == null && fechaHasta == null
                && string.IsNullOrWhiteSpace(criterio))
                throw new ArgumentException("Filtro de busqueda legacy no reconocido.", nameof(strsql));

            return new Result
            {
                Codigo = codigo,
                Fecha = fecha,
                FechaDesde = fechaDesde,
                FechaHasta = fechaHasta,
                Criterio = criterio
            };
        }

        /// <summary>
        /// Returns the trimmed text of the first "column = 'value'" match, or "" when there is
        /// none; a null source is searched as "".
        /// </summary>
        internal static string ReadStringEquality(string source, string column)
        {
            var match = Regex.Match(source ?? "",
                @"\b" + Regex.Escape(column) + @"\s*=\s*'{1,2}(?<value>[^']*)'{1,2}",
                RegexOptions.IgnoreCase);
            return match.Success
                ? match.Groups["value"].Value.Replace("''", "'").Trim()
                : string.Empty;
        }

        /// <summary>
        /// Returns the first "column = digits" value, or null when absent or when the digits
        /// overflow int.
        /// </summary>
        internal static int? ReadIntEquality(string source, string column)
        {
            var match = Regex.Match(source ?? "",
                @"\b" + Regex.Escape(column) + @"\s*=\s*(?<value>\d+)",
                RegexOptions.IgnoreCase);
            return match.Success && int.TryParse(match.Groups["value"].Value, out var value)
                ? value
                : default(int?);
        }

        /// <summary>
        /// Parsed filter values; a null property means that filter was not found, and Criterio is
        /// "" when no LIKE text was found.
        /// </summary>
        internal sealed class Result
        {
            public int? Codigo { get; set; }
            public DateTime? Fecha { get; set; }
            public DateTime? FechaDesde { get; set; }
            public DateTime? FechaHasta { get; set; }
            public string Criterio { get; set; } = string.Empty;
        }
    }
}
