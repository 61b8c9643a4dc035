/*
 * Holds the settings that describe how a bank statement file is laid out, loads and saves them
 * through ServiceLocator.ExtractoBancoPlantilla, and turns the service's table lookups into
 * DataTables. An instance is filled either by the blocking constructor or by CreateAsync. Both
 * fetch by template code and ExtractoContext.CodEmpresa, then copy the DTO in with defaults for
 * missing values. GuardarAsync and AnularAsync send the current state back, and each synchronous
 * method blocks on its async counterpart. Single-character settings travel as strings in the DTO
 * and are cut to their first character on load.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client;

/// <summary>
/// Plantilla para importar extractos bancarios.
/// </summary>
public class ExtractoBancoPlantilla
{
    /// <summary>
    /// Codes stored in tipobanco; TIPO_OTROS is the default, both here and when the stored value is
    /// empty.
    /// </summary>
    public const char TIPO_PICHINCHA = 'P';
    public const char TIPO_PACIFICO  = 'B';
    public const char TIPO_OTROS     = 'O';

    /// <summary>
    /// Codes stored in modomonto; MODO_SIGNO is the default, both here and when the stored value is
    /// empty.
    /// </summary>
    public const char MODO_SIGNO      = 'S';
    public const char MODO_DEB_CRED   = 'D';
    public const char MODO_TIPO_MONTO = 'T';

    /// <summary>
    /// Stays 0 when no template was loaded or found; GuardarAsync overwrites it with the returned
    /// code, and AnularAsync does nothing while it is 0.
    /// </summary>
    public int  codplantilla     { get; set; }
    /// <summary>
    /// A value of 0 means not set, and GuardarAsync and AnularAsync then fall back to
    /// ExtractoContext.CodEmpresa.
    /// </summary>
    public int  codempresa       { get; set; }
    public string codctabco      { get; set; } = "";
    public char tipobanco        { get; set; } = TIPO_OTROS;
    public string nombre         { get; set; } = "";
    public string formatoarch    { get; set; } = "CSV";
    public char delimitador      { get; set; } = ',';
    public string encoding       { get; set; } = "UTF8";
    public int  filaencab        { get; set; } = 1;
    public int  omitirinicio     { get; set; } = 0;
    public int  omitirfinal      { get; set; } = 0;
    public int  colfecha         { get; set; } = 0;
    public string formatofecha   { get; set; } = "dd/MM/yyyy";
    public int  coldocumento     { get; set; } = 0;
    public int  coldescripcion   { get; set; } = 0;
    public char modomonto        { get; set; } = MODO_SIGNO;
    public int  colmonto         { get; set; } = 0;
    public int  coldebito        { get; set; } = 0;
    public int  colcredito       { get; set; } = 0;
    public int  coltipo          { get; set; } = 0;
    public string valordebito    { get; set; } = "D";
    public int  colsaldo         { get; set; } = 0;
    public char decimalsep       { get; set; } = '.';
    public char milessep         { get; set; } = ',';
    /// <summary>
    /// Starts as 'A'; AnularAsync sets it to 'I' locally only after the service call returns
    /// without throwing.
    /// </summary>
    public char estado           { get; set; } = 'A';

    public ExtractoBancoPlantilla() { }

    /// <summary>
    /// Blocks until the lookup finishes. A code of 0 or less keeps every default without calling
    /// the service. A record that is missing or not Found resets codplantilla to 0, so callers can
    /// test it.
    /// </summary>
    public ExtractoBancoPlantilla(int codplantilla)
    {
        if (codplantilla <= 0) return;
        var d = ServiceLocator.ExtractoBancoPlantilla.Top1(codplantilla, ExtractoContext.CodEmpresa).GetAwaiter().GetResult();
        if (d == null || !d.Found) { this.codplantilla = 0; return; }
        CopyFrom(d);
    }

    /// <summary>
    /// Non-blocking alternative to the int constructor: builds a default instance, then fills it by
    /// the same rules.
    /// </summary>
    public static async Task<ExtractoBancoPlantilla> CreateAsync(int codplantilla)
    {
        var instance = new ExtractoBancoPlantilla();
        await instance.InitializeFromApiAsync1(codplantilla).ConfigureAwait(false);
        return instance;
    }

    private async Task InitializeFromApiAsync1(int codplantilla)
    {
        if (codplantilla <= 0) return;
        var d = await ServiceLocator.ExtractoBancoPlantilla.Top1(codplantilla, ExtractoContext.CodEmpresa).ConfigureAwait(false);
        if (d == null || !d.Found) { this.codplantilla = 0; return; }
        CopyFrom(d);
    }

    /// <summary>
    /// Null strings fall back to the same defaults the properties start with, and Ch also treats ""
    /// as missing, so a null or empty delimitador gives ','.
    /// </summary>
    private void CopyFrom(ExtractoBancoPlantillaDto d)
    {
        codplantilla = d.codplantilla; codempresa = d.codempresa;
        codctabco = d.codctabco ?? ""; tipobanco = Ch(d.tipobanco, TIPO_OTROS);
        nombre = d.nombre ?? ""; formatoarch = d.formatoarch ?? "CSV";
        delimitador = Ch(d.delimitador, ','); encoding = d.encoding ?? "UTF8";
        filaencab = d.filaencab; omitirinicio = d.omitirinicio; omitirfinal = d.omitirfinal;
        colfecha = d.colfecha; formatofecha = d.formatofecha ?? "dd/MM/yyyy";
        coldocumento = d.coldocumento; coldescripcion = d.coldescripcion;
        modomonto = Ch(d.modomonto, MODO_SIGNO);
        colmonto = d.colmonto; coldebito = d.coldebito; colcredito = d.colcredito; coltipo = d.coltipo;
        valordebito = d.valordebito ?? "D"; colsaldo = d.colsaldo;
        decimalsep = Ch(d.decimalsep, '.'); milessep = Ch(d.milessep, ',');
        estado = Ch(d.estado, 'A');
    }

    /// <summary>
    /// Reverse of CopyFrom: each char goes out as a one-character string, so tipobanco 'O' becomes
    /// "O".
    /// </summary>
    private ExtractoBancoPlantillaDto ToDto() => new()
    {
        codplantilla = codplantilla, codempresa = codempresa,
        codctabco = codctabco ?? "", tipobanco = tipobanco.ToString(),
        nombre = nombre ?? "", formatoarch = formatoarch ?? "CSV",
        delimitador = delimitador.ToString(), encoding = encoding ?? "UTF8",
        filaencab = filaencab, omitirinicio = omitirinicio, omitirfinal = omitirfinal,
        colfecha = colfecha, formatofecha = formatofecha ?? "dd/MM/yyyy",
        coldocumento = coldocumento, coldescripcion = coldescripcion,
        modomonto = modomonto.ToString(), colmonto = colmonto,
        coldebito = coldebito, colcredito = colcredito, coltipo = coltipo,
        valordebito = valordebito ?? "D", colsaldo = colsaldo,
        decimalsep = decimalsep.ToString(), milessep = milessep.ToString(),
        estado = estado.ToString()
    };

    public async Task<int> GuardarAsync(string usuariocrea)
    {
        // A company of 0 is replaced by ExtractoContext.CodEmpresa before the DTO is built, and
        // the instance keeps that value afterwards.
        if (codempresa == 0) codempresa = ExtractoContext.CodEmpresa;
        var r = await ServiceLocator.ExtractoBancoPlantilla.Guardar(new ExtractoBancoPlantillaGuardarInputDto
        {
            Plantilla = ToDto(),
            usuariocrea = usuariocrea ?? ""
        }).ConfigureAwait(false);
        // A null result keeps the current code; otherwise the returned code replaces it, even when
        // that code is 0.
        codplantilla = r?.codplantilla ?? codplantilla;
        return codplantilla;
    }

    public async Task AnularAsync()
    {
        if (codplantilla == 0) return;
        var emp = codempresa == 0 ? ExtractoContext.CodEmpresa : codempresa;
        await ServiceLocator.ExtractoBancoPlantilla.Anular(codplantilla, emp).ConfigureAwait(false);
        estado = 'I';
    }

    /// <summary>
    /// Uses only its parameters, not this instance's fields; a null account is sent as "" and the
    /// type char as a one-character string.
    /// </summary>
    public async Task<DataTable> ObtenerPorCuentaYBancoAsync(int codempresa, string codctabco, char tipobanco)
        => TablaToDt(await ServiceLocator.ExtractoBancoPlantilla.ObtenerPorCuentaYBanco(codempresa, codctabco ?? "", tipobanco.ToString()).ConfigureAwait(false));

    public async Task<DataTable> ObtenerPorCuentaAsync(int codempresa, string codctabco)
        => TablaToDt(await ServiceLocator.ExtractoBancoPlantilla.ObtenerPorCuenta(codempresa, codctabco ?? "").ConfigureAwait(false));

    /// <summary>
    /// Blocks the calling thread until the async method ends; GetResult rethrows the original
    /// exception rather than an AggregateException.
    /// </summary>
    public int Guardar(string usuariocrea) => GuardarAsync(usuariocrea).GetAwaiter().GetResult();
    public void Anular() => AnularAsync().GetAwaiter().GetResult();

    public DataTable ObtenerPorCuentaYBanco(int codempresa, string codctabco, char tipobanco)
        => ObtenerPorCuentaYBancoAsync(codempresa, codctabco, tipobanco).GetAwaiter().GetResult();

    public DataTable ObtenerPorCuenta(int codempresa, string codctabco)
        => ObtenerPorCuentaAsync(codempresa, codctabco).GetAwaiter().GetResult();

    /// <summary>
    /// Takes the first character, so "DB" gives 'D'; null or "" gives def.
    /// </summary>
    private static char Ch(string s, char def) => string.IsNullOrEmpty(s) ? def : s[0];

    /// <summary>
    /// A null table yields an empty DataTable. Columns are added through AddDedup with type object.
    /// Each row fills only as many cells as both the column list and the row have, so a short row
    /// leaves the rest DBNull and extra values are dropped.
    /// </summary>
    private static DataTable TablaToDt(ExtractoBancoPlantillaTablaDto t)
    {
        var dt = new DataTable();
        if (t == null) return dt;
        foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
        foreach (var row in t.Filas)
        {
            var r = dt.NewRow();
            for (int i = 0; i < t.Columnas.Count && i < row.Count; i++)
                r[i] = Unwrap(row[i]) ?? (object)DBNull.Value;
            dt.Rows.Add(r);
        }
        // Marks the loaded rows Unchanged so the returned table starts with no pending edits.
        dt.AcceptChanges();
        return dt;
    }

    /// <summary>
    /// A JSON string that parses as a date becomes DateTime, otherwise string. A number that fits
    /// Int64 becomes long, so 42 gives 42L, while 3.5 fails that test and becomes the double 3.5.
    /// Arrays and objects stay as raw JSON text, and non-JSON values pass through unchanged.
    /// </summary>
    private static object Unwrap(object v)
    {
        if (v == null) return null;
        if (v is JsonElement el)
        {
            switch (el.ValueKind)
            {
                case JsonValueKind.Null:   return null;
                case JsonValueKind.True:   return true;
                case JsonValueKind.False:  return false;
                case JsonValueKind.String: return el.TryGetDateTime(out var d) ? (object)d : el.GetString();
                case JsonValueKind.Number: return el.TryGetInt64(out var l) ? (object)l : (el.TryGetDouble(out var x) ? (object)x : el.GetRawText());
                default:                   return el.GetRawText();
            }
        }
        return v;
    }
}
