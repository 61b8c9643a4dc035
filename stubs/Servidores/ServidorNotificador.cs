// Stand-in del Notifier, el servidor de hubs SignalR que no está en el código base: lo llama SignalRBridge (005).
// Uso: dotnet Servidores.dll notificador <puerto> [erp.json]. Escucha en 127.0.0.1; el stand-in del ERP da su URL
// como NotifierBaseUrl en la respuesta de login (datos/erp.json).
// Hubs: /hubs/chat, /hubs/presence, /hubs/notificaciones, /hubs/facturas, /hubs/filetransfer. Las rutas HTTP del
// chat cuelgan de la base, dos niveles sobre la URL del hub (ChatNotifierRutas.BaseDesdeHub): /api/chat/attachments.
// Autenticación: el JWT HS256 que emite el stand-in del ERP (Bearer o access_token en la consulta). La clave es la
// "claveFirma" (base64) del mismo fichero de datos del ERP; sin ella no se comprueba la firma, solo la caducidad.
// El inquilino es el claim tenant_id o, si falta, codempresa; el usuario es sub.
// Chat en memoria: salas (unirse, salir, listar), mensajes de sala, v2 y de operación con su ChatAck (un
// clientMsgId repetido devuelve el mismo mensaje), historial, páginas, sincronización por seq, no leídos, lectura
// y entrega; adjuntos por HTTP. E2EE apagado (GetE2eeConfig → habilitado false). Sin directos, tareas, tickets,
// gobierno ni salas temporales (ni sus rutas api/chat/ephemeral): esos métodos no existen aquí.
// Presencia, notificaciones por inquilino, facturas (el ERP entrega cada factura que registra por
// POST /hubs/api/facturas/nueva con el token de quien la guarda, y se publica como NuevaFacturaRegistrada a los
// suscritos de ese inquilino) y transferencia de archivos por trozos, que se guardan enteros en la carpeta temporal
// (notificador-recibidos).
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

public static class ServidorNotificador
{
    private static readonly object Candado = new();
    private static readonly Dictionary<string, Inquilino> Inquilinos = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, string> Nombres = new(StringComparer.OrdinalIgnoreCase);
    private static byte[] claveFirma;
    private static string carpetaRecibidos;

    private sealed class Inquilino
    {
        public long Seq;
        public readonly List<MensajeChat> Mensajes = new();
        public readonly Dictionary<string, MensajeChat> PorClientMsgId = new(StringComparer.Ordinal);
        public readonly Dictionary<string, HashSet<string>> Miembros = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, long> Leidos = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, long> Entregados = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Adjunto> Adjuntos = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, UsuarioConectado> Conectados = new(StringComparer.OrdinalIgnoreCase);
    }

    public sealed class MensajeChat
    {
        public string Sala { get; set; }
        public string Usuario { get; set; }
        public string RemitenteLogin { get; set; }
        public string Mensaje { get; set; }
        public DateTime Fecha { get; set; }
        public string Plataforma { get; set; }
        public List<Adjunto> Attachments { get; set; } = new();
        public long Seq { get; set; }
        public string MensajeId { get; set; }
        public string ClientMsgId { get; set; }
        public string ConvId { get; set; }
        public List<string> Menciones { get; set; } = new();
        public Operacion Operacion { get; set; }
        public int Prioridad { get; set; }
        public int CodEmpresaOrigen { get; set; }
        public string RemitenteId { get; set; }
    }

    public sealed class Operacion
    {
        public string ThreadId { get; set; }
        public string Tipo { get; set; }
        public string OrigenId { get; set; }
        public int CodEmpresa { get; set; }
    }

    // ChatMessageV2 y ChatOperationMessage del cliente.
    public sealed class Envio
    {
        public string Sala { get; set; }
        public string Mensaje { get; set; }
        public string ClientMsgId { get; set; }
        public string DeviceId { get; set; }
        public int Prioridad { get; set; }
        public List<string> AttachmentIds { get; set; } = new();
        public List<string> Menciones { get; set; } = new();
        public Operacion Operacion { get; set; }
    }

