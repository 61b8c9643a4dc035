// Ejemplo de SignalRBridge: presencia, notificaciones, facturas y transferencia de archivos contra el Notifier.
// Uso: Ejemplo.exe [urlErp]                 inicia sesión en el ERP (admin/clave123, empresa 1) y usa su NotifierBaseUrl
//      Ejemplo.exe <urlNotifier> <token>    usa esa base del Notifier y ese JWT (y el ERP de 127.0.0.1:5080)
// Guarda una factura en el ERP (api/factura/guardar) y muestra el aviso que llega por el hub de facturas.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SignalRBridge;

namespace Ejemplo
{
    static class Program
    {
        /// <summary>
        /// Runs the async flow to completion on this thread. Any exception becomes exit code 1 with
        /// its message on stderr, and success returns 0.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in AggregateException, so the catch prints the real message.
                EjecutarAsync(args).GetAwaiter().GetResult();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }

        static async Task EjecutarAsync(string[] args)
        {
            string baseNotifier, token;
            // With exactly one argument, that argument is the ERP base. With none, or with two or
            // more, the local default is used, because the two-argument form supplies the Notifier
            // and token instead.
            string erp = args.Length == 1 ? args[0] : "http://127.0.0.1:5080/";
            if (args.Length >= 2)
            {
                baseNotifier = args[0];
                token = args[1];
            }
            else
            {
                // With fewer than two arguments, the program logs in to the ERP and reads
                // accessToken and notifierBaseUrl from the JSON reply. A non-success status throws
                // with the response body in the message.
                using (var http = new HttpClient { BaseAddress = new Uri(erp) })
                {
                    var cuerpo = new StringContent("{\"usuario\":\"admin\",\"password\":\"clave123\",\"codempresa\":1}", Encoding.UTF8, "application/json");
                    var respuesta = await http.PostAsync("api/v2/auth/login", cuerpo);
                    string json = await respuesta.Content.ReadAsStringAsync();
                    if (!respuesta.IsSuccessStatusCode) throw new InvalidOperationException("Login rechazado: " + json);
                    using (var doc = JsonDocument.Parse(json))
                    {
                        // GetProperty throws KeyNotFoundException if either field is missing from
                        // the reply.
                        token = doc.RootElement.GetProperty("accessToken").GetString();
                        baseNotifier = doc.RootElement.GetProperty("notifierBaseUrl").GetString();
                    }
                }
                Console.WriteLine("Sesión iniciada en " + erp + "; Notifier: " + baseNotifier);
            }
            // The trailing slash makes each appended "hubs/..." a new path segment instead of
            // being glued onto the last one.
            if (!baseNotifier.EndsWith("/")) baseNotifier += "/";
            // Every hub client asks this provider for the token. It always returns the same
            // string, so the token is never refreshed during the run.
            Func<Task<string>> proveedor = () => Task.FromResult(token);

            // Presencia: conectados y cambio de estado.
            using (var presencia = new PresenceHubBridgeClient(baseNotifier + "hubs/presence", proveedor))
            {
                // TaskCompletionSource turns the event into something awaitable. TrySetResult is
                // used because UsuariosActualizados can fire many times, and only the first match
                // completes the task without throwing on later ones.
                var cambio = new TaskCompletionSource<UsuarioConectado>();
                // The handler is attached before StartAsync, so updates raised once the connection
                // starts reach it. It completes only when the updated list contains a user in the
                // status set below.
                presencia.UsuariosActualizados += lista =>
                {
                    var u = lista.Find(x => x.Estado == "en descanso");
                    if (u != null) cambio.TrySetResult(u);
                };
                await presencia.StartAsync();
                foreach (var u in await presencia.GetConnectedAsync())
                    Console.WriteLine("Presencia: " + u.Usuario + " (" + u.Nombre + ") " + u.Estado);
                await presencia.SetPresenceStatusAsync("en descanso", "Vuelvo en 10 minutos");
                var nuevo = await Esperar(cambio.Task, "el cambio de presencia");
                Console.WriteLine("Presencia: " + nuevo.Usuario + " ahora " + nuevo.Estado + ": " + nuevo.MensajePersonal);
                await presencia.StopAsync();
            }

            // Notificaciones: suscribirse al inquilino, enviar y recibir.
            using (var notificaciones = new NotificacionesHubBridgeClient(baseNotifier + "hubs/notificaciones", proveedor))
            {
                var recibida = new TaskCompletionSource<NotificacionPayload>();
                notificaciones.NotificacionGeneralRecibida += p => recibida.TrySetResult(p);
                await notificaciones.StartAsync();
                // Subscribing before sending lets this same client receive its own tenant
                // broadcast, which is what the wait below expects.
                await notificaciones.SubscribeTenantAsync();
                await notificaciones.EnviarTenantAsync(new NotificacionPayload { Tipo = "AVISO", Titulo = "Cierre de caja", Mensaje = "La caja 01 cierra a las 18:00." });
                var p2 = await Esperar(recibida.Task, "la notificación");
                Console.WriteLine("Notificación de " + p2.Desde + " (" + p2.Fecha + "): " + p2.Titulo + " - " + p2.Mensaje);
                await notificaciones.UnsubscribeTenantAsync();
                await notificaciones.StopAsync();
            }

            // Facturas: suscripción al inquilino; la factura que se guarda en el ERP llega por NuevaFacturaRegistrada.
            using (var facturas = new FacturaHubBridgeClient(baseNotifier + "hubs/facturas", proveedor))
            {
                var llegada = new TaskCompletionSource<NuevaFacturaPayload>();
                facturas.NuevaFacturaRegistrada += f => llegada.TrySetResult(f);
                await facturas.StartAsync();
                await facturas.SubscribeTenantAsync();
                Console.WriteLine("Facturas: suscrito al inquilino.");
                using (var http = new HttpClient { BaseAddress = new Uri(erp) })
                {
                    // The ERP request reuses the Notifier JWT as a Bearer header. Saving the
                    // invoice is what makes the facturas hub raise NuevaFacturaRegistrada.
                    http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                    // fecemis is today at local midnight in yyyy-MM-ddT00:00:00 form, with no
                    // time-zone offset.
                    var factura = "{\"codfactura\":0,\"codempresa\":1,\"esModificacion\":false,\"factura\":{\"codcliente\":\"C001\",\"fecemis\":\""
                        + DateTime.Today.ToString("yyyy-MM-ddT00:00:00") + "\",\"total\":115}}";
                    var guardada = await http.PostAsync("api/factura/guardar", new StringContent(factura, Encoding.UTF8, "application/json"));
                    guardada.EnsureSuccessStatusCode();
                }
                var f2 = await Esperar(llegada.Task, "el aviso de la factura");
                // Fecha is nullable, so ?. prints nothing instead of throwing when it is null.
                Console.WriteLine("Factura nueva " + f2.CodFactura + " del " + f2.Fecha?.ToString("yyyy-MM-dd") + ": " + f2.Cliente + " (RUC " + f2.Ruc + ")");
                await facturas.UnsubscribeTenantAsync();
                await facturas.StopAsync();
            }

            // Transferencia de archivos: un archivo de 150 KB en trozos de 64 KB.
            string archivo = Path.Combine(Path.GetTempPath(), "ejemplo-signalr.bin");
            // 150 * 1024 = 153600 bytes. At 64 KB per chunk that makes 3 chunks: 65536, 65536 and
            // a last chunk of 22528 bytes.
            var datos = new byte[150 * 1024];
            // Seed 7 produces the same byte content on every run.
            new Random(7).NextBytes(datos);
            File.WriteAllBytes(archivo, datos);
            using (var transferencia = new FileTransferHubBridgeClient(baseNotifier + "hubs/filetransfer", proveedor))
            {
                var fin = new TaskCompletionSource<FileTransferCompletedPayload>();
                transferencia.ProgresoRecibido += p => Console.WriteLine("Archivo: trozo " + (p.ChunkIndex + 1) + " de " + p.TotalChunks);
                transferencia.TransferenciaCompletada += p => fin.TrySetResult(p);
                // A failure faults the same task, so Esperar rethrows it as
                // InvalidOperationException carrying the server's error text.
                transferencia.TransferenciaFallida += p => fin.TrySetException(new InvalidOperationException(p.Error));
                await transferencia.StartAsync();
                await transferencia.SendFileAsync(archivo, "1790012345001");
                var r = await Esperar(fin.Task, "el archivo");
                Console.WriteLine("Archivo recibido por el servidor: " + r.SavedPath);
                await transferencia.StopAsync();
            }
            File.Delete(archivo);
        }

        /// <summary>
        /// Waits at most 10 seconds. WhenAny returns whichever task finishes first: if that is the
        /// delay, a TimeoutException names what was awaited; otherwise awaiting tarea returns its
        /// result or rethrows its fault.
        /// </summary>
        static async Task<T> Esperar<T>(Task<T> tarea, string que)
        {
            if (await Task.WhenAny(tarea, Task.Delay(10000)) != tarea) throw new TimeoutException("No llegó " + que + ".");
            return await tarea;
        }
    }
}
