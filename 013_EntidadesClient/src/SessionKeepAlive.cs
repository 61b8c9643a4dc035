using System;
using System.Threading;
using Timer = System.Threading.Timer;

namespace Entidades.Client;

/// <summary>
/// Mantiene viva una sesión humana sin refrescar por cada request.
/// La app revisa el access token periódicamente y lo renueva preventivamente
/// cuando su vida restante baja del umbral calculado, y bloquea la sesión
/// cuando se supera el tiempo de inactividad local.
/// </summary>
public static class SessionKeepAlive
{
    static readonly object _lock = new();
    static Timer? _timer;
    static int _ejecutando;

    /// <summary>
    /// Periodo de revisión local del access token. No es una llamada por
    /// request: mientras la sesión está sana, el tick no toca red.
    /// </summary>
    public static TimeSpan Periodo { get; set; } = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Minutos de vida restantes a partir de los cuales la app renueva
    /// preventivamente. El umbral real se adapta al largo de vida del
    /// token: nunca mayor a la vida menos un minuto ni menor a un minuto.
    /// </summary>
    public static int RefreshPreventivoMinutos { get; set; } = 12;

    public static double InactividadMinutos { get; set; } = 60;

    /// <summary>
    /// Proveedor de los minutos transcurridos desde la última interacción
    /// del usuario.
    /// </summary>
    public static Func<double>? ObtenerMinutosInactivo { get; set; }

    public static DateTime UltimaRenovacionUtc { get; private set; } = DateTime.MinValue;

    /// <summary>
    /// Aplica el umbral de inactividad publicado por el servidor; los valores
    /// no positivos se ignoran.
    /// </summary>
    public static void AplicarPoliticaDelServidor(int inactividadMinutos)
    {
        if (inactividadMinutos <= 0) return;
        InactividadMinutos = inactividadMinutos;
        ApiClientLog.LogAuthStateTransition("PoliticaInactividad", $"servidor_min={inactividadMinutos}");
    }

    public static void Iniciar()
    {
        lock (_lock)
        {
            if (_timer != null) return;
            _timer = new Timer(Tick, null, Periodo, Periodo);
        }
        ApiClientLog.LogAuthStateTransition("KeepAliveIniciado", $"periodo_s={(int)Periodo.TotalSeconds};preventivo_min={RefreshPreventivoMinutos}");
    }

    public static void Detener()
    {
        Timer? t;
        lock (_lock) { t = _timer; _timer = null; }
        if (t == null) return;
        t.Dispose();
        ApiClientLog.LogAuthStateTransition("KeepAliveDetenido", "cierre");
    }

    /// <summary>
    /// Umbral de vida restante del access token a partir del cual el
    /// keep-alive busca un refresh preventivo.
    /// </summary>
    /// <remarks>
    /// <list type="number">
    /// <item><description>base = vidaTotal - preventivo, nunca menor a 1 min,</description></item>
    /// <item><description>techo = vidaTotal - 1 min, nunca menor a 1 min,</description></item>
    /// <item><description>umbral = Min(base, techo).</description></item>
    /// </list>
    /// Sin vida conocida el umbral es de 3 minutos.
    /// </remarks>
    internal static TimeSpan CalcularUmbral(TimeSpan vidaTotal, int preventivoMinutos)
    {
        // Suelo del umbral: nunca menos de 1 minuto.
        var piso = TimeSpan.FromMinutes(1);
        if (vidaTotal <= TimeSpan.Zero)
        {
            // Sin vida conocida aún: 3 minutos por defecto.
            return TimeSpan.FromMinutes(3);
        }
        // Base preventiva: vidaTotal - preventivo (12 min por default).
        var baseUmbral = vidaTotal - TimeSpan.FromMinutes(Math.Max(0, preventivoMinutos));
        if (baseUmbral < piso) baseUmbral = piso;

        // Techo: no renovar antes de que haya pasado al menos 1 minuto de vida.
        var techo = vidaTotal - piso;
        if (techo < piso) techo = piso;

        // El umbral efectivo es el menor entre la base y el techo.
        return baseUmbral > techo ? techo : baseUmbral;
    }

    private static async void Tick(object? _)
    {
        try
        {
            if (Interlocked.CompareExchange(ref _ejecutando, 1, 0) != 0) return;
            try
            {
                if (!HttpFactory.HasAuthenticationState) return;
                if (HttpFactory.AuthenticationLost) return;

                // Inactividad primero: no depende de red.
                var obtenerMinutosInactivo = ObtenerMinutosInactivo;
                if (obtenerMinutosInactivo != null && obtenerMinutosInactivo() >= InactividadMinutos)
                {
                    ApiClientLog.LogAuthStateTransition("BloqueoPorInactividad", $"umbral_min={InactividadMinutos}");
                    HttpFactory.BloquearPorInactividad("inactividad_local");
                    return;
                }

                // Renovación preventiva según el vencimiento del access JWT.
                var restante = HttpFactory.JwtExpiresAt - DateTime.UtcNow;
                var umbralEfectivo = CalcularUmbral(HttpFactory.JwtVidaTotal, RefreshPreventivoMinutos);
                if (restante > umbralEfectivo) return;

                var outcome = await HttpFactory.TryRefreshJwtDetalladoAsync(null, true).ConfigureAwait(false);
                if (outcome == RefreshOutcome.Renewed)
                {
                    UltimaRenovacionUtc = DateTime.UtcNow;
                    ApiClientLog.LogAuthStateTransition("KeepAliveRenovado", $"restante_s={(int)restante.TotalSeconds}");
                }
            }
            finally
            {
                Interlocked.Exchange(ref _ejecutando, 0);
            }
        }
        catch (Exception ex)
        {
            try { ApiClientLog.LogAuthStateTransition("KeepAliveError", ex.GetType().Name); } catch { }
        }
    }
}
