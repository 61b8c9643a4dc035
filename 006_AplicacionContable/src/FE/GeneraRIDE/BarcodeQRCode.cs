using iTextSharp.text;
using QRCoder;

namespace GeneraRIDE
{
    /// <summary>
    /// Código QR para el RIDE (QRCoder dibuja el PNG que iTextSharp inserta como imagen).
    /// </summary>
    internal class BarcodeQRCode
    {
        private readonly byte[] png;

        public BarcodeQRCode(string contenido, int ancho, int alto, object opciones)
        {
            using (QRCodeGenerator generador = new QRCodeGenerator())
            using (QRCodeData datos = generador.CreateQrCode(contenido, QRCodeGenerator.ECCLevel.M))
                png = new PngByteQRCode(datos).GetGraphic(4);
        }

        public Image GetImage()
        {
            return Image.GetInstance(png);
        }
    }
}
