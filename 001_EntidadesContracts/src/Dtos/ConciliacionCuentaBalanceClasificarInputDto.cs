/*
 * Input naming a company, an account code and the group to assign it to.
 */
namespace Entidades.Contracts.Dtos
{
    public class ConciliacionCuentaBalanceClasificarInputDto
    {
        public int codempresa { get; set; }
        public string codcuenta { get; set; }
        public string grupo { get; set; }
    }
}
