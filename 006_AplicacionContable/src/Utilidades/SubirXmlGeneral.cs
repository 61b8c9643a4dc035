/*
 * Uploads XML documents to an SFTP server: a day's batch from a local folder, single files, or an
 * XML string held in memory. The path-based methods read identificacion, fechaEmision and codDoc
 * from the XML through the injected XmlOrganizador. They build the remote folder
 * DirectDestino/identificacion/monthYear/docType, create any missing levels and skip files that
 * already exist there. Credentials come from three AppSettings entries passed through
 * Crock.WallyWest.DesEncriptar, and several methods store the results in the host, user and pass
 * fields, which ProcesarArchivoXmlSolo_OLD and ProcesarArchivoXmlSolo_OLD2 read without setting.
 * Failures are logged through AppLog and appended to errores.log, resolved against the process's
 * working directory.
 */
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Diagnostics;
using System.Threading;
using System.Configuration;
using DorraVio.Utiles;


namespace AplicacionContable.Utilidades
{
    public class SubirXmlGeneral
    {
        /// <summary>
        /// Supplies the XML lookups, the folder naming and the SFTP directory helpers. It is null
        /// only when the parameterless constructor was used, and only SubirXmlConCorreo substitutes
        /// a new XmlOrganizador in that case.
        /// </summary>
        private readonly XmlOrganizador _xmlOrgdor;

        public SubirXmlGeneral(XmlOrganizador xmlOrganizador)
        {
            _xmlOrgdor = xmlOrganizador ?? throw new ArgumentNullException(nameof(xmlOrganizador));
        }

        /// <summary>
        /// Leaves _xmlOrgdor null, so of the public methods only SubirXmlConCorreo works without
        /// further setup; the others call into _xmlOrgdor once a file is loaded.
        /// </summary>
        public SubirXmlGeneral()
        {
            
        }

        /// <summary>
        /// Makes a value usable as a single remote path segment: every character other than a word
        /// character, hyphen or dot becomes an underscore, so "09/12 34" gives "09_12_34" and a
        /// slash cannot add a folder level. A result made only of dots, such as "..", has those
        /// dots turned into underscores ("__"), so it cannot name the current or parent directory.
        /// </summary>
        private static string SegmentoRemoto(string valor)
        {
            string seg = Regex.Replace(valor, @"[^\w\-\.]", "_");
            return seg.Trim('.').Length == 0 ? seg.Replace('.', '_') : seg;
        }

        /// <summary>
        /// Raw settings, read once per instance by the field initializers; a missing key gives an
        /// empty string. They pass through Crock.WallyWest.DesEncriptar before each connection is
        /// made.
        /// </summary>
        private readonly string host2 = ConfigurationManager.AppSettings["SftpVpsHost2"] ?? string.Empty;
        private readonly string user2 = ConfigurationManager.AppSettings["SftpVpsUser2"] ?? string.Empty;
        private readonly string pass2 = ConfigurationManager.AppSettings["SftpVpsPass2"] ?? string.Empty;

