using System;
using System.Collections.Generic;

namespace ZalvaDex.Core;

/// <summary>
/// Todo lo que el evaluador necesita saber sobre la situacion actual, ya reducido a
/// hechos simples. Separar esto del estado interno es lo que deja probarlo sin
/// registro, sin consola y sin actualizador de verdad.
/// </summary>
public sealed class EntradaAtraso
{
    /// <summary>Instante de referencia. El llamador pone <c>DateTime.UtcNow</c>; una
    /// prueba pone el que quiera para simular dias y semanas sin esperar nada.</summary>
    public DateTime AhoraUtc { get; init; }

    /// <summary>Version instalada en este equipo.</summary>
    public string? VersionLocal { get; init; }

    /// <summary>Si el feed se pudo leer en esta revision.</summary>
    public bool FeedLeido { get; init; }

    /// <summary>Si el feed paso la validacion de firma.</summary>
    public bool FeedAutentico { get; init; }

    /// <summary>Version que anuncia el feed en esta revision.</summary>
    public string? VersionFeed { get; init; }

    /// <summary>
    /// These sets are looked up with exact versionFeed strings. Their comparer decides whether case
    /// matters; the default HashSet is case-sensitive.
    /// </summary>
    public ISet<string> Fallidas { get; init; } = new HashSet<string>();
    public ISet<string> Retiradas { get; init; } = new HashSet<string>();
    public ISet<string> Revertidas { get; init; } = new HashSet<string>();

    /// <summary>Si el feed ordena revertir lo ultimo. Mientras esa orden siga
    /// vigente no se espera ninguna otra instalacion.</summary>
    public bool OrdenRevertirVigente { get; init; }

    /// <summary>Si hay una actualizacion incompleta esperando a alguien.</summary>
    public bool RequiereIntervencion { get; init; }

    /// <summary>Codigo con el que termino la ultima revision. Permite distinguir un
    /// downgrade sin parsear mensajes.</summary>
    public string? CodigoRevision { get; init; }

    /// <summary>La ultima revision tuvo algo que hacer en este equipo.</summary>
    public bool RevisionConNovedad { get; init; }

    /// <summary>La ultima revision cayo en error.</summary>
    public bool RevisionFallo { get; init; }

    /// <summary>La app estaba abierta durante la ultima revision.</summary>
    public bool AppAbierta { get; init; }
}

/// <summary>
/// Decide si un equipo esta atrasado y desde cuando, a partir del estado persistido
/// y sin lanzar nada.
///
/// <list type="bullet">
///   <item><b><c>REQUIERE_INTERVENCION</c></b> y <b><c>VERSION_FALLIDA</c></b> se marcan
///   en el acto.</item>
///   <item><b><c>FEED_NO_AUTENTICO</c></b> se marca cuando la firma del feed sigue sin
///   validar durante <see cref="PlazoFeedNoAutentico"/>.</item>
///   <item><b><c>DESCARGA_O_VALIDACION</c></b> exige al menos
///   <see cref="FallosSeguidosMinimos"/> fallos seguidos durante <see cref="PlazoFallos"/>.</item>
///   <item><b><c>SIN_AVANCE</c></b> exige que la version lleve <see cref="PlazoSinAvance"/>
///   vista por este equipo y que la app haya estado cerrada con ella pendiente.</item>
/// </list>
///
/// <para>No marca atraso un equipo al dia, una version retirada o revertida, una orden
/// de reversion vigente ni un downgrade; en esos casos el seguimiento se reinicia.</para>
/// </summary>
public static class EvaluadorAtraso
{
    public const string VersionFallida = "VERSION_FALLIDA";
    public const string RequiereIntervencion = "REQUIERE_INTERVENCION";
    public const string DescargaOValidacion = "DESCARGA_O_VALIDACION";
    public const string FeedNoAutentico = "FEED_NO_AUTENTICO";
    public const string SinAvance = "SIN_AVANCE";

    public static readonly TimeSpan PlazoFallos = TimeSpan.FromHours(24);
    public static readonly TimeSpan PlazoFeedNoAutentico = TimeSpan.FromHours(24);
    public static readonly TimeSpan PlazoSinAvance = TimeSpan.FromHours(72);

    /// <summary>Separacion minima entre dos eventos de atraso emitidos.</summary>
    public static readonly TimeSpan IntervaloEvento = TimeSpan.FromHours(24);

    /// <summary>Fallos seguidos necesarios para marcar <c>DESCARGA_O_VALIDACION</c>.</summary>
    public const int FallosSeguidosMinimos = 3;

