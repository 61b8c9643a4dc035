/*
 * Carries the outcome of a payroll calculation: a validity flag, a message, a value and a concept,
 * plus an ordered list of labelled amounts that Agregar appends to and DesgloseTexto renders as
 * fixed-width text.
 */
using System.Collections.Generic;
using System.Text;

namespace Entidades
{
    /// <summary>
    /// Resultado genérico de un cálculo de nómina, con su desglose.
    /// </summary>
    public class RhResultadoCalculo
    {
        public bool EsValido { get; set; }
        public string Mensaje { get; set; }
        public double Valor { get; set; }
        public string Concepto { get; set; }
        public List<RhLineaDesglose> Desglose { get; set; }

        public RhResultadoCalculo()
        {
            EsValido = false;
            Mensaje = "";
            Valor = 0;
            Concepto = "";
            Desglose = new List<RhLineaDesglose>();
        }

        /// <summary>
        /// Writes one line per entry in insertion order: the label padded to 40 columns, two
        /// spaces, then the value with two decimals and a dot. For example, Sueldo with 1234.5
        /// gives Sueldo, 34 spaces, then '  1234.50'; labels longer than 40 characters are not cut.
        /// </summary>
        public string DesgloseTexto()
        {
            if (Desglose == null || Desglose.Count == 0) return "";
            StringBuilder sb = new StringBuilder();
            foreach (RhLineaDesglose linea in Desglose)
            {
                string detalle = linea.Etiqueta.PadRight(40) + "  " +
                                 linea.Valor.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                sb.AppendLine(detalle);
            }
            return sb.ToString();
        }

        public void Agregar(string etiqueta, double valor)
        {
            Desglose.Add(new RhLineaDesglose { Etiqueta = etiqueta, Valor = valor });
        }
    }

    public class RhLineaDesglose
    {
        public string Etiqueta { get; set; }
        public double Valor { get; set; }
    }
}
