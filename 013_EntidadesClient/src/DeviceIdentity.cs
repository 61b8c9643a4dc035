/*
 * Gives the process a stable device identifier, read from or created in a file under local
 * application data, computed once and cached. Any file error yields an unsaved random id instead.
 */
using System;
using System.IO;

namespace Entidades.Client
{
    public static class DeviceIdentity
    {
        private static readonly Lazy<string> Value = new Lazy<string>(LoadOrCreate, true);

        public static string Current => Value.Value;

        private static string LoadOrCreate()
        {
            try
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradaren");
                var path = Path.Combine(dir, "device.id");
                if (File.Exists(path))
                {
                    var existing = (File.ReadAllText(path) ?? "").Trim();
                    // A written id is 36 characters ("win-" plus 32 hex digits), inside this
                    // window; shorter or longer file contents are replaced.
                    if (existing.Length >= 8 && existing.Length <= 128) return existing;
                }
                Directory.CreateDirectory(dir);
                var id = "win-" + Guid.NewGuid().ToString("N");
                File.WriteAllText(path, id);
                return id;
            }
            catch
            {
                return "win-volatile-" + Guid.NewGuid().ToString("N");
            }
        }
    }
}
