/*
 * Describes one row of DetallesFactura in the combined request. It covers the article, warehouse,
 * unit, quantity, price and total, discounts, tax code, origin document, costs, a secondary unit
 * with its amounts, and auxiliary texts. Every amount is a decimal. Every string except codalmacen
 * and codmedida defaults to empty, and those two start null.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleFacturaInputDto
    {
        public decimal cantidad { get; set; }
        public decimal precio { get; set; }
        public string codarticulo { get; set; } = "";
        public int registro { get; set; }
        public string codalmacen { get; set; }
        public string codmedida { get; set; }
        public decimal total { get; set; }
        /// <summary>
        /// porcdescuento is the only nullable decimal here, so an unset discount percentage can be
        /// told apart from zero.
        /// </summary>
        public decimal? porcdescuento { get; set; }
        public string codimp { get; set; } = "";
        /// <summary>
        /// nroorigen, renglonorigen and tipoorigen together identify an origin document and its
        /// line number.
        /// </summary>
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public string tipoorigen { get; set; } = "";
        public decimal pendiente { get; set; }
        public decimal ultimocosto { get; set; }
        public decimal costo { get; set; }
        public string codmedidasec { get; set; } = "";
        public decimal contenidosec { get; set; }
        public decimal cantidadsec { get; set; }
        public int cantfraccion { get; set; }
        public decimal precfraccion { get; set; }
        public decimal preciosec { get; set; }
        public decimal totalsec { get; set; }
        public string descripciondetalle { get; set; } = "";
        public string codvendedordetalle { get; set; } = "";
        public decimal valorsec { get; set; }
        public decimal descuento { get; set; }
        public decimal descfraccion { get; set; }
        public decimal totalsindesc { get; set; }
        public decimal porcrentabilidad { get; set; }
        public decimal precioreal { get; set; }
        public decimal preciouni { get; set; }
        public string codlista { get; set; } = "";
        public string aux { get; set; } = "";
        public string aux2 { get; set; } = "";
        public string aux3 { get; set; } = "";
        public decimal ice { get; set; }
        public string estado { get; set; } = "";
        /// <summary>
        /// fecemis2 and fechainc2 are nullable dates that stay null unless set.
        /// </summary>
        public DateTime? fecemis2 { get; set; }
        public string usuario { get; set; } = "";
        public DateTime? fechainc2 { get; set; }
        public string codcliente2 { get; set; } = "";
        public string centro { get; set; } = "";
    }
}
