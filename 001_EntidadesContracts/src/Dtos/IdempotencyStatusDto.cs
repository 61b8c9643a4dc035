using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Estado operativo de una operación crítica mediante Idempotency-Key.
    /// No expone valores sensibles persistidos en cuerpos.
    /// </summary>
    public class IdempotencyStatusDto
    {
        /// <summary>Clave única de idempotencia.</summary>
        public Guid clave { get; set; }

        /// <summary>Método HTTP original.</summary>
        public string metodo { get; set; } = "";

        /// <summary>Ruta lógica de la operación.</summary>
        public string ruta { get; set; } = "";

        /// <summary>Estado actual: respuesta guardada, fallida, rota o sin respuesta.</summary>
        public string estado { get; set; } = "";

        /// <summary>Correlación operativa de la operación.</summary>
        public string correlationId { get; set; } = "";

        /// <summary>Código HTTP de la respuesta conservada cuando existe.</summary>
        public int? codigoRespuesta { get; set; }

        /// <summary>Fecha UTC de creación del registro.</summary>
        public DateTime fechaCreacionUtc { get; set; }

        /// <summary>Fecha UTC de última actualización del registro.</summary>
        public DateTime fechaActualizaUtc { get; set; }
    }
}
