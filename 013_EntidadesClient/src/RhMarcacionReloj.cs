/*
 * Fetches a month of time-clock punches from the clock server over HTTP and hands them to one of
 * two import services: the staging service, or the origin service. It also turns those services'
 * previews into DataTables for grids. Each fetch checks HttpFactoryReloj.TokenVigente first, then
 * builds a first-to-last-day range, GETs a JSON export, deserializes it with the shared
 * case-insensitive options, and wraps the items in an input DTO for the ServiceLocator service.
 * Exclusion and promotion act on the staging data after it has been loaded. The synchronous
 * methods block on the async ones or on the service tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhMarcacionReloj
    {
        /// <summary>
        /// Shared by every deserialization in the class; case-insensitive matching lets JSON
        /// property names bind to DTO properties that differ only in letter case.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOpts = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Pure delegation: same arguments, same result and same exceptions as TraerAStagingAsync.
        /// </summary>
        public async Task<RhMarcacionImportResultDto> TraerAStagingLegacyAsync(int codempresa, int mes, int anio)
            => await TraerAStagingAsync(codempresa, mes, anio).ConfigureAwait(false);
        /// <summary>
        /// Preview sobre el staging del reloj.
        /// </summary>
        public async Task<DataTable> ObtenerPreviewAsync(int codempresa, int mes, int anio)
        {
            // The service result may be null; that case is handled after the schema is built.
            var items = await ServiceLocator.RhMarcacionImport
                        .ObtenerPreview(codempresa, mes, anio)
                        .ConfigureAwait(false);

            // Rows are added positionally below, so these nine columns must keep the same order as
            // the values passed to dt.Rows.Add.
            var dt = new DataTable();
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("Empleado", typeof(string));
            dt.Columns.AddDedup("Pin", typeof(string));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Entrada", typeof(DateTime));
            dt.Columns.AddDedup("Salida", typeof(DateTime));
            dt.Columns.AddDedup("Marcaciones", typeof(int));
            dt.Columns.AddDedup("Mapeado", typeof(bool));
            dt.Columns.AddDedup("Anomalia", typeof(string));

            // A null result is treated as empty, giving a table that has all columns but no rows.
            if (items == null) items = new List<RhMarcacionPreviewItemDto>();
            foreach (var it in items)
            {
                // Null strings become "", while a missing entrada or salida becomes DBNull.Value,
                // the DataTable form of an empty cell, since the typed DateTime columns cannot
                // take an empty string.
                dt.Rows.Add(
                    it.codempleado ?? "",
                    it.empleado ?? "",
                    it.PinEnReloj ?? "",
                    it.fecha,
                    it.entrada.HasValue ? (object)it.entrada.Value : DBNull.Value,
                    it.salida.HasValue ? (object)it.salida.Value : DBNull.Value,
                    it.nMarc,
                    it.mapeado,
                    it.anomalia ?? "");
            }
            return dt;
        }

        /// <summary>
        /// Toggle de exclusión de un (pin, fecha) del staging del reloj.
        /// </summary>
        public async Task ExcluirDiaAsync(int codempresa, int mes, int anio, string pin, DateTime fecha, bool excluir)
        {
            // Forwards the toggle unchanged: excluir true excludes the (pin, fecha) day from
            // staging, false re-includes it.
            await ServiceLocator.RhMarcacionImport
                    .ExcluirDia(codempresa, mes, anio, pin, fecha, excluir)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Promueve el staging a las marcaciones finales de la empresa.
        /// </summary>
        public async Task<RhMarcacionImportResultDto> PromoverAsync(int codempresa, int mes, int anio)
        {
            // Returns the service's promotion result as is.
            return await ServiceLocator.RhMarcacionImport
                .Promover(codempresa, mes, anio)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Trae las marcaciones del mes desde el servidor del reloj y las baja en el staging.
        /// </summary>
        public async Task<RhMarcacionImportResultDto> TraerAStagingAsync(int codempresa, int mes, int anio)
        {
            // The guard runs before any network call, so an absent or expired token fails fast
            // with InvalidOperationException.
            if (!HttpFactoryReloj.TokenVigente)
                throw new InvalidOperationException(
                    "No hay sesion vigente con el reloj (token ausente o expirado). " +
                    "Reabra la sesion para reconectar.");

            // An out-of-range mes (0 or 13) makes this constructor throw
            // ArgumentOutOfRangeException before any request is sent.
            var ini = new DateTime(anio, mes, 1);
            // The last day of the month is found as the first of next month minus one day, so
            // month lengths need no table: for mes = 2 in a leap year, fin is February 29, and for
            // mes = 4 it is April 30.
            var fin = ini.AddMonths(1).AddDays(-1);
            // The dates are formatted through FormattableString.Invariant as yyyy-MM-dd, so the
            // query text does not depend on the current culture's date format.
            var relative = $"api/marcaciones/export?codempresa={codempresa}" +
                           FormattableString.Invariant($"&fechaIni={ini:yyyy-MM-dd}&fechaFin={fin:yyyy-MM-dd}");

            List<RhMarcacionImportItemDto> items;
            // The using block disposes the response only after the body has been read into a
            // string.
            using (var resp = await HttpFactoryReloj.Instance.GetAsync(relative).ConfigureAwait(false))
            {
                // Any non-success status throws HttpRequestException here, so nothing is sent to
                // staging.
                resp.EnsureSuccessStatusCode();
                var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A JSON body of null yields an empty list rather than null; malformed JSON throws
                // JsonException.
                items = JsonSerializer.Deserialize<List<RhMarcacionImportItemDto>>(body, _jsonOpts)
                        ?? new List<RhMarcacionImportItemDto>();
            }

            // The period is sent along with the items so the staging service can place them under
            // codempresa, mes and anio.
            var input = new RhMarcacionImportInputDto
            {
                codempresa = codempresa,
                mes = mes,
                anio = anio,
                Items = items
            };

            return await ServiceLocator.RhMarcacionImport
                        .ImportarAStaging(input)
                        .ConfigureAwait(false);
        }

        /// <summary>
        /// Wrapper sincrono (bloqueante) para llamar desde code-behind.
        /// </summary>
        public RhMarcacionImportResultDto TraerAStaging(int codempresa, int mes, int anio)
        {
            // Blocks the calling thread until the whole fetch and import finish; the awaits inside
            // TraerAStagingAsync use ConfigureAwait(false), so its own continuations do not need
            // the blocked caller's context.
            return TraerAStagingAsync(codempresa, mes, anio).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Trae el export del reloj y lo registra en la tabla origen.
        /// Si <paramref name="promoverAutomatico"/> es true, se solicita además la promoción
        /// a las marcaciones finales.
        /// </summary>
        public async Task<RhMarcacionOrigenImportResultDto> TraerAOrigenAsync(
            int codempresaImporta, int mes, int anio, bool promoverAutomatico = true)
        {
            // Same token guard as the staging path, checked before building the request.
            if (!HttpFactoryReloj.TokenVigente)
                throw new InvalidOperationException(
                    "No hay sesion vigente con el reloj (token ausente o expirado). " +
                    "Reabra la sesion para reconectar.");

            // Aquí usamos el codempresaImporta como filtro al servidor.
            var ini = new DateTime(anio, mes, 1);
            // Same month range rule as TraerAStagingAsync.
            var fin = ini.AddMonths(1).AddDays(-1);

            // 1) Export de marcaciones crudas del mes.
            var feedUrl = $"api/marcaciones/export?codempresa={codempresaImporta}" +
                          FormattableString.Invariant($"&fechaIni={ini:yyyy-MM-dd}&fechaFin={fin:yyyy-MM-dd}");

            List<RhMarcacionImportItemDto> items;
            // Fetch and parse match the staging path: a failed status throws, and a null body
            // becomes an empty list.
            using (var resp = await HttpFactoryReloj.Instance.GetAsync(feedUrl).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                items = JsonSerializer.Deserialize<List<RhMarcacionImportItemDto>>(body, _jsonOpts)
                        ?? new List<RhMarcacionImportItemDto>();
            }

            // Unlike the staging input, no mes or anio is sent; the flag tells the origin service
            // whether to promote after registering the items.
            var input = new RhMarcacionOrigenImportInputDto
            {
                codempresaImporta = codempresaImporta,
                promoverAutomatico = promoverAutomatico,
                Items = items
            };

            // The origin service's result is returned unchanged.
            return await ServiceLocator.RhMarcacionOrigen
                        .ImportarAOrigen(input)
                        .ConfigureAwait(false);
        }

        /// <summary>Wrapper sincrono para llamar desde code-behind.</summary>
        public RhMarcacionOrigenImportResultDto TraerAOrigen(
            int codempresaImporta, int mes, int anio, bool promoverAutomatico = true)
        {
            // Blocking wrapper that keeps the same default, so callers that omit the flag also
            // request promotion.
            return TraerAOrigenAsync(codempresaImporta, mes, anio, promoverAutomatico)
                        .GetAwaiter().GetResult();
        }

        /// <summary>Preview sobre la tabla origen en formato DataTable para el grid.</summary>
        public async Task<DataTable> ObtenerPreviewOrigenAsync(int codempresa, int mes, int anio)
        {
            // The service call starts here and is awaited on the next line.
            var api = ServiceLocator.RhMarcacionOrigen.ObtenerPreview(codempresa, mes, anio);
            var pv = await api.ConfigureAwait(false);

            var dt = new DataTable();
            // Here cells are set by column name, so reordering these columns changes only the grid
            // display, not the mapping.
            dt.Columns.AddDedup("id", typeof(long));
            dt.Columns.AddDedup("Pin", typeof(string));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Empresa", typeof(string));
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("Empleado", typeof(string));
            dt.Columns.AddDedup("Estado", typeof(string));
            dt.Columns.AddDedup("Detalle", typeof(string));
            dt.Columns.AddDedup("Promovida", typeof(bool));
            dt.Columns.AddDedup("Serial", typeof(string));

            foreach (var d in pv.detalle)
            {
                var row = dt.NewRow();
                row["id"] = d.id;
                row["Pin"] = d.pin ?? "";
                row["Fecha"] = d.fechaHora;
                // A null empresaDestino means the punch has no resolved destination company and is
                // shown as "(sin resolver)".
                row["Empresa"] = d.empresaDestino?.ToString() ?? "(sin resolver)";
                row["codempleado"] = d.empleado ?? "";
                row["Empleado"] = d.nombreEmpleado ?? "";
                row["Estado"] = d.estado ?? "";
                row["Detalle"] = d.mensaje ?? "";
                // promovida is numeric; any nonzero value shows as true.
                row["Promovida"] = d.promovida != 0;
                row["Serial"] = d.serial ?? "";
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Blocks until the async origin preview is built.
        /// </summary>
        public DataTable ObtenerPreviewOrigen(int codempresa, int mes, int anio)
            => ObtenerPreviewOrigenAsync(codempresa, mes, anio).GetAwaiter().GetResult();

        /// <summary>
        /// Requests the same preview as ObtenerPreviewOrigenAsync but returns only its resumen,
        /// discarding the detail rows.
        /// </summary>
        public async Task<RhMarcacionOrigenResumenDto> ObtenerResumenOrigenAsync(int codempresa, int mes, int anio)
        {
            var pv = await ServiceLocator.RhMarcacionOrigen
                .ObtenerPreview(codempresa, mes, anio)
                .ConfigureAwait(false);
            return pv.resumen;
        }

        /// <summary>
        /// Blocking twin of ObtenerPreviewAsync with an identical column schema and row mapping; a
        /// change to one should be mirrored in the other.
        /// </summary>
        public DataTable ObtenerPreview(int codempresa, int mes, int anio)
        {
            var items = ServiceLocator.RhMarcacionImport.ObtenerPreview(codempresa, mes, anio).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("Empleado", typeof(string));
            dt.Columns.AddDedup("Pin", typeof(string));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Entrada", typeof(DateTime));
            dt.Columns.AddDedup("Salida", typeof(DateTime));
            dt.Columns.AddDedup("Marcaciones", typeof(int));
            dt.Columns.AddDedup("Mapeado", typeof(bool));
            dt.Columns.AddDedup("Anomalia", typeof(string));
            if (items == null)
                items = new List<RhMarcacionPreviewItemDto>();
            foreach (var it in items)
            {
                dt.Rows.Add(
                    it.codempleado ?? "",
                    it.empleado ?? "",
                    it.PinEnReloj ?? "",
                    it.fecha,
                    it.entrada.HasValue ? (object)it.entrada.Value : DBNull.Value,
                    it.salida.HasValue ? (object)it.salida.Value : DBNull.Value,
                    it.nMarc,
                    it.mapeado,
                    it.anomalia ?? "");
            }
            return dt;
        }

        /// <summary>
        /// Blocking form of ExcluirDiaAsync, calling the service directly.
        /// </summary>
        public void ExcluirDia(int codempresa, int mes, int anio, string pin, DateTime fecha, bool excluir)
            => ServiceLocator.RhMarcacionImport.ExcluirDia(codempresa, mes, anio, pin, fecha, excluir).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of PromoverAsync, calling the service directly.
        /// </summary>
        public RhMarcacionImportResultDto Promover(int codempresa, int mes, int anio)
            => ServiceLocator.RhMarcacionImport.Promover(codempresa, mes, anio).GetAwaiter().GetResult();

        // Consulta de PINes existentes en el reloj para un rango de fechas
        public async Task<List<PinMarcacionPeriodoItem>> ObtenerPinesPeriodoAsync(DateTime fechaIni, DateTime fechaFin)
        {
            // Same token guard as the export methods.
            if (!HttpFactoryReloj.TokenVigente)
                throw new InvalidOperationException(
                    "No hay sesion vigente con el reloj (token ausente o expirado). " +
                    "Reabra la sesion para reconectar.");

            // The range is sent exactly as given, not widened to whole months, and no company
            // filter is added.
            var relative = FormattableString.Invariant($"api/marcaciones/pines-periodo?fechaIni={fechaIni:yyyy-MM-dd}&fechaFin={fechaFin:yyyy-MM-dd}");

            using (var resp = await HttpFactoryReloj.Instance.GetAsync(relative).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A null JSON body becomes an empty list.
                return JsonSerializer.Deserialize<List<PinMarcacionPeriodoItem>>(body, _jsonOpts)
                       ?? new List<PinMarcacionPeriodoItem>();
            }
        }
    }

    /// <summary>
    /// PIN que tiene marcaciones en el reloj, con el rango de días donde aparece.
    /// </summary>
    public class PinMarcacionPeriodoItem
    {
        /// <summary>
        /// Filled from the pines-periodo response through the shared case-insensitive options.
        /// </summary>
        public string PinEnReloj { get; set; }
        public DateTime PrimeraMarcacion { get; set; }
        public DateTime UltimaMarcacion { get; set; }
        public int Marcaciones { get; set; }
        public int DiasMarcados { get; set; }
    }
}
