using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace ZalvaDex.Core;

/// <summary>
/// Exclusion mutua de una operacion sobre un ambito dado, para que un reintento (o dos instancias del
/// mismo comando) no se pisen entre si.
///
/// Mutex DE KERNEL con nombre, no lock de C#: un lock en memoria no excluye a otro proceso.
///
/// Un mutex pertenece al hilo que lo adquirio, asi que la espera, la posesion y la liberacion
/// ocurren en un hilo dedicado, NO en el que pidio adquirirlo. Un mutex abandonado por quien lo
/// sostenia se toma como adquirido.
/// </summary>
public sealed class OperationLock : IDisposable
{
    /// <summary>
    /// Set of mutex names held by this process, guarded by SyncLocal. Without it, a second request
    /// in the same process would wait on a mutex its own process already owns.
    /// </summary>
    private static readonly object SyncLocal = new();
    private static readonly HashSet<string> AdquiridosLocalmente =
        new(StringComparer.Ordinal);

    /// <summary>
    /// The key is the name without its Global\ or Local\ prefix, the same key that TryAdquirir
    /// added.
    /// </summary>
    private readonly string _claveLocal;
    private readonly Thread _duenio;
    private readonly ManualResetEventSlim _liberar;
    /// <summary>
    /// 0 while held, 1 once released. Interlocked makes Dispose run only once.
    /// </summary>
    private int _liberado;

    private OperationLock(string claveLocal, Thread duenio, ManualResetEventSlim liberar)
    {
        _claveLocal = claveLocal;
        _duenio = duenio;
        _liberar = liberar;
    }

    /// <summary>true mientras el bloqueo no se haya liberado.</summary>
    public bool Adquirido => Volatile.Read(ref _liberado) == 0;

    /// <summary>
    /// Nombre EFECTIVAMENTE creado, con su prefijo de espacio ("Global\..." o "Local\...").
    /// </summary>
    public string Nombre { get; private init; }

    /// <summary>
    /// Adquiere el mutex del ambito. La espera ocurre en un hilo propio, acotada por
    /// <paramref name="espera"/>. Devuelve false si otra instancia lo tiene, si no se adquirio a
    /// tiempo o si no se pudo crear; entonces <paramref name="bloqueo"/> queda null.
    /// </summary>
    public static bool TryAdquirir(string ambito, TimeSpan espera, out OperationLock? bloqueo)
    {
        // bloqueo stays null on every path that returns false.
        bloqueo = null;
        string nombre = NombreMutex(ambito);

        // Marca local ANTES de arrancar el hilo: una segunda peticion dentro del mismo proceso falla
        // de inmediato en vez de competir por el mismo mutex.
        lock (SyncLocal)
        {
            // Add returns false if the name is already held in this process, so the call fails at
            // once without waiting.
            if (!AdquiridosLocalmente.Add(nombre)) return false;
        }

        var listo = new ManualResetEventSlim(false);
        var liberar = new ManualResetEventSlim(false);
        bool adquirido = false;
        string? nombreEfectivo = null;
        Thread duenio;
        try
        {
            // Waiting, owning and releasing all happen on this thread, because ReleaseMutex must
            // run on the thread that acquired the mutex.
            duenio = new Thread(() =>
            {
                Mutex? m = null;
                try
                {
                    // nombreEfectivo and adquirido are written on this thread. The caller reads
                    // them only after listo is set.
                    m = Crear(nombre, out nombreEfectivo);
                    try
                    { adquirido = m.WaitOne(espera, exitContext: false); }
                    catch (AbandonedMutexException)
                    { adquirido = true; }   // el que lo sostenia murio sin soltar: igualmente es nuestro
                }
                catch
                { adquirido = false; }
                finally
                { listo.Set(); }

                // If the mutex was not acquired, this thread ends here and never waits on liberar.
                if (!adquirido) { m?.Dispose(); return; }

                // Holds the mutex until Dispose sets liberar.
                liberar.Wait();
                // Errors on release are ignored so that Dispose still runs.
                try { m!.ReleaseMutex(); } catch { }
                m!.Dispose();
            })
            { IsBackground = true, Name = "BradarenUpdater.OperationLock" };
            duenio.Start();

            // Bounded in practice by espera plus the time to create the mutex, because listo is
            // set in the finally block.
            listo.Wait();
        }
        catch
        {
            // Setting liberar also lets the owning thread end if it got as far as acquiring the
            // mutex.
            liberar.Set();              // por si el hilo alcanzo a adquirirlo
            lock (SyncLocal) AdquiridosLocalmente.Remove(nombre);
            return false;
        }
        finally
        { listo.Dispose(); }

        // A failed attempt removes the local mark, so a later retry can try again.
        if (!adquirido)
        {
            duenio.Join();              // el hilo ya termino por si mismo
            liberar.Dispose();
            lock (SyncLocal) AdquiridosLocalmente.Remove(nombre);
            return false;
        }

        // nombreEfectivo is set whenever adquirido is true, because Crear returned successfully.
        bloqueo = new OperationLock(nombre, duenio, liberar) { Nombre = nombreEfectivo! };
        return true;
    }

    /// <summary>
    /// Crea el mutex con control total para SYSTEM y BUILTIN\Administradores. Se intenta primero el
    /// espacio "Global\" y, si falla, "Local\".
    /// </summary>
    private static Mutex Crear(string nombre, out string? nombreEfectivo)
    {
        // Only SYSTEM and Administrators get access, so other accounts cannot open the mutex or
        // hold it to block updates.
        var seguridad = new MutexSecurity();
        seguridad.AddAccessRule(new MutexAccessRule(
            new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
            MutexRights.FullControl, AccessControlType.Allow));
        seguridad.AddAccessRule(new MutexAccessRule(
            new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
            MutexRights.FullControl, AccessControlType.Allow));

        // Creating under Global\ can fail. Access denied means the mutex already exists and is
        // held by another instance, so that error is not retried under Local\. The Local\ namespace
        // only excludes processes in the same session.
        try
        {
            nombreEfectivo = "Global\\" + nombre;
            return MutexAcl.Create(false, nombreEfectivo, out _, seguridad);
        }
        catch (UnauthorizedAccessException)
        {
            throw;
        }
        catch (Exception)
        {
            nombreEfectivo = "Local\\" + nombre;
            return MutexAcl.Create(false, nombreEfectivo, out _, seguridad);
        }
    }

    /// <summary>
    /// The scope is lowercased before hashing, so scopes that differ only in case share one lock. A
    /// null scope hashes like an empty one.
    /// </summary>
    private static string NombreMutex(string ambito)
    {
        // Hash del ambito: puede traer caracteres que el nombre de un mutex no acepta bien.
        byte[] hash = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes((ambito ?? "").ToLowerInvariant()));
        // The first 8 bytes of the hash give 16 hexadecimal characters. For example, the name
        // looks like "BradarenUpdater.Apply." followed by 16 uppercase hex characters.
        return "BradarenUpdater.Apply." + Convert.ToHexString(hash, 0, 8);
    }

    public void Dispose()
    {
        // A second call to Dispose does nothing.
        if (Interlocked.Exchange(ref _liberado, 1) != 0) return;
        try
        {
            _liberar.Set();
            // Waits up to 10 seconds for the owning thread to release the mutex. If it takes
            // longer, the method returns anyway.
            _duenio.Join(TimeSpan.FromSeconds(10));
        }
        catch { }
        finally
        {
            // Igualmente en ruta de error: dejar la marca local colgada impediria a este proceso
            // cualquier adquisicion posterior.
            lock (SyncLocal) AdquiridosLocalmente.Remove(_claveLocal);
        }
    }
}
