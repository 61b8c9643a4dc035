namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Coordenadas de paginación/posición para ventanas de movimientos.
    /// </summary>
    public class RhMovimientosPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila   { get; set; }
    }

    /// <summary>
    /// Resultado de activar/desactivar un movimiento.
    /// </summary>
    public class RhMovimientosActivarResultDto
    {
        public int Resultado { get; set; }
    }

    /// <summary>
    /// Línea de asiento contable serializable. No acopla la capa Service
    /// al módulo de asientos contables.
    /// </summary>
    public class RhMovimientosAsientoLineaDto
    {
        public string cuenta { get; set; }
        public double debe   { get; set; }
        public double haber  { get; set; }
        public int    registro { get; set; }
    }

    /// <summary>
    /// Entrada del backend crítico atómico para Movimientos. Los valores vienen
    /// normalizados desde cada formulario y el asiento contable se envía como JSON.
    /// </summary>
    public class RhMovimientosGuardarAtomicoInputDto
    {
        public string modo { get; set; }
        public int codempresa { get; set; }
        public string usuario { get; set; }
        public string pc { get; set; }
        public int codmovimiento { get; set; }
        public System.DateTime fecha { get; set; }
        public bool PeriodoFuturoConfirmado { get; set; }
        public string codempleado { get; set; }
        public string descripcion { get; set; }
        public double valor { get; set; }
        public string coddescuento { get; set; }
        public string formaPagoCodigo { get; set; }
        public string formaPago { get; set; }
        public int origenExterno { get; set; }
        public int codMovCajaExistente { get; set; }
        public string codcaja { get; set; }
        public string cajaCodCuentaIngEgr { get; set; }
        public string documento { get; set; }
        public int codMovBancoExistente { get; set; }
        public string codcuentabancaria { get; set; }
        public string bancoCodtipo { get; set; }
        public string bancoCodCuentaIngEgr { get; set; }
        public bool esAdelanto003 { get; set; }
        public string formaDesc { get; set; }
        public System.DateTime fechaDescuento { get; set; }
        public int cuotas { get; set; }
        public string comprobanteCodtipo { get; set; }
        public string comprobanteOrigen { get; set; }
        public string descripciongeneral { get; set; }
        public System.Collections.Generic.List<RhMovimientosAsientoLineaDto> asiento { get; set; }
        public string motivoCorreccion { get; set; }
        public string accionActividad { get; set; }
        public int CodMovFisicoEsperado { get; set; }
        /// <summary>IdempotencyKey del caller.</summary>
        public string IdempotencyKey { get; set; } = "";
        public string codruta { get; set; } = "";
        public string TipoMovEsperado { get; set; } = "";
        public string CodDescuentoEsperado { get; set; } = "";
    }

    /// <summary>
    /// Contrato estándar de resultado para mutaciones atómicas. Si Success=false,
    /// el Cliente/XPO no debe contabilizar nada.
    /// </summary>
    public class RhMovimientosGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int Codmovimiento { get; set; }
        public int CodMovFisico { get; set; }
        public string TipoMov { get; set; }
        public int NumeroComprobante { get; set; }
        public int NumeroComprobanteReverso { get; set; }
        public int CodMovFisicoAnterior { get; set; }
        public int NumeroComprobanteAnterior { get; set; }
        public long NumeroDiario { get; set; }
        public int PrestamoCodigo { get; set; }
        public bool ContabilizacionPendiente { get; set; }
        public string MotivoContabilizacionPendiente { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string TipoMovAnterior { get; set; } = "";
        public string PrestamoEstado { get; set; } = "NO_APLICA";
    }

    /// <summary>
    /// Entrada para cambiar el estado de un movimiento de forma atómica.
    /// </summary>
    public class RhMovimientoEstadoAtomicoInputDto
    {
        public int Codmovimiento { get; set; }
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Motivo { get; set; } = "";
    }

    /// <summary>
    /// Resultado del cambio de estado atómico de un movimiento.
    /// </summary>
    public class RhMovimientoEstadoAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int Codmovimiento { get; set; }
        public int CodMovimientoFisico { get; set; }
        public string TipoMovimiento { get; set; }
        public int NumeroComprobante { get; set; }
        public int NumeroComprobanteReverso { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Entrada para guardar un lote de movimientos de forma atómica.
    /// </summary>
    public class RhMovimientosGuardarLoteAtomicoInputDto
    {
        public int codempresa { get; set; }
        public bool PeriodoFuturoConfirmado { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public System.Collections.Generic.List<RhMovimientosGuardarAtomicoInputDto> movimientos
        { get; set; } = new System.Collections.Generic.List<RhMovimientosGuardarAtomicoInputDto>();
    }

    /// <summary>
    /// Resultado del guardado atómico de un lote de movimientos.
    /// </summary>
    public class RhMovimientosGuardarLoteAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public int IndiceQueFallo { get; set; } = -1;
        public string CodEmpleadoQueFallo { get; set; } = "";
        public System.Collections.Generic.List<RhMovimientosGuardarAtomicoResultDto> Resultados
        { get; set; } = new System.Collections.Generic.List<RhMovimientosGuardarAtomicoResultDto>();
    }
}
