using System;

namespace Entidades.Client
{
    /// <summary>
    /// Nombre con que se guarda la imagen de un artículo: el código sin
    /// espacios a los lados. Null si el código está vacío o no sirve como
    /// nombre de archivo.
    /// </summary>
    public static class ArticuloImagenContract
    {
        private static readonly char[] NoValidos = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        public static string NombreBase(string codarticulo)
        {
            if (string.IsNullOrWhiteSpace(codarticulo)) return null;

            string nombre = codarticulo.Trim();
            if (nombre == "." || nombre == "..") return null;
            if (nombre.IndexOfAny(NoValidos) >= 0) return null;
            foreach (char c in nombre)
                if (char.IsControl(c)) return null;

            return nombre;
        }
    }
}
