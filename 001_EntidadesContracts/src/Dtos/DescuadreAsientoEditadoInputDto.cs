using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Entrada para guardar un descuadre editado/manual.
    // Reutiliza el mismo DTO de línea para no duplicar contratos.
    public class DescuadreAsientoEditadoInputDto
    {
        public int codempresa { get; set; }

        public string IdempotencyKey { get; set; } = "";

        public long nroorigen { get; set; }
        public string origen { get; set; } = "";
        public string usuario { get; set; } = "";
        public string pc { get; set; } = "";

        // Lista de líneas editadas por el usuario
        public List<DescuadrePropuestaLineaDto> Lineas { get; set; } = new();
    }
}
