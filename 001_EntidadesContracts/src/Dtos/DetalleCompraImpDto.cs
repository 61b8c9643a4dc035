/*
 * Compra line with two costs, costo and costo2, plus a string tipoBaseGalvefen and a double
 * montoIceGalvefen. It has the origin triple and pendiente but no sec-suffixed, iva, lote or
 * caducidad fields.
 */
namespace Entidades.Contracts.Dtos
{
    public class DetalleCompraImpDto
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double costo2 { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codcompra { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public string tipoBaseGalvefen { get; set; }
        /// <summary>
        /// montoIceGalvefen is stored as given; nothing here computes it from costo, cantidad or
        /// tipoBaseGalvefen.
        /// </summary>
        public double montoIceGalvefen { get; set; }
    }
}
