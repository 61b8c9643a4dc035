// Miembros de .NET 5+ que la sonda llama y que .NET Framework 4.8 no tiene:
// Convert.ToHexString y string.Contains(string, StringComparison).
using System;
using System.Text;

internal static class Compatibilidad
{
    extension(Convert)
    {
        public static string ToHexString(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }

    public static bool Contains(this string texto, string valor, StringComparison comparacion)
        => texto.IndexOf(valor, comparacion) >= 0;
}
