/*
 * Calls the account reconciliation endpoints for one company and month: listing, per-account
 * detail, three state actions and classification. Each call returns the server's column/row table
 * as a DataTable. GET calls honour the caller's cancellation token; POST calls run without one.
 * Column types are inferred by scanning every row: numbers become decimal, booleans bool,
 * date-parsable strings DateTime, and any mix falls back to string. A 403 is reported with a fixed
 * permission message in place of the server's detail.
 */
using System;
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

public class DescuadreConciliacionCuentas
{
    /// <summary>
    /// Static, so every instance shares one client and its 10-minute timeout.
    /// </summary>
    private static readonly HttpClient _http = HttpFactory.CreateClientWithTimeout(TimeSpan.FromMinutes(10));

    public Task<DataTable> ListarAsync(int codempresa, int anio, int mes, CancellationToken ct)
        => GetTablaAsync($"api/descuadre-contable/conciliacion-cuentas?codempresa={codempresa}&anio={anio}&mes={mes}", ct);

    public Task<DataTable> DetalleAsync(int codempresa, int anio, int mes, string codcuenta, CancellationToken ct)
        => GetTablaAsync($"api/descuadre-contable/conciliacion-cuentas/detalle?codempresa={codempresa}&anio={anio}&mes={mes}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}", ct);

    public Task<DataTable> AccionAsync(int codempresa, int anio, int mes, string codcuenta, string accion, string? comentario)
    {
        // The action is trimmed and matched case-insensitively, so " conciliar " selects the
        // "conciliar" route. Null or any other text throws ArgumentException before a request is
        // made.
        var endpoint = (accion ?? "").Trim().ToUpperInvariant() switch
        {
            "CONCILIAR" => "conciliar",
            "REVISAR" => "revisar",
            "REABRIR" => "reabrir",
            _ => throw new ArgumentException("Accion no valida.", nameof(accion))
        };
        var input = new ConciliacionCuentaBalanceAccionInputDto
        {
            codempresa = codempresa,
            anio = anio,
            mes = mes,
            codcuenta = codcuenta,
            accion = accion,
            comentario = comentario
        };
        return PostTablaAsync($"api/descuadre-contable/conciliacion-cuentas/{endpoint}", input);
    }

    public Task<DataTable> ClasificarAsync(int codempresa, string codcuenta, string? grupo)
        => PostTablaAsync("api/descuadre-contable/conciliacion-cuentas/clasificar",
            new ConciliacionCuentaBalanceClasificarInputDto
            {
                codempresa = codempresa,
                codcuenta = codcuenta,
                grupo = grupo
            });

    private static async Task<DataTable> GetTablaAsync(string url, CancellationToken ct)
    {
        using var resp = await _http.GetAsync(url, ct).ConfigureAwait(false);
        return await LeerAsync(resp, ct).ConfigureAwait(false);
    }

    private static async Task<DataTable> PostTablaAsync<T>(string url, T input)
    {
        using var resp = await _http.PostAsJsonAsync(url, input).ConfigureAwait(false);
        // POST calls cannot be cancelled by the caller.
        return await LeerAsync(resp, CancellationToken.None).ConfigureAwait(false);
    }

    private static async Task<DataTable> LeerAsync(HttpResponseMessage resp, CancellationToken ct)
    {
        if (!resp.IsSuccessStatusCode)
        {
            var detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            // A 403 replaces whatever detail the server sent.
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                detalle = "No tiene permiso para esta accion (perfil contable requerido).";
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle)
                ? $"El servidor rechazo la operacion ({(int)resp.StatusCode})." : detalle);
        }
        // A JSON null body becomes an empty DTO and so an empty table.
        var dto = await resp.Content.ReadFromJsonAsync<DescuadreContableTablaDto>(ct).ConfigureAwait(false)
                  ?? new DescuadreContableTablaDto();
        return ATabla(dto);
    }

    private static DataTable ATabla(DescuadreContableTablaDto dto)
    {
        var t = new DataTable();
        if (dto?.Columnas is null) return t;
        // If the row list is null or not a list of lists, the table keeps its typed columns and
        // has no rows.
        var filas = dto.Filas as System.Collections.Generic.List<System.Collections.Generic.List<object?>>;
        for (int i = 0; i < dto.Columnas.Count; i++)
            t.Columns.Add(dto.Columnas[i], TipoColumna(dto, i));
        if (filas is null) return t;
        // A row shorter than the column list leaves its remaining cells DBNull, and extra cells
        // are ignored.
        foreach (var fila in filas)
        {
            var row = t.NewRow();
            for (int i = 0; i < dto.Columnas.Count && i < fila.Count; i++)
                row[i] = Valor(fila[i], t.Columns[i].DataType);
            t.Rows.Add(row);
        }
        return t;
    }

    /// <summary>
    /// Null and missing cells are skipped. The first non-null cell that is not a JsonElement makes
    /// the column object. Otherwise each cell's kind must match the first one seen. For example,
    /// 1.5, null, 2 gives decimal; 1.5 and "x" gives string; an all-null column gives string.
    /// </summary>
    private static Type TipoColumna(DescuadreContableTablaDto dto, int col)
    {
        Type? tipo = null;
        if (dto.Filas is null) return typeof(string);
        foreach (var f in (System.Collections.Generic.List<System.Collections.Generic.List<object?>>)dto.Filas)
        {
            if (col >= f.Count || f[col] is null) continue;
            if (f[col] is not JsonElement je) return typeof(object);
            Type actual;
            switch (je.ValueKind)
            {
                case JsonValueKind.Null:
                    continue;
                case JsonValueKind.Number:
                    actual = typeof(decimal);
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    actual = typeof(bool);
                    break;
                case JsonValueKind.String:
                    // A string counts as DateTime only if JsonElement.TryGetDateTime parses it.
                    // One non-date string among dates makes the kinds differ, so the column
                    // becomes string.
                    actual = je.TryGetDateTime(out _) ? typeof(DateTime) : typeof(string);
                    break;
                default:
                    actual = typeof(string);
                    break;
            }
            if (tipo is null)
                tipo = actual;
            else if (tipo != actual)
                return typeof(string);
        }
        return tipo ?? typeof(string);
    }

    /// <summary>
    /// Converts one cell to fit its column: JSON null and C# null become DBNull, and numbers become
    /// decimal when they fit, else raw text.
    /// </summary>
    private static object Valor(object? v, Type tipo)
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
                case JsonValueKind.String:
                    // A string is parsed as a date only in a DateTime column; in any other column
                    // it stays text.
                    return tipo == typeof(DateTime) && je.TryGetDateTime(out var fecha)
                        ? fecha
                        : je.GetString()!;
                default: return je.GetRawText();
            }
        }
        // Cells that are not JsonElement are converted to the column type with the invariant
        // culture.
        return Convert.ChangeType(v, tipo, CultureInfo.InvariantCulture);
    }
}
