// Stand-in de la API HTTP del ERP, que no está en el código base: la llama Entidades.Client (013).
// Uso: dotnet Servidores.dll erp <puerto> [datos.json]. Escucha en 127.0.0.1 (Bradaren.exe la toma
// del appSetting ApiBaseUrl). Datos: datos/erp.json (empresas, usuarios con su clave, registros
// iniciales por recurso, como el menú de api/formulario, los subrecursos y la forma de respuesta de
// las rutas que no sigue la regla general, sacada de lo que lee cada cliente de 013).
// Autenticación: api/v2/auth/login, api/v2/auth/{alias}/login, api/auth/refresh (rota el refresh
// token), api/auth/logout, cambio y recuperación de clave; JWT HS256 con los claims codempresa y
// permite_global, firmado con una clave creada al arrancar. No envía correos de recuperación.
// El resto de api/<recurso>/...: un almacén en memoria por recurso. Una escritura guarda, modifica o
// borra el objeto que recibe (un actualizar… o un guardado con esModificacion solo cambia los guardados que
// nombra; los datos que llegan dentro de un campo llamado como el recurso se guardan arriba); una lectura
// responde con lo guardado para ese recurso, filtrado por los campos de la consulta (un campo que guarda una
// lista coincide con cualquiera de sus valores: los perfiles que ven un formulario), en la forma que lee su
// cliente: lista, lista de un campo, objeto, tabla {columnas, filas}, lista de tablas, página {totalPaginas,
// totalRegistros…, lista o tabla}, bool, número, texto, fecha del servidor o el valor de un campo, sin
// comillas; <forma>@<campo> la pone dentro de {success, <campo>}. Una
// escritura que repite su X-Idempotency-Key no se aplica otra vez: recibe la primera respuesta. El resumen de
// las notas de un documento (api/chat-operaciones/{tipo}/{origenId}/notas-resumen) lo da el notificador, y a él
// se le entrega cada factura nueva del recurso factura para que la anuncie a los suscritos de la empresa.
// Administrador de plataforma: ninguno al arrancar; api/platform-auth/bootstrap lo crea una sola vez con la clave
// claveArranque de erp.json, api/platform-auth/elevate da un token a uno guardado y revoke lo termina. Un código TOTP de
// seis dígitos se acepta: el stand-in no guarda autenticador. Las rutas api/platform-catalog…, platform-empresas…,
// platform-support… y platform/… responden 401 sin X-Platform-Authorization: Bearer <token vivo>, y trabajan con lo guardado:
// el catálogo de bases y empresas, licencias, configuración, auditoría de cada escritura, dispositivos de soporte y las
// sesiones del panel de versiones (la versión que informa cada cliente al ingresar).
// Archivos: una ruta de forma archivo… guarda el archivo que llega (multipart con su parte archivo, o los bytes del
// cuerpo) con su nombre, tipo, tamaño y los campos de la consulta, bajo los nombres que lee su cliente (archivos en
// erp.json); su lectura responde los bytes con su tipo, o 404 si no hay nada guardado. Un .p12 se abre con su clave.
// El XML autorizado de una retención ISD (api/retencion-isd/parse y api/retencion-isd) se lee como en 014; el
// guardado lo deja en el recurso retencion-isd y otro con la misma clave de acceso responde DUPLICADO.
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;
using Entidades.Contracts.Dtos;

