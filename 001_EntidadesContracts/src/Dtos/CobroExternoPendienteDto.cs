/*
 * Describes one pending invoice row keyed by Codfactura, with guide, parties and amounts. Fecha,
 * Total, Abonado and Saldo are strings, so any arithmetic needs them parsed first.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroExternoPendienteDto
    {
        public int Codfactura { get; set; }
        public string GuiaHouse { get; set; }
        public string Fecha { get; set; }
        public string Remitente { get; set; }
        public string Beneficiario { get; set; }
        public string CedulaBeneficiario { get; set; }
        public string Total { get; set; }
        public string Abonado { get; set; }
        public string Saldo { get; set; }
    }
}
