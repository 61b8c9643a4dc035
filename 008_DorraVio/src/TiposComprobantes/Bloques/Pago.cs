/*
 * Describes one Pago entry, with formaPago, total, plazo and unidadTiempo stored as strings behind
 * get and set methods. plazo and unidadTiempo are separate fields with no link enforced between
 * them, and total is stored as text without parsing.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class Pago
    {
        private string formaPago;//Obligatorio
        private string total;//Obligatorio
        /// <summary>
        /// Stays null unless it is set, so anything reading it has to allow for null.
        /// </summary>
        private string plazo;//Opcional
        private string unidadTiempo;//Opcional

        public string getFormaPago()
        {
            return formaPago;
        }

        public void setFormaPago(string formaPago)
        {
            this.formaPago = formaPago;
        }

        public string getTotal()
        {
            return total;
        }

        public void setTotal(string total)
        {
            this.total = total;
        }

        public string getPlazo()
        {
            return plazo;
        }

        public void setPlazo(string plazo)
        {
            this.plazo = plazo;
        }

        public string getUnidadTiempo()
        {
            return unidadTiempo;
        }

        public void setUnidadTiempo(string unidadTiempo)
        {
            this.unidadTiempo = unidadTiempo;
        }
    }
}
