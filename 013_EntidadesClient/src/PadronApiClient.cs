/*
 * Looks up an identification number through the API's padron endpoint and always returns a
 * ConsultaPadronDto with an Estado set, never an exception. Consultar classifies the number
 * locally first, and numbers that are not consultable are answered without any request. Every
 * failure on the request path goes through NoDisponible. A parsed reply goes through Normalizar,
 * which keeps Estado, Encontrado and the locally derived person fields consistent.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Identificacion;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Consulta el padron del proveedor a traves de la API.
    /// Reusa el <see cref="HttpClient"/> singleton; nunca llama al SRI ni BD.
    /// </summary>
    public sealed class PadronApiClient : IPadronService
    {
        /// <summary>
        /// Estado values set on results; Normalizar compares the server's Estado to
        /// EstadoEncontrado by exact, case-sensitive equality.
        /// </summary>
        public const string EstadoEncontrado = "Encontrado";
        public const string EstadoNoExiste = "NoExiste";
        public const string EstadoNoDisponible = "NoDisponible";
        public const string EstadoInvalido = "Invalido";
        public const string EstadoDeshabilitado = "Deshabilitado";
        public const string MensajeNoDisponible = "La consulta de identificacion no esta disponible en este momento. Puede guardar; verifique los datos.";

        private readonly HttpClient _http;

        public PadronApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public PadronApiClient(HttpClient http)
        {
            // A null client fails here at construction instead of on the first Consultar call.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ConsultaPadronDto> Consultar(string identificacion, int codempresa)
        {
            // The local classification decides whether a request is made and supplies the type
            // fields that Normalizar later forces onto the server reply.
            var c = IdentificacionEc.Clasificar(identificacion);

            var r = new ConsultaPadronDto { Identificacion = c.Numero };

            // Non-consultable input returns Invalido without touching the network; the
            // classifier's own message is kept only when its Tipo is Invalido.
            if (!c.Consultable)
            {
                r.Estado = EstadoInvalido;
                r.Mensaje = c.Tipo == TipoIdentificacionEc.Invalido ? c.Mensaje : "No se consulta.";
                if (c.Tipo == TipoIdentificacionEc.Pasaporte)
                {
                    r.TipoPersona = "N";
                }
                return r;
            }

            // Filled in before the request so that any NoDisponible result still carries the
            // locally known type fields.
            r.TipoIdentificacion = c.TipoTexto;
            r.TipoPersona = c.TipoPersona;
            r.TipoProveedorGalvefen = c.TipoProveedorGalvefen;

            try
            {
                // EscapeDataString keeps characters such as '&' or '=' in the number from breaking
                // the query string.
                var url = "api/padron/consulta?identificacion=" + Uri.EscapeDataString(c.Numero)
                    + "&codempresa=" + codempresa;

                using var resp = await _http.GetAsync(url).ConfigureAwait(false);
                // The body is read before the status check, but on a non-success status it is
                // discarded.
                var raw = resp.Content != null ? await resp.Content.ReadAsStringAsync().ConfigureAwait(false) : "";

                if (!resp.IsSuccessStatusCode)
                {
                    return NoDisponible(r, "HTTP " + (int)resp.StatusCode);
                }

                ConsultaPadronDto dto = null;
                if (!string.IsNullOrWhiteSpace(raw))
                {
                    try
                    {
                        // The web defaults match JSON property names case-insensitively and in
                        // camelCase; malformed JSON is caught below and handled like an empty
                        // body.
                        dto = JsonSerializer.Deserialize<ConsultaPadronDto>(raw, JsonOptions);
                    }
                    catch (JsonException)
                    {
                        dto = null;
                    }
                }

                if (dto == null)
                {
                    return NoDisponible(r, "respuesta vacia");
                }

                Normalizar(dto, c);
                // On success the server's DTO is returned, not r, so only what Normalizar copies
                // from the classification survives.
                return dto;
            }
            catch (Exception ex)
            {
                // Network failures, timeouts and cancellations all land here; only the exception's
                // type name is logged.
                return NoDisponible(r, ex.GetType().Name);
            }
        }

        private static void Normalizar(ConsultaPadronDto dto, ClasificacionIdentificacion c)
        {
            // A blank Estado is derived from Encontrado, and Encontrado is then recomputed from
            // Estado, so a reply with Estado "NoExiste" and Encontrado true ends with Encontrado
            // false.
            if (string.IsNullOrWhiteSpace(dto.Estado))
            {
                dto.Estado = dto.Encontrado ? EstadoEncontrado : EstadoNoDisponible;
            }

            dto.Encontrado = dto.Estado == EstadoEncontrado;

            if (string.IsNullOrEmpty(dto.Identificacion))
            {
                dto.Identificacion = c.Numero;
            }

            if (string.IsNullOrEmpty(dto.TipoIdentificacion))
            {
                dto.TipoIdentificacion = c.TipoTexto;
            }

            // These two fields always come from the local classification and overwrite whatever
            // the server sent.
            dto.TipoPersona = c.TipoPersona;
            dto.TipoProveedorGalvefen = c.TipoProveedorGalvefen;

            // Nulls become empty strings so callers can use these fields without null checks.
            dto.Nombre = dto.Nombre ?? "";
            dto.Direccion = dto.Direccion ?? "";
            dto.RazonSocial = dto.RazonSocial ?? "";
            dto.NombreRegistroCivil = dto.NombreRegistroCivil ?? "";
            dto.TipoContribuyente = dto.TipoContribuyente ?? "";
            dto.EstadoContribuyente = dto.EstadoContribuyente ?? "";
            dto.Mensaje = dto.Mensaje ?? "";
        }

        private static ConsultaPadronDto NoDisponible(ConsultaPadronDto r, string causa)
        {
            r.Estado = EstadoNoDisponible;
            r.Encontrado = false;
            r.Mensaje = MensajeNoDisponible;
            // Adds the cause to the trace only; callers see just the fixed MensajeNoDisponible
            // text.
            ApiClientLogSafe("Padron: consulta no disponible (" + causa + ").");
            return r;
        }

        /// <summary>
        /// Swallows any failure from trace listeners so logging cannot turn a handled outcome into
        /// an exception.
        /// </summary>
        private static void ApiClientLogSafe(string mensaje)
        {
            try
            {
                System.Diagnostics.Trace.TraceWarning(mensaje);
            }
            catch
            {
                // Nunca bloquea la consulta.
            }
        }

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    }
}
