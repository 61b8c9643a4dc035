/*
 * Fetches the accounting mismatch alerts of a company over a date range and turns the server's
 * column/row table into a DataTable. The request goes through a shared client with a 30-minute
 * timeout and honours the caller's cancellation token. A non-success status raises
 * InvalidOperationException carrying the server's detail, or the status code when there is none.
 * Every column is typed object, and each cell is converted from its JSON form to a plain value.
 */
using System;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

public class DescuadreAlertasRango
{
    /// <summary>
    /// Static, so every instance shares one client and its 30-minute timeout.
    /// </summary>
    private static readonly HttpClient _http = HttpFactory.CreateClientWithTimeout(TimeSpan.FromMinutes(30));

    public async Task<DataTable> ListarAsync(int codempresa, DateTime desde, DateTime hasta, bool incluirCapas, CancellationToken ct)
    {
        // Dates are sent as invariant yyyy-MM-dd, so any time of day is dropped; the flag is sent
        // as lowercase true or false.
        var url = $"api/descuadre-contable/alertas-contables-rango?codempresa={codempresa}"
                + $"&desde={desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&hasta={hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&incluirCapas={(incluirCapas ? "true" : "false")}";
        using var resp = await _http.GetAsync(url, ct).ConfigureAwait(false);
        if (!resp.IsSuccessStatusCode)
        {
            var detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle)
                ? $"La revision no se pudo completar ({(int)resp.StatusCode})." : detalle);
        }
        // A JSON null body becomes an empty DTO and so an empty table.
        var dto = await resp.Content.ReadFromJsonAsync<DescuadreContableTablaDto>(ct).ConfigureAwait(false) ?? new DescuadreContableTablaDto();
        return ATabla(dto);
    }

    /// <summary>
    /// Columns are all typeof(object). A row shorter than the column list leaves its remaining
    /// cells DBNull, and extra cells beyond the column count are ignored.
    /// </summary>
    private static DataTable ATabla(DescuadreContableTablaDto dto)
    {
        var t = new DataTable();
        if (dto?.Columnas is null) return t;
        foreach (var c in dto.Columnas) t.Columns.Add(c, typeof(object));
        // With a null row list, the table keeps its columns and has no rows.
        if ((System.Collections.Generic.List<System.Collections.Generic.List<object?>>)dto.Filas is null) return t;
        foreach (var fila in (System.Collections.Generic.List<System.Collections.Generic.List<object?>>)dto.Filas)
        {
            var row = t.NewRow();
            for (int i = 0; i < dto.Columnas.Count && i < fila.Count; i++)
                row[i] = Valor(fila[i]);
            t.Rows.Add(row);
        }
        return t;
    }

    /// <summary>
    /// JSON null and C# null both become DBNull. A number becomes decimal when it fits, else its
    /// raw text. Strings stay strings, and arrays or objects become raw JSON text. Values that are
    /// not JsonElement pass through as they are.
    /// </summary>
    private static object Valor(object? v)
    {
        if (v is null) return DBNull.Value;
        if (v is JsonElement je)
        {
            switch (je.ValueKind)
            {
                case JsonValueKind.Null: return DBNull.Value;
                case JsonValueKind.Number: return je.TryGetDecimal(out var d) ? d : (object)je.GetRawText();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.String: return je.GetString()!;
                default: return je.GetRawText();
            }
        }
        return v;
    }
}
