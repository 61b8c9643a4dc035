using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // ── Respuesta del SP unificado sp_ProvisionarFactura_U ──

    public class ProvisionAtomicoResultDto
    {
        public bool Success { get; set; }
        public int Codprovision { get; set; }
        public int? CodRetencion { get; set; }
        public string Error { get; set; }
        // E1: campos de error estructurado
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }            // deadlock/timeout → true
        /// <summary>
        /// Emitido por error PROV-BUDGET-CONFLICT-* cuando se aborta por conflicto de
        /// presupuesto concurrente. El cliente reintenta tras N segundos. null en todos
        /// los demás casos.
        /// </summary>
        public int? RetryAfterSeconds { get; set; }
        public int? SqlNumber { get; set; }            // número SQL coincidente (para debug)
        public string PasoQueFallo { get; set; }       // paso exacto que falló
        public ErrorUsuarioDto ErrorUsuario { get; set; }
        public int ActivosProcesados { get; set; }     // cuántos activos se procesaron antes del fallo
        /// <summary>
        /// Si true: el pago se grabó correctamente pero la contabilización falló.
        /// La compra quedó en PENDIENTE. El usuario debe recontabilizar manualmente.
        /// NO revertir el pago — ya está registrado.
        /// </summary>
        public bool ContabilizacionPendiente { get; set; }
        /// <summary>Id de la cola PROV-014 creada, para que el cliente pueda referenciar y el job lo retome automáticamente.</summary>
        public long PendienteContabilizacionId { get; set; }
        /// <summary>Resultado de contabilización atómica. Se llena cuando contabilizar=true.</summary>
        public CompraContabilizacionResultDto Contabilizacion { get; set; }
        /// <summary>Resultado de pago atómico. Se llena cuando hay DocumentoPagoInput.</summary>
        public DocumentoPagoResultDto Pago { get; set; }
        /// <summary>
        /// Idempotency key de la operación. Si el SP detectó duplicado, viene aquí el
        /// codigoProvision original — el cliente no debe volver a procesarlo.
        /// </summary>
        public string IdempotencyKey { get; set; }
        /// <summary>
        /// Aviso no-crítico (e.g. "Activo Q.D guardado pero partidas no se generaron...").
        /// Distinto de ContabilizacionPendiente (que es bloqueante). Cliente puede mostrarlo
        /// como toast informativo sin asumir que la operación falló.
        /// </summary>
        public string Aviso { get; set; }
        /// <summary>
        /// Motivo de por qué quedó pendiente la contabilización. Vacío si ContabilizacionPendiente=false.
        /// Ej: "Cuenta 2110301 sin categoria NIC-37, cuenta 1190101 sin categoria NIC-28, ..."
        /// </summary>
        public string MotivoContabilizacionPendiente { get; set; } = "";
        /// <summary>
        /// Acción sugerida al usuario — texto listo para mostrar en el modal.
        /// </summary>
        public string AccionContabilizacionSugerida { get; set; } = "";
        /// <summary>
        /// Números de documento de pago que se anularon automáticamente antes de
        /// insertar el nuevo pago (idempotencia AP-REROLLBACK-IDEM). Vacío si no se
        /// anuló ningún pago previo o no aplicó.
        /// </summary>
        public List<int> PagosAnulados { get; set; } = new List<int>();
    }

    // ── JSON estructurado para sp_ProvisionarFactura_U (sin TVP) ──

    public class ProvAtomCabeceraDto
    {
        public int numerocomprobante { get; set; }
        public int codretencion { get; set; }
        public string codproveedor { get; set; } = "";
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; } = "";
        public string descripcion { get; set; } = "";
        public decimal porcdescuento { get; set; }
        public decimal descuento { get; set; }
        public decimal subtotal { get; set; }
        public decimal impuesto { get; set; }
        public decimal otro { get; set; }
        public decimal total { get; set; }
        public decimal saldo { get; set; }
        public string impuestostring { get; set; } = "";
        public string serie { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string status { get; set; } = "";
        public decimal exento { get; set; }
        public decimal tarifaiva { get; set; }
        public decimal ice { get; set; }
        public string numeroplanillaimp { get; set; } = "";
        public string codsustento { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public string formadepago1 { get; set; } = "";
        public string formadepago2 { get; set; } = "";
        public string usuario { get; set; } = "";
        public int GALVEFEN { get; set; }
        public int Aux { get; set; }
    }

    public class ProvAtomDatosFacturaDto
    {
        public string factura { get; set; } = "";
        public string autorizacionFact { get; set; } = "";
        public string codtipodoc { get; set; } = "";
        public int codprovisionFact { get; set; }
    }

    public class ProvAtomActividadDto
    {
        public int numero { get; set; }
        public double total { get; set; }
        public string usuario { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public string accion { get; set; } = "";
        public string detalles { get; set; } = "";
        public string pc { get; set; } = "";
    }

    public class ProvAtomDetalleProvisionDto
    {
        public int numerocomprobante { get; set; }
        public int registro { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public string codtipocomprobante { get; set; } = "PR";
        public string codcuenta { get; set; } = "";
        public string ir { get; set; } = "";
        public string iva { get; set; } = "";
        public string dui { get; set; } = "";
        public string gasto { get; set; } = "";
        public string centro { get; set; } = "";
        public string tar_iva { get; set; } = "";
        public string bl { get; set; } = "";
        public string aux { get; set; } = "";
        public decimal valor { get; set; }
        public decimal valorIVA { get; set; }
        public int siIVA { get; set; }
        public int REC { get; set; }
    }

    public class ProvAtomDetalleComprobanteDto
    {
        public int registro { get; set; }
        public int numerocomprobante { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public string codcuenta { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string auxiliard { get; set; } = "";
        public double debe { get; set; }
        public double haber { get; set; }
        public string codcentrocostos { get; set; } = "";
    }

    public class ProvAtomRetencionpDetalleDto
    {
        public decimal montoobjeto { get; set; }
        public decimal montoretenido { get; set; }
        public string nroretencion { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string codconcepto { get; set; } = "";
        public string retencion { get; set; } = "";
        public decimal porcretenido { get; set; }
        public decimal porcimponible { get; set; }
        public decimal montosustraendo { get; set; }
        public decimal montototal { get; set; }
        public int numero { get; set; }
        public int codRetencion { get; set; }
        public int registro { get; set; }
        public decimal valor { get; set; }
    }

    public class ProvAtomTransporteRelacionDto
    {
        public int codfactura { get; set; }
        public int registro { get; set; }
    }

    public class ProvAtomCentroCostoDto
    {
        public int nroorigenActual { get; set; }
        public int registro { get; set; }
        public int numerocomprobante { get; set; }
    }

    public class ProvAtomActivoDto
    {
        public int registroProvision { get; set; }
        public int secuencia { get; set; }
        public string codactivo { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string serial { get; set; } = "";
        public decimal costo { get; set; }
        public string metodo { get; set; } = "L";
        public int vidautil { get; set; }
        public string clase { get; set; } = "D";
        public decimal residuo { get; set; }
        public string ubicacion { get; set; } = "";
        public string codcuenta { get; set; } = "";
        public string codcuentagasto { get; set; } = "";
        public string codcuentaacumulada { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string estado { get; set; } = "PENDIENTE";
        public string tipoafectacion { get; set; } = "ALTA";
        public string codactivodestino { get; set; } = "";
    }

    public class ProvAtomComprobanteCabDto
    {
        public int numerocomprobante { get; set; }
        public DateTime fecha { get; set; }
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
        public string origen { get; set; } = "PROVI";
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
    }

    public class ProvAtomRetencionpCabDto
    {
        public int codRetencion { get; set; }
        public DateTime fecha { get; set; }
        public string nroretencion { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public string codproveedor { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
        public int numerodocaso { get; set; }
        public string nrodoc { get; set; } = "";
        public double total { get; set; }
        public string claveacc { get; set; } = "";
        public int codpago { get; set; }
    }

    public class ProvisionDto
    {
        public int codprovision { get; set; }
        public int numerocomprobante { get; set; }
        public int codretencion { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public int retencionfija { get; set; } = 1; //Indica si la retencion es fija o no (obligatorio)
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public string formadepago2 { get; set; }
        public string factura { get; set; }
        public string autorizacionFact { get; set; }
        public string codtipodoc { get; set; }
        public string usuario { get; set; }
        public int codprovisionFact { get; set; }
        public int GALVEFEN { get; set; }
        public int Aux { get; set; }
    }

    // ── Paginado de compras ──

    /// <summary>
    /// Parámetros de posición de una provisión dentro del resultado paginado del SP.
    /// Se llena sólo cuando se llama con BuscarCodigo.
    /// </summary>
    public class ProvisionPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    /// <summary>Input de ClsCompra.ModificarDatosFacturaEditable (facturaEspecifica).</summary>
    public class ProvisionModificarDatosFacturaInputDto
    {
        public int codprovision { get; set; }
        public int codempresa { get; set; }
        public string factura { get; set; }
        public string autorizacionFact { get; set; }
        public string codtipodoc { get; set; }
        public int codprovisionFact { get; set; }
    }

    /// <summary>Input para corregir el diario de una compra PENDIENTE sin CASO.</summary>
    public class ProvisionCorregirDiarioInputDto
    {
        public int codprovision { get; set; }
        public int codempresa { get; set; }
        public int numeroAnterior { get; set; }
        public List<ProvisionCorregirDiarioLineaDto> lineas { get; set; } = new List<ProvisionCorregirDiarioLineaDto>();
    }

    /// <summary>Línea editable del asiento de una compra PENDIENTE.</summary>
    public class ProvisionCorregirDiarioLineaDto
    {
        public string codcuenta { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string auxiliard { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public decimal debe { get; set; }
        public decimal haber { get; set; }
    }

    public class ProvisionCorregirDiarioResultDto
    {
        public bool Success { get; set; }
        public int NumeroComprobante { get; set; }
        public string Error { get; set; } = "";
    }

    public class FiltroProvisionPaginadoDto
    {
        // Columna del grid
        public string FiltroCodigo { get; set; }
        public string FiltroTipoDoc { get; set; }
        public string FiltroProveedor { get; set; }
        public string FiltroDocumento { get; set; }
        public string FiltroEstado { get; set; }
        public string FiltroPlazo { get; set; }   // PAGADAS | CRED | VENCIDAS | VENCE_HOY | VENCE_7
        public string FiltroUsuario { get; set; }
        public string FiltroDescripcion { get; set; }   // LIKE %x% sobre descripciongeneral del cab.

        // Rango de fechas
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }

        // Fila extra: "Todos los campos" — OR entre columnas.
        public string FiltroGlobal { get; set; }

        // Paginado
        /// <summary>Página local a capturar (1-based). Default 1 = primera página.</summary>
        public int Pagina { get; set; } = 1;
        /// <summary>Registros por página. SP clampea a máx 2000.</summary>
        public int TamanoPagina { get; set; } = 100;

        // Ordenación
        /// <summary>Codigo | NroDoc | FecEmis | FecVenc | Total | Saldo | Estado</summary>
        public string OrdenCampo { get; set; } = "Codigo";
        /// <summary>ASC | DESC</summary>
        public string OrdenDireccion { get; set; } = "DESC";

        /// <summary>TODOS | ANULADAS | NO_ANULADAS | INCONCLUSOS</summary>
        public string TipoVista { get; set; } = "TODOS";

        /// <summary>Usuario de sesión para segregación de acceso por rol.</summary>
        public string Usuario { get; set; }
    }
    public class ProvisionPaginadoInputDto
    {
        public FiltroProvisionPaginadoDto Filtro { get; set; }
        public int Codempresa { get; set; }
    }
    public class ProvisionPaginadoResultDto
    {
        public GalvefenTablaDto Provisiones { get; set; }
        public GalvefenTablaDto Metadatos { get; set; }
    }
    /// <summary>
    /// Nota de crédito de compra apuntada por una provisión — su estado vivo.
    ///
    /// ANULAR se rehúsa si la NC sigue en el diario: su asiento ya quedó compensado y
    /// necesita revertirse contablemente, lo que anularla aquí no toca — se dejarían el
    /// diario y el saldo disponible divergiendo en silencio. Nada igualaba el estado de
    /// la provisión con el de la NC al reabrirla, de forma que se quedaba acreditada de
    /// por vida.
    /// </summary>
    public class ProvisionNcOrigenDto
    {
        // Destinos: una NC puede haberse generado desde una COMPRA o desde una PROVISION (CxP).
        // El destino decide DÓNDE se anula y DÓNDE se revisan sus movimientos — nunca ambos.
        public const string DestinoCompra       = "COMPRA";
        public const string DestinoProvision    = "PROVISION";
        public const string DestinoNoEncontrado = "NO_ENCONTRADO";

        public int Id { get; set; }
        public string Destino { get; set; } = DestinoNoEncontrado;
        public string Estado { get; set; } = "";
        public string Codproveedor { get; set; } = "";
        public string Serie { get; set; } = "";
        public string Nrodoc { get; set; } = "";
        public string Motivo { get; set; } = "";
    }

    public class ProvisionUsaOpcionDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class ProvisionUsaProveedorDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Plazo real registrado en el proveedor. El formulario no lo completa en silencio;
        /// la escritura atómica rechaza el guardado si el plazo capturado no coincide con base.
        /// </summary>
        public int DiasCredito { get; set; }
    }

    public class ImpuestoUsaDto
    {
        public int IdImpuestoUSA { get; set; }
        public string Codigo { get; set; }
        public string Estado { get; set; }
        public string DescripcionTarifa { get; set; }
        public string Localidad { get; set; }
        public string Porcentaje { get; set; }
        public string VigenteDesde { get; set; }
        public string VigenteHasta { get; set; }
        public bool Activo { get; set; }
        /// <summary>
        /// true exactamente cuando el SP de baja lo rechazaría — nunca una regla paralela
        /// del cliente. El catálogo tiene permiso de ALTA pero no de baja, y una tarifa
        /// puede ser vigente y en perfecto uso al mismo tiempo.
        /// </summary>
        public bool EnUso { get; set; }
        public string Rv { get; set; }
    }

    public class ProvisionUsaCatalogosDto
    {
        public System.Collections.Generic.List<ProvisionUsaOpcionDto> Estados { get; set; } = new System.Collections.Generic.List<ProvisionUsaOpcionDto>();
        public string EstadoPredeterminado { get; set; }
        /// <summary>
        /// Estados que el formulario debe ofrecer de entrada (FAC/PEND). El backend los entrega ya limitados:
        /// el dropdown nunca expone un estado que el backend rechazaría, ni todo el catálogo de tb_Etiqueta.
        /// </summary>
        public System.Collections.Generic.List<string> EstadosFrecuentes { get; set; } = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Proveedores que el formulario ofrece de entrada. Acotados (histórico + recientes) por la
        /// misma razón que EstadosFrecuentes: el backend no debe cargar todo tb_Proveedor al front ni,
        /// a la inversa, excluir WHERE Estado=0 activos con compras activas legítimas.
        /// </summary>
        public System.Collections.Generic.List<ProvisionUsaProveedorDto> Proveedores { get; set; } = new System.Collections.Generic.List<ProvisionUsaProveedorDto>();
        public System.Collections.Generic.List<ProvisionUsaOpcionDto> Cuentas { get; set; } = new System.Collections.Generic.List<ProvisionUsaOpcionDto>();
        public System.Collections.Generic.List<ImpuestoUsaDto> Tarifas { get; set; } = new System.Collections.Generic.List<ImpuestoUsaDto>();
        public ProvisionUsaOpcionDto CuentaCxp { get; set; }
        public bool PuedeAnular { get; set; }
        public string FechaHoy { get; set; }
    }

    public class ProvisionUsaResumenDto
    {
        public int Codprovisionusa { get; set; }
        public string TipoDocumento { get; set; }
        public int? CodprovisionusaOrigen { get; set; }
        public string Fecemis { get; set; }
        public string Codproveedor { get; set; }
        public string Proveedor { get; set; }
        public string Nrodoc { get; set; }
        public string Total { get; set; }
        public string Saldo { get; set; }
        public string Estado { get; set; }
    }

    public class ProvisionUsaLineaDto
    {
        public int Registro { get; set; }
        public string Codcuenta { get; set; }
        public string Cuenta { get; set; }
        public string Valor { get; set; }
        public string Descuento { get; set; }
        public string Base { get; set; }
        public int? IdImpuestoUSA { get; set; }
        public string Tarifa { get; set; }
        public string PorcentajeAplicado { get; set; }
        public string ImpuestoSugerido { get; set; }
        public string Impuesto { get; set; }
        public string TotalLinea { get; set; }
    }

    public class ProvisionUsaAsientoLineaDto
    {
        public string Codcuenta { get; set; }
        public string Cuenta { get; set; }
        public string Descripcion { get; set; }
        public string Debe { get; set; }
        public string Haber { get; set; }
    }

    public class ProvisionUsaNotaAplicadaDto
    {
        public int Codprovisionusa { get; set; }
        public string Nrodoc { get; set; }
        public string Fecemis { get; set; }
        public string Total { get; set; }
        public string Estado { get; set; }
    }

    public class ProvisionUsaDetalleDto
    {
        public int Codprovisionusa { get; set; }
        public string TipoDocumento { get; set; }
        public int? CodprovisionusaOrigen { get; set; }
        public string NrodocOrigen { get; set; }
        public int Numerocomprobante { get; set; }
        public string Codproveedor { get; set; }
        public string Proveedor { get; set; }
        public string Nrodoc { get; set; }
        public string EstadoCompra { get; set; }
        public string Fecemis { get; set; }
        public string Fecvenc { get; set; }
        public string Fecharegistro { get; set; }
        public int Condpago { get; set; }
        public string Descripcion { get; set; }
        public string Subtotal { get; set; }
        public string Descuento { get; set; }
        public string TotalExento { get; set; }
        public string TotalGravado { get; set; }
        public string Impuesto { get; set; }
        public string Total { get; set; }
        public string Saldo { get; set; }
        public string Estado { get; set; }
        public string MotivoAnulacion { get; set; }
        public bool TieneAplicaciones { get; set; }
        public string UsuarioAlta { get; set; }
        public System.Collections.Generic.List<ProvisionUsaLineaDto> Lineas { get; set; } = new System.Collections.Generic.List<ProvisionUsaLineaDto>();
        public System.Collections.Generic.List<ProvisionUsaAsientoLineaDto> Asiento { get; set; } = new System.Collections.Generic.List<ProvisionUsaAsientoLineaDto>();
        public System.Collections.Generic.List<ProvisionUsaNotaAplicadaDto> NotasCredito { get; set; } = new System.Collections.Generic.List<ProvisionUsaNotaAplicadaDto>();

        // RVE_USA (campo oculto de concurrencia) y los pagos registrados sobre esta provisión.
        public string Rv { get; set; }
        public System.Collections.Generic.List<ProvisionUsaPagoDto> Pagos { get; set; } = new System.Collections.Generic.List<ProvisionUsaPagoDto>();
    }

    public class ProvisionUsaPagoDto
    {
        public int Codpago { get; set; }
        public string Fecha { get; set; }
        public string Monto { get; set; }
    }

    public class ProvisionUsaLineaInputDto
    {
        public string Codcuenta { get; set; }
        public string Valor { get; set; }
        public int? IdImpuestoUSA { get; set; }
        public string Impuesto { get; set; }
    }

    /// <summary>
    /// Proveedor que el formulario pide dar de alta desde la pantalla de compra, para no
    /// agotar al usuario con un módulo aparte a mitad de captura.
    /// </summary>
    public class ProvisionUsaProveedorNuevoDto
    {
        public string Nombre { get; set; }
        /// <summary>Identificación tributaria libre — en USA es un EIN de formato propio, no un RUC ni un RFC.</summary>
        public string Tin { get; set; }
    }

    public class ProvisionUsaGuardarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codprovisionusa { get; set; }
        public int? CodprovisionusaOrigen { get; set; }
        // Versión de concurrencia leída por el cliente; se compara al guardar para rechazar
        // cambios sobre una provisión modificada en paralelo.
        public string Rv { get; set; }
        public string Codproveedor { get; set; }
        public string TipoDocumento { get; set; } = "FAC";
        /// <summary>
        /// Solo se llena cuando el usuario pide crear el proveedor desde esta pantalla.
        /// En ese caso Codproveedor viene vacío — es el backend quien asigna el código — y la compra
        /// y el alta del proveedor se resuelven en la MISMA transacción.
        /// </summary>
        public ProvisionUsaProveedorNuevoDto ProveedorNuevo { get; set; }
        public string Nrodoc { get; set; }
        public string EstadoCompra { get; set; }
        public string Fecemis { get; set; }
        public string Fecvenc { get; set; }
        public string Fecharegistro { get; set; }
        public int Condpago { get; set; }
        public string Descripcion { get; set; }
        public string Descuento { get; set; }
        // El total visible se envía para poder rechazar, antes de registrar, cualquier diferencia con el
        // asiento calculado por el backend; el backend nunca confía en este valor como fuente contable.
        public string TotalEsperado { get; set; }
        public System.Collections.Generic.List<ProvisionUsaLineaInputDto> Lineas { get; set; } = new System.Collections.Generic.List<ProvisionUsaLineaInputDto>();
        // Opcional. Si viene informado, el backend paga en la misma transacción que registra la compra.
        public DocumentoPagoInputDto Pago { get; set; }
    }

    public class ProvisionUsaAnularInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codprovisionusa { get; set; }
        public string Motivo { get; set; }
    }

    public class ProvisionUsaResultDto
    {
        /// <summary>
        /// "Proveedor ya registrado. ¿Usar CODPROVEEDOR - NOMBRE?" — se llena cuando el usuario
        /// marcó crear un proveedor nuevo pero un escaneo previo de alta reutilizó o adjuntó la misma
        /// razón social bajo otro código. El cliente muestra una sola pregunta con ambos valores antes
        /// de reintentar el guardado, usando el código ya existente.
        /// </summary>
        public string CodproveedorExistente { get; set; }
        public string ProveedorExistente { get; set; }
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Campo puntual a resaltar cuando el rechazo es de un dato individual (p.ej. la tarifa
        /// del impuesto), no de la compra completa.
        /// </summary>
        public string Campo { get; set; }
        public ProvisionUsaDetalleDto Provision { get; set; }
        /// <summary>
        /// Resultado del pago registrado sobre la MISMA provisión en la MISMA transacción.
        /// null cuando la petición no trajo pago.
        /// </summary>
        public DocumentoPagoResultDto Pago { get; set; }
    }

    public class ImpuestoUsaGuardarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdImpuestoUSA { get; set; }
        public string Rv { get; set; }
        public string Codigo { get; set; }
        public string Estado { get; set; }
        public string DescripcionTarifa { get; set; }
        public string Localidad { get; set; }
        public string Porcentaje { get; set; }
        public string VigenteDesde { get; set; }
        public string VigenteHasta { get; set; }
        public bool Activo { get; set; } = true;
    }

    public class ImpuestoUsaResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Campo { get; set; }
        public ImpuestoUsaDto Tarifa { get; set; }
    }

    // ---- Sugerencias de Reabastecimiento 21 Días ----
    public class ReabastecimientoConsultaDto
    {
        public int Codempresa { get; set; }
        public string Codalmacen { get; set; }
        public string Criterio { get; set; }
        public int DiasHistorico { get; set; } = 90;
        public int DiasReciente { get; set; } = 30;
        public int DiasCobertura { get; set; } = 21;
        public int DiasSeguridad { get; set; } = 7;
        public bool SoloConSugerencia { get; set; } = true;
        public int Limite { get; set; } = 500;
    }

    public class ReabastecimientoResultadoDto
    {
        public DateTime FechaCorte { get; set; }
        public ReabastecimientoParametrosAplicadosDto Parametros { get; set; }
        public ReabastecimientoResumenDto Resumen { get; set; }
        public System.Collections.Generic.List<ReabastecimientoSugerenciaDto> Sugerencias { get; set; } = new System.Collections.Generic.List<ReabastecimientoSugerenciaDto>();
    }

    public class ReabastecimientoParametrosAplicadosDto
    {
        public int DiasHistorico { get; set; }
        public int DiasReciente { get; set; }
        public int DiasCobertura { get; set; }
        public int DiasSeguridad { get; set; }
        public string Codalmacen { get; set; }
        public bool SoloConSugerencia { get; set; }
        public int Limite { get; set; }
    }

    public class ReabastecimientoResumenDto
    {
        public int TotalAnalizados { get; set; }
        public int TotalConSugerencia { get; set; }
        public int TotalCriticos { get; set; }
        public int TotalGenerables { get; set; }
        public int SinProveedor { get; set; }
        public int SinCosto { get; set; }
        public int SinHistorial { get; set; }
        public decimal UnidadesSugeridas { get; set; }
        public decimal CostoSugerido { get; set; }
        public bool ResultadoLimitado { get; set; }
    }

    public class ReabastecimientoSugerenciaDto
    {
        public string Codarticulo { get; set; }
        public string Nombre { get; set; }
        public string Codalmacen { get; set; }
        public string Nombrealmacen { get; set; }
        public string Codmedida { get; set; }
        public string Codimp { get; set; }
        public string Codproveedor { get; set; }
        public string Nombreproveedor { get; set; }
        public bool ProveedorValido { get; set; }
        public decimal CostoUnitario { get; set; }
        public decimal StockActual { get; set; }
        public decimal StockComprometido { get; set; }
        public decimal StockDespachar { get; set; }
        public decimal StockLlegar { get; set; }
        public decimal DisponibilidadProyectada { get; set; }
        public decimal VentasHistoricas { get; set; }
        public decimal VentasRecientes { get; set; }
        public int DiasConVenta { get; set; }
        public DateTime? UltimaVenta { get; set; }
        public decimal PromedioDiario { get; set; }
        public decimal Tendencia { get; set; }
        public decimal StockMin { get; set; }
        public decimal StockMax { get; set; }
        public decimal StockSeguridad { get; set; }
        public decimal NivelObjetivo { get; set; }
        public decimal RequisicionesPendientes { get; set; }
        public decimal NecesidadBruta { get; set; }
        public decimal Paquete { get; set; }
        public decimal CantidadSugerida { get; set; }
        public decimal CostoSugerido { get; set; }
        public string Prioridad { get; set; }
        public string Confianza { get; set; }
        public string Explicacion { get; set; }
        public bool Generable { get; set; }
    }

    public class RecepcionAtomicoInputDto
    {
        public string IdempotencyKey { get; set; }
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public int CodrecepcionExistente { get; set; }
        public RecepcionCabeceraInputDto Recepcion { get; set; }
        public System.Collections.Generic.List<RecepcionDetalleInputDto> Detalles { get; set; } = new System.Collections.Generic.List<RecepcionDetalleInputDto>();
    }
}
