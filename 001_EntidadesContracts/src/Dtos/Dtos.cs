/*
 * Data contracts for a payroll module whose weekly runs are called roles, plus contracts for
 * atomic credit notes, with no behaviour of their own. A rol is listed through the light summary
 * row, read and saved through the full header with its lines, and moved through its life with the
 * action, annul and clock-import inputs. Each approved line can then be paid singly or in groups
 * through the payment panel types, and later read back as a pay stub or as quarterly tax totals.
 * In the payroll types, money and hours travel as strings and dates mostly as yyyyMMdd strings.
 * Most write inputs carry an IdempotencyKey, and the result types share a Success, Code and Error
 * triple.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // ─── Incidencia de un rol USA (alerta previa al guardado) ───────────────────
    public class RolUsaIncidenciaDto
    {
        public string Codigo { get; set; }   // B1..B5, G1, G2
        public string Nivel { get; set; }    // bloqueo | alerta
        public string Mensaje { get; set; }
        public string Concepto { get; set; }
        /// <summary>
        /// Nullable, so an incidence need not name an employee. The same type fills both the
        /// rol-level Incidencias list and each line's own list, so one shape covers both scopes.
        /// </summary>
        public int? IdEmpleadoUSA { get; set; }
        public string Empleado { get; set; }
    }

    // ─── Rol USA: fila de LISTA (resumen liviano — SIN las 2 matrices de 42 celdas) ────
    public class RolUsaResumenDto
    {
        /// <summary>
        /// The summary row repeats the header identity and totals of RolUsaDto under the same
        /// names, but has no lines, day lists or per-employee matrices, so a list of many roles
        /// stays small.
        /// </summary>
        public int IdRolUSA { get; set; }
        public string FechaDesde { get; set; }
        public string FechaHasta { get; set; }
        public string FechaPago { get; set; }
        public string ModoHoras { get; set; }
        public string Estado { get; set; }          // borrador|aprobado|pagado|anulado
        /// <summary>
        /// The totals are plain strings, so any sum or comparison has to parse them in the
        /// consumer; this type enforces no number format.
        /// </summary>
        public string TotalBruto { get; set; }
        public string TotalRetenciones { get; set; }
        public string TotalOtrosDescuentos { get; set; }
        public string TotalNeto { get; set; }
        public string TotalPatronal { get; set; }
        public string TotalPrestamos { get; set; }
        public int? Numerocomprobante { get; set; } // movimiento de pago (pagado/anulado)
        /// <summary>
        /// Comparing the two counts shows how much of a rol is still unpaid: a row with Empleados 5
        /// and LineasPagadas 3 has two lines not yet paid.
        /// </summary>
        public int Empleados { get; set; }           // # de líneas
        public int LineasPagadas { get; set; }       // pagadas individual o por lote
    }

    // ─── Rol USA: línea / empleado (42 = 7 días × 6 columnas de reporte) ────────
    public class RolUsaLineaDto
    {
        /// <summary>
        /// Unlike the incidence type, the employee id here is a non-nullable int, because every
        /// line belongs to exactly one employee.
        /// </summary>
        public int IdEmpleadoUSA { get; set; }
        public string Codigo { get; set; }
        public string Empleado { get; set; }
        public string PinReloj { get; set; }

        public int IdFiscal { get; set; }
        /// <summary>
        /// The pay basis, hourly rate and weekly salary are strings like the money fields, so they
        /// are carried as text and not as numeric types.
        /// </summary>
        public string BasePago { get; set; }
        public string TarifaHora { get; set; }
        public string SueldoSemanal { get; set; }
        public bool ExentoHorasExtra { get; set; }
        public string TipoPersonal { get; set; }
        public string ContratadoDesde { get; set; }
        public string Retenciones { get; set; }

        // 42 celdas = 7 días × 6 columnas [Agente, VDial, Retail, Admin, Break, Spread]
        public List<string> H { get; set; } = new List<string>();
        public List<string> J { get; set; } = new List<string>();
        /// <summary>
        /// The DiasIncompletos integer further down is a separate field, and nothing in this type
        /// keeps it equal to the number of entries in this list.
        /// </summary>
        public List<int> DiasIncompletosLista { get; set; } = new List<int>();
        public List<int> Faltas { get; set; } = new List<int>(); // 7 = falta del día
        public List<RolUsaIncidenciaDto> Incidencias { get; set; } = new List<RolUsaIncidenciaDto>();

        /// <summary>
        /// All hour figures are strings, in the same way as the amounts, so reading them back as
        /// numbers is left to the consumer.
        /// </summary>
        public string HorasSemana { get; set; }
        public string HorasTotales { get; set; }
        public string HorasRegulares { get; set; }
        public string HorasExtra { get; set; }
        public string HorasSpread { get; set; }
        /// <summary>
        /// A plain flag that travels with the line; this type does not record which cells were
        /// edited.
        /// </summary>
        public bool HorasEditadas { get; set; }
        public int DiasIncompletos { get; set; }

        public string HorasLicencia { get; set; }
        public int? DiasPagados { get; set; }           // null = modo legacy (0 faltas)
        public bool AcumulaLicencia { get; set; }
        public string SaldoLicencia { get; set; }
        public string LicenciaAcumulada { get; set; }

        /// <summary>
        /// The earnings block (regular, overtime, spread, other income) ends in Bruto. The
        /// withholding block below ends in TotalRetenciones, and Neto comes after the other
        /// deductions and loans. The type itself checks none of these sums.
        /// </summary>
        public string PagoRegular { get; set; }
        public string PagoExtra { get; set; }
        public string PagoSpread { get; set; }
        public string OtrosIngresos { get; set; }
        /// <summary>
        /// The detail strings sit next to their amounts so a screen or stub can show what made up
        /// OtrosIngresos without a separate list.
        /// </summary>
        public string OtrosIngresosDetalle { get; set; }
        public string Bruto { get; set; }

        public string RetFederal { get; set; }
        public string RetSS { get; set; }
        public string RetMedicare { get; set; }
        public string RetMedicareAdicional { get; set; }
        public string RetNYS { get; set; }
        public string RetNYC { get; set; }
        public string DescDBL { get; set; }
        public string DescPFL { get; set; }
        public string TotalRetenciones { get; set; }
        public string OtrosDescuentos { get; set; }
        public string OtrosDescuentosDetalle { get; set; }
        public string Prestamos { get; set; }
        public string Neto { get; set; }
        /// <summary>
        /// Held as its own string next to Prestamos, so the loan balance before this rol can be
        /// shown on the line itself.
        /// </summary>
        public string PrestamosSaldoAntes { get; set; }

        /// <summary>
        /// The employer-side charges form a separate block ending in TotalPatronal. They sit apart
        /// from the employee deductions above, which end in Neto.
        /// </summary>
        public string PatSS { get; set; }
        public string PatMedicare { get; set; }
        public string PatFUTA { get; set; }
        public string PatSUI { get; set; }
        public string PatRSF { get; set; }
        public string TotalPatronal { get; set; }

        // Estado del PAGO individual (estados_pago). Los campos de pago son la
        // PROYECCIÓN independiente del docu del rol: al borrarse ese docu quedan
        // intactos y la línea sale neta por la vía genérica (Caja/Bancos).
        public string EstadoPago { get; set; }          // pendiente | pagado
        public string FechaPagoReal { get; set; }       // yyyyMMdd
        public string FormaPago { get; set; }           // efectivo|cheque|transferencia
        public int? NumerocomprobantePago { get; set; } // 0/null = SIN asiento; >0 = generó asiento
    }

    // ─── Rol USA: cabecera completa + líneas + métricas ─────────────────────────
    public class RolUsaDto
    {
        /// <summary>
        /// The full rol carries the same header and totals as the summary row, plus observations,
        /// audit fields, permission flags, the day lists, every line, incidences, blocks and the
        /// journal preview.
        /// </summary>
        public int IdRolUSA { get; set; }
        public string FechaDesde { get; set; }
        public string FechaHasta { get; set; }
        public string FechaPago { get; set; }
        public string ModoHoras { get; set; }
        public string Estado { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// DiasLaborables is a single count, while the DiaLaborable list further down holds one
        /// flag per entry of Dias. The type keeps no link between the count and the flags.
        /// </summary>
        public int DiasLaborables { get; set; }

        public string TotalBruto { get; set; }
        public string TotalRetenciones { get; set; }
        public string TotalOtrosDescuentos { get; set; }
        public string TotalNeto { get; set; }
        public string TotalPatronal { get; set; }
        public string TotalPrestamos { get; set; }

        // Pago consolidado (estado TERMINA en pagado; numerocomprobante no es editable directo)
        public int? Numerocomprobante { get; set; }

        // Auditoría
        public string UsuarioAlta { get; set; }
        /// <summary>
        /// The approval and annulment audit fields are strings. The Utc suffix on the two
        /// timestamps marks the time base, and the type does not parse them.
        /// </summary>
        public string UsuarioAprobacion { get; set; }
        public string FechaAprobacionUtc { get; set; }
        public string UsuarioAnulacion { get; set; }
        public string FechaAnulacionUtc { get; set; }
        public string MotivoAnulacion { get; set; }

        public string Rv { get; set; }
        /// <summary>
        /// These flags travel with the data so a client can enable or disable actions. The type
        /// itself blocks nothing when they are false.
        /// </summary>
        public bool PuedeGuardar { get; set; }
        public bool PuedeAprobar { get; set; }

        public List<string> Dias { get; set; } = new List<string>();
        public List<bool> DiaLaborable { get; set; } = new List<bool>();
        /// <summary>
        /// Starts as an empty list, like the other lists here, so a new instance never hands back a
        /// null collection.
        /// </summary>
        public List<RolUsaLineaDto> Lineas { get; set; } = new List<RolUsaLineaDto>();
        public List<RolUsaIncidenciaDto> Incidencias { get; set; } = new List<RolUsaIncidenciaDto>();
        /// <summary>
        /// Bloqueos holds only strings, while Incidencias carries the fuller record with a level, a
        /// concept and an optional employee.
        /// </summary>
        public List<string> Bloqueos { get; set; } = new List<string>();
        public List<RolUsaAsientoLineaDto> Asiento { get; set; } = new List<RolUsaAsientoLineaDto>();

        // Pago CONSOLIDADO real por banda (rawcta) — misma representación que el
        // detalle del lote. AsientoDebe vive en Bruto, AsientoHaber en Neto (total abonado).
        public string AsientoDebe { get; set; }
        /// <summary>
        /// Both consolidated journal totals are strings, like the other amounts in this module.
        /// </summary>
        public string AsientoHaber { get; set; }
    }

    // ─── Catálogo de empleados con tarifa vigente ───────────────────────────────
    public class RolUsaEmpleadoOpcionDto
    {
        /// <summary>
        /// An entry in the employee picker. It has the clock PIN and the hire and leave dates as
        /// strings, so a client can filter employees by date without another call.
        /// </summary>
        public int IdEmpleadoUSA { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string PinReloj { get; set; }
        public string BasePago { get; set; }
        public string FechaIngreso { get; set; }
        public string FechaSalida { get; set; }
        public string TipoPersonal { get; set; }
    }

    // ─── Catálogos de la pantalla (empleados + constantes fiscales) ─────────────
    public class RolUsaCatalogosDto
    {
        public List<RolUsaEmpleadoOpcionDto> Empleados { get; set; } = new List<RolUsaEmpleadoOpcionDto>();
        public int SemanaInicio { get; set; }
        public string FechaHoy { get; set; }
        public string SemanaSugerida { get; set; }
        public bool PuedeAprobar { get; set; }
        /// <summary>
        /// Defaults to 15 whenever the sender does not set it, so a client always gets a ceiling
        /// value even from an older response.
        /// </summary>
        public int HorasMaxDia { get; set; } = 15;
    }

    // ─── Guardar borrador (crear o editar) ──────────────────────────────────────
    public class RolUsaGuardarInputDto
    {
        /// <summary>
        /// The same key is meant to come back on a retry of one save. The rol id, the Rv and the
        /// lines say what is being saved.
        /// </summary>
        public string IdempotencyKey { get; set; }
        public int IdRolUSA { get; set; }            // 0 = crear
        public string Rv { get; set; }
        public string FechaDesde { get; set; }       // yyyyMMdd
        public string FechaPago { get; set; }        // yyyyMMdd
        public string ModoHoras { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// The save input uses its own line input type, not the full line DTO with its computed pay
        /// fields.
        /// </summary>
        public List<RolUsaLineaInputDto> Lineas { get; set; } = new List<RolUsaLineaInputDto>();
    }

    // ─── Importar horas desde relojes ───────────────────────────────────────────
    public class RolUsaImportarRelojInputDto
    {
        /// <summary>
        /// Only the week start travels here; there is no end date field in this input.
        /// </summary>
        public string FechaDesde { get; set; }       // yyyyMMdd
        public List<int> IdsEmpleado { get; set; } = new List<int>();   // vacío = todos
    }

    // ─── Aprobar / pagar / reabrir (requieren Rv del guardado) ──────────────────
    public class RolUsaAccionInputDto
    {
        /// <summary>
        /// A single shape is shared by several header actions, so which action runs is decided by
        /// the endpoint that receives it, not by a field in this type.
        /// </summary>
        public string IdempotencyKey { get; set; }
        public int IdRolUSA { get; set; }
        public string Rv { get; set; }
    }

    // ─── Anular ─────────────────────────────────────────────────────────────────
    public class RolUsaAnularInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdRolUSA { get; set; }
        public string Rv { get; set; }
        /// <summary>
        /// The free-text reason is the only field that sets annulment apart from the other header
        /// actions.
        /// </summary>
        public string Motivo { get; set; }
    }

    // ─── Recibo de pago (1 empleado) ────────────────────────────────────────────
    public class RolUsaReciboConceptoDto
    {
        /// <summary>
        /// One row of a pay stub, with a code, labels in two languages, the amount for this rol and
        /// a running total.
        /// </summary>
        public string Codigo { get; set; }
        public string Ingles { get; set; }
        public string Espanol { get; set; }
        public string Importe { get; set; }
        public string Acumulado { get; set; }
    }

    /// <summary>
    /// The pay stub for one employee on one rol. It carries its own Success, Code and Error, so a
    /// failure can come back in the same shape as a full stub.
    /// </summary>
    public class RolUsaReciboDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }

        public int IdRolUSA { get; set; }
        public string EstadoRol { get; set; }
        public string EmpleadorNombre { get; set; }
        public string EmpleadorDireccion { get; set; }
        public string EmpleadorTelefono { get; set; }

        public string EmpleadoCodigo { get; set; }
        public string EmpleadoNombre { get; set; }
        public string EmpleadoDireccion { get; set; }
        public string EmpleadoIdentificacion { get; set; }

        public string FechaDesde { get; set; }
        public string FechaHasta { get; set; }
        public string FechaPago { get; set; }
        public string BasePago { get; set; }
        public string TarifaHora { get; set; }
        /// <summary>
        /// The overtime rate appears only on the stub, not on the line DTO, so the stub can show it
        /// next to the hours.
        /// </summary>
        public string TarifaHoraExtra { get; set; }
        public string SueldoSemanal { get; set; }
        public string HorasRegulares { get; set; }
        public string HorasExtra { get; set; }
        public string HorasSpread { get; set; }
        public string Bruto { get; set; }
        public string BrutoAcumulado { get; set; }   // acumulado fiscal anual (año del rol)
        public string Neto { get; set; }
        public string NetoAcumulado { get; set; }
        public string OtrosIngresosDetalle { get; set; }
        public string OtrosDescuentosDetalle { get; set; }
        public string FormaPago { get; set; }
        /// <summary>
        /// This field names the year behind BrutoAcumulado, NetoAcumulado and every Acumulado in
        /// the concept rows.
        /// </summary>
        public int AnioAcumulado { get; set; }

        /// <summary>
        /// Ingresos and Deducciones split the concept rows into two lists, each empty by default.
        /// </summary>
        public List<RolUsaReciboConceptoDto> Ingresos { get; set; } = new List<RolUsaReciboConceptoDto>();
        public List<RolUsaReciboConceptoDto> Deducciones { get; set; } = new List<RolUsaReciboConceptoDto>();
    }

    // ─── Panel Pagos USA: catálogos de fuente de fondos ─────────────────────────
    public class PagoRolUsaCatalogosDto
    {
        /// <summary>
        /// Bank accounts and cash boxes come as two separate lists of the same option type, one for
        /// each source of funds a payment can draw on.
        /// </summary>
        public List<NominaUsaOpcionDto> CuentasBancarias { get; set; } = new List<NominaUsaOpcionDto>();
        public List<NominaUsaOpcionDto> Cajas { get; set; } = new List<NominaUsaOpcionDto>();
        public bool PuedePagar { get; set; }
        public string FechaHoy { get; set; }
    }

    // ─── Línea = empleado × rol (solo roles APROBADOS) ──────────────────────────
    public class PagoRolUsaLineaDto
    {
        /// <summary>
        /// A panel row is one employee on one rol, so the same employee appears once for each
        /// approved rol.
        /// </summary>
        public int IdRolUSA { get; set; }
        public string FechaDesde { get; set; }
        public string FechaHasta { get; set; }
        public string FechaPagoRol { get; set; }
        public string EstadoRol { get; set; }        // aprobado | pagado
        public int IdEmpleadoUSA { get; set; }
        public string Codigo { get; set; }
        public string Empleado { get; set; }
        public string FormaPagoPreferida { get; set; } // efectivo|cheque|transferencia (auto-completa el panel)
        public string Neto { get; set; }
        public string EstadoPago { get; set; }       // pendiente | pagado
        public string FechaPagoReal { get; set; }
        public string FormaPago { get; set; }        // efectivo | cheque | transferencia
        /// <summary>
        /// Either the bank account or the cash box is filled depending on FormaPago. Both are
        /// strings and may be null when the line is not paid.
        /// </summary>
        public string Codcuentabancaria { get; set; }
        public string Codcaja { get; set; }
        public string NumeroCheque { get; set; }
        public int? NumerocomprobantePago { get; set; }
        /// <summary>
        /// The movement id is a nullable long, while the voucher number is a nullable int, so the
        /// two are kept as separate references.
        /// </summary>
        public long? IdMovimientoPago { get; set; }
        public string UsuarioPago { get; set; }
        public int LineasDelMovimiento { get; set; } // >0 = pago por lote
    }

    /// <summary>
    /// A payment reference names one line by the pair of rol id and employee id. The lines have no
    /// single id of their own.
    /// </summary>
    public class PagoRolUsaLineaRefDto
    {
        public int IdRolUSA { get; set; }
        public int IdEmpleadoUSA { get; set; }
        public string Codruta { get; set; }
    }

    // ─── Pagar UNA línea, UN borde de empresa, o un LOTE por rango de fechas ────
    public class PagoRolUsaPagarInputDto
    {
        public string IdempotencyKey { get; set; }
        public string FormaPago { get; set; }        // efectivo | cheque | transferencia
        public string Codcuentabancaria { get; set; }
        public string Codcaja { get; set; }
        /// <summary>
        /// The payment date is a required field, kept as a yyyyMMdd string like the other dates in
        /// this module.
        /// </summary>
        public string Fecha { get; set; }            // yyyyMMdd, obligatoria
        public string NumeroCheque { get; set; }
        public string Referencia { get; set; }
        public string Modo { get; set; }             // individual | empresa | lote
        /// <summary>
        /// The expected total travels as a string next to the line list, so a receiver can compare
        /// it with the sum it computes itself.
        /// </summary>
        public string TotalEsperado { get; set; }
        public List<PagoRolUsaLineaRefDto> Lineas { get; set; } = new List<PagoRolUsaLineaRefDto>();
    }

    // ─── Anular UNA línea (nunca todo el lote) ──────────────────────────────────
    public class PagoRolUsaAnularInputDto
    {
        /// <summary>
        /// Annulment names exactly one line by rol and employee id, with no list field, so a batch
        /// is undone one line at a time.
        /// </summary>
        public string IdempotencyKey { get; set; }
        public int IdRolUSA { get; set; }
        public int IdEmpleadoUSA { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>
    /// One money movement produced by a payment request, with its kind, ids, account, amount, the
    /// count of lines it covers and the employee names.
    /// </summary>
    public class PagoRolUsaMovimientoDto
    {
        public string Tipo { get; set; }             // efectivo | cheque | transferencia
        public long Codmovimiento { get; set; }
        /// <summary>
        /// A non-nullable int here, while the payment fields on a line keep their voucher number
        /// nullable.
        /// </summary>
        public int Numerocomprobante { get; set; }
        public string Cuenta { get; set; }           // cuenta bancaria o caja
        public string Monto { get; set; }
        public int Lineas { get; set; }
        public List<string> Empleados { get; set; } = new List<string>();
    }

    /// <summary>
    /// Reports a rol's state after a payment call, so a client can refresh each header without
    /// reloading it.
    /// </summary>
    public class PagoRolUsaRolEstadoDto
    {
        public int IdRolUSA { get; set; }
        public string Estado { get; set; }           // aprobado | pagado
    }

    /// <summary>
    /// The payment result bundles the movements made, the updated lines, the journal lines and the
    /// rol states, each list empty by default.
    /// </summary>
    public class PagoRolUsaResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Campo { get; set; }            // para resaltar el campo con error
        /// <summary>
        /// The grand total is a string like every other amount in this module.
        /// </summary>
        public string Total { get; set; }
        public List<PagoRolUsaMovimientoDto> Movimientos { get; set; } = new List<PagoRolUsaMovimientoDto>();
        public List<PagoRolUsaLineaDto> Lineas { get; set; } = new List<PagoRolUsaLineaDto>();
        public List<PagoRolUsaAsientoLineaDto> Asiento { get; set; } = new List<PagoRolUsaAsientoLineaDto>();
        public List<PagoRolUsaRolEstadoDto> Roles { get; set; } = new List<PagoRolUsaRolEstadoDto>();
    }

    // ─── Reportes: acumulado por empleado / informe trimestral ──────────────────
    // USA reporta los impuestos por EMPLEADO por TRIMESTRE. Todos los importes viajan
    // como string (contrato del repo: el serializador del micro-ERP mutila decimales).
    public class RolUsaReporteFilaDto
    {
        /// <summary>
        /// One row of the tax report, summed by employee and quarter. Roles counts how many roles
        /// feed the row.
        /// </summary>
        public int IdEmpleadoUSA { get; set; }
        public string Codigo { get; set; }
        public string Empleado { get; set; }
        /// <summary>
        /// Trimestre is a plain int. It sits on each row so rows for several quarters can share one
        /// list.
        /// </summary>
        public int Trimestre { get; set; }
        public int Roles { get; set; }

        public string HorasRegulares { get; set; }
        public string HorasExtra { get; set; }
        public string HorasSpread { get; set; }
        public string PagoRegular { get; set; }
        public string PagoExtra { get; set; }
        public string PagoSpread { get; set; }
        public string OtrosIngresos { get; set; }
        public string Bruto { get; set; }

        public string RetFederal { get; set; }
        public string RetSS { get; set; }
        public string RetMedicare { get; set; }
        public string RetMedicareAdicional { get; set; }
        public string RetNYS { get; set; }
        public string RetNYC { get; set; }
        public string DescDBL { get; set; }
        public string DescPFL { get; set; }
        public string TotalRetenciones { get; set; }
        public string OtrosDescuentos { get; set; }
        public string Neto { get; set; }

        public string PatSS { get; set; }
        public string PatMedicare { get; set; }
        public string PatFUTA { get; set; }
        public string PatSUI { get; set; }
        public string PatRSF { get; set; }
        public string TotalPatronal { get; set; }

        public string BaseSUI { get; set; }          // base: 1er trimestre USA* (25% de FUTA/SUI/RSF) + KY (base real)
    }

    /// <summary>
    /// The quarter summary groups federal figures, state and city withholding, and the unemployment
    /// base with its cap, each as a string.
    /// </summary>
    public class RolUsaReporteTrimestreDto
    {
        public int Trimestre { get; set; }
        public string Desde { get; set; }
        public string Hasta { get; set; }
        public int Roles { get; set; }
        public int Empleados { get; set; }

        // Formulario 941 — acumulado USA
        public string Salarios { get; set; }
        /// <summary>
        /// The employee and employer parts of social security and Medicare are listed apart from
        /// their totals, so each part can be checked against its total.
        /// </summary>
        public string RetencionFederal { get; set; }
        public string SsEmpleado { get; set; }
        public string SsPatronal { get; set; }
        public string SsTotal { get; set; }
        public string MedicareEmpleado { get; set; }
        public string MedicareAdicional { get; set; }
        public string MedicarePatronal { get; set; }
        public string MedicareTotal { get; set; }
        /// <summary>
        /// Total941 is filled in as a string, and this type does not work it out from the fields
        /// above.
        /// </summary>
        public string Total941 { get; set; }

        // NELR / empleador NYC — base NYS
        public string SalariosNys { get; set; }
        /// <summary>
        /// The state and city withholdings and their combined figure are all filled in separately,
        /// so the type does not tie the combined one to the sum.
        /// </summary>
        public string RetencionNys { get; set; }
        public string RetencionNyc { get; set; }
        public string RetencionNysNyc { get; set; }

        // SUI — por tope anual
        public string BaseSUI { get; set; }
        /// <summary>
        /// The cap travels next to the base so a screen can show how close the base is to it.
        /// </summary>
        public string TopeSUI { get; set; }
        public string PatSUI { get; set; }
        public string PatRSF { get; set; }
    }

    /// <summary>
    /// The accumulated report answers one request, echoed by Anio, Trimestre and IdEmpleadoUSA,
    /// with rows, per-employee rows, quarter summaries and notices.
    /// </summary>
    public class RolUsaReporteAcumuladoDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public int Anio { get; set; }
        public int Trimestre { get; set; }
        public int IdEmpleadoUSA { get; set; }
        public int Roles { get; set; }

        public List<RolUsaReporteFilaDto> Filas { get; set; } = new List<RolUsaReporteFilaDto>();
        /// <summary>
        /// Unlike the lists, Totales has no initializer, so it stays null unless the sender fills
        /// it.
        /// </summary>
        public RolUsaReporteFilaDto Totales { get; set; }
        public List<RolUsaReporteFilaDto> Empleados { get; set; } = new List<RolUsaReporteFilaDto>();
        public List<RolUsaReporteTrimestreDto> Trimestres { get; set; } = new List<RolUsaReporteTrimestreDto>();
        /// <summary>
        /// Notices are plain strings returned alongside a successful report.
        /// </summary>
        public List<string> Avisos { get; set; } = new List<string>();
    }

    /// <summary>
    /// The atomic credit note input uses lowercase field names, double amounts and real DateTime
    /// values, unlike the string-based payroll contracts above.
    /// </summary>
    public class NotaCreditoAtomicaInputDto
    {
        public int coddevolucionfactura { get; set; }
        /// <summary>
        /// StagingId and coddevolucionfactura are both ints, so the input can point at a staged
        /// record and at the return document at the same time.
        /// </summary>
        public int StagingId { get; set; }
        /// <summary>
        /// IdempotencyKey starts as an empty string, so it is never null on a new instance even if
        /// the caller leaves it out.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
        public string codcliente { get; set; }
        public string ruccliente { get; set; }
        public string codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string factura { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// The discount comes both as a percentage and as an amount. The type does not check that
        /// the two agree.
        /// </summary>
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public string status { get; set; }
        public string numeroplanillaexp { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }
        public string SerieFiscal { get; set; }
        public string tipo { get; set; }
        public int codempresa { get; set; }
        public string usuario { get; set; }
        public string pc { get; set; }
        public string dccCodimp { get; set; }
        public double dccPorcimp { get; set; }
        /// <summary>
        /// Kept with an obsolete marker whose message says the server computes the application from
        /// distribucion, so the flag stays only so older senders can still send it.
        /// </summary>
        [Obsolete("Compatibilidad legacy. El servidor calcula automaticamente la aplicacion usando distribucion.")]
        public bool crearCobro { get; set; }
        public double valorResta { get; set; }
        public int facturaOrigenNro { get; set; }
        public string tipoOrigenUltimo { get; set; }
        public string versionApp { get; set; }
        public int facturaOrigenCodfactura { get; set; }
        /// <summary>
        /// The distribution request has no initializer, so it is null unless the sender fills it,
        /// unlike detalles, which starts empty.
        /// </summary>
        public NotaCreditoDistribucionSolicitudDto distribucion { get; set; }
        /// <summary>
        /// Also marked obsolete; its message points senders to the components inside distribucion.
        /// </summary>
        [Obsolete("Compatibilidad legacy. Use distribucion.componentes.")]
        public NotaCreditoCajaEgresoDatosDto egresoCaja { get; set; }
        public List<DetalleDevolucionFacturaDto> detalles { get; set; } = new List<DetalleDevolucionFacturaDto>();
    }

    /// <summary>
    /// Beside the error text and code, the result carries a trace id, a Retryable flag, the name of
    /// the failing step and a user-facing error object, so a caller can decide whether to resend.
    /// </summary>
    public class NotaCreditoAtomicaResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public ErrorUsuarioDto ErrorUsuario { get; set; }
        public int coddevolucionfactura { get; set; }
        public int codnotacredito { get; set; }
        public int codcobro { get; set; }
        public string DocumentoAsignado { get; set; }
        public string ClaveAccesoAsignada { get; set; }
        /// <summary>
        /// Nullable, so a result with no sequential number assigned can say so instead of reporting
        /// zero.
        /// </summary>
        public int? SecuencialAsignado { get; set; }
        public int codmovimiento { get; set; }
        /// <summary>
        /// A Guid for the whole operation, separate from the IdempotencyKey that is echoed back
        /// beside it.
        /// </summary>
        public Guid OperationId { get; set; }
        public string IdempotencyKey { get; set; } = "";
        /// <summary>
        /// Distribucion is created at construction, so reading it on a fresh result never gives
        /// null.
        /// </summary>
        public NotaCreditoDistribucionResultDto Distribucion { get; set; } = new NotaCreditoDistribucionResultDto();
    }

    // ─── RDC‑7 R2: escape atómico egreso de caja derivado (DEPRECADO) ───────────
    // Mantenidos solo por COMPATIBILIDAD BINARIA con micro-ERP desplegados que aún
    // referencian el tipo/endpoint V11. El cliente moderno ya NO los invoca: el
    // egreso de caja forma parte del contrato V12 (NotaCreditoDistribucionSolicitudDto).
    public class NotaCreditoCajaEgresoDatosDto
    {
        /// <summary>
        /// The six cash egress data fields live on this base type so the input type below can add
        /// request fields without repeating them.
        /// </summary>
        public string codcaja { get; set; }
        public double monto { get; set; }
        public DateTime fecha { get; set; }
        public string documento { get; set; }
        public string descripcion { get; set; }
        public string codsucursal { get; set; }
    }

    /// <summary>
    /// Inherits every egress data field and adds the company, the return document and an
    /// idempotency key, which starts as an empty string.
    /// </summary>
    public class NotaCreditoCajaEgresoInputDto : NotaCreditoCajaEgresoDatosDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Mirrors the credit note result in its Success, Error, Code, TraceId and Retryable fields,
    /// and echoes the movement, the return document and the key.
    /// </summary>
    public class NotaCreditoCajaEgresoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int codmovimiento { get; set; }
        public int coddevolucionfactura { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
}
