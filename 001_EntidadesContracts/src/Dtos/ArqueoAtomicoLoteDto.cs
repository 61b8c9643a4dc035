/*
 * Defines request and result pairs for multi-step arqueo operations. These cover Abrir,
 * GuardarInicial, AperturaPlataforma, EliminarCierre, DepositoDiario, Reportar, Prestamo,
 * DepositoBase, AprobarLote, RoboLote, CierrePronostico and DiaNoRegistrado. Every result type
 * shares Success, Error, Code, TraceId, Retryable and PasoQueFallo, plus whatever code or count
 * its operation assigns. Every input and result from ArqueoDepositoDiarioAtomicoInputDto onward
 * also carries an IdempotencyKey that starts empty. Every list property starts as an empty list.
 */
namespace Entidades.Contracts.Dtos {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Wraps an ArqueoAgregarInputDto with four caja strings, none of which has an initializer, so
    /// they stay null unless set. Codempresa sits here and also inside Arqueo, and nothing in the
    /// type keeps the two equal.
    /// </summary>
    public class ArqueoAbrirAtomicoInputDto {
        public int Codempresa { get; set; }
        public ArqueoAgregarInputDto Arqueo { get; set; }
        public string cajaUsuario { get; set; }
        public string cajaStatus { get; set; }
        public string cajaCodcaja { get; set; }
        public string cajaVendedor { get; set; }
    }

