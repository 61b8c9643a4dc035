/*
 * Sets out balances between CodempresaOrigen and CodempresaCobradora: a count of cobros, then
 * TotalCobrosVigentes and the CxC and CxP balances as strings, plus a Cuadra flag.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroExternoSaldoDto
    {
        public int CodempresaOrigen { get; set; }
        public int CodempresaCobradora { get; set; }
        public int Cobros { get; set; }
        public string TotalCobrosVigentes { get; set; }
        public string SaldoCxCOrigen { get; set; }
        public string SaldoCxPCobradora { get; set; }
        public bool Cuadra { get; set; }
    }
}
