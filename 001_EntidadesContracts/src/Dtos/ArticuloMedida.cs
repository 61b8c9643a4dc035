/*
 * Shapes of an article's units of measure. A full row is keyed by codarticulo, codmedida and
 * codempresa. Smaller projections keep codmedida with subsets of contenido, precio, tipoprecio and
 * display fields.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// contenido, valor and precio are doubles. esbase is a bool and orden is an int, so neither
    /// can be null in this shape.
    /// </summary>
    public class ArticuloMedidaDto
    {
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public int codempresa { get; set; }
        public double contenido { get; set; }
        public double valor { get; set; }
        public double precio { get; set; }
        public bool esbase { get; set; }
        public int orden { get; set; }
        public double porcrentebilidad { get; set; }
        public string tipoprecio { get; set; }
    }

    public class ArticuloMedidaFacturaDto
    {
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public double contenido { get; set; }
        public double precio { get; set; }
    }

    public class ArticuloMedidaListaDto
    {
        public string codmedida { get; set; }
    }

    /// <summary>
    /// Adds codimp, cantidad, nombre and pvu to the measure price columns.
    /// </summary>
    public class ArticuloMedidaPresentacionDto
    {
        public string codmedida { get; set; }
        public double contenido { get; set; }
        public string codimp { get; set; }
        public double precio { get; set; }
        public double cantidad { get; set; }
        public string nombre { get; set; }
        public double pvu { get; set; }
        public string tipoprecio { get; set; }
    }

    public class ArticuloMedidaPrecioDto
    {
        public string codmedida { get; set; }
        public double contenido { get; set; }
        public double precio { get; set; }
        public string tipoprecio { get; set; }
    }
}
