/*
 * Checks the payments typed into a collection grid against balances on the server.
 * LeerGridDocumentos turns grid rows into FilaDocumentoCobro items, dropping rows marked for
 * removal or lacking a usable document or a positive amount. MontoFlexible reads amounts written
 * with either comma or dot as the decimal separator. Verificar then sends the items in one
 * blocking call to ServiceLocator.Cobro.VerificarSaldoCobro and copies each reported error into a
 * ResultadoVerificacionCobro, which is valid when the server reports none.
 */
using System;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class FilaDocumentoCobro
    {
        public string TipoDoc { get; set; }
        public int Numero { get; set; }
        public string NueroDoc { get; set; }
        public decimal MontoAbono { get; set; }
    }

    public static class VerificadorSaldoCobro
    {
        /// <summary>
        /// Column names the grid must contain; looking up a name the grid lacks makes the Cells
        /// indexer throw.
        /// </summary>
        private const string COL_TIPODOC = "gstxttipodoc";
        private const string COL_NUMERO = "gstxtnumero";
        private const string COL_NUMERODOC = "gstxtnumerodoc";
        private const string COL_MONTOABONO = "gstxtmontoabono";
        private const string COL_ELIMINAR = "gschkelimin";

        public static List<FilaDocumentoCobro> LeerGridDocumentos(System.Windows.Forms.DataGridView grid)
        {
            var lista = new List<FilaDocumentoCobro>();

            for (int i = 0; i < grid.Rows.Count; i++)
            {
                var fila = grid.Rows[i];
                bool esVacia = false;

                // Cualquier fila que el usuario tachó no debe entrar al
                // cálculo, aunque su celda Monto traiga un valor.
                if (fila.Cells[COL_ELIMINAR].Value?.ToString() == "True")
                    esVacia = true;

                if (esVacia)
                    continue;

                // Cells are read as their displayed text and trimmed, so an amount reaches
                // MontoFlexible formatted as the user sees it.
                var tipodoc = fila.Cells[COL_TIPODOC].FormattedValue?.ToString()?.Trim();
                var numero = fila.Cells[COL_NUMERO].FormattedValue?.ToString()?.Trim();
                var numerodoc = fila.Cells[COL_NUMERODOC].FormattedValue?.ToString()?.Trim();
                var monto = fila.Cells[COL_MONTOABONO].FormattedValue?.ToString()?.Trim();

                if (string.IsNullOrEmpty(tipodoc) || string.IsNullOrEmpty(numero))
                    continue;

                // Rows whose number is not a whole int, such as "12A", are skipped without notice.
                if (!int.TryParse(numero, out int numeroInt))
                    continue;

                // Text that cannot be read as an amount becomes 0, so the next check drops it.
                decimal montoDecimal = MontoFlexible(monto);

                // Una fila con monto 0 o vacío no representa un abono a aplicar.
                if (montoDecimal <= 0)
                    continue;

                lista.Add(new FilaDocumentoCobro
                {
                    TipoDoc = tipodoc,
                    Numero = numeroInt,
                    NueroDoc = numerodoc ?? "",
                    MontoAbono = montoDecimal
                });
            }

            return lista;
        }

        public static ResultadoVerificacionCobro Verificar(List<FilaDocumentoCobro> documentos, int codempresa, int codcobro)
        {
            var resultado = new ResultadoVerificacionCobro();

            // A null or empty list returns a valid result without calling the server.
            if (documentos == null || documentos.Count == 0)
                return resultado;

            var input = new VerificarSaldoCobroInputDto
            {
                codempresa = codempresa,
                codcobro = codcobro
            };

            foreach (var d in documentos)
            {
                input.documentos.Add(new VerificarSaldoDocItemDto
                {
                    tipodoc = d.TipoDoc ?? "",
                    numero = d.Numero,
                    numerodoc = d.NueroDoc ?? "",
                    montoabono = d.MontoAbono
                });
            }

            // Blocking wait on the service; its exception reaches the caller as is.
            var res = ServiceLocator.Cobro.VerificarSaldoCobro(input).GetAwaiter().GetResult();

            // A null response or a null error list is treated as success.
            if (res?.errores == null) return resultado;

            foreach (var e in res.errores)
            {
                var r = new ResultadoVerificacionDocumento
                {
                    TipoDoc = e.tipodoc,
                    Numero = e.numero,
                    NueroDoc = e.numerodoc,
                    SaldoActual = e.saldoActual,
                    MontoAbono = e.montoAbono,
                    AbonoAnterior = e.abonoAnterior,
                    SaldoResultante = e.saldoResultante,
                    CodigoError = e.error,
                    Mensaje = e.mensaje
                };
                // Each error goes into both lists as the same object, so both lists hold only the
                // flagged documents.
                resultado.Errores.Add(r);
                resultado.TodosLosDocumentos.Add(r);
            }

            return resultado;
        }

        /// <summary>
        /// Same as Verificar, including the server call.
        /// </summary>
        public static ResultadoVerificacionCobro VerificarLocal(List<FilaDocumentoCobro> documentos, int codempresa, int codcobro)
            => Verificar(documentos, codempresa, codcobro);

        /// <summary>
        /// Examples: "12.345,67" gives 12345.67, "12,345.67" gives 12345.67, "1234,5" gives 1234.5,
        /// "12,345" gives 12345, "12.34" gives 12.34 and "12.345" gives 12345.
        /// </summary>
        private static decimal MontoFlexible(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return 0m;

            string limpio = valor.Trim();
            // Only dollar signs and spaces are stripped. Any other symbol that remains makes the
            // final parse fail, and the result is 0.
            limpio = limpio.Replace("$", "").Replace(" ", "");

            int ultimoPunto = limpio.LastIndexOf('.');
            int ultimaComa = limpio.LastIndexOf(',');

            if (ultimoPunto >= 0 && ultimaComa >= 0)
            {
                // Tienen ambos separadores: el que está más a la derecha define el decimal.
                if (ultimaComa > ultimoPunto)
                {
                    // Formato ES/CO/AR: "12.345,67"
                    limpio = limpio.Replace(".", "");
                    // Once the dots are gone, the last comma is the decimal one and is swapped for
                    // a dot: "1.234,5" becomes "1234.5".
                    int idx = limpio.LastIndexOf(',');
                    limpio = limpio.Substring(0, idx) + "." + limpio.Substring(idx + 1);
                }
                else
                {
                    // Formato US/UK: "12,345.67"
                    limpio = limpio.Replace(",", "");
                }
            }
            else if (ultimaComa >= 0)
            {
                // Coma decimal (ES/CO/AR) o miles US
                int decimales = limpio.Length - ultimaComa - 1;
                // A single comma with one or two digits after it is decimal ("1234,5" gives
                // 1234.5). More digits or several commas mean thousands ("1,234,567" gives
                // 1234567).
                if (limpio.IndexOf(',') == ultimaComa && decimales >= 1 && decimales <= 2)
                    limpio = limpio.Substring(0, ultimaComa) + "." + limpio.Substring(ultimaComa + 1);
                else
                    limpio = limpio.Replace(",", "");
            }
            else if (ultimoPunto >= 0)
            {
                // Punto decimal (US) o miles ES/CO/AR
                int decimales = limpio.Length - ultimoPunto - 1;
                // The dot is kept as decimal only when it is the sole dot with one or two digits
                // after it. "12.345" and "1.234.567" lose their dots and read as 12345 and
                // 1234567.
                if (limpio.IndexOf('.') != ultimoPunto || decimales < 1 || decimales > 2)
                    limpio = limpio.Replace(".", "");
            }

            // Parsing uses the invariant culture, where the dot is decimal, so the normalized text
            // reads the same on any machine; a failed parse returns 0.
            return decimal.TryParse(limpio,
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture,
                out decimal result) ? result : 0m;
        }
    }
}
