/*
 * Defines the user contracts. These are an access record, avatar and permission results, a user
 * paired with its permissions, a permissions record per user and company, and a permissions save
 * request that carries an IdempotencyKey.
 */
namespace Entidades.Contracts.Dtos
{
    public class UsuarioAccesoDto
    {
        public string Usuario { get; set; }
    }

    public class UsuarioAdministracionListaDto
    {
    }

    public class UsuarioAvatarInfoDto
    {
        public bool Exito { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
    }

    public class UsuarioConPermisosDto
    {
        /// <summary>
        /// Both references start null, so a consumer can receive a user without permissions.
        /// </summary>
        public UsuariosDto Usuario { get; set; }
        public UsuarioPermisosDto Permisos { get; set; }
    }

    public class UsuarioPermisosAdministracionDto
    {
    }

    public class UsuarioPermisosDto
    {
        public string usuario { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// retencionesCliente is an int, while the other permission fields are bools.
        /// </summary>
        public int retencionesCliente { get; set; }
        public bool retencionesProveedorPendientes { get; set; }
        public bool gestionaComprasRetenciones { get; set; }
        public bool gestionaBancosTesoreria { get; set; }
        public bool accesoWeb { get; set; }
        public bool accesoMovil { get; set; }
    }

    public class UsuarioPermisosGuardarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int UsuarioId { get; set; }
    }

    public class UsuarioPermisosGuardarResultDto
    {
    }

    public class UsuarioResetClaveDto
    {
    }
}
