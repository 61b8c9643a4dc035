using System;
using System.Threading.Tasks;

namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Copia de archivos de DBAccess con el nombre que usa la facturación electrónica.
    /// </summary>
    public class SimpleFileCopy : DBAccess.SimpleFileCopy
    {
    }

    /// <summary>
    /// Diseño del RIDE; quien autoriza sólo lo crea.
    /// </summary>
    public class Diseno
    {
    }
}

namespace AplicacionContable
{
    // Las cuatro clases siguientes sólo están en caminos que nada llama (VerificaRutas, Descarga_P12,
    // ReenviarPendientesDeCarpetaAsync): responden sin hacer el trabajo.

    public class CaducidadFirma
    {
        public string[] InformacionFirmaElectronica(string rutaFirma, string clave)
        {
            return new string[5];
        }
    }

    public class TransmisionFtp
    {
        public bool DownloadFile_fromFtp(string url, string usuario, string clave, string archivo, string carpeta)
        {
            return false;
        }
    }

    public static class SecureConfigHelper
    {
        public static string GetProtectedSetting(string clave)
        {
            return "";
        }
    }

    public static class FacturaFromXml
    {
        public static Task<DorraVio.TiposComprobantes.Factura> CargarFacturaDesdeRutaAsync(string ruta)
        {
            throw new NotSupportedException("Reenvío de pendientes desde carpeta no disponible: " + ruta);
        }
    }
}
