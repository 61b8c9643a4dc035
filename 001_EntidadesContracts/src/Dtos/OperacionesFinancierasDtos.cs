/*
 * Data shapes for looking up and reconciling financial operations, all plain properties with no
 * behaviour of their own. A list query (OperacionFinancieraConsultaDto) goes out, and a page of
 * OperacionFinancieraResumenDto rows comes back wrapped in OperacionFinancieraPaginaDto.
 * OperacionFinancieraConteoDto holds the counts by state. A single operation is asked for by
 * IdOperacion or by its source document, and the answer is OperacionFinancieraDetalleDto: one
 * summary row plus lists of events, applications, bank movements, journals and audit entries. A
 * reconcile request names the operation and user, and gets back
 * OperacionFinancieraConciliarResultadoDto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos {
    /// <summary>
    /// Generic success/error envelope. Code and Error are nullable strings with no initializer, so
    /// they stay null unless set, unlike the string properties of the other classes in this file,
    /// which start as "".
    /// </summary>
    public class NotaErrorDto {
        public bool Success { get; set; }
        public string? Code { get; set; }
        public string? Error { get; set; }
    }

    /// <summary>
    /// List filter for operations within one company. Desde and Hasta are nullable, so either date
    /// bound can be left unset. The string filters are initialized to "", so a request built
    /// without them holds empty strings rather than null.
    /// </summary>
    public sealed class OperacionFinancieraConsultaDto {
        public int Codempresa { get; set; }
        public DateTime? Desde { get; set; }
        public DateTime? Hasta { get; set; }
        public string TipoOperacion { get; set; } = "";
        public string Estado { get; set; } = "";
        public string EstadoBanco { get; set; } = "";
        public string Buscar { get; set; } = "";
        public bool SoloConAlertas { get; set; }
        /// <summary>
        /// MaxRows (default 1000) is a separate field from the paging pair Pagina (default 1) and
        /// TamanoPagina (default 100). Nothing in this class links the two limits or checks that
        /// the values are positive.
        /// </summary>
        public int MaxRows { get; set; } = 1000;
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
    }

    /// <summary>
    /// Counts of operations by state, plus ConAlerta. Total is its own field, and this class does
    /// not enforce that it equals the sum of the per-state counts.
    /// </summary>
    public sealed class OperacionFinancieraConteoDto {
        public int Total { get; set; }
        public int Abiertas { get; set; }
        public int Parciales { get; set; }
        public int Cerradas { get; set; }
        public int Reversadas { get; set; }
        public int Inconsistentes { get; set; }
        public int ConAlerta { get; set; }
    }

    /// <summary>
    /// One page of summary rows. Items starts as an empty list, so it is never null right after
    /// construction. TotalRegistros is a long while Pagina and TotalPaginas are int, so any page
    /// count worked out from the record total needs a narrowing conversion.
    /// </summary>
    public sealed class OperacionFinancieraPaginaDto {
        public List<OperacionFinancieraResumenDto> Items { get; set; } = new List<OperacionFinancieraResumenDto>();
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public long TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public bool TieneAnterior { get; set; }
        public bool TieneSiguiente { get; set; }
    }

    /// <summary>
    /// Identifies one operation inside a company by its numeric id.
    /// </summary>
    public sealed class OperacionFinancieraDetalleConsultaDto {
        public int Codempresa { get; set; }
        public long IdOperacion { get; set; }
    }

    /// <summary>
    /// Alternative lookup key: the operation is found through its source document (TipoDocumento
    /// plus NumeroDocumento) instead of IdOperacion, and the request also carries the acting user.
    /// </summary>
    public sealed class OperacionFinancieraOrigenConsultaDto {
        public int Codempresa { get; set; }
        public string TipoDocumento { get; set; } = "";
        public int NumeroDocumento { get; set; }
        public string Usuario { get; set; } = "";
    }

    /// <summary>
    /// Reconcile request naming the company, the operation and the user performing it.
    /// </summary>
    public sealed class OperacionFinancieraConciliarDto {
        public int Codempresa { get; set; }
        public long IdOperacion { get; set; }
        public string Usuario { get; set; } = "";
    }

    /// <summary>
    /// One operation row. It has both an internal IdOperacion and a NumeroOperacion, all monetary
    /// totals as decimal, and FechaCierre nullable so it can have no close date. TieneAlerta and
    /// the Alerta text are independent fields.
    /// </summary>
    public sealed class OperacionFinancieraResumenDto {
        public long IdOperacion { get; set; }
        public long NumeroOperacion { get; set; }
        public string TipoOperacion { get; set; } = "";
        public string TipoDocumento { get; set; } = "";
        public int NumeroDocumento { get; set; }
        public string ReferenciaDocumento { get; set; } = "";
        public string CodigoTercero { get; set; } = "";
        public string Tercero { get; set; } = "";
        public DateTime FechaApertura { get; set; }
        public DateTime? FechaCierre { get; set; }
        public decimal TotalDocumentos { get; set; }
        public decimal TotalRetenciones { get; set; }
        public decimal TotalCobrosPagos { get; set; }
        public decimal TotalAplicado { get; set; }
        public decimal Saldo { get; set; }
        public int CantidadDiarios { get; set; }
        public string Estado { get; set; } = "";
        public string EstadoBanco { get; set; } = "";
        public bool TieneAlerta { get; set; }
        public string Alerta { get; set; } = "";
    }

    /// <summary>
    /// One entry in an operation's event history. Secuencia is an int ordering value separate from
    /// the long IdEvento, and NumeroOrigen is a long.
    /// </summary>
    public sealed class OperacionFinancieraEventoDto {
        public long IdEvento { get; set; }
        public int Secuencia { get; set; }
        public DateTime Fecha { get; set; }
        public string TipoEvento { get; set; } = "";
        public string Origen { get; set; } = "";
        public long NumeroOrigen { get; set; }
        public string Documento { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public decimal Monto { get; set; }
        public string Estado { get; set; } = "";
    }

    public sealed class OperacionFinancieraAplicacionDto {
        public long IdAplicacion { get; set; }
        public string TipoDocumento { get; set; } = "";
        public long NumeroCancelacion { get; set; }
        public string TipoCancelacion { get; set; } = "";
        public DateTime Fecha { get; set; }
        public decimal MontoAplicado { get; set; }
        public string Estado { get; set; } = "";
    }

    /// <summary>
    /// Bank or cash movement linked to an operation. Codmovimiento and NumeroOrigen are int here,
    /// while the event and journal classes use long for NumeroOrigen. Copying a value from those
    /// classes into this one therefore needs an explicit narrowing conversion.
    /// </summary>
    public sealed class OperacionFinancieraMovimientoDto {
        public int Codmovimiento { get; set; }
        public DateTime? Fecha { get; set; }
        public string Ubicacion { get; set; } = "";
        public string Cuenta { get; set; } = "";
        public string Documento { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public decimal Monto { get; set; }
        public string Origen { get; set; } = "";
        public int NumeroOrigen { get; set; }
        public bool Anulado { get; set; }
        public string EstadoConciliacion { get; set; } = "";
    }

    /// <summary>
    /// Journal linked to an operation, covering a FechaDesde–FechaHasta range.
    /// NumeroComprobanteOriginal is nullable, so a journal may have no original voucher number.
    /// </summary>
    public sealed class OperacionFinancieraDiarioDto {
        public long IdDiario { get; set; }
        public long NumeroDiario { get; set; }
        public int? NumeroComprobanteOriginal { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public string Clasificacion { get; set; } = "";
        public string Origen { get; set; } = "";
        public long NumeroOrigen { get; set; }
        public string Estado { get; set; } = "";
        public decimal TotalDebe { get; set; }
        public decimal TotalHaber { get; set; }
    }

    public sealed class OperacionFinancieraAuditoriaDto {
        public DateTime Fecha { get; set; }
        public string Accion { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Resultado { get; set; } = "";
        public decimal Diferencia { get; set; }
        public string Observacion { get; set; } = "";
    }

    /// <summary>
    /// Full detail of one operation. The summary and every list are initialized, so a caller can
    /// read or iterate them without null checks even when a section has no entries.
    /// </summary>
    public sealed class OperacionFinancieraDetalleDto {
        public OperacionFinancieraResumenDto Operacion { get; set; } = new OperacionFinancieraResumenDto();
        public List<OperacionFinancieraEventoDto> Eventos { get; set; } = new List<OperacionFinancieraEventoDto>();
        public List<OperacionFinancieraAplicacionDto> Aplicaciones { get; set; } = new List<OperacionFinancieraAplicacionDto>();
        public List<OperacionFinancieraMovimientoDto> Movimientos { get; set; } = new List<OperacionFinancieraMovimientoDto>();
        public List<OperacionFinancieraDiarioDto> Diarios { get; set; } = new List<OperacionFinancieraDiarioDto>();
        public List<OperacionFinancieraAuditoriaDto> Auditoria { get; set; } = new List<OperacionFinancieraAuditoriaDto>();
    }

    /// <summary>
    /// Outcome of a reconcile call. Replay is a separate flag from Exito. The two totals and
    /// Diferencia are all stored fields; nothing here computes Diferencia from TotalAplicadoFuente
    /// and TotalAplicacionesRegistradas.
    /// </summary>
    public sealed class OperacionFinancieraConciliarResultadoDto {
        public bool Exito { get; set; }
        public bool Replay { get; set; }
        public long IdOperacion { get; set; }
        public long NumeroOperacion { get; set; }
        public string Estado { get; set; } = "";
        public int EventosAgregados { get; set; }
        public int AplicacionesAgregadas { get; set; }
        public decimal TotalAplicadoFuente { get; set; }
        public decimal TotalAplicacionesRegistradas { get; set; }
        public decimal Diferencia { get; set; }
        public string Mensaje { get; set; } = "";
    }
}
