/*
 * Bundles an origen string, a nroorigen number and a codempresa as one input object.
 */
namespace Entidades.Contracts.Dtos
{
    public class ValidadorContableInputDto
    {
        public string origen { get; set; }
        /// <summary>
        /// nroorigen is a long here, while ICentroCostoDistribuidoService takes it as int, so
        /// passing it there needs a narrowing cast.
        /// </summary>
        public long nroorigen { get; set; }
        public int codempresa { get; set; }
    }
}
