/*
 * Mobile logistics payloads that follow articles out on a guide and back. They include a guide
 * view, a per-article state view, inputs for exit and return, an operation result, a trip with its
 * articles, and an event log row. Guides, trips and articles are related through Codremision,
 * ViajeId and Codarticulo.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class MobileLogisticaInfoAdicionalDto
{
    public string Nombre { get; set; } = "";
    public string Valor { get; set; } = "";
}

/// <summary>
/// Guide as seen by logistics. ViajeId is nullable, so a guide can appear with no trip, and
/// EstadoViaje then keeps its empty default.
/// </summary>
public class MobileLogisticaGuiaDto
{
    public int Codempresa { get; set; }
    public long Codremision { get; set; }
    public string GuiaDoc { get; set; } = "";
    public DateTime FechaEmision { get; set; }
    public string Nroautorizacion { get; set; } = "";
    public string Estado { get; set; } = "";
    public string IdDestinatario { get; set; } = "";
    public string NombreDestinatario { get; set; } = "";
    public string PuntoPartida { get; set; } = "";
    public string PuntoLlegada { get; set; } = "";
    public string CodTransportista { get; set; } = "";
    public string Placa { get; set; } = "";
    public long? ViajeId { get; set; }
    public string EstadoViaje { get; set; } = "";
    public List<MobileLogisticaInfoAdicionalDto> InformacionAdicional { get; set; } = new();
}

/// <summary>
/// An article's logistic state. EstadoLogistico defaults to "PLANTA" and DescripcionEstado defaults
/// to "En la empresa", so an instance with nothing assigned describes an article at the company.
/// Trip, guide and exit date are nullable for that case.
/// </summary>
public class MobileLogisticaArticuloDto
{
    public int Codempresa { get; set; }
    public string Codarticulo { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string EstadoArticulo { get; set; } = "";
    public string TipoEnvase { get; set; } = "";
    public string Codgrupo { get; set; } = "";
    public string DescripcionGrupo { get; set; } = "";
    public string EstadoEnvase { get; set; } = "";
    public bool Bloqueado { get; set; }
    public string EstadoLogistico { get; set; } = "PLANTA";
    public string DescripcionEstado { get; set; } = "En la empresa";
    public long? ViajeId { get; set; }
    public long? Codremision { get; set; }
    public string GuiaDoc { get; set; } = "";
    public string Placa { get; set; } = "";
    public string TipoResponsable { get; set; } = "";
    public string DescripcionTipoResponsable { get; set; } = "";
    public string IdResponsable { get; set; } = "";
    public string NombreResponsable { get; set; } = "";
    public DateTime? FechaSalidaUtc { get; set; }
}

/// <summary>
/// Identifies an item by article code plus container type.
/// </summary>
public class MobileLogisticaItemInputDto
{
    public string Codarticulo { get; set; } = "";
    public string TipoEnvase { get; set; } = "";
}

/// <summary>
/// An exit input must name a guide through Codremision. The return input has no guide field, so a
/// return lists only the company and the articles.
/// </summary>
public class MobileLogisticaSalidaInputDto
{
    public int Codempresa { get; set; }
    public long Codremision { get; set; }
    public List<MobileLogisticaItemInputDto> Articulos { get; set; } = new();
}

public class MobileLogisticaRetornoInputDto
{
    public int Codempresa { get; set; }
    public List<MobileLogisticaItemInputDto> Articulos { get; set; } = new();
}

/// <summary>
/// Operation result. ArticulosProcesados and ArticulosPendientes are separate counts. ViajeId and
/// Codremision are not nullable here, unlike in the guide and article views.
/// </summary>
public class MobileLogisticaOperacionResultDto
{
    public bool Success { get; set; }
    public long ViajeId { get; set; }
    public long Codremision { get; set; }
    public string GuiaDoc { get; set; } = "";
    public string Placa { get; set; } = "";
    public string Estado { get; set; } = "";
    public int ArticulosProcesados { get; set; }
    public int ArticulosPendientes { get; set; }
}

/// <summary>
/// Per-article trip line. The exit time is always present, while FechaRetornoUtc is nullable and
/// can be empty while the article is out.
/// </summary>
public class MobileLogisticaViajeArticuloDto
{
    public string Codarticulo { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string TipoEnvase { get; set; } = "";
    public string Codgrupo { get; set; } = "";
    public string Estado { get; set; } = "";
    public DateTime FechaSalidaUtc { get; set; }
    public DateTime? FechaRetornoUtc { get; set; }
}

/// <summary>
/// A trip with its articles. FechaRetornoCompletoUtc is nullable, and ArticulosPendientes is a
/// count stored beside the Articulos list, not computed from it.
/// </summary>
public class MobileLogisticaViajeDto
{
    public long ViajeId { get; set; }
    public int Codempresa { get; set; }
    public long Codremision { get; set; }
    public string GuiaDoc { get; set; } = "";
    public string Placa { get; set; } = "";
    public string Estado { get; set; } = "";
    public DateTime FechaSalidaUtc { get; set; }
    public DateTime? FechaRetornoCompletoUtc { get; set; }
    public string UsuarioSalida { get; set; } = "";
    public string TipoResponsable { get; set; } = "";
    public string DescripcionTipoResponsable { get; set; } = "";
    public string IdResponsable { get; set; } = "";
    public string NombreResponsable { get; set; } = "";
    public int ArticulosPendientes { get; set; }
    public List<MobileLogisticaViajeArticuloDto> Articulos { get; set; } = new();
}

/// <summary>
/// One log row for each article event. It records the previous and new states, the channel as an
/// int, the plate and the user.
/// </summary>
public class MobileLogisticaBitacoraDto
{
    public long BitacoraId { get; set; }
    public long ViajeId { get; set; }
    public long Codremision { get; set; }
    public string Codarticulo { get; set; } = "";
    public DateTime FechaEventoUtc { get; set; }
    public int Canal { get; set; }
    public string Evento { get; set; } = "";
    public string EstadoAnterior { get; set; } = "";
    public string EstadoNuevo { get; set; } = "";
    public string Placa { get; set; } = "";
    public string Usuario { get; set; } = "";
}
