/*
 * Login check request (user, password, company) and its result. The result splits the outcome into
 * three flags: correct password, company permission and active user. Alongside them it carries
 * user, company, business group, cash box and warehouse, and period data, plus the tenant database
 * name.
 */
namespace Entidades.Contracts.Dtos
{
    public class LoginValidacionRequest
    {
        public string usuario { get; set; }
        public string clave { get; set; }
        public int codempresa { get; set; }
    }

    public class LoginValidacionDto
    {
        public bool ClaveCorrecta { get; set; }
        public bool TienePermisoEmpresa { get; set; }
        public bool UsuarioActivo { get; set; }

        public string? UsuarioNombre { get; set; }
        public string? UsuarioPerfil { get; set; }
        public int UsuarioId { get; set; }
        public int UsuarioCodempresa { get; set; }

        public string? EmpresaNombre { get; set; }
        public string? EmpresaRuc { get; set; }
        public string? EmpresaDtnm1 { get; set; }

        /// <summary>
        /// Group id and group chat company are nullable ints, while the two group permission flags
        /// default to false when unset.
        /// </summary>
        public int? GrupoEmpresarialId { get; set; }
        public string? GrupoEmpresarialNombre { get; set; }
        public int? GrupoChatCodEmpresa { get; set; }
        public bool GrupoPuedeVerConsolidado { get; set; }
        public bool GrupoPuedeConvocarPersonal { get; set; }

        public string? CodCaja { get; set; }
        public string? CodAlmacen { get; set; }

        /// <summary>
        /// Ejercicio, Mes and Año are non-nullable ints, so an unset period reads as zeros.
        /// </summary>
        public int Ejercicio { get; set; }
        public int Mes { get; set; }
        public int Año { get; set; }

        /// <summary>Nombre de la base de datos del tenant (cerp_{codempresa}).</summary>
        public string? DbName { get; set; }
    }
}
