using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Carga del resumen de comprobantes recibidos (txt Emitidos/Recibidos del SRI).
    /// </summary>
    public class SriResumenRecibidoSubirDto
    {
        public int codempresa { get; set; }
        public List<SriResumenRecibidoItemDto> Items { get; set; } = new List<SriResumenRecibidoItemDto>();
        public string ArchivoOrigen { get; set; }
        public string UsuarioCarga { get; set; }
    }

    public class SriResumenRecibidoSubirResultDto
    {
    }
}
