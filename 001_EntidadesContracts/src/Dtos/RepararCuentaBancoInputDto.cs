/*
 * Repair request naming a company, a bank account code and the acting usuario.
 */
namespace Entidades.Contracts.Dtos
{
    public class RepararCuentaBancoInputDto
    {
        public int codempresa { get; set; }
        public string codcuentabancaria { get; set; }
        public string usuario { get; set; }
    }
}
