/*
 * Wraps one password string so it travels as a single input object.
 */
namespace Entidades.Contracts.Dtos
{
    public class ClaveAutorizacionInputDto
    {
        public string password { get; set; }
    }
}
