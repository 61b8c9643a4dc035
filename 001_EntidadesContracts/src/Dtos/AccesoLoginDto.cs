using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>Lo que la pantalla de identificación necesita: la lista de
    /// empresas y la de usuarios, en un solo viaje.</summary>
    public class AccesoLoginDto
    {
        public bool RecuperacionPasswordHabilitada { get; set; }
        public List<EmpresaAccesoDto> Empresas { get; set; } = new();
        public List<UsuarioAccesoDto> Usuarios { get; set; } = new();

        /// <summary>Empresas en el mismo orden de <see cref="Empresas"/>.</summary>
        public List<EmpresaAcceso2Dto> Empresas2 { get; set; } = new();
    }
}
