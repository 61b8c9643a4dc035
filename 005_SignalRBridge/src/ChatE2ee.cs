/*
 * Keeps one process-wide key store. It holds one device key pair per sender, cached in memory and
 * persisted through IChatDeviceKeyStore. It also holds room keys per sender and conversation,
 * indexed by version. Loading, creating and regenerating devices all pass through a single async
 * gate, so only one of them runs at a time. A plain lock guards both dictionaries for short,
 * synchronous reads and writes and is never held across an await. A static counter records
 * decryption failures.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SignalRBridge;

/// <summary>
/// Persisted form of a device. Only the PKCS#8 private key is stored, and Desde rebuilds the public
/// key from it.
/// </summary>
public sealed class ChatDeviceKeyRecord
{
    public string DeviceId { get; set; }
    public byte[] Pkcs8 { get; set; }
    public string Huella { get; set; }
    public DateTime CreadoUtc { get; set; }
}

/// <summary>
/// Setters are internal, and Pkcs8 is entirely internal, so code outside the assembly cannot read
/// the private key.
/// </summary>
public sealed class ChatE2eeDispositivo
{
    public string RemitenteId { get; internal set; }
    public string DeviceId { get; internal set; }
    internal byte[] Pkcs8 { get; set; }
    public byte[] Spki { get; internal set; }
    public string SpkiBase64 { get; internal set; }
    public string Huella { get; internal set; }
}

public sealed class ChatE2eeLlavero
{
    public static readonly ChatE2eeLlavero Proceso = new ChatE2eeLlavero();
    private readonly object Sync = new object();
    /// <summary>
    /// One gate serves all senders, so concurrent loads for different senders also wait on each
    /// other.
    /// </summary>
    private readonly SemaphoreSlim GateDispositivo = new SemaphoreSlim(1, 1);
    private readonly Dictionary<string, ChatE2eeDispositivo> Dispositivos = new Dictionary<string, ChatE2eeDispositivo>(StringComparer.Ordinal);
    /// <summary>
    /// The key is the sender and conversation joined by ClaveConv. The inner SortedDictionary keeps
    /// versions in ascending order.
    /// </summary>
    private readonly Dictionary<string, SortedDictionary<int, byte[]>> Claves = new Dictionary<string, SortedDictionary<int, byte[]>>(StringComparer.Ordinal);
    /// <summary>
    /// Written only through Interlocked and read through Volatile, so counts from many threads are
    /// not lost.
    /// </summary>
    private static int _fallosDescifrado;
    public static int FallosDescifrado => Volatile.Read(ref _fallosDescifrado);
    internal static void ContarFallo() => Interlocked.Increment(ref _fallosDescifrado);

    /// <summary>
    /// Produces "windows-" followed by 32 hex digits, since the "N" format has no dashes.
    /// </summary>
    public static string NuevoDeviceId() => "windows-" + Guid.NewGuid().ToString("N");

    /// <summary>
    /// Throws on a blank remitenteId or a null store before taking the gate. If the store has no
    /// valid record, it generates a new device and saves it with flag true. If that save returns
    /// false, it reloads and adopts a valid record found there, or else saves its own record again
    /// with flag false. The result is cached.
    /// </summary>
    public async Task<ChatE2eeDispositivo> CargarOCrearAsync(string remitenteId, IChatDeviceKeyStore almacen)
    {
        if (string.IsNullOrWhiteSpace(remitenteId)) throw new ArgumentException("remitenteId vacio.", "remitenteId");
        if (almacen == null) throw new ArgumentNullException("almacen");
        await GateDispositivo.WaitAsync().ConfigureAwait(false);
        try
        {
            // This check runs inside the gate, so a caller that waited behind another gets the
            // device that caller just cached instead of generating a second one.
            lock (Sync) { if (Dispositivos.TryGetValue(remitenteId, out var cacheado)) return cacheado; }
            ChatE2eeDispositivo dispositivo = Desde(remitenteId, almacen.Cargar(remitenteId));
            if (dispositivo == null)
            {
                dispositivo = Nuevo(remitenteId);
                if (!almacen.Guardar(remitenteId, Registro(dispositivo), true))
                {
                    ChatE2eeDispositivo otro = Desde(remitenteId, almacen.Cargar(remitenteId));
                    if (otro != null) dispositivo = otro;
                    else almacen.Guardar(remitenteId, Registro(dispositivo), false);
                }
            }
            lock (Sync) Dispositivos[remitenteId] = dispositivo;
            return dispositivo;
        }
        finally { GateDispositivo.Release(); }
    }

    /// <summary>
    /// If the cached device's DeviceId already differs from deviceIdViejo, another call has already
    /// regenerated it, and that device is returned. Otherwise it makes a new pair and saves it with
    /// flag false, ignoring the store's result.
    /// </summary>
    public async Task<ChatE2eeDispositivo> RegenerarAsync(string remitenteId, IChatDeviceKeyStore almacen, string deviceIdViejo)
    {
        await GateDispositivo.WaitAsync().ConfigureAwait(false);
        try
        {
            lock (Sync) { if (Dispositivos.TryGetValue(remitenteId, out var actual) && !string.Equals(actual.DeviceId, deviceIdViejo, StringComparison.Ordinal)) return actual; }
            ChatE2eeDispositivo dispositivo = Nuevo(remitenteId);
            almacen.Guardar(remitenteId, Registro(dispositivo), false);
            lock (Sync) Dispositivos[remitenteId] = dispositivo;
            return dispositivo;
        }
        finally { GateDispositivo.Release(); }
    }

    private static ChatE2eeDispositivo Nuevo(string remitenteId)
    {
        ChatE2eeParClaves par = ChatE2eeEngine.GenerarPar();
        return new ChatE2eeDispositivo
        {
            RemitenteId = remitenteId,
            DeviceId = NuevoDeviceId(),
            Pkcs8 = par.Pkcs8,
            Spki = par.Spki,
            SpkiBase64 = Convert.ToBase64String(par.Spki),
            Huella = par.Huella
        };
    }

    /// <summary>
    /// Returns null for a missing record or key, an invalid DeviceId, an id starting with
    /// "custodia", or a stored Huella that differs from the one recomputed. An empty stored Huella
    /// skips that comparison. A ChatE2eeException also yields null, which makes CargarOCrearAsync
    /// generate a new device.
    /// </summary>
    private static ChatE2eeDispositivo Desde(string remitenteId, ChatDeviceKeyRecord r)
    {
        if (r == null || r.Pkcs8 == null || !ChatE2eeEngine.DeviceIdEsValido(r.DeviceId) || r.DeviceId.StartsWith("custodia", StringComparison.OrdinalIgnoreCase)) return null;
        try { byte[] spki = ChatE2eeEngine.SpkiDesdePkcs8(r.Pkcs8); string huella = ChatE2eeEngine.Huella(spki); if (!string.IsNullOrEmpty(r.Huella) && !string.Equals(huella, r.Huella, StringComparison.Ordinal)) return null; return new ChatE2eeDispositivo { RemitenteId = remitenteId, DeviceId = r.DeviceId, Pkcs8 = r.Pkcs8, Spki = spki, SpkiBase64 = Convert.ToBase64String(spki), Huella = huella }; }
        catch (ChatE2eeException) { return null; }
    }

    /// <summary>
    /// CreadoUtc is stamped when the record is built for saving, not when the key pair was
    /// generated.
    /// </summary>
    private static ChatDeviceKeyRecord Registro(ChatE2eeDispositivo d) => new ChatDeviceKeyRecord { DeviceId = d.DeviceId, Pkcs8 = d.Pkcs8, Huella = d.Huella, CreadoUtc = DateTime.UtcNow };

    /// <summary>
    /// For example, sender "ana" and conversation "c1" give the key "ana|c1".
    /// </summary>
    private static string ClaveConv(string remitenteId, string convId) => remitenteId + "|" + convId;

    /// <summary>
    /// Returns null when either the conversation or the version is unknown.
    /// </summary>
    internal byte[] Rk(string remitenteId, string convId, int version)
    {
        lock (Sync) { return Claves.TryGetValue(ClaveConv(remitenteId, convId), out var versiones) && versiones.TryGetValue(version, out var rk) ? rk : null; }
    }

    /// <summary>
    /// The first key stored for a version wins. A later, different key for the same version is
    /// silently ignored.
    /// </summary>
    internal void GuardarRk(string remitenteId, string convId, int version, byte[] rk)
    {
        lock (Sync)
        {
            string clave = ClaveConv(remitenteId, convId);
            if (!Claves.TryGetValue(clave, out SortedDictionary<int, byte[]> versiones)) { versiones = new SortedDictionary<int, byte[]>(); Claves[clave] = versiones; }
            if (!versiones.ContainsKey(version)) versiones[version] = rk;
        }
    }

    /// <summary>
    /// Returns a new list in ascending version order, or an empty list when none are stored. The
    /// byte arrays in it are the same instances held in the cache.
    /// </summary>
    internal List<KeyValuePair<int, byte[]>> Versiones(string remitenteId, string convId)
    {
        lock (Sync) return Claves.TryGetValue(ClaveConv(remitenteId, convId), out var versiones) ? versiones.ToList() : new List<KeyValuePair<int, byte[]>>();
    }
}
