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
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ServidorErp
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private static readonly JsonNodeOptions Nodos = new() { PropertyNameCaseInsensitive = true };
    private static readonly object Candado = new();
    private static byte[] ClaveFirma = RandomNumberGenerator.GetBytes(32);
    private static readonly Dictionary<string, List<JsonObject>> Almacen = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, (int Estado, string Cuerpo)> Aplicadas = new();
    private static readonly Dictionary<string, Refresco> Refrescos = new();
    private static readonly HttpClient Notificador = new() { Timeout = TimeSpan.FromSeconds(10) };
    private static readonly HashSet<string> SesionesCerradas = new();
    private static readonly List<(string Verbo, string[] Segmentos, string Forma)> Formas = new();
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
        return Results.Json(Emitir(cuenta, empresa, Guid.NewGuid().ToString()), Json);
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
            if (clave.Length > 0 && Aplicadas.TryGetValue(clave, out var previa))
                return Results.Text(previa.Cuerpo, "application/json", Encoding.UTF8, previa.Estado);
            var antes = Almacen.TryGetValue(recurso, out var previos) ? previos.Count : 0;
            var respuesta = Escribir(verbo, recurso, accion, forma ?? "objeto", campos, parametros, cuerpo);
            if (clave.Length > 0)
                Aplicadas[clave] = (200, respuesta);
            if (string.Equals(recurso, "factura", StringComparison.OrdinalIgnoreCase))
                foreach (var nueva in Almacen[recurso].Skip(antes))
                    AnunciarFactura(c, sesion, nueva);
            return Results.Text(respuesta, "application/json", Encoding.UTF8, 200);
        }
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
        if (!Almacen.TryGetValue(recurso, out var lista))
            Almacen[recurso] = lista = new List<JsonObject>();
        var objetos = cuerpo is JsonArray arreglo ? arreglo.OfType<JsonObject>().ToList()
            : new List<JsonObject> { cuerpo as JsonObject ?? new JsonObject(Nodos) };
        if (cuerpo != null && cuerpo is not JsonObject && cuerpo is not JsonArray)
            objetos[0]["valor"] = cuerpo.DeepClone();
        var borrar = verbo == "DELETE" || accion.StartsWith("eliminar") || accion.StartsWith("borrar")
            || accion.StartsWith("quitar") || accion.StartsWith("remover") || accion.EndsWith("-eliminar");
        // <forma>#<clave>: un alta con <clave> como clave, nueva (máximo+1) si llega vacía; no agrega nada si otro de la
        // empresa ya la tiene (INSERT … WHERE NOT EXISTS).
        var alta = forma.Split('#');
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
            var nombres = clave != null && !Vacio(objeto[clave]) ? new List<string> { clave }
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
                    var siguiente = lista.Select(o => Numero(o[clave])).DefaultIfEmpty(0).Max() + 1;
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
