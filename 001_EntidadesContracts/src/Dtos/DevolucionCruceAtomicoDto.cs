/*
 * Defines the input and result for crossing a sales-invoice return as one operation. The input
 * names the return, credit note, invoice, client and seller, along with dates and nrocontrol. It
 * also carries the devolverDinero and reducirSaldo amounts, a cash box, an income or expense
 * account, an exempt tax code and codarqueo. The result carries success, error details and the
 * failing step, the Codcobro, NumeroAjuste and Codmovimiento codes, and the IdempotencyKey.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DevolucionCruceAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public int codnotacredito { get; set; }
        public int codfactura { get; set; }
        public string? codcliente { get; set; }
        public string? codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string? nrocontrol { get; set; }
        public double devolverDinero { get; set; }
        public double reducirSaldo { get; set; }

        public string? codcaja { get; set; }

        public string? codcuentaingresoegreso { get; set; }

        public string? codimpExento { get; set; }

        public int codarqueo { get; set; }

        public string IdempotencyKey { get; set; } = "";
    }

    public class DevolucionCruceAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }

        public int Codcobro { get; set; }
        public int NumeroAjuste { get; set; }
        public int Codmovimiento { get; set; }

        public string IdempotencyKey { get; set; } = "";
    }
}
