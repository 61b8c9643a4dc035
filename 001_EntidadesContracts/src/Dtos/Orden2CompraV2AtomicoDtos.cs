/*
 * Create-only (V2) input and result for an Orden2, plus the header and line shapes that the atomic
 * input in Orden2AtomicoDtos also uses. Amounts in these input shapes are decimal, whereas the
 * read-side Orden2Dto uses double. The result echoes Codempresa and IdempotencyKey back to the
 * caller and adds an OperationId.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Same payload as Orden2AtomicoInputDto but without the modification flag or existing order
    /// code. Orden2 and Actividad are null unless set; Detalles starts empty.
    /// </summary>
    public class Orden2CrearV2InputDto
    {
        public int Codempresa { get; set; }
        public Orden2CabeceraInputDto Orden2 { get; set; }
        public List<Orden2DetalleInputDto> Detalles { get; set; } = new();
        public string IdempotencyKey { get; set; } = "";
        public CompraActividadInputDto Actividad { get; set; }
    }

    /// <summary>
    /// Carries both CodOrden2Asignado and CodOrden2 as separate fields. On failure, Code, TraceId,
    /// Retryable, the nullable SqlNumber and PasoQueFallo describe the error. SqlNumber stays null
    /// when no SQL error number is supplied.
    /// </summary>
    public class Orden2CrearV2ResultDto
    {
        public bool Success { get; set; }
        public int CodOrden2Asignado { get; set; }
        public int CodOrden2 { get; set; }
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
    /// Orden2 header as sent for saving. Property names are lowercase, the amounts are decimal,
    /// retencion is an int, and every string starts as "" so an unset field is empty rather than
    /// null.
    /// </summary>
    public class Orden2CabeceraInputDto
    {
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public decimal porcdescuento { get; set; }
        public decimal subtotal { get; set; }
        public decimal impuesto { get; set; }
        public decimal otro { get; set; }
        public decimal total { get; set; }
        public decimal saldo { get; set; }
        public decimal descuento { get; set; }
        public decimal exento { get; set; }
        public decimal tarifaiva { get; set; }
        public decimal ice { get; set; }
        public decimal irbp { get; set; }
        public int retencion { get; set; }
        public decimal impuesto5 { get; set; }
        public decimal tarifaiva5 { get; set; }
        public string codproveedor { get; set; } = "";
        public string nrocontrol { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string impuestostring { get; set; } = "";
        public string serie { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string status { get; set; } = "";
        public string numeroplanillaimp { get; set; } = "";
        public string codsustento { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public string formadepago1 { get; set; } = "";
        public string formadepago2 { get; set; } = "";
        /// <summary>
        /// fechainc defaults to 1 January 1901 instead of DateTime.MinValue, so a header built
        /// without it already carries that date.
        /// </summary>
        public DateTime fechainc { get; set; } = new DateTime(1901, 1, 1);
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// One Orden2 line with primary and secondary unit quantities, cost and totals, lot data and
    /// origin references (nroorigen, renglonorigen, tipoorigen). codalmacen and codmedida have no
    /// initializer and stay null unless set, while the other strings default to "". caducidad is
    /// nullable, so a line can have no expiry date.
    /// </summary>
    public class Orden2DetalleInputDto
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
        public string codigoprov { get; set; } = "";
        public string centro { get; set; } = "";
    }
}
