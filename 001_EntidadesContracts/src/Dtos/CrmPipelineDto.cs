/*
 * Defines a sales pipeline and its stages; Activo and Activa start true, so new instances are
 * active unless set otherwise.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public sealed class CrmPipelineDto
    {
        public int CrmPipelineId { get; set; }

        public int CodEmpresa { get; set; }

        public string Nombre { get; set; }

        public bool Activo { get; set; } = true;

        public bool EsPredeterminado { get; set; }

        public List<CrmEtapaDto> Etapas { get; set; } = new List<CrmEtapaDto>();
    }

    public sealed class CrmEtapaDto
    {
        public int CrmEtapaId { get; set; }

        public int CrmPipelineId { get; set; }

        public string Nombre { get; set; }

        /// <summary>
        /// Orden is a short; the list order of Etapas is not forced to match it.
        /// </summary>
        public short Orden { get; set; }

        public decimal ProbabilidadPredeterminada { get; set; }

        public string TipoCierre { get; set; }

        public bool Activa { get; set; } = true;
    }
}
