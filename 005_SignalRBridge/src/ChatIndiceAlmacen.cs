/*
 * Keeps the index's conversations in one of two stores. The memory store holds each conversation
 * as JSON bytes in a dictionary. The file store writes each conversation as JSON, passed through
 * the protector, to one .bin file per conversation. That file is named by
 * ChatAlmacenLocal.Sha256Hex of the lowercased conv id. Each public method of either store runs
 * under that instance's lock, so loads, saves and deletes on one instance never overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SignalRBridge
{
    /// <summary>Almacen en memoria: pruebas, sin persistencia real.</summary>
    public sealed class ChatIndiceAlmacenMemoria : IChatIndiceAlmacen
    {
        /// <summary>
        /// Keys ignore case, so ids that differ only in case share one entry. Values are serialized
        /// bytes, so later changes to a saved object do not reach the store.
        /// </summary>
        private readonly Dictionary<string, byte[]> _datos =
            new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<ChatIndiceConversacion> CargarTodas()
        {
            lock (_datos)
                return _datos.Values.Select(b => JsonSerializer
                    .Deserialize<ChatIndiceConversacion>(b)).ToList();
        }

        public void Guardar(ChatIndiceConversacion c)
        {
            lock (_datos) _datos[c.ConvId] = JsonSerializer.SerializeToUtf8Bytes(c);
        }

        public void Borrar(string convId)
        {
            // A null id is turned into an empty key so that Remove gets a non-null argument.
            lock (_datos) _datos.Remove(convId ?? string.Empty);
        }

        public void BorrarTodo() { lock (_datos) _datos.Clear(); }

        /// <summary>
        /// The memory store always reports zero bytes, whatever it holds.
        /// </summary>
        public long TamanoBytes() { return 0; }
    }

    /// <summary>Almacen por archivos protegidos en un directorio: escritura atomica y
    /// una entrada que no se puede leer se descarta sin impedir abrir el chat
    /// (SPEC 3.2 y 15).</summary>
    public sealed class ChatIndiceAlmacenArchivos : IChatIndiceAlmacen
    {
        private readonly string _directorio;
        private readonly IChatProtectorLocal _protector;
        private readonly object _sync = new object();

        public ChatIndiceAlmacenArchivos(string directorio, IChatProtectorLocal protector)
        {
            if (string.IsNullOrWhiteSpace(directorio))
                throw new ArgumentException("Directorio vacio.", nameof(directorio));
            _directorio = directorio;
            _protector = protector ?? throw new ArgumentNullException(nameof(protector));
        }

        public string Directorio { get { return _directorio; } }

        /// <summary>Conversaciones descartadas en la ultima carga por no poder leerse.</summary>
        public int Ilegibles { get; private set; }

        private string Ruta(string convId)
        {
            // Lowercasing before hashing makes the file name ignore case, like the memory store's
            // keys: "Ab" and "ab" map to the same file.
            return Path.Combine(_directorio,
                ChatAlmacenLocal.Sha256Hex((convId ?? string.Empty).ToLowerInvariant()) + ".bin");
        }

        public IEnumerable<ChatIndiceConversacion> CargarTodas()
        {
            var resultado = new List<ChatIndiceConversacion>();
            lock (_sync)
            {
                // Reset on each load, so the count covers only the latest call.
                Ilegibles = 0;
                // A missing directory yields an empty list instead of an exception.
                if (!Directory.Exists(_directorio)) return resultado;
                foreach (string archivo in Directory.GetFiles(_directorio, "*.bin"))
                {
                    // A failure in reading, Desproteger, parsing or the name check is caught
                    // below. The file is counted as unreadable and deleted, so later loads do not
                    // meet it again.
                    try
                    {
                        byte[] cifrado = File.ReadAllBytes(archivo);
                        byte[] claro = _protector.Desproteger(cifrado);
                        ChatIndiceConversacion c = JsonSerializer
                            .Deserialize<ChatIndiceConversacion>(claro);
                        // The file's path must equal the path rebuilt from the ConvId inside it. A
                        // renamed file, or one holding another conversation, is treated as
                        // unreadable.
                        if (c == null || !string.Equals(archivo, Ruta(c.ConvId),
                                                        StringComparison.OrdinalIgnoreCase))
                            throw new InvalidDataException();
                        resultado.Add(c);
                    }
                    catch (Exception) { Ilegibles++; ChatAlmacenLocal.BorrarSilencioso(archivo); }
                }
            }
            return resultado;
        }

        public void Guardar(ChatIndiceConversacion c)
        {
            // Saving a null conversation or one without an id does nothing, and no file is
            // written.
            if (c == null || string.IsNullOrWhiteSpace(c.ConvId)) return;
            // Serializing and protecting happen outside the lock; only the file write is
            // serialized.
            byte[] json = JsonSerializer.SerializeToUtf8Bytes(c);
            byte[] cifrado = _protector.Proteger(json);
            lock (_sync) ChatAlmacenLocal.EscribirAtomico(Ruta(c.ConvId), cifrado);
        }

        public void Borrar(string convId)
        {
            lock (_sync) ChatAlmacenLocal.BorrarSilencioso(Ruta(convId));
        }

        public void BorrarTodo()
        {
            lock (_sync)
            {
                if (!Directory.Exists(_directorio)) return;
                foreach (string a in Directory.GetFiles(_directorio, "*.bin"))
                    ChatAlmacenLocal.BorrarSilencioso(a);
            }
        }

        public long TamanoBytes()
        {
            lock (_sync)
            {
                if (!Directory.Exists(_directorio)) return 0L;
                // Only .bin files are summed, so any other file in the directory is left out of
                // the size.
                return Directory.GetFiles(_directorio, "*.bin").Sum(r => new FileInfo(r).Length);
            }
        }
    }
}
