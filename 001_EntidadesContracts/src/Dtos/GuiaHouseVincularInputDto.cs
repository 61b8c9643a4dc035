/*
 * Defines the requests and results for linking house shipments to an invoice, unlinking them and
 * releasing a single house, plus read models of link state. Each of the three requests carries an
 * IdempotencyKey that starts as an empty string, and both results expose a Replay flag next to
 * Exito. The read models place a house's own CodFacturaGuia beside the company and invoice of its
 * link, so the two can be compared. Amounts here are decimal, unlike the double fields of
 * GuiaHouseFactDto.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class GuiaHouseVincularInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
        /// <summary>
        /// Ids is created empty at construction, so an untouched request carries zero ids instead
        /// of null; duplicates are not removed here.
        /// </summary>
        public List<int> Ids { get; set; } = new();
        public string IdempotencyKey { get; set; } = "";
    }

    public class GuiaHouseDesvincularInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
        /// <summary>
        /// Unlinking names only the company and invoice, not individual house ids; Motivo starts
        /// empty.
        /// </summary>
        public string Motivo { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    public class GuiaHouseVincularResultDto
    {
        public bool Exito { get; set; }
        public bool Replay { get; set; }
        /// <summary>
        /// Requested and affected counts are reported separately; for example 5 requested with 3
        /// affected leaves a gap of 2 the caller can see.
        /// </summary>
        public int CantidadSolicitada { get; set; }
        public int CantidadAfectada { get; set; }
        public int CodEmpresaFactura { get; set; }
        public int CodFactura { get; set; }
    }

    public class GuiaHouseClienteFacturacionDto
    {
        public int IdAgencia { get; set; }
        /// <summary>
        /// Maps an agency to a client code and billing company; CodCliente starts empty.
        /// </summary>
        public string CodCliente { get; set; } = "";
        public int CodEmpresaFactura { get; set; }
    }

    public class GuiaHouseEstadoConfirmacionDto
    {
        public int Id { get; set; }
        /// <summary>
        /// Fecha is nullable, so a house without a date stays null.
        /// </summary>
        public System.DateTime? Fecha { get; set; }
        public string Guia { get; set; } = "";
        public string Awb { get; set; } = "";
        public decimal PesoLbs { get; set; }
        public decimal MinLbs { get; set; }
        public decimal Total { get; set; }
        public int IdAgencia { get; set; }
        /// <summary>
        /// CodFacturaGuia and the Vinculo fields are separate ints, so a row can show the house's
        /// own invoice number beside the linked invoice; Facturada is its own flag.
        /// </summary>
        public int CodFacturaGuia { get; set; }
        public bool Facturada { get; set; }
        public int VinculoCodEmpresa { get; set; }
        public int VinculoCodFactura { get; set; }
        public string VinculoDocumento { get; set; } = "";
        public string Estado { get; set; } = "";
        public string Observaciones { get; set; } = "";
    }

    public class GuiaHouseLiberarInputDto
    {
        public int CodEmpresaFactura { get; set; }
        public int CodFactura { get; set; }
        public int IdGuiaHouse { get; set; }
        /// <summary>
        /// The caller sets ConfirmaAwbEnLineas; the result type has AwbEnLineas and
        /// RequiereConfirmacion booleans of its own.
        /// </summary>
        public bool ConfirmaAwbEnLineas { get; set; }
        public string Motivo { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    public class GuiaHouseLiberarResultDto
    {
        public bool Exito { get; set; }
        public bool Replay { get; set; }
        public string Mensaje { get; set; } = "";
        public int IdGuiaHouse { get; set; }
        public int CodEmpresaFactura { get; set; }
        public int CodFactura { get; set; }
        public bool AwbEnLineas { get; set; }
        /// <summary>
        /// VinculosDadosDeBaja and GuiaCodfacturaEn0 are int counts; OperacionId reads Guid.Empty
        /// when unset.
        /// </summary>
        public int VinculosDadosDeBaja { get; set; }
        public int GuiaCodfacturaEn0 { get; set; }
        public System.Guid OperacionId { get; set; }
        public bool RequiereConfirmacion { get; set; }
    }

    public class GuiaHouseVinculoEstadoDto
    {
        public int IdGuiaHouse { get; set; }
        public string Guia { get; set; } = "";
        public string Awb { get; set; } = "";
        public decimal PesoLbs { get; set; }
        public decimal Total { get; set; }
        public int IdAgencia { get; set; }
        public int CodFacturaGuia { get; set; }
        /// <summary>
        /// Vinculada is a flag kept apart from CodEmpresaFactura and CodFactura, which read 0 when
        /// unset.
        /// </summary>
        public bool Vinculada { get; set; }
        public int CodEmpresaFactura { get; set; }
        public int CodFactura { get; set; }
        public string DocumentoFactura { get; set; } = "";
        public System.DateTime? FechaEmisionFactura { get; set; }
        public string EstadoFactura { get; set; } = "";
        public string OrigenVinculo { get; set; } = "";
        public string Clase { get; set; } = "";
        public bool AwbEnLineas { get; set; }
        /// <summary>
        /// The two per-waybill counts are plain ints reported alongside the single house's link.
        /// </summary>
        public int GuiasVinculadasEnAwb { get; set; }
        public int HousesFacturadosEnAwb { get; set; }
    }

    /// <summary>
    /// Row listing a linked house from the invoice side, with TotalGuia where the other read models
    /// use Total.
    /// </summary>
    public class GuiaHouseVinculadaNoFacturadaDto
    {
        public int CodEmpresaFactura { get; set; }
        public int CodFactura { get; set; }
        public string DocumentoFactura { get; set; } = "";
        public System.DateTime? FechaEmisionFactura { get; set; }
        public string EstadoFactura { get; set; } = "";
        public int IdGuiaHouse { get; set; }
        public string Guia { get; set; } = "";
        public string Awb { get; set; } = "";
        public int IdAgencia { get; set; }
        public decimal PesoLbs { get; set; }
        public decimal TotalGuia { get; set; }
        public string OrigenVinculo { get; set; } = "";
        public int GuiasVinculadasEnAwb { get; set; }
        public int HousesFacturadosEnAwb { get; set; }
        public string Clase { get; set; } = "";
        public int CodFacturaGuia { get; set; }
    }
}
