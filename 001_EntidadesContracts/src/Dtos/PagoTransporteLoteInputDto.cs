using System.Collections.Generic;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// DTO para CUBETA B/E — pagos_transporte (UC9).
    /// Operación batch: lee + DELETE + N INSERT + UPDATE en un tick.
    /// </summary>
    public class PagoTransporteLoteInputDto
    {
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public List<PagoTransporteDto> Items { get; set; } = new List<PagoTransporteDto>();
    }
}
