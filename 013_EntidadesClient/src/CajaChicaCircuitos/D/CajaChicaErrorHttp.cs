using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client.CajaChicaCircuitos.D
{
    // Una consulta HTTP de Caja Chica que no termino bien es siempre una falla, nunca "lista vacia". Estos tipos y helpers
    // dejan distinguir que paso sin adivinar: el codigo HTTP y el detalle canonico del cuerpo (detail/error/message/title
    // del JSON, o el texto crudo).

    // Excepcion tipada de una consulta fallida/ilegible: trae el codigo HTTP para que el cliente decida sin parsear
    // mensajes. El mensaje es el detalle canonico del backend.
    public class CajaChicaConsultaException : Exception
    {
        public CajaChicaConsultaException(int statusCode, string codigo, string mensaje)
            : base(string.IsNullOrWhiteSpace(mensaje) ? "La consulta fallo (HTTP " + statusCode + ")." : mensaje)
        {
            StatusCode = statusCode;
            Codigo = codigo ?? "";
        }

        public int StatusCode { get; }
        public string Codigo { get; }
    }

    // Falla de un reporte: conserva el codigo HTTP tipado y agrega el contexto del reporte al mensaje.
    public class ReporteCajaChicaConsultaException : CajaChicaConsultaException
    {
        public ReporteCajaChicaConsultaException(int statusCode, string cuerpo)
            : this(CajaChicaErrorHttp.DesdeCuerpo(statusCode, cuerpo))
        {
        }

        private ReporteCajaChicaConsultaException(CajaChicaErrorInterpretado e)
            : base(e.StatusCode, e.Codigo,
                "El reporte no pudo consultarse (HTTP " + e.StatusCode + "): " + e.Mensaje)
        {
        }
    }

    // Mensaje legible + codigo + codigo HTTP de la falla.
    public sealed class CajaChicaErrorInterpretado
    {
        public int StatusCode { get; set; }
        public string Codigo { get; set; } = "";
        public string Mensaje { get; set; } = "";
        // 400/403/409/422: rechazos de negocio, terminales (no reintentables tal cual).
        public bool EsRechazoNegocio
        {
            get { return StatusCode == 400 || StatusCode == 403 || StatusCode == 409 || StatusCode == 422; }
        }
    }

    public static class CajaChicaErrorHttp
    {
        // Lanza CajaChicaConsultaException si la respuesta no termino bien, con el detalle leido del cuerpo.
        public static async Task AsegurarExitoAsync(HttpResponseMessage respuesta)
        {
            if (respuesta == null) throw new ArgumentNullException(nameof(respuesta));
            if (respuesta.IsSuccessStatusCode) return;

            string cuerpo = respuesta.Content == null ? "" : await respuesta.Content.ReadAsStringAsync().ConfigureAwait(false);
            CajaChicaErrorInterpretado detalle = DesdeCuerpo((int)respuesta.StatusCode, cuerpo);
            throw new CajaChicaConsultaException(detalle.StatusCode, detalle.Codigo, detalle.Mensaje);
        }

        // Interpreta una excepcion del cliente de Caja Chica: la tipada conserva el codigo HTTP; un mensaje
        // "HTTP <codigo>: <cuerpo>" se parsea con el mismo extractor que un error HTTP directo.
        public static CajaChicaErrorInterpretado Interpretar(Exception ex)
        {
            if (ex == null) return new CajaChicaErrorInterpretado { Mensaje = "Error desconocido." };
            AggregateException agregado = ex as AggregateException;
            if (agregado != null && agregado.InnerException != null) ex = agregado.InnerException;

            CajaChicaConsultaException tipado = ex as CajaChicaConsultaException;
            if (tipado != null) return new CajaChicaErrorInterpretado { StatusCode = tipado.StatusCode, Codigo = tipado.Codigo, Mensaje = tipado.Message };

            string mensaje = ex.Message ?? "";
            if (mensaje.StartsWith("HTTP ", StringComparison.Ordinal))
            {
                int dosPuntos = mensaje.IndexOf(':');
                int status;
                if (dosPuntos > 5 && int.TryParse(mensaje.Substring(5, dosPuntos - 5), out status))
                {
                    return DesdeCuerpo(status, mensaje.Substring(dosPuntos + 1).Trim());
                }
            }
            return new CajaChicaErrorInterpretado { Mensaje = mensaje };
        }

        // Recorta al mensaje canonico: de un JSON lee code/Code/codigo/Codigo y detail/Detail/error/Error/message/
        // Message/mensaje/title/Title; sin JSON, el texto crudo; sin nada, "La operacion fallo (HTTP <codigo>).".
        public static CajaChicaErrorInterpretado DesdeCuerpo(int statusCode, string cuerpo)
        {
            CajaChicaErrorInterpretado resultado = new CajaChicaErrorInterpretado { StatusCode = statusCode };
            string raw = (cuerpo ?? "").Trim();
            if (raw.StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    using (JsonDocument json = JsonDocument.Parse(raw))
                    {
                        JsonElement root = json.RootElement;
                        resultado.Codigo = Leer(root, "code", "Code", "codigo", "Codigo");
                        resultado.Mensaje = Leer(root, "detail", "Detail", "error", "Error", "message", "Message", "mensaje", "title", "Title");
                    }
                }
                catch (JsonException)
                {
                    resultado.Mensaje = raw;
                }
            }
            else
            {
                resultado.Mensaje = raw;
            }

            if (string.IsNullOrWhiteSpace(resultado.Mensaje))
            {
                resultado.Mensaje = "La operacion fallo (HTTP " + statusCode + ").";
            }
            return resultado;
        }

        private static string Leer(JsonElement root, params string[] nombres)
        {
            if (root.ValueKind != JsonValueKind.Object) return "";
            foreach (string nombre in nombres)
            {
                if (root.TryGetProperty(nombre, out JsonElement valor) && valor.ValueKind == JsonValueKind.String)
                {
                    string texto = valor.GetString();
                    if (!string.IsNullOrWhiteSpace(texto)) return texto.Trim();
                }
            }
            return "";
        }
    }
}
