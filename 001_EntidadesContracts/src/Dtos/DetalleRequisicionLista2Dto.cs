/*
 * Carries one row of a second requisition-detail listing. Beside the article, name, unit,
 * quantity, tax code and costo1, it adds an estado text, several double stock figures, Factor and
 * Standard values, a codigopedido and a proveedor_ field.
 */
namespace Entidades.Contracts.Dtos
{
    public class DetalleRequisicionLista2Dto
    {
        public string estado { get; set; }
        public string codarticulo { get; set; }
        public string nombre { get; set; }
        public string codmedida { get; set; }
        public double cantidad { get; set; }
        public string codimp { get; set; }
        public double costo1 { get; set; }
        public double stockactual { get; set; }
        public double stockventa { get; set; }
        public double stockcompra { get; set; }
        public double Factor { get; set; }
        public double Standard { get; set; }
        public double stockcomprome { get; set; }
        public string codigopedido { get; set; }
        public string proveedor_ { get; set; }
    }
}
