/*
 * Defines a production sheet header and a page-and-row position.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class HojadeProduccionDto
    {
        public int codHojadeProduccion { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string codtipoajusteentrada { get; set; }
        public string codtipoajustesalida { get; set; }
        public int codajuste { get; set; }
        public string status { get; set; }
        public string pedido { get; set; }
        public string lote { get; set; }
        /// <summary>
        /// elaboracion, vencimiento and fecemis are non-nullable and read DateTime.MinValue when
        /// unset.
        /// </summary>
        public DateTime elaboracion { get; set; }
        public DateTime vencimiento { get; set; }
        public string codalmacen { get; set; }
        public string codcliente { get; set; }
        /// <summary>
        /// The money and quantity fields are doubles stored as given; costototal is not derived
        /// here, so 10 units at 2.5 give 25 only if the producer sets it.
        /// </summary>
        public double precio { get; set; }
        public double rentabilidad { get; set; }
        public string codarticulo { get; set; }
        public double cantidadprod { get; set; }
        public double costouni { get; set; }
        public double costototal { get; set; }
        /// <summary>
        /// sinformula is an int, not a bool, so any integer value can be carried.
        /// </summary>
        public int sinformula { get; set; }
        public int codop { get; set; }
    }

    public class HojadeProduccionPosicionDto
    {
        /// <summary>
        /// Pagina and Fila are plain ints that read 0 when unset.
        /// </summary>
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
}
