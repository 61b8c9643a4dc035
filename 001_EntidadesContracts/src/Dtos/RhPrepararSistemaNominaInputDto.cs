/*
 * Request to prepare payroll for a company: Modalidad must be exactly MAS_CUENTA or
 * CONCEPTO_EMPRESA, CodEmpresaOrigen may be null but is otherwise at least 1, and IdempotencyKey
 * needs 12 to 120 non-blank characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    public class RhPrepararSistemaNominaInputDto
    {
        [Range(1, int.MaxValue)]
        public int CodEmpresa { get; set; }

        [Required]
        [RegularExpression(@"^(MAS_CUENTA|CONCEPTO_EMPRESA)$")]
        public string Modalidad { get; set; } = "";

        [Range(1, int.MaxValue)]
        public int? CodEmpresaOrigen { get; set; }

        public bool EsEmpresaNueva { get; set; }

        [Required]
        [StringLength(120, MinimumLength = 12)]
        public string IdempotencyKey { get; set; } = "";
    }
}
