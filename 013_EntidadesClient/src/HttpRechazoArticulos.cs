using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Entidades.Client
{
    // Guardarraíl de vigencia de artículos.
    // La API rechaza una compra/venta con un artículo desactivado con code
    // ARTICULO_NO_VIGENTE. El cliente inspecciona esa respuesta, extrae los códigos rechazados
    // y dispara este evento; los suscriptores filtran esos artículos antes del reintento.
    public static class HttpRechazoArticulos
    {
        public const string CodigoNoVigente = "ARTICULO_NO_VIGENTE";

        // Líneas del mensaje del backend: "- CÓD:MOTIVO" (guion seguido de espacio y del código hasta ':').
        private static readonly Regex LineaArticulo =
            new Regex("(?m)^\\s*-\\s+(?<cod>[^\\s:]+)", RegexOptions.CultureInvariant);

        public static event Action<IReadOnlyList<string>> Recibido;

        internal static async Task InspeccionarAsync(HttpResponseMessage resp)
        {
            try
            {
                if (Recibido == null || resp?.Content == null) return;
                await resp.Content.LoadIntoBufferAsync().ConfigureAwait(false);
                var cuerpo = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(cuerpo) || cuerpo.IndexOf(CodigoNoVigente, StringComparison.Ordinal) < 0)
                    return;
                var codigos = ExtraerCodigos(cuerpo);
                if (codigos.Count > 0) Recibido?.Invoke(codigos);
            }
            catch
            {
                // best-effort: nunca bloquea la respuesta original del error.
            }
        }

        public static IReadOnlyList<string> ExtraerCodigos(string cuerpo)
        {
            if (string.IsNullOrEmpty(cuerpo)) return Array.Empty<string>();
            // El detail puede venir desnormalizado: dentro del string JSON los "\n" estan
            // escapados como el literal de 2 chars `\n` y la regex (?m)^ no los reconoce como
            // fin de linea. Se normalizan antes de cazar las lineas "- CÓD:MOTIVO".
            var plano = cuerpo.Replace("\\r\\n", "\n").Replace("\\n", "\n").Replace("\\r", "\n");
            return LineaArticulo.Matches(plano).Cast<Match>()
                .Select(m => m.Groups["cod"].Value.Trim())
                .Where(c => c.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Take(100)
                .ToList();
        }
    }
}
