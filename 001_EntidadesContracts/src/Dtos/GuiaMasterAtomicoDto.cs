/*
 * Carries a master waybill with its house items for an atomic save, the result of that save, and a
 * pair of tables for reconciling pounds. The master keeps weights as double while each
 * GuiaHouseItemDto keeps weights and amounts as decimal, so values moving between them need a
 * conversion. Houses starts as an empty list, and GuiaMasterAtomicoResultDto reports success,
 * failure details and a count of saved houses.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class GuiaMasterAtomicoDto
    {
        public int IdAWB { get; set; }
        public int isClose { get; set; }
        public string? Awb { get; set; }
        public string? CountryOrigin { get; set; }
        public string? CountryDestiny { get; set; }
        public string? Status { get; set; }
        public string? Airline { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateClosed { get; set; }
        public double Kgs { get; set; }
        public double Pounds { get; set; }
        public int QtyHouses { get; set; }
        public int codempresa { get; set; }
        public string? IdAgente { get; set; }
        /// <summary>
        /// IdAgenteLink and IdMasterLink are ints, while IdAgente is a nullable string.
        /// </summary>
        public int IdAgenteLink { get; set; }
        public int IdMasterLink { get; set; }
        /// <summary>
        /// Houses is created at construction, so a master with no houses carries an empty list.
        /// </summary>
        public List<GuiaHouseItemDto> Houses { get; set; } = new List<GuiaHouseItemDto>();
    }

    public class GuiaHouseItemDto
    {
        public string? House { get; set; }
        public string? AgencyOriginName { get; set; }
        public int AgencyOriginId { get; set; }
        public string? TypeSentName { get; set; }
        /// <summary>
        /// Each item holds both a display name and an integer id for its origin agency and send
        /// type, plus its own AwbId and Awb.
        /// </summary>
        public int TypeSentId { get; set; }
        public string? Status { get; set; }
        public int AwbId { get; set; }
        public string? Awb { get; set; }
        public decimal Pounds { get; set; }
        public decimal Kgs { get; set; }
        /// <summary>
        /// The three amounts are independent decimals; none is derived from another here.
        /// </summary>
        public decimal AmountClient { get; set; }
        public decimal AmountAgency { get; set; }
        public decimal AmountMatriz { get; set; }
        public int codempresa { get; set; }
    }

    public class GuiaMasterAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        /// <summary>
        /// HousesGuardados is a plain int, so it reads 0 when the save stored nothing or the field
        /// was not set.
        /// </summary>
        public int HousesGuardados { get; set; }
    }

    public class GuiaMasterConciliacionLibrasDto
    {
        /// <summary>
        /// Both tables are created at construction, so neither is null on a new instance.
        /// </summary>
        public GalvefenTablaDto Guias { get; set; } = new GalvefenTablaDto();
        public GalvefenTablaDto Detalle { get; set; } = new GalvefenTablaDto();
    }
}
