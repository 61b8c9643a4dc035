using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    // Reproceso fiscal de una NC EN_EDICION atascada. No genera medio por medio.
    public class NotaCreditoReprocesoInputDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public string? SerieFiscal { get; set; }
        public bool Renumerar { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    // Recupera el resultado ligado a una llave de una operación EXITOSA. La
    // UI la usa cuando hay criterio de éxito remoto (nota fiscalmente cerrada)
    // pero no llegó evidencia del mensaje de éxito.
    public class NotaCreditoOperacionRecuperadaDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string TipoOperacion { get; set; } = ""; // REEMBOLSO|REPROCESO|CREDITO_FISCAL
        public string IdempotencyKey { get; set; } = "";
        public int coddevolucionfactura { get; set; }
        // Documento ubicado (NC o nota 01 según el tipo de operación).
        public int codnotacredito { get; set; }
        public int codcobro { get; set; }
        public int codmovimiento { get; set; }
        public string? DocumentoAsignado { get; set; }
        public string? ClaveAccesoAsignada { get; set; }
    }

    public class NotaCreditoReprocesoResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public int coddevolucionfactura { get; set; }
        public string? DocumentoAsignado { get; set; }
        public string? ClaveAccesoAsignada { get; set; }
        public int? SecuencialAsignado { get; set; }
    }

    // Contrato de la distribución de reembolso EXPLÍCITA. Reemplaza al
    // reparto silencioso: el usuario define cuánto va por cada medio.

    // Un componente del reembolso. El medio es solo uno, y el total del
    // reembolso lo resuelve el backend.
    public class NotaCreditoReembolsoComponenteDto
    {
        public string? Medio { get; set; }
        [Range(typeof(decimal), "0", "9999999999")]
        public decimal Monto { get; set; }
        public DateTime Fecha { get; set; }
        // Origen: caja para EFECTIVO; cuenta+cuenta-de-gasto para
        // TRANSFERENCIA/CHEQUE/TARJETA.
        public string? CodCaja { get; set; }
        public string? CodCuentaBancaria { get; set; }
        public string? CodCuentaIngresoEgreso { get; set; }
        public string? CodSucursal { get; set; }
        public string? Documento { get; set; }
        public string? Descripcion { get; set; }
        // true = salida bancaria inmediata; false = transferencia pendiente de
        // ejecución real. El movimiento nace como NOTA CRÉDITO y se paga luego.
        public bool EjecutarAhora { get; set; }
    }

    // Opciones comunes.
    public class NotaCreditoDistribucionSolicitudDto
    {
        public List<NotaCreditoReembolsoComponenteDto> componentes { get; set; } = new();
        // Revisión o corrección deliberada cuando una NC EJECUTADA deja de
        // cubrir el medio ORIGINAL de la factura: exige permiso especial y
        // sustento.
        public bool AutorizaCambioMedioOriginal { get; set; }
        public string? MotivoCambioMedioOriginal { get; set; }
    }

    // Entrada de emisión con distribución.
    public class NotaCreditoDistribucionInputDto : NotaCreditoDistribucionSolicitudDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public string? usuario { get; set; }
        public string? pc { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    // Totales que explican la distribución contra el banco.
    public class NotaCreditoDistribucionTotalesDto
    {
        public decimal TotalFactura { get; set; }
        public decimal TotalNotaCredito { get; set; }
        public decimal NotasCreditoActivasPrevias { get; set; }
        public decimal DisponibleParaNotaCredito { get; set; }
        public decimal CobradoNetoDisponible { get; set; }
        public decimal CobradoEfectivoOriginal { get; set; }
        public decimal CobradoBancoOriginal { get; set; }
        public decimal ReembolsadoEfectivoAnterior { get; set; }
        public decimal ReembolsadoBancoAnterior { get; set; }
        public decimal MaximoReembolsable { get; set; }
        public decimal Reembolso { get; set; }
        public decimal AplicadoFactura { get; set; }
        public decimal SaldoFavor { get; set; }
        public decimal SaldoFacturaAntes { get; set; }
        public decimal SaldoFacturaDespues { get; set; }
    }

    // Apertura de la parte interna del formulario: DTO dedicado, sin leer la
    // cabecera al aire en la UI y sin arrastrar el cálculo del preview.
    public class NotaCreditoDistribucionPreflightDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public string? usuario { get; set; }
    }

    public class NotaCreditoDistribucionPreflightResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public int coddevolucionfactura { get; set; }
        public DateTime FechaNotaCredito { get; set; }
        public DateTime FechaFactura { get; set; }
        public string? CodSucursal { get; set; }
        public string? Documento { get; set; }
        // Medios del cobro ORIGINAL de la factura (legacy Z/D/B/V y polimórfico
        // M/C/T). Sirve para detectar la ausencia de medio original editable.
        public List<string> MediosCobroOriginales { get; set; } = new();
        // Existe ya una distribución monetaria de esta nota, así que una
        // reedición no puede reutilizar sus medios de pago.
        public bool TieneDistribucionMonetaria { get; set; }
        public NotaCreditoDistribucionTotalesDto Totales { get; set; } = new();
        public List<NotaCreditoDistribucionLineaDto> Componentes { get; set; } = new();
    }

    // Estado persistido de cada componente, devuelto al reabrir la distribución.
    public class NotaCreditoDistribucionLineaDto
    {
        public long Id { get; set; }
        public int Renglon { get; set; }
        public string? Medio { get; set; }
        public decimal Monto { get; set; }
        public DateTime Fecha { get; set; }
        public bool EjecutarAhora { get; set; }
        // PENDIENTE_TRANSFERENCIA | PENDIENTE_DEPOSITO_CHEQUE |
        // PENDIENTE_SALIDA_TARJETA | EJECUTADA | ANULADA_SIN_PAGO |
        // CONTABILIZADA_NC_NO_COBRO_FISICO | ACCION_REQUERIDA_TESORERIA_CERRADA
        public string? Estado { get; set; }
        public string? CodCaja { get; set; }
        public string? CodCuentaBancaria { get; set; }
        public string? CodCuentaIngresoEgreso { get; set; }
        public string? CodSucursal { get; set; }
        public string? Documento { get; set; }
        public int? CodMovimientoCaja { get; set; }
        public int? CodMovimientoBanco { get; set; }
        // Movimiento contrario en la misma cuenta para compensar una salida
        // ya pagada cuando se descarta el componente.
        public int? CodMovimientoBancoCompensatorio { get; set; }
        public Guid? OrdenTransferenciaId { get; set; }
        public string? ReferenciaExterna { get; set; }
        public bool Conciliado { get; set; }
        public bool ConciliadoDefinitivo { get; set; }
        public string? AccionRequerida { get; set; }
        public DateTime? FechaEjecucionUtc { get; set; }
    }

    public class NotaCreditoDistribucionResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public int coddevolucionfactura { get; set; }
        public Guid OperationId { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public NotaCreditoDistribucionTotalesDto Totales { get; set; } = new();
        // Estado persistido de cada componente.
        public List<NotaCreditoDistribucionLineaDto> Componentes { get; set; } = new();
    }

    // --- Anulación con confirmación explícita de impacto ---

    public class NotaCreditoAnulacionPreflightDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public string? usuario { get; set; }
    }

    public class NotaCreditoAnulacionImpactoDto
    {
        public string? TipoComponente { get; set; }
        public long? DistribucionId { get; set; }
        public string? Medio { get; set; }
        public decimal Monto { get; set; }
        public string? EstadoActual { get; set; }
        // ReversarExtorno | AnularCobro
        public string? AccionRequerida { get; set; }
        public bool PuedeResolverAhora { get; set; }
        public bool RequiereTesoreria { get; set; }
        public int? CodCobro { get; set; }
        public int? CodMovimientoCaja { get; set; }
        public int? CodMovimientoBanco { get; set; }
        public int? CodMovimientoBancoCompensatorio { get; set; }
        public Guid? OrdenTransferenciaId { get; set; }
        public bool Conciliado { get; set; }
        public bool ConciliadoDefinitivo { get; set; }
        public string? Detalle { get; set; }
    }

    public class NotaCreditoAnulacionPreflightResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool PuedeAnularAhora { get; set; }
        public bool RequiereConfirmacionExplicita { get; set; }
        public bool RequiereTesoreria { get; set; }
        // NO_APLICA | ACCION_REQUERIDA_TESORERIA | CERRADA_CON_ADVERTENCIA
        public string? EstadoAnulacion { get; set; }
        public string? Advertencia { get; set; }
        public NotaCreditoDistribucionTotalesDto Totales { get; set; } = new();
        public List<NotaCreditoAnulacionImpactoDto> Impactos { get; set; } = new();
    }

    // Acción de Tesorería sobre un componente de la anulación. SOLO acepta
    // ANULAR_PENDIENTE: no existe endpoint de reversa para un movimiento
    // bancario contabilizado ni uno reconciliado (consistencia financiera).
    public class NotaCreditoAnulacionAccionInputDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public long? DistribucionId { get; set; }
        public string? Accion { get; set; }
        public string? Motivo { get; set; }
        public bool ConfirmacionExplicita { get; set; }
        public string? FraseConfirmacion { get; set; }
        public int? CodMovimientoBancoCompensatorio { get; set; }
        public Guid? OrdenTransferenciaId { get; set; }
        public string? ReferenciaExterna { get; set; }
        public DateTime? FechaAccion { get; set; }
        public string? usuario { get; set; }
        public string? pc { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class NotaCreditoAnulacionAccionResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public long? AnulacionId { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string? EstadoAnulacion { get; set; }
        public string? EstadoComponente { get; set; }
        public bool RequiereTesoreria { get; set; }
        public bool NotificacionTesoreriaGenerada { get; set; }
        public Guid? EventoTesoreriaId { get; set; }
        public bool PuedeFinalizarAnulacion { get; set; }
        public NotaCreditoAnulacionPreflightResultDto Preflight { get; set; } = new();
    }
}
