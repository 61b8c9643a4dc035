using System.Text;

namespace Entidades.Contracts.Identificacion
{
    /// <summary>
    /// Validación y clasificación de cédula, RUC (persona natural, sociedad y
    /// entidad pública) y pasaporte de Ecuador. Algoritmo GEN-C-009 del SRI:
    /// módulo 10 para la cédula y la persona natural, módulo 11 para la
    /// sociedad y la entidad pública.
    /// </summary>
    public static class IdentificacionEc
    {

        /// <summary>
        /// Número de consumidor final: se clasifica como ConsumidorFinal,
        /// persona natural.
        /// </summary>
        public const string NumeroConsumidorFinal = "9999999999999";

        /// <summary>
        /// Longitud máxima de RUC, cédula o pasaporte.
        /// </summary>
        public const int LongitudMaxima = 13;

        /// <summary>Largo de la casilla (RUC / cédula / pasaporte).</summary>
        public const int LongitudMaximaCasilla = 20;

        public const string MensajeMarqueCasilla =
            "Si es extranjero o pasaporte, marque la casilla";

        /// <summary>Quita espacios, guiones y puntos para normalizar cualquier
        /// identificación antes de validar, buscar o ingresar.</summary>
        public static string Normalizar(string? texto)
        {
            if (string.IsNullOrEmpty(texto)) return "";
            var sb = new StringBuilder(texto.Length);
            foreach (char c in texto!)
            {
                if (char.IsWhiteSpace(c) || c == '-' || c == '.') continue;
                sb.Append(c);
            }
            return sb.ToString();
        }

        // Pesos oficiales de los algoritmos GEN-C-009 del SRI.
        private static readonly int[] CoefSociedad = { 4, 3, 2, 7, 6, 5, 4, 3, 2 };
        private static readonly int[] CoefPublico = { 3, 2, 7, 6, 5, 4, 3, 2 };

        // ---------------------------------------------------------------
        // Aviso de cédula no verificable
        // ---------------------------------------------------------------

        /// <summary>
        /// Diez dígitos, no repetidos, que no pasan como cédula válida: se
        /// admiten con aviso.
        /// </summary>
        public static bool EsCedulaAdmitidaConAviso(string? texto)
        {
            string n = Normalizar(texto);
            return n.Length == 10 && SoloDigitos(n) && !EsDigitoRepetido(n)
                && Clasificar(n).Tipo == TipoIdentificacionEc.Invalido;
        }

        /// <summary>Texto del aviso no bloqueante, o null si el número no califica.</summary>
        public static string? AvisoCedula(string? texto)
            => EsCedulaAdmitidaConAviso(texto)
                ? "La cédula " + Normalizar(texto) + " no pasa la verificación. Se guardó tal como la escribió; revise que sea correcta."
                : null;

        // ---------------------------------------------------------------
        // Clasificación y coincidencia de RUC
        // ---------------------------------------------------------------

        /// <summary>
        /// Tipo y tipo de persona GALVEFEN de la identificación: 10 dígitos válidos
        /// son cédula; 13 dígitos se clasifican como RUC de persona natural,
        /// entidad pública o sociedad.
        /// </summary>
        public static ClasificacionIdentificacion Clasificar(string? texto,
            bool esPasaporte = false, bool esExterior = false)
        {
            string n = Normalizar(texto);
            var r = new ClasificacionIdentificacion { Numero = n };

            if (esPasaporte) { r.Tipo = TipoIdentificacionEc.Pasaporte; return r; }
            if (esExterior) { r.Tipo = TipoIdentificacionEc.Exterior; return r; }

            // Consumidor final: no se consulta ni se valida, pero se graba
            // como persona natural.
            if (n == NumeroConsumidorFinal)
            {
                r.Tipo = TipoIdentificacionEc.ConsumidorFinal;
                r.TipoPersona = "N";
                return r;
            }

            if (EsDigitoRepetido(n))
                return Invalido(r, "La identificacion no puede ser un mismo digito repetido.");

            if ((n.Length != 10 && n.Length != LongitudMaxima) || !SoloDigitos(n))
                return Invalido(r, MensajeMarqueCasilla);

            int tercer = D(n, 2);

            if (n.Length == 10)
            {
                int prov = D(n, 0) * 10 + D(n, 1);
                if ((prov < 1 || prov > 24) && prov != 30)
                    return Invalido(r, "El codigo de provincia de la identificacion no es valido.");
                if (tercer > 5 || !Modulo10(n))
                    return Invalido(r, "La cedula no es valida.");
                return Valido(r, TipoIdentificacionEc.Cedula, "N");
            }

            int prov13 = D(n, 0) * 10 + D(n, 1);
            bool provValida = (prov13 >= 1 && prov13 <= 24) || prov13 == 30;
            bool sufijoElectronico = provValida && n.EndsWith("001", System.StringComparison.Ordinal);

            if (sufijoElectronico && tercer <= 5 && Modulo10(n))
                return Valido(r, TipoIdentificacionEc.RucNatural, "N");

            if (tercer == 6)
            {
                Valido(r, TipoIdentificacionEc.RucPublico, "J");
                r.Consultable = sufijoElectronico && D(n, 9) == 0 && Modulo11(n, CoefPublico, 8);
                return r;
            }

            Valido(r, TipoIdentificacionEc.RucSociedad, "J");
            r.Consultable = sufijoElectronico && tercer == 9;
            return r;
        }