        /// <summary>
        /// Filled from host2, user2 and pass2 by ProcesarArchivosPorLote, ProcesarArchivoXmlSolo
        /// and ProcesarArchivoXmlSoloFirmado. ProcesarArchivoXmlSolo_OLD and
        /// ProcesarArchivoXmlSolo_OLD2 connect with whatever these fields hold at that moment.
        /// </summary>
        private string host = "";
        private int port = 22;
        private string user = "";
        private string pass = "";
        /// <summary>
        /// Root folder scanned by ProcesarArchivosPorLote; when it is null or empty, that method
        /// assigns a fixed local default, which then stays on the instance.
        /// </summary>
        public string DirectOrigen { set; get; }
        /// <summary>
        /// Remote base folder placed in front of each computed remote path; SubirXmlConCorreo falls
        /// back to the SftpVpsDestino setting when it is blank.
        /// </summary>
        public string DirectDestino { set; get; }

       
        /// <summary>
        /// Uploads every non-empty *_sri.xml file found recursively under DirectOrigen over a
        /// single SFTP connection, each into the folder computed from its own XML values. A file
        /// that lacks one of the three values or already exists remotely is passed over, and an
        /// exception raised while handling one file is logged before the loop moves on to the next.
        /// </summary>
        public void ProcesarArchivosPorLote()
        {
            host = Crock.WallyWest.DesEncriptar(host2);
            user = Crock.WallyWest.DesEncriptar(user2);
            pass = Crock.WallyWest.DesEncriptar(pass2);
            // The day is the current date, so each run only picks up files whose last write time
            // falls on that one day.
            DateTime fechaSeleccionada = DateTime.Today;
            
            // Si NO usas UTC, NO conviertas a UTC, deja LOCAL
            DateTime inicioLocal = fechaSeleccionada.Date;
            // This is a half-open window in local time, from midnight today up to but not
            // including midnight tomorrow. A file written at 23:59 the day before is outside it,
            // one written at 00:00 today is inside, and one at 00:00 tomorrow is left for the next
            // run.
            DateTime finLocal = inicioLocal.AddDays(1);


            if (string.IsNullOrEmpty(DirectOrigen))
            {
                DirectOrigen = @"C:\Bradaren\Autorizados\facturas";
            }

            // The lazy enumeration is materialized with ToArray before connecting, so files
            // written during the upload loop are not picked up.
            var files2 = Directory.EnumerateFiles(DirectOrigen, "*_sri.xml", SearchOption.AllDirectories)
    .Where(f =>
    {
        DateTime t = File.GetLastWriteTime(f); // Local
        return t >= inicioLocal && t < finLocal;
    })
    .ToArray();

            var files = files2.ToArray();

            using (var client = new Renci.SshNet.SftpClient(host, port, user, pass))
            {
                // Allows 30 seconds to establish the connection, and sends keep-alive messages
                // every 15 seconds so the session stays active across a long loop.
                client.ConnectionInfo.Timeout = TimeSpan.FromSeconds(30);
                client.KeepAliveInterval = TimeSpan.FromSeconds(15);
                // Connect sits outside the per-file try, so a connection or authentication failure
                // leaves the method with the exception and writes nothing to errores.log.
                client.Connect();

                foreach (var file in files)
                {
                    try
                    {
                        // Zero-byte files are skipped before parsing, since loading them would
                        // throw.
                        if (new FileInfo(file).Length == 0)
                            continue;

                        // With XmlResolver set to null, the loader does not fetch external
                        // entities or DTDs referenced by the file.
                        var doc = new XmlDocument { XmlResolver = null };
                        doc.Load(file);

                        // Document order decides which tag wins, not the order of this array,
                        // because FindFirstText returns the first matching element anywhere in the
                        // file. The document is searched as loaded, without
                        // CargarXmlInternoSiExiste, so values held only as escaped text inside a
                        // comprobante element are not found here.
                        string identificacion = _xmlOrgdor.FindFirstText(
                            doc,
                            new[] { "identificacionComprador", "identificacionSujetoRetenido", "identificacionProveedor", "identificacionDestinatario" }
                        );

                        string fechaEmision = _xmlOrgdor.FindFirstText(doc, new[] { "fechaEmision" });
                        string codDoc = _xmlOrgdor.FindFirstText(doc, new[] { "codDoc" });

                        // A file missing any of the three values cannot be placed in a folder, so
                        // it is skipped without a log entry.
                        if (string.IsNullOrWhiteSpace(identificacion) ||
                            string.IsNullOrWhiteSpace(fechaEmision) ||
                            string.IsNullOrWhiteSpace(codDoc))
                            continue;

                        // Only identificacion is sanitized here; fechaEmision is handled by
                        // MesAnioLetra, and codDoc by CodDocMap or SegmentoRemoto.
                        identificacion = SegmentoRemoto(identificacion);

                        // A known code maps to a readable folder, for example "01" to "factura";
                        // any other code, such as "99", becomes "coddoc_99".
                        string folderCodDoc = _xmlOrgdor.CodDocMap.TryGetValue(codDoc, out var tipo)
                            ? tipo
                            : "coddoc_" + SegmentoRemoto(codDoc);

                        // For example, DirectDestino "/base", identificacion "ABC123", a
                        // fechaEmision in month 03 and codDoc "07" give
                        // "/base/ABC123/marzo<year>/retencion". MesAnioLetra throws on a date that
                        // matches none of its formats, and the catch below logs it.
                        string remoteDir =
                            DirectDestino + "/" +
                            identificacion + "/" +
                            _xmlOrgdor.MesAnioLetra(fechaEmision) + "/" +
                            folderCodDoc;

                        // ✔ crear carpeta si no existe
                        _xmlOrgdor.EnsureRemoteDirectory(client, remoteDir);

                        // ❌ NO sobrescribir: si existe, saltar
                        string remoteFile = remoteDir + "/" + Path.GetFileName(file);
                        // A file reported as existing is skipped. SafeExists reports false when
                        // the check itself throws, and in that case the upload goes ahead with
                        // overwrite allowed.
                        if (_xmlOrgdor.SafeExists(client, remoteFile))
                            continue;

                        // canOverride is true, so a file that appears remotely between the
                        // existence check and this call is replaced.
                        using (var fs = File.OpenRead(file))
                            client.UploadFile(fs, remoteFile, true);
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged, with DateTime.Now in the current
                        // culture's default format, and the loop continues with the next file.
                        File.AppendAllText("errores.log", $"{DateTime.Now} {file} {ex.Message}{Environment.NewLine}");
                    }
                }

                client.Disconnect();
            }
        }

