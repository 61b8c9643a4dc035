/*
 * Mobile sales payloads. They cover point-of-sale configuration with suggested defaults and
 * catalogs, a catalog for one price list with groups, articles and alternate units, customer and
 * article lookups, an invoice create request with lines and split payment, and the computed
 * breakdown. Strings and lists start empty. Cobro has no initializer, so it stays null unless the
 * request sends it.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

/// <summary>
/// Each suggested code, for warehouse, series, seller and the final-consumer customer, is a plain
/// string held beside its list. Nothing in the type checks that the code appears in that list.
/// </summary>
public class MobileVentaConfiguracionDto
{
    public string CodAlmacenSugerido { get; set; } = "";
    public string CodSerieSugerida { get; set; } = "";
    public string CodVendedorSugerido { get; set; } = "";
    public List<MobileAlmacenDto> Almacenes { get; set; } = new();
    public List<MobileSerieDto> Series { get; set; } = new();
    public List<MobileVendedorDto> Vendedores { get; set; } = new();
    public List<MobileCajaDto> Cajas { get; set; } = new();
    public List<MobileCuentaBancariaDto> CuentasTransferencia { get; set; } = new();
    public string CodclienteConsumidorFinal { get; set; } = "";
    public List<MobileListaPrecioDto> ListasPrecio { get; set; } = new();
}

public class MobileListaPrecioDto
{
    public string Codigo { get; set; } = "";
    public string Descripcion { get; set; } = "";
}

/// <summary>
/// Catalog for the price list in Codlista. Articles point to groups through Codgrupo, and
/// OtrasMedidas lists extra units per article by Codarticulo.
/// </summary>
public class MobileCatalogoPosDto
{
    public string Codlista { get; set; } = "";
    public List<MobileGrupoPosDto> Grupos { get; set; } = new();
    public List<MobileArticuloPosDto> Articulos { get; set; } = new();
    public List<MobileOtraMedidaPosDto> OtrasMedidas { get; set; } = new();
}

public class MobileGrupoPosDto
{
    public string Codigo { get; set; } = "";
    public string Descripcion { get; set; } = "";
}

/// <summary>
/// Granel is a separate flag on each article. ImagenUrl defaults to an empty string, not null, when
/// the article has no image.
/// </summary>
public class MobileArticuloPosDto
{
    public string Codarticulo { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Codgrupo { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public string Codimp { get; set; } = "";
    public decimal Precio { get; set; }
    public bool Granel { get; set; }
    public string ImagenUrl { get; set; } = "";
}

/// <summary>
/// An alternate unit for an article, with its own price and a decimal Factor.
/// </summary>
public class MobileOtraMedidaPosDto
{
    public string Codarticulo { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public string Descripcion { get; set; } = "";
    public decimal Precio { get; set; }
    public decimal Factor { get; set; }
}

public class MobileCajaDto
{
    public string Codigo { get; set; } = "";
    public string Nombre { get; set; } = "";
}

public class MobileCuentaBancariaDto
{
    public string Codigo { get; set; } = "";
    public string Descripcion { get; set; } = "";
}

/// <summary>
/// Each series carries its own VentaCredito flag.
/// </summary>
public class MobileSerieDto
{
    public string Codigo { get; set; } = "";
    public string Descripcion { get; set; } = "";
    public bool VentaCredito { get; set; }
}

public class MobileVendedorDto
{
    public string Codigo { get; set; } = "";
    public string Nombre { get; set; } = "";
}

public class MobileClienteVentaDto
{
    public string Codcliente { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Ruc { get; set; } = "";
    public string Codlista { get; set; } = "";
}

public class MobileArticuloVentaDto
{
    public string Codarticulo { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public string Codimp { get; set; } = "";
    public string Codlista { get; set; } = "";
    public decimal Precio { get; set; }
    public decimal Existencia { get; set; }
}

// ==================================================================
// ITEMS DE DOCUMENTOS DE VENTA // COBROS MOBILE
// ==================================================================

public class MobileCrearFacturaInputDto
{
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Codcliente { get; set; } = "";
    public string Codserie { get; set; } = "";
    public string Codalmacen { get; set; } = "";
    public string Codvendedor { get; set; } = "";
    public string Descripcion { get; set; } = "";
    public decimal TotalEsperado { get; set; }
    public List<MobileCrearFacturaLineaDto> Detalles { get; set; } = new();
    /// <summary>
    /// Has no default, so it is null when the request omits payment. An empty Formas list is also a
    /// valid shape.
    /// </summary>
    public MobileCobroInputDto Cobro { get; set; }
}

/// <summary>
/// Un ítem de una venta. El SERVIDOR calcula precio/IVA/total — el cliente
/// nunca decide importes. <see cref="MontoFraccion"/> compra por monto.
/// </summary>
public class MobileCrearFacturaLineaDto
{
    public string Codarticulo { get; set; } = "";
    public decimal Cantidad { get; set; }
    public decimal? MontoFraccion { get; set; }
    public string Codlista { get; set; } = "";
    public string Codmedida { get; set; } = "";
}

/// <summary>
/// Cobro de la venta. Cero o más formas — soporta múltiples pagos. Si la
/// suma no cubre el total la venta queda como CRÉDITO. <see cref="MobileFormaCobroDto.Recibido"/>
/// calcula el vuelto sin alterar <see cref="MobileFormaCobroDto.Monto"/>.
/// </summary>
public class MobileCobroInputDto
{
    public List<MobileFormaCobroDto> Formas { get; set; } = new();
}

public class MobileFormaCobroDto
{
    /// <summary>EFECTIVO, TRANSFERENCIA, TC_DEBITO, TC_CREDITO.</summary>
    public string Tipo { get; set; } = "";
    public decimal Monto { get; set; }
    public decimal? Recibido { get; set; }
    /// <summary>
    /// Codcaja and Codcuenta are codes of the kind listed in the configuration's Cajas and
    /// CuentasTransferencia. Both default to empty strings.
    /// </summary>
    public string Codcaja { get; set; } = "";
    public string Codcuenta { get; set; } = "";
    public string Referencia { get; set; } = "";
}

/// <summary>Detalle del cálculo de una venta (previsualización / persistido).</summary>
public class MobileCalculoFacturaDto
{
    /// <summary>
    /// Totals split by tax base: BaseGravada and BaseIva5 with their taxes Impuesto and Impuesto5,
    /// plus Exento, Descuento and Ice. All are decimal, so money values avoid binary floating-point
    /// rounding.
    /// </summary>
    public List<MobileCalculoLineaDto> Lineas { get; set; } = new();
    public decimal Subtotal { get; set; }
    public decimal Descuento { get; set; }
    public decimal BaseGravada { get; set; }
    public decimal BaseIva5 { get; set; }
    public decimal Exento { get; set; }
    public decimal Impuesto { get; set; }
    public decimal Impuesto5 { get; set; }
    public decimal Ice { get; set; }
    public decimal Total { get; set; }
}

/// <summary>
/// Per-line result with the quantity, unit price and line total.
/// </summary>
public class MobileCalculoLineaDto
{
    public string Codarticulo { get; set; } = "";
    public decimal Cantidad { get; set; }
    public decimal Precio { get; set; }
    public decimal TotalLinea { get; set; }
}
