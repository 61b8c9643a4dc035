// Stand-in del backend de soporte remoto TorsaTor (HTTPS + WebSocket), que no está en el código base.
// Uso: dotnet Servidores.dll torsator <puerto>. Escucha HTTPS en 127.0.0.1 (el Agent solo acepta
// https) con un certificado autofirmado para 127.0.0.1 que se crea al arrancar: quien lo llame
// tiene que confiar en él. Datos: datos/torsator.json (claves de enrolamiento y técnicos con su
// secreto 2FA TOTP en base32). En memoria: sesiones, códigos de 9 dígitos y tokens.
// Rutas: POST api/agents/sessions, POST api/technicians/login, POST api/sessions y el canal
// GET api/ws?token=..., que pide el consentimiento al Agent y pasa capturas al técnico y la
// entrada del técnico al Agent solo después de que el equipo la autorice.
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

/// <summary>
/// The two login steps must come in order: the Agent posts an enrollment key to get an agent token
/// and a 9-digit code, and the technician logs in with password plus TOTP before joining with that
/// code. The code stays usable for 10 minutes and the session for 8 hours. Each side then opens one
/// WebSocket with its own token, and a second socket for the same role is aborted. Consent is
/// requested once, when both sockets are present. When either socket ends, the session is removed
/// from Sesiones and the other side is closed.
/// </summary>
public static class ServidorTorsaTor
{
    private const int MaximoMensaje = 2 * 1024 * 1024 + 1;
    private static readonly TimeSpan VidaCodigo = TimeSpan.FromMinutes(10), VidaSesion = TimeSpan.FromHours(8);
    private static readonly ConcurrentDictionary<Guid, Sesion> Sesiones = new();
    private static readonly ConcurrentDictionary<string, (string Nombre, DateTimeOffset Expira)> Tecnicos = new();
    private static Datos datos = new();

    private sealed class Datos
    {
        public List<string> ClavesEnrolamiento { get; set; } = new();
        public List<Tecnico> Tecnicos { get; set; } = new();
    }

    private sealed class Tecnico
    {
        public string Nombre { get; set; } = "";
        public string Clave { get; set; } = "";
        public string Secreto2fa { get; set; } = "";
    }

    private sealed record NuevaSesion(string EnrollmentKey, bool AllowControl, string Empresa, string Usuario, string Sucursal);
    private sealed record Ingreso(string Name, string Password, string Code);
    private sealed record Union(string Code, string TechnicianToken);

