/*
 * Holds the request and response shapes for repair fichas and their catalog of areas and
 * processes: intake, update, event and transition requests, search and paging, asset resolution,
 * public lookup, and catalog saves. Every request except search, asset resolution and public
 * lookup carries an IdempotencyKey. The update, event, transition, catalog save and inactivation
 * requests also carry ExpectedVersionBase64, which matches by name the VersionBase64 on list,
 * detail, resolution and catalog results. The types hold no logic apart from default values.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;
public sealed class ReparacionListaDto
{
    public int CodFicha { get; set; }
    /// <summary>
    /// Nullable, unlike CodFicha, so a list row can exist with no asset code.
    /// </summary>
    public long? CodActivo { get; set; }
    public DateTime FechaRecepcion { get; set; }
    public string? Cliente { get; set; }
    public string? Articulo { get; set; }
    public string? TipoIdentificacion { get; set; }
    public string? Identificacion { get; set; }
    public string? Estado { get; set; }
    public string? Area { get; set; }
    public string? Proceso { get; set; }
    public string? Tecnico { get; set; }
    public bool Facturado { get; set; }
    public bool RequiereClasificacion { get; set; }
    /// <summary>
    /// The version travels as text. It matches by name the ExpectedVersionBase64 field on the
    /// update, event and transition requests.
    /// </summary>
    public string? VersionBase64 { get; set; }
}
public sealed class ReparacionDetalleDto
{
    public int CodFicha { get; set; }
    public long? CodActivo { get; set; }
    public string? CodCliente { get; set; }
    public string? Cliente { get; set; }
    public string? Articulo { get; set; }
    public string? TipoIdentificacion { get; set; }
    public string? Identificacion { get; set; }
    public string? Descripcion { get; set; }
    public string? Recibe { get; set; }
    public string? Tecnico { get; set; }
    public string? Tipo { get; set; }
    public string? Marca { get; set; }
    public string? Diagnostico1 { get; set; }
    public string? Diagnostico2 { get; set; }
    public string? Entrega { get; set; }
    public DateTime FechaRecepcion { get; set; }
    public DateTime? FechaDiagnostico { get; set; }
    public DateTime? FechaNotificacion { get; set; }
    public DateTime? FechaRetiro { get; set; }
    public bool Retirado { get; set; }
    /// <summary>
    /// A plain int that defaults to 0, while the transition request carries Satisfaccion as int?.
    /// On this DTO an unset value therefore reads as 0.
    /// </summary>
    public int Satisfaccion { get; set; }
    public bool Notificado { get; set; }
    public bool SinSolucion { get; set; }
    public bool Reincidente { get; set; }
    /// <summary>
    /// Factura is an int code here, while list rows only expose the boolean Facturado.
    /// </summary>
    public int Factura { get; set; }
    public decimal ValorReparacion { get; set; }
    public decimal Adelanto { get; set; }
    public string? Estado { get; set; }
    public int? CodArea { get; set; }
    public string? Area { get; set; }
    public int? CodProceso { get; set; }
    public string? Proceso { get; set; }
    public bool EsLegado { get; set; }
    public bool RequiereClasificacion { get; set; }
    public string? VersionBase64 { get; set; }
    public string? SeguimientoUrl { get; set; }
    /// <summary>
    /// Both collections start empty, so a detail with no history or no allowed actions holds empty
    /// lists instead of null.
    /// </summary>
    public List<ReparacionHistorialDto> Historial { get; set; } = new();
    public List<ReparacionAccionDisponibleDto> AccionesPermitidas { get; set; } = new();
}
public sealed class ReparacionHistorialDto
{
    /// <summary>
    /// CodHistorial is a long and Secuencia an int. FechaUtc is non-nullable, so an unset entry
    /// reads as DateTime's default.
    /// </summary>
    public long CodHistorial { get; set; }
    public int Secuencia { get; set; }
    public string? TipoEvento { get; set; }
    public string? EstadoAnterior { get; set; }
    public string? EstadoNuevo { get; set; }
    public int? CodArea { get; set; }
    public string? Area { get; set; }
    public int? CodProceso { get; set; }
    public string? Proceso { get; set; }
    public string? Tecnico { get; set; }
    public string? NotaInterna { get; set; }
    public string? MensajePublico { get; set; }
    public string? Usuario { get; set; }
    public DateTime FechaUtc { get; set; }
}
public sealed class ReparacionGuardarRequest
{
    /// <summary>
    /// Unlike ReparacionActualizarRequest, this request carries no expected version, only the
    /// idempotency key and field values.
    /// </summary>
    public string? IdempotencyKey { get; set; }
    public string? CodCliente { get; set; }
    public string? Cliente { get; set; }
    public string? Articulo { get; set; }
    public string? TipoIdentificacion { get; set; }
    public string? Identificacion { get; set; }
    public string? Descripcion { get; set; }
    public string? Tecnico { get; set; }
    public string? Tipo { get; set; }
    public string? Marca { get; set; }
    /// <summary>
    /// ValorReparacion and Adelanto are non-nullable decimals that default to 0. Nothing here
    /// checks that Adelanto stays within ValorReparacion.
    /// </summary>
    public decimal ValorReparacion { get; set; }
    public decimal Adelanto { get; set; }
}
public sealed class ReparacionOperacionResultDto
{
    public bool Exito { get; set; }

    public bool Replay { get; set; }

    public int CodFicha { get; set; }

    /// <summary>
    /// CodActivo is nullable, while CodFicha and Secuencia are plain ints that read 0 when unset.
    /// </summary>
    public long? CodActivo { get; set; }

    public int Secuencia { get; set; }

    public string? Estado { get; set; }

    public int? CodArea { get; set; }

    public int? CodProceso { get; set; }

    public string? VersionBase64 { get; set; }

    public string? SeguimientoUrl { get; set; }

    public string? PinSeguimiento { get; set; }

    public string? IdempotencyKey { get; set; }
}
public sealed class ReparacionAccesoRequest
{
    public string? IdempotencyKey { get; set; }
}
public sealed class ReparacionActualizarRequest
{
    public string? IdempotencyKey { get; set; }
    /// <summary>
    /// Matches by name the VersionBase64 on list and detail results. The type allows null, so a
    /// missing expected version is not blocked here.
    /// </summary>
    public string? ExpectedVersionBase64 { get; set; }
    public string? CodCliente { get; set; }
    public string? Cliente { get; set; }
    public string? Articulo { get; set; }
    public string? TipoIdentificacion { get; set; }
    public string? Identificacion { get; set; }
    public string? Descripcion { get; set; }
    public string? Tecnico { get; set; }
    public string? Tipo { get; set; }
    public string? Marca { get; set; }
    public decimal ValorReparacion { get; set; }
    public decimal Adelanto { get; set; }
    public string? Motivo { get; set; }
}
public sealed class ReparacionEventoRequest
{
    public string? IdempotencyKey { get; set; }
    public string? ExpectedVersionBase64 { get; set; }
    public string? TipoEvento { get; set; }
    public string? Tecnico { get; set; }
    public string? NotaInterna { get; set; }
    public string? MensajePublico { get; set; }
}
public sealed class ReparacionTransicionRequest
{
    public string? IdempotencyKey { get; set; }
    public string? ExpectedVersionBase64 { get; set; }
    public string? EstadoDestino { get; set; }
    /// <summary>
    /// Destination area and process are optional ints, so a transition may leave either one unset.
    /// Entrega and Satisfaccion are also optional.
    /// </summary>
    public int? CodAreaDestino { get; set; }
    public int? CodProcesoDestino { get; set; }
    public string? Tecnico { get; set; }
    public string? Motivo { get; set; }
    public string? MensajePublico { get; set; }
    public string? Entrega { get; set; }
    public int? Satisfaccion { get; set; }
}
public sealed class ReparacionBuscarRequest
{
    public string? Texto { get; set; }
    public string? TipoIdentificacion { get; set; }
    public string? Estado { get; set; }
    public int? CodArea { get; set; }
    public int? CodProceso { get; set; }
    public DateTime? FechaDesde { get; set; }
    public DateTime? FechaHasta { get; set; }
    /// <summary>
    /// Pagina defaults to 1 and TamanoPagina to 50. Nothing here limits zero, negative or very
    /// large values, so any bounds are left to the consumer.
    /// </summary>
    public int Pagina { get; set; } = 1;
    public int TamanoPagina { get; set; } = 50;
}
public sealed class ReparacionResolverActivoRequest
{
    public string? TipoIdentificacion { get; set; }
    public string? Identificacion { get; set; }
}
public sealed class ReparacionResolverActivoDto
{
    /// <summary>
    /// Encontrada and TieneFichaAbierta are separate flags, so a found asset can report no open
    /// ficha. CodFicha is a non-null int and reads 0 when unset.
    /// </summary>
    public bool Encontrada { get; set; }

    public bool TieneFichaAbierta { get; set; }

    public long? CodActivo { get; set; }

    public int CodFicha { get; set; }

    public string? TipoIdentificacion { get; set; }

    public string? Identificacion { get; set; }

    public string? Estado { get; set; }

    public int? CodArea { get; set; }

    public string? Area { get; set; }

    public int? CodProceso { get; set; }

    public string? Proceso { get; set; }

    public string? Tecnico { get; set; }

    public DateTime? ActualizadoUtc { get; set; }

    public string? VersionBase64 { get; set; }
}
public sealed class ReparacionAccionDisponibleDto
{
    public string? Codigo { get; set; }

    public string? Titulo { get; set; }

    public string? EstadoDestino { get; set; }

    public bool PermiteCambiarUbicacion { get; set; }

    /// <summary>
    /// The three Requiere flags match by name the Motivo, Entrega and Satisfaccion fields on
    /// ReparacionTransicionRequest.
    /// </summary>
    public bool RequiereMotivo { get; set; }

    public bool RequiereEntrega { get; set; }

    public bool RequiereSatisfaccion { get; set; }
}
public sealed class ReparacionConfiguracionRecepcionDto
{
    /// <summary>
    /// A list of nullable strings, so an entry itself may be null even though the list starts empty
    /// and non-null.
    /// </summary>
    public List<string?> TiposIdentificacion { get; set; } = new();

    public List<ReparacionAreaDto> Areas { get; set; } = new();

    public List<ReparacionProcesoDto> Procesos { get; set; } = new();

    /// <summary>
    /// MaxFotosRecepcion defaults to 10, while MaxFotoBytes has no default and reads 0 until set.
    /// </summary>
    public int MaxFotosRecepcion { get; set; } = 10;

    public long MaxFotoBytes { get; set; }

    public bool RequiereFotoRecepcion { get; set; }

    public bool PuedeRecibir { get; set; }

    public bool PuedeTransicionar { get; set; }

    /// <summary>
    /// ConfiguracionLista sits apart from PuedeRecibir and PuedeTransicionar, and the type does not
    /// derive any of these flags from the others. MotivoBloqueo is optional text.
    /// </summary>
    public bool ConfiguracionLista { get; set; }

    public string? MotivoBloqueo { get; set; }
}
public sealed class ReparacionPaginaDto
{
    /// <summary>
    /// Total is a separate count and is not derived from Filas.
    /// </summary>
    public int Total { get; set; }

    public int Pagina { get; set; }

    public int TamanoPagina { get; set; }

    public List<ReparacionListaDto> Filas { get; set; } = new();
}
public sealed class ReparacionAreaDto
{
    public int CodArea { get; set; }

    public string? Nombre { get; set; }

    public bool Activo { get; set; }

    public bool EsInicial { get; set; }

    public int Orden { get; set; }

    public string? VersionBase64 { get; set; }
}
public sealed class ReparacionProcesoDto
{
    public int CodProceso { get; set; }

    public int CodArea { get; set; }

    /// <summary>
    /// The area name is copied alongside CodArea, so a process row can be shown without looking up
    /// its area.
    /// </summary>
    public string? Area { get; set; }

    public string? Nombre { get; set; }

    public bool Activo { get; set; }

    public bool EsInicial { get; set; }

    public int Orden { get; set; }

    public string? VersionBase64 { get; set; }
}
public sealed class ReparacionAreaGuardarRequest
{
    public string? IdempotencyKey { get; set; }

    /// <summary>
    /// CodArea is nullable here, so a request may omit it. ReparacionProcesoGuardarRequest, by
    /// contrast, holds its CodArea as a required non-null int.
    /// </summary>
    public int? CodArea { get; set; }

    public string? Nombre { get; set; }

    /// <summary>
    /// Activo defaults to true, so a request built without setting it marks the entry active.
    /// EsInicial defaults to false.
    /// </summary>
    public bool Activo { get; set; } = true;

    public bool EsInicial { get; set; }

    public int Orden { get; set; }

    public string? ExpectedVersionBase64 { get; set; }
}
public sealed class ReparacionProcesoGuardarRequest
{
    public string? IdempotencyKey { get; set; }

    public int? CodProceso { get; set; }

    public int CodArea { get; set; }

    public string? Nombre { get; set; }

    public bool Activo { get; set; } = true;

    public bool EsInicial { get; set; }

    public int Orden { get; set; }

    public string? ExpectedVersionBase64 { get; set; }
}
public sealed class ReparacionCatalogoInactivarRequest
{
    public string? IdempotencyKey { get; set; }

    /// <summary>
    /// A single int. The shape itself does not say whether Codigo names an area or a process.
    /// </summary>
    public int Codigo { get; set; }

    public string? ExpectedVersionBase64 { get; set; }
}
public sealed class ReparacionCatalogoResultDto
{
    public bool Exito { get; set; }

    public int Codigo { get; set; }

    public string? VersionBase64 { get; set; }

    public string? IdempotencyKey { get; set; }
}
public sealed class ReparacionConsultaPublicaRequest
{
    public string? TipoIdentificacion { get; set; }

    public string? Identificacion { get; set; }

    public string? Codigo { get; set; }
}
public sealed class ReparacionPublicaDto
{
    public bool Encontrada { get; set; }

    /// <summary>
    /// Ficha is text here, while the internal DTOs carry the ficha code as an int CodFicha.
    /// </summary>
    public string? Ficha { get; set; }

    public string? Articulo { get; set; }

    public string? IdentificacionEnmascarada { get; set; }

    public string? Estado { get; set; }

    public string? Area { get; set; }

    public string? Proceso { get; set; }

    public DateTime? ActualizadoUtc { get; set; }

    /// <summary>
    /// Starts as an empty list, so a not-found result still has a non-null Historial.
    /// </summary>
    public List<ReparacionEventoPublicoDto> Historial { get; set; } = new();
}
public sealed class ReparacionEventoPublicoDto
{
    public string? Estado { get; set; }

    public string? Mensaje { get; set; }

    /// <summary>
    /// Non-nullable, so an unset event reads as DateTime's default value.
    /// </summary>
    public DateTime FechaUtc { get; set; }
}
