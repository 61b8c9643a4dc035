/*
 * Groups three optional string values behind get and set method pairs. All of them start as null
 * and stay null unless a setter is called, so code reading them must expect null.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class Dividendos
    {
        /// <summary>
        /// Kept as a string, so no date format is checked here.
        /// </summary>
        private string fechaPagoDiv;//Opcional
        private string imRentaSoc;//Opcional
        private string ejerFisUtDiv;//Opcional

        public string getFechaPagoDiv()
        {
            return fechaPagoDiv;
        }

        public void setFechaPagoDiv(string fechaPagoDiv)
        {
            this.fechaPagoDiv = fechaPagoDiv;
        }

        public string getImRentaSoc()
        {
            return imRentaSoc;
        }

        public void setImRentaSoc(string imRentaSoc)
        {
            this.imRentaSoc = imRentaSoc;
        }

        public string getEjerFisUtDiv()
        {
            return ejerFisUtDiv;
        }

        public void setEjerFisUtDiv(string ejerFisUtDiv)
        {
            this.ejerFisUtDiv = ejerFisUtDiv;
        }
    }
}
