/*
 * Holds the shapes for the account reparametrization flow. These are a parameter with its current
 * account, per-month status, the Simular request, action and review requests keyed by company and
 * IdLote, and the lote, line, balance, evidence and ledger rows a lote reports. Three members
 * compute values: Rotulo builds a label string, ReparametrizacionMesDto.ToString formats a month
 * with its status, and SaldoPresentacion flips the balance sign for one nature code.
 * ReparametrizacionDetalleDto gathers a lote with its lines, balances and evidence. All other
 * members are plain data with defaults.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public sealed class ReparametrizacionParametroDto
    {
        public string Seccion { get; set; } = "";
        public string Tabla { get; set; } = "";
        public string Columna { get; set; } = "";
        public string Clave { get; set; } = "";
        public string Tipo { get; set; } = "";
        public string CuentaActual { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public int Codempresa { get; set; }
        /// <summary>
        /// Joins the parts with single spaces and puts " / " before Columna. For example, Tipo "D",
        /// Clave "10", Descripcion "Ventas" and Columna "cta" give "D 10 Ventas / cta". The
        /// separators are written even when a part is empty.
        /// </summary>
        public string Rotulo => Tipo + " " + Clave + " " + Descripcion + " / " + Columna;
    }

    public sealed class ReparametrizacionMesDto
    {
        public int Mes { get; set; }
        public int Ejercicio { get; set; }
        public bool Abierto { get; set; }
        public string Motivo { get; set; } = "";
        public bool ConDiarios { get; set; }
        /// <summary>
        /// Writes Mes as at least two digits, then its status. Mes 3 with Abierto true gives "03 -
        /// Abierto", and Mes 11 closed with Motivo "Cerrado" gives "11 - Cerrado". Ejercicio and
        /// ConDiarios are left out, so the same month in different years renders the same.
        /// </summary>
        public override string ToString()
            => Mes.ToString("00") + (Abierto ? " - Abierto" : " - " + Motivo);
    }

    public sealed class ReparametrizacionSimularDto
    {
        public int Codempresa { get; set; }
        public int Anio { get; set; }
        public string Tabla { get; set; } = "";
        public string Columna { get; set; } = "";
        public string Clave { get; set; } = "";
        public string Tipo { get; set; } = "";
        public string CuentaNueva { get; set; } = "";
        /// <summary>
        /// Months and origins travel as single strings, not lists. Nothing in this type checks or
        /// splits their contents.
        /// </summary>
        public string MesesCsv { get; set; } = "";
        public string OrigenesCsv { get; set; } = "";
        public string Motivo { get; set; } = "";
    }

    public sealed class ReparametrizacionAccionDto
    {
        public int Codempresa { get; set; }
        public Guid IdLote { get; set; }
        /// <summary>
        /// ManualesVistos and RemanentesConfirmados are independent flags. Confirmacion defaults to
        /// an empty string, not null, and no value is checked here.
        /// </summary>
        public bool ManualesVistos { get; set; }
        public bool RemanentesConfirmados { get; set; }
        public string Confirmacion { get; set; } = "";
    }

    public sealed class ReparametrizacionRevisionDto
    {
        public int Codempresa { get; set; }
        public Guid IdLote { get; set; }
        public long IdDetalle { get; set; }
        /// <summary>
        /// Revisado is a plain bool, and Observacion defaults to an empty string.
        /// </summary>
        public bool Revisado { get; set; }
        public string Observacion { get; set; } = "";
    }

    public sealed class ReparametrizacionLoteDto
    {
        public Guid IdLote { get; set; }
        public int Codempresa { get; set; }
        public string? Seccion { get; set; }
        public string? Tabla { get; set; }
        public string? Columna { get; set; }
        public string? Clave { get; set; }
        public string? Tipo { get; set; }
        public string? CuentaAnterior { get; set; }
        public string? CuentaNueva { get; set; }
        public int Anio { get; set; }
        /// <summary>
        /// MesDesde and MesHasta sit beside MesesCsv, so a lote records both a range and a month
        /// list. Nothing here keeps the two consistent.
        /// </summary>
        public int MesDesde { get; set; }
        public int MesHasta { get; set; }
        public string? MesesCsv { get; set; }
        public string? OrigenesCsv { get; set; }
        public DateTime FechaDesde { get; set; }
        public string? Estado { get; set; }
        public bool CambioParametroAplicado { get; set; }
        public bool ManualesConfirmados { get; set; }
        public string? Motivo { get; set; }
        public string? Usuario { get; set; }
        public DateTime FechaSimulacion { get; set; }
        public DateTime? FechaAplicacion { get; set; }
        public DateTime? FechaReversion { get; set; }
        /// <summary>
        /// Diarios, Lineas, Debe and Haber and the matching Remanentes fields are two parallel sets
        /// of counts and sums. They are stored values and are not derived from the Lineas list on
        /// ReparametrizacionDetalleDto.
        /// </summary>
        public int Diarios { get; set; }
        public int Lineas { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public string? Error { get; set; }
        public int RemanentesDiarios { get; set; }
        public int RemanentesLineas { get; set; }
        public decimal RemanentesDebe { get; set; }
        public decimal RemanentesHaber { get; set; }
        public bool RemanentesConfirmados { get; set; }
        public bool FamiliaTercero { get; set; }
        public int MaxDiariosPorLote { get; set; }
    }

    public sealed class ReparametrizacionLineaDto
    {
        public Guid IdLote { get; set; }
        public int Codempresa { get; set; }
        public int Numerocomprobante { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public int Ejercicio { get; set; }
        public string? Origen { get; set; }
        public long Nroorigen { get; set; }
        public int Registro { get; set; }
        public long IdDetalle { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Each line keeps both the before and after account codes. Aplicada and Revertida are
        /// separate flags, so the type alone allows both to be true.
        /// </summary>
        public string? CodcuentaAntes { get; set; }
        public string? CodcuentaDespues { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public string? Descripcion { get; set; }
        public string? MotivoExclusion { get; set; }
        public string? Prueba { get; set; }
        public bool Aplicada { get; set; }
        public bool Revertida { get; set; }
        /// <summary>
        /// Both are nullable Guids, so a line may carry neither, one, or both event references.
        /// </summary>
        public Guid? IdEventoRespaldo { get; set; }
        public Guid? IdEventoRespaldoReversion { get; set; }
    }

    public sealed class ReparametrizacionSaldoDto
    {
        public Guid IdLote { get; set; }
        public string? Momento { get; set; }
        public string? Codcuenta { get; set; }
        public DateTime FechaCorte { get; set; }
        public string? TipoCorte { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public decimal Saldo { get; set; }
        public string? Naturaleza { get; set; }
        /// <summary>
        /// Returns Saldo negated when Naturaleza is exactly "A" and unchanged otherwise, including
        /// for null or lowercase "a". For example, Saldo 150 with "A" gives -150, and with any
        /// other value gives 150. String equality here is ordinal and case-sensitive.
        /// </summary>
        public decimal SaldoPresentacion => Naturaleza == "A" ? -Saldo : Saldo;
    }

    public sealed class ReparametrizacionEvidenciaDto
    {
        public Guid IdLote { get; set; }
        public long IdDetalle { get; set; }
        public int Codempresa { get; set; }
        public int Numerocomprobante { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public int Ejercicio { get; set; }
        public string? Origen { get; set; }
        public string? Codtipocomprobante { get; set; }
        public DateTime Fecha { get; set; }
        public int Registro { get; set; }
        public string? Codcuenta { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public string? Descripcion { get; set; }
        public string? UsuarioCreador { get; set; }
        public bool RevisadoPorUsuario { get; set; }
        public string? Observacion { get; set; }
        public string? UsuarioRevision { get; set; }
        public DateTime? FechaRevision { get; set; }
    }

    public sealed class ReparametrizacionMayorDto
    {
        public DateTime Fecha { get; set; }
        public int Numerocomprobante { get; set; }
        public int Registro { get; set; }
        public string? Origen { get; set; }
        public long Nroorigen { get; set; }
        public string? Codcuenta { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public string? Descripcion { get; set; }
        public string? Grupo { get; set; }
        /// <summary>
        /// SaldoAcumulado and the group, final, simulated and opening balances below are stored
        /// values. None of them is computed from Debe and Haber in this type.
        /// </summary>
        public decimal SaldoAcumulado { get; set; }
        public string? CodcuentaAntes { get; set; }
        public string? CodcuentaDespues { get; set; }
        public decimal SaldoInicial { get; set; }
        public decimal NetoGrupo { get; set; }
        public decimal SaldoFinalGrupo { get; set; }
        public decimal SaldoFinalTotal { get; set; }
        public decimal SaldoFinalSimulado { get; set; }
        public decimal CorteAperturaAuditado { get; set; }
        public string? Motivo { get; set; }
    }

    public sealed class ReparametrizacionManualMayorDto
    {
        public DateTime Fecha { get; set; }
        public int Numerocomprobante { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public int Ejercicio { get; set; }
        public int Registro { get; set; }
        public long IdDetalle { get; set; }
        public string? Tipo { get; set; }
        public string? Origen { get; set; }
        public string? UsuarioCreador { get; set; }
        public string? Codcuenta { get; set; }
        public string? Descripcion { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public decimal SaldoAcumulado { get; set; }
        /// <summary>
        /// EnLote and RevisadoPorUsuario are independent flags, and Observacion is optional text.
        /// </summary>
        public bool EnLote { get; set; }
        public bool RevisadoPorUsuario { get; set; }
        public string? Observacion { get; set; }
    }

    public sealed class ReparametrizacionDetalleDto
    {
        /// <summary>
        /// Lote and Trabajo are nullable, while the three lists start empty, so a detail with no
        /// lote still has non-null collections.
        /// </summary>
        public ReparametrizacionLoteDto? Lote { get; set; }
        public ReparametrizacionTrabajoDto? Trabajo { get; set; }
        public List<ReparametrizacionLineaDto> Lineas { get; set; } = new();
        public List<ReparametrizacionSaldoDto> Saldos { get; set; } = new();
        public List<ReparametrizacionEvidenciaDto> Evidencia { get; set; } = new();
    }
}
