/*
 * Models one DetalleNotaCredito item line: internal and extra codes, description, quantity, unit
 * price, discount and pre-tax total as strings, plus lists of DetalleAdicional and Impuesto
 * entries. Both lists are created empty where they are declared, so a new line never starts with
 * null lists. The getters return the live lists, and the setters swap in the caller's reference.
 */
using System.Collections.Generic;

namespace DorraVio.TiposComprobantes.Bloques
{
	public class DetalleNotaCredito 
	{
	private string codigoInterno;//Obligatorio
	private string codigoAdicional;//Opcional	
	private string descripcion;//Obligatorio
	/// <summary>
	/// Amounts and quantity are kept as text, so a value such as "10.50" is stored and returned
	/// exactly as written, with no parsing.
	/// </summary>
	private string cantidad;//Obligatorio
    private string precioUnitario;//Obligatorio
    private string descuento;//Obligatorio
    private string precioTotalSinImpuesto;//Obligatorio
    private List<DetalleAdicional> detallesAdicionales = new List<DetalleAdicional>();//Opcional
    /// <summary>
    /// Starting empty instead of null lets callers add entries through getImpuestos right after
    /// construction.
    /// </summary>
    private List<Impuesto> impuestos = new List<Impuesto>();//Obligatorio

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

        public List<DetalleAdicional> getDetallesAdicionales()
        {
            return detallesAdicionales;
        }

        /// <summary>
        /// Stores the passed list itself, so a later change the caller makes to it also changes
        /// this line's details; null replaces the empty list.
        /// </summary>
        public void setDetallesAdicionales(List<DetalleAdicional> detallesAdicionales)
        {
            this.detallesAdicionales = detallesAdicionales;
        }

        public List<Impuesto> getImpuestos()
        {
            return impuestos;
        }

        public void setImpuestos(List<Impuesto> impuestos)
        {
            this.impuestos = impuestos;
        }        
    }
}
