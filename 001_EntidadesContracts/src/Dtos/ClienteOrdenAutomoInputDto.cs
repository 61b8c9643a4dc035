/*
 * Carries the fields of one client order: client, supplier, seller, financial entity, referrer,
 * comment, amount, order number, company, issue date and score.
 */
namespace Entidades.Contracts.Dtos
{
    public class ClienteOrdenAutomoInputDto
    {
        public string codcliente { get; set; }
        public string codproveedor { get; set; }
        public string codvendedor { get; set; }
        public string entidadFinanciera { get; set; }
        public string referidopor { get; set; }
        public string comentario { get; set; }
        /// <summary>
        /// monto is a double, unlike the decimal amounts in FacturaInputDto, so it is subject to
        /// binary rounding.
        /// </summary>
        public double monto { get; set; }
        public string norden { get; set; }
        public int codempresa { get; set; }
        public System.DateTime fecemis { get; set; }
        public string score { get; set; }
    }
}
