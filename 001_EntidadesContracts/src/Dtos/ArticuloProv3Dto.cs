/*
 * One line item: codes, nombre, decimal cantidad, costo, descuento and costoSinImpuesto, a tarifa
 * string, and the codempresa, pc and usuario that travel with it.
 */
namespace Entidades.Contracts.Dtos
{
    public class ArticuloProv3Dto
    {
        public string codarticulo { get; set; }

        public string codarticulo2 { get; set; }

        public string nombre { get; set; }

        public decimal cantidad { get; set; }

        public decimal costo { get; set; }

        public decimal descuento { get; set; }

        public string tarifa { get; set; }

        public decimal costoSinImpuesto { get; set; }

        public int codempresa { get; set; }

        public string pc { get; set; }

        public string usuario { get; set; }
    }
}
