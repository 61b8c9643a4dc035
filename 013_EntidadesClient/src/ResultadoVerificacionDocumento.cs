/*
 * Result types for a collection balance check. One describes a document the check flagged, with
 * its amounts and error code; the other gathers those documents and renders a summary message for
 * the user.
 */
using System.Collections.Generic;

namespace Entidades.Client
{
    public class ResultadoVerificacionDocumento
    {
        public string TipoDoc { get; set; }
        public int Numero { get; set; }
        public string NueroDoc { get; set; }

        public decimal SaldoActual { get; set; }
        public decimal MontoAbono { get; set; }
        public decimal AbonoAnterior { get; set; }
        public decimal SaldoResultante { get; set; }

        public int CodigoError { get; set; }
        public string Mensaje { get; set; }

        /// <summary>
        /// Any positive code counts as an error; zero and negative codes do not.
        /// </summary>
        public bool TieneError => CodigoError > 0;

        public string DescripcionError()
        {
            // Codes 1 to 3 map to fixed messages, and only code 1 appends the Mensaje text. Any
            // other code, 0 included, gives an empty string.
            switch (CodigoError)
            {
                case 1: return $"⚠ Saldo insuficiente en {TipoDoc} #{Numero}: {Mensaje}";

                case 2: return $"✖ Documento {TipoDoc} #{Numero} está ANULADO.";

                case 3: return $"✖ Documento {TipoDoc} #{Numero} no existe en el sistema.";

                default: return string.Empty;
            }
        }
    }

    public class ResultadoVerificacionCobro
    {
        public List<ResultadoVerificacionDocumento> Errores { get; } = new List<ResultadoVerificacionDocumento>();

        public List<ResultadoVerificacionDocumento> TodosLosDocumentos { get; } = new List<ResultadoVerificacionDocumento>();

        public bool EsValido => Errores.Count == 0;

        public string MensajeResumen()
        {
            if (EsValido)
                return "Verificación correcta. Todos los saldos son válidos.";

            // Each error becomes its own bulleted line after a heading and a blank line. An error
            // with an unmapped code still adds a bullet, with empty text.
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("No se puede guardar el cobro. Se encontraron los siguientes problemas:");
            sb.AppendLine();
            foreach (var err in Errores)
                sb.AppendLine("  • " + err.DescripcionError());

            return sb.ToString();
        }
    }
}
