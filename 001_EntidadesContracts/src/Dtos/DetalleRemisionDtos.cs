/*
 * Declares DetalleRemision input and listing rows. Unlike the other line shapes, they hold
 * cantidad and pendiente as decimal, so a value like 0.1 is stored exactly and sums do not pick up
 * binary rounding.
 */
namespace Entidades.Contracts.Dtos
{
    public class DetalleRemisionDto
    {
        public string codarticulo { get; set; }
        public decimal cantidad { get; set; }
        public int registro { get; set; }
        public int codremision { get; set; }
        public int codempresa { get; set; }
        public string codmedida { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public decimal pendiente { get; set; }
        public string lote { get; set; }
    }

    /// <summary>
    /// Has the properties of DetalleRemisionDto minus codremision and codempresa, plus
    /// nombrearticulo.
    /// </summary>
    public class DetalleRemisionListaDto
    {
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }
        public string codmedida { get; set; }
        public decimal cantidad { get; set; }    
        public int registro { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; } 
        public decimal pendiente { get; set; }
        public string lote { get; set; }
    }
}
