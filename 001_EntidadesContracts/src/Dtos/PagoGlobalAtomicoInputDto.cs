using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input para guardado masivo atomico de pagos en una sola invocacion al backend.
    /// Reemplaza la GUARDADO_MASIVO_EN_FOREACH_SIN_DRAIN que ejecutaba IPC en loop
    /// sin drain, causando el deadlock del thread UI por eventos JS encolados.
    /// </summary>
    public class PagoGlobalAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public List<PagoStandaloneAtomicoInputDto> Pagos { get; set; } = new List<PagoStandaloneAtomicoInputDto>();
    }
}
