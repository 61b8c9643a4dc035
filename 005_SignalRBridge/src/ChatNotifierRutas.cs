using System;
using System.Linq;
using System.Net.Http;

namespace SignalRBridge
{
    /// <summary>
    /// Las rutas HTTP del Notifier no cuelgan de la raiz del host: viven bajo el
    /// segmento de la versión (<c>/v1/chat/descargas/...</c>). Se centraliza aqui
    /// derivar la base de la URL del hub.
    /// </summary>
    public static class ChatNotifierRutas
    {
        /// <summary>
        /// Base del Notifier a partir de la URL del hub: el hub cuelga directamente de la
        /// base (<c>/hubs/notifier</c>), asi que la base esta dos niveles por encima. Conserva el esquema,
        /// el host y el segmento de version sea cual sea.
        /// </summary>
        public static Uri BaseDesdeHub(Uri hubUri)
        {
            if (hubUri == null) { throw new ArgumentNullException("hubUri"); }
            return new Uri(hubUri, "../");
        }

        /// <summary>
        /// Une la base del Notifier con una ruta relativa (sin barra inicial). Las rutas
        /// absolutas se rechazan: si empezaran por <c>/</c> serian de la raiz del host.
        /// </summary>
        public static Uri Ruta(Uri hubUri, string rutaRelativa)
        {
            if (string.IsNullOrWhiteSpace(rutaRelativa) || rutaRelativa.StartsWith("/", StringComparison.Ordinal))
            {
                throw new ArgumentException("La ruta debe ser relativa (sin '/' inicial).", "rutaRelativa");
            }
            return new Uri(BaseDesdeHub(hubUri), rutaRelativa);
        }

        /// <summary>
        /// Exige que la respuesta sea un adjunto de verdad y no un error disfrazado: un
        /// 404 es una pagina <c>&lt;html&gt;</c> que no debe escribirse en el fichero
        /// del usuario. El codigo numerico se formatea a mano.
        /// </summary>
        public static void ValidarRespuestaAdjunto(HttpResponseMessage response)
        {
            if (response == null) { throw new ArgumentNullException("response"); }
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException(
                    "Descarga rechazada (HTTP " + ((int)response.StatusCode).ToString() + ").");
            }
            string mediaType = response.Content?.Headers.ContentType?.MediaType;
            if (string.Equals(mediaType, "text/html", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("El servidor devolvio una pagina web en lugar del adjunto. Revise la URL del Notifier.");
            }
        }
    }

    /// <summary>
    /// Capacidades del chat anunciadas por el Notifier. <b>Todas son opcionales</b>.
    /// </summary>
    public class ChatCapabilities
    {
        /// <summary>Versión del protocolo (0 = servidor anterior, sin editar).</summary>
        public int Version { get; set; }
        public bool Gobierno { get; set; }
        public string GobiernoMotivo { get; set; }
        /// <summary>Ventana de edición del autor. 0 = indefinida.</summary>
        public int AuthorEditMinutes { get; set; }

        public bool AnotacionesOperaciones { get; set; }
        public bool OperacionesCorporativas { get; set; }
        public bool ExclusionesSalas { get; set; }
        public bool PuedeAdministrarExclusiones { get; set; }
        public bool SalasOcultas { get; set; }
        public bool PuedeAdministrarSalas { get; set; }
        public bool PuedeBorrarAjenos { get; set; }
    }

    public static class ChatBorradoMensajes
    {
        public static bool PuedeOfrecerBorrar(ChatMessagePayload payload, string miUsuario, int miCodEmpresa, ChatCapabilities capacidades)
        {
            if (payload == null || payload.Borrado || string.IsNullOrWhiteSpace(payload.MensajeId)) { return false; }
            if (ChatPresentacion.EsMio(payload, miUsuario, miCodEmpresa)) { return true; }
            return capacidades != null && capacidades.PuedeBorrarAjenos;
        }

        public static bool PuedeOfrecerEditar(ChatMessagePayload payload, string miUsuario, int miCodEmpresa)
        {
            return payload != null && !payload.Borrado && !string.IsNullOrWhiteSpace(payload.MensajeId) && ChatPresentacion.EsMio(payload, miUsuario, miCodEmpresa);
        }
    }

    public class ChatGovernanceCapabilities
    {
        public bool Enabled { get; set; }
        /// <summary>0 = edición indefinida.</summary>
        public int AuthorEditMinutes { get; set; }
    }

    public class ChatOperationsDayRequest
    {
        public string Sala { get; set; }
        /// <summary>0 = hoy; 1 = ayer; ...</summary>
        public int DiasAtras { get; set; }
    }

