/*
 * Carries supervisor-to-branch data: the view DTO bundles current assignments, candidate users and
 * branches, and the input DTO holds one assignment change, bounded by data-annotation validation
 * before use.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    public class RetencionLoteria3SupervisorSucursalDto
    {
        public string Codsucursal { get; set; } = "";

        public string Nombresucursal { get; set; } = "";

        public string Usuario { get; set; } = "";

        public string Nombre { get; set; } = "";

        public bool Activo { get; set; }

        public bool Elegible { get; set; }

        public bool Pincargado { get; set; }
    }

    public class RetencionLoteria3SupervisorCandidatoDto
    {
        public string Usuario { get; set; } = "";

        public string Nombre { get; set; } = "";

        public string Perfil { get; set; } = "";

        public bool Pincargado { get; set; }
    }

    public class RetencionLoteria3SupervisoresDto
    {
        /// <summary>
        /// All three lists start empty rather than null, so a response with an unfilled section
        /// still serializes as an empty array.
        /// </summary>
        public List<RetencionLoteria3SupervisorSucursalDto> Asignaciones { get; set; } = new();

        public List<RetencionLoteria3SupervisorCandidatoDto> Candidatos { get; set; } = new();

        public List<RetencionLoteria3SucursalDto> Sucursales { get; set; } = new();
    }

    public class RetencionLoteria3SupervisorGuardarInputDto
    {
        [Range(1, int.MaxValue)]
        public int Codempresa { get; set; }

        [Required]
        [StringLength(120, MinimumLength = 1)]
        public string Codsucursal { get; set; } = "";

        [Required]
        [StringLength(30, MinimumLength = 1)]
        public string Usuario { get; set; } = "";

        /// <summary>
        /// A request that leaves Activo out keeps true; Codsucursal and Usuario reject blank or
        /// whitespace-only text.
        /// </summary>
        public bool Activo { get; set; } = true;
    }
}
