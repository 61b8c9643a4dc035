/*
 * Data carriers with no methods, covering Proveedor records (lookups, account categories, atomic
 * save and delete, account change and revert, paging, search and contact edits), prize rounding,
 * article and general promotions, price-by-quantity policies and an atomic provision request.
 * Several result types share Success, Error and Code, and most add TraceId. Types nest inside one
 * another: the paging input wraps a filter of column filters, the paging result wraps a table, the
 * save result embeds an account-change result, and the board type collects several promotion
 * lists. Every list property starts as an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    //**7.1:ProveedorAuxDto
    public class ProveedorAuxDto
    {
        /// <summary>
        /// Holds a codproveedor with detalle, institucion, tipo, an int valido flag and a
        /// desde–hasta range. Both dates are non-nullable, so an unset range reads as
        /// DateTime.MinValue.
        /// </summary>
        public string? codproveedor { get; set; }
        public int codempresa { get; set; }
        public string? detalle { get; set; }
        public string? institucion { get; set; }
        public string? tipo { get; set; }
        public int valido { get; set; }
        public DateTime desde { get; set; }
        public DateTime hasta { get; set; }
    }
    //**7.2:ProveedorAuxListaDto
    public class ProveedorAuxListaDto
    {
        /// <summary>
        /// Has the same detalle, institucion, tipo and date fields as ProveedorAuxDto, but without
        /// codproveedor, codempresa or valido. Here the names are PascalCase, except tipo, so any
        /// mapping between the two types must account for the casing difference.
        /// </summary>
        public string? Detalle { get; set; }
        public DateTime Desde { get; set; }
        public DateTime Hasta { get; set; }
        public string? Institucion { get; set; }
        public string? tipo { get; set; }
    }
    //**7.3:ProveedorAuxValidarAcuerdoInputDto
    public class ProveedorAuxValidarAcuerdoInputDto
    {
        /// <summary>
        /// Pairs an acuerdo string and its tipo with the codproveedor and codempresa that it
        /// belongs to.
        /// </summary>
        public string? acuerdo { get; set; }
        public string? tipo { get; set; }
        public string? codproveedor { get; set; }
        public int codempresa { get; set; }
    }
    //**7.4:ProveedorCuentaCategoriaDto
    public class ProveedorCuentaCategoriaDto
    {
        /// <summary>
        /// Maps one codcategoria and tipo within a codempresa to four account codes:
        /// codcuentaAdelanto, codcuentaCxP, codcuentaCompra and codcuenta.
        /// </summary>
        public string? codcategoria { get; set; }
        public string? codcuentaAdelanto { get; set; }
        public string? codcuentaCxP { get; set; }
        public string? codcuentaCompra { get; set; }
        public string? codcuenta { get; set; }
        public int codempresa { get; set; }
        public string? tipo { get; set; }
    }
    //**7.5:ProveedorCuentaCategoriaListaDto
    public class ProveedorCuentaCategoriaListaDto
    {
        /// <summary>
        /// Grid row with codigo and Nombre, followed by four groups in declaration order, each made
        /// of a boton string, one of the four account codes from ProveedorCuentaCategoriaDto and a
        /// name string.
        /// </summary>
        public string? codigo { get; set; }
        public string? Nombre { get; set; }
        public string? boton1 { get; set; }
        public string? codcuentaAdelanto { get; set; }
        public string? nombrecuentaingreso1 { get; set; }
        public string? boton2 { get; set; }
        public string? codcuentaCxP { get; set; }
        public string? nombrecuentainventario { get; set; }
        public string? boton3 { get; set; }
        public string? codcuentaCompra { get; set; }
        public string? nombrecuentacosto { get; set; }
        public string? boton4 { get; set; }
        public string? codcuenta { get; set; }
        public string? nombrecuenta { get; set; }
    }
    //**7.6:ProveedorEliminarAtomicoResultDto
    public class ProveedorEliminarAtomicoResultDto
    {
        /// <summary>
        /// Failure details (Error, Code, TraceId, Retryable and PasoQueFallo, which names the
        /// failed step) are all nullable and stay null unless set. On success, only Success is
        /// expected to carry meaning.
        /// </summary>
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
    }
    //**7.7:ProveedorFiltroColumnaDto
    public class ProveedorFiltroColumnaDto
    {
        /// <summary>
        /// A single column filter. Both Campo and Valor default to empty strings, so they never
        /// start as null.
        /// </summary>
        public string Campo { get; set; } = "";
        public string Valor { get; set; } = "";
    }
    //**7.8:ProveedorGuardarAtomicoInputDto
    public class ProveedorGuardarAtomicoInputDto
    {
        /// <summary>
        /// Proveedor and every string here have no initializer, so they start as null even though
        /// they are declared non-nullable. The account fields, the years and the flags repeat those
        /// of ProveedorCuentaCambioInputDto, and the outcome of that change returns in
        /// ProveedorGuardarAtomicoResultDto.CambioCuentas.
        /// </summary>
        public bool EsNuevo { get; set; }
        public ProveedorDto Proveedor { get; set; }
        public string CuentaActivo { get; set; }
        public string CuentaCxP { get; set; }
        public bool GestionarCuentasV2 { get; set; }
        public string CuentaCxPAnteriorEsperada { get; set; }
        public int AnioActual { get; set; }
        public bool IncluirAnioAnterior { get; set; }
        public bool AplicarRetroactivo { get; set; }
        public string Usuario { get; set; }
    }
    //**7.9:ProveedorGuardarAtomicoResultDto
    public class ProveedorGuardarAtomicoResultDto
    {
        /// <summary>
        /// Extends the delete result's failure fields with Codproveedor, CodigoExistente, Aviso and
        /// the nested CambioCuentas. The strings are declared non-nullable but start as null, and
        /// CambioCuentas is null unless it is assigned.
        /// </summary>
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public string Codproveedor { get; set; }
        public string CodigoExistente { get; set; }
        public string Aviso { get; set; }
        public ProveedorCuentaCambioResultDto CambioCuentas { get; set; }
    }
    //**7.10:ProveedorCuentaAnioAnteriorDto
    public class ProveedorCuentaAnioAnteriorDto
    {
        /// <summary>
        /// Reports, for the year in AnioAnterior, an Estado string, a Disponible flag and an
        /// optional Motivo.
        /// </summary>
        public int AnioAnterior { get; set; }
        public string Estado { get; set; }
        public bool Disponible { get; set; }
        public string? Motivo { get; set; }
    }
    //**7.11:ProveedorCuentaCambioInputDto
    public class ProveedorCuentaCambioInputDto
    {
        /// <summary>
        /// Carries the new asset account and new liability account, along with
        /// CuentaPasivoAnteriorEsperada, the liability value the caller expects to replace.
        /// AnioActual and IncluirAnioAnterior choose the years. AplicarRetroactivo and
        /// GestionarCuentas are independent flags.
        /// </summary>
        public bool GestionarCuentas { get; set; }
        public string? Codproveedor { get; set; }
        public string? CuentaActivoNueva { get; set; }
        public string? CuentaPasivoAnteriorEsperada { get; set; }
        public string? CuentaPasivoNueva { get; set; }
        public int Codempresa { get; set; }
        public int AnioActual { get; set; }
        public bool IncluirAnioAnterior { get; set; }
        public bool AplicarRetroactivo { get; set; }
        public string? Usuario { get; set; }
    }
    //**7.12:ProveedorCuentaCambioResultDto
    public class ProveedorCuentaCambioResultDto
    {
        /// <summary>
        /// Counts are split by year: ComprobantesActual, LineasDcActual and LineasDpActual for
        /// AnioActual, then the same three for AnioAnterior. IdTransaccion matches the field that
        /// ProveedorCuentaRevertirInputDto takes.
        /// </summary>
        public string? IdTransaccion { get; set; }
        public string? CuentaAnterior { get; set; }
        public string? CuentaNueva { get; set; }
        public int AnioActual { get; set; }
        public int ComprobantesActual { get; set; }
        public int LineasDcActual { get; set; }
        public int LineasDpActual { get; set; }
        public int AnioAnterior { get; set; }
        public int ComprobantesAnterior { get; set; }
        public int LineasDcAnterior { get; set; }
        public int LineasDpAnterior { get; set; }
        public string Resultado { get; set; }
    }
    //**7.13:ProveedorCuentaRevertirInputDto
    public class ProveedorCuentaRevertirInputDto
    {
        /// <summary>
        /// Names the IdTransaccion to reverse, together with the company and the acting user.
        /// Usuario has no initializer, so it starts as null.
        /// </summary>
        public string? IdTransaccion { get; set; }
        public int Codempresa { get; set; }
        public string Usuario { get; set; }
    }
    //**7.14:ProveedorCuentaRevertirResultDto
    public class ProveedorCuentaRevertirResultDto
    {
        /// <summary>
        /// Unlike the change result, the reverse counts are not split by year: there is one total
        /// each for comprobantes, Dc lines and Dp lines.
        /// </summary>
        public string? IdTransaccion { get; set; }
        public int Codempresa { get; set; }
        public string Codproveedor { get; set; }
        public int ComprobantesRevertidos { get; set; }
        public int LineasDcRevertidas { get; set; }
        public int LineasDpRevertidas { get; set; }
        public string Resultado { get; set; }
    }
    //**7.15:ProveedorPaginadoFiltroDto
    public class ProveedorPaginadoFiltroDto
    {
        /// <summary>
        /// The defaults ask for Pagina 1 with 100 rows, ordered by "Nombre" in "ASC" direction.
        /// OrdenCampo and OrdenDireccion are free strings with no validation here.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "Nombre";
        public string OrdenDireccion { get; set; } = "ASC";
        public List<ProveedorFiltroColumnaDto> Filtros { get; set; } = new List<ProveedorFiltroColumnaDto>();
    }
    //**7.16:ProveedorPaginadoInputDto
    public class ProveedorPaginadoInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Filtro starts as a new filter object, so reading Filtro.Filtros on a fresh input finds
        /// an empty list instead of failing.
        /// </summary>
        public ProveedorPaginadoFiltroDto Filtro { get; set; } = new ProveedorPaginadoFiltroDto();
    }
    //**7.17:ProveedorPaginadoResultDto
    public class ProveedorPaginadoResultDto
    {
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public int PaginaActual { get; set; }
        public int TamanoPagina { get; set; }
        /// <summary>
        /// Datos starts as an empty table, so a result with zero rows still exposes non-null
        /// Columnas and Filas.
        /// </summary>
        public ProveedorTablaDto Datos { get; set; } = new ProveedorTablaDto();
    }
    //**7.18:ProveedorWhatsAppInputDto
    public class ProveedorWhatsAppInputDto
    {
        /// <summary>
        /// Carries only a Celular string, which may be null.
        /// </summary>
        public string? Celular { get; set; }
    }
    //**7.19:ProveedorWhatsAppResultDto
    public class ProveedorWhatsAppResultDto
    {
        /// <summary>
        /// Returns Success, Code and Error together with the Codproveedor, Ruc and Celular it
        /// matched. It has no TraceId.
        /// </summary>
        public bool Success { get; set; }
        public string? Code { get; set; }
        public string? Error { get; set; }
        public string? Codproveedor { get; set; }
        public string? Ruc { get; set; }
        public string? Celular { get; set; }
    }
    //**7.20:PremioRedondeoRegistrarInputDto
    public class PremioRedondeoRegistrarInputDto
    {
        /// <summary>
        /// Three int codes, for the retention, the prize movement and the invoice, identify the
        /// registration. Sucursal and Vendedor default to empty strings.
        /// </summary>
        public int Codempresa { get; set; }
        public int CodRetencion { get; set; }
        public int CodmovimientoPremio { get; set; }
        public int Codfactura { get; set; }
        public string Sucursal { get; set; } = "";
        public string Vendedor { get; set; } = "";
    }
    //**7.21:PremioRedondeoResultDto
    public class PremioRedondeoResultDto
    {
        /// <summary>
        /// Adds the Aplica and YaRegistrado flags, a Motivo, the decimal amounts Premio, Retencion,
        /// EntregarCalculado, Redondeo and EntregarPagado, the CodmovimientoRedondeo and the
        /// Articulo to the usual status fields. Motivo and Articulo default to empty.
        /// </summary>
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Aplica { get; set; }
        public bool YaRegistrado { get; set; }
        public string Motivo { get; set; } = "";
        public decimal Premio { get; set; }
        public decimal Retencion { get; set; }
        public decimal EntregarCalculado { get; set; }
        public decimal Redondeo { get; set; }
        public decimal EntregarPagado { get; set; }
        public int CodmovimientoRedondeo { get; set; }
        public string Articulo { get; set; } = "";
    }
    //**7.22:PremioRedondeoVistaPreviaDto
    public class PremioRedondeoVistaPreviaDto
    {
        /// <summary>
        /// Holds the same Aplica, Motivo, EntregarCalculado, Redondeo and EntregarPagado as
        /// PremioRedondeoResultDto, without registration identifiers or status fields.
        /// </summary>
        public bool Aplica { get; set; }
        public string Motivo { get; set; } = "";
        public decimal EntregarCalculado { get; set; }
        public decimal Redondeo { get; set; }
        public decimal EntregarPagado { get; set; }
    }
    //**7.23:PromocionArticuloDto
    public class PromocionArticuloDto
    {
        /// <summary>
        /// Amount and quantity rules are independent nullable pairs (PremioMonto with
        /// CondicionMonto, PremioCantidad with CondicionCantidad), so a row may set one, both or
        /// neither. The conditions are bytes. Activo defaults to true. FechaInicio is required,
        /// while FechaCaducidad is optional.
        /// </summary>
        public long Idpromocionarticulo { get; set; }
        public string Codarticulo { get; set; } = "";
        public string Nombre { get; set; } = "";
        public decimal? PremioMonto { get; set; }
        public byte? CondicionMonto { get; set; }
        public int? PremioCantidad { get; set; }
        public byte? CondicionCantidad { get; set; }
        public bool Activo { get; set; } = true;
        public bool RedondeoActivo { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaCaducidad { get; set; }
        public bool Caducada { get; set; }
        public int Ganadores { get; set; }
        public int Redondeos { get; set; }
        public string Descripcion { get; set; } = "";
    }
    //**7.24:PromocionArticulosGuardarDto
    public class PromocionArticulosGuardarDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Sends a whole set of article rows for one company, with a separate MarcarCatalogo2 flag.
        /// </summary>
        public List<PromocionArticuloDto> Filas { get; set; } = new List<PromocionArticuloDto>();
        public bool MarcarCatalogo2 { get; set; }
    }
    //**7.25:PromocionCaducarDto
    public class PromocionCaducarDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Idpromocionarticulo is a long, matching PromocionArticuloDto.Idpromocionarticulo.
        /// </summary>
        public long Idpromocionarticulo { get; set; }
    }
    //**7.26:PromocionesTableroDto
    public class PromocionesTableroDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Collects one company's policies, article promotions, general promotions, quantity price
        /// rules, winners and rounding records, each list empty until filled. EsBratetia sits
        /// alongside PromocionPoliticaDto.SoloBratetia.
        /// </summary>
        public bool EsBratetia { get; set; }
        public List<PromocionPoliticaDto> Politicas { get; set; } = new List<PromocionPoliticaDto>();
        public List<PromocionArticuloDto> Articulos { get; set; } = new List<PromocionArticuloDto>();
        public List<PromocionGeneralDto> Generales { get; set; } = new List<PromocionGeneralDto>();
        public List<PoliticaPrecioCantidadDto> PreciosCantidad { get; set; } = new List<PoliticaPrecioCantidadDto>();
        public List<PromocionGanadorDto> Ganadores { get; set; } = new List<PromocionGanadorDto>();
        public List<PromocionRedondeoDto> Redondeos { get; set; } = new List<PromocionRedondeoDto>();
    }
    //**7.27:PoliticaPrecioCantidadDto
    public class PoliticaPrecioCantidadDto
    {
        /// <summary>
        /// CantidadDesde is a decimal threshold, so fractional quantities are allowed. Codarticulo
        /// and both dates are nullable, and Activo defaults to true.
        /// </summary>
        public int Id { get; set; }
        public string? Codarticulo { get; set; }
        public string Codlista { get; set; } = "";
        public string Nombre { get; set; } = "";
        public decimal CantidadDesde { get; set; }
        public bool Activo { get; set; } = true;
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
    }
    //**7.28:PoliticaPrecioCantidadGuardarDto
    public class PoliticaPrecioCantidadGuardarDto
    {
        public int Codempresa { get; set; }
        public List<PoliticaPrecioCantidadDto> Filas { get; set; } = new List<PoliticaPrecioCantidadDto>();
    }
    //**7.29:PoliticaPrecioEscalasDto
    public class PoliticaPrecioEscalasDto
    {
        /// <summary>
        /// Pairs an Activa flag with the list of quantity rows it applies to.
        /// </summary>
        public bool Activa { get; set; }
        public List<PoliticaPrecioCantidadDto> Escalas { get; set; } = new List<PoliticaPrecioCantidadDto>();
    }
    //**7.30:PoliticaPrecioResolverResultDto
    public class PoliticaPrecioResolverResultDto
    {
        /// <summary>
        /// Besides the Aplica flag, returns the chosen Codlista, Precio and CantidadDesde with a
        /// Motivo. The strings default to empty.
        /// </summary>
        public bool Aplica { get; set; }
        public string Codlista { get; set; } = "";
        public decimal Precio { get; set; }
        public decimal CantidadDesde { get; set; }
        public string Motivo { get; set; } = "";
    }
    //**7.31:PromocionGanadorDto
    public class PromocionGanadorDto
    {
        /// <summary>
        /// Acumulado and Umbral are decimals kept side by side on each winner row. UsuarioEntrega
        /// and FechaEntrega are nullable and stay unset until a delivery is recorded, while
        /// FechaRegistro is always present.
        /// </summary>
        public long Id { get; set; }
        public long Idregla { get; set; }
        public int Codfactura { get; set; }
        public string Origen { get; set; } = "";
        public DateTime? Fecha { get; set; }
        public decimal Acumulado { get; set; }
        public decimal Umbral { get; set; }
        public string Regla { get; set; } = "";
        public string Condicion { get; set; } = "";
        public string Numero { get; set; } = "";
        public string Codcliente { get; set; } = "";
        public string Cliente { get; set; } = "";
        public string Estado { get; set; } = "";
        public string? UsuarioEntrega { get; set; }
        public DateTime? FechaEntrega { get; set; }
        public string Mensaje { get; set; } = "";
        public DateTime FechaRegistro { get; set; }
        public string DetalleInterno { get; set; } = "";
    }
    //**7.32:PromocionGeneralDto
    public class PromocionGeneralDto
    {
        /// <summary>
        /// Tipo defaults to "MONTO". MontoUmbral and NumeroGanador are both nullable, so a row can
        /// carry either kind of threshold.
        /// </summary>
        public int Idpromocion { get; set; }
        public string Codigo { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Tipo { get; set; } = "MONTO";
        public decimal? MontoUmbral { get; set; }
        public int? NumeroGanador { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public bool Activo { get; set; } = true;
        public string Estado { get; set; } = "";
        public bool Cumplida { get; set; }
    }
    //**7.33:PromocionGeneralesGuardarDto
    public class PromocionGeneralesGuardarDto
    {
        public int Codempresa { get; set; }
        public List<PromocionGeneralDto> Filas { get; set; } = new List<PromocionGeneralDto>();
    }
    //**7.34:PromocionGanadorEntregarDto
    public class PromocionGanadorEntregarDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Id is a long that matches PromocionGanadorDto.Id.
        /// </summary>
        public long Id { get; set; }
    }
    //**7.35:PromocionOperacionResultDto
    public class PromocionOperacionResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        /// <summary>
        /// Filas is an int that sits beside the status fields and TraceId.
        /// </summary>
        public int Filas { get; set; }
    }
    //**7.36:PromocionPoliticaDto
    public class PromocionPoliticaDto
    {
        public string Codpolitica { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        /// <summary>
        /// Codcuentaingresoegreso is the only nullable field. The Activa and Disponible flags are
        /// separate from SoloBratetia.
        /// </summary>
        public string? Codcuentaingresoegreso { get; set; }
        public bool SoloBratetia { get; set; }
        public bool Activa { get; set; }
        public bool Disponible { get; set; }
    }
    //**7.37:PromocionPoliticasGuardarDto
    public class PromocionPoliticasGuardarDto
    {
        public int Codempresa { get; set; }
        public List<PromocionPoliticaDto> Politicas { get; set; } = new List<PromocionPoliticaDto>();
    }
    //**7.38:PromocionPremioAvisoDto
    public class PromocionPremioAvisoDto
    {
        /// <summary>
        /// IdGanador is a long that matches PromocionGanadorDto.Id. Advertencia is a flag kept
        /// apart from Mensaje.
        /// </summary>
        public long IdGanador { get; set; }
        public string Origen { get; set; } = "";
        public string Condicion { get; set; } = "";
        public string Regla { get; set; } = "";
        public string Codcliente { get; set; } = "";
        public string Cliente { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public bool Advertencia { get; set; }
    }
    //**7.39:PromocionRedondeoDto
    public class PromocionRedondeoDto
    {
        /// <summary>
        /// Stores the same five decimal amounts as PremioRedondeoResultDto, together with the
        /// retention, invoice, article and promotion-article keys, a Fecha and a Usuario.
        /// </summary>
        public long Id { get; set; }
        public int CodRetencion { get; set; }
        public int Codfactura { get; set; }
        public string Codarticulo { get; set; } = "";
        public long Idpromocionarticulo { get; set; }
        public decimal Premio { get; set; }
        public decimal Retencion { get; set; }
        public decimal EntregarCalculado { get; set; }
        public decimal Redondeo { get; set; }
        public decimal EntregarPagado { get; set; }
        public DateTime Fecha { get; set; }
        public string Usuario { get; set; } = "";
    }
    //**7.40:ProveedorDto
    public class ProveedorDto
    {
        public string? codproveedor { get; set; }
        public string? nombre { get; set; }
        public string? razonsocial { get; set; }
        public string? direccion { get; set; }
        public string? direccion2 { get; set; }
        public string? tlf { get; set; }
        public string? ruc { get; set; }
        public string? aux { get; set; }
        public string? tipoproveedor { get; set; }
        public int sujeto { get; set; }
        /// <summary>
        /// porcreten is a double while saldo is a decimal. sujeto, credito, exterior and bloqueo
        /// are ints, while eliminadoLogico is a bool. fechaPago is held as a string, not a
        /// DateTime.
        /// </summary>
        public double porcreten { get; set; }
        public int codempresa { get; set; }
        public string? codtabuladorislr { get; set; }
        public string? correoelectronico { get; set; }
        public string? codtabuladorimun { get; set; }
        public int credito { get; set; }
        public decimal saldo { get; set; }
        public string? ir { get; set; }
        public string? iva { get; set; }
        public string? contacto { get; set; }
        public int exterior { get; set; }
        public string? fechaPago { get; set; }
        public string? cat1 { get; set; }
        public string? AcuertoM { get; set; }
        public string? SCI { get; set; }
        public int bloqueo { get; set; }
        public bool eliminadoLogico { get; set; }
    }
    //**7.41:ProveedorEstadoLogicoInputDto
    public class ProveedorEstadoLogicoInputDto
    {
        /// <summary>
        /// Identifies a single Proveedor by codproveedor and codempresa.
        /// </summary>
        public string? codproveedor { get; set; }
        public int codempresa { get; set; }
    }
    //**7.42:ProveedorTablaDto
    public class ProveedorTablaDto
    {
        /// <summary>
        /// A generic grid made of column names and rows of untyped object values. Both lists start
        /// empty.
        /// </summary>
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }
    //**7.43:ProveedorModificarCorreoInputDto
    public class ProveedorModificarCorreoInputDto
    {
        public string? correo { get; set; }
        public string? direccion { get; set; }
        public string? codproveedor { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// accion is an int passed with the correo, direccion and the Proveedor key.
        /// </summary>
        public int accion { get; set; }
    }
    //**7.44:ProveedorAgregarCuentaInputDto
    public class ProveedorAgregarCuentaInputDto
    {
        public string? codproveedor { get; set; }
        /// <summary>
        /// cuenta and cuentaP travel with the Proveedor key, and both may be null.
        /// </summary>
        public string? cuenta { get; set; }
        public string? cuentaP { get; set; }
        public int codempresa { get; set; }
    }
    //**7.45:ProveedorBuscarInputDto
    public class ProveedorBuscarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// termino is a nullable search string scoped to codempresa.
        /// </summary>
        public string? termino { get; set; }
    }
    //**7.46:ProveedorBuscarDto
    public class ProveedorBuscarDto
    {
        public string? codproveedor { get; set; }
        public string? nombre { get; set; }
        public string? razonsocial { get; set; }
        public string? direccion { get; set; }
        public string? tlf { get; set; }
        public string? ruc { get; set; }
        public string? aux { get; set; }
        public string? tipoproveedor { get; set; }
        public int sujeto { get; set; }
        public double porcreten { get; set; }
        /// <summary>
        /// Shares most fields with ProveedorDto and adds descripcionproveedor. It has no
        /// codempresa, saldo, direccion2 or bloqueo.
        /// </summary>
        public string? descripcionproveedor { get; set; }
        public string? codtabuladorislr { get; set; }
        public string? correoelectronico { get; set; }
        public string? codtabuladorimun { get; set; }
        public int credito { get; set; }
        public string? ir { get; set; }
        public string? iva { get; set; }
        public string? contacto { get; set; }
        public int exterior { get; set; }
    }
    //**7.47:ProvisionAtomicoInputDto
    public class ProvisionAtomicoInputDto
    {
        /// <summary>
        /// Modo and IdempotencyKey default to empty strings. The object properties (Provision,
        /// DatosFactura, Actividad, ComprobanteCabecera, RetencionpCabecera, Pago) have no
        /// initializer, so they start as null.
        /// </summary>
        public string Modo { get; set; } = "";
        public bool AnularPagos { get; set; }
        public int Codempresa { get; set; }
        public int Codprovision { get; set; }
        public ProvAtomCabeceraDto Provision { get; set; }
        public bool LlamarModificarDatosFactura { get; set; }
        public ProvAtomDatosFacturaDto DatosFactura { get; set; }
        public ProvAtomActividadDto Actividad { get; set; }
        /// <summary>
        /// Several steps come as a bool plus a number: BorrarDetalleComprobanteAntes with
        /// BorrarDetalleComprobanteNumero, LimpiarSustento14 with Sustento14Numero,
        /// BorrarRetencionpDetalleAntes with RetencionpDetalleCodRetencion, and the two retention
        /// flags with their cods. The numbers default to 0.
        /// </summary>
        public bool BorrarDetalleProvisionAntes { get; set; }
        public List<ProvAtomDetalleProvisionDto> DetallesProvision { get; set; } = new List<ProvAtomDetalleProvisionDto>();
        public bool BorrarDetalleComprobanteAntes { get; set; }
        public int BorrarDetalleComprobanteNumero { get; set; }
        public List<ProvAtomDetalleComprobanteDto> DetallesComprobante { get; set; } = new List<ProvAtomDetalleComprobanteDto>();
        public bool LimpiarSustento14 { get; set; }
        public int Sustento14Numero { get; set; }
        public bool BorrarRetencionpDetalleAntes { get; set; }
        public int RetencionpDetalleCodRetencion { get; set; }
        public List<ProvAtomRetencionpDetalleDto> RetencionpDetalles { get; set; } = new List<ProvAtomRetencionpDetalleDto>();
        public bool BorrarRetencionCompleta { get; set; }
        public int BorrarRetencionCod { get; set; }
        public bool ActualizarRetencionProvision { get; set; }
        public int ActualizarRetencionCod { get; set; }
        public List<ProvAtomTransporteRelacionDto> TransporteRelaciones { get; set; } = new List<ProvAtomTransporteRelacionDto>();
        /// <summary>
        /// ArticuloProv3Facturas is a plain list of strings, while the other collections hold typed
        /// rows.
        /// </summary>
        public List<string> ArticuloProv3Facturas { get; set; } = new List<string>();
        public List<ProvAtomCentroCostoDto> CentroCostos { get; set; } = new List<ProvAtomCentroCostoDto>();
        public bool SincronizarActivos { get; set; }
        public List<ProvAtomActivoDto> Activos { get; set; } = new List<ProvAtomActivoDto>();
        /// <summary>
        /// ComprobanteAccion and RetencionpCabAccion are free strings that default to empty. Each
        /// one sits beside the header object it goes with.
        /// </summary>
        public string ComprobanteAccion { get; set; } = "";
        public ProvAtomComprobanteCabDto ComprobanteCabecera { get; set; }
        public string RetencionpCabAccion { get; set; } = "";
        public ProvAtomRetencionpCabDto RetencionpCabecera { get; set; }
        public bool ArchivarRetencionCompleta { get; set; }
        public DocumentoPagoInputDto Pago { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
}
