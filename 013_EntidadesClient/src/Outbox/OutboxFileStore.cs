/*
 * Keeps the offline outbox as one JSON Lines file: Append adds one serialized item per line, and
 * LoadAll parses the lines back. LoadAll skips blank or unparsable lines. Rewrite replaces the
 * whole file through a temp file. CompactOldSent reads everything, drops old sent items and
 * rewrites the rest. A static lock is shared by all instances, and Monitor lets the same thread
 * re-enter it, which CompactOldSent relies on when it calls LoadAll and Rewrite while already
 * holding the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Entidades.Client.Outbox
{
    /// <summary>
    /// Persistencia simple del outbox en un archivo JSON Lines.
    /// </summary>
    public class OutboxFileStore
    {
        static readonly object _lock = new object();
        static readonly JsonSerializerOptions _jsonOpts = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            WriteIndented        = false
        };

        readonly string _path;

        public OutboxFileStore() : this(GetDefaultPath())
        {
        }

        public OutboxFileStore(string path)
        {
            // Null is rejected, but any other path is accepted as is. A path without a folder part
            // skips the directory creation.
            _path = path ?? throw new ArgumentNullException(nameof(path));
            EnsureDirectory();
        }

        public string FilePath => _path;

        public static string GetDefaultPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Bradaren", "Outbox", "cobros.jsonl");
        }

        void EnsureDirectory()
        {
            string folder = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        /// <summary>Agrega un item al archivo.</summary>
        public void Append(OutboxItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            string json = JsonSerializer.Serialize(item, _jsonOpts);
            lock (_lock)
            {
                // Append mode creates the file when it is missing. FileShare.None blocks other
                // processes from opening it while the line is written.
                using (var fs = new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.None))
                using (var sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.WriteLine(json);
                }
            }
        }

        /// <summary>Lee todos los items del archivo. Devuelve lista vacía si no existe.</summary>
        public List<OutboxItem> LoadAll()
        {
            var list = new List<OutboxItem>();
            lock (_lock)
            {
                // A missing file reads as an empty list, not as an error.
                if (!File.Exists(_path)) return list;

                using (var fs = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var sr = new StreamReader(fs, Encoding.UTF8))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (string.IsNullOrWhiteSpace(line)) continue;
                        try
                        {
                            // Each line is parsed on its own, so one corrupt line loses only that
                            // item. Lines that deserialize to null are dropped too.
                            var item = JsonSerializer.Deserialize<OutboxItem>(line, _jsonOpts);
                            if (item != null) list.Add(item);
                        }
                        catch
                        {
                            // Línea corrupta: la saltamos
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>Reescribe todo el archivo con los items dados.</summary>
        public void Rewrite(IEnumerable<OutboxItem> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            // The temp path is fixed, and FileMode.Create overwrites any temp file left by an
            // earlier failed rewrite.
            string tempPath = _path + ".tmp";
            lock (_lock)
            {
                using (var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    foreach (var item in items)
                    {
                        string json = JsonSerializer.Serialize(item, _jsonOpts);
                        sw.WriteLine(json);
                    }
                }

                // Replace swaps the temp file into place when the target exists. Move is needed
                // for a first write, because Replace requires an existing destination.
                if (File.Exists(_path)) File.Replace(tempPath, _path, null);
                else File.Move(tempPath, _path);
            }
        }

        /// <summary>Quita items con status "Sent" más viejos que el threshold (default 30d).</summary>
        public int CompactOldSent(TimeSpan? olderThan = null)
        {
            TimeSpan threshold = olderThan ?? TimeSpan.FromDays(30);
            DateTime cutoff = DateTime.UtcNow.Subtract(threshold);

            lock (_lock)
            {
                var items     = LoadAll();
                int before    = items.Count;
                var kept      = new List<OutboxItem>();
                foreach (var item in items)
                {
                    // Only Status exactly "Sent", compared case-sensitively, with a SentAt older
                    // than the cutoff is removed. Example: with the default 30 days, an item sent
                    // 45 days ago goes and one sent 10 days ago stays.
                    bool isOldSent = item.Status == "Sent" && item.SentAt.HasValue && item.SentAt.Value < cutoff;
                    if (!isOldSent) kept.Add(item);
                }
                int removed = before - kept.Count;
                // The file is rewritten only when something was removed, so a pass that removes
                // nothing writes nothing.
                if (removed > 0) Rewrite(kept);
                return removed;
            }
        }
    }
}
