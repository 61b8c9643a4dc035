/*
 * Loads the four account level lengths configured for a company and uses them to derive attributes
 * of an account code from its length and first character. The parent code, a monetary label and a
 * nature are each inferred from the code text alone, without further database access. Missing or
 * unparseable levels stay 0, which leaves Configurado false and switches the length-based methods
 * to their fallback results.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Infiere atributos de una cuenta contable a partir de los niveles de ConfiguracionContable.
    /// </summary>
    public class InferidorPlan
    {
        /// <summary>
        /// Character lengths of account codes at each level. They are public and writable, so they
        /// can also be set without a configuration row.
        /// </summary>
        public int Nivel1;
        public int Nivel2;
        public int Nivel3;
        public int Nivel4;

        public bool Configurado
        {
            get { return Nivel1 > 0 && Nivel2 > 0 && Nivel3 > 0 && Nivel4 > 0; }
        }

        public InferidorPlan(int codempresa)
        {
            DBDatos datD = new DBDatos();
            DataRow dra = datD.RegistroTabla(
                "SELECT nivel1, nivel2, nivel3, nivel4 FROM ConfiguracionContable WHERE codempresa=" + codempresa.ToString());
            if (dra != null)
            {
                // Values go through ParseInt, so a NULL or non-numeric level becomes 0 instead of
                // throwing.
                Nivel1 = ParseInt(dra["nivel1"]);
                Nivel2 = ParseInt(dra["nivel2"]);
                Nivel3 = ParseInt(dra["nivel3"]);
                Nivel4 = ParseInt(dra["nivel4"]);
            }
        }

        /// <summary>
        /// Retorna la cuenta del nivel superior, "0" para cuentas de primer nivel y "" si la longitud no coincide con ningún nivel.
        /// </summary>
        public string InferirTipoPat(string codcuenta)
        {
            // Lengths are compared in level order and the first match wins. With levels 1, 2, 4
            // and 6: "1105" has length 4 = Nivel3 and yields "11", "110505" yields "1105", an
            // 8-character code yields its first 6 characters, and a length of 3 yields "".
            if (string.IsNullOrEmpty(codcuenta) || !Configurado)
                return "0";
            int len = codcuenta.Length;
            if (len == Nivel1) return "0";
            if (len == Nivel2) return codcuenta.Substring(0, Nivel1);
            if (len == Nivel3) return codcuenta.Substring(0, Nivel2);
            if (len == Nivel4) return codcuenta.Substring(0, Nivel3);
            if (len > Nivel4) return codcuenta.Substring(0, Nivel4);
            return "";
        }

        public string InferirMonetario(string codcuenta)
        {
            if (string.IsNullOrEmpty(codcuenta) || !Configurado)
                return "NUL";
            // Only codes longer than Nivel4 get "NUL". Every other length, including lengths that
            // match no level, gets "GENE".
            if (codcuenta.Length > Nivel4) return "NUL";
            return "GENE";
        }

        public string InferirNaturaleza(string codcuenta)
        {
            if (string.IsNullOrEmpty(codcuenta)) return "D";
            char c = codcuenta[0];
            // Depends only on the first character and ignores the configured levels. An empty
            // code, like any other first character, falls back to "D".
            if (c == '2' || c == '3' || c == '4' || c == '9') return "A";
            return "D";
        }

        private static int ParseInt(object o)
        {
            // DBNull and text that is not a valid integer both give 0.
            if (o == null || o == DBNull.Value) return 0;
            int r;
            return int.TryParse(o.ToString(), out r) ? r : 0;
        }
    }
}