    private sealed class Sesion
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Codigo = "", TokenAgente = Secreto(), TokenTecnico, NombreTecnico;
        public bool PermiteControl, Solicitada, Aprobada, Control;
        public DateTimeOffset Expira, CodigoExpira;
        public Canal Agente, Tecnico;
    }

    private sealed class Canal(WebSocket socket)
    {
        private readonly SemaphoreSlim envio = new(1, 1);
        public WebSocket Socket { get; } = socket;

        public async Task Enviar(byte[] bytes, WebSocketMessageType tipo)
        {
            await envio.WaitAsync();
            try
            {
                if (Socket.State == WebSocketState.Open) await Socket.SendAsync(bytes, tipo, true, CancellationToken.None);
            }
            catch (WebSocketException) { }
            finally { envio.Release(); }
        }

        public Task Enviar(object mensaje) => Enviar(JsonSerializer.SerializeToUtf8Bytes(mensaje, JsonSerializerOptions.Web), WebSocketMessageType.Text);
    }

    public static void Configurar(WebApplicationBuilder builder, string[] args)
    {
        var certificado = Certificado();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, int.Parse(args[1]), l => l.UseHttps(certificado)));
    }

    public static void Mapear(WebApplication app, string[] args)
    {
        datos = JsonSerializer.Deserialize<Datos>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "datos", "torsator.json")),
            JsonSerializerOptions.Web)!;
        app.UseWebSockets();

        app.MapPost("/api/agents/sessions", (NuevaSesion pedido) =>
        {
            if (pedido?.EnrollmentKey is null || !datos.ClavesEnrolamiento.Contains(pedido.EnrollmentKey)) return Results.Unauthorized();
            var ahora = DateTimeOffset.UtcNow;
            var sesion = new Sesion { PermiteControl = pedido.AllowControl, Expira = ahora + VidaSesion, CodigoExpira = ahora + VidaCodigo };
            do sesion.Codigo = RandomNumberGenerator.GetInt32(0, 1_000_000_000).ToString("D9");
            while (Sesiones.Values.Any(s => s.Codigo == sesion.Codigo));
            Sesiones[sesion.Id] = sesion;
            return Results.Ok(new { id = sesion.Id, agentToken = sesion.TokenAgente, expiresAt = sesion.Expira, code = sesion.Codigo,
                codeExpiresAt = sesion.CodigoExpira });
        });

        app.MapPost("/api/technicians/login", (Ingreso ingreso) =>
        {
            var tecnico = datos.Tecnicos.FirstOrDefault(t => t.Nombre == ingreso?.Name && t.Clave == ingreso.Password);
            if (tecnico is null || !CodigoTotpValido(tecnico.Secreto2fa, ingreso.Code)) return Results.Unauthorized();
            var token = Secreto();
            var expira = DateTimeOffset.UtcNow.AddHours(8);
            Tecnicos[token] = (tecnico.Nombre, expira);
            return Results.Ok(new { token, name = tecnico.Nombre, expiresAt = expira });
        });

        app.MapPost("/api/sessions", (Union union) =>
        {
            if (union?.TechnicianToken is null || !Tecnicos.TryGetValue(union.TechnicianToken, out var tecnico) ||
                tecnico.Expira <= DateTimeOffset.UtcNow) return Results.Unauthorized();
            var sesion = Sesiones.Values.FirstOrDefault(s => s.Codigo == union.Code && s.CodigoExpira > DateTimeOffset.UtcNow);
            if (sesion is null) return Results.NotFound();
            lock (sesion)
            {
                if (sesion.TokenTecnico is not null) return Results.Conflict();
                sesion.TokenTecnico = Secreto();
                sesion.NombreTecnico = tecnico.Nombre;
            }
            return Results.Ok(new { id = sesion.Id, expiresAt = sesion.Expira, code = sesion.Codigo, codeExpiresAt = sesion.CodigoExpira,
                technicianToken = sesion.TokenTecnico });
        });

        app.Map("/api/ws", async (HttpContext http) =>
        {
            if (!http.WebSockets.IsWebSocketRequest) { http.Response.StatusCode = 400; return; }
            string token = http.Request.Query["token"];
            var sesion = Sesiones.Values.FirstOrDefault(s => s.Expira > DateTimeOffset.UtcNow && (s.TokenAgente == token || s.TokenTecnico == token));
            if (token is null || sesion is null) { http.Response.StatusCode = 401; return; }
            var esAgente = sesion.TokenAgente == token;
            var canal = new Canal(await http.WebSockets.AcceptWebSocketAsync());
            lock (sesion)
            {
                if ((esAgente ? sesion.Agente : sesion.Tecnico) is not null) { canal.Socket.Abort(); return; }
                if (esAgente) sesion.Agente = canal; else sesion.Tecnico = canal;
            }
            await Atender(sesion, canal, esAgente);
        });
    }

    private static async Task Atender(Sesion sesion, Canal canal, bool esAgente)
    {
        var motivo = esAgente ? "El equipo finalizó la sesión." : "El técnico finalizó la sesión.";
        try
        {
            await PedirConsentimiento(sesion);
            while (await Recibir(canal.Socket) is (var tipo, var bytes))
            {
                if (esAgente && tipo == WebSocketMessageType.Binary)
                {
                    if (sesion.Aprobada && sesion.Tecnico is { } tecnico) await tecnico.Enviar(bytes, tipo);
                    continue;
                }
                if (tipo != WebSocketMessageType.Text) continue;
                var mensaje = JsonDocument.Parse(bytes).RootElement;
                var clase = mensaje.TryGetProperty("type", out var t) ? t.GetString() : null;
                if (esAgente && clase == "approve" && sesion.Solicitada && !sesion.Aprobada)
                {
                    sesion.Control = sesion.PermiteControl && mensaje.TryGetProperty("control", out var c) && c.GetBoolean();
                    sesion.Aprobada = true;
                    var aprobado = new { type = "approved", control = sesion.Control };
                    await canal.Enviar(aprobado);
                    await sesion.Tecnico!.Enviar(aprobado);
                }
                else if (esAgente && clase == "deny")
                {
                    motivo = "El equipo rechazó la sesión.";
                    break;
                }
                else if (!esAgente && clase == "input" && sesion.Aprobada && sesion.Control && sesion.Agente is { } agente)
                    await agente.Enviar(bytes, tipo);
            }
        }
        catch (Exception ex) when (ex is WebSocketException or JsonException or InvalidDataException or InvalidOperationException) { }
        finally
        {
            // Cualquiera de los dos que se va cierra la sesión del otro.
            Sesiones.TryRemove(sesion.Id, out _);
            var otro = esAgente ? sesion.Tecnico : sesion.Agente;
            if (otro is not null)
            {
                await otro.Enviar(new { type = "closed", name = motivo });
                try { await otro.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None); }
                catch (WebSocketException) { }
            }
            try { await canal.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None); }
            catch (WebSocketException) { }
        }
    }

    // Con los dos conectados, el equipo tiene que autorizar al técnico.
    private static Task PedirConsentimiento(Sesion sesion)
    {
        lock (sesion)
        {
            if (sesion.Solicitada || sesion.Agente is null || sesion.Tecnico is null) return Task.CompletedTask;
            sesion.Solicitada = true;
        }
        return sesion.Agente.Enviar(new { type = "consent_required", name = sesion.NombreTecnico });
    }

    private static async Task<(WebSocketMessageType, byte[])?> Recibir(WebSocket socket)
    {
        using var ms = new MemoryStream();
        var trozo = new byte[64 * 1024];
        WebSocketReceiveResult parte;
        do
        {
            parte = await socket.ReceiveAsync(trozo, CancellationToken.None);
            if (parte.MessageType == WebSocketMessageType.Close) return null;
            if (ms.Length + parte.Count > MaximoMensaje) throw new InvalidDataException("Mensaje demasiado grande.");
            ms.Write(trozo, 0, parte.Count);
        } while (!parte.EndOfMessage);
        return (parte.MessageType, ms.ToArray());
    }

    private static string Secreto() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

    // TOTP (RFC 6238): HMAC-SHA1, pasos de 30 s, 6 dígitos, con un paso de tolerancia.
    private static bool CodigoTotpValido(string secretoBase32, string codigo)
    {
        var clave = new List<byte>();
        int buffer = 0, bits = 0;
        foreach (var c in secretoBase32.TrimEnd('=').ToUpperInvariant())
        {
            buffer = (buffer << 5) | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
            if ((bits += 5) >= 8) clave.Add((byte)(buffer >> (bits -= 8)));
        }
        var paso = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
        for (var i = paso - 1; i <= paso + 1; i++)
        {
            var hash = HMACSHA1.HashData(clave.ToArray(), BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i)));
            var o = hash[^1] & 0xF;
            var valor = ((hash[o] & 0x7F) << 24 | hash[o + 1] << 16 | hash[o + 2] << 8 | hash[o + 3]) % 1_000_000;
            if (valor.ToString("D6") == codigo) return true;
        }
        return false;
    }

    private static X509Certificate2 Certificado()
    {
        using var rsa = RSA.Create(2048);
        var pedido = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var nombres = new SubjectAlternativeNameBuilder();
        nombres.AddIpAddress(IPAddress.Loopback);
        nombres.AddDnsName("localhost");
        nombres.AddDnsName("127.0.0.1"); // Mono compara el nombre del servidor solo con los nombres DNS.
        pedido.CertificateExtensions.Add(nombres.Build());
        pedido.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        return pedido.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
    }
}
