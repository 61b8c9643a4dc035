/*
 * Builds a JSON request holding SMTP settings, recipient lists, an HTML body and Base64 file
 * attachments, then POSTs it to a mail API and reports success as a bool. The two shorter
 * overloads both funnel into the twelve-parameter method. That method resolves the URL with UrlApi
 * and splits address text with SplitCorreos. It fills an EmailRequest with AdjuntoItem entries,
 * serializes it with Newtonsoft.Json and posts it through the shared HttpClient. Each step writes
 * through LogHelper, which appends to a daily file under a process-wide lock. The static
 * HttpClient and that lock are the only state shared between calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AplicacionContable
{
    /// <summary>
    /// All members are static, so concurrent sends from anywhere in the process share one
    /// connection pool and one log lock, and no instance setup is needed before calling.
    /// </summary>
    public static class EnvioCorreoApiHelper
    {
        /// <summary>
        /// One instance is shared by every call so sockets are reused; per-request timeouts come
        /// from the token source below, not from HttpClient.Timeout.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Returns true only when the API answers with a success status. Missing or unreadable
        /// attachments do not stop the send; they are logged and the mail goes out without them.
        /// Null config, a non-numeric port, a serialization failure, a timeout or any HTTP error
        /// all return false instead of throwing.
        /// </summary>
        public static async Task<bool> EnviarCorreoPorApiAsync(
            DorraVio.Utiles.ConfigCorreo configCorreo,
            string destinatariosTexto,
            string asunto,
            string cuerpoHtml,
            string rutaXml,
            string rutaXml_sri,
            string rutaPdf,
            string urlApi,
            string rutalogo = "",
            string ccTexto = "",
            string ccoTexto = "",
            string usuarioNombre = "Bradaren"
        )
        {
            // Started before the URL is resolved, so the total reported in the final log line
            // includes configuration lookup, serialization and the HTTP round trip.
            Stopwatch swTotal = Stopwatch.StartNew();
            // Runs before the try block and overwrites the caller's urlApi. Every later log line
            // and the POST therefore use the resolved address; when CorreoApiUrl is configured,
            // the value passed in is ignored.
            urlApi = UrlApi(urlApi);

            try
            {
                // usuarioNombre is only written to this log line; it is not copied into the
                // request sent to the API.
                LogHelper.Info(
                    "EnviarCorreoPorApiAsync",
                    "INICIO envío correo API | urlApi=" + urlApi +
                    " | asunto=" + asunto +
                    " | usuarioNombre=" + usuarioNombre
                );

                // Checked before any getter on configCorreo is called, so the method fails with a
                // log entry rather than a NullReferenceException caught by the outer handler.
                if (configCorreo == null)
                {
                    LogHelper.Error(
                        "EnviarCorreoPorApiAsync",
                        "configCorreo llegó null."
                    );
                    return false;
                }

                // Each list is never null, even for empty input, so the JSON always carries arrays
                // and the counts below are safe to log.
                List<string> destinatarios = SplitCorreos(destinatariosTexto);
                List<string> cc = SplitCorreos(ccTexto);
                List<string> cco = SplitCorreos(ccoTexto);

                LogHelper.Info(
                    "EnviarCorreoPorApiAsync",
                    "Correos procesados | para=" + destinatarios.Count +
                    " | cc=" + cc.Count +
                    " | cco=" + cco.Count
                );

                // The zero is only a definite-assignment placeholder; every path that reaches the
                // request uses the parsed value.
                int smtpPuerto = 0;

                // int.Parse throws on empty, non-numeric or out-of-range text such as "25a" or
                // "99999999999"; the send is aborted because no SMTP port can be assumed.
                try
                {
                    smtpPuerto = int.Parse(configCorreo.getCorreoPort());
                }
                catch (Exception exPort)
                {
                    // getCorreoPort is called again here, so the logged value is whatever it
                    // returns on this second call.
                    LogHelper.Error(
                        "EnviarCorreoPorApiAsync",
                        "No se pudo convertir el puerto SMTP. Valor recibido: " +
                        configCorreo.getCorreoPort(),
                        exPort
                    );
                    return false;
                }

                // The SMTP password travels in this body; it is left out of the configuration log
                // line that follows, and the JSON text itself is never logged, only its length.
                EmailRequest request = new EmailRequest
                {
                    smtpServidor = configCorreo.getCorreoHost(),
                    smtpPuerto = smtpPuerto,
                    smtpEmail = configCorreo.getCorreoRemitente(),
                    smtpPassword = configCorreo.getCorreoPass(),
                    usarSSL = configCorreo.isSslHabilitado(),
                    destinatarios = destinatarios,
                    cc = cc,
                    cco = cco,
                    asunto = asunto,
                    mensajeHtml = cuerpoHtml,
                    adjuntosXml = new List<AdjuntoItem>(),
                    adjuntosPdf = new List<AdjuntoItem>()
                };

                // Logged after the request is built, so it shows the values taken once from the
                // configCorreo getters and actually placed in the body.
                LogHelper.Info(
                    "EnviarCorreoPorApiAsync",
                    "Configuración SMTP | host=" + request.smtpServidor +
                    " | puerto=" + request.smtpPuerto +
                    " | remitente=" + request.smtpEmail +
                    " | ssl=" + request.usarSSL
                );

                // Each attachment has its own try block so a locked or unreadable file skips only
                // that attachment and the rest of the request still goes out.
                try
                {
                    // The three-way check turns a blank path or a missing file into a warning.
                    // File.Exists also returns false for a directory path or a path the process
                    // may not see, so those cases are warned about rather than treated as errors.
                    if (string.IsNullOrWhiteSpace(rutaPdf))
                    {
                        LogHelper.Warn(
                            "EnviarCorreoPorApiAsync",
                            "rutaPdf vacía o null."
                        );
                    }
                    else if (!File.Exists(rutaPdf))
                    {
                        LogHelper.Warn(
                            "EnviarCorreoPorApiAsync",
                            "No existe PDF: " + rutaPdf
                        );
                    }
                    else
                    {
                        // The size logged here is read before the bytes. If the file changes in
                        // between, the logged size and the attached byte count can differ.
                        FileInfo fiPdf = new FileInfo(rutaPdf);

                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "PDF encontrado | ruta=" + rutaPdf +
                            " | tamaño=" + fiPdf.Length + " bytes"
                        );

                        // The whole file is held in memory and then again as Base64, which is
                        // about four thirds larger: a 300 000-byte PDF becomes a 400 000-character
                        // string.
                        byte[] pdfBytes = File.ReadAllBytes(rutaPdf);

                        // Only the file name, without its folder, is sent. Two attachments from
                        // different folders with the same name therefore arrive under the same
                        // name.
                        request.adjuntosPdf.Add(new AdjuntoItem
                        {
                            nombre = Path.GetFileName(rutaPdf),
                            contenidoBase64 = Convert.ToBase64String(pdfBytes)
                        });

                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "PDF adjuntado correctamente | nombre=" + Path.GetFileName(rutaPdf) +
                            " | bytes=" + pdfBytes.Length
                        );
                    }
                }
                catch (Exception exPdf)
                {
                    // Add runs only after the read and the Base64 conversion succeed, so a failure
                    // here leaves adjuntosPdf empty, never holding a partial item.
                    LogHelper.Error(
                        "EnviarCorreoPorApiAsync",
                        "Error al leer/adjuntar PDF: " + rutaPdf,
                        exPdf
                    );
                }

                try
                {
                    // Same rules as the PDF block. An XML found here is added first to
                    // adjuntosXml, ahead of the tax-authority XML.
                    if (string.IsNullOrWhiteSpace(rutaXml))
                    {
                        LogHelper.Warn(
                            "EnviarCorreoPorApiAsync",
                            "rutaXml vacía o null."
                        );
                    }
                    else if (!File.Exists(rutaXml))
                    {
                        LogHelper.Warn(
                            "EnviarCorreoPorApiAsync",
                            "No existe XML: " + rutaXml
                        );
                    }
                    else
                    {
                        FileInfo fiXml = new FileInfo(rutaXml);

                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "XML encontrado | ruta=" + rutaXml +
                            " | tamaño=" + fiXml.Length + " bytes"
                        );

                        // As with the PDF, the whole file is read at once and its Base64 text
                        // becomes part of the JSON string.
                        byte[] xmlBytes = File.ReadAllBytes(rutaXml);

                        request.adjuntosXml.Add(new AdjuntoItem
                        {
                            nombre = Path.GetFileName(rutaXml),
                            contenidoBase64 = Convert.ToBase64String(xmlBytes)
                        });

                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "XML adjuntado correctamente | nombre=" + Path.GetFileName(rutaXml) +
                            " | bytes=" + xmlBytes.Length
                        );
                    }
                }
                catch (Exception exXml)
                {
                    LogHelper.Error(
                        "EnviarCorreoPorApiAsync",
                        "Error al leer/adjuntar XML: " + rutaXml,
                        exXml
                    );
                }

                // The tax-authority XML goes into the same adjuntosXml list as the main XML, after
                // it, so the API receives up to two XML items in that order.
                try
                {
                    if (string.IsNullOrWhiteSpace(rutaXml_sri))
                    {
                        LogHelper.Warn(
                            "EnviarCorreoPorApiAsync",
                            "rutaXml_sri vacía o null."
                        );
                    }
                    else if (!File.Exists(rutaXml_sri))
                    {
                        LogHelper.Warn(
                            "EnviarCorreoPorApiAsync",
                            "No existe XML SRI: " + rutaXml_sri
                        );
                    }
                    else
                    {
                        FileInfo fiXmlSri = new FileInfo(rutaXml_sri);

                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "XML SRI encontrado | ruta=" + rutaXml_sri +
                            " | tamaño=" + fiXmlSri.Length + " bytes"
                        );

                        byte[] xmlSriBytes = File.ReadAllBytes(rutaXml_sri);

                        // Appended after the main XML, if that one was added. When the main XML
                        // was skipped, this item is the only one in the list.
                        request.adjuntosXml.Add(new AdjuntoItem
                        {
                            nombre = Path.GetFileName(rutaXml_sri),
                            contenidoBase64 = Convert.ToBase64String(xmlSriBytes)
                        });

                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "XML SRI adjuntado correctamente | nombre=" + Path.GetFileName(rutaXml_sri) +
                            " | bytes=" + xmlSriBytes.Length
                        );
                    }
                }
                catch (Exception exXmlSri)
                {
                    LogHelper.Error(
                        "EnviarCorreoPorApiAsync",
                        "Error al leer/adjuntar XML SRI: " + rutaXml_sri,
                        exXmlSri
                    );
                }

                // Declared outside the try so it can be used after it; the catch always returns,
                // which keeps the compiler's definite-assignment check satisfied.
                string json;

                try
                {
                    // Times serialization alone, so slow sends can be split between building the
                    // JSON and waiting on the network.
                    Stopwatch swJson = Stopwatch.StartNew();

                    LogHelper.Info(
                        "EnviarCorreoPorApiAsync",
                        "Iniciando serialización JSON con Newtonsoft.Json."
                    );

                    // Serialization runs after all attachments are added, so the JSON length grows
                    // with every attached file.
                    json = JsonConvert.SerializeObject(request);

                    swJson.Stop();

                    LogHelper.Info(
                        "EnviarCorreoPorApiAsync",
                        "JSON generado correctamente | longitud=" +
                        json.Length + " caracteres | tiempo=" +
                        swJson.ElapsedMilliseconds + " ms"
                    );
                }
                catch (Exception exJson)
                {
                    LogHelper.Error(
                        "EnviarCorreoPorApiAsync",
                        "Error al serializar EmailRequest a JSON.",
                        exJson
                    );
                    return false;
                }

                // Sends the body as UTF-8 with a Content-Type of application/json, which the API
                // needs to bind the fields by their JsonProperty names.
                StringContent content = new StringContent(
                    json,
                    Encoding.UTF8,
                    "application/json"
                );

                // The 8-second limit covers both sending the body and reading the response; large
                // attachments on a slow link can hit it and come back as false.
                using (CancellationTokenSource cts =
                       new CancellationTokenSource(TimeSpan.FromSeconds(8)))
                {
                    try
                    {
                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "POST API iniciado | url=" + urlApi +
                            " | timeout=8 segundos"
                        );

                        Stopwatch swHttp = Stopwatch.StartNew();

                        // The token from cts is the only time limit here. When it fires, PostAsync
                        // throws a TaskCanceledException, which the first catch below handles.
                        HttpResponseMessage response =
                            await _httpClient.PostAsync(
                                urlApi,
                                content,
                                cts.Token
                            );

                        swHttp.Stop();

                        // The body is read even on a failure status so the API's error text
                        // reaches the log.
                        string respuesta =
                            await response.Content.ReadAsStringAsync();

                        // The status is written both as a number and as its enum name, for example
                        // "500 InternalServerError", along with the time spent on the POST alone.
                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "POST API finalizado | status=" +
                            (int)response.StatusCode + " " +
                            response.StatusCode +
                            " | success=" + response.IsSuccessStatusCode +
                            " | tiempo=" + swHttp.ElapsedMilliseconds + " ms"
                        );

                        // A body that is null, empty or only whitespace is logged as a warning
                        // instead of being printed.
                        if (!string.IsNullOrWhiteSpace(respuesta))
                        {
                            // Only the first 2000 characters are logged so a large error page does
                            // not bloat the daily log file.
                            string respuestaLog =
                                respuesta.Length > 2000
                                    ? respuesta.Substring(0, 2000) + " ...[truncado]"
                                    : respuesta;

                            LogHelper.Info(
                                "EnviarCorreoPorApiAsync",
                                "Respuesta API: " + respuestaLog
                            );
                        }
                        else
                        {
                            LogHelper.Warn(
                                "EnviarCorreoPorApiAsync",
                                "La API respondió vacío."
                            );
                        }

                        swTotal.Stop();

                        LogHelper.Info(
                            "EnviarCorreoPorApiAsync",
                            "FIN envío correo API | resultado=" +
                            response.IsSuccessStatusCode +
                            " | tiempo total=" +
                            swTotal.ElapsedMilliseconds + " ms"
                        );

                        // The result depends only on the status code, 200 through 299. The
                        // response text is logged but not inspected.
                        return response.IsSuccessStatusCode;
                    }
                    catch (TaskCanceledException exCancel)
                    {
                        // The specific catches must come before the general Exception one, or the
                        // compiler rejects them. This one covers the eight-second token firing as
                        // well as any other cancellation of the request.
                        LogHelper.Error(
                            "EnviarCorreoPorApiAsync",
                            "Timeout o cancelación al consumir API. url=" + urlApi,
                            exCancel
                        );
                        return false;
                    }
                    catch (HttpRequestException exHttp)
                    {
                        // Covers failures where no usable HTTP response exists, such as a refused
                        // connection or a host name that cannot be resolved.
                        LogHelper.Error(
                            "EnviarCorreoPorApiAsync",
                            "Error HTTP al consumir API externa. url=" + urlApi,
                            exHttp
                        );
                        return false;
                    }
                    catch (Exception exPost)
                    {
                        // Any other failure inside the POST block, including one while reading the
                        // response body, ends here and also yields false.
                        LogHelper.Error(
                            "EnviarCorreoPorApiAsync",
                            "Error inesperado al ejecutar POST hacia API. url=" + urlApi,
                            exPost
                        );
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions outside the inner handlers, for example one thrown by
                // a configCorreo getter while the request is being built.
                swTotal.Stop();

                LogHelper.Error(
                    "EnviarCorreoPorApiAsync",
                    "Excepción general no controlada | tiempo total=" +
                    swTotal.ElapsedMilliseconds + " ms",
                    ex
                );

                return false;
            }
        }

        private static List<string> SplitCorreos(string texto)
        {
            try
            {
                // Null, empty and whitespace-only text all return an empty list. With the default
                // empty cc and cco, every send logs this warning at least twice.
                if (string.IsNullOrWhiteSpace(texto))
                {
                    LogHelper.Warn(
                        "SplitCorreos",
                        "Texto de correos vacío."
                    );

                    return new List<string>();
                }

                List<string> correos = texto
                    .Split(
                        new[] { ';', ',', ' ' },
                        StringSplitOptions.RemoveEmptyEntries
                    )
                    .Select(x => x.Trim())
                    .Where(x => x.Length > 0)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // The raw input text is written to the log in full, including every address it
                // contains.
                LogHelper.Info(
                    "SplitCorreos",
                    "Se procesaron " + correos.Count +
                    " correos desde texto: " + texto
                );

                return correos;
            }
            catch (Exception ex)
            {
                // Returns an empty list rather than null, so callers can use Count and serialize
                // without checks.
                LogHelper.Error(
                    "SplitCorreos",
                    "Error procesando cadena de correos: " + texto,
                    ex
                );

                return new List<string>();
            }
        }

        /// <summary>
        /// La dirección de la API de correo sale del ajuste CorreoApiUrl (appSettings o variable de
        /// entorno del mismo nombre); sin él se usa la que trae la llamada.
        /// </summary>
        private static string UrlApi(string urlLlamada)
        {
            // The AppSettings indexer returns null for a missing key, which falls through to the
            // environment variable.
            string url = System.Configuration.ConfigurationManager.AppSettings["CorreoApiUrl"];
            if (string.IsNullOrEmpty(url))
                url = Environment.GetEnvironmentVariable("CorreoApiUrl");
            // An empty value from either source counts as unset. With neither set, the caller's
            // urlLlamada is returned as given, even if it is empty.
            return string.IsNullOrEmpty(url) ? urlLlamada : url;
        }

        /// <summary>
        /// Shorter overload with a single recipient text, which may still hold several addresses
        /// for SplitCorreos to split. It passes img_np as the logo path and sends no cc or cco.
        /// </summary>
        public static Task<bool> EnviarCorreoPorApiAsync(
            DorraVio.Utiles.ConfigCorreo configCorreo,
            string destinatario,
            string asunto,
            string cuerpo,
            string rutaXml,
            string rutaXmlSri,
            string rutaPdf,
            string apiUrl,
            string img_np)
        {
            return EnviarCorreoPorApiAsync(configCorreo, destinatario, asunto, cuerpo, rutaXml, rutaXmlSri, rutaPdf, apiUrl, img_np, "", "", "Bradaren");
        }

        /// <summary>
        /// logoGif y rutaApp no cambian el correo que arma la API; systemNameHeader es el nombre
        /// del remitente y adjuntosExtras, rutas de archivos, van como adjuntos PDF.
        /// </summary>
        public static async Task<bool> EnviarCorreoPorApiAsync(
            DorraVio.Utiles.ConfigCorreo config1,
            string toDest,
            string subject,
            string body,
            string ruta_Xml,
            string ruta_Xml_Sri,
            string ruta_Pdf,
            string urlApi,
            string logoApp,
            string logoGif,
            string rutaApp,
            string systemNameHeader,
            IEnumerable<string> adjuntosExtras)
        {
            // The first send carries the main PDF and both XML files. Each extra path is then sent
            // as a separate mail with the same recipients, subject and body, no XML, and the extra
            // path as its only PDF.
            bool enviado = await EnviarCorreoPorApiAsync(config1, toDest, subject, body, ruta_Xml, ruta_Xml_Sri, ruta_Pdf, urlApi, logoApp, "", "", systemNameHeader);
            // The non-short-circuit &= means every extra is still sent after a failure. For
            // example, if the first send succeeds and two extras return true and false, the result
            // is false, even though the first two mails went out.
            foreach (string extra in adjuntosExtras ?? Enumerable.Empty<string>())
                enviado &= await EnviarCorreoPorApiAsync(config1, toDest, subject, body, "", "", extra, urlApi, logoApp, "", "", systemNameHeader);
            return enviado;
        }

        /// <summary>
        /// Each JsonProperty pins the JSON key, so renaming a C# property does not change the wire
        /// format the API expects.
        /// </summary>
        public class EmailRequest
        {
            [JsonProperty("smtpServidor")]
            public string smtpServidor { get; set; }

            /// <summary>
            /// Serialized as a JSON number, not as text, so the API receives the value that
            /// int.Parse produced.
            /// </summary>
            [JsonProperty("smtpPuerto")]
            public int smtpPuerto { get; set; }

            [JsonProperty("smtpEmail")]
            public string smtpEmail { get; set; }

            /// <summary>
            /// The password travels in plain form inside the JSON body; the log lines in this class
            /// show only the JSON length, never its text.
            /// </summary>
            [JsonProperty("smtpPassword")]
            public string smtpPassword { get; set; }

            [JsonProperty("usarSSL")]
            public bool usarSSL { get; set; }

            [JsonProperty("destinatarios")]
            public List<string> destinatarios { get; set; }

            [JsonProperty("cc")]
            public List<string> cc { get; set; }

            [JsonProperty("cco")]
            public List<string> cco { get; set; }

            [JsonProperty("asunto")]
            public string asunto { get; set; }

            [JsonProperty("mensajeHtml")]
            public string mensajeHtml { get; set; }

            /// <summary>
            /// Holds the main XML followed by the tax-authority XML, so it carries zero, one or two
            /// items.
            /// </summary>
            [JsonProperty("adjuntosXml")]
            public List<AdjuntoItem> adjuntosXml { get; set; }

            /// <summary>
            /// Holds at most one item per call; extra files go out through separate calls.
            /// </summary>
            [JsonProperty("adjuntosPdf")]
            public List<AdjuntoItem> adjuntosPdf { get; set; }
        }

        /// <summary>
        /// One file as sent to the API: its bare file name and its full content encoded as Base64.
        /// </summary>
        public class AdjuntoItem
        {
            [JsonProperty("nombre")]
            public string nombre { get; set; }

            [JsonProperty("contenidoBase64")]
            public string contenidoBase64 { get; set; }
        }

        /// <summary>
        /// Writes never throw: any failure while logging is swallowed so it cannot abort a send.
        /// </summary>
        private static class LogHelper
        {
            /// <summary>
            /// A single static lock shared by all three levels, so entries from parallel sends are
            /// written one after another instead of interleaving.
            /// </summary>
            private static readonly object _lock = new object();

            public static void Info(string metodo, string mensaje)
            {
                Write("INFO", metodo, mensaje, null);
            }

            public static void Warn(string metodo, string mensaje)
            {
                Write("WARN", metodo, mensaje, null);
            }

            /// <summary>
            /// The exception is optional. When given, its type, message and stack trace follow the
            /// message lines in the entry.
            /// </summary>
            public static void Error(string metodo, string mensaje, Exception ex = null)
            {
                Write("ERROR", metodo, mensaje, ex);
            }

            private static void Write(string nivel, string metodo, string mensaje, Exception ex)
            {
                try
                {
                    // Logs go under the application's base directory, not the current working
                    // directory, so the location does not depend on how the process was started.
                    string basePath = AppDomain.CurrentDomain.BaseDirectory;
                    string carpeta = Path.Combine(basePath, "Logs");

                    // Called on every write; it does nothing if the folder already exists and
                    // recreates it if it was deleted while running.
                    Directory.CreateDirectory(carpeta);

                    // One file per local calendar day, for example
                    // EnvioCorreoApiHelper_20240115.log beside the application's base directory.
                    string archivoLog = Path.Combine(
                        carpeta,
                        "EnvioCorreoApiHelper_" + DateTime.Now.ToString("yyyyMMdd") + ".log"
                    );

                    StringBuilder sb = new StringBuilder();

                    // A 120-dash separator starts each entry, so multi-line entries with stack
                    // traces stay readable in the shared file.
                    sb.AppendLine(new string('-', 120));
                    sb.AppendLine("Fecha     : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    sb.AppendLine("Nivel     : " + nivel);
                    sb.AppendLine("Método    : " + metodo);
                    sb.AppendLine("Mensaje   : " + mensaje);

                    // Only one level of inner exception is written; anything nested deeper is not
                    // recorded.
                    if (ex != null)
                    {
                        sb.AppendLine("Ex.Type   : " + ex.GetType().FullName);
                        sb.AppendLine("Ex.Msg    : " + ex.Message);
                        sb.AppendLine("Stack     : " + ex.StackTrace);

                        if (ex.InnerException != null)
                        {
                            sb.AppendLine("Inner.Type: " + ex.InnerException.GetType().FullName);
                            sb.AppendLine("Inner.Msg : " + ex.InnerException.Message);
                            sb.AppendLine("Inner.Stk : " + ex.InnerException.StackTrace);
                        }
                    }

                    // The lock serialises appends from concurrent sends within this process; other
                    // processes writing the same file are not coordinated.
                    lock (_lock)
                    {
                        File.AppendAllText(archivoLog, sb.ToString(), Encoding.UTF8);
                    }

                    // The trace output gets a one-line summary without exception details, and it
                    // is written only after the file append succeeds.
                    System.Diagnostics.Trace.WriteLine(
                        string.Format(
                            "{0:yyyy-MM-dd HH:mm:ss} [{1}] {2} - {3}",
                            DateTime.Now,
                            nivel,
                            metodo,
                            mensaje
                        )
                    );
                }
                catch
                {
                    // No interrumpir el flujo principal si falla el log.
                }
            }
        }
    }
}
