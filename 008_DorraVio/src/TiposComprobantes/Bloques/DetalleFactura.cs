/*
 * Models one DetalleFactura line: its codes, description, quantity, prices and discount as
 * strings, plus two lists, one for extra name-value details and one for Impuesto entries. Both
 * lists are created empty where they are declared, so the getters hand back live lists that
 * callers fill in place. The setters replace those references outright. Numeric values are
 * strings, so no arithmetic, rounding or format check happens here.
 */
using System.Collections.Generic;

namespace DorraVio.TiposComprobantes.Bloques
{
   public class DetalleFactura
    {	
	private string codigoPrincipal;//Obligatorio solo cuando se lleva Control de Inventario.
	private string codigoAuxiliar;//Opcional
	private string descripcion;//Obligatorio
	/// <summary>
	/// Quantity, prices and discount are stored as text, so values such as "2.00" and "2" are both
	/// accepted and returned unchanged.
	/// </summary>
	private string cantidad;//Obligatorio
	private string precioUnitario;//Obligatorio
	private string descuento;//Obligatorio	
	private string precioTotalSinImpuesto;//Obligatorio
    private List<DetalleAdicional> detalleAdicional = new List<DetalleAdicional>();//Opcional
    /// <summary>
    /// Each Impuesto in this list belongs to this line; the list starts empty rather than null.
    /// </summary>
    private List<Impuesto> impuestos = new List<Impuesto>();//Para uno o más Impuestos Aplicados en el Producto.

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

        /// <summary>
        /// Returns the stored list itself, so callers add Impuesto entries through it directly.
        /// </summary>
        public List<Impuesto> getImpuestos()
        {
            return impuestos;
        }

        public void setDetalleAdicional(List<DetalleAdicional> detalleAdicional)
        {
            this.detalleAdicional = detalleAdicional;
        }

        /// <summary>
        /// Stores the given reference without copying it; passing null makes later getImpuestos
        /// calls return null.
        /// </summary>
        public void setImpuestos(List<Impuesto> impuestos)
        {
            this.impuestos = impuestos;
        }
    }
}
