/*
 * Represents one DetalleGuiaRemision item line: internal and extra codes, a description and a
 * quantity as strings, plus an optional list of DetalleAdicional pairs. The constructor creates
 * that list empty so callers can append through the getter, while the setter replaces it by
 * reference.
 */
using System.Collections.Generic;

namespace DorraVio.TiposComprobantes.Bloques
{
    public class DetalleGuiaRemision
    {
        private string codigoInterno;//Obligatorio
        private string codigoAdicional;//Opcional
        private string descripcion;//Obligatorio
        /// <summary>
        /// Stored as text with no numeric check, so any string is kept, the empty one included.
        /// </summary>
        private string cantidad;//Obligatorio
        private List<DetalleAdicional> detallesAdicionales;//Opcional

        public DetalleGuiaRemision() {
            detallesAdicionales = new List<DetalleAdicional>();
        }

        public string getCodigoInterno()
        {
            return codigoInterno;
        }

        public void setCodigoInterno(string codigoInterno)
        {
            this.codigoInterno = codigoInterno;
        }

        public string getCodigoAdicional()
        {
            return codigoAdicional;
        }

        public void setCodigoAdicional(string codigoAdicional)
        {
            this.codigoAdicional = codigoAdicional;
        }

        public string getDescripcion()
        {
            return descripcion;
        }

        public void setDescripcion(string descripcion)
        {
            this.descripcion = descripcion;
        }

        public string getCantidad()
        {
            return cantidad;
        }

        public void setCantidad(string cantidad)
        {
            this.cantidad = cantidad;
        }

        public List<DetalleAdicional> getDetallesAdicionales()
        {
            return detallesAdicionales;
        }

        public void setDetallesAdicionales(List<DetalleAdicional> detallesAdicionales)
        {
            // Holds the caller's list instance rather than a copy, and a null argument replaces
            // the empty list with null.
            this.detallesAdicionales = detallesAdicionales;
        }
    }
}
