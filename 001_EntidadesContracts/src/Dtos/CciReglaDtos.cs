namespace Entidades.Contracts.Dtos
{
    using System;
    using System.Collections.Generic;

    // ── CENTRO_COSTOS — reglas ───────────────────────────────────────────
    // La DEFINICION de una regla va por EP (regla_cci_guardar / regla_cci_inactivar);
    // estos Dto son su contrato de lectura — la misma forma Entidad/Dto que envia y
    // recibe Core -> Panel.
    //
    // Las dimensiones y los operadores llegan siempre de la BD: llega el codigo
    // del motor y la descripcion la puso SQL — el panel NUNCA las dicta. Una dimension o
    // un operador que ningun motor sepa evaluar hace que la Core RECHACE el guardado: una
    // regla muerta no se guarda.

    /// <summary>Condicion de UNA regla: la fila seleccionada por dimension + operador + valor.</summary>
    public sealed class CciReglaCondicionDto
    {
        public long idcondicion { get; set; }
        public long idregla { get; set; }
        public int codempresa { get; set; }
        /// <summary>cuenta | tipo_cuenta | origen | tipo_asiento | beneficiario | concepto | texto_busqueda.</summary>
        public string dimension { get; set; }
        /// <summary>Un operador del catalogo. Nunca se escribe a mano.</summary>
        public string operador { get; set; }
        public string valor { get; set; }
        public int orden { get; set; }
    }

    /// <summary>Regla de asignacion por CCI: lo que se lee de la BD y se muestra.</summary>
    public sealed class CciReglaDto
    {
        public long idregla { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        /// <summary>1..9999. Desempate de dimension unica: MAYOR prioridad gana; en empate no se adivina.</summary>
        public int prioridad { get; set; }
        public int idcci_resultado { get; set; }
        /// <summary>CENTRO_COSTOS.CODCENTRO — la empresa es CODEMPRESA, nunca codcentro sola.</summary>
        public string codcentrocostos { get; set; }
        /// <summary>CENTRO_COSTOS.DESCRIPCION — solo para mostrar.</summary>
        public string centro_descripcion { get; set; }
        public DateTime vigente_desde { get; set; }
        public DateTime? vigente_hasta { get; set; }
        public bool activa { get; set; }
        public string usuario_creacion { get; set; }
        public DateTime fecha_creacion { get; set; }
        public string usuario_modificacion { get; set; }
        public DateTime? fecha_modificacion { get; set; }
        /// <summary>Control de concurrencia optimista: se devuelve en cada guardado y se exige al editar.</summary>
        public DateTime version_regla { get; set; }
        public List<CciReglaCondicionDto> condiciones { get; set; } = new List<CciReglaCondicionDto>();
    }

    /// <summary>Regla que el panel manda a guardar. Sin version = nacimiento; con ella = edicion.</summary>
    public sealed class CciReglaWriteDto
    {
        public long idregla { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public int prioridad { get; set; }
        public int idcci_resultado { get; set; }
        public DateTime vigente_desde { get; set; }
        public DateTime? vigente_hasta { get; set; }
        /// <summary>El valor que recibio cuando la abrio. La Core lo exige en toda edicion.</summary>
        public DateTime version_regla { get; set; }
        public List<CciReglaCondicionDto> condiciones { get; set; } = new List<CciReglaCondicionDto>();
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>Baja logica de una regla (activa = 0). Nunca se borra: el historial se conserva.</summary>
    public sealed class CciReglaInactivarDto
    {
        public long idregla { get; set; }
        public int codempresa { get; set; }
        public string motivo { get; set; }
        /// <summary>Control de concurrencia: se exige el que devuelve la Core, no el local.</summary>
        public DateTime version_regla { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Catalogos que la pantalla pinta, ya con descripcion. La pantalla NUNCA dicta
    /// estas aperturas.
    /// </summary>
    public sealed class CciReglaCatalogosDto
    {
        public List<string> dimensiones { get; set; } = new List<string>();
        public List<string> operadores { get; set; } = new List<string>();
        /// <summary>Orígenes (Operacion.E_BUFFER_ORIGEN) por los que el panel puede inyectar un documento a prueba.</summary>
        public List<string> origenes { get; set; } = new List<string>();
    }

    // ── CENTRO_COSTOS — modo de cada origen de documento ─────────────
    // Catalogo POR empresa (CCI_MODO_ORIGEN): cada origen de documento es 'gana' o
    // 'pendiente'. Un origen SIN fila es 'pendiente' -> la regla de oro. La
    // administracion NO es una pantalla aparte: vive aqui, en Centros de Costo.

    /// <summary>Modo de UN origen de documento: la fila de CCI_MODO_ORIGEN.</summary>
    public sealed class CciModoOrigenDto
    {
        public int codempresa { get; set; }
        /// <summary>Origen de la BO (E_BUFFER_ORIGEN): CXC | CXP | EGRESOS | INGRESOS | REPOSICION | PLANILLA | RETENCION.</summary>
        public string origen { get; set; }
        /// <summary>gana | pendiente.</summary>
        public string modo { get; set; }
        public string usuario_modificacion { get; set; }
        public DateTime? fecha_modificacion { get; set; }
        /// <summary>Control de concurrencia optimista: se devuelve en cada guardado y se exige al editar.</summary>
        public string version { get; set; }
    }

    /// <summary>
    /// Los modos de la empresa EN EL MISMO ORDEN DE ORIGENES. Un origen sin fila sale con
    /// modo 'pendiente' (la regla de oro). esquema_disponible=false: la tabla no
    /// llego; la pantalla avisa y no inventa.
    /// </summary>
    public sealed class CciModosEmpresaDto
    {
        public bool esquema_disponible { get; set; }
        public List<CciModoOrigenDto> origenes { get; set; } = new List<CciModoOrigenDto>();
    }

    /// <summary>Modo del origen que el panel manda a guardar.</summary>
    public sealed class CciModoOrigenWriteDto
    {
        public int codempresa { get; set; }
        /// <summary>Origen de la BO.</summary>
        public string origen { get; set; }
        /// <summary>gana | pendiente.</summary>
        public string modo { get; set; }
        public string observacion { get; set; }
        /// <summary>Control de concurrencia optimista.</summary>
        public string version { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    // ── CENTRO_COSTOS — distribucion revisable ─────────────────────
    public class CciDistribucionCandidatoDto
    {
        public int codempresa { get; set; }
        /// <summary>Ejercicio contable REAL del documento (comprobantes.ejercicio), NO el <see cref="anio"/> de referencia.</summary>
        public int ejercicio { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public int numerocomprobante { get; set; }
        public int registro { get; set; }
        public DateTime fecha_documento { get; set; }
        public string origen { get; set; }
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public int idcci_fuente { get; set; }
        public string centro_fuente { get; set; }
        public decimal valor_fuente { get; set; }
    }
    public class CciDistribucionDetalleDto
    {
        public long iddetalle { get; set; }
        public int idcci { get; set; }
        public string codcentrocostos { get; set; }
        public string descripcion_centro { get; set; }
        public decimal porcentaje { get; set; }
        public decimal valor { get; set; }
        public string driver { get; set; }
        public decimal? base_driver { get; set; }
        public int orden { get; set; }
        public bool activo { get; set; } = true;
    }
    public class CciDistribucionDto
    {
        public long iddistribucion { get; set; }
        public int codempresa { get; set; }
        public string tabla_origen { get; set; }
        public string documento_origen { get; set; }
        public int registro_origen { get; set; }
        public DateTime fecha_documento { get; set; }
        public decimal valor_fuente { get; set; }
        public string estado { get; set; }
        public int revision { get; set; }
        public string motivo_revision { get; set; }
        public string usuario { get; set; }
        public DateTime fecha { get; set; }
        public string usuario_aplica { get; set; }
        public DateTime? fecha_aplica { get; set; }
        public string version { get; set; }
        public List<CciDistribucionDetalleDto> detalles { get; set; } = new List<CciDistribucionDetalleDto>();
    }
    public class CciDistribucionGuardarDto
    {
        public long iddistribucion { get; set; }
        public int codempresa { get; set; }
        public int ejercicio { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public int numerocomprobante { get; set; }
        public int registro { get; set; }
        public string version { get; set; }
        public string observacion { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public List<CciDistribucionDetalleDto> detalles { get; set; } = new List<CciDistribucionDetalleDto>();
    }
    public class CciDistribucionAccionDto
    {
        public long iddistribucion { get; set; }
        public int codempresa { get; set; }
        public string version { get; set; }
        public string motivo { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
    public class CciPeriodoDto
    {
        public long idperiodo { get; set; }
        public int codempresa { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public string estado { get; set; }
        public string usuario_apertura { get; set; }
        public DateTime fecha_apertura { get; set; }
        public string usuario_cierre { get; set; }
        public DateTime? fecha_cierre { get; set; }
        public string usuario_reapertura { get; set; }
        public DateTime? fecha_reapertura { get; set; }
        public string motivo_reapertura { get; set; }
        public string version { get; set; }
    }
    public class CciPeriodoAccionDto
    {
        public long idperiodo { get; set; }
        public int codempresa { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public string version { get; set; }
        public string motivo { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
    public class CciConciliacionDto
    {
        /// <summary>PLAN_CUENTAS.CODCUENTA.</summary>
        public string codcuenta { get; set; }
        /// <summary>CENTRO_COSTOS.IdCCI. Null = la fila es un pendiente (sin CCI).</summary>
        public int? idcci { get; set; }
        public string codcentrocostos { get; set; }
        public decimal total_mayor_cci { get; set; }
        public decimal total_cci_efectivo { get; set; }
        /// <summary>0 = conciliado al centavo.</summary>
        public decimal diferencia { get; set; }
    }
    public class CciLineaSinCentroDto
    {
        public int numerocomprobante { get; set; }
        public int registro { get; set; }
        public DateTime fecha { get; set; }
        public string origen { get; set; }
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public decimal debe { get; set; }
        public decimal haber { get; set; }
    }
    public class CciPendienteResumenDto
    {
        /// <summary>sin_cci | revision | origen | ambigua.</summary>
        public string tipo { get; set; }
        /// <summary>Origen, o el motivo de revision.</summary>
        public string origen { get; set; }
        /// <summary>Cantidad de documentos o de reglas empatadas.</summary>
        public long cantidad { get; set; }
        public string detalle { get; set; }
    }
    /// <summary>
    /// Reporte del período. Todo lo calcula la Core y todo esto son lecturas: mostrarlo
    /// no modifica un solo dato contable.
    /// </summary>
    public class CciReportePeriodoDto
    {
        public int codempresa { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public decimal total_debe { get; set; }
        public decimal total_haber { get; set; }
        public long lineas_total { get; set; }
        public long lineas_sin_cci { get; set; }
        public long reglas_ambiguas { get; set; }
        public long distribuciones_pendientes { get; set; }
        public long contabilizaciones_pendientes { get; set; }
        /// <summary>Conciliacion cuenta por cuenta entre el mayor y lo asignado por CCI.</summary>
        public List<CciConciliacionDto> conciliacion { get; set; } = new List<CciConciliacionDto>();
        /// <summary>El estado de resultados desglosado por centro de costo.</summary>
        public List<CciConciliacionDto> estado_resultados { get; set; } = new List<CciConciliacionDto>();
        /// <summary>Las líneas que no tienen CCI, para decidir qué regla falta crear.</summary>
        public List<CciLineaSinCentroDto> lineas_sin_centro { get; set; } = new List<CciLineaSinCentroDto>();
        public List<CciPendienteResumenDto> pendientes { get; set; } = new List<CciPendienteResumenDto>();
    }
    /// <summary>Un hallazgo del cierre (CCI_CIERRE.CCI_CIERRE_HALLAZGO).</summary>
    public class CciCierreHallazgoDto
    {
        public long idhallazgo { get; set; }
        public string tipo { get; set; }
        public string origen { get; set; }
        public string documento { get; set; }
        /// <summary>COMPROBANTESD.REGISTRO. Null = el hallazgo es de un documento.</summary>
        public int? registro { get; set; }
        public string detalle { get; set; }
        public bool resuelto { get; set; }
    }
    /// <summary>Cierre de un período con sus totales y hallazgos.</summary>
    public class CciCierreDto
    {
        public long idcierre { get; set; }
        public long idperiodo { get; set; }
        public int codempresa { get; set; }
        public string estado { get; set; }
        public decimal total_debe { get; set; }
        public decimal total_haber { get; set; }
        public long lineas_total { get; set; }
        public long lineas_sin_cci { get; set; }
        public long reglas_ambiguas { get; set; }
        public long distribuciones_pendientes { get; set; }
        public string usuario { get; set; }
        public DateTime fecha { get; set; }
        public CciPeriodoDto periodo { get; set; }
        public List<CciCierreHallazgoDto> hallazgos { get; set; } = new List<CciCierreHallazgoDto>();
    }
    /// <summary>
    /// Una fila de CENTRO_COSTO_DISTRIBUIDO (§36.14).
    /// </summary>
    public class CentroCostoDistribuidoDto
    {
        /// <summary>CENTRO_COSTO_DISTRIBUIDO.CODCENTRO (varchar(10)) = CENTRO_COSTOS.CODCENTRO.</summary>
        public string codcentro { get; set; }
        /// <summary>CENTRO_COSTO_DISTRIBUIDO.CONTEO (decimal(18,4)).</summary>
        public decimal conteo { get; set; }
        /// <summary>CENTRO_COSTO_DISTRIBUIDO.VALOR (decimal(18,4)).</summary>
        public decimal valor { get; set; }
        public string origen { get; set; }
        public long nroorigen { get; set; }
        public int registro { get; set; }
        public int rowCO { get; set; }
        public int codempresa { get; set; }
        public int numerocomprobante { get; set; }
    }

    /// <summary>
    /// Renumera el ORIGEN de un grupo de filas del mismo documento en
    /// <c>CENTRO_COSTO_DISTRIBUIDO</c>: cambia la
    /// columna NROORIGEN (el NUMERO del doc origen) y mantiene
    /// ORIGEN/NUMEROCOMPROBANTE intactos.
    /// </summary>
    public class CentroCostoDistribuidoActualizarNroOrigenDto
    {
        /// <summary>int32 (máx 2.147.483.647) — el SP valida contra int.MaxValue.</summary>
        public long nuevoNroOrigen { get; set; }
        /// <summary>Origen del documento cuyas filas se renumeran.</summary>
        public string origen { get; set; }
        public long nroorigenActual { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Mismo contrato de Core→API→Panel que
    /// <see cref="CentroCostoDistribuidoActualizarNroOrigenDto"/>, pero
    /// acotado al ámbito PROVISIÓN: además filtra por el número de
    /// comprobante RC y el registro de detalle. Se guarda como clase APARTE
    /// para no tocar la lógica ya probada de esa clase.
    /// </summary>
    public class CentroCostoDistribuidoActualizarNroOrigenProvisionDto
    {
        /// <summary>int32 (máx 2.147.483.647) — el SP valida contra int.MaxValue.</summary>
        public long nuevoNroOrigen { get; set; }
        /// <summary>Número del comprobante RC de la sesión que se concilia — el SP acota TAMBIÉN el UPDATE a este número (no solo la búsqueda del documento).</summary>
        public int numerocomprobante { get; set; }
        /// <summary>Doc SRI firmado del proveedor.</summary>
        public string origen { get; set; }
        /// <summary>0 = automático (usa NROORIGEN = numerocomprobante).</summary>
        public long nroorigenActual { get; set; }
        /// <summary>Registro del detalle exacto de la factura parcial a conciliar — ver ConciliacionProvisionViewModel.RegistroConciliacion.</summary>
        public int registro { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Resultado del envelope de
    /// <c>sp_CENTRO_COSTO_DISTRIBUIDO_GUARDAR_ATOMICO</c>:
    /// un COMMIT explícito + control de éxito real en el SP: el contador de
    /// filas insertadas en el éxito, o el MENSAJE EXACTO devuelto por T-SQL
    /// en un fallo. El paso que falla (borrado/inserción) se informa en
    /// <see cref="PasoQueFallo"/>.
    /// </summary>
    public class CentroCostoDistribuidoGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        /// <summary>null en éxito; el mensaje exacto de T-SQL en el fallo.</summary>
        public string Error { get; set; }
        /// <summary>null en éxito; 'borrado'|'insercion' cuando aterrizó el bloque CATCH — el paso que falló.</summary>
        public string PasoQueFallo { get; set; }
        public int FilasInsertadas { get; set; }

        /// <summary>Contrato §3 del catálogo: código de error estable.</summary>
        public string Code { get; set; }
        public string TraceId { get; set; }
        /// <summary>Contrato §3: la API pudo no atender por error transitorio — la MISMA llamada puede funcionar al segundo intento.</summary>
        public bool Retryable { get; set; }
    }

    /// <summary>
    /// Modelo de grid del panel para CENTRO_COSTO_DISTRIBUIDO: agrega Registro y
    /// el nombre del centro para mostrar.
    /// </summary>
    public class CentroCostoDistribuidoGridDto
    {
        /// <summary>CENTRO_COSTO_DISTRIBUIDO_CO.CODCENTRO.</summary>
        public string Codigo { get; set; }
        /// <summary>CENTRO_COSTOS.DESCRIPCION, resuelta para mostrar en el grid.</summary>
        public string Nombre { get; set; }
        public decimal Conteo { get; set; }
        public decimal Valor { get; set; }
        /// <summary>CENTRO_COSTO_DISTRIBUIDO_CO.REGISTRO.</summary>
        public int Registro { get; set; }
    }

    /// <summary>
    /// Contrato Core → API → Panel de guardado y
    /// borrado del diálogo "Redistribuir Centro de Costos" —
    /// sp_CENTRO_COSTO_DISTRIBUIDO_GUARDAR_ATOMICO_CO. API expone
    /// POST /centrocostodistribuidoco/guardar-atomico; el panel lo consume.
    ///
    /// Acepta la colección COMPLETA de filas y BORRA Y REESCRIBE como un reemplazo
    /// atómico en el SP con COMMIT explícito + TRY/CATCH.
    /// </summary>
    public class CentroCostoDistribuidoGuardarAtomicoDto
    {
        /// <summary>COMPROBANTESD.CODEMPRESA.</summary>
        public int codempresa { get; set; }
        /// <summary>
        /// DELETE-ONLY real (borra el set, NO inserta).
        /// </summary>
        public bool Eliminar { get; set; } = false;

        /// <summary>Precedencia EliminarPorRegistro &gt; Eliminar &gt; upsert masivo.</summary>
        public bool EliminarPorRegistro { get; set; } = false;
        public string EliminarOrigen { get; set; } = null;
        public int EliminarNroOrigen { get; set; } = 0;
        public int EliminarRegistro { get; set; } = 0;

        /// <summary>Filas del set a guardar.</summary>
        public List<CentroCostoDistribuidoDto> Filas { get; set; } = new List<CentroCostoDistribuidoDto>();
    }


    // ── Catalogos de vista que ya vivian inline en el consultor ──

    /// <summary>
    /// Tabla maestra CENTRO_COSTOS. Solo lectura: la integracion expone el
    /// catalogo para el panel.
    /// </summary>
    public class CentroCostosDto
    {
        /// <summary>centro_costos.CODCENTROCOSTOS — clave del catalogo</summary>
        public string codcentrocostos { get; set; }

        /// <summary>centro_costos.DESCRIPCION</summary>
        public string descripcion { get; set; }

        /// <summary>centro_costos.CODEMPRESA</summary>
        public int codempresa { get; set; }

        /// <summary>centro_costos.DUI</summary>
        public string dui { get; set; }

    }

}
