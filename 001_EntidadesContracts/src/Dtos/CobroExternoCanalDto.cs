/*
 * Describes one channel between CodempresaOrigen and CodempresaCobradora: its Lado, the account
 * code and name, and an Editable flag.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroExternoCanalDto
    {
        public int CodempresaOrigen { get; set; }
        public int CodempresaCobradora { get; set; }
        public string Lado { get; set; }
        public string Codcuenta { get; set; }
        public string NombreCuenta { get; set; }
        public bool Editable { get; set; }
    }
}
