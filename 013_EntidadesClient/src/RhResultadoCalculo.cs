/*
 * Holds an HR calculation's outcome and a list of labelled breakdown lines, which Agregar appends
 * and DesgloseTexto renders as aligned text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Entidades.Client
{
    public class RhResultadoCalculo
    {
        public bool    EsValido { get; set; }
        public string  Mensaje  { get; set; }
        public double  Valor    { get; set; }
        public string  Concepto { get; set; }
        public List<RhLineaDesglose> Desglose { get; set; }

        /// <summary>
        /// A new result starts invalid, with zero value and an empty, non-null breakdown.
        /// </summary>
        public RhResultadoCalculo()
        {
            EsValido  = false;
            Mensaje   = "";
            Valor     = 0;
            Concepto  = "";
            Desglose  = new List<RhLineaDesglose>();
        }

        public string DesgloseTexto()
        {
            if (Desglose == null || Desglose.Count == 0) return "";

            var sb = new StringBuilder();
            foreach (var linea in Desglose)
            {
                // Labels are padded to 40 characters but not cut; values use invariant two-decimal
                // format, so 1234.5 prints as 1234.50 under any culture.
                sb.Append((linea.Etiqueta ?? "").PadRight(40));
                sb.Append("  ");
                sb.AppendLine(linea.Valor.ToString("0.00", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        public void Agregar(string etiqueta, double valor)
        {
            // Throws NullReferenceException if Desglose was set to null, a case DesgloseTexto
            // tolerates.
            Desglose.Add(new RhLineaDesglose { Etiqueta = etiqueta, Valor = valor });
        }
    }

    public class RhLineaDesglose
    {
        public string Etiqueta { get; set; }
        public double Valor    { get; set; }
    }
}
