using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// DTO para lote (batch) de eventos de log de errores.
    /// </summary>
    public class LogErrorBatchInputDto
    {
        /// <summary>
        /// Identificador del lote.
        /// </summary>
        public string IdLote { get; set; }
        
        /// <summary>
        /// Lista de eventos a persistir en el lote.
        /// </summary>
        public List<LogErrorInputDto> Eventos { get; set; } = new List<LogErrorInputDto>();
    }

    /// <summary>
    /// Resultado de la persistencia masiva de eventos de log.
    /// </summary>
    public class LogErrorBatchResultDto
    {
        /// <summary>
        /// Indica si el proceso de lote fue exitoso.
        /// </summary>
        public bool Guardado { get; set; }

        /// <summary>
        /// Identificador del lote procesado.
        /// </summary>
        public string IdLote { get; set; }

        /// <summary>
        /// Cantidad total de eventos recibidos en el request.
        /// </summary>
        public int Recibidos { get; set; }

        /// <summary>
        /// Cantidad de registros insertados exitosamente.
        /// </summary>
        public int Insertados { get; set; }

        /// <summary>
        /// Cantidad de eventos duplicados que fueron omitidos.
        /// </summary>
        public int Duplicados { get; set; }

        /// <summary>
        /// Lista de identificadores de eventos confirmados.
        /// </summary>
        public List<string> IdsConfirmados { get; set; } = new List<string>();
    }
}
