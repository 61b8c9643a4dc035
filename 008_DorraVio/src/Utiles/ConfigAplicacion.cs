namespace DorraVio.Utiles
{
    /// <summary>
    /// Rutas y clave que usa el proceso de un comprobante: la carpeta de autorizados, el
    /// certificado .p12 con su clave y el logo del RIDE.
    /// </summary>
    public class ConfigAplicacion
    {
        private string dirAutorizados;
        private string dirFirma;
        private string passFirma;
        private string dirLogo;

        public string getDirAutorizados()
        {
            return dirAutorizados;
        }

        public void setDirAutorizados(string dirAutorizados)
        {
            this.dirAutorizados = dirAutorizados;
        }

        public string getDirFirma()
        {
            return dirFirma;
        }

        public void setDirFirma(string dirFirma)
        {
            this.dirFirma = dirFirma;
        }

        public string getPassFirma()
        {
            return passFirma;
        }

        public void setPassFirma(string passFirma)
        {
            this.passFirma = passFirma;
        }

        public string getDirLogo()
        {
            return dirLogo;
        }

        public void setDirLogo(string dirLogo)
        {
            this.dirLogo = dirLogo;
        }
    }
}
