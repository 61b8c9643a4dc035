// Stand-in: la API HTTP de envío de correo que llama la facturación electrónica de Bradaren
// (EnvioCorreoApiHelper, ajuste CorreoApiUrl). No entrega el correo por SMTP: guarda cada pedido
// en memoria, con sus adjuntos, y lo devuelve en GET api/Mail/Enviados (filtro opcional
// ?destinatario=).
// Uso: dotnet Servidores.dll correo <puerto>.
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ServidorCorreo
{
    private static readonly List<JsonObject> Enviados = new();

    public static void Mapear(WebApplication app, string[] args)
    {
        app.MapPost("api/Mail/Enviar", async (HttpContext c) =>
        {
            JsonObject correo;
            try
            {
                correo = JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()) as JsonObject;
            }
            catch (JsonException)
            {
                correo = null;
            }
            var destinatarios = correo?["destinatarios"] as JsonArray;
            if (destinatarios == null || destinatarios.Count == 0 || string.IsNullOrWhiteSpace((string)correo["smtpServidor"]))
                return Results.BadRequest(new { ok = false, mensaje = "Faltan destinatarios o servidor SMTP." });
            lock (Enviados)
            {
                correo["id"] = Enviados.Count + 1;
                correo["recibido"] = DateTime.Now;
                Enviados.Add(correo);
            }
            return Results.Ok(new { ok = true, id = (int)correo["id"] });
        });

        app.MapGet("api/Mail/Enviados", (HttpContext c) =>
        {
            string destinatario = c.Request.Query["destinatario"];
            lock (Enviados)
                return Results.Json(new JsonArray(Enviados
                    .Where(m => string.IsNullOrEmpty(destinatario)
                        || ((JsonArray)m["destinatarios"]).Any(d => string.Equals((string)d, destinatario, StringComparison.OrdinalIgnoreCase)))
                    .Select(m => m.DeepClone()).ToArray()));
        });
    }
}
