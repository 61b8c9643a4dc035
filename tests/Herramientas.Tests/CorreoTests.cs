/*
 * Sends an HTML message with an XML attachment and a binary attachment through each of two mail
 * classes to a local aiosmtpd server. It then parses the Maildir file the server writes and checks
 * the recipient header, the subject, the HTML body and the attachment bytes. Enviar owns the
 * setup: it writes both attachments into a fresh temporary folder, picks a free loopback port,
 * starts the server and kills it in a finally block. The sending call under test arrives as a
 * delegate that takes the port and both attachment paths. Partes splits the stored message at its
 * MIME boundary and keys each part by file name or content type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Herramientas.Tests
{
    public class CorreoTests
    {
        /// <summary>
        /// 300 bytes whose values wrap past 255, so the attachment is not plain text. For example,
        /// i = 37 gives 259, which is stored as 3.
        /// </summary>
        static readonly byte[] Binario = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void SendEmail_EntregaCuerpoHtmlYDosAdjuntos()
        {
            // The delegate blocks on the returned Task<bool> through Result, and Enviar asserts
            // that the value is true.
            Enviar((puerto, a1, a2) => new Send_email.Send().Envios("127.0.0.1", "<p>Factura <b>001</b></p>",
                "emisor@empresa.ec", "clave", puerto, false, "cliente@empresa.ec", "Cliente", "Factura 001", a1, a2).Result);
        }

        [Fact]
        public void SendMail_SinSsl_EntregaCuerpoHtmlYDosAdjuntos()
        {
            Enviar((puerto, a1, a2) => new Send_mail.Send_().Envio("127.0.0.1", "<p>Factura <b>001</b></p>",
                "emisor@empresa.ec", "clave", puerto, false, "cliente@empresa.ec", "Cliente", "Factura 001", a1, a2).Result);
        }

        // Arranca aiosmtpd en 127.0.0.1 guardando en un Maildir, envía y comprueba lo que llegó.
        static void Enviar(Func<int, string, string, bool> envio)
        {
            var dir = Procesos.CarpetaTemporal();
            var a1 = Path.Combine(dir, "factura.xml");
            var a2 = Path.Combine(dir, "ride.pdf");
            File.WriteAllText(a1, "<factura><numero>001</numero></factura>");
            File.WriteAllBytes(a2, Binario);
            var buzon = Path.Combine(dir, "buzon");

            // Binding port 0 lets the OS pick a free port. The port number is read and the
            // listener is released, so aiosmtpd can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            using var smtp = Process.Start(new ProcessStartInfo(python,
                $"-m aiosmtpd -n -l 127.0.0.1:{puerto} -c aiosmtpd.handlers.Mailbox \"{buzon}\"") { UseShellExecute = false });
            try
            {
                // Tries a TCP connect up to 100 times, 100 ms apart, which is about ten seconds in
                // all. If the server never listens, the send itself fails the test.
                for (int i = 0; i < 100 && !Escucha(puerto); i++) Thread.Sleep(100);

                Assert.True(envio(puerto, a1, a2));

                // The Mailbox handler stores each message as one file under the Maildir's new
                // folder, so Single also checks that exactly one message arrived. CRLF becomes LF
                // because Partes looks for the blank line as two LF characters.
                var correo = File.ReadAllText(Directory.GetFiles(Path.Combine(buzon, "new")).Single()).Replace("\r\n", "\n");
                var partes = Partes(correo);
                Assert.Contains("To: \"Cliente\" <cliente@empresa.ec>", correo);
                Assert.Contains("Subject: Factura 001", correo);
                Assert.Contains("<p>Factura <b>001</b></p>", Encoding.UTF8.GetString(partes["text/html"]));
                Assert.Equal(File.ReadAllBytes(a1), partes["factura.xml"]);
                Assert.Equal(Binario, partes["ride.pdf"]);
            }
            finally { smtp.Kill(); }
        }

        /// <summary>
        /// A connect that succeeds and is closed at once counts as listening. A refused connection
        /// surfaces as SocketException and returns false.
        /// </summary>
        static bool Escucha(int puerto)
        {
            try { using var c = new TcpClient("127.0.0.1", puerto); return true; }
            catch (SocketException) { return false; }
        }

        // Partes MIME del correo: el cuerpo por su tipo y cada adjunto por su nombre de archivo.
        static Dictionary<string, byte[]> Partes(string correo)
        {
            // Captures the boundary with or without quotes: both boundary="abc" and boundary=abc
            // give abc.
            var limite = Regex.Match(correo, "boundary=\"?([^\"\n;]+)").Groups[1].Value;
            var partes = new Dictionary<string, byte[]>();
            // Skip(1) drops the text before the first delimiter.
            foreach (var parte in correo.Split(new[] { "--" + limite }, StringSplitOptions.None).Skip(1))
            {
                // Headers end at the first blank line; a piece without one is skipped.
                int fin = parte.IndexOf("\n\n");
                if (fin < 0) continue;
                string cabecera = parte.Substring(0, fin), cuerpo = parte.Substring(fin + 2).Trim();
                var nombre = Regex.Match(cabecera, "filename=\"([^\"]+)\"", RegexOptions.IgnoreCase);
                // Attachments are keyed by file name with any directory removed. Other parts are
                // keyed by their Content-Type value, such as text/html. A later part with the same
                // key replaces an earlier one.
                var clave = nombre.Success ? Path.GetFileName(nombre.Groups[1].Value)
                    : Regex.Match(cabecera, "content-type: ([^;\n]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                // Base64 bodies are decoded to raw bytes. Any other body is kept as the UTF-8
                // bytes of its trimmed text.
                partes[clave] = Regex.IsMatch(cabecera, "transfer-encoding: base64", RegexOptions.IgnoreCase)
                    ? Convert.FromBase64String(cuerpo) : Encoding.UTF8.GetBytes(cuerpo);
            }
            return partes;
        }
    }
}
