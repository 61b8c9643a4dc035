namespace Facturacion
{
    public static class ClsConstantes
    {
        /// <summary>
        /// Estado de un documento en la lista de la pantalla de autorización.
        /// </summary>
        public struct sDetallesFact
        {
            public string sNoDocto;
            public string sError;
            public string sError2;
            public string sStatus;
            public string sStatus2;
        }
    }

    /// <summary>
    /// Utilidades de la pantalla de autorización; quien autoriza sólo la crea.
    /// </summary>
    public class ClsUtileriasFrm
    {
    }

    /// <summary>
    /// Resultado de una autorización; quien autoriza sólo lo crea.
    /// </summary>
    public class Resultado
    {
    }
}