    public sealed class Lectura
    {
        public string IdempotencyKey { get; set; }
        public string ClientMsgId { get; set; }
        public string Sala { get; set; }
        public long Seq { get; set; }
        public string DeviceId { get; set; }
    }

    public sealed class Adjunto
    {
        public string AttachmentId { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public int Category { get; set; }
        public int Status { get; set; }
        public long Size { get; set; }
        public string Sha256 { get; set; }
        public int? DurationMs { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public byte[] Contenido { get; set; }
    }

    public sealed class UsuarioConectado
    {
        public string Usuario { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
        public DateTime ConectadoEn { get; set; }
        public string MensajePersonal { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public int Conexiones { get; set; }
    }

    public static void Configurar(WebApplicationBuilder b, string[] args)
    {
        b.Services.AddSignalR()
            // Los trozos de 64 KB del cliente de archivos viajan en base64 (~90 KB por mensaje).
            .AddHubOptions<HubArchivos>(o => o.MaximumReceiveMessageSize = 256 * 1024);
    }

    public static void Mapear(WebApplication app, string[] args)
    {
        var ruta = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "datos", "erp.json");
        if (File.Exists(ruta))
        {
            var datos = JsonNode.Parse(File.ReadAllText(ruta), new JsonNodeOptions { PropertyNameCaseInsensitive = true }) as JsonObject;
            var clave = (string)datos?["claveFirma"];
            if (!string.IsNullOrEmpty(clave))
                claveFirma = Convert.FromBase64String(clave);
            if (datos?["usuarios"] is JsonArray usuarios)
                foreach (var u in usuarios.OfType<JsonObject>())
                    Nombres[(string)u["usuario"] ?? ""] = (string)u["nombre"];
        }
        if (claveFirma == null)
            Console.Error.WriteLine("notificador: sin claveFirma en " + ruta + "; los JWT se aceptan sin comprobar la firma.");
        carpetaRecibidos = Path.Combine(Path.GetTempPath(), "notificador-recibidos");

        app.UseWebSockets();
        app.Use(async (c, siguiente) =>
        {
            if (c.Request.Path.StartsWithSegments("/hubs"))
            {
                var auth = c.Request.Headers.Authorization.ToString();
                var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : c.Request.Query["access_token"].ToString();
                var usuario = Validar(token);
                if (usuario == null)
                {
                    c.Response.StatusCode = 401;
                    return;
                }
                c.User = usuario;
            }
            await siguiente();
        });
        app.MapHub<HubChat>("/hubs/chat");
        app.MapHub<HubPresencia>("/hubs/presence");
        app.MapHub<HubNotificaciones>("/hubs/notificaciones");
        app.MapHub<HubFacturas>("/hubs/facturas");
        app.MapHub<HubArchivos>("/hubs/filetransfer");
        app.MapPost("/api/chat/attachments", (Func<HttpContext, Task<IResult>>)SubirAdjunto).DisableAntiforgery();
        // El resumen de las notas de un documento, que el ERP pide con el token de quien consulta.
        app.MapGet("/hubs/api/chat/operaciones/{tipo}/{origenId}/notas-resumen", (HttpContext c, string tipo, string origenId, int codempresa) =>
        {
            MensajeChat ultima;
            int total;
            lock (Candado)
            {
                var notas = DeLaOperacion(Datos(c.User), tipo, origenId, codempresa).ToList();
                total = notas.Count;
                ultima = notas.LastOrDefault();
            }
            return Results.Json(new { threadId = tipo + ":" + origenId + ":" + codempresa, totalNotas = total, ultimaFechaUtc = ultima?.Fecha, ultimoMensajeId = ultima?.MensajeId ?? "" });
        });
        // Una factura que el ERP registró, con el token de quien la guardó: se publica a los suscritos de su inquilino.
        app.MapPost("/hubs/api/facturas/nueva", async (HttpContext c, IHubContext<HubFacturas> hub, JsonObject factura) =>
        {
            await hub.Clients.Group(Clave(c.User)).SendAsync("NuevaFacturaRegistrada", factura);
            return Results.Ok();
        });
        app.MapGet("/api/chat/attachments/{id}", (HttpContext c, string id) =>
        {
            Adjunto a;
            lock (Candado)
                Datos(c.User).Adjuntos.TryGetValue(id, out a);
            return a == null
                ? Results.Json(new { detail = "El adjunto no existe." }, statusCode: 404)
                : Results.File(a.Contenido, a.ContentType, a.FileName);
        });
    }

    // ---------------------------------------------------------------- identidad

    // Devuelve el usuario del JWT si la firma (cuando hay clave) y la caducidad son válidas.
    private static ClaimsPrincipal Validar(string token)
    {
        var carga = ServidorErp.CargaJwt(token, claveFirma);
        var sub = Texto(carga?["sub"]);
        var exp = carga?["exp"] == null ? 0 : double.Parse(Texto(carga["exp"]), CultureInfo.InvariantCulture);
        var inquilino = Texto(carga?["tenant_id"]);
        if (string.IsNullOrEmpty(inquilino))
            inquilino = Texto(carga?["codempresa"]);
        if (string.IsNullOrEmpty(sub) || string.IsNullOrEmpty(inquilino) || exp <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            return null;
        int.TryParse(Texto(carga["codempresa"]), out var codempresa);
        return new ClaimsPrincipal(new ClaimsIdentity(new[]
        {
            new Claim("sub", sub),
            new Claim("inquilino", inquilino),
            new Claim("codempresa", codempresa.ToString(CultureInfo.InvariantCulture))
        }, "jwt"));
    }

    private static string Texto(JsonNode n) => n == null ? null : n.GetValueKind() == JsonValueKind.String ? (string)n : n.ToJsonString();

    private static string Usuario(ClaimsPrincipal u) => u.FindFirst("sub").Value;
    private static string Clave(ClaimsPrincipal u) => u.FindFirst("inquilino").Value;
    private static int CodEmpresa(ClaimsPrincipal u) => int.Parse(u.FindFirst("codempresa").Value, CultureInfo.InvariantCulture);

    private static Inquilino Datos(ClaimsPrincipal u)
    {
        if (!Inquilinos.TryGetValue(Clave(u), out var d))
            Inquilinos[Clave(u)] = d = new Inquilino();
        return d;
    }

    // Las notas de un documento: los mensajes que llevan su operación.
    private static IEnumerable<MensajeChat> DeLaOperacion(Inquilino d, string tipo, string origenId, int codempresa)
        => d.Mensajes.Where(m => m.Operacion != null && m.Operacion.CodEmpresa == codempresa
            && string.Equals(m.Operacion.Tipo, tipo, StringComparison.OrdinalIgnoreCase) && m.Operacion.OrigenId == origenId);

    private static string Sala(string sala) => (sala ?? "").Trim().ToLowerInvariant();
    private static string GrupoSala(ClaimsPrincipal u, string sala) => Clave(u) + "|sala|" + Sala(sala);
    private static string GrupoUsuario(ClaimsPrincipal u) => Clave(u) + "|usuario|" + Usuario(u).ToLowerInvariant();

    // ---------------------------------------------------------------- chat

    public sealed class HubChat : Hub
    {
        public override async Task OnConnectedAsync()
        {
            await Groups.AddToGroupAsync(Context.ConnectionId, GrupoUsuario(Context.User));
            await base.OnConnectedAsync();
        }

        public object GetE2eeConfig() => new { habilitado = false, codEmpresa = CodEmpresa(Context.User) };

        // Dos formas: {clientMsgId, deviceId, plataforma, pushToken, pushHabilitado} y
        // {correlationId, deviceId, platform, pushToken, supportsE2ee}. Sin E2EE no hay nada que guardar.
        public void RegisterDevice(JsonElement dispositivo)
        {
            if (dispositivo.ValueKind != JsonValueKind.Object || !dispositivo.TryGetProperty("deviceId", out _))
                throw new HubException("[chat:dispositivo_invalido] Falta deviceId.");
        }

        public async Task JoinRoom(string sala)
        {
            if (Sala(sala).Length == 0)
                throw new HubException("[chat:sala_invalida] Sala vacía.");
            lock (Candado)
            {
                var d = Datos(Context.User);
                if (!d.Miembros.TryGetValue(Sala(sala), out var miembros))
                    d.Miembros[Sala(sala)] = miembros = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                miembros.Add(Usuario(Context.User));
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, GrupoSala(Context.User, sala));
        }

        public async Task LeaveRoom(string sala)
        {
            lock (Candado)
                if (Datos(Context.User).Miembros.TryGetValue(Sala(sala), out var miembros))
                    miembros.Remove(Usuario(Context.User));
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, GrupoSala(Context.User, sala));
        }

        public List<object> ListMyRooms()
        {
            lock (Candado)
                return Datos(Context.User).Miembros.Where(m => m.Value.Contains(Usuario(Context.User))).OrderBy(m => m.Key)
                    .Select(m => (object)new { roomId = m.Key, displayName = m.Key, tipo = "Public", rol = "miembro" }).ToList();
        }

        public Task<object> SendMessageId(string sala, string mensaje, string clientMsgId)
            => Publicar(new Envio { Sala = sala, Mensaje = mensaje, ClientMsgId = clientMsgId });

        public Task<object> SendMessageV2(Envio envio) => Publicar(envio);

        public Task<object> SendOperationMessage(Envio envio)
        {
            if (envio?.Operacion == null || string.IsNullOrWhiteSpace(envio.Operacion.Tipo) || string.IsNullOrWhiteSpace(envio.Operacion.OrigenId))
                throw new HubException("[chat:operacion_invalida] Falta la operación.");
            return Publicar(envio);
        }

        private async Task<object> Publicar(Envio envio)
        {
            if (envio == null || Sala(envio.Sala).Length == 0)
                throw new HubException("[chat:sala_invalida] Sala vacía.");
            if (string.IsNullOrWhiteSpace(envio.Mensaje) && (envio.AttachmentIds == null || envio.AttachmentIds.Count == 0))
                throw new HubException("[chat:mensaje_vacio] El mensaje está vacío.");
            var u = Context.User;
            MensajeChat m;
            bool yaExistia;
            lock (Candado)
            {
                var d = Datos(u);
                yaExistia = !string.IsNullOrEmpty(envio.ClientMsgId) && d.PorClientMsgId.ContainsKey(envio.ClientMsgId);
                if (yaExistia)
                    m = d.PorClientMsgId[envio.ClientMsgId];
                else
                {
                    var adjuntos = new List<Adjunto>();
                    foreach (var id in envio.AttachmentIds ?? new List<string>())
                    {
                        if (!d.Adjuntos.TryGetValue(id, out var a))
                            throw new HubException("[chat:adjunto_inexistente] El adjunto " + id + " no existe.");
                        adjuntos.Add(a);
                    }
                    var op = envio.Operacion;
                    if (op != null)
                    {
                        op.CodEmpresa = op.CodEmpresa == 0 ? CodEmpresa(u) : op.CodEmpresa;
                        op.ThreadId = op.Tipo + ":" + op.OrigenId + ":" + op.CodEmpresa;
                    }
                    m = new MensajeChat
                    {
                        Sala = Sala(envio.Sala),
                        ConvId = Sala(envio.Sala),
                        Usuario = Nombres.TryGetValue(Usuario(u), out var nombre) && !string.IsNullOrEmpty(nombre) ? nombre : Usuario(u),
                        RemitenteLogin = Usuario(u),
                        RemitenteId = Usuario(u),
                        Mensaje = envio.Mensaje ?? "",
                        Fecha = DateTime.UtcNow,
                        Plataforma = "windows",
                        Attachments = adjuntos,
                        Seq = ++d.Seq,
                        MensajeId = Guid.NewGuid().ToString("N"),
                        ClientMsgId = string.IsNullOrEmpty(envio.ClientMsgId) ? Guid.NewGuid().ToString("N") : envio.ClientMsgId,
                        Menciones = envio.Menciones ?? new List<string>(),
                        Operacion = op,
                        Prioridad = envio.Prioridad,
                        CodEmpresaOrigen = CodEmpresa(u)
                    };
                    d.Mensajes.Add(m);
                    d.PorClientMsgId[m.ClientMsgId] = m;
                    if (!d.Miembros.TryGetValue(m.Sala, out var miembros))
                        d.Miembros[m.Sala] = miembros = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    miembros.Add(Usuario(u));
                    // Lo propio queda leído para quien lo escribe.
                    d.Leidos[Usuario(u) + "|" + m.Sala] = m.Seq;
                }
            }
            if (!yaExistia)
                await Clients.OthersInGroup(GrupoSala(u, m.Sala)).SendAsync("ReceiveMessage", m);
            return new { seq = m.Seq, mensajeId = m.MensajeId, clientMsgId = m.ClientMsgId, convId = m.ConvId, fecha = m.Fecha, yaExistia, persistido = true };
        }

        private List<MensajeChat> DeSala(string sala)
            => Datos(Context.User).Mensajes.Where(m => m.Sala == Sala(sala)).ToList();

        public List<MensajeChat> LoadRoomHistory(string sala)
        {
            lock (Candado)
                return DeSala(sala).TakeLast(50).ToList();
        }

        public List<MensajeChat> LoadRoomHistoryPage(string sala, long beforeSeq, int limit)
        {
            lock (Candado)
                return DeSala(sala).Where(m => beforeSeq <= 0 || m.Seq < beforeSeq).TakeLast(Math.Max(1, limit)).ToList();
        }

        public List<MensajeChat> SyncSince(string sala, long afterSeq, int limit)
        {
            lock (Candado)
                return DeSala(sala).Where(m => m.Seq > afterSeq).Take(Math.Max(1, limit)).ToList();
        }

        public List<MensajeChat> LoadOperationHistoryPage(Operacion operacion, long antesDe, int limite)
        {
            if (operacion == null)
                return new List<MensajeChat>();
            var codempresa = operacion.CodEmpresa == 0 ? CodEmpresa(Context.User) : operacion.CodEmpresa;
            lock (Candado)
                return DeLaOperacion(Datos(Context.User), operacion.Tipo, operacion.OrigenId, codempresa)
                    .Where(m => antesDe <= 0 || m.Seq < antesDe).TakeLast(Math.Max(1, limite)).ToList();
        }

        public object GetUnread(string sala)
        {
            lock (Candado)
            {
                var d = Datos(Context.User);
                d.Leidos.TryGetValue(Usuario(Context.User) + "|" + Sala(sala), out var leido);
                var mensajes = DeSala(sala);
                return new
                {
                    seqUltimo = mensajes.Count == 0 ? 0 : mensajes[^1].Seq,
                    lastReadSeq = leido,
                    noLeidos = mensajes.Count(m => m.Seq > leido && !string.Equals(m.RemitenteLogin, Usuario(Context.User), StringComparison.OrdinalIgnoreCase))
                };
            }
        }

        public async Task MarkRead(Lectura lectura)
        {
            if (lectura == null || Sala(lectura.Sala).Length == 0 || lectura.Seq <= 0)
                throw new HubException("[chat:lectura_invalida] Falta la sala o el seq.");
            var u = Context.User;
            long leido, ultimo;
            lock (Candado)
            {
                var d = Datos(u);
                var clave = Usuario(u) + "|" + Sala(lectura.Sala);
                var mensajes = DeSala(lectura.Sala);
                ultimo = mensajes.Count == 0 ? 0 : mensajes[^1].Seq;
                d.Leidos.TryGetValue(clave, out leido);
                // La lectura solo avanza, y no más allá del último mensaje de la sala.
                leido = d.Leidos[clave] = Math.Max(leido, Math.Min(lectura.Seq, ultimo));
            }
            await Clients.OthersInGroup(GrupoSala(u, lectura.Sala)).SendAsync("MessageReadUpdated", new { convId = Sala(lectura.Sala), seq = leido });
            await Clients.OthersInGroup(GrupoUsuario(u)).SendAsync("OwnReadUpdated", new { sala = Sala(lectura.Sala), lastReadSeq = leido, seqUltimo = ultimo });
            await Resumen(lectura.Sala, leido);
        }

        public async Task AckDelivered(Lectura entrega)
        {
            if (entrega == null || Sala(entrega.Sala).Length == 0 || entrega.Seq <= 0)
                return;
            lock (Candado)
            {
                var d = Datos(Context.User);
                var clave = Usuario(Context.User) + "|" + Sala(entrega.Sala);
                d.Entregados.TryGetValue(clave, out var previo);
                d.Entregados[clave] = Math.Max(previo, entrega.Seq);
            }
            await Resumen(entrega.Sala, entrega.Seq);
        }

        // Cuántos miembros de la sala recibieron y leyeron hasta el seq dado.
        private Task Resumen(string sala, long seq)
        {
            int entregados, leidos;
            lock (Candado)
            {
                var d = Datos(Context.User);
                var miembros = d.Miembros.TryGetValue(Sala(sala), out var m) ? m.ToList() : new List<string>();
                long Valor(Dictionary<string, long> mapa, string usuario) => mapa.TryGetValue(usuario + "|" + Sala(sala), out var v) ? v : 0;
                leidos = miembros.Count(x => Valor(d.Leidos, x) >= seq);
                entregados = miembros.Count(x => Math.Max(Valor(d.Entregados, x), Valor(d.Leidos, x)) >= seq);
            }
            return Clients.Group(GrupoSala(Context.User, sala)).SendAsync("MessageDeliveryUpdated",
                new { convId = Sala(sala), seq, deliveredUsers = entregados, readUsers = leidos });
        }
    }

    private static async Task<IResult> SubirAdjunto(HttpContext c)
    {
        if (!c.Request.HasFormContentType)
            return Results.Json(new { detail = "Se espera multipart/form-data." }, statusCode: 400);
        var formulario = await c.Request.ReadFormAsync();
        var archivo = formulario.Files.GetFile("file");
        if (archivo == null || string.IsNullOrWhiteSpace(formulario["sala"]))
            return Results.Json(new { detail = "Faltan la sala o el archivo." }, statusCode: 400);
        using var memoria = new MemoryStream();
        await archivo.CopyToAsync(memoria);
        var bytes = memoria.ToArray();
        var a = new Adjunto
        {
            AttachmentId = Guid.NewGuid().ToString("N"),
            FileName = Path.GetFileName(archivo.FileName),
            ContentType = string.IsNullOrEmpty(archivo.ContentType) ? "application/octet-stream" : archivo.ContentType,
            Size = bytes.Length,
            Sha256 = Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant(),
            DurationMs = int.TryParse(formulario["durationMs"], out var ms) ? ms : null,
            Status = 1,
            Contenido = bytes
        };
        lock (Candado)
            Datos(c.User).Adjuntos[a.AttachmentId] = a;
        return Results.Json(a);
    }

    // ---------------------------------------------------------------- presencia

    public sealed class HubPresencia : Hub
    {
        public override async Task OnConnectedAsync()
        {
            lock (Candado)
            {
                var d = Datos(Context.User);
                if (!d.Conectados.TryGetValue(Usuario(Context.User), out var c))
                    d.Conectados[Usuario(Context.User)] = c = new UsuarioConectado
                    {
                        Usuario = Usuario(Context.User),
                        Nombre = Nombres.TryGetValue(Usuario(Context.User), out var n) && !string.IsNullOrEmpty(n) ? n : Usuario(Context.User),
                        Estado = "en linea",
                        MensajePersonal = "",
                        ConectadoEn = DateTime.UtcNow
                    };
                c.Conexiones++;
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, Clave(Context.User));
            await Difundir();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            lock (Candado)
            {
                var d = Datos(Context.User);
                if (d.Conectados.TryGetValue(Usuario(Context.User), out var c) && --c.Conexiones <= 0)
                    d.Conectados.Remove(Usuario(Context.User));
            }
            await Difundir();
        }

        public List<UsuarioConectado> GetConnected()
        {
            lock (Candado)
                return Datos(Context.User).Conectados.Values.OrderBy(c => c.Usuario).ToList();
        }

        public async Task SetPresenceStatus(string estado, string mensajePersonal)
        {
            lock (Candado)
            {
                if (!Datos(Context.User).Conectados.TryGetValue(Usuario(Context.User), out var c))
                    return;
                c.Estado = string.IsNullOrWhiteSpace(estado) ? "en linea" : estado.Trim();
                c.MensajePersonal = mensajePersonal ?? "";
            }
            await Difundir();
        }

        private Task Difundir() => Clients.Group(Clave(Context.User)).SendAsync("PresenceChanged", GetConnected());
    }

    // ---------------------------------------------------------------- notificaciones y facturas

    public sealed class HubNotificaciones : Hub
    {
        public Task SubscribeTenant() => Groups.AddToGroupAsync(Context.ConnectionId, Clave(Context.User));

        public Task UnsubscribeTenant() => Groups.RemoveFromGroupAsync(Context.ConnectionId, Clave(Context.User));

        // A todos los suscritos del inquilino, con el remitente y la fecha del servidor.
        public Task SendTenant(JsonObject notificacion)
        {
            if (notificacion == null)
                throw new HubException("Notificación vacía.");
            notificacion["desde"] = Usuario(Context.User);
            notificacion["fecha"] ??= DateTime.UtcNow;
            return Clients.Group(Clave(Context.User)).SendAsync("NuevaNotificacionGeneral", notificacion);
        }
    }

    // Los suscritos reciben NuevaFacturaRegistrada por cada factura que el ERP registra en su inquilino.
    public sealed class HubFacturas : Hub
    {
        public Task SubscribeTenant() => Groups.AddToGroupAsync(Context.ConnectionId, Clave(Context.User));

        public Task UnsubscribeTenant() => Groups.RemoveFromGroupAsync(Context.ConnectionId, Clave(Context.User));
    }

    // ---------------------------------------------------------------- transferencia de archivos

    private static readonly ConcurrentDictionary<string, string[]> Trozos = new();

    public sealed class HubArchivos : Hub
    {
        public async Task SendFileChunk(string fileName, int index, int total, string chunkBase64, string ruc)
        {
            var nombre = Path.GetFileName(fileName ?? "");
            byte[] bytes = null;
            string error = null;
            if (nombre.Length == 0 || total <= 0 || index < 0 || index >= total)
                error = "Trozo inválido.";
            else
                try { bytes = Convert.FromBase64String(chunkBase64 ?? ""); }
                catch (FormatException) { error = "El trozo no es base64."; }
            if (error != null)
            {
                await Clients.Caller.SendAsync("FileTransferError", new { fileName = nombre, success = false, error });
                return;
            }
            var clave = Context.ConnectionId + "|" + (ruc ?? "") + "|" + nombre;
            var partes = Trozos.GetOrAdd(clave, _ => new string[total]);
            if (partes.Length != total)
            {
                Trozos.TryRemove(clave, out _);
                await Clients.Caller.SendAsync("FileTransferError", new { fileName = nombre, success = false, error = "El total de trozos cambió." });
                return;
            }
            partes[index] = chunkBase64;
            await Clients.Caller.SendAsync("FileChunkAck", new { fileName = nombre, chunkIndex = index, totalChunks = total });
            if (partes.Any(p => p == null) || !Trozos.TryRemove(clave, out _))
                return;
            var carpeta = Path.Combine(carpetaRecibidos, Clave(Context.User), Path.GetFileName(string.IsNullOrWhiteSpace(ruc) ? "sin-ruc" : ruc));
            Directory.CreateDirectory(carpeta);
            var destino = Path.Combine(carpeta, nombre);
            using (var f = File.Create(destino))
                foreach (var p in partes)
                {
                    var b = Convert.FromBase64String(p);
                    f.Write(b, 0, b.Length);
                }
            await Clients.Caller.SendAsync("FileTransferCompleted", new { fileName = nombre, savedPath = destino, success = true });
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            foreach (var k in Trozos.Keys.Where(k => k.StartsWith(Context.ConnectionId + "|", StringComparison.Ordinal)))
                Trozos.TryRemove(k, out _);
            return base.OnDisconnectedAsync(exception);
        }
    }
}
