/*
 * Input that lists article and warehouse pairs to check for one company, and a per-pair result
 * with current and committed stock as decimals.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class StockVerificacionItemDto
    {
        public string codarticulo { get; set; }
        public string codalmacen { get; set; }
    }

    public class StockVerificacionInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// Starts as an empty list, so an input with no items has an empty collection rather than
        /// null.
        /// </summary>
        public List<StockVerificacionItemDto> items { get; set; } = new List<StockVerificacionItemDto>();
    }

    public class StockVerificacionResultDto
    {
        public string codarticulo { get; set; }
        public string codalmacen { get; set; }
        public decimal stockactual { get; set; }
        public decimal stockcomprometido { get; set; }
    }
}