        /// <summary>
        /// Uploads one XML file into the same DirectDestino/identificacion/monthYear/docType layout
        /// as the batch method and reports whether it is on the server afterwards. It returns true
        /// when the file already existed remotely or when a second check after the upload finds it.
        /// It returns false for a blank path, a missing or empty file, an XML lacking any of the
        /// three values, or any failure. Unlike the batch method, it unwraps a comprobante element
        /// first and opens a fresh connection on each of up to three attempts.
        /// </summary>
        public bool ProcesarArchivoXmlSolo(string file)
        {
            bool resultado = false;
            // Times the whole call across all attempts; the elapsed time is logged from the outer
            // finally.
            var swTotal = Stopwatch.StartNew();
            AppLog.Info("Inicio ProcesarArchivoXmlSolo | file=" + file);

            if (string.IsNullOrWhiteSpace(file))
            {
                AppLog.Warn("Archivo nulo/vacío (path).");
                return false;
            }

            if (!File.Exists(file))
            {
                AppLog.Warn("No existe el archivo | file=" + file);
                return false;
            }

            var fi = new FileInfo(file);
            if (fi.Length == 0)
            {
                AppLog.Warn("Archivo vacío | file=" + file);
                return false;
            }

            // Only a SocketException leads to another attempt, after waiting 2 s following attempt
            // 1 and 4 s following attempt 2. On attempt 3 the when filter is false, so the general
            // catch logs the exception and returns false.
            const int maxIntentos = 3;
            for (int intento = 1; intento <= maxIntentos; intento++)
            {
                try
                {
                    // The credentials are passed through Crock.WallyWest.DesEncriptar again on
                    // every attempt, and the results are stored in the instance fields.
                    host = Crock.WallyWest.DesEncriptar(host2);
                    user = Crock.WallyWest.DesEncriptar(user2);
                    pass = Crock.WallyWest.DesEncriptar(pass2);
                    using (var client = new Renci.SshNet.SftpClient(host, port, user, pass))
                    {
                        client.ConnectionInfo.Timeout = TimeSpan.FromSeconds(30);
                        client.KeepAliveInterval = TimeSpan.FromSeconds(15);

                        AppLog.Info($"Conectando a SFTP (intento {intento}/{maxIntentos}) | host={host} port={port} user={user}");
                        client.Connect();
                        AppLog.Info("Conexión SFTP OK");

                        // This inner finally disconnects before the using block disposes of the
                        // client, on every exit path including the early returns.
                        try
                        {
                            AppLog.Info("Cargando XML...");
                            var doc = new XmlDocument { XmlResolver = null };
                            doc.Load(file);

                            // When the file wraps the real document inside a comprobante element,
                            // the inner document replaces doc; otherwise doc comes back unchanged.
                            doc = _xmlOrgdor.CargarXmlInternoSiExiste(doc);

                            string identificacion = _xmlOrgdor.FindFirstText(doc,
                                new[] { "identificacionComprador", "identificacionSujetoRetenido", "identificacionProveedor", "identificacionDestinatario" });

                            string fechaEmision = _xmlOrgdor.FindFirstText(doc, new[] { "fechaEmision" });
                            string codDoc = _xmlOrgdor.FindFirstText(doc, new[] { "codDoc" });

                            AppLog.Info("Datos XML | identificacion=" + (identificacion ?? "(null)") +
                                        " | fecha=" + (fechaEmision ?? "(null)") +
                                        " | coddoc=" + (codDoc ?? "(null)"));

                            // Returns false without retrying, and the outer finally logs no Fin
                            // line here unless this is attempt 3.
                            if (string.IsNullOrWhiteSpace(identificacion) ||
                                string.IsNullOrWhiteSpace(fechaEmision) ||
                                string.IsNullOrWhiteSpace(codDoc))
                            {
                                AppLog.Warn("XML incompleto: faltan identificacion/fecha/coddoc. Se omite el archivo.");
                                return false;
                            }

                            identificacion = SegmentoRemoto(identificacion);

                            string folderCodDoc = _xmlOrgdor.CodDocMap.TryGetValue(codDoc, out var tipo)
                                ? tipo
                                : "coddoc_" + SegmentoRemoto(codDoc);

                            string remoteDir =
                                DirectDestino + "/" +
                                identificacion + "/" +
                                _xmlOrgdor.MesAnioLetra(fechaEmision) + "/" +
                                folderCodDoc;

                            AppLog.Info("Destino remoto | dir=" + remoteDir);

                            _xmlOrgdor.EnsureRemoteDirectory(client, remoteDir);
                            AppLog.Info("Directorio remoto verificado/creado OK");

                            string remoteFile = remoteDir + "/" + Path.GetFileName(file);
                            AppLog.Info("Destino final remoto | file=" + remoteFile);

                            // When the file already exists, the result is set to true and the code
                            // returns here, so the remote file is kept as it is.
                            if (_xmlOrgdor.SafeExists(client, remoteFile))
                            {
                                AppLog.Info("Ya existe en remoto, no se sube.");
                                resultado = true;
                                return resultado;
                            }

                            AppLog.Info("Subiendo archivo...");
                            // Overwrite is allowed, so a file created between the existence check
                            // and the upload is replaced.
                            using (var fs = File.OpenRead(file))
                                client.UploadFile(fs, remoteFile, true);

                            AppLog.Info("Upload OK");

                            // The result is true only if the file can be seen on the server after
                            // the upload. A SafeExists error counts as false even though
                            // UploadFile did not throw.
                            if (_xmlOrgdor.SafeExists(client, remoteFile))
                            {
                                resultado = true;
                            }

                            return resultado;
                        }
                        finally
                        {
                            // Connect has already succeeded by this point; the IsConnected check
                            // covers a session that dropped during the work above.
                            if (client.IsConnected)
                            {
                                client.Disconnect();
                                AppLog.Info("SFTP desconectado");
                            }
                        }
                    }
                }
                catch (System.Net.Sockets.SocketException se) when (intento < maxIntentos)
                {
                    AppLog.Warn($"SocketException en intento {intento}/{maxIntentos} | file={file} | {se.Message}. Reintentando en {2 * intento}s...");
                    // Linear back-off of 2000 ms times the attempt number, after which the loop
                    // builds a new client.
                    Thread.Sleep(2000 * intento);
                }
                catch (Exception ex)
                {
                    AppLog.Error($"Error procesando | file={file} (intento {intento}/{maxIntentos})", ex);
                    // Appends the full exception, including its stack trace, with a fixed
                    // yyyy-MM-dd HH:mm:ss timestamp; a non-socket error gets no further attempt.
                    File.AppendAllText("errores.log", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {file} {ex}{Environment.NewLine}");
                    return false;
                }
                finally
                {
                    // Fin is logged on attempt 3 or when resultado became true, so a return of
                    // false on attempt 1 or 2 writes no Fin line.
                    if (intento == maxIntentos || resultado)
                    {
                        swTotal.Stop();
                        AppLog.Info($"Fin ProcesarArchivoXmlSolo | file={file} | ms={swTotal.ElapsedMilliseconds}");
                    }
                }
            }

            swTotal.Stop();
            AppLog.Error($"Todos los reintentos agotados | file={file} | ms={swTotal.ElapsedMilliseconds}", null);
            return false;
        }

        /// <summary>
        /// Uploads one file straight into DirectDestino under its own file name, without reading
        /// identificacion, date or document type, and without retries. The file is still parsed
        /// first, so a file that is not well-formed XML throws, is logged and is not uploaded. It
        /// skips a file that is already present, as ProcesarArchivoXmlSolo does, and it logs and
        /// swallows every error, so the caller gets no result.
        /// </summary>
        public void ProcesarArchivoXmlSoloFirmado(string file)
        {
            

            var swTotal = Stopwatch.StartNew();
            AppLog.Info("Inicio ProcesarArchivoXmlSoloFirmado | file=" + file);

            if (string.IsNullOrWhiteSpace(file))
            {
                AppLog.Warn("Archivo nulo/vacío (path).");
                return;
            }

            if (!File.Exists(file))
            {
                AppLog.Warn("No existe el archivo | file=" + file);
                return;
            }

            var fi = new FileInfo(file);
            if (fi.Length == 0)
            {
                AppLog.Warn("Archivo vacío | file=" + file);
                return;
            }

            try
            {
                host = Crock.WallyWest.DesEncriptar(host2);
                user = Crock.WallyWest.DesEncriptar(user2);
                pass = Crock.WallyWest.DesEncriptar(pass2);
                using (var client = new Renci.SshNet.SftpClient(host, port, user, pass))
                {
                    client.ConnectionInfo.Timeout = TimeSpan.FromSeconds(30);
                    client.KeepAliveInterval = TimeSpan.FromSeconds(15);

                    AppLog.Info($"Conectando a SFTP | host={host} port={port} user={user}");
                   

                    client.Connect();

                    AppLog.Info("Conexión SFTP OK");
                    try
                    {
                        AppLog.Info("Cargando XML...");
                        var doc = new XmlDocument { XmlResolver = null };
                        doc.Load(file);

                        doc = _xmlOrgdor.CargarXmlInternoSiExiste(doc);

                        string remoteDir =
                            DirectDestino ?? "";

                        AppLog.Info("Destino remoto | dir=" + remoteDir);

                        _xmlOrgdor.EnsureRemoteDirectory(client, remoteDir);
                        AppLog.Info("Directorio remoto verificado/creado OK");

                        string remoteFile = remoteDir + "/" + Path.GetFileName(file);
                        AppLog.Info("Destino final remoto | file=" + remoteFile);

                        // As in ProcesarArchivoXmlSolo, an existing remote file is kept here and
                        // nothing is uploaded.
                        if (_xmlOrgdor.SafeExists(client, remoteFile))
                        {
                            AppLog.Info("Ya existe en remoto, no se sube.");
                            return;
                        }

                        AppLog.Info("Subiendo archivo...");
                        using (var fs = File.OpenRead(file))
                            client.UploadFile(fs, remoteFile, true);

                        AppLog.Info("Upload OK");
                    }
                    finally
                    {
                        if (client.IsConnected)
                        {
                            client.Disconnect();
                            AppLog.Info("SFTP desconectado");
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                AppLog.Error("Error procesando | file=" + file, ex);
                File.AppendAllText("errores.log", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {file} {ex}{Environment.NewLine}");
                return;
            }
            finally
            {
                // Runs on every exit from the try block, including the early return for an
                // existing file, so the elapsed time is logged for each of those paths.
                swTotal.Stop();
                AppLog.Info($"Fin ProcesarArchivoXmlSolo | file={file} | ms={swTotal.ElapsedMilliseconds}");
            }
        }

        /// <summary>
        /// Uploads an XML string as claveAcceso.xml into a per-company folder, dir/codEmpresa. When
        /// configCorreo is given, it also writes claveAcceso_correo.json next to it with that
        /// configuration's SMTP settings. There is no existence check, so both uploads replace any
        /// file with the same name. Connection attempts and socket retries follow the same pattern
        /// as ProcesarArchivoXmlSolo, and failures are logged rather than returned.
        /// </summary>
        public void SubirXmlConCorreo(string xmlContent, string claveAcceso, int codEmpresa, ConfigCorreo configCorreo)
        {
            var sw = Stopwatch.StartNew();
            AppLog.Info($"Inicio SubirXmlConCorreo | clave={claveAcceso} | empresa={codEmpresa}");

            if (string.IsNullOrWhiteSpace(xmlContent) || string.IsNullOrWhiteSpace(claveAcceso))
            {
                AppLog.Warn("SubirXmlConCorreo: xmlContent o claveAcceso vacío.");
                return;
            }

            // A blank DirectDestino falls back to the SftpVpsDestino setting, and to a fixed path
            // when that key is missing.
            string dir = string.IsNullOrWhiteSpace(DirectDestino)
                ? ConfigurationManager.AppSettings["SftpVpsDestino"] ?? "/sri/entrada"
                : DirectDestino;

            const int maxIntentos = 3;
            for (int intento = 1; intento <= maxIntentos; intento++)
            {
                try
                {
                    // These locals shadow the fields, so this method leaves host, user and pass on
                    // the instance unchanged.
                    string host = Crock.WallyWest.DesEncriptar(host2);
                    string user = Crock.WallyWest.DesEncriptar(user2);
                    string pass = Crock.WallyWest.DesEncriptar(pass2);

                    using (var client = new Renci.SshNet.SftpClient(host, port, user, pass))
                    {
                        client.ConnectionInfo.Timeout = TimeSpan.FromSeconds(30);
                        client.KeepAliveInterval = TimeSpan.FromSeconds(15);

                        AppLog.Info($"Conectando a SFTP (intento {intento}/{maxIntentos}) | host={host}");
                        client.Connect();
                        AppLog.Info("Conexión SFTP OK");

                        try
                        {
                            // Subir XML
                            var orgdor = _xmlOrgdor ?? new XmlOrganizador();
                            // Only this method tolerates a null _xmlOrgdor, by creating a new
                            // XmlOrganizador for the directory helper. For example, dir "/base"
                            // with codEmpresa 5 gives "/base/5".
                            string remoteDir = $"{dir}/{codEmpresa}";
                            orgdor.EnsureRemoteDirectory(client, remoteDir);

                            // Encoding.UTF8.GetBytes writes no byte-order mark, so the remote file
                            // starts directly with the XML text.
                            byte[] xmlBytes = System.Text.Encoding.UTF8.GetBytes(xmlContent);
                            string remoteXml = remoteDir + "/" + claveAcceso + ".xml";
                            using (var ms = new MemoryStream(xmlBytes))
                                client.UploadFile(ms, remoteXml, true);
                            AppLog.Info("XML subido | " + remoteXml);

                            // Subir sidecar JSON con config de correo
                            if (configCorreo != null)
                            {
                                // smtpPort falls back to 587 when getCorreoPort does not parse as
                                // an int, for example when it returns "abc". The anonymous type's
                                // property names become the JSON keys, so renaming them changes
                                // the sidecar's format.
                                var sidecar = new
                                {
                                    smtpHost     = configCorreo.getCorreoHost(),
                                    smtpPort     = int.TryParse(configCorreo.getCorreoPort(), out int puerto) ? puerto : 587,
                                    remitente    = configCorreo.getCorreoRemitente(),
                                    contrasena   = configCorreo.getCorreoPass(),
                                    sslHabilitado = configCorreo.isSslHabilitado(),
                                    asunto       = configCorreo.getCorreoAsunto()
                                };

                                string jsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(sidecar);
                                byte[] jsonBytes   = System.Text.Encoding.UTF8.GetBytes(jsonContent);
                                string remoteJson  = remoteDir + "/" + claveAcceso + "_correo.json";

                                using (var ms = new MemoryStream(jsonBytes))
                                    client.UploadFile(ms, remoteJson, true);
                                AppLog.Info("Sidecar correo subido | " + remoteJson);
                            }

                            // Returning inside the try runs the inner finally, then the outer
                            // finally, and ends the loop.
                            return;
                        }
                        finally
                        {
                            if (client.IsConnected)
                            {
                                client.Disconnect();
                                AppLog.Info("SFTP desconectado");
                            }
                        }
                    }
                }
                catch (System.Net.Sockets.SocketException se) when (intento < maxIntentos)
                {
                    AppLog.Warn($"SocketException en intento {intento}/{maxIntentos} | {se.Message}. Reintentando en {2 * intento}s...");
                    Thread.Sleep(2000 * intento);
                }
                catch (Exception ex)
                {
                    AppLog.Error($"Error en SubirXmlConCorreo | clave={claveAcceso} (intento {intento}/{maxIntentos})", ex);
                    File.AppendAllText("errores.log", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {claveAcceso} {ex}{Environment.NewLine}");
                    return;
                }
                finally
                {
                    // Fin is logged only from the finally of attempt 3, so a success on attempt 1
                    // or 2 writes no Fin line.
                    if (intento == maxIntentos)
                    {
                        sw.Stop();
                        AppLog.Info($"Fin SubirXmlConCorreo | clave={claveAcceso} | ms={sw.ElapsedMilliseconds}");
                    }
                }
            }

            sw.Stop();
            AppLog.Error($"Todos los reintentos agotados en SubirXmlConCorreo | clave={claveAcceso} | ms={sw.ElapsedMilliseconds}", null);
        }


        /// <summary>
        /// Places the file like ProcesarArchivoXmlSolo, including the comprobante unwrap, but makes
        /// a single attempt, returns nothing and writes no AppLog output. It connects with the
        /// current host, user and pass fields, so an earlier call to one of the methods that fill
        /// them must come first. An exception from Connect leaves the method, while errors after
        /// connecting are appended to errores.log with the message only.
        /// </summary>
        public void ProcesarArchivoXmlSolo_OLD2(string file)
        {

           
                if (!File.Exists(file))
                    return;

                var fi = new FileInfo(file);
                if (fi.Length == 0)
                    return;

                using (var client = new Renci.SshNet.SftpClient(host, port, user, pass))
                {
                    client.ConnectionInfo.Timeout = TimeSpan.FromSeconds(30);
                    client.KeepAliveInterval = TimeSpan.FromSeconds(15);
                    client.Connect();

                    try
                    {
                        var doc = new XmlDocument { XmlResolver = null };
                        doc.Load(file);

                        doc = _xmlOrgdor.CargarXmlInternoSiExiste(doc);

                        string identificacion = _xmlOrgdor.FindFirstText(doc,
                            new[] { "identificacionComprador", "identificacionSujetoRetenido", "identificacionProveedor", "identificacionDestinatario" });

                        string fechaEmision = _xmlOrgdor.FindFirstText(doc, new[] { "fechaEmision" });
                        string codDoc = _xmlOrgdor.FindFirstText(doc, new[] { "codDoc" });

                        if (string.IsNullOrWhiteSpace(identificacion) ||
                            string.IsNullOrWhiteSpace(fechaEmision) ||
                            string.IsNullOrWhiteSpace(codDoc))
                            return;

                        identificacion = SegmentoRemoto(identificacion);

                        string folderCodDoc = _xmlOrgdor.CodDocMap.TryGetValue(codDoc, out var tipo)
                            ? tipo
                            : "coddoc_" + SegmentoRemoto(codDoc);

                        string remoteDir =
                            DirectDestino + "/" +
                            identificacion + "/" +
                            _xmlOrgdor.MesAnioLetra(fechaEmision) + "/" +
                            folderCodDoc;

                        // ✅ crear carpetas si no existen
                        _xmlOrgdor.EnsureRemoteDirectory(client, remoteDir);

                        string remoteFile = remoteDir + "/" + Path.GetFileName(file);

                        // ❌ NO sobrescribir: si existe, salir
                        if (_xmlOrgdor.SafeExists(client, remoteFile))
                            return;

                        using (var fs = File.OpenRead(file))
                            client.UploadFile(fs, remoteFile, true);
                    

                        return;
                    }
                    catch (Exception ex)
                    {
                        File.AppendAllText("errores.log", $"{DateTime.Now} {file} {ex.Message}{Environment.NewLine}");
                        return;
                    }
                    finally
                    {
                        // Disconnect runs on every exit after a successful Connect, including the
                        // returns for skipped files.
                        client.Disconnect();
                    }
                }
            
        }

        /// <summary>
        /// Behaves like ProcesarArchivoXmlSolo_OLD2, except that the XML is searched as loaded,
        /// without unwrapping a comprobante element, so values held only as escaped text inside one
        /// are not found. It also depends on the host, user and pass fields having been set by an
        /// earlier call.
        /// </summary>
        public void ProcesarArchivoXmlSolo_OLD(string file)
        {

            if (!File.Exists(file))
                return;

            var fi = new FileInfo(file);
            if (fi.Length == 0)
                return;

            using (var client = new Renci.SshNet.SftpClient(host, port, user, pass))
            {
                client.ConnectionInfo.Timeout = TimeSpan.FromSeconds(30);
                client.KeepAliveInterval = TimeSpan.FromSeconds(15);
                client.Connect();

                try
                {
                    var doc = new XmlDocument { XmlResolver = null };
                    doc.Load(file);

                    string identificacion = _xmlOrgdor.FindFirstText(doc,
                        new[] { "identificacionComprador", "identificacionSujetoRetenido", "identificacionProveedor", "identificacionDestinatario" });

                    string fechaEmision = _xmlOrgdor.FindFirstText(doc, new[] { "fechaEmision" });
                    string codDoc = _xmlOrgdor.FindFirstText(doc, new[] { "codDoc" });

                    if (string.IsNullOrWhiteSpace(identificacion) ||
                        string.IsNullOrWhiteSpace(fechaEmision) ||
                        string.IsNullOrWhiteSpace(codDoc))
                        return;

                    identificacion = SegmentoRemoto(identificacion);

                    string folderCodDoc = _xmlOrgdor.CodDocMap.TryGetValue(codDoc, out var tipo)
                        ? tipo
                        : "coddoc_" + SegmentoRemoto(codDoc);

                    string remoteDir =
                        DirectDestino + "/" +
                        identificacion + "/" +
                        _xmlOrgdor.MesAnioLetra(fechaEmision) + "/" +
                        folderCodDoc;

                    // ✅ crear carpetas si no existen
                    _xmlOrgdor.EnsureRemoteDirectory(client, remoteDir);

                    string remoteFile = remoteDir + "/" + Path.GetFileName(file);

                    // ❌ NO sobrescribir: si existe, saltar
                    if (_xmlOrgdor.SafeExists(client, remoteFile))
                        return;

                    using (var fs = File.OpenRead(file))
                        client.UploadFile(fs, remoteFile, true);


                    return;
                }
                catch (Exception ex)
                {
                    File.AppendAllText("errores.log", $"{DateTime.Now} {file} {ex.Message}{Environment.NewLine}");
                    return;
                }
                finally
                {
                    client.Disconnect();
                }
            }

        }

    }
}
