/*
 * Holds a company's AprobacionDiarios policy and the input for deciding one pending item,
 * identified by IdPendiente.
 */
namespace Entidades.Contracts.Dtos {
    public class AprobacionDiariosPoliticaDto {
        public int Codempresa { get; set; }
        public bool Habilitada { get; set; }
        /// <summary>
        /// RequiereAprobadorDistinto starts true and Origenes starts as "DIARIO", so a new policy
        /// object carries those values until overwritten.
        /// </summary>
        public bool RequiereAprobadorDistinto { get; set; } = true;
        public decimal UmbralManual { get; set; }
        public string Origenes { get; set; } = "DIARIO";
        public bool SoyAprobador { get; set; }
    }

    public class AprobacionDiarioDecisionInputDto {
        public int Codempresa { get; set; }
        public int IdPendiente { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Comentario { get; set; } = "";
    }
}
