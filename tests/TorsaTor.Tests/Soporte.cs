/*
 * Sets up the HTTPS test server and the technician client for tests. Preparar points
 * XDG_CONFIG_HOME and XDG_DATA_HOME at a per-process temp folder. Then, at most once per process,
 * Confiar fetches the server's certificate over a raw TLS handshake, writes it as PEM and imports
 * it with cert-sync. Unirse logs in with a password and a code from Totp, joins the session by
 * code and opens a WebSocket with the token the session returns. Recibir and Texto read what
 * arrives on that socket.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TorsaTor.Core;

namespace TorsaTor.Tests
{
    /// <summary>El servidor de soporte de prueba (stubs/Servidores torsator 5084, HTTPS) y el técnico
    /// que se conecta a él. Su certificado se confía en un almacén de Mono propio de la prueba.</summary>
    internal static class Soporte
    {
        public const string Url = "https://127.0.0.1:5084";
        public const string ClaveEnrolamiento = "clave-enrolamiento-de-prueba-0123456789abcdef";
        /// <summary>
        /// The process id in the folder name keeps test runs that happen at the same time apart.
        /// </summary>
        public static readonly string Carpeta = Path.Combine(Path.GetTempPath(), "torsator-pruebas-" + Process.GetCurrentProcess().Id);
        public static string Configuracion => Path.Combine(Carpeta, "config");
        public static string DatosUsuario => Path.Combine(Carpeta, "datos");
        /// <summary>
        /// Lazy runs Confiar once per process, however many tests call Preparar. A failure is
        /// cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<bool> confiado = new Lazy<bool>(Confiar);

        /// <summary>Para este proceso y los Agent que arranca: el almacén de certificados y los
        /// registros van a la carpeta de la prueba.</summary>
        public static void Preparar()
        {
            // These are set before the certificate import so that the cert-sync child process
            // inherits them.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Configuracion);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DatosUsuario);
            _ = confiado.Value;
        }

        private static bool Confiar()
        {
            Directory.CreateDirectory(Configuracion);
            // The validation callback fills this with the raw DER bytes. The callback returns true
            // so the handshake finishes even though the certificate is not trusted yet.
            byte[] recibido = null;
            using (var tcp = new TcpClient("127.0.0.1", 5084))
            using (var tls = new SslStream(tcp.GetStream(), false, (s, c, ch, e) => { recibido = c.GetRawCertData(); return true; }))
                tls.AuthenticateAsClient("127.0.0.1");
            var pem = Path.Combine(Carpeta, "servidor.pem");
            File.WriteAllText(pem, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(recibido, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
            using (var sync = Process.Start(new ProcessStartInfo("cert-sync", "--quiet --user " + pem) { UseShellExecute = false }))
                sync.WaitForExit();
            return true;
        }

        public static async Task<JsonElement> Post(HttpClient http, string ruta, object cuerpo)
        {
            var respuesta = await http.PostAsync(ruta, new StringContent(JsonSerializer.Serialize(cuerpo, Protocol.Json), Encoding.UTF8, "application/json"));
            respuesta.EnsureSuccessStatusCode();
            return JsonDocument.Parse(await respuesta.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>El técnico: entra con contraseña y 2FA, se une con el código y abre el canal.</summary>
        public static async Task<ClientWebSocket> Unirse(string codigo)
        {
            using var http = new HttpClient { BaseAddress = new Uri(Url) };
            // The login token is used only to create the session. The WebSocket URI gets the
            // separate technicianToken from the session reply.
            var token = (await Post(http, "api/technicians/login", new TechnicianLogin("soporte", "clave-tecnico", Totp()))).GetProperty("token").GetString();
            var sesion = await Post(http, "api/sessions", new { code = codigo, technicianToken = token });
            var socket = new ClientWebSocket();
            await socket.ConnectAsync(Protocol.ApiUri(new Uri(Url), "ws", sesion.GetProperty("technicianToken").GetString()), CancellationToken.None);
            return socket;
        }

        // El código del autenticador para el secreto JBSWY3DPEHPK3PXP de datos/torsator.json.
        public static string Totp()
        {
            // The counter is Unix seconds divided by 30. The reverse turns BitConverter's
            // little-endian bytes into the big-endian counter that gets hashed.
            var paso = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
            Array.Reverse(paso);
            using var hmac = new HMACSHA1(new byte[] { 0x48, 0x65, 0x6c, 0x6c, 0x6f, 0x21, 0xde, 0xad, 0xbe, 0xef });
            var h = hmac.ComputeHash(paso);
            // The low 4 bits of the last hash byte pick an offset from 0 to 15. The four bytes
            // there are read big-endian as a 31-bit number, with the top bit masked by 0x7F. That
            // number is taken modulo 1,000,000 and padded to six digits, so 4321 becomes "004321".
            var o = h[h.Length - 1] & 0xF;
            return (((h[o] & 0x7F) << 24 | h[o + 1] << 16 | h[o + 2] << 8 | h[o + 3]) % 1000000).ToString("D6");
        }

        public static async Task<(WebSocketMessageType Tipo, byte[] Datos)> Recibir(WebSocket socket, int segundos = 30)
        {
            // Each receive has its own deadline, 30 seconds by default. A null result from
            // Protocol.ReceiveAsync means no message came back, and it becomes an IOException.
            using var plazo = new CancellationTokenSource(TimeSpan.FromSeconds(segundos));
            return (await Protocol.ReceiveAsync(socket, Protocol.MaximumWebSocketBytes, plazo.Token))
                ?? throw new IOException("El servidor cerró el canal.");
        }

        public static string Texto(byte[] datos) => Encoding.UTF8.GetString(datos);
    }
}