    /// <summary>
    /// Mutates estado in place and returns true only when an atraso event should be emitted now.
    /// Estado must be persisted by the caller between runs for the clocks to work.
    /// </summary>
    public static bool Evaluar(UpdateStatusSnapshot estado, EntradaAtraso entrada, Func<string, string, bool> esMasNueva)
    {
        var ahora = entrada.AhoraUtc;

        // Lo que no se arregla solo se marca y se deja.
        if (entrada.RequiereIntervencion)
        {
            Marcar(estado, RequiereIntervencion, ahora,
                "Una actualizacion quedo incompleta y el equipo necesita revision tecnica.");
            return DebeEmitir(estado, ahora);
        }

        // Sin lectura de feed no hay nada con que comparar ni nada que contar.
        if (!entrada.FeedLeido) return false;

        // Un feed cuya firma no valida solo marca atraso si sigue asi durante el plazo.
        if (!entrada.FeedAutentico)
        {
            // The clock starts at the first failed validation and is cleared just below by any
            // authentic read. Failure at hours 0 and 25 therefore marks on the second run.
            estado.FeedNoAutenticoDesdeUtc ??= ahora;
            if (ahora - estado.FeedNoAutenticoDesdeUtc.Value >= PlazoFeedNoAutentico)
            {
                // Forgetting the seen version means a later authentic feed restarts the SIN_AVANCE
                // clock from zero.
                estado.VersionFeed = null;
                Marcar(estado, FeedNoAutentico, ahora,
                    "No se pueden comprobar las actualizaciones: la informacion del servidor " +
                    "no pasa la verificacion de seguridad.");
                return DebeEmitir(estado, ahora);
            }
            // Before the 24 h window has passed, any earlier mark is cleared.
            Limpiar(estado);
            return false;
        }
        estado.FeedNoAutenticoDesdeUtc = null;

        var versionFeed = entrada.VersionFeed?.Trim();

        // Nada que instalar: sin version, no mas nueva, revertida, retirada, orden de
        // reversion vigente o downgrade. Mantener el producto actual no es un atasco.
        if (string.IsNullOrEmpty(versionFeed)
            || !esMasNueva(entrada.VersionLocal, versionFeed)
            || entrada.Revertidas.Contains(versionFeed)
            || entrada.Retiradas.Contains(versionFeed)
            || entrada.OrdenRevertirVigente
            || string.Equals(entrada.CodigoRevision, UpdateErrorCodes.Downgrade, StringComparison.Ordinal))
        {
            // Each of these conditions also wipes the failure count and the pending-close flag.
            estado.VersionFeed = versionFeed;
            ReiniciarSeguimiento(estado, ahora);
            Limpiar(estado);
            return false;
        }

        // Recien ahora esa version es algo que este equipo ha visto. Si cambia de una
        // revision a otra, el reloj arranca de cero.
        if (!string.Equals(estado.VersionFeed?.Trim(), versionFeed, StringComparison.OrdinalIgnoreCase)
            || estado.VersionFeedVistaDesdeUtc == null)
        {
            estado.VersionFeed = versionFeed;
            ReiniciarSeguimiento(estado, ahora);
        }

        // La app estuvo cerrada con la version pendiente.
        if (!entrada.AppAbierta) estado.HuboCierreConVersionPendiente = true;

        // A failed run counts even if it also had news. Only a non-failed run with news resets the
        // count; a quiet run leaves it as it is.
        if (entrada.RevisionFallo)
        {
            estado.FallosSeguidosVersionFeed++;
            estado.PrimerFalloVersionFeedUtc ??= ahora;
        }
        else if (entrada.RevisionConNovedad)
        {
            // Una revision productiva reinicia la cuenta de fallos.
            estado.FallosSeguidosVersionFeed = 0;
            estado.PrimerFalloVersionFeedUtc = null;
        }

        // The checks have a priority order. VERSION_FALLIDA wins over DESCARGA_O_VALIDACION, which
        // wins over SIN_AVANCE. Marcar only overwrites the reason and keeps AtrasadoDesdeUtc.
        if (entrada.Fallidas.Contains(versionFeed))
        {
            Marcar(estado, VersionFallida, ahora,
                $"La instalacion de la version {versionFeed} fallo y se deshizo; " +
                "este equipo no la volvera a intentar solo.");
        }
        else if (
            (estado.FallosSeguidosVersionFeed >= FallosSeguidosMinimos
                && estado.PrimerFalloVersionFeedUtc is { } inicio
                && ahora - inicio >= PlazoFallos))
        {
            Marcar(estado, DescargaOValidacion, ahora,
                $"La version {versionFeed} no se pudo descargar o comprobar desde hace mas de un dia.");
        }
        else if (
            estado.HuboCierreConVersionPendiente
            && ahora - (estado.VersionFeedVistaDesdeUtc ?? ahora) >= PlazoSinAvance)
        {
            Marcar(estado, SinAvance, ahora,
                $"La version {versionFeed} esta publicada desde hace mas de 3 dias y no se ha podido instalar.");
        }
        else
        {
            Limpiar(estado);
            return false;
        }

        return DebeEmitir(estado, ahora);
    }

    private static void ReiniciarSeguimiento(UpdateStatusSnapshot estado, DateTime ahora)
    {
        estado.VersionFeedVistaDesdeUtc = ahora;
        estado.FallosSeguidosVersionFeed = 0;
        estado.PrimerFalloVersionFeedUtc = null;
        estado.HuboCierreConVersionPendiente = false;
    }

    private static void Marcar(UpdateStatusSnapshot estado, string motivo, DateTime ahora, string texto)
    {
        // AtrasadoDesdeUtc keeps the first mark's time across changes of reason. Only Limpiar
        // resets it.
        if (!estado.Atrasado) estado.AtrasadoDesdeUtc = ahora;
        estado.Atrasado = true;
        estado.MotivoAtraso = motivo;
        estado.MotivoAtrasoTexto = texto;
    }

    private static void Limpiar(UpdateStatusSnapshot estado)
    {
        estado.Atrasado = false;
        estado.AtrasadoDesdeUtc = null;
        estado.MotivoAtraso = null;
        estado.MotivoAtrasoTexto = null;
    }

    /// <summary>Emite como mucho un evento de atraso cada <see cref="IntervaloEvento"/>.
    /// Limpiar no pasa por aqui: cuando el equipo se pone al dia se aplica en el acto.</summary>
    private static bool DebeEmitir(UpdateStatusSnapshot estado, DateTime ahora)
    {
        // The throttle is shared across all reasons. A new reason within 24 h of the last event
        // still returns false.
        if (estado.UltimoEventoAtrasoUtc is { } ultimo && ahora - ultimo < IntervaloEvento)
            return false;
        estado.UltimoEventoAtrasoUtc = ahora;
        return true;
    }
}
