/*
 * Inputs for creating mobile quotes and proformas. Both subclasses are empty and inherit every
 * field, so both requests share one shape: header codes, discount, payment condition, idempotency
 * key, validity days and lines.
 */
using System.Collections.Generic;
namespace Entidades.Contracts.Dtos;
public class MobileCrearCotizacionInputDto : MobileCrearDocumentoVentaInputDto { }
public class MobileCrearProformaInputDto : MobileCrearDocumentoVentaInputDto { }
public abstract class MobileCrearDocumentoVentaInputDto {
public int Codempresa { get; set; } public int Condpago { get; set; } public decimal Porcdescuento { get; set; } public string IdempotencyKey { get; set; } = "";
public string Codcliente { get; set; } = ""; public string Codalmacen { get; set; } = ""; public string Codvendedor { get; set; } = ""; public string Descripcion { get; set; } = ""; public string Ordencompra { get; set; } = "";
/// <summary>
/// DiasVigencia defaults to 15 when the client leaves it unset. Detalles starts as an empty list.
/// </summary>
public int DiasVigencia { get; set; } = 15; public List<MobileCrearDocumentoVentaLineaDto> Detalles { get; set; } = new();
}
public class MobileCrearDocumentoVentaLineaDto {
public string Codarticulo { get; set; } = ""; public string Codlista { get; set; } = ""; public string Codmedida { get; set; } = "";
/// <summary>
/// MontoFraccion is nullable, so a line can carry a quantity alone or a quantity together with an
/// amount.
/// </summary>
public decimal Cantidad { get; set; } public decimal? MontoFraccion { get; set; }
}