    public class ChatOperationsDayPage
    {
        public string Sala { get; set; }
        public int DiasAtras { get; set; }
        public System.DateTime DesdeUtc { get; set; }
        public System.DateTime HastaUtc { get; set; }
        public System.Collections.Generic.List<ChatMessagePayload> Mensajes { get; set; } = new System.Collections.Generic.List<ChatMessagePayload>();
        public bool HayAnteriores { get; set; }
    }

    public class ChatUserRoomAccessRequest
    {
        public string Usuario { get; set; }
    }

    public class ChatUserRoomAccessSala
    {
        public string Sala { get; set; }
        public string Nombre { get; set; }
        public bool Incluido { get; set; }
        public string Motivo { get; set; }
        public System.DateTime? FechaAltaUtc { get; set; }
        public string AltaPor { get; set; }
        public bool ExcluidoExplicito { get; set; }
        public bool Heredada { get; set; }
        public string HeredadaDe { get; set; }
        public string NotaHerencia { get; set; }
    }

    public class ChatUserRoomAccessInfo
    {
        public string Usuario { get; set; }
        public int CodEmpresa { get; set; }
        public System.Collections.Generic.List<ChatUserRoomAccessSala> Salas { get; set; } = new System.Collections.Generic.List<ChatUserRoomAccessSala>();
    }

    /// <summary>
    /// Exclusion de un usuario en una sala.
    /// </summary>
    public class ChatRoomExclusionInfo
    {
        public string Sala { get; set; }
        public string Usuario { get; set; }
        public int CodEmpresaUsuario { get; set; }
        public string Motivo { get; set; }
        public System.DateTime? FechaAltaUtc { get; set; }
        public string AltaPor { get; set; }
        public bool Activa { get; set; }
    }

