/*
 * Request and reply for voiding an invoice. The reply reports whether it was already voided, how
 * many collections and withholdings were voided, the nullable reversal voucher, and which house
 * guides were unlinked; Error and PasoQueFallo default to empty strings rather than null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class FacturaAnulacionInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
        public string Motivo { get; set; } = "";
        public bool DesvincularGuiasHouse { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class FacturaAnulacionResultDto
    {
        public bool Success { get; set; }
        public bool YaAnulada { get; set; }
        public int Codfactura { get; set; }
        public int CobrosAnulados { get; set; }
        public int RetencionesAnuladas { get; set; }
        public int? ComprobanteReverso { get; set; }
        public int GuiasHouseDesvinculadas { get; set; }
        public List<string> GuiasHouseDesvinculadasNumeros { get; set; } = new();
        public string IdempotencyKey { get; set; } = "";
        public string Error { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
    }
}
