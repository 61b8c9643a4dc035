/*
 * Mobile payloads for three areas. The first is a paged listing of invoice summaries. The second
 * is dispatch-guide emission: settings with catalogs, recipients, articles, a create request and a
 * status. The third is inventory counting: warehouses, adjustment types, article stock and a
 * confirm request. Strings and lists are initialized empty, so a new instance has no nulls in
 * those members.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

/// <summary>
/// Holds one page of invoice summaries, together with the page number, page size, overall count and
/// a flag telling whether the personal filter can be offered.
/// </summary>
public class MobileFacturaPaginaDto
{
    public int Pagina { get; set; }
    public int Tamano { get; set; }
    public int Total { get; set; }
    public bool FiltroPersonalDisponible { get; set; }
    public List<MobileFacturaResumenDto> Items { get; set; } = new();
}

public class MobileFacturaResumenDto
{
    public int Codfactura { get; set; }
    public DateTime Fecha { get; set; }
    public string Codcliente { get; set; } = "";
    public string Cliente { get; set; } = "";
    public string RucCliente { get; set; } = "";
    public string Codvendedor { get; set; } = "";
    public decimal Total { get; set; }
    public decimal Saldo { get; set; }
    public string Status { get; set; } = "";
    public string EstadoSri { get; set; } = "";
    public string NumeroAutorizacion { get; set; } = "";
}

/// <summary>
/// Settings for guide emission. PuedeEmitir and AutorizadorDisponible are separate flags, and
/// MensajeDisponibilidad carries text to show. The four lists hold Codigo/Nombre entries for
/// series, reasons, carriers and plates.
/// </summary>
public class MobileGuiaConfiguracionDto
{
    public bool PuedeEmitir { get; set; }
    public bool AutorizadorDisponible { get; set; }
    public string MensajeDisponibilidad { get; set; } = "";
    public string PuntoPartidaSugerido { get; set; } = "";
    public List<MobileGuiaCatalogoDto> Series { get; set; } = new();
    public List<MobileGuiaCatalogoDto> Motivos { get; set; } = new();
    public List<MobileGuiaCatalogoDto> Transportistas { get; set; } = new();
    public List<MobileGuiaCatalogoDto> Placas { get; set; } = new();
}

public class MobileGuiaCatalogoDto
{
    public string Codigo { get; set; } = "";
    public string Nombre { get; set; } = "";
}

/// <summary>
/// A candidate guide recipient. Tipo sits beside CodigoInterno, so the same internal code can
/// appear under different recipient kinds.
/// </summary>
public class MobileGuiaDestinatarioDto
{
    public string Tipo { get; set; } = "";
    public string CodigoInterno { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string IdentificacionFiscal { get; set; } = "";
    public string Direccion { get; set; } = "";
}

public class MobileGuiaArticuloDto
{
    public string Codigo { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
}

/// <summary>
/// Guide create request. The three dates are independent DateTime values, and nothing here enforces
/// their order. Series, reason, carrier and plate are sent as string codes. Detalles and
/// InfoAdicional start as empty lists.
/// </summary>
public class MobileCrearGuiaInputDto
{
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string SerieFiscal { get; set; } = "";
    public DateTime FechaEmision { get; set; }
    public DateTime FechaInicioTraslado { get; set; }
    public DateTime FechaFinTraslado { get; set; }
    public string TipoDestinatario { get; set; } = "";
    public string CodigoDestinatario { get; set; } = "";
    public string PuntoPartida { get; set; } = "";
    public string PuntoLlegada { get; set; } = "";
    public string Ruta { get; set; } = "";
    public string Codmotivo { get; set; } = "";
    public string Codtransportista { get; set; } = "";
    public string Codplaca { get; set; } = "";
    public string Observacion { get; set; } = "";
    public string FacturaNrocomp { get; set; } = "";
    public List<MobileCrearGuiaLineaDto> Detalles { get; set; } = new();
    public List<MobileGuiaInfoAdicionalDto> InfoAdicional { get; set; } = new();
}

/// <summary>
/// A guide line identified by article code. Cantidad is decimal, so fractional quantities can be
/// sent. Lote defaults to an empty string.
/// </summary>
public class MobileCrearGuiaLineaDto
{
    public string Codarticulo { get; set; } = "";
    public decimal Cantidad { get; set; }
    public string Codmedida { get; set; } = "";
    public string Lote { get; set; } = "";
}

public class MobileGuiaInfoAdicionalDto
{
    public string Nombre { get; set; } = "";
    public string Valor { get; set; } = "";
}

/// <summary>
/// Guide status. Codremision is a long, and OperationId is nullable, so it can be absent.
/// NextAction pairs a next-step string with the Retryable flag, and RideUrl defaults to empty.
/// </summary>
public class MobileGuiaEstadoDto
{
    public long Codremision { get; set; }
    public int Codempresa { get; set; }
    public Guid? OperationId { get; set; }
    public string Guiadoc { get; set; } = "";
    public string ClaveAcceso { get; set; } = "";
    public string EstadoSri { get; set; } = "";
    public string Mensaje { get; set; } = "";
    public string NextAction { get; set; } = "";
    public bool Retryable { get; set; }
    public string RideUrl { get; set; } = "";
}

/// <summary>
/// Inventory settings: a suggested warehouse code, plus the warehouses and the adjustment types
/// already split into entry and exit lists.
/// </summary>
public class MobileInventarioConfiguracionDto
{
    public string CodAlmacenSugerido { get; set; } = "";
    public List<MobileAlmacenDto> Almacenes { get; set; } = new();
    public List<MobileTipoAjusteDto> TiposEntrada { get; set; } = new();
    public List<MobileTipoAjusteDto> TiposSalida { get; set; } = new();
}

public class MobileAlmacenDto
{
    public string Codigo { get; set; } = "";
    public string Nombre { get; set; } = "";
}

/// <summary>
/// Each adjustment type keeps its own Tipo string, even though the configuration already separates
/// entries from exits.
/// </summary>
public class MobileTipoAjusteDto
{
    public string Codigo { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Tipo { get; set; } = "";
}

/// <summary>
/// An article row for counting. Stock and cost are decimals for the warehouse named in Codalmacen.
/// </summary>
public class MobileArticuloInventarioDto
{
    public string Codarticulo { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public decimal Existencia { get; set; }
    public decimal Costo { get; set; }
    public string Codalmacen { get; set; } = "";
}

/// <summary>
/// Stock-take confirmation. One entry adjustment type and one exit adjustment type are set at
/// header level, not per line, so they apply to the whole confirmation.
/// </summary>
public class MobileTomaConfirmarInputDto
{
    public int Codempresa { get; set; }
    public DateTime Fecha { get; set; }
    public string Descripcion { get; set; } = "";
    public string Codtipoajusteentrada { get; set; } = "";
    public string Codtipoajustesalida { get; set; } = "";
    public List<MobileTomaLineaInputDto> Detalles { get; set; } = new();
}

/// <summary>
/// Each counted line names its own warehouse, so a single confirmation can cover several
/// warehouses.
/// </summary>
public class MobileTomaLineaInputDto
{
    public string Codarticulo { get; set; } = "";
    public string Codalmacen { get; set; } = "";
    public decimal Cantidad { get; set; }
}
