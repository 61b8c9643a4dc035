/*
 * Plain data classes for the CRM area: opportunities, activities, documents, data-holder requests,
 * privacy purposes, the customer file, tags and segments, campaigns and their email sending,
 * marketing channel settings, and repair notifications. None of them has behaviour. The composite
 * ones nest others: the customer file holds contacts, open opportunities, repairs, equipment and a
 * finance block, a campaign holds its results, and a segment holds its criteria. Inputs that carry
 * VersionEsperada sit beside outputs that expose VersionActual, so a caller can send back the
 * version it last read. Collection and nested-object properties are created in their initialisers,
 * so a freshly built instance has empty lists rather than null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Read model of an opportunity. It carries both ids and display text for the account and the
    /// stage (CuentaNombre beside CrmCuentaId, Etapa beside CrmEtapaId). Nothing in this class
    /// keeps each pair consistent.
    /// </summary>
    public sealed class CrmOportunidadDto
    {
        public Guid CrmOportunidadId { get; set; }
        public int CodEmpresa { get; set; }
        public Guid CrmCuentaId { get; set; }
        public string? CuentaNombre { get; set; }
        public Guid? CrmContactoId { get; set; }
        public int CrmPipelineId { get; set; }
        public int CrmEtapaId { get; set; }
        public string Etapa { get; set; }
        public string Titulo { get; set; }
        public decimal ValorEstimado { get; set; }
        public string Moneda { get; set; }
        /// <summary>
        /// Probabilidad is a plain decimal. The type puts no range on it, so any bound has to be
        /// checked wherever the value is set.
        /// </summary>
        public decimal Probabilidad { get; set; }
        public DateTime? FechaCierreEsperada { get; set; }
        public string Estado { get; set; }
        public string? MotivoPerdida { get; set; }
        public string? ProximaAccion { get; set; }
        public DateTime? ProximaAccionUtc { get; set; }
        public string? UsuarioResponsable { get; set; }
        /// <summary>
        /// This is the value a caller echoes back as VersionEsperada when it asks for a stage
        /// change with CrmOportunidadCambiarEtapaInputDto.
        /// </summary>
        public int VersionActual { get; set; }
        public DateTime FechaModificacionUtc { get; set; }
    }

    /// <summary>
    /// Stage-change request. It carries no opportunity id, so the target has to be identified
    /// outside this object. Both reason fields are optional strings.
    /// </summary>
    public sealed class CrmOportunidadCambiarEtapaInputDto
    {
        public int CodEmpresa { get; set; }
        public int CrmEtapaId { get; set; }
        /// <summary>
        /// Holds the version the caller last saw, to be compared with the opportunity's
        /// VersionActual.
        /// </summary>
        public int VersionEsperada { get; set; }
        public string? MotivoPerdida { get; set; }
        public string? MotivoCambio { get; set; }
    }

    /// <summary>
    /// An activity points at its owner through the pair EntidadTipo plus EntidadId. The Guid alone
    /// does not say which kind of record it belongs to, so both values must always travel together.
    /// </summary>
    public sealed class CrmActividadDto
    {
        public Guid CrmActividadId { get; set; }
        public int CodEmpresa { get; set; }
        public string EntidadTipo { get; set; }
        public Guid EntidadId { get; set; }
        public string Tipo { get; set; }
        public string Asunto { get; set; }
        public string? Detalle { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// Prioridad is a byte, which limits it to 0–255. Any narrower scale is not expressed here.
        /// </summary>
        public byte Prioridad { get; set; }
        public DateTime? FechaProgramadaUtc { get; set; }
        public DateTime? FechaCompletadaUtc { get; set; }
        public string? Resultado { get; set; }
        public string? UsuarioResponsable { get; set; }
        public int VersionActual { get; set; }
    }

    /// <summary>
    /// Both owner ids are nullable, so a document can hang from an account, an opportunity, both,
    /// or neither.
    /// </summary>
    public sealed class CrmDocumentoDto
    {
        public Guid CrmDocumentoId { get; set; }
        public int CodEmpresa { get; set; }
        public Guid? CrmCuentaId { get; set; }
        public Guid? CrmOportunidadId { get; set; }
        public string TipoDocumento { get; set; }
        public string Titulo { get; set; }
        public string Clasificacion { get; set; }
        public string Estado { get; set; }
        public int VersionVigente { get; set; }
        /// <summary>
        /// Null means no retention date is recorded. It is distinct from any actual date.
        /// </summary>
        public DateTime? ConservarHastaUtc { get; set; }
        public DateTime FechaModificacionUtc { get; set; }
    }

    /// <summary>
    /// Input for registering a holder request. Its status, id and reception date appear only on
    /// CrmSolicitudTitularDto, whose FechaRecepcionUtc is non-nullable while the deadline stays
    /// optional.
    /// </summary>
    public sealed class CrmSolicitudTitularInputDto
    {
        public int CodEmpresa { get; set; }
        public Guid? CrmCuentaId { get; set; }
        public string TipoSolicitud { get; set; }
        public string? IdentidadSolicitante { get; set; }
        public string? MedioRespuesta { get; set; }
        public string? Detalle { get; set; }
        public DateTime? FechaLimiteUtc { get; set; }
        public string? UsuarioResponsable { get; set; }
    }

    public sealed class CrmSolicitudTitularDto
    {
        public Guid CrmSolicitudTitularId { get; set; }
        public int CodEmpresa { get; set; }
        public Guid? CrmCuentaId { get; set; }
        public string TipoSolicitud { get; set; }
        public string? IdentidadSolicitante { get; set; }
        public string? MedioRespuesta { get; set; }
        public string? Detalle { get; set; }
        public string Estado { get; set; }
        public DateTime FechaRecepcionUtc { get; set; }
        public DateTime? FechaLimiteUtc { get; set; }
        public string? UsuarioResponsable { get; set; }
    }

    /// <summary>
    /// A processing purpose with its legal basis text and three independent flags. EsMarketing,
    /// RequiereConsentimiento and Activa are not tied to one another by the type.
    /// </summary>
    public sealed class CrmFinalidadDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string BaseLegitimacion { get; set; }
        public bool EsMarketing { get; set; }
        public bool RequiereConsentimiento { get; set; }
        public bool Activa { get; set; }
    }

    /// <summary>
    /// Summary counters next to the list of purposes. FinalidadesActivas is stored separately and
    /// is not computed from Finalidades here.
    /// </summary>
    public sealed class CrmPrivacidadResumenDto
    {
        public int FinalidadesActivas { get; set; }
        public int ConsentimientosVigentesMarketing { get; set; }
        public int ExclusionesActivas { get; set; }
        public int SolicitudesPendientes { get; set; }
        public List<CrmFinalidadDto> Finalidades { get; set; } = new();
    }

    /// <summary>
    /// Salesperson reference. The seller code and name are required text, while the linked login
    /// user is optional.
    /// </summary>
    public sealed class CrmVendedorDto
    {
        public string CodVendedor { get; set; }
        public string Nombre { get; set; }
        public string? Usuario { get; set; }
    }

    /// <summary>
    /// Customer file that joins the ERP customer record (code, tax id, credit days, block flag)
    /// with CRM account data. Because CrmCuentaId is nullable, the file can describe a customer
    /// that has no CRM account. In that case TipoCuenta is null too and VersionCuenta holds its
    /// default of 0.
    /// </summary>
    public sealed class CrmFichaClienteDto
    {
        public int CodEmpresa { get; set; }
        public string CodCliente { get; set; }
        public string Nombre { get; set; }
        public string? Ruc { get; set; }
        public string? Telefono { get; set; }
        public string? Correo { get; set; }
        public string? Direccion { get; set; }
        public bool Bloqueado { get; set; }
        public int CreditoDias { get; set; }
        public Guid? CrmCuentaId { get; set; }
        public string? TipoCuenta { get; set; }
        public int VersionCuenta { get; set; }
        /// <summary>Responsable CRM actual de la cuenta.</summary>
        public CrmVendedorDto? Responsable { get; set; }
        /// <summary>Responsable sugerido por la cartera ERP, cuando difiere.</summary>
        public CrmVendedorDto? ResponsableSugerido { get; set; }
        /// <summary>
        /// PuedeVerFinanzas sits beside Finanzas.Visible. The two flags are separate properties and
        /// the type does not derive one from the other.
        /// </summary>
        public bool PuedeVerFinanzas { get; set; }
        public int MesesConsultados { get; set; }
        public List<CrmContactoDto> Contactos { get; set; } = new();
        public List<CrmOportunidadDto> OportunidadesAbiertas { get; set; } = new();
        public List<CrmFichaReparacionDto> Reparaciones { get; set; } = new();
        /// <summary>Equipos recibidos alguna vez por reparar.</summary>
        public List<CrmEquipoDto> Equipos { get; set; } = new();
        /// <summary>
        /// Finanzas is created in its initialiser, so readers can reach Finanzas.Documentos without
        /// a null check on a new instance.
        /// </summary>
        public CrmFichaFinanzasDto Finanzas { get; set; } = new();
    }

    /// <summary>
    /// Financial block of the customer file. All amounts are decimal, and the document list starts
    /// empty.
    /// </summary>
    public sealed class CrmFichaFinanzasDto
    {
        public bool Visible { get; set; }
        public decimal LimiteCredito { get; set; }
        public decimal SaldoPendiente { get; set; }
        public decimal VentasPeriodo { get; set; }
        public decimal CobrosPeriodo { get; set; }
        public List<CrmFichaDocumentoDto> Documentos { get; set; } = new();
    }

    /// <summary>
    /// A financial document row identified by the Tipo text plus an integer Id. Saldo is nullable,
    /// so "no balance applies" stays distinct from a balance of 0.
    /// </summary>
    public sealed class CrmFichaDocumentoDto
    {
        public string Tipo { get; set; }
        public int Id { get; set; }
        public string? Numero { get; set; }
        public DateTime? Fecha { get; set; }
        public decimal Total { get; set; }
        public decimal? Saldo { get; set; }
        public string? Estado { get; set; }
    }

    /// <summary>
    /// One repair order of the customer. CodFicha is the same int key that CrmReparacionAvisoDto
    /// uses. The Abierta flag and the free-text Estado are kept as separate values.
    /// </summary>
    public sealed class CrmFichaReparacionDto
    {
        public int CodFicha { get; set; }
        public DateTime? FechaRecepcion { get; set; }
        public string? Articulo { get; set; }
        public string? Identificador { get; set; }
        public bool Abierta { get; set; }
        public string? Estado { get; set; }
        public decimal ValorReparacion { get; set; }
    }

    /// <summary>
    /// Strings here default to "" instead of null. An omitted seller code or reason therefore shows
    /// up as an empty string, so checks should test for empty text rather than null.
    /// </summary>
    public sealed class CrmAsignarResponsableInputDto
    {
        public int CodEmpresa { get; set; }
        public string CodVendedor { get; set; } = "";
        public string Motivo { get; set; } = "";
    }

    /// <summary>
    /// Links a CRM account to an ERP customer code. The code defaults to "" when omitted.
    /// </summary>
    public sealed class CrmVincularClienteInputDto
    {
        public int CodEmpresa { get; set; }
        public string CodCliente { get; set; } = "";
    }

    /// <summary>
    /// Contact status change with optimistic version check. Estado and Motivo default to empty
    /// strings.
    /// </summary>
    public sealed class CrmContactoEstadoInputDto
    {
        public int CodEmpresa { get; set; }
        public int VersionEsperada { get; set; }
        public string Estado { get; set; } = "";
        public string Motivo { get; set; } = "";
    }

    // ── Etiquetas y segmentos ────────────────────────────────────────────────

    public sealed class CrmEtiquetaAsignarInputDto
    {
        /// <summary>
        /// One tag applied to many accounts in a single request. The Quitar flag switches the
        /// request to removal, and an empty CuentaIds list is a valid, do-nothing request.
        /// </summary>
        public int CodEmpresa { get; set; }
        public int CrmEtiquetaId { get; set; }
        public List<Guid> CuentaIds { get; set; } = new();
        public bool Quitar { get; set; }
    }

    /// <summary>
    /// Outcome of a bulk tag request. It reports how many accounts were processed and, separately,
    /// how many actually changed.
    /// </summary>
    public sealed class CrmEtiquetaAsignarResultadoDto
    {
        public int Procesadas { get; set; }
        public int Cambiadas { get; set; }
    }

    /// <summary>Criterio de un segmento. Tipo: VENDEDOR | ETIQUETA | DIAS_ULTIMA_COMPRA | MONTO_PERIODO.</summary>
    public sealed class CrmSegmentoCriterioDto
    {
        /// <summary>
        /// Per the summary above, the needed inputs vary with Tipo: list-style criteria fit
        /// Valores, a day-based one fits Dias (e.g. Dias = 90), and an amount-based one fits Monto
        /// (e.g. Monto = 1500.00). Properties a criterion does not use stay null or empty.
        /// </summary>
        public string Tipo { get; set; } = "";
        public List<string> Valores { get; set; } = new();
        public int? Dias { get; set; }
        public decimal? Monto { get; set; }
    }

    /// <summary>
    /// Stored segment definition. UltimoConteo and UltimoConteoUtc are both nullable, which lets a
    /// segment that was never counted carry no figure at all.
    /// </summary>
    public sealed class CrmSegmentoDto
    {
        public Guid CrmSegmentoId { get; set; }
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public List<CrmSegmentoCriterioDto> Criterios { get; set; } = new();
        public bool Activo { get; set; }
        public int? UltimoConteo { get; set; }
        public DateTime? UltimoConteoUtc { get; set; }
        public int VersionActual { get; set; }
        public DateTime FechaModificacionUtc { get; set; }
    }

    /// <summary>
    /// Preview request. It takes a criteria list of the same type a segment stores, so criteria can
    /// be previewed without saving a segment first. Limite defaults to 50.
    /// </summary>
    public sealed class CrmSegmentoVistaPreviaInputDto
    {
        public int CodEmpresa { get; set; }
        public List<CrmSegmentoCriterioDto> Criterios { get; set; } = new();
        /// <summary>Máximo de cuentas en la muestra; 0 = solo conteo.</summary>
        public int Limite { get; set; } = 50;
    }

    /// <summary>
    /// Per-account preview row. By the definition in the comment below, ContactosElegibles can
    /// never exceed ContactosConCorreo. For example, 4 contacts with email and 1 marketing opt-out
    /// give 3 eligible.
    /// </summary>
    public sealed class CrmSegmentoMiembroDto
    {
        public Guid CrmCuentaId { get; set; }
        public string Nombre { get; set; } = "";
        public string CodClientes { get; set; } = "";
        public string Responsable { get; set; } = "";
        public int ContactosConCorreo { get; set; }
        /// <summary>Contactos con correo y sin baja de marketing: a quienes alcanzaría una campaña.</summary>
        public int ContactosElegibles { get; set; }
    }

    /// <summary>
    /// Totals for the whole segment plus a sample list. With Limite = 50 and 180 matching accounts,
    /// Cuentas is 180 while Muestra holds at most 50 rows, and with Limite = 0 Muestra stays empty.
    /// </summary>
    public sealed class CrmSegmentoVistaPreviaDto
    {
        /// <summary>Cuentas que cumplen el criterio en total (no las de la muestra).</summary>
        public int Cuentas { get; set; }
        public int ContactosConCorreo { get; set; }
        public int ContactosElegibles { get; set; }
        public List<CrmSegmentoMiembroDto> Muestra { get; set; } = new();
    }


    // ── Campañas ──────────────────────────────────────────────────────────────

    public sealed class CrmCampaniaInputDto
    {
        /// <summary>
        /// Campaign create/edit input. The end date and the segment are optional, text fields
        /// default to "", and VersionEsperada carries the version read before editing.
        /// </summary>
        public int CodEmpresa { get; set; }
        public string Nombre { get; set; } = "";
        public string Objetivo { get; set; } = "";
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public Guid? CrmSegmentoId { get; set; }
        public string AsuntoPlantilla { get; set; } = "";
        public string CuerpoPlantilla { get; set; } = "";
        public decimal Costo { get; set; }
        public int VersionEsperada { get; set; }
    }

    /// <summary>
    /// Campaign status change. The target Estado is free text, so valid values are not limited by
    /// the type.
    /// </summary>
    public sealed class CrmCampaniaEstadoInputDto
    {
        public int CodEmpresa { get; set; }
        public string Estado { get; set; } = "";
        public int VersionEsperada { get; set; }
    }

    /// <summary>
    /// Two groups of figures. The first covers commercial results (leads, opportunities, attributed
    /// invoices and sales, money as decimal); the second covers the email funnel counts that
    /// follow.
    /// </summary>
    public sealed class CrmCampaniaResultadosDto
    {
        public decimal Costo { get; set; }
        public int Leads { get; set; }
        public int LeadsConvertidos { get; set; }
        public int Oportunidades { get; set; }
        public int OportunidadesGanadas { get; set; }
        public decimal ValorGanado { get; set; }
        public int FacturasAtribuidas { get; set; }
        public decimal VentasAtribuidas { get; set; }
        // Embudo de correo.
        public int Encolados { get; set; }
        public int Enviados { get; set; }
        public int Pendientes { get; set; }
        public int Rebotados { get; set; }
        public int Excluidos { get; set; }
        public int Bajas { get; set; }
    }

    /// <summary>
    /// Campaign read model. Resultados is created in its initialiser, and SegmentoNombre defaults
    /// to "" even when CrmSegmentoId is null.
    /// </summary>
    public sealed class CrmCampaniaDto
    {
        public Guid CrmCampaniaId { get; set; }
        public string Nombre { get; set; } = "";
        public string Objetivo { get; set; } = "";
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public Guid? CrmSegmentoId { get; set; }
        public string SegmentoNombre { get; set; } = "";
        public string Estado { get; set; } = "";
        public string AsuntoPlantilla { get; set; } = "";
        public string CuerpoPlantilla { get; set; } = "";
        public decimal Costo { get; set; }
        public CrmCampaniaResultadosDto Resultados { get; set; } = new();
        public int VersionActual { get; set; }
        public DateTime FechaModificacionUtc { get; set; }
    }

    /// <summary>
    /// Links or unlinks a record to a campaign through the same EntidadTipo plus EntidadId pair
    /// used by activities. Quitar selects unlinking.
    /// </summary>
    public sealed class CrmCampaniaAtribuirInputDto
    {
        public int CodEmpresa { get; set; }
        public string EntidadTipo { get; set; } = "";
        public Guid EntidadId { get; set; }
        public bool Quitar { get; set; }
    }

    /// <summary>
    /// Send request. It carries only the company and the version check; the recipients come from
    /// elsewhere.
    /// </summary>
    public sealed class CrmCampaniaEnviarInputDto
    {
        public int CodEmpresa { get; set; }
        public int VersionEsperada { get; set; }
    }

    /// <summary>
    /// Dry run of a campaign send. It lists the recipients and the eligible and excluded counts,
    /// and echoes the hourly limit.
    /// </summary>
    public sealed class CrmCampaniaEnvioPreviaDto
    {
        public List<CrmCampaniaDestinatarioDto> Destinatarios { get; set; } = new();
        /// <summary>Destinatarios que se encolarían.</summary>
        public int Elegibles { get; set; }
        /// <summary>Cuentas del segmento que quedaron fuera.</summary>
        public int Excluidos { get; set; }
        public int LimitePorHora { get; set; }
        /// <summary>False si la empresa no tiene marketing habilitado: no se enviaría nada.</summary>
        public bool MarketingHabilitado { get; set; }
        public string AsuntoEjemplo { get; set; } = "";
        /// <summary>Cuerpo de ejemplo renderizado con el primer destinatario, para revisarlo antes de aprobar.</summary>
        public string CuerpoEjemploHtml { get; set; } = "";
    }

    /// <summary>
    /// Result of one queued batch, numbered by Lote. The first and last send times are nullable,
    /// which allows a batch in which nothing was queued. ExcluidosPorMotivo groups the exclusions
    /// by reason text.
    /// </summary>
    public sealed class CrmCampaniaEnvioResultadoDto
    {
        public int Lote { get; set; }
        public int Encolados { get; set; }
        public int Excluidos { get; set; }
        public DateTime? PrimerEnvioUtc { get; set; }
        public DateTime? UltimoEnvioUtc { get; set; }
        public int LimitePorHora { get; set; }
        public int VersionCampania { get; set; }
        /// <summary>Por qué quedaron fuera del lote, agrupado por motivo.</summary>
        public Dictionary<string, int> ExcluidosPorMotivo { get; set; } = new();
    }

    /// <summary>
    /// One recipient line inside a batch, keyed by a long id. CorreoSolicitudId has the same type
    /// and name as CrmCorreoDetalleDto.CorreoSolicitudId and stays null for lines that were never
    /// queued.
    /// </summary>
    public sealed class CrmCampaniaEnvioDto
    {
        public long CrmCampaniaEnvioId { get; set; }
        public int Lote { get; set; }
        public Guid CrmCuentaId { get; set; }
        public string Cuenta { get; set; } = "";
        public Guid? CrmContactoId { get; set; }
        public string Correo { get; set; } = "";
        /// <summary>ENCOLADO o EXCLUIDO.</summary>
        public string Estado { get; set; } = "";
        public string MotivoExclusion { get; set; } = "";
        public long? CorreoSolicitudId { get; set; }
        // Estado del correo ya encolado; vacío si fue excluido antes de encolarse.
        public string EstadoCorreo { get; set; } = "";
        public DateTime? ProgramadoUtc { get; set; }
        public DateTime? BajaUtc { get; set; }
    }

    // ── Canal de correo CRM y marketing controlado ───────────────────────────

    public sealed class CrmMarketingConfiguracionDto
    {
        /// <summary>Si el módulo CRM está habilitado para la empresa.</summary>
        public bool CrmHabilitado { get; set; }
        /// <summary>
        /// Marketing switch and hourly sending cap, reported alongside the CRM enablement flag.
        /// </summary>
        public bool MarketingHabilitado { get; set; }
        public int LimitePorHora { get; set; }
    }

    /// <summary>
    /// Settings update. If the caller omits LimitePorHora, it defaults to 100.
    /// </summary>
    public sealed class CrmMarketingConfiguracionInputDto
    {
        public int CodEmpresa { get; set; }
        public bool MarketingHabilitado { get; set; }
        public int LimitePorHora { get; set; } = 100;
    }

    /// <summary>
    /// Request to build a WhatsApp link from free text. It carries only the company and the
    /// message.
    /// </summary>
    public sealed class CrmWhatsAppEnlaceInputDto
    {
        public int CodEmpresa { get; set; }
        public string Texto { get; set; } = "";
    }

    /// <summary>
    /// Link result. Permitido with Motivo report whether the link may be used, and
    /// TelefonoNormalizado holds the phone in the form placed into Url.
    /// </summary>
    public sealed class CrmWhatsAppEnlaceDto
    {
        public bool Permitido { get; set; }
        public string Motivo { get; set; } = "";
        public string TelefonoNormalizado { get; set; } = "";
        public string Url { get; set; } = "";
        public string Texto { get; set; } = "";
    }

    // ── Avisos automáticos de reparación ─────────────────────────────────────

    /// <summary>Hitos de la reparación que producen aviso.</summary>
    public static class CrmReparacionEventos
    {
        /// <summary>
        /// Upper-case string codes used as Evento values in CrmReparacionPlantillaDto and
        /// CrmReparacionAvisoDto. Because those properties are plain strings, any comparison must
        /// match this exact text.
        /// </summary>
        public const string Recibida = "RECIBIDA";
        public const string Diagnostico = "DIAGNOSTICO";
        public const string ListaEntrega = "LISTA_ENTREGA";
        public const string SinSolucion = "SIN_SOLUCION";
        public const string Entregada = "ENTREGADA";

        /// <summary>Eventos que necesitan una plantilla para poder salir.</summary>
        public static readonly string[] Todos =
            { Recibida, Diagnostico, ListaEntrega, SinSolucion, Entregada };
    }

    /// <summary>
    /// Repair notice settings. Every per-event flag defaults to true while Habilitado defaults to
    /// false, so a new instance has all events selected but the feature itself off. Version is
    /// text, and PostservicioDias is nullable.
    /// </summary>
    public sealed class CrmReparacionAvisoConfigDto
    {
        public int CodEmpresa { get; set; }
        public bool Habilitado { get; set; }
        public bool AvisarRecibida { get; set; } = true;
        public bool AvisarDiagnostico { get; set; } = true;
        public bool AvisarListaEntrega { get; set; } = true;
        public bool AvisarSinSolucion { get; set; } = true;
        public bool AvisarEntregada { get; set; } = true;
        public bool AvisoInternoHabilitado { get; set; }
        public string ResponderA { get; set; } = "";
        public int? PostservicioDias { get; set; }
        public bool SeguimientoPublico { get; set; }
        public List<CrmReparacionPlantillaDto> Plantillas { get; set; } = new();
        public string Version { get; set; } = "";
    }

    public sealed class CrmReparacionPlantillaDto
    {
        /// <summary>RECIBIDA | DIAGNOSTICO | LISTA_ENTREGA | SIN_SOLUCION | ENTREGADA.</summary>
        public string Evento { get; set; } = "";
        public string Canal { get; set; } = "CORREO"; // CORREO | WHATSAPP
        public string Asunto { get; set; } = "";
        public string Cuerpo { get; set; } = "";
        /// <summary>
        /// A template is active unless set otherwise.
        /// </summary>
        public bool Activa { get; set; } = true;
        /// <summary>True si el usuario no la guardó y la edición representa la línea base del sistema.</summary>
        public bool PorDefecto { get; set; }
    }

    /// <summary>
    /// One notice record per repair order event. CodFicha matches CrmFichaReparacionDto.CodFicha.
    /// The optional CorreoSolicitudId and CrmActividadId link the notice to the queued email and to
    /// the activity log entry.
    /// </summary>
    public sealed class CrmReparacionAvisoDto
    {
        public long CrmReparacionAvisoId { get; set; }
        public int CodFicha { get; set; }
        public string Evento { get; set; } = "";
        public string Canal { get; set; } = "";
        public string Estado { get; set; } = "";
        public string MotivoOmision { get; set; } = "";
        /// <summary>Estado del correo ya encolado; vacío si el aviso no salió por correo.</summary>
        public string EstadoEnvio { get; set; } = "";
        public long? CorreoSolicitudId { get; set; }
        public Guid? CrmActividadId { get; set; }
        public string Destinatario { get; set; } = "";
        public string Texto { get; set; } = "";
        public DateTime FechaUtc { get; set; }
        public string CreadoPor { get; set; } = "";
    }

    /// <summary>
    /// List of notices together with the two enablement flags that explain why notices may be
    /// absent.
    /// </summary>
    public sealed class CrmReparacionAvisosDto
    {
        public bool CrmHabilitado { get; set; }
        public bool AvisosHabilitados { get; set; }
        public List<CrmReparacionAvisoDto> Avisos { get; set; } = new();
    }

    /// <summary>Solicitud completa, para mostrar el asunto, el cuerpo y los destinatarios
    /// reales en el estado de la bandeja.</summary>
    public sealed class CrmCorreoDetalleDto
    {
        /// <summary>
        /// Email request as queued. Recipients and CC are single strings rather than lists,
        /// Intentos counts attempts, and EnviadoUtc stays null until a send succeeds.
        /// </summary>
        public long CorreoSolicitudId { get; set; }
        public string Origen { get; set; } = "";
        public string ReferenciaTipo { get; set; } = "";
        public string ReferenciaId { get; set; } = "";
        public string Destinatarios { get; set; } = "";
        public string CopiaCc { get; set; } = "";
        public string Asunto { get; set; } = "";
        public string CuerpoHtml { get; set; } = "";
        public List<string> Adjuntos { get; set; } = new();
        public string Estado { get; set; } = "";
        public string UltimoError { get; set; } = "";
        public int Intentos { get; set; }
        public DateTime CreadoUtc { get; set; }
        public DateTime? EnviadoUtc { get; set; }
        public string ResponderA { get; set; } = "";
    }

    /// <summary>
    /// Both properties are optional in effect: CrmContactoId is nullable and Texto defaults to "".
    /// </summary>
    public sealed class CrmReparacionWhatsAppRequest
    {
        /// <summary>Si ya se eligió a quién atienden; null = resolver automáticamente.</summary>
        public Guid? CrmContactoId { get; set; }
        /// <summary>Texto final, ya confirmado por el usuario. Solo se usa en el confirmar.</summary>
        public string Texto { get; set; } = "";
    }

    /// <summary>El diálogo se abre siempre: si no puede abrir el WhatsApp, el usuario
    /// debe tener el mensaje a la mano para copiarlo. La bandera decide cuál estado se ve.</summary>
    public sealed class CrmReparacionWhatsAppDto
    {
        /// <summary>
        /// Permitido and Motivo decide which state the dialog shows. The other fields are still
        /// filled so the message can be copied by hand.
        /// </summary>
        public bool Permitido { get; set; }
        public string Motivo { get; set; } = "";
        /// <summary>Todos los números válidos del cliente; más de uno obliga a elegir.</summary>
        public List<CrmContextoContactoDto> Contactos { get; set; } = new();
        /// <summary>
        /// The contact actually chosen out of Contactos, with its display name and phone copied
        /// alongside.
        /// </summary>
        public Guid? CrmContactoId { get; set; }
        public string Contacto { get; set; } = "";
        public string Telefono { get; set; } = "";
        public string Texto { get; set; } = "";
        public string Url { get; set; } = "";
        /// <summary>Quedó registrado en la bitácora del CRM; vacío si la empresa
        /// no tiene CRM o no había orden que registrar.</summary>
        public Guid? CrmActividadId { get; set; }
    }

    /// <summary>
    /// Satisfaccion is an int with no initialiser, so an unset value is 0, which is outside the 1–5
    /// range stated below.
    /// </summary>
    public sealed class CrmEncuestaPostservicioRequest
    {
        /// <summary>1 a 5.</summary>
        public int Satisfaccion { get; set; }
        /// <summary>Opcional.</summary>
        public string Comentario { get; set; } = "";
    }

    /// <summary>Un equipo recibido alguna vez por reparar, con las reparaciones
    /// ya realizadas agrupadas bajo él.</summary>
    public sealed class CrmEquipoDto
    {
        /// <summary>
        /// CodActivo is a long key. Reparaciones is a stored count kept next to the Fichas list,
        /// and the type does not derive one from the other.
        /// </summary>
        public long CodActivo { get; set; }
        public string TipoIdentificacion { get; set; } = "";
        public string Identificacion { get; set; } = "";
        public string Articulo { get; set; } = "";
        public string Marca { get; set; } = "";
        public bool EnTaller { get; set; }
        public int Reparaciones { get; set; }
        public DateTime? UltimaRecepcion { get; set; }
        public Guid? CrmVehiculoId { get; set; }
        public List<CrmEquipoFichaDto> Fichas { get; set; } = new();
    }

    public class CrmActividadCerrarInputDto
    {
    }

    public class CrmActividadDetalleDto
    {
    }

    public class CrmActividadEstadoInputDto
    {
    }

    public class CrmActividadReasignarInputDto
    {
    }

    public class CrmActividadRegistrarInputDto
    {
    }

    public class CrmActividadReprogramarInputDto
    {
    }

    public class CrmCampaniaDestinatarioDto
    {
    }

    public class CrmClienteBusquedaDto
    {
    }

    public class CrmClienteLegacyDto
    {
    }

    public class CrmContactoActualizarInputDto
    {
    }

    public class CrmContactoDto
    {
    }

    public class CrmEquipoFichaDto
    {
    }

    public class CrmEtiquetaDto
    {
    }

    public class CrmEtiquetaInputDto
    {
    }

    public class CrmLeadCrearInputDto
    {
    }

    public class CrmOrdenTrabajoDetalleDto
    {
    }

    public class CrmOrdenTrabajoDetalleInputDto
    {
    }

    public class CrmSegmentoInputDto
    {
    }
}
