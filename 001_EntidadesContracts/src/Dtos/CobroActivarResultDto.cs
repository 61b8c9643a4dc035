/*
 * Wraps a single integer Resultado, which is zero unless it is assigned.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroActivarResultDto
    {
        public int Resultado { get; set; }
    }
}
