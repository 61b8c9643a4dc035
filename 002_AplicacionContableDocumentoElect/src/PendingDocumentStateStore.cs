/*
 * Persists a map from string keys to UTC timestamps in a text file under the application's state
 * folder, one "key|ticks" line per entry. Load and Save are independent, and Save replaces the
 * whole file with the map it is given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class PendingDocumentStateStore
    {
        private readonly string _filePath;

        public PendingDocumentStateStore()
        {
            // The constructor creates the directory so that Save can write without checking for
            // it.
            string baseDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state");
            Directory.CreateDirectory(baseDir);
            _filePath = Path.Combine(baseDir, "pending-documents.state");
        }

        public IDictionary<string, DateTime> Load()
        {
            Dictionary<string, DateTime> result = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(_filePath))
            {
                return result;
            }

            string[] lines = File.ReadAllLines(_filePath);
            foreach (string rawLine in lines)
            {
                if (string.IsNullOrWhiteSpace(rawLine))
                {
                    continue;
                }

                // A line is dropped when it does not split into exactly two parts, for example a
                // key containing '|', or when its ticks fail to parse. A repeated key keeps its
                // last value.
                string[] parts = rawLine.Split('|');
                if (parts.Length != 2)
                {
                    continue;
                }

                long ticks;
                if (!long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
                {
                    continue;
                }

                result[parts[0]] = new DateTime(ticks, DateTimeKind.Utc);
            }

            return result;
        }

        public void Save(IDictionary<string, DateTime> state)
        {
            // Only Ticks are written, so the DateTimeKind is not kept, and Load marks every value
            // as UTC.
            IEnumerable<string> lines = state
                .OrderBy(item => item.Key, StringComparer.OrdinalIgnoreCase)
                .Select(item => item.Key + "|" + item.Value.Ticks.ToString(CultureInfo.InvariantCulture));

            File.WriteAllLines(_filePath, lines.ToArray());
        }
    }
}
