/*
 * Login request body sent as JSON. The string fields start as empty strings rather than null,
 * while ClienteVersion stays null unless the caller sets it.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>Cuerpo de POST api/v2/auth/login (y api/v2/auth/{alias}/login).</summary>
    public class AuthLoginV2RequestDto
    {
        public string usuario { get; set; } = "";
        public string password { get; set; } = "";
        public int codempresa { get; set; }
        public int codCanal { get; set; }
        public string DispositivoId { get; set; } = "";
        public string VersionCliente { get; set; } = "";
        public ClienteVersionDto ClienteVersion { get; set; }
    }
}