        public static bool EsCedula(string? texto)
            => Clasificar(texto).Tipo == TipoIdentificacionEc.Cedula;

        /// <summary>
        /// 13 dígitos con forma de RUC (provincia válida y sufijo 001) que
        /// <see cref="Clasificar"/> no da por válidos.
        /// </summary>
        public static bool AdmiteComoSociedad(string? texto)
        {
            string n = Normalizar(texto);
            if (n.Length != LongitudMaxima || !SoloDigitos(n) || EsDigitoRepetido(n)) return false;
            if (Clasificar(n).EsValido) return false; // los válidos ya entran por el flujo normal
            int prov = D(n, 0) * 10 + D(n, 1);
            return ((prov >= 1 && prov <= 24) || prov == 30)
                && n.EndsWith("001", System.StringComparison.Ordinal);
        }

        public static bool EsTipoSociedad(string? tipoPersona)
        {
            string t = (tipoPersona ?? "").Trim().ToUpperInvariant();
            return t == "J" || t == "02" || t == "SOCIEDAD";
        }

        /// <summary>
        /// Código de tipo de proveedor del GALVEFEN a partir del tipo de persona que
        /// guarda el sistema (persona natural 01 / sociedad 02). Cualquier otro
        /// valor devuelve cadena vacía.
        /// </summary>
        public static string TipoProveedorGalvefen(string? tipoPersona)
        {
            switch ((tipoPersona ?? "").Trim().ToUpperInvariant())
            {
                case "N": return "01";
                case "J": return "02";
                default: return "";
            }
        }

        // === Algoritmos oficiales SRI GEN-C-009 ============================

        public static bool Modulo10(string? d)
        {
            if (d == null || d.Length < 10 || !SoloDigitos(d.Substring(0, 10))) return false;
            int suma = 0;
            for (int i = 0; i < 9; i++)
            {
                int p = D(d, i) * (i % 2 == 0 ? 2 : 1);
                suma += p > 9 ? p - 9 : p;
            }
            return (10 - suma % 10) % 10 == D(d, 9);
        }

        public static bool Modulo11Sociedad(string? d)
            => d != null && d.Length >= 10 && SoloDigitos(d.Substring(0, 10)) && Modulo11(d, CoefSociedad, 9);

        public static bool Modulo11Publico(string? d)
            => d != null && d.Length >= 9 && SoloDigitos(d.Substring(0, 9)) && Modulo11(d, CoefPublico, 8);

        /// <summary>
        /// Verdadero si todos los dígitos son el mismo (0…9 repetido).
        /// </summary>
        public static bool EsDigitoRepetido(string? n)
        {
            if (string.IsNullOrEmpty(n) || !SoloDigitos(n))
                return false;
            for (int i = 1; i < n.Length; i++)
            {
                if (n![i] != n[0])
                    return false;
            }
            return true;
        }

        // === Coincidencia por número =======================================

        /// <summary>
        /// Clave para comparar RUC: el número sin espacios en los extremos si
        /// tiene 10 o 13 dígitos; null si no califica o es un dígito repetido
        /// (salvo el consumidor final).
        /// </summary>
        public static string? ClaveRuc(string? ruc)
        {
            string n = (ruc ?? "").Trim(' ');
            if ((n.Length != 10 && n.Length != LongitudMaxima) || !SoloDigitos(n)) return null;
            if (n == NumeroConsumidorFinal) return NumeroConsumidorFinal;
            if (EsDigitoRepetido(n)) return null;
            return n;
        }

        /// <summary>
        /// Números parecidos para buscar por número (jamás por nombre): la
        /// cédula con sufijo 001, o el RUC de persona natural sin él.
        /// </summary>
        public static string[] NumerosParecidos(string? ruc)
        {
            string? n = ClaveRuc(ruc);
            if (n == null || n == NumeroConsumidorFinal) return System.Array.Empty<string>();
            if (n.Length == 10) return new[] { n + "001" };
            if (n.Length == LongitudMaxima && n[2] >= '0' && n[2] <= '5'
                && n.EndsWith("001", System.StringComparison.Ordinal)) return new[] { n.Substring(0, 10) };
            return System.Array.Empty<string>();
        }

        // === Auxiliares ====================================================

        private static bool Modulo11(string d, int[] coef, int posVerificador)
        {
            int suma = 0;
            for (int i = 0; i < coef.Length; i++) suma += D(d, i) * coef[i];
            int residuo = suma % 11;
            if (residuo == 1) return false; // daría verificador 10, que no es válido
            int verif = residuo == 0 ? 0 : 11 - residuo;
            return verif == D(d, posVerificador);
        }

        private static bool SoloDigitos(string s)
        {
            if (s.Length == 0) return false;
            foreach (char c in s) if (c < '0' || c > '9') return false;
            return true;
        }

        private static int D(string s, int i) => s[i] - '0';

        private static ClasificacionIdentificacion Invalido(ClasificacionIdentificacion r, string mensaje)
        {
            r.Tipo = TipoIdentificacionEc.Invalido;
            r.TipoPersona = "";
            r.Consultable = false;
            r.Mensaje = mensaje;
            return r;
        }

        private static ClasificacionIdentificacion Valido(ClasificacionIdentificacion r,
            TipoIdentificacionEc tipo, string tipoPersona)
        {
            r.Tipo = tipo;
            r.TipoPersona = tipoPersona;
            r.Consultable = true;
            r.Mensaje = "";
            return r;
        }
    }
}
