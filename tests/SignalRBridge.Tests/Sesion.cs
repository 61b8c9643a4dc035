/*
 * Logs a user into the ERP over HTTP and keeps the access token and notifier base URL that the hub
 * clients need. It also provides a helper that awaits a task with a ten-second limit. The ERP
 * address comes from ERP_URL when it is set, and from the loopback default otherwise.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace SignalRBridge.Tests
{
    /// <summary>
    /// Sesión en el stand-in del ERP (`erp` en 127.0.0.1:5080, o ERP_URL): su JWT y la base del Notifier
    /// (NotifierBaseUrl) con que el programa crea los clientes de los hubs.
    /// </summary>
    internal sealed class Sesion
    {
        public string Token { get; private set; }
        public string BaseNotifier { get; private set; }

        /// <summary>
        /// Each read gives a delegate that returns Token as it stands at the moment of the call.
        /// </summary>
        public Func<Task<string>> Proveedor => () => Task.FromResult(Token);

        /// <summary>
        /// Relies on BaseNotifier ending in a slash: a base of x/ gives x/hubs/chat.
        /// </summary>
        public string Hub(string nombre) => BaseNotifier + "hubs/" + nombre;

        public static string Erp => Environment.GetEnvironmentVariable("ERP_URL") ?? "http://127.0.0.1:5080/";

        public static async Task<Sesion> IniciarAsync(string usuario, string clave)
        {
            using (var http = new HttpClient { BaseAddress = new Uri(Erp) })
            {
                // Company 1 is always sent, so every session belongs to the same company.
                var cuerpo = JsonSerializer.Serialize(new { usuario, password = clave, codempresa = 1 });
                var r = await http.PostAsync("api/v2/auth/login", new StringContent(cuerpo, Encoding.UTF8, "application/json"));
                string json = await r.Content.ReadAsStringAsync();
                // A failed login fails the test with the response body as its message.
                Assert.True(r.IsSuccessStatusCode, json);
                using (var doc = JsonDocument.Parse(json))
                {
                    string b = doc.RootElement.GetProperty("notifierBaseUrl").GetString();
                    return new Sesion
                    {
                        Token = doc.RootElement.GetProperty("accessToken").GetString(),
                        BaseNotifier = b.EndsWith("/") ? b : b + "/"
                    };
                }
            }
        }

        public static async Task<T> Esperar<T>(Task<T> tarea)
        {
            // WhenAny returns whichever task finished first; if the delay won, the assertion
            // fails. Otherwise, awaiting the task again yields its result or rethrows its
            // exception.
            Assert.True(await Task.WhenAny(tarea, Task.Delay(10000)) == tarea, "No llegó a tiempo.");
            return await tarea;
        }
    }
}
