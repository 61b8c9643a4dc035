/*
 * Shapes for administering remittance companies: a paged filter and its page, list rows and
 * selector options, a read-only detail that nests tax validity versions, accounts and a log, one
 * input type per change, a shared result, and a versioned read configuration. Every input type
 * here carries an IdempotencyKey, and all of them except RemesadoraImpuestoNuevaInputDto and
 * RemesaPaisOrdenInputDto also carry a VersionEsperada string beside the VersionFila strings the
 * read shapes expose. Percentages and days travel as strings throughout, so parsing and rounding
 * are left to whoever reads or fills them.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Búsqueda paginada de remesadoras de la empresa activa.
    /// </summary>
    public class RemesadoraFiltroDto
    {
        /// <summary>Texto opcional por código o nombre comercial.</summary>
        public string Busqueda { get; set; }

        /// <summary>Filtro de estado.</summary>
        public string Estado { get; set; }

        /// <summary>Página solicitada.</summary>
        public int Pagina { get; set; } = 1;

        /// <summary>Filas por página.</summary>
        public int TamanoPagina { get; set; } = 25;
    }

    public class RemesadoraFilaDto
    {
        public int IdRemesadora { get; set; }
        public string Codigo { get; set; }
        public string NombreComercial { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// The percentages and the day limit are strings, so the value keeps whatever text and
        /// precision the producer wrote.
        /// </summary>
        public string PorcentajeComision { get; set; }
        public string EstadoImpuesto { get; set; }
        public string PorcentajeImpuesto { get; set; }
        public string ImpuestoHastaDia { get; set; }
        public bool CuentasConfiguradas { get; set; }
    }

    /// <summary>
    /// Remesadora consumible en selectores.
    /// </summary>
    public class RemesadoraOpcionEnvioDto
    {
        public int IdRemesadora { get; set; }
        public string Codigo { get; set; }
        public string NombreComercial { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// Bloqueos starts as an empty list, so callers can add to it or iterate it without a null
        /// check. Seleccionable is set on its own and is not derived from the list here.
        /// </summary>
        public bool Seleccionable { get; set; }
        public List<string> Bloqueos { get; set; } = new List<string>();
    }

    /// <summary>Página de listado administrativo.</summary>
    public class RemesadoraPaginaDto
    {
        public int TotalRegistros { get; set; }
        /// <summary>
        /// Nothing here links TotalPaginas to TotalRegistros or to the page size; each of the three
        /// numbers is set independently.
        /// </summary>
        public int TotalPaginas { get; set; }
        public int Pagina { get; set; }
        public List<RemesadoraFilaDto> Items { get; set; } = new List<RemesadoraFilaDto>();
    }

    /// <summary>
    /// Vigencia temporal de impuestos.
    /// </summary>
    public class RemesadoraImpuestoVigenciaDto
    {
        public int IdImpuesto { get; set; }
        public int NumeroVersion { get; set; }
        public string Modo { get; set; }
        public string Porcentaje { get; set; }
        public string BaseCalculo { get; set; }
        /// <summary>
        /// Both the UTC bounds and the day bounds are strings, so this type neither converts
        /// between them nor checks that they agree.
        /// </summary>
        public string VigenteDesdeUtc { get; set; }
        public string VigenteHastaUtc { get; set; }
        public string DesdeDia { get; set; }
        public string HastaDiaInclusive { get; set; }
        public string EstadoTemporal { get; set; }
        public string Motivo { get; set; }
        public string Soporte { get; set; }
        /// <summary>
        /// Anulada defaults to false; MotivoAnulacion stays null unless the producer sets it.
        /// </summary>
        public bool Anulada { get; set; }
        public string MotivoAnulacion { get; set; }
        public string Usuario { get; set; }
        public string VersionFila { get; set; }
    }

    /// <summary>
    /// Cuentas contables de la remesadora.
    /// </summary>
    public class RemesadoraCuentasDto
    {
        public bool Configuradas { get; set; }
        public string CodcuentaPrincipal { get; set; }
        public string NombreCuentaPrincipal { get; set; }
        public string CodcuentaImpuesto { get; set; }
        public string NombreCuentaImpuesto { get; set; }
        public string CodcuentaComision { get; set; }
        public string NombreCuentaComision { get; set; }
        public string VersionFila { get; set; }
    }

    /// <summary>
    /// Evento de la bitácora de la remesadora.
    /// </summary>
    public class RemesadoraBitacoraDto
    {
        public string Accion { get; set; }
        public string Detalle { get; set; }
        public string Usuario { get; set; }
        public string FechaUtc { get; set; }
    }

    /// <summary>
    /// Proyección de solo lectura de una remesadora con impuestos, cuentas y bitácora.
    /// </summary>
    public class RemesadoraDetalleDto
    {
        public int IdRemesadora { get; set; }
        public string Codigo { get; set; }
        public string NombreComercial { get; set; }
        public string RazonSocial { get; set; }
        public string Estado { get; set; }
        public string SitioWeb { get; set; }
        public string Contacto { get; set; }
        public string ReferenciaContrato { get; set; }
        public string PorcentajeComision { get; set; }
        public string VersionFila { get; set; }
        public string EstadoImpuesto { get; set; }
        public bool NoCobraImpuestoHoy { get; set; }
        public string AlertaImpuesto { get; set; }
        public bool Editable { get; set; }
        public string HoyOperativo { get; set; }
        public string ZonaHoraria { get; set; }
        /// <summary>
        /// Impuestos and Bitacora start empty and Cuentas starts as a new RemesadoraCuentasDto. An
        /// unfilled detail therefore reads Configuradas false with null account codes, not a null
        /// Cuentas.
        /// </summary>
        public List<RemesadoraImpuestoVigenciaDto> Impuestos { get; set; } =
            new List<RemesadoraImpuestoVigenciaDto>();
        public RemesadoraCuentasDto Cuentas { get; set; } =
            new RemesadoraCuentasDto();
        public List<RemesadoraBitacoraDto> Bitacora { get; set; } =
            new List<RemesadoraBitacoraDto>();
    }

    public class RemesadoraCuentaCatalogoDto
    {
        public string Codcuenta { get; set; }
        public string Nombre { get; set; }
    }

    public class RemesadoraCatalogosDto
    {
        /// <summary>
        /// False on a new instance, so a catalog that is never filled in grants no administration.
        /// </summary>
        public bool PuedeAdministrar { get; set; }
        public string HoyOperativo { get; set; }
        public string ZonaHoraria { get; set; }
        public List<RemesadoraCuentaCatalogoDto> CuentasMovimiento { get; set; } =
            new List<RemesadoraCuentaCatalogoDto>();
    }

    public class RemesaPaisDto
    {
        public string Codpais { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Nullable here, but a plain int in RemesaPaisOrdenItemDto. A read can report no order,
        /// while a reorder item always sends a number, 0 if omitted.
        /// </summary>
        public int? Orden { get; set; }
    }

    public class RemesadoraGuardarInputDto
    {
        public int IdRemesadora { get; set; }
        public string Codigo { get; set; }
        public string NombreComercial { get; set; }
        public string RazonSocial { get; set; }
        public string SitioWeb { get; set; }
        public string Contacto { get; set; }
        public string ReferenciaContrato { get; set; }
        public string PorcentajeComision { get; set; }
        public string VersionEsperada { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RemesadoraCambiarEstadoInputDto
    {
        public int IdRemesadora { get; set; }
        public string Estado { get; set; }
        public string Motivo { get; set; }
        public string VersionEsperada { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RemesadoraCuentasInputDto
    {
        public int IdRemesadora { get; set; }
        public string CodcuentaPrincipal { get; set; }
        public string CodcuentaImpuesto { get; set; }
        public string CodcuentaComision { get; set; }
        public string VersionEsperada { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RemesadoraImpuestoNuevaInputDto
    {
        public int IdRemesadora { get; set; }
        public string Modo { get; set; }
        public string Porcentaje { get; set; }
        public string DesdeDia { get; set; }
        public string HastaDiaInclusive { get; set; }
        public string Motivo { get; set; }
        public string Soporte { get; set; }
        /// <summary>
        /// Both flags default to false, so a caller has to set each one explicitly.
        /// </summary>
        public bool CerrarAnterior { get; set; }
        public bool Confirmado { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RemesadoraImpuestoCerrarInputDto
    {
        public int IdImpuesto { get; set; }
        public string HastaDiaInclusive { get; set; }
        /// <summary>
        /// CerrarAhora is a bool sent beside HastaDiaInclusive; this type does not decide which of
        /// the two applies.
        /// </summary>
        public bool CerrarAhora { get; set; }
        public string Motivo { get; set; }
        public string VersionEsperada { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RemesadoraImpuestoAnularInputDto
    {
        public int IdImpuesto { get; set; }
        public string Motivo { get; set; }
        public string VersionEsperada { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RemesaPaisOrdenItemDto
    {
        public string Codpais { get; set; }
        public int Orden { get; set; }
    }

    public class RemesaPaisOrdenInputDto
    {
        public string IdempotencyKey { get; set; }
        /// <summary>
        /// Starts empty, so an input without countries sends an empty list, not null.
        /// </summary>
        public List<RemesaPaisOrdenItemDto> Paises { get; set; } =
            new List<RemesaPaisOrdenItemDto>();
    }

    public class RemesadoraResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Campo { get; set; }
        /// <summary>
        /// Remesadora and Paises have no initializer, so they stay null unless the producer fills
        /// them. Campo is a separate string next to Code and Error.
        /// </summary>
        public RemesadoraDetalleDto Remesadora { get; set; }
        public List<RemesaPaisDto> Paises { get; set; }
    }

    /// <summary>
    /// Configuración de lectura de una remesadora.
    /// </summary>
    public class RemesadoraConfiguracionV1Dto
    {
        /// <summary>
        /// Contrato and ReglaSugerencia start with fixed literal values, so a new instance carries
        /// them even if the producer never sets them.
        /// </summary>
        public string Contrato { get; set; } = "RemesadoraLecturaV1";
        public int IdRemesadora { get; set; }
        public string Codigo { get; set; }
        public string NombreComercial { get; set; }
        public string Estado { get; set; }
        public string PorcentajeComision { get; set; }
        /// <summary>
        /// IdImpuesto and VersionImpuesto are nullable, so a configuration without a tax version
        /// reads null rather than 0.
        /// </summary>
        public int? IdImpuesto { get; set; }
        public int? VersionImpuesto { get; set; }
        public string ModoImpuesto { get; set; }
        public string PorcentajeImpuesto { get; set; }
        public string BaseCalculoImpuesto { get; set; }
        public string ImpuestoDesdeUtc { get; set; }
        public string ImpuestoHastaUtc { get; set; }
        public string ImpuestoMotivoNoCobro { get; set; }
        public string ImpuestoSoporteNoCobro { get; set; }
        public string EstadoImpuesto { get; set; }
        public string CodcuentaPrincipal { get; set; }
        public string CodcuentaImpuesto { get; set; }
        public string CodcuentaComision { get; set; }
        public bool PuedeGuardar { get; set; }
        public string EvaluadoEnUtc { get; set; }
        public string ReglaSugerencia { get; set; } = "TRUNCAR_2";
        /// <summary>
        /// Starts empty; PuedeGuardar defaults to false and is not computed from this list here.
        /// </summary>
        public List<string> Bloqueos { get; set; } = new List<string>();
    }
}
