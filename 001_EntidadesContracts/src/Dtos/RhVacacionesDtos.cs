/*
 * Data shapes for the vacation workflow, with no logic of their own. Three inputs create a
 * request, act on an existing request by its id, and open a period. The outputs describe a
 * request, an employee balance that nests its per-period breakdown, and single movements. Each
 * movement carries a period id and an optional request id.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// The creation input has no IdRelacion or DiasSolicitados; those appear only on
    /// RhVacacionSolicitudDto, so the caller does not supply them.
    /// </summary>
    public class RhVacacionSolicitudCrearInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public string Tipo { get; set; }
        public string Observacion { get; set; }
        public string Reemplazo { get; set; }
    }

    /// <summary>
    /// There is no target state or action field; only company, request id and comment travel, so
    /// which step is taken is not part of this payload.
    /// </summary>
    public class RhVacacionTransicionInputDto
    {
        public int Codempresa { get; set; }
        public long IdSolicitud { get; set; }
        public string Comentario { get; set; }
    }

    public class RhVacacionAperturaInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaInicioPeriodo { get; set; }
        public DateTime FechaFinPeriodo { get; set; }
        /// <summary>
        /// Day counts here and in the outputs are decimal, so fractional days such as 0.5 can be
        /// represented.
        /// </summary>
        public decimal DiasDerecho { get; set; }
        public decimal DiasSaldoInicial { get; set; }
        public string Motivo { get; set; }
    }

    public class RhVacacionSolicitudDto
    {
        public long IdSolicitud { get; set; }
        public int Codempresa { get; set; }
        public int IdRelacion { get; set; }
        public string Codempleado { get; set; }
        public string Empleado { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public decimal DiasSolicitados { get; set; }
        public string Tipo { get; set; }
        public string Estado { get; set; }
        public string Observacion { get; set; }
        public string Reemplazo { get; set; }
        public string UsuarioCreacion { get; set; }
        public DateTime FechaCreacion { get; set; }
    }

    public class RhVacacionPeriodoSaldoDto
    {
        public long IdPeriodo { get; set; }
        public int NumeroPeriodo { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public decimal DiasDerecho { get; set; }
        public decimal DiasDevengados { get; set; }
        public decimal DiasConsumidos { get; set; }
        public decimal DiasSaldo { get; set; }
    }

    public class RhVacacionSaldoDto
    {
        public int Codempresa { get; set; }
        public int IdRelacion { get; set; }
        public string Codempleado { get; set; }
        public string Empleado { get; set; }
        public decimal DiasDevengados { get; set; }
        public decimal DiasConsumidos { get; set; }
        public decimal DiasSaldo { get; set; }
        public decimal ProvisionMonetaria { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new balance has no periods rather than null.
        /// </summary>
        public List<RhVacacionPeriodoSaldoDto> Periodos { get; set; } = new List<RhVacacionPeriodoSaldoDto>();
    }

    public class RhVacacionMovimientoDto
    {
        public long IdMovimiento { get; set; }
        /// <summary>
        /// IdPeriodo has the same name and long type as RhVacacionPeriodoSaldoDto.IdPeriodo.
        /// </summary>
        public long IdPeriodo { get; set; }
        /// <summary>
        /// IdSolicitud, CodRol and ValorMonetario are nullable, so a movement can exist without a
        /// request, a CodRol value or a monetary amount.
        /// </summary>
        public long? IdSolicitud { get; set; }
        public int? CodRol { get; set; }
        public string Tipo { get; set; }
        public decimal Dias { get; set; }
        public decimal? ValorMonetario { get; set; }
        public DateTime FechaEfectiva { get; set; }
        public string FormulaVersion { get; set; }
        public string Observacion { get; set; }
        public string UsuarioCreacion { get; set; }
        public DateTime FechaCreacion { get; set; }
    }
}
