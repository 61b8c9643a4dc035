/*
 * Shared helpers for the caja-chica clients: Q and Fecha format query-string values, and GetAsync
 * sends a GET, throws on a non-success status and otherwise decodes the JSON body into T.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    internal static class CajaChicaHttp
    {
        public static string Q(string valor)
        {
            // A null value becomes an empty parameter, for example "codcaja=", instead of
            // throwing.
            return Uri.EscapeDataString(valor ?? "");
        }

        public static string Fecha(DateTime fecha)
        {
            return fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static async Task<T> GetAsync<T>(HttpClient http, string ruta)
        {
            using (var respuesta = await http.GetAsync(ruta).ConfigureAwait(false))
            {
                respuesta.EnsureSuccessStatusCode();
                return await respuesta.Content
                    .ReadFromJsonAsync<T>()
                    .ConfigureAwait(false);
            }
        }
    }
}
