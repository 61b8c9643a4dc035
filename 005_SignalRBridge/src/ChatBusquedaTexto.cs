using System;
using System.Collections.Generic;
using System.Text;

namespace SignalRBridge
{
    /// <summary>
    /// Normalización de texto para buscar ignorando mayúsculas y tildes: descompone cada
    /// carácter (FormD), descarta las marcas de acento y pasa a minúsculas.
    /// </summary>
    public static class ChatBusquedaTexto
    {
        public static string Normalizar(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return string.Empty;
            var sb = new StringBuilder(texto.Length);
            AgregarNormalizado(sb, texto, null, 0);
            return sb.ToString();
        }

        /// <summary>
        /// Normaliza un texto y, opcionalmente, anota por cada carácter resultante la
        /// posición (con desplazamiento) del original de origen.
        /// </summary>
        private static void AgregarNormalizado(StringBuilder sb, string texto,
            List<int> origen, int desplazamiento)
        {
            for (int i = 0; i < texto.Length; i++)
            {
                char c = texto[i];
                // Cada carácter por separado, para que las posiciones por carácter sean
                // correctas; las mitades de un par surrogado (emojis) se copian tal cual.
                string forma = char.IsSurrogate(c)
                    ? c.ToString()
                    : c.ToString().Normalize(NormalizationForm.FormD);
                for (int k = 0; k < forma.Length; k++)
                {
                    char d = forma[k];
                    var cat = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(d);
                    if (cat == System.Globalization.UnicodeCategory.NonSpacingMark) continue;
                    sb.Append(char.ToLowerInvariant(d));
                    if (origen != null) origen.Add(desplazamiento + i);
                }
            }
        }

        /// <summary>¿El texto normalizado contiene el término normalizado?</summary>
        public static bool Contiene(string textoNormalizado, string terminoNormalizado)
        {
            if (string.IsNullOrEmpty(terminoNormalizado)) return true;
            if (textoNormalizado == null) return false;
            return textoNormalizado.IndexOf(terminoNormalizado, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Localiza la primera coincidencia del término dentro del texto ORIGINAL y
        /// devuelve el inicio y el largo (en caracteres) de la zona resaltada. Camina el
        /// texto original acumulando sus formas normalizadas, así que el resaltado
        /// conserva siempre el texto real (mayúsculas y tildes).
        /// </summary>
        public static bool Ubicar(string texto, string termino, out int inicio, out int largo)
        {
            inicio = 0; largo = 0;
            string aguja = Normalizar(termino);
            if (string.IsNullOrEmpty(texto) || aguja.Length == 0) return false;
            var origen = new List<int>(texto.Length);
            var normal = new StringBuilder(texto.Length);
            AgregarNormalizado(normal, texto, origen, 0);
            string hay = normal.ToString();
            int pos = hay.IndexOf(aguja, StringComparison.Ordinal);
            if (pos < 0) return false;

            inicio = origen[pos];
            int finInclusivo = origen[pos + aguja.Length - 1];   // último carácter involucrado
            largo = finInclusivo - inicio + 1;
            return true;
        }

        /// <summary>
        /// Recorta un fragmento del texto con contexto alrededor de la coincidencia,
        /// sustituyendo saltos de línea por espacios y marcando los cortes con elipsis. La
        /// posición resaltada (-1 si no hay) queda ajustada al fragmento devuelto, ya con
        /// la elipsis inicial contada.
        /// </summary>
        public static string Fragmento(string texto, string termino, int contexto,
            out int resaltadoInicio, out int resaltadoLargo)
        {
            resaltadoInicio = -1; resaltadoLargo = 0;
            texto = (texto ?? string.Empty).Replace("\r", " ").Replace("\n", " ");
            if (!Ubicar(texto, termino, out int inicio, out int largo))
            {
                return texto.Length <= contexto * 2
                    ? texto
                    : texto.Substring(0, contexto * 2) + "…";
            }
            int desde = Math.Max(0, inicio - contexto);
            int hasta = Math.Min(texto.Length, inicio + largo + contexto);
            string pre = desde > 0 ? "…" : string.Empty;
            string post = hasta < texto.Length ? "…" : string.Empty;
            resaltadoInicio = pre.Length + (inicio - desde);
            resaltadoLargo = largo;
            return pre + texto.Substring(desde, hasta - desde) + post;
        }
    }
}
