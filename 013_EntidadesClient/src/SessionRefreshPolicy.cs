using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Entidades.Client;

/// <summary>
/// Política de reintentos del refresh de sesión.
/// Los tests pueden fijar <see cref="FactorBackoff"/> a 0 para evitar esperas reales.
/// </summary>
public static class SessionRefreshPolicy
{
    /// <summary>Intentos del refresh preventivo programado.</summary>
    public const int IntentosPreventivo = 3;

    /// <summary>Intentos de refresh ante un 401: uno solo.</summary>
    public const int IntentosOn401 = 1;

    /// <summary>Backoff entre reintentos: 1 s, 3 s, 8 s.</summary>
    static readonly TimeSpan[] Backoff =
    {
        TimeSpan.FromSeconds(1),
        TimeSpan.FromSeconds(3),
        TimeSpan.FromSeconds(8),
    };

    /// <summary>Espera antes del intento <paramref name="intentoCeroBasado"/> (0-based). El intento 0 es inmediato.</summary>
    public static TimeSpan EsperaAntesDelIntento(int intentoCeroBasado)
    {
        if (intentoCeroBasado <= 0) return TimeSpan.Zero;
        var indice = Math.Min(intentoCeroBasado - 1, Backoff.Length - 1);
        var factor = FactorBackoff < 0 ? 0 : FactorBackoff;
        return TimeSpan.FromMilliseconds(Backoff[indice].TotalMilliseconds * factor);
    }

    /// <summary>
    /// Factor del backoff. Por defecto 1.0; las pruebas pueden fijarlo en 0
    /// para evitar esperas reales. Un valor negativo se trata como 0.
    /// </summary>
    public static double FactorBackoff { get; set; } = 1.0;

    /// <summary>
    /// Decide si una excepción, o alguna de sus internas, es un fallo de
    /// transporte (HTTP, timeout, cancelación, socket, E/S o web).
    /// </summary>
    public static bool EsFalloDeTransporte(Exception? ex)
    {
        for (var actual = ex; actual != null; actual = actual.InnerException!)
        {
            if (actual is HttpRequestException
                || actual is TaskCanceledException
                || actual is OperationCanceledException
                || actual is System.Net.Sockets.SocketException
                || actual is System.IO.IOException
                || actual is System.Net.WebException)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True si el motivo indica una sesión terminal: prefijo <c>session_</c>
    /// o un motivo conocido de token inválido, reuso, expiración, permiso,
    /// credenciales o usuario inactivo.
    /// </summary>
    public static bool EsMotivoTerminal(string? motivo)
    {
        if (string.IsNullOrWhiteSpace(motivo)) return false;
        var normalizado = motivo.Trim();
        if (normalizado.StartsWith("session_", StringComparison.OrdinalIgnoreCase)) return true;
        switch (normalizado.ToLowerInvariant())
        {
            case "invalid_token":
            case "refresh_reuse":
            case "auth_context_invalid":
            case "refresh_expired":
            case "refresh_invalid":
            case "permiso_empresa":
            case "refresh_cookie_ausente":
            case "credenciales":
            case "usuario_inactivo":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Clasifica una respuesta del endpoint /refresh según su estado HTTP y
    /// el campo <c>motivo</c> del cuerpo:
    /// <list type="bullet">
    /// <item><description>Sin estado -> Transient.</description></item>
    /// <item><description>401 o 403 -> Terminal.</description></item>
    /// <item><description>Otro estado con motivo terminal -> Terminal.</description></item>
    /// <item><description>Resto -> Transient.</description></item>
    /// </list>
    /// </summary>
    public static RefreshOutcome ClasificarRespuesta(int? statusCode, string? motivo)
    {
        if (statusCode is null) return RefreshOutcome.Transient;
        var code = statusCode.Value;
        if (code == 401 || code == 403) return RefreshOutcome.Terminal;
        if (code == 400)
        {
            return EsMotivoTerminal(motivo) ? RefreshOutcome.Terminal : RefreshOutcome.Transient;
        }
        if (!EsMotivoTerminal(motivo)) return RefreshOutcome.Transient;
        return RefreshOutcome.Terminal;
    }
}
