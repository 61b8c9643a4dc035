using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input compuesto para el PEDIDO atómico. Contiene el pedido y su lista completa
    /// de detalles. INSERT del pedido en crearNuevo anterior corría antes de leer codpedidox y
    /// ciclar inserts de detalle, lo que generaba pedidos huérfanos cuando el parse de codpedidox
    /// fallaba o el ciclo abortaba entre elementos.
    /// </summary>
    public class PedidoAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public bool EsModificacion { get; set; }
        public int CodpedidoExistente { get; set; }
        public PedidoDto Pedido { get; set; }
        public List<DetallePedidoDto> Detalles { get; set; } = new List<DetallePedidoDto>();
    }
}
