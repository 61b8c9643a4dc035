/*
 * Describes a batch of cobros sent as one request and its outcome. The input wraps a list of
 * CobroStandaloneAtomicoInputDto under one Codempresa and one IdempotencyKey. The result reports
 * Procesados and Fallidos counts plus one CobroGlobalItemResultDto per entry.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CobroGlobalAtomicoInputDto
    {
        public Int32 Codempresa { get; set; }
        public String IdempotencyKey { get; set; } = "";
        /// <summary>
        /// Starts as an empty list, so a batch with nothing set has zero items rather than null.
        /// </summary>
        public List<CobroStandaloneAtomicoInputDto> Cobros { get; set; } = new List<CobroStandaloneAtomicoInputDto>();
    }

    public class CobroGlobalAtomicoResultDto
    {
        public Int32 Procesados { get; set; }
        public Int32 Fallidos { get; set; }
        public String IdempotencyKey { get; set; } = "";
        public List<CobroGlobalItemResultDto> Resultados { get; set; } = new List<CobroGlobalItemResultDto>();
    }

    /// <summary>
    /// Has the same fields as CobroStandaloneAtomicoResultDto except CodRetencionAsignado, and adds
    /// Indice.
    /// </summary>
    public class CobroGlobalItemResultDto
    {
        public Int32 Indice { get; set; }
        public Boolean Success { get; set; }
        public String? Error { get; set; }
        public String? Code { get; set; }
        public String? TraceId { get; set; }
        public Boolean Retryable { get; set; }
        public String? PasoQueFallo { get; set; }
        public Int32 CodcobroAsignado { get; set; }
        public String IdempotencyKey { get; set; } = "";
        public ContabilizacionResultDto? Contabilizacion { get; set; }
        public List<Int32> CodmovimientosBanco { get; set; } = new List<Int32>();
        public List<Int32> CodmovimientosCaja { get; set; } = new List<Int32>();
    }

}