    /// <summary>
    /// Success and Retryable start false and CodArqueoAsignado starts at 0, so a result built
    /// without setting them reads as Success false with no assigned code; the same holds for the
    /// other result types.
    /// </summary>
    public class ArqueoAbrirAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodArqueoAsignado { get; set; }
    }

    /// <summary>
    /// Strings start empty and detalles starts as an empty list, so a request can be built with
    /// only codarqueo, codempresa and apertura set.
    /// </summary>
    public class ArqueoGuardarInicialAtomicoInputDto {
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public decimal apertura { get; set; }
        public string observacion { get; set; } = "";
        public string vendedor { get; set; } = "";
        public string sucursal { get; set; } = "";
        public List<DetalleArqueoDto> detalles { get; set; } = new List<DetalleArqueoDto>();
    }

    /// <summary>
    /// Same shape as the other result types; CodArqueoAsignado is its only operation-specific
    /// field.
    /// </summary>
    public class ArqueoGuardarInicialAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodArqueoAsignado { get; set; }
    }

    /// <summary>
    /// editar and modificarCaja are independent bools that start false; cajaStatus starts as "A"
    /// and the other caja strings start empty.
    /// </summary>
    public class ArqueoAperturaPlataformaAtomicoInputDto {
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public bool editar { get; set; }
        public decimal apertura { get; set; }
        public bool modificarCaja { get; set; }
        public string observacion { get; set; } = "";
        public string vendedor { get; set; } = "";
        public string sucursal { get; set; } = "";
        /// <summary>
        /// Each platform entry uses the same ArqueoAgregarDeducibleInputDto type as the lists in
        /// ArqueoCierrePronosticoAtomicoInputDto and ArqueoDiaNoRegistradoAperturaInputDto.
        /// </summary>
        public List<ArqueoAgregarDeducibleInputDto> plataformas { get; set; } = new List<ArqueoAgregarDeducibleInputDto>();
        public string cajaUsuario { get; set; } = "";
        public string cajaStatus { get; set; } = "A";
        public string cajaCodcaja { get; set; } = "";
        public string cajaVendedor { get; set; } = "";
    }

    public class ArqueoAperturaPlataformaAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodArqueoAsignado { get; set; }
    }

    /// <summary>
    /// reabrirCaja starts false; the caja strings travel with the request either way, with
    /// cajaStatus starting as "A".
    /// </summary>
    public class ArqueoEliminarCierreAtomicoInputDto {
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public DateTime fechafin { get; set; }
        public bool reabrirCaja { get; set; }
        public string cajaUsuario { get; set; } = "";
        public string cajaCodcaja { get; set; } = "";
        public string cajaStatus { get; set; } = "A";
        public string cajaVendedor { get; set; } = "";
    }

    /// <summary>
    /// Has exactly the same fields as ArqueoAbrirAtomicoResultDto, including CodArqueoAsignado.
    /// </summary>
    public class ArqueoEliminarCierreAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodArqueoAsignado { get; set; }
    }

    /// <summary>
    /// Takes one codarqueo and fecha, with totalVenta as a decimal, plus codcuentabancaria,
    /// documento and descripcion strings that start empty.
    /// </summary>
    public class ArqueoDepositoDiarioAtomicoInputDto {
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public DateTime fecha { get; set; }
        public decimal totalVenta { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string sucursal { get; set; } = "";
        public string supervisor { get; set; } = "";
        public string codcuentabancaria { get; set; } = "";
        public string documento { get; set; } = "";
        public string descripcion { get; set; } = "";
    }

    /// <summary>
    /// Unlike the arqueo results, this one returns two assigned codes, Codrevision and
    /// CodMovimiento, both 0 until set.
    /// </summary>
    public class ArqueoDepositoDiarioAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int Codrevision { get; set; }
        public int CodMovimiento { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class ArqueoReportarAtomicoItemDto {
        public int codarqueo { get; set; }
        public string sucursal { get; set; } = "";
        public decimal monto { get; set; }
    }

    /// <summary>
    /// provisionIVA, provisionArriendo, provisionPrestamo and depositoBase are single decimals for
    /// the whole request, while each item carries its own codarqueo, sucursal and monto.
    /// </summary>
    public class ArqueoReportarAtomicoInputDto {
        public int codempresa { get; set; }
        public DateTime fecha { get; set; }
        public decimal provisionIVA { get; set; }
        public decimal provisionArriendo { get; set; }
        public decimal provisionPrestamo { get; set; }
        public decimal depositoBase { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string supervisor { get; set; } = "";
        public string sucursalMov { get; set; } = "";
        public List<ArqueoReportarAtomicoItemDto> items { get; set; } = new List<ArqueoReportarAtomicoItemDto>();
    }

    /// <summary>
    /// CodRevisionAsignado is the only code this result carries besides IdempotencyKey.
    /// </summary>
    public class ArqueoReportarAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodRevisionAsignado { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class ArqueoPrestamoAtomicoItemDto {
        public int codarqueo { get; set; }
        public decimal valor { get; set; }
    }

    /// <summary>
    /// Items pair codarqueo with valor, sucursalOrigen and sucursalDestino are separate strings,
    /// and esEfectivo is an int starting at 1 rather than a bool.
    /// </summary>
    public class ArqueoPrestamoAtomicoInputDto {
        public int codempresa { get; set; }
        public DateTime fecha { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string sucursalOrigen { get; set; } = "";
        public string sucursalDestino { get; set; } = "";
        public int esEfectivo { get; set; } = 1;
        public string supervisor { get; set; } = "";
        public List<ArqueoPrestamoAtomicoItemDto> items { get; set; } = new List<ArqueoPrestamoAtomicoItemDto>();
    }

    /// <summary>
    /// CodTransaccionAsignado is the operation-specific code here.
    /// </summary>
    public class ArqueoPrestamoAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodTransaccionAsignado { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Base deposit items carry no amount, only codarqueo and sucursal.
    /// </summary>
    public class ArqueoDepositoBaseAtomicoItemDto {
        public int codarqueo { get; set; }
        public string sucursal { get; set; } = "";
    }

    public class ArqueoDepositoBaseAtomicoInputDto {
        public int codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string supervisor { get; set; } = "";
        public List<ArqueoDepositoBaseAtomicoItemDto> items { get; set; } = new List<ArqueoDepositoBaseAtomicoItemDto>();
    }

    /// <summary>
    /// Has no assigned code or count field, only the shared result fields and IdempotencyKey.
    /// </summary>
    public class ArqueoDepositoBaseAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// One item type serves both the AprobarLote and RoboLote inputs; each item carries codarqueo,
    /// total, codrevision and a detalles string.
    /// </summary>
    public class ArqueoAdministracionLoteItemDto {
        public int codarqueo { get; set; }
        public decimal total { get; set; }
        public int codrevision { get; set; }
        public string detalles { get; set; } = "";
    }

    /// <summary>
    /// usuario and pc start as empty strings and are carried once for the whole batch, not per
    /// item.
    /// </summary>
    public class ArqueoAprobarLoteInputDto {
        public int codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string usuario { get; set; } = "";
        public string pc { get; set; } = "";
        public List<ArqueoAdministracionLoteItemDto> items { get; set; } = new List<ArqueoAdministracionLoteItemDto>();
    }

    /// <summary>
    /// Reports two separate counts, ArqueosAprobados and RevisionesRecibidas, both 0 until set.
    /// </summary>
    public class ArqueoAprobarLoteResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int ArqueosAprobados { get; set; }
        public int RevisionesRecibidas { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Has the same fields and defaults as ArqueoAprobarLoteInputDto, so the two inputs differ only
    /// by type.
    /// </summary>
    public class ArqueoRoboLoteInputDto {
        public int codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string usuario { get; set; } = "";
        public string pc { get; set; } = "";
        public List<ArqueoAdministracionLoteItemDto> items { get; set; } = new List<ArqueoAdministracionLoteItemDto>();
    }

    /// <summary>
    /// Reports a single count, ArqueosAnulados, where the AprobarLote result reports two.
    /// </summary>
    public class ArqueoRoboLoteResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int ArqueosAnulados { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Each deposit line starts with tipo "D", empty cuenta and referencia, and codmovimiento 0.
    /// </summary>
    public class ArqueoCierrePronosticoDepositoDto {
        public string cuenta { get; set; } = "";
        public decimal valor { get; set; }
        public string referencia { get; set; } = "";
        public int codmovimiento { get; set; }
        public string tipo { get; set; } = "D";
    }

    /// <summary>
    /// Carries every scalar field of ArqueoCerrarAtomicoInputDto, including the estado "C" default,
    /// but no detalles list. It adds esCorreccion, agregar012 with valor012, prestamoOtrosIngresos,
    /// sucursal, IdempotencyKey, codcaja with cerrarCaja, and three lists.
    /// </summary>
    public class ArqueoCierrePronosticoAtomicoInputDto {
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public bool esCorreccion { get; set; }
        public decimal montotarjeta { get; set; }
        public decimal montocheque { get; set; }
        public decimal montoTransferencia { get; set; }
        public decimal montoDeposito { get; set; }
        public decimal montocaja { get; set; }
        public decimal RetirosEfectivo { get; set; }
        public decimal otrosingresos { get; set; }
        public decimal total { get; set; }
        public int corregido { get; set; }
        public decimal casino { get; set; }
        public decimal ventaNegativa { get; set; }
        public decimal BaseFinal { get; set; }
        public DateTime fechafin { get; set; }
        public bool agregar012 { get; set; }
        public decimal valor012 { get; set; }
        public decimal prestamoOtrosIngresos { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string sucursal { get; set; } = "";
        public string estado { get; set; } = "C";
        public string observacion { get; set; } = "";
        /// <summary>
        /// plataformas and deducibles share one item type while depositos uses
        /// ArqueoCierrePronosticoDepositoDto; all three start empty.
        /// </summary>
        public List<ArqueoAgregarDeducibleInputDto> plataformas { get; set; } = new List<ArqueoAgregarDeducibleInputDto>();
        public List<ArqueoAgregarDeducibleInputDto> deducibles { get; set; } = new List<ArqueoAgregarDeducibleInputDto>();
        public List<ArqueoCierrePronosticoDepositoDto> depositos { get; set; } = new List<ArqueoCierrePronosticoDepositoDto>();
        public string codcaja { get; set; } = "";
        /// <summary>
        /// cerrarCaja starts false and codcaja starts as an empty string.
        /// </summary>
        public bool cerrarCaja { get; set; }
    }

    /// <summary>
    /// CodArqueoAsignado and IdempotencyKey are its fields beyond the shared result set.
    /// </summary>
    public class ArqueoCierrePronosticoAtomicoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodArqueoAsignado { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// fechaApertura is this input's only date; its plataformas list uses the same item type as the
    /// other opening and closing inputs.
    /// </summary>
    public class ArqueoDiaNoRegistradoAperturaInputDto {
        public int codempresa { get; set; }
        public DateTime fechaApertura { get; set; }
        public string sucursal { get; set; } = "";
        public string vendedor { get; set; } = "";
        public string observacion { get; set; } = "";
        public string equipo { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
        public List<ArqueoAgregarDeducibleInputDto> plataformas { get; set; } = new List<ArqueoAgregarDeducibleInputDto>();
    }

    /// <summary>
    /// Recalculation takes only codempresa, codarqueo and IdempotencyKey.
    /// </summary>
    public class ArqueoDiaNoRegistradoRecalcularInputDto {
        public int codempresa { get; set; }
        public int codarqueo { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Both DiaNoRegistrado inputs share this result. Cambios is a list of strings that starts
    /// empty, and CodArqueo holds the arqueo code as an int.
    /// </summary>
    public class ArqueoDiaNoRegistradoResultDto {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodArqueo { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public List<string> Cambios { get; set; } = new List<string>();
    }
}
