/*
 * Reports whether a path names an existing .pdf file of at least 10 bytes whose first five bytes
 * are "%PDF-", returning false instead of throwing on any failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace AplicacionContable.DocumentoElectronicoWorker {
    public class VerificacionesPDF {
        public bool PdfOk(string p) {
            if (string.IsNullOrWhiteSpace(p)) return false;

            try {
                if (!File.Exists(p)) return false;
                if (!p.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) return false;

                FileInfo fi = new FileInfo(p);
                if (fi.Length < 10) return false;

                byte[] cabecera = new byte[5];

                // ReadWrite sharing lets the header be read while another process holds the file
                // open for writing.
                using (FileStream fs = new FileStream(
                    p,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite))
                {
                    // A short read returns false before any comparison.
                    if (fs.Read(cabecera, 0, cabecera.Length) != cabecera.Length) return false;
                }

                byte[] firmaPdf = Encoding.ASCII.GetBytes("%PDF-");
                return cabecera.SequenceEqual(firmaPdf);
            }
            catch {
                return false;
            }
        }
    }
}
