/*
 * Plain data carriers with no behavior for a master waybill workflow. They cover listing masters
 * ready to send or already discarded, discarding masters in batches with one result per element,
 * and creating and tracking manifest or signal requests. They also cover reading manifest and
 * house lines and registering a master that has already been verified. A GalbezaLoteInputDto batch
 * is answered by a GalbezaLoteResultadoDto whose Items hold GalbezaResultadoItemDto entries keyed
 * by IdAWB. A GalbezaSolicitudInputDto carries either Parametros or SoloActivos depending on Tipo,
 * and its progress is read back as a GalbezaSolicitudDto. None of these classes validate values,
 * so every rule stated in the doc comments is left to the code that fills or reads them.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>Máster origen listo para enviar (cabecera, esOrigen=true).</summary>
    public class GalbezaBandejaItemDto
    {
        public int IdAWB { get; set; }
        public string Awb { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// IsClosed is an int rather than a bool, so readers compare it numerically. DateClose is
        /// nullable and carries null when no close date is set.
        /// </summary>
        public int IsClosed { get; set; }
        public DateTime? DateClose { get; set; }
        public int QtyHouses { get; set; }
        public decimal Kgs { get; set; }
        /// <summary>
        /// Kgs and Pounds are stored side by side as decimals. Nothing here converts one into the
        /// other, so the producer must fill both.
        /// </summary>
        public decimal Pounds { get; set; }
        /// <summary>"Sin enviar" o "Enviado".</summary>
        public string Status { get; set; }
        public string CountryDestiny { get; set; }
    }

    /// <summary>Máster origen descartado (pestaña Descartadas).</summary>
    public class GalbezaDescartadaItemDto
    {
        public int IdAWB { get; set; }
        public string Awb { get; set; }
        public DateTime DateCreated { get; set; }
        public string Usuario { get; set; }
        public DateTime Fecha { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>Entrada para operaciones por lote (descartar).</summary>
    public class GalbezaLoteInputDto
    {
        /// <summary>Código de empresa del tenant.</summary>
        public int codempresa { get; set; }
        /// <summary>
        /// The list has no initializer, so it stays null unless the sender sets it, unlike Items in
        /// the result. Ids are not deduplicated here, so a repeated id reaches the handler as
        /// given. Each id is meant to come back as its own item matched by IdAWB.
        /// </summary>
        public List<int> IdAWB { get; set; }
        /// <summary>
        /// A single Motivo applies to every id in the batch, because the input has no per-id
        /// reason.
        /// </summary>
        public string Motivo { get; set; }
    }

    /// <summary>Resultado POR ELEMENTO (nunca respuesta única del lote).</summary>
    public class GalbezaResultadoItemDto
    {
        public int IdAWB { get; set; }
        public string Resultado { get; set; } // ok / idempotente / error
        public int codigo { get; set; }       // -1 ok / -2 idempotente / 0 error
        /// <summary>
        /// Mensaje is read together with the two codes above. For example, an id that was already
        /// discarded would come back with Resultado "idempotente", codigo -2 and a message for that
        /// one element, while the other ids keep their own outcomes.
        /// </summary>
        public string Mensaje { get; set; }
    }

    /// <summary>Resultado contractual por elemento del lote.</summary>
    public class GalbezaLoteResultadoDto
    {
        /// <summary>
        /// Items starts as an empty list. A batch with nothing processed therefore serializes as an
        /// empty array instead of null, and readers can iterate without a null check.
        /// </summary>
        public List<GalbezaResultadoItemDto> Items { get; set; } = new List<GalbezaResultadoItemDto>();
    }

    /// <summary>Parámetros para generar un manifiesto (espejo de
    /// GeneraManifiesto.aspx.vb).</summary>
    public class GalbezaParametrosManifiestoDto
    {
        public int IdAgente { get; set; }
        public DateTime FechaDesde { get; set; }
        /// <summary>
        /// Nothing here checks that FechaDesde is not after FechaHasta. An inverted range passes
        /// through this object unchanged.
        /// </summary>
        public DateTime FechaHasta { get; set; }
        public int IdPaisDestino { get; set; }
        public bool PorFechaCierre { get; set; }
    }

    /// <summary>Entrada para crear una solicitud manifiesto/señales.</summary>
    public class GalbezaSolicitudInputDto
    {
        /// <summary>
        /// Tipo decides whether Parametros or SoloActivos must be present. Both stay optional in
        /// the type (a reference and a nullable bool), so a request missing the required one is not
        /// rejected by this class.
        /// </summary>
        public int codempresa { get; set; }
        /// <summary>"manifiesto" o "senales".</summary>
        public string Tipo { get; set; }
        /// <summary>Requerido si Tipo="manifiesto".</summary>
        public GalbezaParametrosManifiestoDto Parametros { get; set; }
        /// <summary>Requerido si Tipo="senales".</summary>
        public bool? SoloActivos { get; set; }
        public string Numero { get; set; }
    }

    /// <summary>Estado de una solicitud (pendiente/procesado/error).</summary>
    public class GalbezaSolicitudDto
    {
        public int IdSenal { get; set; }
        public string Tipo { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// FechaProcesado is nullable, so a request that has not been processed reports null
        /// alongside its Estado. UltimoError is a plain string that can be null when there is no
        /// error text.
        /// </summary>
        public int Intentos { get; set; }
        public string UltimoError { get; set; }
        public DateTime FechaCreacion { get; set; }
        public DateTime? FechaProcesado { get; set; }
    }

    /// <summary>Una línea del manifiesto (cabecera + dirección armada).</summary>
    public class GalbezaManifiestoLineaDto
    {
        // Cabecera (espejo columna por columna de ListadoManifiesto).
        public int IdManifiesto { get; set; }
        /// <summary>
        /// IdSenal has the same name and type as GalbezaSolicitudDto.IdSenal, which lets a manifest
        /// line be matched to a request id.
        /// </summary>
        public int IdSenal { get; set; }
        public int IdAgente { get; set; }
        public DateTime FechaCaptura { get; set; }
        public string AgenciaOrigen { get; set; }
        public int Cartas { get; set; }
        public int Pqtes { get; set; }
        public int Houses { get; set; }
        public decimal MinLbs { get; set; }
        public decimal PesoLbs { get; set; }
        public decimal PesoKgs { get; set; }
        public decimal CxLbs { get; set; }
        public decimal CxPesoSi { get; set; }
        public decimal IVA { get; set; }
        public decimal CxPesoCi { get; set; }
        public decimal CxHouses { get; set; }
        public decimal CxRetransportacion { get; set; }
        public decimal CxImpuestos { get; set; }
        public decimal CxSeguro { get; set; }
        public decimal CxDomicilio { get; set; }
        /// <summary>
        /// Total is a stored value like the Cx charge fields above it. This class does not compute
        /// it from them, so any sum is the producer's responsibility.
        /// </summary>
        public decimal Total { get; set; }
        public string Factura { get; set; }
        public string Observaciones { get; set; }
        public string AWB { get; set; }
        /// <summary>
        /// The three date fields here are strings, unlike FechaCaptura, so their format is fixed by
        /// whoever fills them and readers must parse them if they need dates.
        /// </summary>
        public string FechaHouse { get; set; }
        public string FechaAWB { get; set; }
        public string FechaCloseAWB { get; set; }
        public string AWBCountryDestiny { get; set; }
        // Columnas ConsultaWeb de la pantalla ListadoManifiesto.
        public decimal InsuredValue { get; set; }
        public decimal ValorDeclarado { get; set; }
        public decimal PercentSecure { get; set; }
        public decimal CxVariosCed { get; set; }
        public decimal CxVariosTar { get; set; }
        public decimal CxOtros { get; set; }
        /// <summary>
        /// IdPaisDestino is a numeric id, while AWBCountryDestiny above is text. Both describe the
        /// destination in different forms, and nothing keeps them consistent.
        /// </summary>
        public int IdPaisDestino { get; set; }
    }

    /// <summary>Una línea de house.</summary>
    public class GalbezaHouseDto
    {
        public int HouseId { get; set; }
        public string House { get; set; }
        public string AgencyOriginName { get; set; }
        public int AgencyOriginId { get; set; }
        public string TypeSentName { get; set; }
        public int TypeSentId { get; set; }
        public string Status { get; set; }
        public int AwbId { get; set; }
        public string Awb { get; set; }
        public decimal Pounds { get; set; }
        public decimal Kgs { get; set; }
        public decimal AmountClient { get; set; }
        public decimal AmountAgency { get; set; }
        /// <summary>
        /// The three amounts are independent decimals, and nothing here derives one from another.
        /// </summary>
        public decimal AmountMatriz { get; set; }
        public DateTime FechaCreacion { get; set; }
    }

    /// <summary>Máster origen sin house para registrar donde apliquen.</summary>
    public class GalbezaMasterOrigenDto
    {
        public int IdAWB { get; set; }
        public string Awb { get; set; }
        public string Airline { get; set; }
        public string CountryDestiny { get; set; }
        public string Status { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// IsClosed again uses an int flag, and DateClose is nullable, matching
        /// GalbezaBandejaItemDto.
        /// </summary>
        public int IsClosed { get; set; }
        public DateTime? DateClose { get; set; }
        public decimal Kilos { get; set; }
        public decimal Libras { get; set; }
        public int Houses { get; set; }
        public string Revision { get; set; }
    }

    /// <summary>Registro de máster origen ya verificado. codempresa: del tenant.</summary>
    public class GalbezaRegistroVerificadoInputDto
    {
        public int codempresa { get; set; }
        public int IdAWB { get; set; }
        public string codaerolinea { get; set; }
        public string codguia { get; set; }
        public decimal lbtotal { get; set; }
        /// <summary>
        /// lbpendientes is not checked against lbtotal here, so a pending weight above the total is
        /// not rejected by this class.
        /// </summary>
        public decimal lbpendientes { get; set; }
        public DateTime emision { get; set; }
        public DateTime final { get; set; }
        public string invoice { get; set; }
        public DateTime fechainvoice { get; set; }
        public string tipo { get; set; }
        public string destino { get; set; }
        /// <summary>
        /// importacion is nullable, so null means no value was sent, which is distinct from zero.
        /// </summary>
        public int? importacion { get; set; }
    }

    /// <summary>Resultado del registro verificado.</summary>
    public class GalbezaRegistroResultadoDto
    {
        /// <summary>
        /// Resultado and codigo appear in the same shape as GalbezaResultadoItemDto, without an
        /// IdAWB because one registration is answered at a time. It adds an estado string.
        /// </summary>
        public string Resultado { get; set; }
        public int codigo { get; set; }
        public string estado { get; set; }
        public string Mensaje { get; set; }
    }
}