public static class ServidorErp
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private static readonly JsonNodeOptions Nodos = new() { PropertyNameCaseInsensitive = true };
    private static readonly object Candado = new();
    private static byte[] ClaveFirma = RandomNumberGenerator.GetBytes(32);
    private static readonly Dictionary<string, List<JsonObject>> Almacen = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, (int Estado, string Cuerpo)> Aplicadas = new();
    private static readonly Dictionary<string, Refresco> Refrescos = new();
    // Los bytes de cada archivo guardado, junto a su registro del almacén.
    private static readonly ConditionalWeakTable<JsonObject, Contenido> Contenidos = new();
    private static readonly HttpClient Notificador = new() { Timeout = TimeSpan.FromSeconds(10) };
    private static readonly HashSet<string> SesionesCerradas = new();
    private static readonly List<(string Verbo, string[] Segmentos, string Forma)> Formas = new();
    // Administradores de plataforma (ninguno al arrancar) y sesiones elevadas: token -> administrador y caducidad.
    private static readonly List<Cuenta> Administradores = new();
    private static readonly Dictionary<string, (string Administrador, DateTime Expira)> Elevadas = new();
    private static readonly string[] Paginado = { "pagina", "tamanopagina", "tamano", "page", "pagesize", "top", "orden", "ordendireccion" };
    private static Datos datos = new();

    private sealed class Datos
    {
        public string ClaveFirma { get; set; }
        public int MinutosAcceso { get; set; } = 60;
        public int DiasRefresco { get; set; } = 7;
        public int InactividadMinutos { get; set; } = 30;
        public List<Empresa> Empresas { get; set; } = new();
        public List<Cuenta> Usuarios { get; set; } = new();
        public Dictionary<string, List<JsonObject>> Recursos { get; set; } = new();
        public List<string> Subrecursos { get; set; } = new();
        public Dictionary<string, string> Formas { get; set; } = new();
        // Campos que el ERP guarda como texto: una lista que llega en ellos se guarda unida por comas.
        public List<string> CamposTexto { get; set; } = new();
        // Clave de arranque del primer administrador de plataforma; vacía, sin arranque.
        public string ClaveArranque { get; set; } = "";
        // Por recurso de archivos: el nombre con que lo lee su cliente de cada dato del archivo (id, nombre, tipo...).
        public Dictionary<string, Dictionary<string, string>> Archivos { get; set; } = new();
        // Por recurso/acción: el campo guardado con que se compara cada campo de la consulta.
        public Dictionary<string, Dictionary<string, string>> CamposConsulta { get; set; } = new();
        // Por recurso/acción de la ruta: el recurso/acción que lee o escribe (las líneas y adjuntos de un reembolso).
        public Dictionary<string, string> RecursosRuta { get; set; } = new();
    }

    private sealed class Empresa
    {
        public int Codempresa { get; set; }
        public string Alias { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Ruc { get; set; } = "";
        public string Dtnm1 { get; set; } = "";
        public string Version { get; set; } = "";
        public string CodCaja { get; set; } = "";
        public string CodAlmacen { get; set; } = "";
        public int Ejercicio { get; set; }
        public string DbName { get; set; } = "";
        public string NotifierBaseUrl { get; set; } = "";
    }

    private sealed class Cuenta
    {
        public string Usuario { get; set; } = "";
        public string Clave { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Perfil { get; set; } = "";
        public bool PermiteGlobal { get; set; }
        public List<int> Empresas { get; set; } = new();
    }

    private sealed record Refresco(string Usuario, int Codempresa, string Sid, DateTime Expira);

    private sealed record Contenido(byte[] Bytes, string Tipo);

    public static void Mapear(WebApplication app, string[] args)
    {
        var ruta = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "datos", "erp.json");
        datos = JsonSerializer.Deserialize<Datos>(File.ReadAllText(ruta), Json) ?? new Datos();
        if (!string.IsNullOrEmpty(datos.ClaveFirma))
            ClaveFirma = Convert.FromBase64String(datos.ClaveFirma);
        foreach (var r in datos.Recursos)
            Almacen[r.Key] = r.Value;
        foreach (var f in datos.Formas)
        {
            var partes = f.Key.Split(' ', 2);
            Formas.Add((partes[0], partes[1].Split('/'), f.Value));
        }
        // Las rutas literales antes que las que llevan {parámetros}.
        Formas.Sort((x, y) => x.Segmentos.Count(s => s.StartsWith('{')).CompareTo(y.Segmentos.Count(s => s.StartsWith('{'))));

        app.MapPost("api/v2/auth/login", (Func<HttpContext, Task<IResult>>)(c => Ingresar(c, null)));
        app.MapPost("api/v2/auth/{alias}/login", (HttpContext c, string alias) => Ingresar(c, alias));
        app.MapPost("api/auth/refresh", (Func<HttpContext, Task<IResult>>)Renovar);
        app.MapPost("api/auth/logout", Salir);
        app.MapPost("api/v2/auth/password/change", (Func<HttpContext, Task<IResult>>)CambiarClave);
        app.MapPost("api/v2/auth/{alias}/password/change", (HttpContext c, string alias) => CambiarClave(c));
        app.MapPost("api/v2/auth/{alias}/password-recovery", (HttpContext c, string alias) => Recuperar(c, alias));
        app.MapGet("api/chat-operaciones/{tipo}/{origenId}/notas-resumen", NotasResumen);
        app.MapGet("api/platform-auth/disponible", Disponible);
        app.MapPost("api/platform-auth/bootstrap", (Func<HttpContext, Task<IResult>>)(c => Elevar(c, true)));
        app.MapPost("api/platform-auth/elevate", (Func<HttpContext, Task<IResult>>)(c => Elevar(c, false)));
        app.MapPost("api/platform-auth/revoke", RevocarElevada);
        app.MapPost("api/retencion-isd/parse", ParsearIsd);
        app.MapPost("api/retencion-isd", GuardarIsd);
        app.MapGet("api/retencion-isd/{id:int}", ObtenerIsd);
        app.Map("api/{**resto}", Atender);
    }

    // ---------------------------------------------------------------- autenticación

    private static async Task<IResult> Ingresar(HttpContext c, string alias)
    {
        var pedido = await LeerObjeto(c);
        string usuario = Texto(pedido["usuario"]), clave = Texto(pedido["password"]);
        int codempresa = (int)Numero(pedido["codempresa"]);
        var empresa = alias == null
            ? datos.Empresas.Find(e => e.Codempresa == codempresa)
            : datos.Empresas.Find(e => string.Equals(e.Alias, alias, StringComparison.OrdinalIgnoreCase));
        if (empresa == null)
            return Fallo(404, "La empresa no existe.", "empresa", "empresa_no_encontrada");
        Cuenta cuenta;
        lock (Candado)
            cuenta = datos.Usuarios.Find(u => string.Equals(u.Usuario, usuario, StringComparison.OrdinalIgnoreCase));
        if (cuenta == null || cuenta.Clave != clave)
            return Fallo(401, "Usuario o clave incorrectos.", "credenciales", "invalid_credentials");
        if (!cuenta.Empresas.Contains(empresa.Codempresa))
            return Fallo(403, "El usuario no tiene acceso a la empresa.", "empresa", "empresa_sin_acceso");
        var sid = Guid.NewGuid().ToString();
        AnotarVersion(pedido, cuenta, empresa, sid);
        return Results.Json(Emitir(cuenta, empresa, sid), Json);
    }

    private static async Task<IResult> Renovar(HttpContext c)
    {
        var pedido = await LeerObjeto(c);
        var token = Texto(pedido["refreshToken"]);
        Refresco r;
        lock (Candado)
        {
            if (!Refrescos.Remove(token, out r) || r.Expira <= DateTime.UtcNow || SesionesCerradas.Contains(r.Sid))
                r = null;
        }
        var cuenta = r == null ? null : datos.Usuarios.Find(u => u.Usuario == r.Usuario);
        var empresa = r == null ? null : datos.Empresas.Find(e => e.Codempresa == r.Codempresa);
        if (cuenta == null || empresa == null)
        {
            c.Response.Headers["X-Bradaren-Auth-Failure"] = "session_refresh_invalid";
            return Fallo(401, "La sesión no se puede renovar.", "refresh", "refresh_invalid");
        }
        return Results.Json(Emitir(cuenta, empresa, r.Sid), Json);
    }

    private static IResult Salir(HttpContext c)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        var sid = Texto(sesion["sid"]);
        lock (Candado)
        {
            SesionesCerradas.Add(sid);
            foreach (var k in Refrescos.Where(p => p.Value.Sid == sid).Select(p => p.Key).ToList())
                Refrescos.Remove(k);
        }
        return Results.Json(new { success = true, code = "logout" });
    }

    private static async Task<IResult> CambiarClave(HttpContext c)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        var pedido = await LeerObjeto(c);
        string actual = Texto(pedido["passwordActual"]), nueva = Texto(pedido["nuevaPassword"]);
        lock (Candado)
        {
            var cuenta = datos.Usuarios.Find(u => u.Usuario == Texto(sesion["sub"]));
            if (cuenta == null || cuenta.Clave != actual)
                return Results.Json(new { success = false, code = "password_actual_incorrecta", message = "La clave actual no es correcta." }, statusCode: 400);
            if (nueva.Length < 6 || nueva == actual)
                return Results.Json(new { success = false, code = "password_invalida", message = "La clave nueva no es válida." }, statusCode: 400);
            cuenta.Clave = nueva;
        }
        return Results.Json(new { success = true, code = "password_changed" });
    }

    private static async Task<IResult> Recuperar(HttpContext c, string alias)
    {
        await LeerObjeto(c);
        // Respuesta igual exista o no el usuario; la recuperación por correo no se envía aquí.
        return Results.Json(new { success = true, code = "recovery_requested" }, statusCode: 202);
    }

    private static object Emitir(Cuenta cuenta, Empresa empresa, string sid)
    {
        var ahora = DateTime.UtcNow;
        var expira = ahora.AddMinutes(datos.MinutosAcceso);
        var refresco = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        var expiraRefresco = ahora.AddDays(datos.DiasRefresco);
        lock (Candado)
            Refrescos[refresco] = new Refresco(cuenta.Usuario, empresa.Codempresa, sid, expiraRefresco);
        var carga = new JsonObject
        {
            ["sub"] = cuenta.Usuario,
            ["codempresa"] = empresa.Codempresa.ToString(CultureInfo.InvariantCulture),
            ["tenant_id"] = empresa.Codempresa.ToString(CultureInfo.InvariantCulture),
            ["permite_global"] = cuenta.PermiteGlobal ? "1" : "0",
            ["perfil"] = cuenta.Perfil,
            ["sid"] = sid,
            ["iat"] = new DateTimeOffset(ahora).ToUnixTimeSeconds(),
            ["exp"] = new DateTimeOffset(expira).ToUnixTimeSeconds()
        };
        var cabecera = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        var cuerpo = Base64Url(Encoding.UTF8.GetBytes(carga.ToJsonString()));
        var firma = Base64Url(HMACSHA256.HashData(ClaveFirma, Encoding.ASCII.GetBytes(cabecera + "." + cuerpo)));
        return new
        {
            success = true,
            canal = "desktop",
            accessToken = cabecera + "." + cuerpo + "." + firma,
            accessTokenExpiresAt = expira,
            refreshToken = refresco,
            refreshTokenExpiresAt = expiraRefresco,
            sesionId = Guid.Parse(sid),
            inactividadMinutos = datos.InactividadMinutos,
            usuario = cuenta.Usuario,
            usuarioNombre = cuenta.Nombre,
            usuarioPerfil = cuenta.Perfil,
            codempresa = empresa.Codempresa,
            empresaNombre = empresa.Nombre,
            empresaRuc = empresa.Ruc,
            empresaDtnm1 = empresa.Dtnm1,
            empresaVersion = empresa.Version,
            codCaja = empresa.CodCaja,
            codAlmacen = empresa.CodAlmacen,
            ejercicio = empresa.Ejercicio,
            mes = ahora.Month,
            anio = ahora.Year,
            dbName = empresa.DbName,
            notifierBaseUrl = empresa.NotifierBaseUrl
        };
    }

    // Devuelve la carga del JWT si la firma, la caducidad y la sesión son válidas.
    private static JsonObject Validar(HttpContext c, out string motivo)
    {
        motivo = null;
        var auth = c.Request.Headers.Authorization.ToString();
        if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return null;
        var sesion = CargaJwt(auth.Substring(7).Trim(), ClaveFirma);
        if (sesion == null || Numero(sesion["exp"]) <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            return null;
        lock (Candado)
        {
            if (SesionesCerradas.Contains(Texto(sesion["sid"])))
            {
                motivo = "session_revoked";
                return null;
            }
        }
        return sesion;
    }

    // La carga de un JWT HS256 si su firma con la clave es válida (sin clave no se comprueba); null si no.
    // El notificador la usa para aceptar los tokens de este stand-in.
    internal static JsonObject CargaJwt(string token, byte[] clave)
    {
        var partes = (token ?? "").Split('.');
        if (partes.Length != 3)
            return null;
        try
        {
            if (clave != null)
            {
                var esperada = HMACSHA256.HashData(clave, Encoding.ASCII.GetBytes(partes[0] + "." + partes[1]));
                if (!CryptographicOperations.FixedTimeEquals(esperada, DeBase64Url(partes[2])))
                    return null;
            }
            return JsonNode.Parse(DeBase64Url(partes[1]), Nodos) as JsonObject;
        }
        catch (Exception ex) when (ex is FormatException || ex is JsonException)
        {
            return null;
        }
    }

    private static IResult Fallo(int estado, string error, string paso, string codigo)
        => Results.Json(new { success = false, error, pasoQueFallo = paso, code = codigo }, statusCode: estado);

    private static string Base64Url(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] DeBase64Url(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
    }

    // ---------------------------------------------------------------- administrador de plataforma

    // Disponibilidad de la sesión administrativa: pide arranque mientras no hay administrador guardado.
    private static IResult Disponible(HttpContext c)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        lock (Candado)
            return Results.Json(new { disponible = true, requiereBootstrap = Administradores.Count == 0, bootstrapHabilitado = !string.IsNullOrEmpty(datos.ClaveArranque) }, Json);
    }

    // Arranque (con la clave de arranque y solo mientras no hay administrador: lo crea) o elevación de un administrador
    // guardado. El código TOTP se acepta con seis dígitos: el stand-in no guarda autenticador.
    private static async Task<IResult> Elevar(HttpContext c, bool arranque)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        var pedido = await LeerObjeto(c);
        string usuario = Texto(pedido["usuario"]).Trim(), clave = Texto(pedido["password"]), codigo = Texto(pedido["totpCode"]).Trim();
        string error = null, token = Base64Url(RandomNumberGenerator.GetBytes(32));
        var expira = DateTime.UtcNow.AddMinutes(datos.MinutosAcceso);
        lock (Candado)
        {
            var admin = Administradores.Find(a => string.Equals(a.Usuario, usuario, StringComparison.OrdinalIgnoreCase));
            if (arranque && string.IsNullOrEmpty(datos.ClaveArranque))
                error = "El arranque de la plataforma no está habilitado.";
            else if (arranque && Texto(pedido["bootstrapKey"]) != datos.ClaveArranque)
                error = "La clave de arranque no es válida.";
            else if (arranque && Administradores.Count > 0)
                error = "La plataforma ya tiene administrador: ingrese con su usuario.";
            else if (arranque && (usuario.Length == 0 || clave.Length == 0))
                error = "Indique el usuario y la clave del administrador.";
            else if (!arranque && (admin == null || admin.Clave != clave))
                error = "Usuario o clave de plataforma incorrectos.";
            else if (codigo.Length != 6 || !codigo.All(char.IsAsciiDigit))
                error = "El código de verificación no es válido.";
            if (error != null)
                return Results.Json(new { success = false, error }, Json);
            if (arranque)
                Administradores.Add(admin = new Cuenta { Usuario = usuario, Clave = clave, Nombre = usuario });
            Elevadas[token] = (admin.Usuario, expira);
            return Results.Json(new { success = true, token, expiresAtUtc = expira, administrador = admin.Usuario }, Json);
        }
    }

    // Termina la sesión elevada que trae la cabecera.
    private static IResult RevocarElevada(HttpContext c)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        if (Elevado(c) == null)
            return NoAutorizado(c, null);
        lock (Candado)
            Elevadas.Remove(c.Request.Headers["X-Platform-Authorization"].ToString().Substring(7).Trim());
        return Results.Json(new { success = true });
    }

    // El administrador de la sesión elevada viva de X-Platform-Authorization: Bearer <token>; null si no hay.
    private static string Elevado(HttpContext c)
    {
        var auth = c.Request.Headers["X-Platform-Authorization"].ToString();
        if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return null;
        lock (Candado)
            return Elevadas.TryGetValue(auth.Substring(7).Trim(), out var e) && e.Expira > DateTime.UtcNow ? e.Administrador : null;
    }

    // Al ingresar, la versión que informa el cliente queda como su sesión del panel de versiones.
    private static void AnotarVersion(JsonObject pedido, Cuenta cuenta, Empresa empresa, string sid)
    {
        var v = Campo(pedido, "clienteVersion") as JsonObject ?? new JsonObject();
        var sesionCliente = new JsonObject
        {
            ["sesionId"] = sid,
            ["baseAlias"] = empresa.Alias,
            ["codempresa"] = empresa.Codempresa,
            ["usuario"] = cuenta.Usuario,
            ["primerVistoUtc"] = DateTime.UtcNow,
            ["ultimoVistoUtc"] = DateTime.UtcNow
        };
        foreach (var k in new[] { "equipo", "idEquipo", "nombreExe", "versionRelease", "fileVersion", "versionUpdater", "canalUpdater", "updaterPresente" })
            sesionCliente[k] = Campo(v, k)?.DeepClone();
        lock (Candado)
            Lista("platform/versiones-clientes").Add(sesionCliente);
    }

    // Rutas elevadas que no siguen la regla general (las demás, como la lista de dispositivos, sí); null si no es una de ellas.
    // Cada escritura queda en la auditoría. No hay SQL Server detrás: probar una base es hallarla en el catálogo y descubrir
    // sus empresas es leer las del stand-in. La firma de un dispositivo de soporte no se verifica: solo su desafío y su nonce.
    private static IResult Plataforma(JsonObject sesion, string administrador, string verbo, string[] s, Dictionary<string, string> campos, JsonNode cuerpo)
    {
        var pedido = cuerpo as JsonObject ?? new JsonObject();
        var ruta = verbo + " " + string.Join('/', s.Select(x => long.TryParse(x, out _) || Guid.TryParse(x, out _) ? "{}" : x)).ToLowerInvariant();
        var ahora = DateTime.UtcNow;
        lock (Candado)
        {
            var bases = Lista("platform-catalog/bases");
            var empresas = Lista("platform-catalog/empresas");
            var dispositivos = Lista("platform-support/devices");
            var sesiones = Lista("platform/versiones-clientes");
            var feed = Lista("platform/versiones-feed");
            if (verbo != "GET")
            {
                var auditoria = Lista("platform-catalog/audit");
                auditoria.Add(new JsonObject
                {
                    ["platformAuditoriaId"] = auditoria.Count + 1,
                    ["fechaUtc"] = ahora,
                    ["administradorPlataforma"] = administrador,
                    ["usuarioComercial"] = Texto(sesion["sub"]),
                    ["baseAliasOrigen"] = datos.Empresas.Find(e => e.Codempresa == Numero(sesion["codempresa"]))?.Alias ?? "",
                    ["codEmpresaOrigen"] = Numero(sesion["codempresa"]),
                    ["canalOrigen"] = 1,
                    ["accion"] = verbo,
                    ["entidad"] = string.Join('/', s),
                    ["entidadClave"] = Texto(Campo(pedido, "baseDatosId") ?? Campo(pedido, "empresaId") ?? Campo(pedido, "clave")),
                    ["exito"] = true
                });
            }
            JsonObject EmpresaCatalogo(JsonObject e)
            {
                var b = bases.Find(x => Numero(x["baseDatosId"]) == Numero(e["baseDatosId"]));
                var erp = datos.Empresas.Find(x => x.Codempresa == Numero(e["codEmpresa"]));
                var o = (JsonObject)e.DeepClone();
                o["aliasBase"] = Texto(b?["alias"]);
                o["baseDatos"] = Texto(b?["baseDatos"]);
                o["nombre"] = erp?.Nombre;
                o["ruc"] = erp?.Ruc;
                return o;
            }
            JsonObject Registrar(int codigo, string alias, int ambiente)
            {
                var b = bases.FirstOrDefault(x => Campo(x, "activo")?.GetValueKind() != JsonValueKind.False);
                if (b == null || alias.Length == 0)
                    return null;
                return Guardar(empresas, "empresaId", new JsonObject { ["baseDatosId"] = Numero(b["baseDatosId"]), ["codEmpresa"] = codigo, ["alias"] = alias, ["ambiente"] = ambiente, ["activo"] = true });
            }
            bool AliasLibre(string alias) => !empresas.Any(e => IgualTexto(Texto(e["alias"]), alias)) && !datos.Empresas.Any(e => IgualTexto(e.Alias, alias));
            JsonObject Dueno()
            {
                var d = (JsonObject)Lista("platform-support/owner").FirstOrDefault()?.DeepClone() ?? new JsonObject { ["enabled"] = false };
                d["activeDevices"] = dispositivos.Count(x => Texto(x["estado"]) == "ACTIVO");
                return d;
            }
            // Una sesión del panel de versiones con su estado (CONECTADO mientras no se cierra) y la versión del feed de su canal.
            JsonObject Fila(JsonObject x)
            {
                var o = (JsonObject)x.DeepClone();
                o["estado"] = SesionesCerradas.Contains(Texto(x["sesionId"])) ? "RECIENTE" : "CONECTADO";
                o["versionFeed"] = Texto(feed.FirstOrDefault()?["versionRelease"]);
                o["versionMinima"] = Texto(feed.FirstOrDefault()?["versionMinima"]);
                return o;
            }
            JsonObject PorCanal(string campo) => new JsonObject(feed.Select(f => KeyValuePair.Create(Texto(f["canal"]), (JsonNode)Texto(f[campo]))));
            JsonObject Cuentas(IEnumerable<string> claves) => new JsonObject(claves.GroupBy(k => k).Select(g => KeyValuePair.Create(g.Key, (JsonNode)g.Count())));
            var filas = sesiones.Select(Fila).OrderByDescending(f => f["ultimoVistoUtc"].GetValue<DateTime>()).ToList();
            switch (ruta)
            {
                case "GET platform-catalog":
                    return Results.Json(new JsonObject
                    {
                        ["bases"] = new JsonArray(bases.Select(b =>
                        {
                            var o = (JsonObject)b.DeepClone();
                            o["tieneConexionCifrada"] = Texto(o["connectionString"]).Length > 0;
                            o.Remove("connectionString");
                            o["empresasRegistradas"] = empresas.Count(e => Numero(e["baseDatosId"]) == Numero(b["baseDatosId"]));
                            return (JsonNode)o;
                        }).ToArray()),
                        ["empresas"] = new JsonArray(empresas.Select(e => (JsonNode)EmpresaCatalogo(e)).ToArray())
                    }, Json);
                case "POST platform-catalog/bases":
                    return Results.Json(new { success = true, baseDatosId = Numero(Guardar(bases, "baseDatosId", pedido)["baseDatosId"]) }, Json);
                case "POST platform-catalog/empresas":
                    if (!bases.Any(b => Numero(b["baseDatosId"]) == Numero(Campo(pedido, "baseDatosId"))))
                        return Rechazo(404, "La base no está en el catálogo.");
                    return Results.Json(new { success = true, empresaId = Numero(Guardar(empresas, "empresaId", pedido)["empresaId"]) }, Json);
                case "POST platform-catalog/bases/test":
                {
                    var b = bases.Find(x => Numero(x["baseDatosId"]) == Numero(Campo(pedido, "baseDatosId")))
                        ?? bases.Find(x => IgualTexto(Texto(x["servidor"]), Texto(Campo(pedido, "servidor"))) && IgualTexto(Texto(x["baseDatos"]), Texto(Campo(pedido, "baseDatos"))));
                    if (b == null)
                        return Results.Json(new { success = false, error = "La base no está en el catálogo." }, Json);
                    b["ultimaPrueba"] = ahora;
                    b["ultimaPruebaOk"] = true;
                    return Results.Json(new { success = true, servidor = Texto(b["servidor"]), baseDatos = Texto(b["baseDatos"]), empresasEncontradas = datos.Empresas.Count, tieneTablaEmpresa = true }, Json);
                }
                case "POST platform-catalog/bases/{}/empresas/discover":
                    if (!bases.Any(b => Texto(b["baseDatosId"]) == s[2]))
                        return Rechazo(404, "La base no está en el catálogo.");
                    return Results.Json(datos.Empresas.Select(e =>
                    {
                        var registrada = empresas.Find(x => Texto(x["baseDatosId"]) == s[2] && Numero(x["codEmpresa"]) == e.Codempresa);
                        return new { codEmpresa = e.Codempresa, nombre = e.Nombre, ruc = e.Ruc, yaRegistrada = registrada != null, aliasActual = registrada == null ? null : Texto(registrada["alias"]) };
                    }), Json);
                case "GET platform-catalog/licencias":
                    return Results.Json(new JsonArray(empresas.Select(e =>
                    {
                        var o = EmpresaCatalogo(e);
                        var licencia = Lista("platform-catalog/licencias").Find(l => Numero(l["empresaId"]) == Numero(e["empresaId"]));
                        foreach (var p in licencia ?? new JsonObject())
                            o[p.Key] = p.Value?.DeepClone();
                        o["tieneLicencia"] = licencia != null;
                        return (JsonNode)o;
                    }).ToArray()), Json);
                case "PUT platform-catalog/licencias":
                    if (!empresas.Any(e => Numero(e["empresaId"]) == Numero(Campo(pedido, "empresaId"))))
                        return Rechazo(404, "La empresa no está en el catálogo.");
                    pedido["fechaEstadoUtc"] = ahora;
                    pedido["usuarioEstado"] = administrador;
                    return Results.Json(Guardar(Lista("platform-catalog/licencias"), "empresaId", pedido), Json);
                case "GET platform-catalog/config":
                    // Un valor secreto no sale: solo si lo tiene.
                    return Results.Json(new JsonArray(Lista("platform-catalog/config").Select(k => (JsonNode)new JsonObject
                    {
                        ["clave"] = Texto(k["clave"]),
                        ["valor"] = k["esSecreto"]?.GetValueKind() == JsonValueKind.True ? null : Texto(k["valor"]),
                        ["nota"] = Texto(k["nota"]),
                        ["esSecreto"] = k["esSecreto"]?.GetValueKind() == JsonValueKind.True,
                        ["tieneValor"] = Texto(k["valor"]).Length > 0
                    }).ToArray()), Json);
                case "PUT platform-catalog/config":
                {
                    var k = Lista("platform-catalog/config").Find(x => Texto(x["clave"]) == Texto(Campo(pedido, "clave")));
                    if (k == null)
                        return Rechazo(404, "La clave de configuración no existe.");
                    k["valor"] = Texto(Campo(pedido, "valor"));
                    return Results.Json(new { success = true }, Json);
                }
                case "GET platform-catalog/audit":
                    return Results.Json(Lista("platform-catalog/audit").AsEnumerable().Reverse().Take(Math.Max(1, Entero(campos, "take"))), Json);
                case "GET platform-empresas/validar":
                {
                    var alias = campos.GetValueOrDefault("alias", "").Trim();
                    return Results.Json(new { codigoLibre = !datos.Empresas.Any(e => e.Codempresa == Entero(campos, "codempresa")), aliasLibre = alias.Length > 0 && AliasLibre(alias), alias }, Json);
                }
                case "POST platform-empresas/crear":
                {
                    // Crea la empresa en el ERP del stand-in y, con alias, la registra en la primera base activa del catálogo.
                    var e = Campo(pedido, "empresa") as JsonObject;
                    int codigo = (int)Numero(Campo(e, "codempresanueva")), ambiente = (int)Numero(Campo(pedido, "ambiente"));
                    var alias = Texto(Campo(pedido, "alias")).Trim();
                    string error = e == null || codigo <= 0 || Texto(Campo(e, "nombre")).Length == 0 ? "Faltan el código o el nombre de la empresa."
                        : datos.Empresas.Any(x => x.Codempresa == codigo) ? "El código de empresa ya existe."
                        : alias.Length > 0 && !AliasLibre(alias) ? "El alias ya está en uso." : null;
                    if (error != null)
                        return Results.Json(new { creada = false, codempresa = codigo, alias, mensaje = error }, Json);
                    datos.Empresas.Add(new Empresa { Codempresa = codigo, Alias = alias, Nombre = Texto(Campo(e, "nombre")), Ruc = Texto(Campo(e, "ruc")), Dtnm1 = Texto(Campo(e, "dtnm")), Ejercicio = (int)Numero(Campo(e, "ano1")) });
                    var registrada = Registrar(codigo, alias, ambiente);
                    return Results.Json(new { creada = true, codempresa = codigo, catalogoRegistrado = registrada != null, ambienteAplicado = registrada != null, alias,
                        mensaje = registrada != null ? "Empresa creada y registrada." : "Empresa creada; falta registrarla en el catálogo.", pasoPendiente = registrada != null ? null : "registrar-catalogo" }, Json);
                }
                case "POST platform-empresas/{}/registrar-catalogo":
                {
                    int codigo = int.TryParse(s[1], out var n) ? n : 0;
                    var alias = Texto(Campo(pedido, "alias")).Trim();
                    var erp = datos.Empresas.Find(x => x.Codempresa == codigo);
                    string error = erp == null ? "La empresa no existe." : !AliasLibre(alias) || alias.Length == 0 ? "El alias no está libre." : null;
                    var registrada = error == null ? Registrar(codigo, alias, (int)Numero(Campo(pedido, "ambiente"))) : null;
                    if (registrada != null && erp.Alias.Length == 0)
                        erp.Alias = alias;
                    return Results.Json(new { creada = erp != null, codempresa = codigo, catalogoRegistrado = registrada != null, ambienteAplicado = registrada != null, alias,
                        mensaje = error ?? (registrada != null ? "Empresa registrada en el catálogo." : "No hay base activa en el catálogo."), pasoPendiente = registrada != null ? null : "registrar-catalogo" }, Json);
                }
                case "GET platform-support/owner":
                    return Results.Json(Dueno(), Json);
                case "POST platform-support/owner/assign":
                {
                    var id = (int)Numero(Campo(pedido, "platformAdministradorId"));
                    if (id < 1 || id > Administradores.Count)
                        return Rechazo(404, "El administrador de plataforma no existe.");
                    if (Lista("platform-support/owner").Count == 0)
                        Lista("platform-support/owner").Add(new JsonObject { ["maxActiveDevices"] = 1 });
                    var d = Lista("platform-support/owner")[0];
                    d["enabled"] = true;
                    d["platformAdministradorId"] = id;
                    return Results.Json(Dueno(), Json);
                }
                case "POST platform-support/devices/enrollment-challenge":
                {
                    var desafio = new JsonObject
                    {
                        ["protocolVersion"] = 1,
                        ["challengeId"] = Guid.NewGuid().ToString(),
                        ["nonceBase64Url"] = Base64Url(RandomNumberGenerator.GetBytes(32)),
                        ["purpose"] = "enroll",
                        ["canonicalMethod"] = "POST",
                        ["canonicalPath"] = "/api/platform-support/devices/enroll",
                        ["expiresAtUtc"] = ahora.AddMinutes(5)
                    };
                    var guardado = (JsonObject)desafio.DeepClone();
                    guardado["administrador"] = administrador;
                    Lista("platform-support/desafios").Add(guardado);
                    return Results.Json(desafio, Json);
                }
                case "POST platform-support/devices/enroll":
                {
                    // El desafío vale una vez, para el administrador que lo pidió.
                    var desafios = Lista("platform-support/desafios");
                    var d = desafios.Find(x => Texto(x["challengeId"]) == Texto(Campo(pedido, "challengeId"))
                        && Texto(x["nonceBase64Url"]) == Texto(Campo(pedido, "nonceBase64Url")) && Texto(x["administrador"]) == administrador);
                    desafios.Remove(d);
                    byte[] clave = null;
                    try { clave = Convert.FromBase64String(Texto(Campo(pedido, "publicKeySpkiBase64"))); }
                    catch (FormatException) { }
                    var error = d == null || d["expiresAtUtc"].GetValue<DateTime>() <= ahora ? "El desafío no existe o expiró."
                        : clave == null || clave.Length == 0 ? "Falta la clave pública del dispositivo."
                        : Dueno()["activeDevices"].GetValue<int>() >= Numero(Dueno()["maxActiveDevices"]) ? "Se alcanzó el máximo de dispositivos activos." : null;
                    if (error != null)
                        return Results.Json(new { success = false, error }, Json);
                    var dispositivo = new JsonObject
                    {
                        ["supportDeviceId"] = Guid.NewGuid().ToString(),
                        ["deviceLabel"] = Texto(Campo(pedido, "deviceLabel")),
                        ["plataforma"] = Texto(Campo(pedido, "plataforma")),
                        ["assuranceLevel"] = Texto(Campo(pedido, "assuranceLevel")),
                        ["publicKeyThumbprint"] = Convert.ToHexString(SHA256.HashData(clave)),
                        ["appVersion"] = Texto(Campo(pedido, "appVersion")),
                        ["estado"] = "ACTIVO",
                        ["fechaEnrolamientoUtc"] = ahora
                    };
                    dispositivos.Add(dispositivo);
                    return Results.Json(new JsonObject
                    {
                        ["success"] = true,
                        ["device"] = dispositivo.DeepClone(),
                        ["session"] = new JsonObject { ["success"] = true, ["accessToken"] = Base64Url(RandomNumberGenerator.GetBytes(32)), ["expiresAtUtc"] = ahora.AddMinutes(datos.MinutosAcceso),
                            ["supportSesionId"] = Guid.NewGuid().ToString(), ["supportDeviceId"] = dispositivo["supportDeviceId"].DeepClone() }
                    }, Json);
                }
                case "POST platform-support/devices/{}/revoke":
                {
                    var d = dispositivos.Find(x => IgualTexto(Texto(x["supportDeviceId"]), s[2]));
                    if (d == null)
                        return Rechazo(404, "El dispositivo no existe.");
                    d["estado"] = "REVOCADO";
                    d["fechaRevocacionUtc"] = ahora;
                    return Results.Json(new { success = true }, Json);
                }
                case "GET platform/versiones-clientes":
                {
                    var estado = campos.GetValueOrDefault("estado", "");
                    var hallados = filas.Where(f => (campos.GetValueOrDefault("soloActivas") != "true" || Texto(f["estado"]) == "CONECTADO")
                        && (estado.Length == 0 || IgualTexto(Texto(f["estado"]), estado))).ToList();
                    int pagina = Math.Max(1, Entero(campos, "pagina")), tamano = Math.Max(1, Entero(campos, "tamano"));
                    return Results.Json(new JsonObject
                    {
                        ["total"] = hallados.Count,
                        ["pagina"] = pagina,
                        ["tamanoPagina"] = tamano,
                        ["filas"] = new JsonArray(hallados.Skip((pagina - 1) * tamano).Take(tamano).ToArray<JsonNode>()),
                        ["versionFeedPorCanal"] = PorCanal("versionRelease")
                    }, Json);
                }
                case "GET platform/versiones-clientes/resumen":
                    return Results.Json(new JsonObject
                    {
                        ["porEstado"] = Cuentas(filas.Select(f => Texto(f["estado"]))),
                        ["porVersion"] = Cuentas(filas.Select(f => Texto(f["versionRelease"]) is var v && v.Length > 0 ? v : "SIN_DATO")),
                        ["versionFeedPorCanal"] = PorCanal("versionRelease"),
                        ["versionMinimaPorCanal"] = PorCanal("versionMinima")
                    }, Json);
                case "POST platform/versiones-clientes/avisar":
                {
                    // Se avisa a las sesiones conectadas del alias (o a la sesión nombrada); las cerradas se omiten.
                    var destino = Texto(Campo(pedido, "destino")).ToUpperInvariant();
                    var codigo = Texto(Campo(pedido, "codigo")).ToUpperInvariant();
                    if ((destino != "ALIAS" && destino != "UNO") || (codigo != "DESACTUALIZADA" && codigo != "INCOMPATIBLE"))
                        return Rechazo(400, "Indique el destino (ALIAS o UNO) y el código (DESACTUALIZADA o INCOMPATIBLE).");
                    var elegidas = filas.Where(f => destino == "UNO" ? IgualTexto(Texto(f["sesionId"]), Texto(Campo(pedido, "sesionId")))
                        : IgualTexto(Texto(f["baseAlias"]), Texto(Campo(pedido, "alias")))
                            && (Vacio(Campo(pedido, "codempresa")) || Numero(f["codempresa"]) == Numero(Campo(pedido, "codempresa")))).ToList();
                    foreach (var f in elegidas)
                    {
                        var guardada = sesiones.Find(x => Texto(x["sesionId"]) == Texto(f["sesionId"]));
                        guardada["ultimoAvisoEstado"] = Texto(f["estado"]) == "CONECTADO" ? "ENVIADO" : "OMITIDO";
                        guardada["ultimoAvisoUtc"] = ahora;
                    }
                    int enviados = elegidas.Count(f => Texto(f["estado"]) == "CONECTADO");
                    return Results.Json(new { eventoId = Guid.NewGuid().ToString(), enviados, omitidos = elegidas.Count - enviados,
                        mensaje = enviados + " aviso(s) " + codigo + " enviado(s)." }, Json);
                }
                case "GET platform/versiones-clientes/cobertura":
                {
                    // Cada equipo con su sesión más reciente dentro de la ventana, contra la versión publicada del canal.
                    var canal = campos.GetValueOrDefault("canal", "comercial");
                    var f = feed.Find(x => IgualTexto(Texto(x["canal"]), canal)) ?? new JsonObject();
                    var publicada = Texto(f["versionRelease"]);
                    var dias = (int)Numero(f["diasVentana"]);
                    var equipos = filas.Where(x => x["ultimoVistoUtc"].GetValue<DateTime>() >= ahora.AddDays(-dias))
                        .GroupBy(x => Texto(x["idEquipo"]) is var e && e.Length > 0 ? e : Texto(x["sesionId"])).Select(g =>
                        {
                            var o = (JsonObject)g.First().DeepClone();
                            var version = Texto(o["versionRelease"]);
                            o["alDia"] = version.Length > 0 && version == publicada;
                            o["estado"] = version.Length == 0 ? "SIN_DATO" : version == publicada ? Texto(o["estado"]) : "ATRASADO";
                            return o;
                        }).ToList();
                    return Results.Json(new JsonObject
                    {
                        ["canal"] = canal,
                        ["versionPublicada"] = publicada.Length > 0 ? publicada : null,
                        ["publicadaUtc"] = f["publicadaUtc"]?.DeepClone(),
                        ["modoAnuncio"] = Texto(f["modoAnuncio"]),
                        ["avisoAutomatico"] = f["avisoAutomatico"]?.GetValueKind() == JsonValueKind.True,
                        ["diasVentana"] = dias,
                        ["totalEquipos"] = equipos.Count,
                        ["equiposAlDia"] = equipos.Count(x => x["alDia"].GetValue<bool>()),
                        ["equiposAtrasados"] = equipos.Count(x => Texto(x["estado"]) == "ATRASADO"),
                        ["equiposSinDato"] = equipos.Count(x => Texto(x["estado"]) == "SIN_DATO"),
                        ["equipos"] = new JsonArray(equipos.ToArray<JsonNode>())
                    }, Json);
                }
            }
        }
        return null;
    }

    // Guarda el objeto en la lista con su clave numérica: lo cambia si ya está y, si no (o sin clave), lo agrega con la siguiente.
    private static JsonObject Guardar(List<JsonObject> lista, string clave, JsonObject objeto)
    {
        var existente = Vacio(Campo(objeto, clave)) ? null : lista.Find(o => Numero(o[clave]) == Numero(Campo(objeto, clave)));
        if (existente == null)
        {
            existente = new JsonObject { [clave] = Vacio(Campo(objeto, clave)) ? lista.Select(o => Numero(o[clave])).DefaultIfEmpty(0).Max() + 1 : Numero(Campo(objeto, clave)) };
            lista.Add(existente);
        }
        foreach (var p in objeto.Where(p => !string.Equals(p.Key, clave, StringComparison.OrdinalIgnoreCase)))
            existente[p.Key] = p.Value?.DeepClone();
        return existente;
    }

    // Lo guardado de un recurso (con Candado tomado).
    private static List<JsonObject> Lista(string recurso)
    {
        if (!Almacen.TryGetValue(recurso, out var lista))
            Almacen[recurso] = lista = new List<JsonObject>();
        return lista;
    }

    private static IResult Rechazo(int estado, string error)
        => Results.Json(new { success = false, error, detail = error }, statusCode: estado);

    // ---------------------------------------------------------------- retención ISD (XML autorizado del SRI)

    // El comprobante leído (RetencionIsdXmlComprobanteDto), con sus errores si el XML no es uno válido.
    private static async Task<IResult> ParsearIsd(HttpContext c, int codempresa)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        return Results.Json(LeerIsd(await new StreamReader(c.Request.Body).ReadToEndAsync(), codempresa), Json);
    }

    // Guarda el comprobante válido en el recurso retencion-isd con su id, sus detalles y el año y mes de su emisión (los
    // que filtra Consultar); uno ya guardado con la misma clave de acceso en la empresa es DUPLICADO. Uno no válido: 400.
    private static async Task<IResult> GuardarIsd(HttpContext c, int codempresa)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        var comp = LeerIsd(await new StreamReader(c.Request.Body).ReadToEndAsync(), codempresa);
        var errores = (JsonArray)comp["errores"];
        var detalles = (JsonArray)comp["detalles"];
        if (errores.Count > 0 || detalles.Count == 0)
            return Results.Problem(string.Join(" ", errores.Select(Texto)), statusCode: 400, title: "El comprobante ISD no es valido para guardar.");
        var idempotencia = c.Request.Headers["X-Idempotency-Key"].ToString();
        lock (Candado)
        {
            if (Aplicada(idempotencia) is { } previa)
                return previa;
            var lista = Lista("retencion-isd");
            var guardado = lista.Find(o => Numero(Campo(o, "codempresa")) == codempresa && Texto(Campo(o, "claveAcceso")) == Texto(comp["claveAcceso"]));
            var resultado = new JsonObject { ["fueInsertado"] = guardado == null };
            if (guardado != null)
            {
                resultado["idRetencionIsd"] = Campo(guardado, "idRetencionIsd")?.DeepClone();
                resultado["estado"] = "DUPLICADO";
                resultado["mensaje"] = "El comprobante " + Texto(comp["claveAcceso"]) + " ya estaba guardado.";
            }
            else
            {
                var id = lista.Select(o => Numero(Campo(o, "idRetencionIsd"))).DefaultIfEmpty(0).Max() + 1;
                var det = lista.Sum(o => (Campo(o, "detalles") as JsonArray)?.Count ?? 0);
                var emision = DateTime.Parse(Texto(comp["fechaEmision"]), CultureInfo.InvariantCulture);
                comp.Remove("errores");
                comp.Remove("advertencias");
                comp["idRetencionIsd"] = id;
                comp["codempresa"] = codempresa;
                comp["anio"] = emision.Year;
                comp["mes"] = emision.Month;
                comp["totalRetenidoIsd"] = detalles.Sum(d => Numero(d["valorRetenido"]));
                comp["numDetalles"] = detalles.Count;
                comp["fechaImportacion"] = Fecha(DateTime.Now);
                comp["usuarioImportacion"] = Texto(sesion["sub"]);
                foreach (var d in detalles.OfType<JsonObject>())
                {
                    d["idRetencionIsdDet"] = ++det;
                    d["idRetencionIsd"] = id;
                }
                lista.Add(comp);
                resultado["idRetencionIsd"] = id;
                resultado["estado"] = "INSERTADO";
                resultado["mensaje"] = "Comprobante ISD guardado.";
            }
            return Aplicar(idempotencia, resultado.ToJsonString());
        }
    }

    // RetencionIsdXmlObtenerDto: la cabecera guardada y sus detalles; 404 si la empresa no la tiene.
    private static IResult ObtenerIsd(HttpContext c, int id, int codempresa)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        JsonObject cabecera;
        lock (Candado)
            cabecera = (JsonObject)Almacen.GetValueOrDefault("retencion-isd")?.Find(o => Numero(Campo(o, "idRetencionIsd")) == id
                && Numero(Campo(o, "codempresa")) == codempresa)?.DeepClone();
        if (cabecera == null)
            return Results.NotFound();
        var detalles = Campo(cabecera, "detalles");
        cabecera.Remove("detalles");
        return Results.Json(new JsonObject { ["cabecera"] = cabecera, ["detalles"] = detalles?.DeepClone() ?? new JsonArray() }, Json);
    }

    // Lee el XML autorizado (<autorizacion> con el comprobanteRetencion 2.0.0 en <comprobante>) como RetencionIsdXmlParser
    // de 014: la cabecera de infoTributaria e infoCompRetencion (el número del documento, de la clave de acceso) y un
    // detalle por retención de código 6 (ISD) de cada docSustento. Lo que no es válido va a errores.
    private static JsonObject LeerIsd(string xml, int codempresa)
    {
        var errores = new JsonArray();
        var advertencias = new JsonArray();
        var detalles = new JsonArray();
        var comp = new JsonObject { ["xmlOriginal"] = xml, ["detalles"] = detalles, ["advertencias"] = advertencias, ["errores"] = errores };
        static string T(XElement e, string nombre) => (e?.Element(nombre)?.Value ?? "").Trim();
        try
        {
            var aut = XDocument.Parse(xml).Root;
            if (aut?.Name.LocalName != "autorizacion")
            {
                errores.Add("El archivo no tiene el envoltorio de autorizacion del SRI (<autorizacion>).");
                return comp;
            }
            comp["estado"] = T(aut, "estado");
            comp["numeroAutorizacion"] = T(aut, "numeroAutorizacion");
            if (DateTimeOffset.TryParse(T(aut, "fechaAutorizacion"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var autorizada))
                comp["fechaAutorizacion"] = Fecha(autorizada.DateTime);
            else
                errores.Add("La fecha de autorizacion no es valida: '" + T(aut, "fechaAutorizacion") + "'.");
            // El comprobante es otro documento XML dentro del CDATA de <comprobante>.
            var texto = T(aut, "comprobante");
            var cr = texto.Length == 0 ? null : XDocument.Parse(texto).Root;
            var info = cr?.Element("infoTributaria");
            var icr = cr?.Element("infoCompRetencion");
            if (cr?.Name.LocalName != "comprobanteRetencion" || info == null || icr == null)
            {
                errores.Add("El archivo no contiene un comprobanteRetencion con infoTributaria e infoCompRetencion.");
                return comp;
            }
            var version = ((string)cr.Attribute("version") ?? "").Trim();
            var clave = T(info, "claveAcceso");
            comp["versionComprobante"] = version;
            comp["rucEmisor"] = T(info, "ruc");
            comp["razonSocialEmisor"] = T(info, "razonSocial");
            comp["codDoc"] = T(info, "codDoc");
            comp["claveAcceso"] = clave;
            if (T(aut, "numeroAutorizacion").Length == 0)
                comp["numeroAutorizacion"] = clave;
            // Establecimiento, punto de emisión y secuencial, de las posiciones 24, 27 y 30 de la clave de acceso.
            string estab = T(info, "estab"), pto = T(info, "ptoEmi"), sec = T(info, "secuencial");
            if (clave.Length == 49 && clave.All(char.IsAsciiDigit))
            {
                if (estab != clave.Substring(24, 3) || pto != clave.Substring(27, 3) || sec != clave.Substring(30, 9))
                    advertencias.Add("El numero del comprobante de infoTributaria no coincide con el de la clave de acceso. Se registra el de la clave de acceso.");
                (estab, pto, sec) = (clave.Substring(24, 3), clave.Substring(27, 3), clave.Substring(30, 9));
            }
            else
                errores.Add("La clave de acceso no tiene 49 digitos numericos; no se puede determinar el numero del documento.");
            comp["establecimiento"] = estab;
            comp["puntoEmision"] = pto;
            comp["secuencial"] = sec;
            comp["tipoIdentificacionSujetoRetenido"] = T(icr, "tipoIdentificacionSujetoRetenido");
            comp["razonSocialSujetoRetenido"] = T(icr, "razonSocialSujetoRetenido");
            comp["rucSujetoRetenido"] = T(icr, "identificacionSujetoRetenido");
            comp["periodoFiscal"] = T(icr, "periodoFiscal");
            if (FechaSri(T(icr, "fechaEmision"), out var emision))
                comp["fechaEmision"] = Fecha(emision);
            else
                errores.Add("La fecha de emision no tiene el formato dd/MM/yyyy: '" + T(icr, "fechaEmision") + "'.");
            if (!string.Equals(T(aut, "estado"), "AUTORIZADO", StringComparison.OrdinalIgnoreCase))
                errores.Add("El comprobante no esta AUTORIZADO (estado: '" + T(aut, "estado") + "').");
            if (version != "2.0.0")
                errores.Add("Version de comprobante no soportada (se esperaba 2.0.0, se recibio '" + version + "').");
            if (T(info, "codDoc") != "07")
                errores.Add("El documento no es un comprobante de retencion (codDoc: '" + T(info, "codDoc") + "').");
            if (T(icr, "identificacionSujetoRetenido") != (datos.Empresas.Find(e => e.Codempresa == codempresa)?.Ruc ?? ""))
                errores.Add("El RUC del sujeto retenido no coincide con la empresa activa.");
            var docs = cr.Element("docsSustento")?.Elements("docSustento").ToList() ?? new List<XElement>();
            for (int posDoc = 1; posDoc <= docs.Count; posDoc++)
            {
                var ds = docs[posDoc - 1];
                var retenciones = ds.Element("retenciones")?.Elements("retencion").ToList() ?? new List<XElement>();
                for (int posRet = 1; posRet <= retenciones.Count; posRet++)
                {
                    var r = retenciones[posRet - 1];
                    if (T(r, "codigo") != "6")
                        continue;
                    if (!DecimalSri(T(r, "baseImponible"), out var baseImp) || !DecimalSri(T(r, "porcentajeRetener"), out var pct) || !DecimalSri(T(r, "valorRetenido"), out var valor))
                    {
                        errores.Add("Una retencion ISD tiene valores numericos invalidos (documento " + posDoc + ", retencion " + posRet + ").");
                        continue;
                    }
                    if (Math.Abs(baseImp * pct / 100m - valor) > 0.01m)
                        errores.Add("La retencion ISD (documento " + posDoc + ", retencion " + posRet + ") no cuadra: base * porcentaje / 100 difiere del valor retenido en mas de 0.01.");
                    var fechaDocOk = FechaSri(T(ds, "fechaEmisionDocSustento"), out var fechaDoc);
                    if (!fechaDocOk)
                        errores.Add("El documento de sustento " + posDoc + " no tiene una fecha de emision valida (dd/MM/yyyy).");
                    DecimalSri(T(ds, "importeTotal"), out var importe);
                    detalles.Add(new JsonObject
                    {
                        ["posicionDocSustento"] = posDoc,
                        ["posicionRetencion"] = posRet,
                        ["codSustento"] = T(ds, "codSustento"),
                        ["codDocSustento"] = T(ds, "codDocSustento"),
                        ["numDocSustento"] = T(ds, "numDocSustento"),
                        ["numAutDocSustento"] = T(ds, "numAutDocSustento"),
                        ["fechaEmisionDocSustento"] = fechaDocOk ? JsonValue.Create(Fecha(fechaDoc)) : comp["fechaEmision"]?.DeepClone(),
                        ["fechaRegistroContable"] = FechaSri(T(ds, "fechaRegistroContable"), out var registro) ? Fecha(registro) : null,
                        ["importeTotal"] = importe,
                        ["baseImponible"] = baseImp,
                        ["pagoLocExt"] = T(ds, "pagoLocExt"),
                        ["codigoImpuesto"] = "6",
                        ["codigoRetencion"] = T(r, "codigoRetencion"),
                        ["porcentajeRetener"] = pct,
                        ["valorRetenido"] = valor,
                        ["formaPago"] = T(ds.Element("pagos")?.Element("pago"), "formaPago")
                    });
                }
            }
            if (detalles.Count == 0 && !errores.Any(e => Texto(e).Contains("ISD")))
                errores.Add("El comprobante no contiene ninguna retencion ISD (codigo de impuesto 6).");
        }
        catch (XmlException ex)
        {
            errores.Add("El archivo no es un XML valido: " + ex.Message);
        }
        return comp;
    }

    // Fecha dd/MM/yyyy del comprobante del SRI.
    private static bool FechaSri(string s, out DateTime d)
        => DateTime.TryParseExact(s, new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);

    private static bool DecimalSri(string s, out decimal d)
        => decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d);

    private static string Fecha(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

    // ---------------------------------------------------------------- almacén por recurso

    // Las notas de un documento viven en el notificador de la empresa: se le pide el resumen con el mismo token.
    private static async Task<IResult> NotasResumen(HttpContext c, string tipo, string origenId, int codempresa)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        using var pedido = AlNotificador(c, sesion, HttpMethod.Get, "hubs/api/chat/operaciones/" + Uri.EscapeDataString(tipo)
            + "/" + Uri.EscapeDataString(origenId) + "/notas-resumen?codempresa=" + codempresa);
        if (pedido == null)
            return Results.NotFound();
        using var resp = await Notificador.SendAsync(pedido);
        return Results.Content(await resp.Content.ReadAsStringAsync(), "application/json", Encoding.UTF8, (int)resp.StatusCode);
    }

    // Pedido al notificador de la empresa de la sesión con el token de quien llama; null si la empresa no tiene notificador.
    private static HttpRequestMessage AlNotificador(HttpContext c, JsonObject sesion, HttpMethod metodo, string ruta)
    {
        var empresa = datos.Empresas.Find(e => e.Codempresa == Numero(sesion["codempresa"]));
        if (string.IsNullOrEmpty(empresa?.NotifierBaseUrl))
            return null;
        var pedido = new HttpRequestMessage(metodo, empresa.NotifierBaseUrl.TrimEnd('/') + "/" + ruta);
        pedido.Headers.TryAddWithoutValidation("Authorization", c.Request.Headers.Authorization.ToString());
        return pedido;
    }

    // 401 con el motivo que lee Entidades.Client para renovar o cerrar la sesión.
    private static IResult NoAutorizado(HttpContext c, string motivo)
    {
        if (motivo != null)
            c.Response.Headers["X-Bradaren-Auth-Failure"] = motivo;
        c.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
        return Results.StatusCode(401);
    }

    private static async Task<IResult> Atender(HttpContext c, string resto)
    {
        var sesion = Validar(c, out var motivo);
        if (sesion == null)
            return NoAutorizado(c, motivo);
        var segmentos = (resto ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (segmentos.Length == 0)
            return Results.NotFound();
        // Las rutas del administrador de plataforma piden además su sesión elevada viva.
        var administrador = segmentos[0].StartsWith("platform", StringComparison.OrdinalIgnoreCase) ? Elevado(c) : "";
        if (administrador == null)
            return NoAutorizado(c, null);
        var verbo = c.Request.Method.ToUpperInvariant();
        var campos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var q in c.Request.Query)
            campos[q.Key] = q.Value.ToString();
        var literales = new List<string>();
        var parametros = new List<string>();
        var forma = BuscarForma(verbo, segmentos, campos, literales, parametros);
        // api/v2/<recurso>/...: la versión de la ruta no cambia el recurso.
        if (literales.Count > 1 && literales[0].Length > 1 && literales[0][0] == 'v' && literales[0].Skip(1).All(char.IsDigit))
            literales.RemoveAt(0);
        var recurso = literales.Count > 1 && datos.Subrecursos.Contains(literales[0] + "/" + literales[1], StringComparer.OrdinalIgnoreCase)
            ? literales[0] + "/" + literales[1]
            : literales.Count > 0 ? literales[0] : segmentos[0];
        var accion = literales.Count > (recurso.Contains('/') ? 2 : 1) ? literales[^1].ToLowerInvariant() : "";
        if (datos.RecursosRuta.TryGetValue(recurso + "/" + accion, out var propio))
            (recurso, accion) = (propio[..propio.LastIndexOf('/')], propio[(propio.LastIndexOf('/') + 1)..]);
        // Un campo de la consulta que se compara con otro guardado (camposConsulta): en storage/by-origen, tipo con origenTipo.
        foreach (var n in datos.CamposConsulta.GetValueOrDefault(recurso + "/" + accion) ?? new Dictionary<string, string>())
            if (campos.Remove(n.Key, out var v))
                campos[n.Value] = v;
        // El cuerpo de una ruta de archivos no es JSON: lo lee Archivo.
        if (forma?.StartsWith("archivo") == true)
            return await Archivo(c, sesion, verbo, recurso, forma, campos);

        JsonNode cuerpo = null;
        if (c.Request.ContentLength != 0 && verbo != "GET")
        {
            using var lector = new StreamReader(c.Request.Body, Encoding.UTF8);
            var texto = await lector.ReadToEndAsync();
            if (!string.IsNullOrWhiteSpace(texto))
            {
                try { cuerpo = JsonNode.Parse(texto, Nodos); }
                catch (JsonException) { return Results.BadRequest(new { success = false, code = "json_invalido" }); }
            }
        }
        var propia = administrador.Length > 0 ? Plataforma(sesion, administrador, verbo, segmentos, campos, cuerpo) : null;
        if (propia != null)
            return propia;

        // Una proyección (lista:<campo>) es una lectura aunque llegue por POST.
        if (verbo == "GET" || EsLectura(accion) || forma?.StartsWith("lista:") == true)
        {
            if (cuerpo is JsonObject filtro)
                foreach (var p in filtro)
                    if (p.Value is JsonValue)
                        campos[p.Key] = Texto(p.Value);
                    // Lo que llega dentro de un objeto (Filtro: {Pagina, TamanoPagina…}) también filtra y pagina.
                    else if (p.Value is JsonObject interno)
                        foreach (var q in interno.Where(q => q.Value is JsonValue && !campos.ContainsKey(q.Key)))
                            campos[q.Key] = Texto(q.Value);
            return Leer(recurso, accion, forma ?? FormaPorRegla(accion), campos);
        }

        var clave = c.Request.Headers["X-Idempotency-Key"].ToString();
        lock (Candado)
        {
            if (Aplicada(clave) is { } previa)
                return previa;
            var antes = Almacen.TryGetValue(recurso, out var previos) ? previos.Count : 0;
            var respuesta = Aplicar(clave, Escribir(verbo, recurso, accion, forma ?? "objeto", campos, parametros, cuerpo));
            if (string.Equals(recurso, "factura", StringComparison.OrdinalIgnoreCase))
                foreach (var nueva in Almacen[recurso].Skip(antes))
                    AnunciarFactura(c, sesion, nueva);
            return respuesta;
        }
    }

    // Una escritura con X-Idempotency-Key se aplica una sola vez (con Candado tomado): Aplicada da la primera respuesta a
    // la que la repite (null si es nueva) y Aplicar la guarda y la responde.
    private static IResult Aplicada(string clave)
        => clave.Length > 0 && Aplicadas.TryGetValue(clave, out var previa) ? Results.Text(previa.Cuerpo, "application/json", Encoding.UTF8, previa.Estado) : null;

    private static IResult Aplicar(string clave, string respuesta)
    {
        if (clave.Length > 0)
            Aplicadas[clave] = (200, respuesta);
        return Results.Text(respuesta, "application/json", Encoding.UTF8, 200);
    }

    // Una factura registrada se anuncia a los suscritos de la empresa (NuevaFacturaRegistrada de /hubs/facturas): se le
    // entrega a su notificador con el token de quien la guarda, sin esperarlo; la factura queda guardada aunque no responda.
    private static void AnunciarFactura(HttpContext c, JsonObject sesion, JsonObject factura)
    {
        var pedido = AlNotificador(c, sesion, HttpMethod.Post, "hubs/api/facturas/nueva");
        if (pedido == null)
            return;
        var codcliente = Texto(Campo(factura, "codcliente"));
        var filtro = new Dictionary<string, string> { ["codcliente"] = codcliente, ["codempresa"] = Texto(sesion["codempresa"]) };
        var cliente = codcliente.Length == 0 ? null : Almacen.GetValueOrDefault("cliente")?.Find(o => Coincide(o, filtro));
        var aviso = new JsonObject
        {
            ["codFactura"] = Numero(Campo(factura, "codfactura")),
            ["fecha"] = Campo(factura, "fecemis")?.DeepClone(),
            ["cliente"] = Texto(Campo(cliente, "nombre")),
            ["ruc"] = Texto(Campo(cliente, "ruc"))
        };
        pedido.Content = new StringContent(aviso.ToJsonString(), Encoding.UTF8, "application/json");
        _ = Notificador.SendAsync(pedido);
    }

    // ---------------------------------------------------------------- archivos

    // Una ruta de forma archivo: GET responde los bytes del último guardado que coincide con la consulta (404 si no hay);
    // DELETE lo borra; archivo:<campo> lo copia a la empresa de <campo>; un PUT o POST guarda el archivo del cuerpo en
    // lugar del de la misma consulta y empresa (o con un id nuevo si su plantilla lo lleva). La empresa es la de la consulta
    // o la de la sesión. El registro lleva los campos de la consulta y del formulario y los datos del archivo con los nombres
    // de su plantilla (archivos en erp.json): id, nombre, tipo, tamano, sha256, fecha, extension, usuario (el de la
    // sesión si la consulta no lo nombra), vence, ruc y dias de un .p12 abierto con la clave del formulario (que no se
    // guarda), o un campo de la consulta; nombre, tipo y tamaño van siempre. Responde el registro con exito, o
    // {exito, <campo>: registro} con @<campo>.
    private static async Task<IResult> Archivo(HttpContext c, JsonObject sesion, string verbo, string recurso, string forma, Dictionary<string, string> campos)
    {
        var plantilla = new Dictionary<string, string>(datos.Archivos.GetValueOrDefault(recurso) ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
        foreach (var (campo, dato) in new[] { ("nombre", "nombre"), ("contentType", "tipo"), ("tamano", "tamano") })
            if (!plantilla.ContainsValue(dato))
                plantilla.TryAdd(campo, dato);
        foreach (var p in plantilla.Where(p => p.Value == "usuario"))
            campos.TryAdd(p.Key, Texto(sesion["sub"]));
        campos.TryAdd("codempresa", Texto(sesion["codempresa"]));
        var envoltorio = forma.Split('@');
        var destino = envoltorio[0].Split(':').ElementAtOrDefault(1);
        if (verbo == "GET")
        {
            lock (Candado)
            {
                var hallado = Almacen.GetValueOrDefault(recurso)?.LastOrDefault(o => Coincide(o, campos));
                return hallado != null && Contenidos.TryGetValue(hallado, out var guardado) ? Results.Bytes(guardado.Bytes, guardado.Tipo) : Results.NotFound();
            }
        }

        Contenido contenido = null;
        string nombre = campos.GetValueOrDefault("nombre") ?? "";
        X509Certificate2 certificado = null;
        if (verbo != "DELETE" && destino == null)
        {
            using var bytes = new MemoryStream();
            var tipo = c.Request.ContentType ?? "";
            if (c.Request.HasFormContentType)
            {
                var formulario = await c.Request.ReadFormAsync();
                foreach (var f in formulario)
                    campos[f.Key] = f.Value.ToString();
                var parte = formulario.Files.GetFile("archivo") ?? formulario.Files.FirstOrDefault();
                if (parte != null)
                {
                    await parte.CopyToAsync(bytes);
                    (nombre, tipo) = (parte.FileName, parte.ContentType);
                }
            }
            else
                await c.Request.Body.CopyToAsync(bytes);
            if (bytes.Length == 0)
                return Results.BadRequest(new { exito = false, error = "No llegó ningún archivo.", code = "INVALID_INPUT" });
            contenido = new Contenido(bytes.ToArray(), string.IsNullOrEmpty(tipo) ? "application/octet-stream" : tipo);
            if (plantilla.Values.Any(d => d is "vence" or "ruc" or "dias"))
            {
                // Como la firma electrónica (008): el certificado del .p12 que tiene la clave privada.
                try
                {
                    certificado = X509CertificateLoader.LoadPkcs12Collection(contenido.Bytes, campos.GetValueOrDefault("clave")).FirstOrDefault(x => x.HasPrivateKey)
                        ?? throw new CryptographicException("EL ARCHIVO DE FIRMA NO TIENE UN CERTIFICADO CON CLAVE PRIVADA");
                }
                catch (CryptographicException ex)
                {
                    return Results.Json(new { exito = false, error = ex.Message, code = "INVALID_INPUT" });
                }
                campos.Remove("clave");
            }
        }

        var idempotencia = c.Request.Headers["X-Idempotency-Key"].ToString();
        lock (Candado)
        {
            if (Aplicada(idempotencia) is { } previa)
                return previa;
            var lista = Lista(recurso);
            JsonObject registro;
            if (contenido == null)
            {
                // Borrar o copiar lo guardado que nombra la consulta.
                var filtro = campos.Where(p => p.Key != destino).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
                var hallado = lista.LastOrDefault(o => Coincide(o, filtro));
                if (hallado == null)
                    return Results.Json(new { exito = false, error = "No hay un archivo guardado con esos datos.", code = "NOT_FOUND" }, statusCode: 404);
                registro = (JsonObject)hallado.DeepClone();
                if (destino == null)
                    lista.RemoveAll(o => Coincide(o, filtro));
                else
                {
                    registro["codempresa"] = filtro["codempresa"] = campos[destino];
                    Contenidos.TryGetValue(hallado, out var copia);
                    Contenidos.AddOrUpdate(registro, copia);
                    campos = filtro;
                }
            }
            else
            {
                registro = new JsonObject();
                foreach (var p in campos)
                    registro[p.Key] = p.Value;
                foreach (var p in plantilla)
                {
                    JsonNode valor = p.Value switch
                    {
                        "id" => (lista.Select(o => Numero(Campo(o, p.Key))).DefaultIfEmpty(0).Max() + 1).ToString(CultureInfo.InvariantCulture),
                        "nombre" => nombre,
                        "tipo" => contenido.Tipo,
                        "tamano" => contenido.Bytes.Length,
                        "sha256" => Convert.ToHexString(SHA256.HashData(contenido.Bytes)).ToLowerInvariant(),
                        "fecha" => DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                        "extension" => Path.GetExtension(nombre),
                        "vence" => certificado.NotAfter.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        "ruc" => CertificadoSubject.ExtraerRuc(certificado.Subject),
                        "dias" => (certificado.NotAfter.Date - DateTime.Today).Days,
                        var dato => campos.GetValueOrDefault(dato)
                    };
                    if (valor != null)
                        registro[p.Key] = valor;
                }
                Contenidos.AddOrUpdate(registro, contenido);
            }
            if (destino != null || contenido != null)
            {
                // El archivo nuevo (o la copia) reemplaza al de la misma consulta y empresa.
                if (!plantilla.ContainsValue("id"))
                    lista.RemoveAll(o => Coincide(o, campos));
                lista.Add(registro);
            }
            var info = (JsonObject)registro.DeepClone();
            info["exito"] = true;
            return Aplicar(idempotencia, (envoltorio.Length < 2 ? info : new JsonObject { ["exito"] = true, [envoltorio[1]] = info }).ToJsonString());
        }
    }

    // Un campo del objeto, sin distinguir mayúsculas.
    private static JsonNode Campo(JsonObject o, string nombre)
        => o?.FirstOrDefault(p => string.Equals(p.Key, nombre, StringComparison.OrdinalIgnoreCase)).Value;

    // Forma de la respuesta de datos/erp.json; liga los segmentos {nombre} de la ruta a campos.
    private static string BuscarForma(string verbo, string[] segmentos, Dictionary<string, string> campos, List<string> literales, List<string> parametros)
    {
        foreach (var f in Formas)
        {
            if ((f.Verbo != verbo && f.Verbo != "*") || f.Segmentos.Length != segmentos.Length)
                continue;
            bool coincide = true;
            for (int i = 0; i < segmentos.Length && coincide; i++)
                coincide = f.Segmentos[i].StartsWith('{') || string.Equals(f.Segmentos[i], segmentos[i], StringComparison.OrdinalIgnoreCase);
            if (!coincide)
                continue;
            for (int i = 0; i < segmentos.Length; i++)
            {
                if (f.Segmentos[i].StartsWith('{'))
                {
                    parametros.Add(f.Segmentos[i].Trim('{', '}'));
                    campos[parametros[^1]] = Uri.UnescapeDataString(segmentos[i]);
                }
                else
                    literales.Add(segmentos[i]);
            }
            return f.Forma;
        }
        // Sin forma declarada: un segmento numérico o GUID es el identificador.
        foreach (var s in segmentos)
        {
            if (long.TryParse(s, out _) || Guid.TryParse(s, out _))
            {
                parametros.Add("id");
                campos["id"] = s;
            }
            else
                literales.Add(s);
        }
        return null;
    }

    private static bool EsLectura(string accion)
        => accion.StartsWith("obtener") || accion.StartsWith("buscar") || accion.StartsWith("consultar")
        || accion.StartsWith("listar") || accion.StartsWith("top") || accion.StartsWith("existe")
        || accion.StartsWith("cargar") || accion.StartsWith("cant") || accion.StartsWith("contar")
        || accion.StartsWith("tiene") || accion.StartsWith("previsualizar") || accion.StartsWith("preview");

    private static string FormaPorRegla(string accion)
    {
        if (accion.StartsWith("existe") || accion.StartsWith("tiene") || accion.StartsWith("es-") || accion.StartsWith("hay"))
            return "bool";
        if (accion.StartsWith("cant") || accion.StartsWith("contar"))
            return "num";
        if (accion.StartsWith("top") || accion.StartsWith("obtener-posicion") || accion.StartsWith("por-")
            || accion.StartsWith("cargar") || accion == "obtener")
            return "objeto";
        return "lista";
    }

    private static IResult Leer(string recurso, string accion, string forma, Dictionary<string, string> filtro)
    {
        List<JsonObject> todos, hallados;
        lock (Candado)
        {
            todos = Almacen.TryGetValue(recurso, out var lista) ? lista.Select(o => (JsonObject)o.DeepClone()).ToList() : new List<JsonObject>();
        }
        // <forma>?<campo>=<valor>&…: el filtro de la consulta de 014 (tipodoc=ADEL); {nombre} es el campo de la consulta que
        // lleva el valor (numerodocaso={codpago}) y <campo>!= pide uno distinto (numero!={codcompra}).
        var consulta = forma.Split('?', 2);
        if (consulta.Length > 1)
        {
            filtro = new Dictionary<string, string>(filtro, StringComparer.OrdinalIgnoreCase);
            foreach (var par in consulta[1].Split('&').Select(x => x.Split('=', 2)))
            {
                var origen = par[1].StartsWith('{') ? par[1].Trim('{', '}') : null;
                filtro[par[0]] = origen == null ? par[1] : filtro.GetValueOrDefault(origen, "");
                if (origen != null)
                    filtro.Remove(origen);
            }
        }
        hallados = todos.Where(o => Coincide(o, filtro)).ToList();
        // <forma>@<campo>: la respuesta de la forma dentro de {success, <campo>} (los {valor}, {id}, {mensaje}... que lee el cliente).
        var copias = consulta[0].Split(',');
        var envoltorio = copias[0].Split('@');
        JsonNode respuesta;
        switch (envoltorio[0])
        {
            case "bool":
                respuesta = hallados.Count > 0;
                break;
            case "num":
                if (accion.StartsWith("cant") || accion.StartsWith("contar") || accion.StartsWith("esta-repetido"))
                {
                    respuesta = hallados.Count;
                    break;
                }
                var maximo = todos.Select(o => Numero(o[CampoClave(recurso, o) ?? "numero"])).DefaultIfEmpty(0).Max();
                respuesta = accion.Contains("obtener-numero") || accion.Contains("siguiente") ? maximo + 1 : maximo;
                break;
            case var f when f.StartsWith("num:"):
                // num:<campo>: <campo> del primero hallado (el número del adelanto de un pago); 0 si no hay.
                respuesta = Numero(hallados.Select(o => Campo(o, f.Substring(4))).FirstOrDefault(v => v != null));
                break;
            case "texto":
                var palabra = accion.Split('-')[^1];
                var valor = hallados.Select(o => Campo(o, palabra)).FirstOrDefault(v => v != null);
                respuesta = valor == null ? "" : Texto(valor);
                break;
            case "fecha":
                // La fecha y hora del servidor.
                respuesta = DateTime.Now;
                break;
            case "valor":
                // El campo se llama como la acción (o el subrecurso) sin "obtener-" ni guiones: ambiente, correocliente...
                var nombre = accion.Length > 0 ? accion : recurso.Split('/')[^1].ToLowerInvariant();
                var campo = (nombre.StartsWith("obtener-") ? nombre.Substring(8) : nombre).Replace("-", "");
                var dato = hallados.Select(o => Campo(o, campo)).FirstOrDefault(v => v != null);
                if (dato == null)
                    return Results.NotFound();
                return dato.GetValueKind() == JsonValueKind.String ? Results.Text(Texto(dato)) : Results.Text(dato.ToJsonString(), "application/json");
            case "objeto":
            case "objeto:vacio":
                // objeto:vacio, para el cliente que lee el cuerpo sea cual sea el estado: {} cuando no hay nada guardado.
                if (hallados.Count == 0 && envoltorio[0] == "objeto")
                    return Results.NotFound();
                respuesta = hallados.Count == 0 ? new JsonObject() : hallados[0];
                break;
            case "tabla":
                respuesta = Tabla(hallados);
                break;
            case "tablas":
                respuesta = new JsonArray(Tabla(hallados));
                break;
            case var f when f.StartsWith("lista:"):
                // lista:<campo>: los valores de <campo> de lo hallado (los codpago…); un campo cant… es la cuenta: [n].
                var columna = f.Substring(6);
                respuesta = columna.StartsWith("cant") ? new JsonArray(hallados.Count)
                    : new JsonArray(hallados.Select(o => Campo(o, columna)?.DeepClone()).Where(v => v != null).ToArray());
                break;
            case var f when f.StartsWith("pagina:"):
                // pagina:<campo>[:tabla]: {totalPaginas, totalRegistros, pagina, paginaActual, tamanoPagina, <campo>, metadatos}
                // con la página pedida (desde 1) de lo hallado, como lista o como tabla; sin tamaño de página, todo en una.
                var partes = f.Split(':');
                int tamano = Entero(filtro, "registrospagina", "tamanopagina", "tamano", "pagesize"), numero = Math.Max(1, Entero(filtro, "paginasolicitada", "pagina", "page"));
                var pagina = tamano > 0 ? hallados.Skip((numero - 1) * tamano).Take(tamano).ToList() : hallados;
                var cuentas = new JsonObject
                {
                    ["totalRegistros"] = hallados.Count,
                    ["totalPaginas"] = tamano > 0 ? (hallados.Count + tamano - 1) / tamano : Math.Min(1, hallados.Count),
                    ["paginaActual"] = numero,
                    ["tamanoPagina"] = tamano > 0 ? tamano : hallados.Count
                };
                respuesta = new JsonObject
                {
                    ["pagina"] = numero,
                    [partes[1]] = partes.Length > 2 ? Tabla(pagina) : new JsonArray(pagina.ToArray<JsonNode>()),
                    ["metadatos"] = Tabla(new List<JsonObject> { cuentas })
                };
                foreach (var c in cuentas.ToList())
                    respuesta[c.Key] = c.Value.DeepClone();
                break;
            default:
                respuesta = new JsonArray(hallados.ToArray<JsonNode>());
                break;
        }
        var conteos = new Dictionary<string, JsonNode> { ["total"] = hallados.Count, ["hay"] = hallados.Count > 0 };
        return Results.Json(Nombrar(Envolver(respuesta, envoltorio), copias, conteos), Json);
    }

    // La respuesta en {success, <campo>} si la forma lleva @<campo>.
    private static JsonNode Envolver(JsonNode respuesta, string[] envoltorio)
        => envoltorio.Length < 2 ? respuesta : new JsonObject { ["success"] = true, [envoltorio[1]] = respuesta };

    // <forma>,<Nombre>=<campo>…: copia un campo de la respuesta (o una cuenta de lo hallado: total, hay) con el nombre
    // que lee su DTO (totalRecords=totalRegistros, TotalPendientes=total, codsucursalAsignado=codsucursal).
    private static JsonNode Nombrar(JsonNode respuesta, string[] copias, Dictionary<string, JsonNode> conteos)
    {
        foreach (var par in copias.Skip(1).Select(n => n.Split('=', 2)))
            if (respuesta is JsonObject o)
                o[par[0]] = (Campo(o, par[1]) ?? conteos.GetValueOrDefault(par[1]))?.DeepClone();
        return respuesta;
    }

    // {columnas, filas} con los campos de todos los objetos.
    private static JsonObject Tabla(List<JsonObject> objetos)
    {
        var columnas = new List<string>();
        foreach (var o in objetos)
            foreach (var p in o)
                if (!columnas.Contains(p.Key, StringComparer.OrdinalIgnoreCase))
                    columnas.Add(p.Key);
        var filas = new JsonArray();
        foreach (var o in objetos)
            filas.Add(new JsonArray(columnas.Select(k => o.FirstOrDefault(p => string.Equals(p.Key, k, StringComparison.OrdinalIgnoreCase)).Value?.DeepClone()).ToArray()));
        return new JsonObject { ["columnas"] = new JsonArray(columnas.Select(k => (JsonNode)k).ToArray()), ["filas"] = filas };
    }

    // El primero de los campos de la consulta que trae un entero; 0 si ninguno.
    private static int Entero(Dictionary<string, string> campos, params string[] nombres)
        => nombres.Select(n => campos.TryGetValue(n, out var v) && int.TryParse(v, out var i) ? i : 0).FirstOrDefault(i => i != 0);

    // Aplica la escritura (con Candado tomado) y devuelve el cuerpo de la respuesta.
    private static string Escribir(string verbo, string recurso, string accion, string forma, Dictionary<string, string> campos, List<string> parametros, JsonNode cuerpo)
    {
        var lista = Lista(recurso);
        var objetos = cuerpo is JsonArray arreglo ? arreglo.OfType<JsonObject>().ToList()
            : new List<JsonObject> { cuerpo as JsonObject ?? new JsonObject(Nodos) };
        if (cuerpo != null && cuerpo is not JsonObject && cuerpo is not JsonArray)
            objetos[0]["valor"] = cuerpo.DeepClone();
        var borrar = verbo == "DELETE" || accion.StartsWith("eliminar") || accion.StartsWith("borrar")
            || accion.StartsWith("quitar") || accion.StartsWith("remover") || accion.EndsWith("-eliminar");
        // <forma>#<clave>: un alta con <clave> como clave, nueva (máximo+1) si llega vacía; no agrega nada si otro de la
        // empresa ya la tiene (INSERT … WHERE NOT EXISTS).
        // <forma>?<campo>&…: los campos que nombran al guardado junto con su clave, y en los que se numera una clave nueva
        // (codreembolso de las líneas de un reembolso).
        var consulta = forma.Split('?', 2);
        var nombran = consulta.Skip(1).SelectMany(q => q.Split('&')).ToList();
        var alta = consulta[0].Split('#');
        var copias = alta[0].Split(',');
        var claveAlta = alta.Length > 1 ? alta[1] : null;
        JsonObject ultimo = null;
        int afectados = 0;
        foreach (var original in objetos)
        {
            var objeto = (JsonObject)original.DeepClone();
            // Los datos que llegan dentro de un campo llamado como el recurso (api/factura/guardar: {codfactura, codempresa,
            // esModificacion, factura:{…}}) se guardan arriba, como los registros de arranque; esModificacion no se guarda.
            var marca = objeto.FirstOrDefault(p => string.Equals(p.Key, "esModificacion", StringComparison.OrdinalIgnoreCase));
            var modifica = marca.Value is JsonValue m && m.GetValueKind() == JsonValueKind.True;
            if (marca.Key != null)
                objeto.Remove(marca.Key);
            var interno = objeto.FirstOrDefault(p => string.Equals(p.Key, recurso.Split('/')[^1], StringComparison.OrdinalIgnoreCase));
            if (interno.Value is JsonObject datosInternos)
            {
                objeto.Remove(interno.Key);
                foreach (var p in datosInternos.ToList())
                    if (!objeto.Any(x => string.Equals(x.Key, p.Key, StringComparison.OrdinalIgnoreCase)))
                        objeto[p.Key] = p.Value?.DeepClone();
            }
            foreach (var p in objeto.Where(p => p.Value is JsonArray && datos.CamposTexto.Contains(p.Key, StringComparer.OrdinalIgnoreCase)).ToList())
                objeto[p.Key] = string.Join(",", ((JsonArray)p.Value).Select(Texto));
            foreach (var c in campos)
                if (!objeto.Any(p => string.Equals(p.Key, c.Key, StringComparison.OrdinalIgnoreCase)))
                    objeto[c.Key] = Inferir(c.Value);
            if (borrar)
            {
                var filtro = objeto.Where(p => p.Value is JsonValue).ToDictionary(p => p.Key, p => Texto(p.Value), StringComparer.OrdinalIgnoreCase);
                afectados += lista.RemoveAll(o => Coincide(o, filtro));
                ultimo = objeto;
                continue;
            }
            var clave = claveAlta ?? parametros.FirstOrDefault() ?? CampoClave(recurso, objeto);
            // Un actualiza…/actualizar… (o un guardado con esModificacion) es un UPDATE … WHERE: cambia los guardados
            // de la empresa que nombra la clave o, sin ella, los campos cod…, id… y clave… enviados, y no agrega nada.
            // Un guardado cambia el que tiene su clave y, si ninguno la tiene, agrega el objeto.
            var actualiza = accion.StartsWith("actualiza") || modifica;
            var nombres = clave != null && !Vacio(objeto[clave]) ? nombran.Append(clave).ToList()
                : actualiza ? objeto.Select(p => p.Key).Where(EsIdentificador).ToList() : new List<string>();
            var existentes = lista.Where(o => nombres.Count > 0 && nombres.All(n => Igual(o, objeto, n))
                && (!objeto.ContainsKey("codempresa") || Igual(o, objeto, "codempresa"))).Take(actualiza ? int.MaxValue : 1).ToList();
            if (claveAlta != null && existentes.Count > 0)
            {
                ultimo = existentes[0];
                continue;
            }
            foreach (var existente in existentes)
            {
                foreach (var p in objeto.ToList())
                    existente[p.Key] = p.Value?.DeepClone();
                ultimo = existente;
            }
            if (existentes.Count == 0 && !actualiza)
            {
                if (clave != null && Vacio(objeto[clave]))
                {
                    var siguiente = lista.Where(o => nombran.All(n => Igual(o, objeto, n))).Select(o => Numero(o[clave])).DefaultIfEmpty(0).Max() + 1;
                    objeto[clave] = objeto[clave]?.GetValueKind() == JsonValueKind.String || datos.CamposTexto.Contains(clave, StringComparer.OrdinalIgnoreCase)
                        ? siguiente.ToString(CultureInfo.InvariantCulture) : JsonValue.Create(siguiente);
                }
                lista.Add(objeto);
                ultimo = objeto;
            }
            afectados += actualiza ? existentes.Count : 1;
        }
        var resultado = (JsonObject)(ultimo ?? new JsonObject()).DeepClone();
        var claveFinal = claveAlta ?? CampoClave(recurso, resultado);
        var envoltorio = copias[0].Split('@');
        JsonNode respuesta = envoltorio[0] switch
        {
            "bool" => true,
            "filas" => afectados,
            "num" => claveFinal != null && !borrar ? Numero(resultado[claveFinal]) : afectados,
            "texto" => claveFinal != null ? Texto(resultado[claveFinal]) : "",
            "lista" => new JsonArray(resultado),
            "tablas" => new JsonArray(Tabla(new List<JsonObject> { resultado })),
            _ => null
        };
        if (respuesta == null)
        {
            if (!resultado.ContainsKey("success"))
                resultado["success"] = true;
            resultado["afectados"] = afectados;
            respuesta = resultado;
        }
        return Nombrar(Envolver(respuesta, envoltorio), copias, new Dictionary<string, JsonNode>()).ToJsonString();
    }

    // Campo que identifica un objeto del recurso: id, cod<recurso>, numero, registro...
    private static string CampoClave(string recurso, JsonObject objeto)
    {
        var r = recurso.Split('/')[^1].Replace("-", "").ToLowerInvariant();
        var sinDigitos = r.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
        var partes = recurso.Split('/')[^1].ToLowerInvariant().Split('-');
        // id + el final del recurso (idcab en atsretencioncab, iddet en atscomprasretenciondet).
        var idFinal = objeto.FirstOrDefault(x => x.Key.Length > 2 && x.Key.StartsWith("id", StringComparison.OrdinalIgnoreCase)
            && r.EndsWith(x.Key.Substring(2).ToLowerInvariant()));
        if (idFinal.Key != null)
            return idFinal.Key;
        // cod + el recurso sin su última letra: codretencion en retencionp.
        string[] candidatos = { "id" + r, r + "id", "cod" + r, "cod" + sinDigitos, "cod" + r[..^1], "id" + sinDigitos, sinDigitos + "id", "id", "registro", "cod" + partes[^1], "cod" + partes[0], "codigo", "num" + r, "numero", "secuencial" };
        foreach (var k in candidatos)
        {
            var p = objeto.FirstOrDefault(x => string.Equals(x.Key, k, StringComparison.OrdinalIgnoreCase));
            if (p.Key != null)
                return p.Key;
        }
        return null;
    }

    // Campo que nombra un registro en una escritura: cod…, id… o clave… (codempresa nombra la empresa).
    private static bool EsIdentificador(string campo)
        => !campo.Equals("codempresa", StringComparison.OrdinalIgnoreCase)
        && (campo.StartsWith("cod", StringComparison.OrdinalIgnoreCase) || campo.StartsWith("id", StringComparison.OrdinalIgnoreCase)
            || campo.StartsWith("clave", StringComparison.OrdinalIgnoreCase));

    private static bool Coincide(JsonObject objeto, Dictionary<string, string> filtro)
    {
        foreach (var f in filtro)
        {
            if (string.IsNullOrEmpty(f.Value) || Paginado.Contains(f.Key.ToLowerInvariant()))
                continue;
            // <campo>! pide un valor distinto del dado.
            var distinto = f.Key.EndsWith('!');
            var p = objeto.FirstOrDefault(x => string.Equals(x.Key, f.Key.TrimEnd('!'), StringComparison.OrdinalIgnoreCase));
            if (p.Key == null)
                continue;
            // Un campo que guarda una lista (los perfiles que ven un formulario) coincide si uno de sus valores es el pedido.
            if ((p.Value is JsonArray valores ? valores.Any(v => IgualTexto(Texto(v), f.Value)) : IgualTexto(Texto(p.Value), f.Value)) == distinto)
                return false;
        }
        return true;
    }

    private static bool Igual(JsonObject a, JsonObject b, string campo)
    {
        var pa = a.FirstOrDefault(x => string.Equals(x.Key, campo, StringComparison.OrdinalIgnoreCase));
        return pa.Key != null && IgualTexto(Texto(pa.Value), Texto(b[campo]));
    }

    private static bool IgualTexto(string a, string b)
    {
        if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            return x == y;
        return string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    private static bool Vacio(JsonNode n)
    {
        var t = Texto(n);
        return t.Length == 0 || t == "0";
    }

    private static JsonNode Inferir(string valor)
    {
        if (long.TryParse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l))
            return JsonValue.Create(l);
        if (bool.TryParse(valor, out var b))
            return JsonValue.Create(b);
        return JsonValue.Create(valor);
    }

    private static string Texto(JsonNode n)
    {
        if (n == null)
            return "";
        return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
    }

    private static decimal Numero(JsonNode n)
        => decimal.TryParse(Texto(n), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

    private static async Task<JsonObject> LeerObjeto(HttpContext c)
    {
        try
        {
            return JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync(), Nodos) as JsonObject ?? new JsonObject(Nodos);
        }
        catch (JsonException)
        {
            return new JsonObject(Nodos);
        }
    }
}