    public class ChatRoomExclusionRequest
    {
        public string Usuario { get; set; }
        public string Sala { get; set; }
        public bool Excluir { get; set; }
        public string Motivo { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class ChatRoomAccessChange
    {
        public string RoomId { get; set; }
        public string Sala { get; set; }
        public string Motivo { get; set; }
        public string HeredadaDe { get; set; }
        public string SalaEfectiva
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Sala)) { return Sala.Trim(); }
                return (RoomId ?? string.Empty).Trim();
            }
        }
    }

    /// <summary>
    /// Errores del chat convertidos a mensajes comprensibles por un usuario. El servidor
    /// entrega un codigo ([chat:gobierno_deshabilitado]...) en cada rechazo.
    /// </summary>
    public static class ChatErroresLegibles
    {
        private static readonly System.Text.RegularExpressions.Regex Codigo = new System.Text.RegularExpressions.Regex(
            @"\[(chat|e2ee):([a-z0-9_]+)\]\s*",
            System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        public const string GobiernoDeshabilitado =
            "No se pudo completar: el servicio de chat no tiene habilitadas las tareas y fijados. Avise al administrador.";
        public const string SinAccesoSala = "No tiene acceso a la sala.";
        public const string ErrorServidor = "El servidor de chat no pudo completar la operación. Intente de nuevo.";

        /// <summary>Codigo de la capa chat (no e2ee) de la excepcion o de sus causas.</summary>
        public static string CodigoChat(System.Exception ex)
        {
            for (System.Exception e = ex; e != null; e = e.InnerException)
            {
                System.Text.RegularExpressions.Match m = Codigo.Match(e.Message ?? string.Empty);
                if (m.Success && m.Groups[1].Value == "chat") { return m.Groups[2].Value; }
            }
            return null;
        }

        /// <summary>
        /// True si el chat esta operativo pero sus funciones avanzadas estan apagadas en el
        /// servidor. Reconoce tanto el codigo [chat:gobierno_deshabilitado] como la frase
        /// literal del mensaje.
        /// </summary>
        public static bool EsGobiernoDeshabilitado(System.Exception ex)
        {
            if (CodigoChat(ex) == "gobierno_deshabilitado") { return true; }
            for (System.Exception e = ex; e != null; e = e.InnerException)
            {
                if ((e.Message ?? string.Empty).IndexOf("funciones empresariales avanzadas no estan habilitadas", System.StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            }
            return false;
        }

        /// <summary>
        /// True si la sala no es accesible para el usuario. Reconoce el codigo
        /// [chat:sala_sin_acceso].
        /// </summary>
        public static bool EsSinAccesoSala(System.Exception ex)
        {
            return CodigoChat(ex) == "sala_sin_acceso";
        }

        /// <summary>True si la excepcion indica que el servidor no implementa el metodo:
        /// el llamador debe degradar en silencio, no avisar al usuario.</summary>
        public static bool EsMetodoInexistente(System.Exception ex)
        {
            for (System.Exception e = ex; e != null; e = e.InnerException)
            {
                if ((e.Message ?? string.Empty).IndexOf("does not exist", System.StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            }
            return false;
        }

        public static string Texto(System.Exception ex)
        {
            // Un AggregateException con una sola causa se desenvuelve hasta esa causa.
            while (ex is System.AggregateException agregada && agregada.InnerExceptions.Count == 1)
            {
                ex = agregada.InnerException;
            }
            if (ex == null) { return "Error desconocido."; }
            if (EsGobiernoDeshabilitado(ex)) { return GobiernoDeshabilitado; }
            if (EsSinAccesoSala(ex)) { return SinAccesoSala; }
            return Texto(ex.Message);
        }

        public static string Texto(string mensaje)
        {
            if (string.IsNullOrWhiteSpace(mensaje)) { return "Error desconocido."; }
            string limpio = ChatSalidaClasificador.DetalleHub(mensaje);
            if (limpio == null) { return ErrorServidor; }
            // Se retira el codigo " [chat:codigo]" que acompaña al mensaje servido.
            limpio = Codigo.Replace(limpio, string.Empty).Trim();
            return limpio.Length > 0 ? limpio : ErrorServidor;
        }
    }

    /// <summary>
    /// Donde caera lo que el usuario escriba con una sala operativa seleccionada. Es
    /// logica sin interfaz para poder probarla: la ventana solo pinta lo que aqui se decide.
    /// </summary>
    public static class ChatDestinoEscritura
    {
        public static string NombreSala(string sala)
        {
            return string.Equals((sala ?? string.Empty).Trim(), "operaciones-corporativas", System.StringComparison.OrdinalIgnoreCase)
                ? "Operaciones Corporativas"
                : "Operaciones";
        }

        public static string NumeroOperacion(ChatOperationInfo op)
        {
            if (op == null) { return string.Empty; }
            return !string.IsNullOrWhiteSpace(op.NumeroVisible) ? op.NumeroVisible : (op.OrigenId ?? string.Empty);
        }

        /// <summary>
        /// Leyenda que precede a la caja de escritura en una sala operativa.
        /// null = nada que decir.
        /// </summary>
        public static string Leyenda(string sala, ChatOperationInfo operacion)
        {
            if (!ChatPresentacion.EsSalaOperativa(sala)) { return null; }
            if (operacion != null)
            {
                return "Escribiendo en el hilo de " + NumeroOperacion(operacion) + " ✕  (Esc o clic aquí para salir)";
            }
            return "Anotación en " + NombreSala(sala) + " · suena para todos los miembros de la sala";
        }

        /// <summary>
        /// Combina una pagina de historico con los mensajes ya mostrados: quien ya fue
        /// mostrado no se pinta dos veces, y solo se toman los anteriores al corte.
        /// </summary>
        public static System.Collections.Generic.List<ChatMessagePayload> NuevosParaAnteponer(
            System.Collections.Generic.IEnumerable<ChatMessagePayload> pagina,
            System.Collections.Generic.IEnumerable<string> idsExistentes,
            System.DateTime? antesDeUtc = null)
        {
            System.Collections.Generic.HashSet<string> vistos = new System.Collections.Generic.HashSet<string>(
                (idsExistentes ?? System.Linq.Enumerable.Empty<string>()).Where(x => !string.IsNullOrEmpty(x)),
                System.StringComparer.OrdinalIgnoreCase);
            System.DateTime? corte = antesDeUtc.HasValue ? ChatPresentacion.AUtc(antesDeUtc.Value) : null;

            System.Collections.Generic.List<ChatMessagePayload> limpios = new System.Collections.Generic.List<ChatMessagePayload>();
            foreach (ChatMessagePayload m in System.Linq.Enumerable.ThenBy(
                System.Linq.Enumerable.OrderBy(
                    System.Linq.Enumerable.Where(
                        System.Linq.Enumerable.Where(pagina ?? System.Linq.Enumerable.Empty<ChatMessagePayload>(), x => x != null),
                        x => corte == null || x.Fecha == null || ChatPresentacion.AUtc(x.Fecha.Value) < corte.Value),
                    x => ChatPresentacion.AUtc(x.Fecha ?? System.DateTime.MinValue)),
                x => x.Seq))
            {
                if (!string.IsNullOrEmpty(m.MensajeId) && !vistos.Add(m.MensajeId)) { continue; }
                limpios.Add(m);
            }
            return limpios;
        }
    }
}
