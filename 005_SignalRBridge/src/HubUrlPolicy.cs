using System;

namespace SignalRBridge
{
    /// <summary>
    /// Validación pura de la URL del hub antes de abrir la conexión. HALLAZGO-06:
    /// el token (por accessTokenProvider) sale en el request de conexión y queda
    /// expuesto ante un LAN peer en claro o ante un servidor no confiable.
    /// Política: https/wss, o http/ws SOLO hacia loopback (desarrollo local).
    /// </summary>
    public static class HubUrlPolicy
    {
        public static bool EsSegura(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return false;
            if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri)) return false;
            if (!string.IsNullOrEmpty(uri.UserInfo)) return false; // user:pass@host ofusca el destino

            // Se restringe el esquema http/ws a loopback; https/wss siguen
            // aceptando cualquier host.
            bool esTls = string.Equals(uri.Scheme, "https", StringComparison.OrdinalIgnoreCase)
                      || string.Equals(uri.Scheme, "wss", StringComparison.OrdinalIgnoreCase);
            if (esTls) return true;
            return (string.Equals(uri.Scheme, "http", StringComparison.OrdinalIgnoreCase)
                 || string.Equals(uri.Scheme, "ws", StringComparison.OrdinalIgnoreCase))
                   && uri.IsLoopback;
        }
    }
}
