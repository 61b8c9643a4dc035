using System;
using System.IO;

namespace SignalRBridge
{
    /// <summary>
    /// Reconoce el tipo real de una imagen (PNG o JPEG) leyendo solo su cabecera.
    /// </summary>
    public static class ChatImagenCabecera
    {
        /// <summary>Tope de píxeles aceptado para una miniatura (vista previa, no original).</summary>
        public const long MaxPixeles = 40_000_000L;
        public const int CategoriaImagen = 2;

        /// <summary>¿La categoría y el tipo declarado identifican una imagen (PNG/JPEG)?</summary>
        public static bool EsImagen(ChatAttachment adjunto)
        {
            if (adjunto == null || adjunto.Category != CategoriaImagen) return false;
            var ct = (adjunto.ContentType ?? string.Empty).Trim();
            if (ct.Length == 0)
            {
                // Sin tipo declarado: se acepta la extensión.
                var ext = Path.GetExtension(adjunto.FileName ?? string.Empty);
                return ext.Equals(".png", StringComparison.OrdinalIgnoreCase)
                    || ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
                    || ext.Equals(".jpeg", StringComparison.OrdinalIgnoreCase);
            }
            return ct.Equals("image/png", StringComparison.OrdinalIgnoreCase)
                || ct.Equals("image/jpeg", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lee ancho y alto de una cabecera PNG o JPEG. Devuelve false si el formato no es
        /// reconocible.
        /// </summary>
        public static bool TryLeerDimensiones(byte[] datos, out int ancho, out int alto)
        {
            ancho = 0; alto = 0;
            if (datos == null || datos.Length < 24) return false;
            // PNG: firma + bloque IHDR (ancho y alto en los bytes 16..23, big-endian).
            if (datos[0] == 0x89 && datos[1] == 0x50 && datos[2] == 0x4E && datos[3] == 0x47
                && datos[12] == 0x49 && datos[13] == 0x48 && datos[14] == 0x44 && datos[15] == 0x52)
            {
                long w = LeerU32Be(datos, 16);
                long h = LeerU32Be(datos, 20);
                if (w <= 0 || h <= 0 || w > int.MaxValue || h > int.MaxValue) return false;
                ancho = (int)w; alto = (int)h;
                return true;
            }
            // JPEG: recorrido de segmentos hasta el primer marcador SOF (cabecera frame).
            if (datos[0] == 0xFF && datos[1] == 0xD8)
            {
                int pos = 2;
                while (pos + 9 < datos.Length)
                {
                    if (datos[pos] != 0xFF) { pos++; continue; }
                    byte marker = datos[pos + 1];
                    if (marker == 0xFF) { pos++; continue; }        // relleno
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    {
                        pos += 2; continue;                         // SOI, TEM, RST: sin longitud
                    }
                    if (marker == 0xD9 || marker == 0xDA) return false; // EOI o SOS sin SOF previo
                    int len = (datos[pos + 2] << 8) | datos[pos + 3];
                    if (len < 2) return false;
                    bool sof = marker >= 0xC0 && marker <= 0xCF
                               && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (sof)
                    {
                        alto = (datos[pos + 5] << 8) | datos[pos + 6];
                        ancho = (datos[pos + 7] << 8) | datos[pos + 8];
                        return ancho > 0 && alto > 0;
                    }
                    pos += 2 + len;
                }
            }
            return false;
        }

        /// <summary>
        /// Motivo por el que estos bytes NO pueden mostrarse como miniatura, o null si son
        /// aptos. Cubre formato no reconocible y dimensiones excesivas.
        /// </summary>
        public static string MotivoRechazo(byte[] datos)
        {
            if (!TryLeerDimensiones(datos, out var ancho, out var alto))
                return "Formato de imagen no reconocido.";
            if ((long)ancho * alto > MaxPixeles)
                return $"La imagen es demasiado grande para la vista previa ({ancho}x{alto}).";
            return null;
        }

        private static long LeerU32Be(byte[] d, int o)
        {
            return ((long)d[o] << 24) | ((long)d[o + 1] << 16) | ((long)d[o + 2] << 8) | d[o + 3];
        }
    }
}
