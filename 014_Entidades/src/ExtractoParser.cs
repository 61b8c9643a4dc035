/*
 * Turns a bank statement file, CSV or XLSX, into DetalleItem rows by following the column
 * positions and number and date formats of an ExtractoBancoPlantilla. ParsearArchivo routes by
 * bank type, but every branch ends in ParsearGenerico. ParsearGenerico reads all rows as raw
 * strings, skips leading and trailing rows, and for each remaining row parses the date, the amount
 * with its sign, and an optional balance, then hashes the key fields. Errors do not throw: they
 * accumulate as text in errorparseo, and the row is still returned. PreviewCrudo reads up to
 * maxFilas raw rows for display, and CalcularSHA256 hashes the whole file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Microsoft.VisualBasic.FileIO;

namespace Entidades
{
    /// <summary>
    /// Parser generico de extractos bancarios (CSV / XLSX).
    /// Consume parametros de <see cref="ExtractoBancoPlantilla"/>.
    /// Genera <see cref="ExtractoBancarioLote.DetalleItem"/> listos para pasar al SP.
    /// </summary>
    public static class ExtractoParser
    {
        // ───────────────────────────── Resultado ─────────────────────────────
        public class ResultadoParseo
        {
            /// <summary>
            /// Holds every processed data row, with or without errors; filasok plus filaserror
            /// always equals filas.Count.
            /// </summary>
            public List<ExtractoBancarioLote.DetalleItem> filas { get; set; }
            /// <summary>
            /// Counts every row the reader returned, including header, skipped and blank rows.
            /// </summary>
            public int totalfilasleidas { get; set; }
            public int filasok { get; set; }
            public int filaserror { get; set; }
            /// <summary>
            /// Filled by ParsearGenerico with up to the first 20 rows, taken before any rows are
            /// skipped.
            /// </summary>
            public List<string[]> previewCrudo { get; set; }   // primeras N filas crudas para el grid
            /// <summary>
            /// Length of the first row only. It is 0 when the file is empty or when the first CSV
            /// line was malformed, since that row is null.
            /// </summary>
            public int columnasDetectadas { get; set; }

            public ResultadoParseo()
            {
                filas = new List<ExtractoBancarioLote.DetalleItem>();
                previewCrudo = new List<string[]>();
            }
        }

        // ═════════════════════ API publica ═════════════════════

        public static ResultadoParseo ParsearArchivo(string rutaArchivo, ExtractoBancoPlantilla plantilla, char tipobanco)
        {
            // tipobanco: para casos conocidos (Pacifico='B', Pichincha='P'),
            // si la planilla es generica usa el formato generico literal.
            switch (tipobanco)
            {
                // Both named bank types delegate straight to ParsearGenerico, so today they give
                // the same result as the default branch.
                case ExtractoBancoPlantilla.TIPO_PACIFICO: return ParsearPacifico(rutaArchivo, plantilla);
                case ExtractoBancoPlantilla.TIPO_PICHINCHA: return ParsearPichincha(rutaArchivo, plantilla);
                default: return ParsearGenerico(rutaArchivo, plantilla);
            }
        }

        /// <summary>
        /// Lectura cruda del archivo para mostrar preview en el grid (sin transformar).
        /// </summary>
        public static List<string[]> PreviewCrudo(string rutaArchivo, ExtractoBancoPlantilla plantilla, int maxFilas)
        {
            // A missing path or an unsupported extension yields an empty list rather than an
            // exception. The extension is lower-cased, so .CSV and .XLSX also match.
            if (string.IsNullOrEmpty(rutaArchivo) || !File.Exists(rutaArchivo)) return new List<string[]>();
            string ext = Path.GetExtension(rutaArchivo).ToLowerInvariant();
            if (ext == ".csv") return LeerCSVCrudo(rutaArchivo, plantilla, maxFilas);
            if (ext == ".xlsx") return LeerXLSXCrudo(rutaArchivo, maxFilas);
            return new List<string[]>();
        }

        /// <summary>SHA256 hex del archivo (HashSHA).</summary>
        public static string CalcularSHA256(string rutaArchivo)
        {
            // Unlike the parsing methods, nothing here checks the path, so a missing file raises
            // from File.OpenRead.
            using (SHA256 sha = SHA256.Create())
            using (FileStream fs = File.OpenRead(rutaArchivo))
            {
                byte[] hash = sha.ComputeHash(fs);
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                // Each byte becomes two lowercase hex digits, so the result is always 64
                // characters.
                foreach (byte b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        // ═════════════════════ Variantes por banco ═════════════════════

        private static ResultadoParseo ParsearPichincha(string rutaArchivo, ExtractoBancoPlantilla plantilla)
        {
            return ParsearGenerico(rutaArchivo, plantilla);
        }

        private static ResultadoParseo ParsearPacifico(string rutaArchivo, ExtractoBancoPlantilla plantilla)
        {
            return ParsearGenerico(rutaArchivo, plantilla);
        }

        private static ResultadoParseo ParsearGenerico(string rutaArchivo, ExtractoBancoPlantilla plantilla)
        {
            ResultadoParseo resultado = new ResultadoParseo();
            // A missing file returns a result with zero counts and empty lists.
            if (string.IsNullOrEmpty(rutaArchivo) || !File.Exists(rutaArchivo)) return resultado;

            List<string[]> todasLasFilas;
            string ext = Path.GetExtension(rutaArchivo).ToLowerInvariant();

            if (ext == ".csv")
                todasLasFilas = LeerCSVCompleto(rutaArchivo, plantilla);
            else if (ext == ".xlsx")
                todasLasFilas = LeerXLSXCompleto(rutaArchivo);
            else
                return resultado;

            resultado.totalfilasleidas = todasLasFilas.Count;

            resultado.previewCrudo = todasLasFilas.Take(20).ToList();
            resultado.columnasDetectadas = todasLasFilas.Count > 0 ? todasLasFilas[0]?.Length ?? 0 : 0;

            // Filas iniciales y finales que no son datos: omitir segun plantilla.omitirinicio/omitirfinal
            int desde = plantilla.omitirinicio + (plantilla.filaencab > 0 ? plantilla.filaencab : 0);
            // desde is a 0-based index. For example, omitirinicio 2 and filaencab 1 give desde 3,
            // so indexes 0 to 2 are skipped. hasta drops the last omitirfinal rows: 100 rows with
            // omitirfinal 1 stop before index 99. If desde is greater than or equal to hasta, no
            // rows are produced.
            int hasta = todasLasFilas.Count - plantilla.omitirfinal;

            for (int i = desde; i < hasta; i++)
            {
                // An empty array also passes the All check on the next line, since All is true on
                // an empty sequence, so a line for which ReadFields gave null is skipped as blank.
                string[] cols = todasLasFilas[i];
                // A null row is a malformed CSV line; it stays as a row with an error.
                if (cols != null && cols.All(string.IsNullOrWhiteSpace)) continue;

                ExtractoBancarioLote.DetalleItem item = new ExtractoBancarioLote.DetalleItem();
                // nrofila is 1-based and counts lines that were read, malformed CSV lines included.
                item.nrofila = i + 1;
                // A null row still goes through every step below. SafeGet then returns an empty
                // string for each column, so a date error and an amount error are appended as
                // well.
                item.errorparseo = cols == null ? "Linea mal formada. " : "";

                // ─── Fecha
                string txtFecha = SafeGet(cols, plantilla.colfecha);
                if (TryParseFecha(txtFecha, plantilla.formatofecha, out DateTime fecha))
                    item.fechamov = fecha;
                else
                {
                    // The 1900-01-01 placeholder also feeds into the row hash below.
                    item.fechamov = new DateTime(1900, 1, 1);
                    item.errorparseo += "Fecha invalida '" + txtFecha + "'. ";
                }

                // ─── Documento, Descripcion
                item.documento = SafeGet(cols, plantilla.coldocumento);
                item.descripcion = SafeGet(cols, plantilla.coldescripcion);

                // ─── Monto + operacion (segun modomonto)
                decimal monto = 0;
                char op = '+';
                // On failure, TryParseMonto leaves monto at 0 and op at '+', so the row keeps a
                // zero amount.
                if (!TryParseMonto(cols, plantilla, out monto, out op))
                {
                    item.errorparseo += "Monto invalido. ";
                }
                // The sign lives only in operacion. For example, -150.00 in signed mode gives
                // monto 150.00 with operacion '-'.
                item.monto = Math.Abs(monto);   // SP almacena siempre absoluto
                item.operacion = op;

                // ─── Saldo (opcional)
                if (plantilla.colsaldo > 0)
                {
                    // A colsaldo of 0 or less means there is no balance column. An unparseable
                    // balance leaves saldo unset and adds no error.
                    string txtSaldo = SafeGet(cols, plantilla.colsaldo);
                    if (TryParseDecimalCultura(txtSaldo, plantilla.decimalsep, plantilla.milessep, out decimal saldo))
                        item.saldo = saldo;
                }

                // ─── Hash fila (para dedupe sin depender de LN)
                item.hashfila = HashFila(item.fechamov, item.documento, item.monto, item.operacion);

                // ─── Clasificar resultado
                if (string.IsNullOrEmpty(item.errorparseo)) resultado.filasok++;
                else resultado.filaserror++;

                // Rows with errors are added too, so the caller can show errorparseo for each
                // line.
                resultado.filas.Add(item);
            }

            return resultado;
        }

        // ═════════════════════ Lectores crudos ═════════════════════

        private static List<string[]> LeerCSVCompleto(string ruta, ExtractoBancoPlantilla plantilla)
        {
            List<string[]> filas = new List<string[]>();
            Encoding enc = ResolverEncoding(plantilla.encoding);
            // A delimitador of '\0' makes the delimiter come from the file's first line via
            // DetectarDelimitador.
            char delim = (plantilla.delimitador == '\0') ? DetectarDelimitador(ruta, enc) : plantilla.delimitador;

            using (StreamReader sr = new StreamReader(ruta, enc))
            using (TextFieldParser parser = new TextFieldParser(sr))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(delim.ToString());
                // Quoted fields may contain the delimiter, and every field is trimmed of
                // surrounding whitespace.
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = true;
                while (!parser.EndOfData)
                {
                    // TextFieldParser throws MalformedLineException on bad quoting. The line is
                    // kept as a null row, which counts as an error, and the rest of the file is
                    // still read. A quote that never closes takes the rest of the file with it.
                    try { filas.Add(parser.ReadFields() ?? new string[0]); }
                    catch { filas.Add(null); }
                }
            }
            return filas;
        }

        private static List<string[]> LeerCSVCrudo(string ruta, ExtractoBancoPlantilla plantilla, int maxFilas)
        {
            List<string[]> filas = new List<string[]>();
            // Unlike LeerCSVCompleto, a null template is accepted here: it falls back to UTF8 and
            // a detected delimiter.
            Encoding enc = ResolverEncoding(plantilla?.encoding ?? "UTF8");
            char delim = plantilla == null || plantilla.delimitador == '\0' ? DetectarDelimitador(ruta, enc) : plantilla.delimitador;

            using (StreamReader sr = new StreamReader(ruta, enc))
            using (TextFieldParser parser = new TextFieldParser(sr))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(delim.ToString());
                parser.HasFieldsEnclosedInQuotes = true;
                int cuenta = 0;
                while (!parser.EndOfData && cuenta < maxFilas)
                {
                    // Malformed lines are dropped from the preview but still count toward
                    // maxFilas, so preview positions can differ from the indexes ParsearGenerico
                    // uses.
                    try { filas.Add(parser.ReadFields() ?? new string[0]); cuenta++; }
                    catch { cuenta++; }
                }
            }
            return filas;
        }

        private static List<string[]> LeerXLSXCompleto(string ruta)
        {
            List<string[]> filas = new List<string[]>();
            using (XLWorkbook wb = new XLWorkbook(ruta))
            {
                // Only the first worksheet is read.
                IXLWorksheet ws = wb.Worksheets.FirstOrDefault();
                if (ws == null) return filas;
                int lastCol = ws.LastCellUsed()?.Address.ColumnNumber ?? 0;
                // Both bounds come from the last used cell, and reading starts at row 1 and column
                // 1. Leading empty rows therefore arrive as all-empty arrays, which still count
                // toward omitirinicio. An empty sheet gives 0 and no rows.
                int lastRow = ws.LastCellUsed()?.Address.RowNumber ?? 0;
                for (int r = 1; r <= lastRow; r++)
                {
                    string[] fila = new string[lastCol];
                    for (int c = 1; c <= lastCol; c++)
                    {
                        IXLCell cell = ws.Cell(r, c);
                        // GetFormattedString returns the cell's displayed text, so dates and
                        // numbers reach TryParseFecha and TryParseDecimalCultura as formatted by
                        // the workbook.
                        fila[c - 1] = cell == null ? "" : cell.GetFormattedString();
                    }
                    filas.Add(fila);
                }
            }
            return filas;
        }

        private static List<string[]> LeerXLSXCrudo(string ruta, int maxFilas)
        {
            List<string[]> filas = new List<string[]>();
            using (XLWorkbook wb = new XLWorkbook(ruta))
            {
                IXLWorksheet ws = wb.Worksheets.FirstOrDefault();
                if (ws == null) return filas;
                int lastCol = ws.LastCellUsed()?.Address.ColumnNumber ?? 0;
                // Same reading as LeerXLSXCompleto, but the row count is capped at maxFilas.
                int lastRow = Math.Min(ws.LastCellUsed()?.Address.RowNumber ?? 0, maxFilas);
                for (int r = 1; r <= lastRow; r++)
                {
                    string[] fila = new string[lastCol];
                    for (int c = 1; c <= lastCol; c++)
                    {
                        IXLCell cell = ws.Cell(r, c);
                        fila[c - 1] = cell == null ? "" : cell.GetFormattedString();
                    }
                    filas.Add(fila);
                }
            }
            return filas;
        }

        private static Encoding ResolverEncoding(string nombre)
        {
            // A null or empty name gives UTF-8 without a byte order mark.
            if (string.IsNullOrEmpty(nombre)) return new UTF8Encoding(false);
            switch (nombre.ToUpperInvariant())
            {
                case "UTF8": return new UTF8Encoding(false);
                case "UTF8BOM": return new UTF8Encoding(true);
                case "WINDOWS-1252":
                case "ANSI":
                // If code page 1252 cannot be obtained, the reader falls back to UTF-8.
                case "LATIN1": try { return Encoding.GetEncoding(1252); } catch { }
                    return new UTF8Encoding(false);
                default:
                    // Any other name is passed to Encoding.GetEncoding; a name it rejects falls
                    // back to UTF-8.
                    try { return Encoding.GetEncoding(nombre); }
                    catch { return new UTF8Encoding(false); }
            }
        }

        private static char DetectarDelimitador(string ruta, Encoding enc)
        {
            // Counts how often each candidate appears in the first line, using Split length minus
            // 1. For example, a;b;c,d gives ',' 1 and ';' 2, so ';' wins. Ties keep the earlier
            // candidate because the comparison is strict. With no hits, or an empty file, the
            // result is ','. Quoting is ignored, so commas inside quoted fields count too.
            char[] candidatos = new char[] { ',', ';', '|', '\t' };
            int[] cuentas = new int[candidatos.Length];
            using (StreamReader sr = new StreamReader(ruta, enc))
            {
                string primera = sr.ReadLine();
                if (primera == null) return ',';
                for (int i = 0; i < candidatos.Length; i++)
                    cuentas[i] = primera.Split(new char[] { candidatos[i] }).Length - 1;
            }
            int max = 0;
            for (int i = 1; i < candidatos.Length; i++)
                if (cuentas[i] > cuentas[max]) max = i;
            return cuentas[max] > 0 ? candidatos[max] : ',';
        }

        // ═════════════════════ Utilidades de conversion ═════════════════════

        private static string SafeGet(string[] cols, int colIdx1Based)
        {
            // Turns the template's 1-based index into an array index. A 0 or out-of-range column,
            // or a null row, gives an empty string.
            int i = colIdx1Based - 1;
            if (cols == null || i < 0 || i >= cols.Length) return "";
            return (cols[i] ?? "").Trim();
        }

        private static bool TryParseFecha(string texto, string formato, out DateTime fecha)
        {
            fecha = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(texto)) return false;

            // With no template format, the listed formats are tried in order, so 03/04/2024 is
            // read as dd/MM/yyyy, that is 3 April.
            string[] formatos = string.IsNullOrEmpty(formato)
                ? new string[] { "dd/MM/yyyy", "dd-MM-yyyy", "yyyy-MM-dd", "dd/MM/yy", "MM/dd/yyyy" }
                : new string[] { formato };

            if (DateTime.TryParseExact(texto, formatos, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                return true;
            // Even when a template format is given, text that fails it still gets the
            // culture-based parses, first current culture and then invariant.
            if (DateTime.TryParse(texto, CultureInfo.CurrentCulture, DateTimeStyles.None, out fecha))
                return true;
            if (DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                return true;

            return false;
        }

        private static bool TryParseDecimalCultura(string texto, char decimalSep, char milesSep, out decimal valor)
        {
            valor = 0;
            if (string.IsNullOrWhiteSpace(texto)) return false;

            // Limpiar simbolos y espacios
            string limpio = texto.Trim()
                .Replace("$", "")
                .Replace("USD", "")
                .Replace("\u00A0", " ")   // nbsp
                .Trim();

            // Quitar separador de miles
            if (milesSep != '\0' && milesSep != decimalSep) limpio = limpio.Replace(milesSep.ToString(), "");
            // Convertir separador decimal a invariante(.)
            if (decimalSep != '.') limpio = limpio.Replace(decimalSep, '.');

            // Soportar negativos al final (D/CR convention usada por OCR bancarios)
            bool negativoFinal = limpio.EndsWith("-");
            // Example with decimalSep ',' and milesSep '.': 1.234,56- loses '.' to give 1234,56-,
            // becomes 1234.56-, then the trailing minus is stripped and the value is negated at
            // the end, giving -1234.56. When milesSep is '\0' or equal to decimalSep, nothing is
            // removed.
            if (negativoFinal) limpio = limpio.TrimEnd('-').Trim();

            // NumberStyles.Any with the invariant culture also accepts a leading minus,
            // parentheses such as (50.00), and leftover commas as group separators.
            if (!decimal.TryParse(limpio, NumberStyles.Any, CultureInfo.InvariantCulture, out valor))
                return false;
            if (negativoFinal) valor = -valor;
            return true;
        }

        /// <summary>
        /// Determina monto + operacion segun el modo de monto de la plantilla.
        /// <list type="bullet">
        /// <item><description>'S' = columna con signo (negativo = debito)</description></item>
        /// <item><description>'D' = columnas Debito y Credito separadas</description></item>
        /// <item><description>'T' = columna Monto + columna Tipo (DEBITO/CREDITO)</description></item>
        /// </list>
        /// </summary>
        private static bool TryParseMonto(string[] cols, ExtractoBancoPlantilla plantilla, out decimal monto, out char operacion)
        {
            monto = 0;
            operacion = '+';

            // Signed mode: the sign of the parsed value decides the operation.
            if (plantilla.modomonto == ExtractoBancoPlantilla.MODO_SIGNO)
            {
                string txt = SafeGet(cols, plantilla.colmonto);
                if (!TryParseDecimalCultura(txt, plantilla.decimalsep, plantilla.milessep, out decimal m))
                    return false;
                monto = m;
                operacion = m < 0 ? '-' : '+';
                return true;
            }

            if (plantilla.modomonto == ExtractoBancoPlantilla.MODO_DEB_CRED)
            {
                string txtDeb = SafeGet(cols, plantilla.coldebito);
                string txtCred = SafeGet(cols, plantilla.colcredito);
                bool okDeb = TryParseDecimalCultura(txtDeb, plantilla.decimalsep, plantilla.milessep, out decimal deb);
                bool okCred = TryParseDecimalCultura(txtCred, plantilla.decimalsep, plantilla.milessep, out decimal cred);
                // Fails only when both columns are unparseable. A debit above 0 wins over a
                // credit; for example, an empty debit and a credit of 200 give +200. If neither
                // column is above 0, including negative values, the result is 0 with '+'.
                if (!okDeb && !okCred) return false;

                if (deb > 0) { monto = -deb; operacion = '-'; return true; }
                if (cred > 0) { monto = cred; operacion = '+'; return true; }
                monto = 0; operacion = '+'; return true;
            }

            if (plantilla.modomonto == ExtractoBancoPlantilla.MODO_TIPO_MONTO)
            {
                // The type text is upper-cased, so the debit checks below ignore case.
                string txtTipo = SafeGet(cols, plantilla.coltipo).Trim().ToUpperInvariant();
                string txtMonto = SafeGet(cols, plantilla.colmonto);
                if (!TryParseDecimalCultura(txtMonto, plantilla.decimalsep, plantilla.milessep, out decimal m))
                    return false;

                string tipoDeb = (plantilla.valordebito ?? "D").Trim().ToUpperInvariant();
                // The configurable marker, which defaults to "D", or the word DEBITO must appear as a
                // whole word of the type text: "NOTA DE DEBITO" is a debit, but "CREDITO" does not
                // match "D". An empty marker matches nothing.
                bool esDebito = Regex.IsMatch(txtTipo, @"(?<![\p{L}\p{N}])(" + (tipoDeb.Length > 0 ? Regex.Escape(tipoDeb) + "|" : "") + @"DEBITO|DÉBITO)(?![\p{L}\p{N}])") || txtTipo == "D";
                // The sign of the amount column is ignored. For example, -100 with type CREDITO
                // gives +100, and 100 with type NOTA DE DEBITO gives -100.
                monto = esDebito ? -Math.Abs(m) : Math.Abs(m);
                operacion = esDebito ? '-' : '+';
                return true;
            }

            // An unrecognised modomonto ends here, and ParsearGenerico reports it as an invalid
            // amount.
            return false;
        }

        private static string HashFila(DateTime fecha, string documento, decimal monto, char operacion)
        {
            // Only date, document, absolute amount and operation go into the hash, so two rows
            // that share these get the same hash whatever their description or balance. The amount
            // keeps its decimal scale, so 150.00 and 150 hash differently.
            string raw = fecha.ToString("yyyyMMdd") + "|" + documento + "|" + monto.ToString(CultureInfo.InvariantCulture) + "|" + operacion;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
