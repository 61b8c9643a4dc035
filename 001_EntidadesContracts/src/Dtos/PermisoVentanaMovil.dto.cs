/*
 * Sealed data shapes for per-user mobile window permissions within a company. They cover a company
 * option, a window entry with a Permitido flag, a user list row, the full editable permission
 * view, a save request and the caller's own allowed keys. Strings default to empty and lists to
 * new empty lists, so none is null after construction unless set to null explicitly.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public sealed class EmpresaVentanasMovilDto
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; } = "";
    }

    public sealed class VentanaMovilDto
    {
        public int Orden { get; set; }
        public string Clave { get; set; } = "";
        public string Titulo { get; set; } = "";
        public string Grupo { get; set; } = "";
        public bool Permitido { get; set; }
    }

    public sealed class UsuarioVentanasMovilListaDto
    {
        public int UsuarioId { get; set; }
        public string Usuario { get; set; } = "";
        public string Nombre { get; set; } = "";
        public bool AccesoMovil { get; set; }
        public bool Activo { get; set; }
    }

    public sealed class PermisosVentanasMovilDto
    {
        public int UsuarioId { get; set; }
        public int CodEmpresa { get; set; }
        public string Usuario { get; set; } = "";
        public string Nombre { get; set; } = "";
        public bool AccesoMovil { get; set; }
        public bool Activo { get; set; }
        public bool Editable { get; set; }
        /// <summary>
        /// Version and CatalogoVersion are separate strings, so the user's permission set and the
        /// window catalog each carry their own version value.
        /// </summary>
        public string Version { get; set; } = "";
        public string CatalogoVersion { get; set; } = "";
        public List<VentanaMovilDto> Ventanas { get; set; } = new List<VentanaMovilDto>();
    }

    public sealed class GuardarVentanasMovilDto
    {
        public int UsuarioId { get; set; }
        public int CodEmpresa { get; set; }
        public string Version { get; set; } = "";
        /// <summary>
        /// The save request returns a Version and adds an IdempotencyKey. ClavesPermitidas lists
        /// window keys as plain strings rather than VentanaMovilDto rows.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
        public List<string> ClavesPermitidas { get; set; } = new List<string>();
    }

    public sealed class MisVentanasMovilDto
    {
        public string CatalogoVersion { get; set; } = "";
        public string Version { get; set; } = "";
        public List<string> ClavesPermitidas { get; set; } = new List<string>();
    }
}
