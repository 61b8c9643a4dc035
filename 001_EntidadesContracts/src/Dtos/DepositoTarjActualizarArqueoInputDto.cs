/*
 * Input for updating an arqueo: its codarqueo, an origen string, the coddepositotarj and the
 * company.
 */
namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjActualizarArqueoInputDto
    {
        public int codarqueo { get; set; }
        public string origen { get; set; }
        public int coddepositotarj { get; set; }
        public int codempresa { get; set; }
    }
}
