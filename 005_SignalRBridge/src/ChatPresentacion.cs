using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SignalRBridge
{
    /// <summary>
    /// Reglas de presentación del chat que comparten el cliente y la ventana.
    /// </summary>
    public static class ChatPresentacion
    {
        /// <summary>Patrón que reconoce el número de un documento dentro de un texto. null = nada que buscar.</summary>
        public static Regex PatronNumeroDocumento(string numeroVisible, string secuencial)
        {
            List<string> alternativas = new List<string>();
            if (!string.IsNullOrWhiteSpace(numeroVisible)) alternativas.Add(Regex.Escape(numeroVisible.Trim()));
            string sec = (secuencial ?? string.Empty).Trim().TrimStart('0');
            if (sec.Length > 0 && sec.All(char.IsDigit)) alternativas.Add("0*" + sec);
            if (alternativas.Count == 0) return null;
            return new Regex(@"(?<![\d])(?:" + string.Join("|", alternativas) + @")(?![\d])", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }

        /// <summary>True si el mensaje lo escribió el usuario de esta sesión (misma empresa cuando el mensaje la trae).</summary>
        public static bool EsMio(ChatMessagePayload payload, string miUsuario, int miCodEmpresa)
        {
            if (payload == null || string.IsNullOrWhiteSpace(miUsuario)) return false;
            string autor = !string.IsNullOrWhiteSpace(payload.RemitenteLogin) ? payload.RemitenteLogin : payload.Usuario;
            if (!string.Equals((autor ?? string.Empty).Trim(), miUsuario.Trim(), StringComparison.OrdinalIgnoreCase)) return false;
            return payload.CodEmpresaOrigen == 0 || miCodEmpresa == 0 || payload.CodEmpresaOrigen == miCodEmpresa;
        }

        /// <summary>Salas donde se anotan las operaciones (documentos).</summary>
        public static bool EsSalaOperativa(string sala)
        {
            string s = (sala ?? string.Empty).Trim();
            return string.Equals(s, "operaciones", StringComparison.OrdinalIgnoreCase)
                || string.Equals(s, "operaciones-corporativas", StringComparison.OrdinalIgnoreCase);
        }

        public static DateTime AUtc(DateTime fecha)
        {
            return fecha.Kind == DateTimeKind.Local ? fecha.ToUniversalTime() : DateTime.SpecifyKind(fecha, DateTimeKind.Utc);
        }
    }

    /// <summary>
    /// Salas retiradas del cliente (las ocultas de <see cref="ChatSalasExcluibles"/>): no se unen ni se listan.
    /// </summary>
    public static class ChatSalasOcultas
    {
        public static bool EsRetirada(string sala)
        {
            return ChatSalasExcluibles.EsOculta(sala);
        }

        /// <summary>True si el servidor rechazó la sala por estar oculta o retirada.</summary>
        public static bool EsErrorSalaOculta(Exception ex)
        {
            string codigo = ChatErroresLegibles.CodigoChat(ex);
            return codigo == "sala_oculta" || codigo == "sala_retirada";
        }

        public static List<ChatRoomInfo> SinRetiradas(List<ChatRoomInfo> salas)
        {
            return (salas ?? new List<ChatRoomInfo>()).Where(s => s != null && !EsRetirada(s.RoomId)).ToList();
        }
    }

    public class ChatRoomHideRequest
    {
        public string RoomId { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class ChatHiddenRoomInfo
    {
        public string RoomId { get; set; }
        public bool Oculta { get; set; }
    }
}
