/*
 * Input and result for an atomic adjustment import. One header (company, two issue dates,
 * description, automatico flag, user) carries a list of detail lines, each with its own adjustment
 * type, article, unit, warehouse, quantity, cost and total. The result reports either the assigned
 * Codajuste or the failing step, error, code, trace id and whether a retry may help.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ImportarAjusteAtomicoInputDto
    {
        public int codempresa { get; set; }
        public System.DateTime fecemis { get; set; }
        public string descripcion { get; set; } = "";
        public int automatico { get; set; }
        public string usuario { get; set; } = "";
        public System.DateTime fecemis2 { get; set; }
        /// <summary>
        /// Starts as an empty list, so a freshly built input has zero details rather than null.
        /// </summary>
        public List<ImportarAjusteDetalleItemDto> Detalles { get; set; } = new();
    }

    public class ImportarAjusteDetalleItemDto
    {
        public string codtipoajuste { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string codmedida { get; set; } = "";
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public string codalmacen { get; set; } = "";
    }

    public class ImportarAjusteAtomicoResultDto
    {
        public bool Success { get; set; }
        public int Codajuste { get; set; }
        public string PasoQueFallo { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
