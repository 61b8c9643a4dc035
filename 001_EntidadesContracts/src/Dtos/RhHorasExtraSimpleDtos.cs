/*
 * Computes, per employee and working day, the overtime and night-surcharge minutes from time-clock
 * entry and exit marks, and carries the inputs and results of previewing and processing them.
 * Calcular takes one preview row plus its area's rule. It fills the row's shift, rest, net, extra
 * and night minutes, the eligibility flags and a validation text. The processing input carries a
 * list of preview rows, and its result reports counts of inserted and duplicate rows. Area rules
 * are saved as a list per company.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhHorasExtraSimplePreviewInputDto
    {
        public int codempresa { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        /// <summary>
        /// Default rest allowances in minutes are 60 for the day-shift lunch, and 60 plus 40 for
        /// the night-shift meal and break. Calcular raises negative values to zero.
        /// </summary>
        public int minutosAlmuerzoDiurno { get; set; } = 60;
        public int minutosCenaNocturna { get; set; } = 60;
        public int minutosBreakNocturno { get; set; } = 40;
        public bool aplicarRecargoNocturno25 { get; set; }
    }

    /// <summary>
    /// One employee's working day: its link state to the clock, the entry and exit marks, the shift
    /// and hour type, the minute breakdown that Calcular fills, and flags for what can still be
    /// processed.
    /// </summary>
    public class RhHorasExtraSimplePreviewDto
    {
        public bool procesar { get; set; }
        public string estadoVinculo { get; set; }
        public int coincidencias { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public string empleado { get; set; }
        public string area { get; set; }
        public string pinEnReloj { get; set; }
        public DateTime fechaLaboral { get; set; }
        public DateTime entrada { get; set; }
        public DateTime? salida { get; set; }
        public int cantidadMarcaciones { get; set; }
        public string marcaciones { get; set; }
        public string turnoSugerido { get; set; }
        public string turnoManual { get; set; }
        public string turnoUsado { get; set; }
        public int? minutosDetectados { get; set; }
        public int minutosDescanso { get; set; }
        public int minutosNetos { get; set; }
        public int minutosExtraCalculados { get; set; }
        public int? minutosExtraManual { get; set; }
        public int minutosExtraUsados { get; set; }
        public decimal horasExtra { get; set; }
        public string tipoHora { get; set; }
        public bool recargoNocturno25 { get; set; }
        public decimal horasNocturnasRecargo25 { get; set; }
        public int minutosNocturnosOrdinarios { get; set; }
        public string validacion { get; set; }
        public long? marcacionEntradaId { get; set; }
        public long? marcacionSalidaId { get; set; }
        public bool aplicaCorteDiurno { get; set; }
        public TimeSpan? horaCorteDiurno { get; set; }
        public bool sabadoTodoExtra { get; set; }
        public bool domingoTodoExtra { get; set; }
        public bool yaProcesada { get; set; }
        public bool yaProcesadaNocturna { get; set; }
        public bool aptaExtra { get; set; }
        public bool aptaNocturna { get; set; }
    }

    public class RhHorasExtraSimpleProcesarInputDto
    {
        public int codempresa { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        public int minutosAlmuerzoDiurno { get; set; } = 60;
        public int minutosCenaNocturna { get; set; } = 60;
        public int minutosBreakNocturno { get; set; } = 40;
        public bool aplicarRecargoNocturno25 { get; set; }
        public List<RhHorasExtraSimplePreviewDto> filas { get; set; } = new List<RhHorasExtraSimplePreviewDto>();
    }

    public class RhHorasExtraSimpleProcesarResultDto
    {
        public bool success { get; set; }
        public int codCabeceraAut { get; set; }
        public int filasSolicitadas { get; set; }
        public int filasInsertadas { get; set; }
        public int filasDuplicadas { get; set; }
        public decimal horasInsertadas { get; set; }
        public decimal horasNocturnas25Informativas { get; set; }
        public int nocturnasInsertadas { get; set; }
        public int nocturnasDuplicadas { get; set; }
        public decimal horasNocturnasAprobadas { get; set; }
        public string mensaje { get; set; }
    }

    /// <summary>
    /// A per-area rule. activo defaults to true. While activo is false, Calcular ignores all three
    /// flags.
    /// </summary>
    public class RhReglaHoraExtraSimpleAreaDto
    {
        public int codempresa { get; set; }
        public string area { get; set; }
        public bool activo { get; set; } = true;
        public bool aplicaCorteDiurno { get; set; }
        public TimeSpan? horaCorteDiurno { get; set; }
        public bool sabadoTodoExtra { get; set; }
        public bool domingoTodoExtra { get; set; }
        public DateTime? fechaModifica { get; set; }
    }

    public class RhReglaHoraExtraSimpleGuardarInputDto
    {
        public int codempresa { get; set; }
        public List<RhReglaHoraExtraSimpleAreaDto> reglas { get; set; } = new List<RhReglaHoraExtraSimpleAreaDto>();
    }

    public class RhHorasExtraRolPendienteDto
    {
        public int codempresa { get; set; }
        public DateTime fechaDesdeSugerida { get; set; }
        public DateTime fechaCorteSugerida { get; set; }
        public int registrosPendientes { get; set; }
        public decimal horasExcepcionalesPendientes { get; set; }
        public decimal horasSuplementariasPendientes { get; set; }
        public DateTime? ultimaFechaAplicada { get; set; }
    }

    public static class RhHorasExtraSimpleFormula
    {
        /// <summary>
        /// Fills the derived fields of fila in place and returns that same object.
        /// </summary>
        public static RhHorasExtraSimplePreviewDto Calcular(
            RhHorasExtraSimplePreviewDto fila,
            RhReglaHoraExtraSimpleAreaDto regla,
            int minutosAlmuerzoDiurno,
            int minutosCenaNocturna,
            int minutosBreakNocturno,
            bool aplicarRecargoNocturno25)
        {
            if (fila == null)
                throw new ArgumentNullException(nameof(fila));

            // A null rule becomes a default one that is active but has no cut-off and no weekend
            // flags, so only the 480-minute threshold applies.
            regla = regla ?? new RhReglaHoraExtraSimpleAreaDto();
            // The shift is resolved first because the rest minutes, tipoHora and the cut-off
            // branch all depend on it. A valid manual D or N overrides the suggestion.
            fila.turnoSugerido = SugerirTurno(fila.entrada, fila.marcaciones);
            fila.turnoUsado = NormalizarTurno(fila.turnoManual, fila.turnoSugerido);
            fila.tipoHora = NormalizarTipo(fila.tipoHora, fila.fechaLaboral.DayOfWeek, fila.turnoUsado);
            // These copies are for display only; the branches below read regla directly.
            // horaCorteDiurno is copied even when the rule is inactive.
            fila.aplicaCorteDiurno = regla.activo && regla.aplicaCorteDiurno;
            fila.horaCorteDiurno = regla.horaCorteDiurno;
            fila.sabadoTodoExtra = regla.activo && regla.sabadoTodoExtra;
            fila.domingoTodoExtra = regla.activo && regla.domingoTodoExtra;
            fila.recargoNocturno25 = aplicarRecargoNocturno25;

            // With no exit mark the row is zeroed and never processed. minutosDetectados is left
            // null so the row can be told apart from the zero it gets when the exit is not after
            // the entry.
            if (!fila.salida.HasValue)
            {
                fila.procesar = false;
                fila.minutosDetectados = null;
                fila.minutosDescanso = 0;
                fila.minutosNetos = 0;
                fila.minutosExtraCalculados = 0;
                fila.minutosExtraUsados = 0;
                fila.horasExtra = 0m;
                fila.horasNocturnasRecargo25 = 0m;
                fila.minutosNocturnosOrdinarios = 0;
                fila.aptaExtra = false;
                fila.aptaNocturna = false;
                fila.validacion = "REVISAR: falta la marcación de salida.";
                return fila;
            }

            if (fila.salida.Value <= fila.entrada)
            {
                fila.procesar = false;
                fila.minutosDetectados = 0;
                fila.minutosDescanso = 0;
                fila.minutosNetos = 0;
                fila.minutosExtraCalculados = 0;
                fila.minutosExtraUsados = 0;
                fila.horasExtra = 0m;
                fila.horasNocturnasRecargo25 = 0m;
                fila.minutosNocturnosOrdinarios = 0;
                fila.aptaExtra = false;
                fila.aptaNocturna = false;
                fila.validacion = "REVISAR: la salida debe ser posterior a la entrada.";
                return fila;
            }

            // Gross minutes are rounded half away from zero; for example, 08:00 to 18:30 gives
            // 630.
            var detectados = Convert.ToInt32(Math.Round((fila.salida.Value - fila.entrada).TotalMinutes, 0, MidpointRounding.AwayFromZero));
            // Rest is 100 by default for shift N and 60 otherwise. Net time never drops below
            // zero, so 630 gross on a day shift gives 570 net.
            var descanso = fila.turnoUsado == "N"
                ? Math.Max(0, minutosCenaNocturna) + Math.Max(0, minutosBreakNocturno)
                : Math.Max(0, minutosAlmuerzoDiurno);
            var netos = Math.Max(0, detectados - descanso);

            // On the matching weekday with an active rule flag, every net minute is extra and
            // tipoHora is forced to E.
            var sabadoTodo = fila.fechaLaboral.DayOfWeek == DayOfWeek.Saturday
                && regla.activo
                && regla.sabadoTodoExtra;
            var domingoTodo = fila.fechaLaboral.DayOfWeek == DayOfWeek.Sunday
                && regla.activo
                && regla.domingoTodoExtra;
            var esDiaCompleto = sabadoTodo || domingoTodo;
            int extraCalculada;
            if (esDiaCompleto)
            {
                extraCalculada = netos;
                fila.tipoHora = "E";
            }
            else if (fila.turnoUsado == "D" && regla.activo && regla.aplicaCorteDiurno && regla.horaCorteDiurno.HasValue)
            {
                // For a day shift with a cut-off, extra time runs from the later of the entry and
                // the cut-off (set on fechaLaboral's date) to the exit, with no rest deducted.
                // With a 17:00 cut-off, entry at 08:00 and exit at 18:30, the extra is 90.
                var corte = fila.fechaLaboral.Date.Add(regla.horaCorteDiurno.Value);
                var inicioExtra = fila.entrada > corte ? fila.entrada : corte;
                extraCalculada = fila.salida.Value > inicioExtra
                    ? Convert.ToInt32(Math.Round((fila.salida.Value - inicioExtra).TotalMinutes, 0, MidpointRounding.AwayFromZero))
                    : 0;
            }
            else
            {
                // Otherwise, extra is net time beyond 480 minutes: 570 net gives 90.
                extraCalculada = Math.Max(0, netos - 480);
            }

            // A manual value replaces the calculated one and negatives become zero.
            // minutosExtraCalculados still keeps the computed figure.
            var extraUsada = fila.minutosExtraManual.HasValue
                ? Math.Max(0, fila.minutosExtraManual.Value)
                : extraCalculada;

            fila.minutosDetectados = detectados;
            fila.minutosDescanso = descanso;
            fila.minutosNetos = netos;
            fila.minutosExtraCalculados = extraCalculada;
            fila.minutosExtraUsados = extraUsada;
            // 90 minutes gives 1.50 hours and 50 minutes gives 0.83.
            fila.horasExtra = Math.Round(extraUsada / 60m, 2, MidpointRounding.AwayFromZero);

            // Night minutes are skipped for whole-day overtime. Rest is deducted from the night
            // window only for shift N.
            var nocturnos = fila.recargoNocturno25 && !esDiaCompleto
                ? MinutosNocturnosOrdinarios(
                    fila.entrada,
                    fila.salida.Value,
                    extraUsada,
                    fila.turnoUsado == "N" ? descanso : 0)
                : 0;
            fila.minutosNocturnosOrdinarios = nocturnos;
            fila.horasNocturnasRecargo25 = Math.Round(nocturnos / 60m, 2, MidpointRounding.AwayFromZero);

            // The link state must be exactly ASIGNADA. Each part is eligible only if it is not
            // already recorded and its amount is positive, and the row is processed if either part
            // is eligible.
            var asignada = fila.estadoVinculo == "ASIGNADA";
            fila.aptaExtra = asignada && !fila.yaProcesada && extraUsada > 0;
            fila.aptaNocturna = asignada && !fila.yaProcesadaNocturna && fila.horasNocturnasRecargo25 > 0m;
            fila.procesar = fila.aptaExtra || fila.aptaNocturna;

            // The validation text is chosen in priority order: link problems first, then which
            // parts are eligible, then already recorded, then nothing to record.
            if (!asignada)
                fila.validacion = "REVISAR: " + (fila.estadoVinculo ?? "SIN_VINCULAR");
            else if (fila.aptaExtra && fila.aptaNocturna)
                fila.validacion = "OK: E/S + RECARGO NOCTURNO" + (fila.minutosExtraManual.HasValue ? " (AJUSTE MANUAL)" : "");
            else if (fila.aptaExtra)
                fila.validacion = (fila.minutosExtraManual.HasValue ? "OK (AJUSTE MANUAL)" : "OK")
                    + (fila.yaProcesadaNocturna ? "; RECARGO YA APROBADO" : "");
            else if (fila.aptaNocturna)
                fila.validacion = "OK: SOLO RECARGO NOCTURNO" + (fila.yaProcesada ? "; E/S YA REGISTRADA" : "");
            else if (fila.yaProcesada || fila.yaProcesadaNocturna)
                fila.validacion = "YA REGISTRADA EN RH HORAS";
            else
                fila.validacion = "SIN HORAS EXTRA NI RECARGO";
            return fila;
        }

        /// <summary>
        /// Counts night-window minutes in the ordinary part of the shift, treating the extra
        /// minutes as its end. It subtracts the rest, capped at the night total, and then caps the
        /// result at 480. With entry at 19:00, exit at 07:00, 60 extra and 100 rest, the ordinary
        /// part ends at 06:00; that gives 660 night minutes, 560 after rest, and 480 returned.
        /// </summary>
        public static int MinutosNocturnosOrdinarios(
            DateTime entrada,
            DateTime salida,
            int minutosExtraUsados,
            int minutosDescansoNocturno)
        {
            if (salida <= entrada)
                return 0;

            var finOrdinario = salida.AddMinutes(-Math.Max(0, minutosExtraUsados));
            if (finOrdinario <= entrada)
                return 0;

            var nocturnosTotales = MinutosEnVentanaNocturna(entrada, finOrdinario);
            var descanso = Math.Min(Math.Max(0, minutosDescansoNocturno), nocturnosTotales);
            return Math.Min(480, Math.Max(0, nocturnosTotales - descanso));
        }

        /// <summary>
        /// Sums the overlap with each 19:00 to 06:00 window. The loop starts the day before desde
        /// so that a window begun the previous evening counts: 02:00 to 05:00 gives 180, and 17:00
        /// to 23:00 gives 240.
        /// </summary>
        public static int MinutosEnVentanaNocturna(DateTime desde, DateTime hasta)
        {
            if (hasta <= desde)
                return 0;

            double minutos = 0;
            for (var dia = desde.Date.AddDays(-1); dia <= hasta.Date; dia = dia.AddDays(1))
            {
                var inicioNocturno = dia.AddHours(19);
                var finNocturno = dia.AddDays(1).AddHours(6);
                var inicio = desde > inicioNocturno ? desde : inicioNocturno;
                var fin = hasta < finNocturno ? hasta : finNocturno;
                if (fin > inicio)
                    minutos += (fin - inicio).TotalMinutes;
            }
            return Convert.ToInt32(Math.Round(minutos, 0, MidpointRounding.AwayFromZero));
        }

        public static string SugerirTurno(DateTime entrada)
        {
            return SugerirTurno(entrada, null);
        }

        /// <summary>
        /// Any mark parsed as a TimeSpan from 11:00 up to, but not including, 15:00 means D; pieces
        /// that fail to parse are skipped. Otherwise an entry at or after 15:00 or before 04:00
        /// means N. So an entry at 16:00 alone gives N, but adding a 12:05 mark gives D.
        /// </summary>
        public static string SugerirTurno(DateTime entrada, string marcaciones)
        {
            var trozos = (marcaciones ?? string.Empty)
                .Split(new[] { ' ', '|', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var horas = new List<TimeSpan>();
            foreach (var trozo in trozos)
                if (TimeSpan.TryParse(trozo.Trim(), out var horaMarcacion))
                    horas.Add(horaMarcacion);

            if (horas.Exists(x => x >= TimeSpan.FromHours(11) && x < TimeSpan.FromHours(15)))
                return "D";

            var hora = entrada.TimeOfDay;
            return hora >= TimeSpan.FromHours(15) || hora < TimeSpan.FromHours(4) ? "N" : "D";
        }

        /// <summary>
        /// A trimmed, case-insensitive D or N wins; anything else, null included, falls back to the
        /// suggestion.
        /// </summary>
        private static string NormalizarTurno(string manual, string sugerido)
        {
            var valor = (manual ?? string.Empty).Trim().ToUpperInvariant();
            return valor == "D" || valor == "N" ? valor : sugerido;
        }

        /// <summary>
        /// An explicit E or S is kept. Otherwise weekends and night shifts get E and the rest get
        /// S.
        /// </summary>
        private static string NormalizarTipo(string tipo, DayOfWeek dia, string turno)
        {
            var valor = (tipo ?? string.Empty).Trim().ToUpperInvariant();
            if (valor == "E" || valor == "S")
                return valor;
            return dia == DayOfWeek.Saturday || dia == DayOfWeek.Sunday || turno == "N" ? "E" : "S";
        }
    }
}
