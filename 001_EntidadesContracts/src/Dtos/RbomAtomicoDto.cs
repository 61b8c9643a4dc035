using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Entrada de la grabación atómica de una receta (cabecera + líneas).
    /// </summary>
    public class RbomAtomicoInputDto
    {
        public int Codempresa { get; set; }

        /// <summary>Clave de la receta del compuesto padre (NO el articulo).</summary>
        public int Recetaid { get; set; }

        public RbomCabeceraDto Cabecera { get; set; }

        /// <summary>Modo de la operación.</summary>
        public string Modo { get; set; } = "";

        /// <summary>Clave de idempotencia de la petición.</summary>
        public string IdempotencyKey { get; set; } = "";

        /// <summary>Componentes en orden de pantalla.</summary>
        public List<RbomDetalleDto> Detalles { get; set; } = new List<RbomDetalleDto>();
    }

    public class RbomAtomicoResultDto
    {
        public bool Success { get; set; }
        public int Recetaid { get; set; }

        /// <summary>Versión asignada por el servidor.</summary>
        public int Version { get; set; }

        public bool Activa { get; set; }

        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int SqlNumber { get; set; }
    }
}
