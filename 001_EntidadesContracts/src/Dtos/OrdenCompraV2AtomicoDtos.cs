/*
 * Create-only (V2) input and result for a purchase order (Orden), the header and line shapes it
 * shares with OrdenAtomicoInputDto, and the inputs and shared result for deleting one order or
 * approving a batch. The action inputs carry user, workstation and idempotency key as strings that
 * default to "".
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Like OrdenAtomicoInputDto without the modification flag. CodsRemision stays null unless set,
    /// while Detalles starts empty.
    /// </summary>
    public class OrdenCrearV2InputDto
    {
        public int Codempresa { get; set; }
        public OrdenCabeceraInputDto Orden { get; set; }
        public List<OrdenDetalleInputDto> Detalles { get; set; } = new();
        public List<long> CodsRemision { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public CompraActividadInputDto Actividad { get; set; }
    }

    /// <summary>
    /// Carries both CodordenAsignado and Codorden, echoes Codempresa and IdempotencyKey, and adds
    /// an OperationId. Failures are described by Code, TraceId, Retryable, the nullable SqlNumber
    /// and PasoQueFallo.
    /// </summary>
    public class OrdenCrearV2ResultDto
    {
        public bool Success { get; set; }
        public int CodordenAsignado { get; set; }
        public int Codorden { get; set; }
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; }
        public string OperationId { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int? SqlNumber { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// Purchase-order header with decimal amounts. It has fewer fields than Orden2CabeceraInputDto:
    /// there is no serie, codsustento, formas de pago, retencion, ice, irbp, five-percent tax
    /// fields or fechainc. Strings default to "".
    /// </summary>
    public class OrdenCabeceraInputDto
    {
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public decimal porcdescuento { get; set; }
        public decimal descuento { get; set; }
        public decimal subtotal { get; set; }
        public decimal impuesto { get; set; }
        public decimal tarifaiva { get; set; }
        public decimal otro { get; set; }
        public decimal total { get; set; }
        public decimal saldo { get; set; }
        public decimal exento { get; set; }
        public string codproveedor { get; set; } = "";
        public string nrocontrol { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string impuestostring { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string status { get; set; } = "";
        public string numeroplanillaimp { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// Purchase-order line. It has the same fields as Orden2DetalleInputDto plus espp,
    /// codvendedordetalle and descripciondetalle. codalmacen and codmedida stay null unless set,
    /// and caducidad is nullable.
    /// </summary>
    public class OrdenDetalleInputDto
    {
        public decimal cantidad { get; set; }
        public decimal costo { get; set; }
        public decimal total { get; set; }
        public int registro { get; set; }
        public string codarticulo { get; set; } = "";
        public string codalmacen { get; set; }
        public string codimp { get; set; } = "";
        public string codmedida { get; set; }
        public decimal porcdescuento { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public string tipoorigen { get; set; } = "";
        public decimal pendiente { get; set; }
        public decimal valorsec { get; set; }
        public decimal contenidosec { get; set; }
        public decimal cantidadsec { get; set; }
        public string codmedidasec { get; set; } = "";
        public decimal costosec { get; set; }
        public decimal totalsec { get; set; }
        public string lote { get; set; } = "";
        public DateTime? caducidad { get; set; }
        public decimal costoiva { get; set; }
        public decimal totaliva { get; set; }
        public bool espp { get; set; }
        public string codigoprov { get; set; } = "";
        public string centro { get; set; } = "";
        public string codvendedordetalle { get; set; } = "";
        public string descripciondetalle { get; set; } = "";
    }

    // RPC 76: OrdenEliminarAtomico
    public class OrdenEliminarAtomicoInputDto
    {
        /// <summary>
        /// Deletes one order, identified by company and Codorden, and records Usuario and Pc
        /// alongside an idempotency key.
        /// </summary>
        public int Codempresa { get; set; }
        public int Codorden { get; set; }
        public string Usuario { get; set; } = "";
        public string Pc { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    // RPC 74: AprobarLote
    public class OrdenAprobarLoteInputDto
    {
        /// <summary>
        /// Approves several orders in one request. Codordenes starts as an empty list, so an unset
        /// request carries zero order codes rather than null.
        /// </summary>
        public int Codempresa { get; set; }
        public List<int> Codordenes { get; set; } = new();
        public string Usuario { get; set; } = "";
        public string Pc { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Shared result for the delete and batch-approve actions. It lists the order codes involved
    /// and holds Afectadas as a separate count, which this class does not derive from Codordenes.
    /// </summary>
    public class OrdenAccionAtomicaResultDto
    {
        public bool Success { get; set; }
        public List<int> Codordenes { get; set; } = new();
        public int Afectadas { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int? SqlNumber { get; set; }
        public string PasoQueFallo { get; set; }
    }
}
