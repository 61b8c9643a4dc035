/*
 * Defines the request and response for saving a comanda atomically, plus smaller shapes around it.
 * The input holds one ComandaAtomicoCabeceraDto header and a list of ComandaAtomicoDetalleDto
 * lines. The result returns Success, CodComanda, error fields and the failing step. ComandaTop1Dto
 * and ComandaTop1CompletoDto hold a few header values, and ComandaAgregarInputDto repeats the
 * header's fields as a separate type.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ComandaAtomicoInputDto
    {
        /// <summary>
        /// Nullable here, unlike the cobro and compra inputs whose IdempotencyKey defaults to an
        /// empty string, so code reading it must handle null.
        /// </summary>
        public String? IdempotencyKey { get; set; }
        /// <summary>
        /// Codempresa appears here, in the header and on each detail line. The DTOs do not check
        /// that these values match.
        /// </summary>
        public Int32 Codempresa { get; set; }
        /// <summary>
        /// null! only silences the compiler warning; Comanda is null until assigned.
        /// </summary>
        public ComandaAtomicoCabeceraDto Comanda { get; set; } = null!;
        /// <summary>
        /// Starts empty, so a comanda with no lines gives zero items rather than null.
        /// </summary>
        public List<ComandaAtomicoDetalleDto> Detalles { get; set; } = new List<ComandaAtomicoDetalleDto>();
    }

    public class ComandaAtomicoCabeceraDto
    {
        /// <summary>
        /// All header strings are nullable with no default, so unset ones are null. Numeric fields
        /// read as 0 and dates as DateTime.MinValue.
        /// </summary>
        public Int32 codComanda { get; set; }
        public String? codcliente { get; set; }
        public String? ruccliente { get; set; }
        public String? codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public Int32 condpago { get; set; }
        public String? nrocontrol { get; set; }
        public String? descripcion { get; set; }
        /// <summary>
        /// Amounts are Double, so sums over several lines may carry binary rounding that decimal
        /// would avoid.
        /// </summary>
        public Double porcdescuento { get; set; }
        public Double descuento { get; set; }
        public Double descuentoAj { get; set; }
        public Double subtotal { get; set; }
        public Double impuesto { get; set; }
        public Double otro { get; set; }
        public Double total { get; set; }
        public Double saldo { get; set; }
        public String? impuestostring { get; set; }
        public Int32 codempresa { get; set; }
        public String? ordencompra { get; set; }
        public String? status { get; set; }
        public Double exento { get; set; }
        public Double tarifaiva { get; set; }
        public String? numeroplanillaexp { get; set; }
        public String? codlista { get; set; }
        public Double montocredito { get; set; }
        public String? nroautorizacion { get; set; }
        public String? formadepago { get; set; }
        public String? codcorrelativo { get; set; }
        public Double costo { get; set; }
        public Double ice { get; set; }
        public Double SubtotalSinDesc { get; set; }
        /// <summary>
        /// Efectivo and Cambio are separate Double values; nothing in the DTO derives one from the
        /// other or from total.
        /// </summary>
        public Double Efectivo { get; set; }
        public Double Cambio { get; set; }
        public String? autorizado { get; set; }
    }

    public class ComandaAtomicoDetalleDto
    {
        /// <summary>
        /// Each line carries its own codComanda, registro and codempresa alongside the header's
        /// values.
        /// </summary>
        public String? codarticulo { get; set; }
        public Int32 registro { get; set; }
        public Int32 codComanda { get; set; }
        public Int32 codempresa { get; set; }
        public String? codalmacen { get; set; }
        public Double cantidad { get; set; }
        public String? codmedida { get; set; }
        public Double precio { get; set; }
        public String? codimp { get; set; }
        public Double porcdescuento { get; set; }
        public Double descuento { get; set; }
        public Double total { get; set; }
        public Double totalsindesc { get; set; }
        /// <summary>
        /// tipoorigen, nroorigen and renglonorigen form a group on each line; when unset they read
        /// as null, 0 and 0.
        /// </summary>
        public String? tipoorigen { get; set; }
        public Int32 nroorigen { get; set; }
        public Int32 renglonorigen { get; set; }
        public Double pendiente { get; set; }
        public Double costo { get; set; }
        /// <summary>
        /// The sec fields mirror cantidad, codmedida, precio and total as a second set. No
        /// conversion between the two sets is done here.
        /// </summary>
        public Double valorsec { get; set; }
        public Double contenidosec { get; set; }
        public String? codmedidasec { get; set; }
        public Double cantidadsec { get; set; }
        public Double preciosec { get; set; }
        public Double totalsec { get; set; }
        public String? descripciondetalle { get; set; }
        public String? codvendedordetalle { get; set; }
        public Double porcrentabilidad { get; set; }
        public String? codlista { get; set; }
        public Double precioreal { get; set; }
        public Double preciouni { get; set; }
        public Double ice { get; set; }
    }

    public class ComandaAtomicoResultDto
    {
        public String? IdempotencyKey { get; set; } // clave para poder reintentar
        public Boolean Success { get; set; }
        public String? Error { get; set; }
        public String? Code { get; set; }
        public String? TraceId { get; set; }
        public Boolean Retryable { get; set; }
        /// <summary>
        /// Plain Int32, so a result with nothing assigned reads as 0.
        /// </summary>
        public Int32 CodComanda { get; set; }
        public String? PasoQueFallo { get; set; }
    }

    public class ComandaTop1Dto
    {
        /// <summary>
        /// A subset of ComandaTop1CompletoDto, which adds codvendedor and porcdescuento.
        /// </summary>
        public String? codcliente { get; set; }
        public String? codlista { get; set; }
        public String? nrocontrol { get; set; }
    }

    public class ComandaTop1CompletoDto
    {
        public String? codcliente { get; set; }
        public String? codvendedor { get; set; }
        public Double porcdescuento { get; set; }
        public String? codlista { get; set; }
        public String? nrocontrol { get; set; }
    }



    /// <summary>
    /// Has the same property names and types as ComandaAtomicoCabeceraDto but is a distinct type.
    /// Values must be copied field by field to convert between them.
    /// </summary>
    public class ComandaAgregarInputDto
    {
        public Int32 codComanda { get; set; }
        public String? codcliente { get; set; }
        public String? ruccliente { get; set; }
        public String? codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public Int32 condpago { get; set; }
        public String? nrocontrol { get; set; }
        public String? descripcion { get; set; }
        public Double porcdescuento { get; set; }
        public Double descuento { get; set; }
        public Double descuentoAj { get; set; }
        public Double subtotal { get; set; }
        public Double impuesto { get; set; }
        public Double otro { get; set; }
        public Double total { get; set; }
        public Double saldo { get; set; }
        public String? impuestostring { get; set; }
        public Int32 codempresa { get; set; }
        public String? ordencompra { get; set; }
        public String? status { get; set; }
        public Double exento { get; set; }
        public Double tarifaiva { get; set; }
        public String? numeroplanillaexp { get; set; }
        public String? codlista { get; set; }
        public Double montocredito { get; set; }
        public String? nroautorizacion { get; set; }
        public String? formadepago { get; set; }
        public String? codcorrelativo { get; set; }
        public Double costo { get; set; }
        public Double ice { get; set; }
        public Double SubtotalSinDesc { get; set; }
        public Double Efectivo { get; set; }
        public Double Cambio { get; set; }
        public String? autorizado { get; set; }
    }

}
