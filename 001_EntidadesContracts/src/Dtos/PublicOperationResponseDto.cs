/*
 * Minimal public response: a Success flag and a string Code.
 */
namespace Entidades.Contracts.Dtos
{
    public class PublicOperationResponseDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
    }
}
