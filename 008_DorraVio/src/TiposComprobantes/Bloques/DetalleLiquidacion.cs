/*
 * Describes one DetalleLiquidacion item line with public auto-properties for codes, description,
 * unidadMedida, quantity, prices and discount, plus lists of DetalleAdicional and Impuesto
 * entries. Most properties can also be reached through a get/set method pair, and both routes read
 * and write the same backing value. The constructor starts both lists empty. The list properties
 * have public setters, so outside code can still set them to null.
 */
using System.Collections.Generic;

namespace DorraVio.TiposComprobantes.Bloques
{
    public class DetalleLiquidacion
    {
        public string codigoPrincipal { get; set; }//Opcional
        public string codigoAuxiliar { get; set; }//Opcional
        public string descripcion { get; set; }//Obligatorio
        /// <summary>
        /// Unlike the other scalar properties, unidadMedida has no get/set method pair, so it can
        /// only be reached through the property itself.
        /// </summary>
        public string unidadMedida { get; set; }//Obligatorio
        public string cantidad { get; set; }//Obligatorio
        public string precioUnitario { get; set; }//Obligatorio
        public string descuento { get; set; }//Obligatorio
        public string precioTotalSinImpuesto { get; set; }//Obligatorio
        public List<DetalleAdicional> detalleAdicional { get; set; }//Opcional
        public List<Impuesto> impuestos { get; set; }//Obligatorio     
         /// <summary>
         /// Initializing both lists here gives a freshly built line empty, non-null lists that are
         /// ready for Add calls.
         /// </summary>
         public DetalleLiquidacion()
        {
            this.detalleAdicional = new List<DetalleAdicional>();
            this.impuestos = new List<Impuesto>();
        }
        public string getCodigoPrincipal()
        {
            return codigoPrincipal;
        }

        public void setCodigoPrincipal(string codigoPrincipal)
        {
            this.codigoPrincipal = codigoPrincipal;
        }

        public string getCodigoAuxiliar()
        {
            return codigoAuxiliar;
        }

        public void setCodigoAuxiliar(string codigoAuxiliar)
        {
            this.codigoAuxiliar = codigoAuxiliar;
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

        public string getPrecioUnitario()
        {
            return precioUnitario;
        }

        public void setPrecioUnitario(string precioUnitario)
        {
            this.precioUnitario = precioUnitario;
        }

        public string getDescuento()
        {
            return descuento;
        }

        public void setDescuento(string descuento)
        {
            this.descuento = descuento;
        }

        public string getPrecioTotalSinImpuesto()
        {
            return precioTotalSinImpuesto;
        }

        public void setPrecioTotalSinImpuesto(string precioTotalSinImpuesto)
        {
            this.precioTotalSinImpuesto = precioTotalSinImpuesto;
        }

        public List<DetalleAdicional> getDetalleAdicional()
        {
            return detalleAdicional;
        }

        public List<Impuesto> getImpuestos()
        {
            return impuestos;
        }

        public void setDetalleAdicional(List<DetalleAdicional> detalleAdicional)
        {
            this.detalleAdicional = detalleAdicional;
        }

        /// <summary>
        /// Assigns through the impuestos property, so it keeps the given reference, and a null
        /// argument leaves the property null.
        /// </summary>
        public void setImpuestos(List<Impuesto> impuestos)
        {
            this.impuestos = impuestos;
        }
    }
}
