/*
 * Gives awaitable counterparts of the blocking Arqueo members, plus the helpers both halves of the
 * class share. Each async method builds the same request as its blocking counterpart and awaits
 * ServiceLocator.Arqueo with ConfigureAwait(false), so a change to one request must be made in
 * both. TablaToDt and Unwrap turn the backend's column names and row values, whose cells can
 * arrive as JsonElement, into a DataTable of plain CLR values. The day-not-registered group adds
 * static queries that cut their dates to the day part, and three of its methods return the service
 * task directly instead of awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public partial class Arqueo
    {
        /// <summary>
        /// Same ToAgregarInputDto(this.codarqueo) request as Agregar, awaited instead of blocked
        /// on, so a service failure surfaces when the returned task is awaited.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.Arqueo.Agregar(ToAgregarInputDto(this.codarqueo)).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds exactly the DTO of the blocking ActualizarObservacionMontos. Parameters such as
        /// montocaja and total hide the properties with the same names, so the loaded values are
        /// not read.
        /// </summary>
        public async Task ActualizarObservacionMontosAsync(string estado, string supervisor, string parobservacion, double parmontotarjeta, double parmontocheque, double montoTransferencia, double montoDeposito, double montocaja, double RetirosEfectivo, double otrosingresos, double total, System.DateTime parfechafin, int parcodarqueo, int corregido, int parcodempresa, double casino, double ventaNegativa, double BaseFinal)
        {
            await ServiceLocator.Arqueo.ActualizarObservacionMontos(new ArqueoActualizarObservacionMontosInputDto
            {
                estado = estado ?? "", supervisor = supervisor ?? "", observacion = parobservacion ?? "",
                montotarjeta = ImporteArqueo(parmontotarjeta), montocheque = ImporteArqueo(parmontocheque),
                montoTransferencia = ImporteArqueo(montoTransferencia), montoDeposito = ImporteArqueo(montoDeposito), montocaja = ImporteArqueo(montocaja),
                RetirosEfectivo = ImporteArqueo(RetirosEfectivo), otrosingresos = ImporteArqueo(otrosingresos), total = ImporteArqueo(total),
                fechafin = parfechafin, codarqueo = parcodarqueo, corregido = corregido, codempresa = parcodempresa,
                casino = ImporteArqueo(casino), ventaNegativa = ImporteArqueo(ventaNegativa), BaseFinal = ImporteArqueo(BaseFinal)
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Correction request without supervisor or observacion; a null estado becomes "", not "C".
        /// </summary>
        public async Task ActualizarObservacionMontos_CorreccionAsync(string estado, double parmontotarjeta, double parmontocheque, double montoTransferencia, double montoDeposito, double montocaja, double RetirosEfectivo, double otrosingresos, double total, System.DateTime parfechafin, int parcodarqueo, int corregido, int parcodempresa, double casino, double ventaNegativa, double BaseFinal)
        {
            await ServiceLocator.Arqueo.ActualizarObservacionMontosCorreccion(new ArqueoActualizarObservacionMontosCorreccionInputDto
            {
                estado = estado ?? "",
                montotarjeta = ImporteArqueo(parmontotarjeta), montocheque = ImporteArqueo(parmontocheque), montoTransferencia = ImporteArqueo(montoTransferencia),
                montoDeposito = ImporteArqueo(montoDeposito), montocaja = ImporteArqueo(montocaja), RetirosEfectivo = ImporteArqueo(RetirosEfectivo),
                otrosingresos = ImporteArqueo(otrosingresos), total = ImporteArqueo(total), fechafin = parfechafin, codarqueo = parcodarqueo,
                corregido = corregido, codempresa = parcodempresa, casino = ImporteArqueo(casino), ventaNegativa = ImporteArqueo(ventaNegativa), BaseFinal = ImporteArqueo(BaseFinal)
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only sucursalP is coalesced; the arqueo key goes through unchanged.
        /// </summary>
        public async Task ActualizaSucursalPrestamoAsync(string sucursalP, int parcodarqueo, int parcodempresa)
        {
            await ServiceLocator.Arqueo.ActualizaSucursalPrestamo(sucursalP ?? "", parcodarqueo, parcodempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the arqueo key, like its blocking counterpart.
        /// </summary>
        public async Task ActualizaSucursalPrestamo_DevueltoAsync(int parcodarqueo, int parcodempresa)
        {
            await ServiceLocator.Arqueo.ActualizaSucursalPrestamoDevuelto(parcodarqueo, parcodempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// valija is forwarded unchanged as an int.
        /// </summary>
        public async Task ActualizaValijaAsync(int valija, int parcodarqueo, int parcodempresa)
        {
            await ServiceLocator.Arqueo.ActualizaValija(valija, parcodarqueo, parcodempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// efectivo is converted with ImporteArqueo, and vendedor and sucursal are coalesced; turno
        /// is forwarded as given.
        /// </summary>
        public async Task ActualizarObservacionAsync(string parobservacion, int parcodarqueo, double efectivo, int parcodempresa, string vendedor, int turno, string sucursal)
        {
            await ServiceLocator.Arqueo.ActualizarObservacion(new ArqueoActualizarObservacionInputDto
            {
                observacion = parobservacion ?? "", codarqueo = parcodarqueo, efectivo = ImporteArqueo(efectivo), codempresa = parcodempresa,
                vendedor = vendedor ?? "", turno = turno, sucursal = sucursal ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Awaits and returns the int without storing it in codarqueo.
        /// </summary>
        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Arqueo.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Completes without a result; nothing on the instance is refreshed.
        /// </summary>
        public async Task CalcularArqueoAsync(int codarqueo, int codempresa)
        {
            await ServiceLocator.Arqueo.CalcularArqueo(codarqueo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Static, with the same request as CerrarArqueoAtomico: estado defaults to "C", a null
        /// detalles becomes an empty list, and each line goes through BuildDto. tipo is not
        /// defaulted here, unlike GuardarInicialAtomicoAsync.
        /// </summary>
        public static async Task CerrarArqueoAtomicoAsync(int codarqueo, int codempresa, string estado, string observacion,
            double montotarjeta, double montocheque, double montoTransferencia, double montoDeposito, double montocaja,
            double RetirosEfectivo, double otrosingresos, double total, System.DateTime fechafin, int corregido,
            double casino, double ventaNegativa, double BaseFinal, List<DetalleArqueo> detalles)
        {
            var input = new ArqueoCerrarAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                estado = estado ?? "C",
                observacion = observacion ?? "",
                montotarjeta = ImporteArqueo(montotarjeta),
                montocheque = ImporteArqueo(montocheque),
                montoTransferencia = ImporteArqueo(montoTransferencia),
                montoDeposito = ImporteArqueo(montoDeposito),
                montocaja = ImporteArqueo(montocaja),
                RetirosEfectivo = ImporteArqueo(RetirosEfectivo),
                otrosingresos = ImporteArqueo(otrosingresos),
                total = ImporteArqueo(total),
                fechafin = fechafin,
                corregido = corregido,
                casino = ImporteArqueo(casino),
                ventaNegativa = ImporteArqueo(ventaNegativa),
                BaseFinal = ImporteArqueo(BaseFinal),
                detalles = new List<DetalleArqueoDto>()
            };
            if (detalles != null)
            {
                foreach (var d in detalles) input.detalles.Add(d.BuildDto());
            }
            // The method returns nothing, so the only sign of failure is an exception from this
            // await.
            await ServiceLocator.Arqueo.CerrarArqueoAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// The server time is passed through as the service returns it.
        /// </summary>
        public async Task<System.DateTime> FechaServidorAsync()
        {
            return await ServiceLocator.Arqueo.FechaServidor().ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the decimal in the same one-row saldoBase table as the blocking version. The table
        /// is built after the await, without the caller's synchronization context.
        /// </summary>
        public async Task<DataTable> SaldoBaseAnteriorAsync(string sucursal, System.DateTime fecha, int codempresa)
        {
            decimal v = await ServiceLocator.Arqueo.SaldoBaseAnterior(sucursal ?? "", fecha, codempresa).ConfigureAwait(false);
            var t = new DataTable();
            t.Columns.AddDedup("saldoBase", typeof(decimal));
            t.Rows.Add(v);
            return t;
        }

        /// <summary>
        /// TablaToDt runs on the awaited result, so a null reply still gives an empty table, not
        /// null.
        /// </summary>
        public async Task<DataTable> Obtener100ultimosAsync(int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.Obtener100ultimos(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// A null sucursal is sent as ""; fecha keeps its time part.
        /// </summary>
        public async Task<DataTable> ArqueosDiariosAsync(string sucursal, System.DateTime fecha, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ArqueosDiarios(sucursal ?? "", fecha, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Only usuario is coalesced before the call.
        /// </summary>
        public async Task<DataTable> EstadoArqueoAsync(System.DateTime fecha, string usuario, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.EstadoArqueo(fecha, usuario ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// All nine arguments go through in the same order as the blocking RecorrerArqueos,
        /// including the spellings resividoG and aprovadoG.
        /// </summary>
        public async Task<DataTable> RecorrerArqueosAsync(System.DateTime fecha, System.DateTime fecha1, string supervisor, int revisadoS, int enviadoS, int resividoG, int aprovadoG, int codempresa, string sucursal)
        {
            return TablaToDt(await ServiceLocator.Arqueo.RecorrerArqueos(fecha, fecha1, supervisor ?? "", revisadoS, enviadoS, resividoG, aprovadoG, codempresa, sucursal ?? "")
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Both branch strings are coalesced; saldos is forwarded unchanged.
        /// </summary>
        public async Task<DataTable> CuentasPendientesAsync(System.DateTime fecha1, System.DateTime fecha2, int codempresa, string sucursal, string sucursal2, int saldos)
        {
            return TablaToDt(await ServiceLocator.Arqueo.CuentasPendientes(fecha1, fecha2, codempresa, sucursal ?? "", sucursal2 ?? "", saldos).ConfigureAwait(false));
        }

        /// <summary>
        /// Same argument pattern as DiferenciasAsync below.
        /// </summary>
        public async Task<DataTable> ProvisionesAsync(System.DateTime fecha1, System.DateTime fecha2, int codempresa, string sucursal)
        {
            return TablaToDt(await ServiceLocator.Arqueo.Provisiones(fecha1, fecha2, codempresa, sucursal ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// Two dates, the company and a coalesced sucursal, in the blocking method's order.
        /// </summary>
        public async Task<DataTable> DiferenciasAsync(System.DateTime fecha1, System.DateTime fecha2, int codempresa, string sucursal)
        {
            return TablaToDt(await ServiceLocator.Arqueo.Diferencias(fecha1, fecha2, codempresa, sucursal ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// The int becomes a one-row table with the int column c; there is always exactly one row.
        /// </summary>
        public async Task<DataTable> UltimoArqueoReportadoAsync(int codempresa)
        {
            int n = await ServiceLocator.Arqueo.UltimoArqueoReportado(codempresa).ConfigureAwait(false);
            var t = new DataTable();
            t.Columns.AddDedup("c", typeof(int));
            t.Rows.Add(n);
            return t;
        }

        /// <summary>
        /// Same one-row wrapping, for the value from UltimoArqueoPrestamo.
        /// </summary>
        public async Task<DataTable> UltimoArqueoPrestamoAsync(int codempresa)
        {
            int n = await ServiceLocator.Arqueo.UltimoArqueoPrestamo(codempresa).ConfigureAwait(false);
            var t = new DataTable();
            t.Columns.AddDedup("c", typeof(int));
            t.Rows.Add(n);
            return t;
        }

        /// <summary>
        /// Every amount is converted, and the supervidor spelling has to match the DTO field for
        /// the initializer to compile.
        /// </summary>
        public async Task AgregarReportadoAsync(int codrevision, int codarqueo, int codempresa, System.DateTime fecha, string codsucursal, double monto, string supervidor, int corregido, double provisionIVA, double provisionArriendo, double provisionPrestamo, double depositoBase)
        {
            await ServiceLocator.Arqueo.AgregarReportado(new ArqueoAgregarReportadoInputDto
            {
                codrevision = codrevision, codarqueo = codarqueo, codempresa = codempresa, fecha = fecha, codsucursal = codsucursal ?? "",
                monto = ImporteArqueo(monto), supervidor = supervidor ?? "", corregido = corregido, provisionIVA = ImporteArqueo(provisionIVA), provisionArriendo = ImporteArqueo(provisionArriendo),
                provisionPrestamo = ImporteArqueo(provisionPrestamo), depositoBase = ImporteArqueo(depositoBase)
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Estado is an int forwarded unchanged with the coalesced supervisor.
        /// </summary>
        public async Task AprobarArqueoAsync(string supervisor, int Estado, int codarqueo, int codempresa)
        {
            await ServiceLocator.Arqueo.AprobarArqueo(supervisor ?? "", Estado, codarqueo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// No supervisor is sent, only the int Estado and the arqueo key.
        /// </summary>
        public async Task Arqueo_AnularporRoboAsync(int Estado, int codarqueo, int codempresa)
        {
            await ServiceLocator.Arqueo.AnularPorRobo(Estado, codarqueo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// depositado is forwarded unchanged as an int.
        /// </summary>
        public async Task ActualizarDepositoBaseAsync(string supervisor, int depositado, int codarqueo, int codempresa)
        {
            await ServiceLocator.Arqueo.ActualizarDepositoBase(supervisor ?? "", depositado, codarqueo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Both branch codes are coalesced before the await.
        /// </summary>
        public async Task MovimientoCaja_PrestamoAsync(int transaccion, int codempresa, string sucursalOrigen, string sucursalDestino)
        {
            await ServiceLocator.Arqueo.MovimientoCajaPrestamo(transaccion, codempresa, sucursalOrigen ?? "", sucursalDestino ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// codempresa comes before the arqueo number here.
        /// </summary>
        public async Task MovimientoCaja_RestarDeduciblesAsync(int codempresa, int arqueo, string tipo1)
        {
            await ServiceLocator.Arqueo.MovimientoCajaRestarDeducibles(codempresa, arqueo, tipo1 ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// Uses codrevision rather than an arqueo number.
        /// </summary>
        public async Task AgregarSobresAdministracionAsync(int codrevision, int codempresa)
        {
            await ServiceLocator.Arqueo.AgregarSobresAdministracion(codrevision, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Both amounts are converted separately, and the Cacino spelling matches the service
        /// member.
        /// </summary>
        public async Task AgregarPrestamoCacinoAsync(int arqueo, int codempresa, double prestamo, double casino_negativo)
        {
            await ServiceLocator.Arqueo.AgregarPrestamoCacino(arqueo, codempresa, ImporteArqueo(prestamo), ImporteArqueo(casino_negativo)).ConfigureAwait(false);
        }

        /// <summary>
        /// Null cuenta, referencia and tipo are sent as ""; valor is converted and codmov is
        /// unchanged.
        /// </summary>
        public async Task AgregarReferenciaDepositoAsync(int arqueo, int codempresa, string cuenta, string referencia, double valor, string tipo, int codmov)
        {
            await ServiceLocator.Arqueo.AgregarReferenciaDeposito(new ArqueoAgregarReferenciaDepositoInputDto
            {
                arqueo = arqueo, codempresa = codempresa, cuenta = cuenta ?? "", referencia = referencia ?? "", valor = ImporteArqueo(valor),
                tipo = tipo ?? "", codmov = codmov
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// A null reply becomes an empty table with no columns, so check Columns before reading by
        /// name.
        /// </summary>
        public async Task<DataTable> BorrarMovimientosAsync(int movimiento, int codempresa, string origen, int nroorigen)
        {
            return TablaToDt(await ServiceLocator.Arqueo.BorrarMovimientos(movimiento, codempresa, origen ?? "", nroorigen).ConfigureAwait(false));
        }

        /// <summary>
        /// String-first overload that returns the backend's table; the int-first
        /// ActualizarSaldoCajaAsync below returns only a Task.
        /// </summary>
        public async Task<DataTable> ActualizarSaldoCajaAsync(string caja, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ActualizarSaldoCaja(caja ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Same argument order as the table-returning ActualizarSaldoCajaAsync.
        /// </summary>
        public async Task<DataTable> ConsultarSaldoCajaAsync(string caja, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ConsultarSaldoCaja(caja ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Carries no amount; only sucursalOrigen is coalesced.
        /// </summary>
        public async Task MovimientoCaja_Deposito_A_BaseAsync(int transaccion, int codempresa, string sucursalOrigen)
        {
            await ServiceLocator.Arqueo.MovimientoCajaDepositoABase(transaccion, codempresa, sucursalOrigen ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// Same as the method above plus valor, converted with ImporteArqueo.
        /// </summary>
        public async Task MovimientoCaja_Deposito_A_Base_AdministracionAsync(int transaccion, int codempresa, string sucursalOrigen, double valor)
        {
            await ServiceLocator.Arqueo.MovimientoCajaDepositoABaseAdministracion(transaccion, codempresa, sucursalOrigen ?? "", ImporteArqueo(valor)).ConfigureAwait(false);
        }

        /// <summary>
        /// The name keeps the VEnta spelling of its blocking counterpart; only valor is converted.
        /// </summary>
        public async Task MovimientoCaja_DepositoVEnta_A_AdministracionAsync(int transaccion, int codempresa, string sucursalOrigen, double valor)
        {
            await ServiceLocator.Arqueo.MovimientoCajaDepositoVentaAdministracion(transaccion, codempresa, sucursalOrigen ?? "", ImporteArqueo(valor)).ConfigureAwait(false);
        }

        /// <summary>
        /// fecha is forwarded with its time part, unlike the DiaNoRegistrado queries.
        /// </summary>
        public async Task<DataTable> CalcularBaseMultiTurno3Async(System.DateTime fecha, int codempresa, string sucursal)
        {
            return TablaToDt(await ServiceLocator.Arqueo.CalcularBaseMultiTurno3(fecha, codempresa, sucursal ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// Same argument order as CalcularBaseMultiTurno3Async.
        /// </summary>
        public async Task<DataTable> RespuestasAsync(System.DateTime fecha, int codempresa, string sucursal)
        {
            return TablaToDt(await ServiceLocator.Arqueo.Respuestas(fecha, codempresa, sucursal ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// All four amounts pass through ImporteArqueo, and every string is coalesced.
        /// </summary>
        public async Task AgregarDeducibleAsync(int codarqueo, int codempresa, string codigo, string tipo, string sucursal, double valor, double recarga, double saldoAnterior, double total, string tipo2)
        {
            await ServiceLocator.Arqueo.AgregarDeducible(new ArqueoAgregarDeducibleInputDto
            {
                codarqueo = codarqueo, codempresa = codempresa, codigo = codigo ?? "", tipo = tipo ?? "", sucursal = sucursal ?? "",
                valor = ImporteArqueo(valor), recarga = ImporteArqueo(recarga), saldoAnterior = ImporteArqueo(saldoAnterior), total = ImporteArqueo(total), tipo2 = tipo2 ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only saldo is converted; the tipo2_inicio_o_final text is forwarded after null becomes
        /// "".
        /// </summary>
        public async Task ModificarDeducibleAsync(int codarqueo, int codempresa, string codigo, string tipo2_inicio_o_final, double saldo)
        {
            await ServiceLocator.Arqueo.ModificarDeducible(codarqueo, codempresa, codigo ?? "", tipo2_inicio_o_final ?? "", ImporteArqueo(saldo)).ConfigureAwait(false);
        }

        /// <summary>
        /// Four filters, with no sucursal or tipo1.
        /// </summary>
        public async Task<DataTable> ObtenerDeducibleOLDAsync(string tipoA, string tipo, int codarqueo, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ObtenerDeducibleOLD(tipoA ?? "", tipo ?? "", codarqueo, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Filter order tipoA, tipo, codarqueo, codempresa, sucursal, tipo1, the same as the
        /// platform queries below.
        /// </summary>
        public async Task<DataTable> ObtenerDeducibleAsync(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ObtenerDeducible(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "")
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Same six filters, sent to the platform query.
        /// </summary>
        public async Task<DataTable> ObtenerPlataformasAsync(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ObtenerPlataformas(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// Same arguments as ObtenerPlataformasAsync, sent to a separate service member.
        /// </summary>
        public async Task<DataTable> ObtenerPlataformasCorrijeAdminAsync(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ObtenerPlataformasCorrijeAdmin(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "")
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Same six-argument pattern, sent to ObtenerDeducibleInicial.
        /// </summary>
        public async Task<DataTable> ObtenerDeducible_InicialAsync(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ObtenerDeducibleInicial(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "")
                .ConfigureAwait(false));
        }

        /// <summary>
        /// sucursal comes first, and no arqueo number is sent.
        /// </summary>
        public async Task<DataTable> ObtenerDeducibleNAsync(string sucursal, string tipoA, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.ObtenerDeducibleN(sucursal ?? "", tipoA ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// efectivo stays an int, and only valor and saldo are converted.
        /// </summary>
        public async Task AgregarPrestamoAsync(int codtransaccion, string codsucursalOrigen, string codsucursalDestino, int codempresa, int codarqueo, int efectivo, double valor, double saldo, string supervisor, System.DateTime fecha)
        {
            await ServiceLocator.Arqueo.AgregarPrestamo(new ArqueoAgregarPrestamoInputDto
            {
                codtransaccion = codtransaccion, codsucursalOrigen = codsucursalOrigen ?? "", codsucursalDestino = codsucursalDestino ?? "", codempresa = codempresa,
                codarqueo = codarqueo, efectivo = efectivo, valor = ImporteArqueo(valor), saldo = ImporteArqueo(saldo), supervisor = supervisor ?? "", fecha = fecha
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Both type strings are coalesced before the delete call.
        /// </summary>
        public async Task BorrarDetallesAuxAsync(string tipo, string tipo2, int codarqueo, int codempresa)
        {
            await ServiceLocator.Arqueo.BorrarDetallesAux(tipo ?? "", tipo2 ?? "", codarqueo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the arqueo key.
        /// </summary>
        public async Task BorrarDetallesAux3Async(int codarqueo, int codempresa)
        {
            await ServiceLocator.Arqueo.BorrarDetallesAux3(codarqueo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// codempresa first, then codarqueo, as in the blocking version.
        /// </summary>
        public async Task EliminaMovimientosCajaDeduciblesAsync(int codempresa, int codarqueo)
        {
            await ServiceLocator.Arqueo.EliminaMovimientosCajaDeducibles(codempresa, codarqueo).ConfigureAwait(false);
        }

        /// <summary>
        /// The int-first argument order selects this overload, which calls ActualizarSaldoCajaVoid
        /// and yields no table.
        /// </summary>
        public async Task ActualizarSaldoCajaAsync(int codempresa, string caja)
        {
            await ServiceLocator.Arqueo.ActualizarSaldoCajaVoid(codempresa, caja ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// A null sucursal is sent as ""; the reply goes through TablaToDt.
        /// </summary>
        public async Task<DataTable> Venta_DepositoAsync(string sucursal, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Arqueo.VentaDeposito(sucursal ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// As in GuardarInicialAtomico, a null or empty detail tipo is sent as "I", and a null
        /// detalles list becomes an empty one.
        /// </summary>
        public static async Task<ArqueoGuardarInicialAtomicoResultDto> GuardarInicialAtomicoAsync(int codarqueo, int codempresa, string observacion, double apertura, string vendedor, string sucursal, List<DetalleArqueo> detalles)
        {
            var input = new ArqueoGuardarInicialAtomicoInputDto
            {
                codarqueo = codarqueo, codempresa = codempresa, observacion = observacion ?? "", apertura = ImporteArqueo(apertura),
                vendedor = vendedor ?? "", sucursal = sucursal ?? "", detalles = new List<DetalleArqueoDto>()
            };
            if (detalles != null)
            {
                foreach (var d in detalles)
                {
                    var dto = d.BuildDto();
                    if (string.IsNullOrEmpty(dto.tipo)) dto.tipo = "I";
                    input.detalles.Add(dto);
                }
            }
            return await ServiceLocator.Arqueo.GuardarInicialAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Same request as AperturaPlataformaAtomico: cajaStatus defaults to "A", and a null
        /// plataformas becomes an empty list.
        /// </summary>
        public static async Task<ArqueoAperturaPlataformaAtomicoResultDto> AperturaPlataformaAtomicoAsync(int codarqueo, int codempresa, bool editar, string observacion, string vendedor,
            string sucursal, double apertura, List<ArqueoAgregarDeducibleInputDto> plataformas, bool modificarCaja, string cajaUsuario, string cajaStatus, string cajaCodcaja, string cajaVendedor)
        {
            var input = new ArqueoAperturaPlataformaAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                editar = editar,
                observacion = observacion ?? "",
                vendedor = vendedor ?? "",
                sucursal = sucursal ?? "",
                apertura = ImporteArqueo(apertura),
                plataformas = plataformas ?? new List<ArqueoAgregarDeducibleInputDto>(),
                modificarCaja = modificarCaja,
                cajaUsuario = cajaUsuario ?? "",
                cajaStatus = cajaStatus ?? "A",
                cajaCodcaja = cajaCodcaja ?? "",
                cajaVendedor = cajaVendedor ?? ""
            };
            // Each platform item is overwritten with this call's codarqueo and codempresa, which
            // also changes the caller's objects when a list was passed in.
            foreach (var p in input.plataformas)
            {
                p.codarqueo = codarqueo;
                p.codempresa = codempresa;
            }
            return await ServiceLocator.Arqueo.AperturaPlataformaAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// cajaStatus defaults to "A", and fechafin is forwarded with its time part.
        /// </summary>
        public static async Task<ArqueoEliminarCierreAtomicoResultDto> EliminarCierreAtomicoAsync(int codarqueo, int codempresa, System.DateTime fechafin, bool reabrirCaja, string cajaUsuario, string cajaCodcaja,
            string cajaStatus, string cajaVendedor)
        {
            var input = new ArqueoEliminarCierreAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                fechafin = fechafin,
                reabrirCaja = reabrirCaja,
                cajaUsuario = cajaUsuario ?? "",
                cajaCodcaja = cajaCodcaja ?? "",
                cajaStatus = cajaStatus ?? "A",
                cajaVendedor = cajaVendedor ?? ""
            };
            return await ServiceLocator.Arqueo.EliminarCierreAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// totalVenta is the only converted amount; every string is coalesced.
        /// </summary>
        public static async Task<ArqueoDepositoDiarioAtomicoResultDto> DepositoDiarioAtomicoAsync(int codarqueo, int codempresa, System.DateTime fecha, string sucursal, double totalVenta, string supervisor,
            string codcuentabancaria, string documento, string descripcion)
        {
            var input = new ArqueoDepositoDiarioAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                fecha = fecha,
                sucursal = sucursal ?? "",
                totalVenta = ImporteArqueo(totalVenta),
                supervisor = supervisor ?? "",
                codcuentabancaria = codcuentabancaria ?? "",
                documento = documento ?? "",
                descripcion = descripcion ?? ""
            };
            return await ServiceLocator.Arqueo.DepositoDiarioAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// items entries are forwarded without stamping, and a null list becomes an empty one.
        /// </summary>
        public static async Task<ArqueoReportarAtomicoResultDto> ReportarAtomicoAsync(int codempresa, System.DateTime fecha, string supervisor,
            double provisionIVA, double provisionArriendo, double provisionPrestamo, double depositoBase, string sucursalMov,
            List<ArqueoReportarAtomicoItemDto> items)
        {
            var input = new ArqueoReportarAtomicoInputDto
            {
                codempresa = codempresa,
                fecha = fecha,
                supervisor = supervisor ?? "",
                provisionIVA = ImporteArqueo(provisionIVA),
                provisionArriendo = ImporteArqueo(provisionArriendo),
                provisionPrestamo = ImporteArqueo(provisionPrestamo),
                depositoBase = ImporteArqueo(depositoBase),
                sucursalMov = sucursalMov ?? "",
                items = items ?? new List<ArqueoReportarAtomicoItemDto>()
            };
            return await ServiceLocator.Arqueo.ReportarAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// esEfectivo goes through as an int, and items is never null in the request.
        /// </summary>
        public static async Task<ArqueoPrestamoAtomicoResultDto> PrestamoAtomicoAsync(int codempresa, string sucursalOrigen, string sucursalDestino,
            int esEfectivo, string supervisor, System.DateTime fecha, List<ArqueoPrestamoAtomicoItemDto> items)
        {
            var input = new ArqueoPrestamoAtomicoInputDto
            {
                codempresa = codempresa,
                sucursalOrigen = sucursalOrigen ?? "",
                sucursalDestino = sucursalDestino ?? "",
                esEfectivo = esEfectivo,
                supervisor = supervisor ?? "",
                fecha = fecha,
                items = items ?? new List<ArqueoPrestamoAtomicoItemDto>()
            };
            return await ServiceLocator.Arqueo.PrestamoAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Company, coalesced supervisor and items, with null replaced by an empty list.
        /// </summary>
        public static async Task<ArqueoDepositoBaseAtomicoResultDto> DepositoBaseAtomicoAsync(int codempresa, string supervisor, List<ArqueoDepositoBaseAtomicoItemDto> items)
        {
            var input = new ArqueoDepositoBaseAtomicoInputDto
            {
                codempresa = codempresa,
                supervisor = supervisor ?? "",
                items = items ?? new List<ArqueoDepositoBaseAtomicoItemDto>()
            };
            return await ServiceLocator.Arqueo.DepositoBaseAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same combined closing request as GuardarCierrePronosticoAtomico, including
        /// the "C" default for estado and "" for codcaja.
        /// </summary>
        public static async Task<ArqueoCierrePronosticoAtomicoResultDto> GuardarCierrePronosticoAtomicoAsync(
            int codarqueo,
            int codempresa,
            bool esCorreccion,
            string sucursal,
            string estado,
            string observacion,
            double montotarjeta,
            double montocheque,
            double montoTransferencia,
            double montoDeposito,
            double montocaja,
            double RetirosEfectivo,
            double otrosingresos,
            double total,
            int corregido,
            double casino,
            double ventaNegativa,
            double BaseFinal,
            DateTime fechafin,
            List<ArqueoAgregarDeducibleInputDto> plataformas,
            List<ArqueoAgregarDeducibleInputDto> deducibles,
            bool agregar012,
            double valor012,
            double prestamoOtrosIngresos,
            List<ArqueoCierrePronosticoDepositoDto> depositos,
            bool cerrarCaja,
            string codcaja)
        {
            var input = new ArqueoCierrePronosticoAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                esCorreccion = esCorreccion,
                sucursal = sucursal ?? "",
                estado = estado ?? "C",
                observacion = observacion ?? "",
                montotarjeta = ImporteArqueo(montotarjeta),
                montocheque = ImporteArqueo(montocheque),
                montoTransferencia = ImporteArqueo(montoTransferencia),
                montoDeposito = ImporteArqueo(montoDeposito),
                montocaja = ImporteArqueo(montocaja),
                RetirosEfectivo = ImporteArqueo(RetirosEfectivo),
                otrosingresos = ImporteArqueo(otrosingresos),
                total = ImporteArqueo(total),
                corregido = corregido,
                casino = ImporteArqueo(casino),
                ventaNegativa = ImporteArqueo(ventaNegativa),
                BaseFinal = ImporteArqueo(BaseFinal),
                fechafin = fechafin,
                plataformas = plataformas ?? new List<ArqueoAgregarDeducibleInputDto>(),
                deducibles = deducibles ?? new List<ArqueoAgregarDeducibleInputDto>(),
                agregar012 = agregar012,
                valor012 = ImporteArqueo(valor012),
                prestamoOtrosIngresos = ImporteArqueo(prestamoOtrosIngresos),
                depositos = depositos ?? new List<ArqueoCierrePronosticoDepositoDto>(),
                cerrarCaja = cerrarCaja,
                codcaja = codcaja ?? ""
            };
            // plataformas and deducibles entries both receive this call's key, which also changes
            // the caller's objects; depositos entries are not touched.
            foreach (var p in input.plataformas)
            {
                p.codarqueo = codarqueo;
                p.codempresa = codempresa;
            }
            foreach (var d in input.deducibles)
            {
                d.codarqueo = codarqueo;
                d.codempresa = codempresa;
            }
            return await ServiceLocator.Arqueo.GuardarCierrePronosticoAtomico(input).ConfigureAwait(false);
        }

        #region Helpers compartidos

        /// <summary>Convierte un resultado de tabla del backend en un DataTable con sus columnas.</summary>
        private static DataTable TablaToDt(ArqueoTablaDto t)
        {
            // A null reply yields a table with no columns and no rows, not null.
            var dt = new DataTable();
            if (t == null) return dt;
            // Columns are added through AddDedup in the backend's order, and every one is typed
            // object.
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var row = dt.NewRow();
                // Copies at most as many values as both columns and cells allow. With columns a, b
                // and c and a row [5], only a is set and b and c stay DBNull; with a row of four
                // cells, the fourth is dropped.
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // AcceptChanges marks every row Unchanged, so GetChanges or an adapter update later
            // sees no pending inserts from this load.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Normaliza los valores llegados via JSON a objetos CLR.</summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Values deserialized into object slots by System.Text.Json arrive as JsonElement; any
            // other value is returned unchanged.
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return null;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come back as long: 7 becomes 7L, so unboxing the cell with
                        // (int) throws InvalidCastException and Convert.ToInt32 is needed. 12.5
                        // fails TryGetInt64 and becomes the double 12.5, and a number that neither
                        // parser accepts is kept as its raw text.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.String:
                        // TryGetDateTime accepts ISO 8601 text, so a string that has that form
                        // becomes a DateTime while other cells of the same column stay strings;
                        // one column can hold mixed types.
                        if (je.TryGetDateTime(out DateTime dt)) return dt;
                        return je.GetString();
                    default:
                        // Objects and arrays are kept as their JSON text instead of nested
                        // structures.
                        return je.GetRawText();
                }
            }
            return v;
        }

        #endregion

        #region Dia No Registrado

        /// <summary>
        /// dia.Date drops the time of day, so 15:30 and 08:00 on the same day send the same query.
        /// </summary>
        public static async Task<DataTable> DiaNoRegistradoPlataformasPreviasAsync(int codempresa, string sucursal, System.DateTime dia)
        {
            return TablaToDt(await ServiceLocator.Arqueo.DiaNoRegistradoPlataformasPrevias(codempresa, sucursal ?? "", dia.Date).ConfigureAwait(false));
        }

        /// <summary>
        /// Only fecha.Date is sent, and vendedor and usuario are coalesced like sucursal.
        /// </summary>
        public static async Task<DataTable> UltimosDocumentosDiaAsync(int codempresa, string sucursal, string vendedor, string usuario, System.DateTime fecha)
        {
            return TablaToDt(await ServiceLocator.Arqueo.UltimosDocumentosDia(codempresa, sucursal ?? "", vendedor ?? "", usuario ?? "", fecha.Date).ConfigureAwait(false));
        }

        /// <summary>
        /// Both desde and hasta lose their time part, so a hasta given in the evening is sent as
        /// midnight at the start of that day.
        /// </summary>
        public static async Task<DataTable> DiaNoRegistradoArqueosAsync(int codempresa, string sucursal, System.DateTime desde, System.DateTime hasta)
        {
            return TablaToDt(await ServiceLocator.Arqueo.DiaNoRegistradoArqueos(codempresa, sucursal ?? "", desde.Date, hasta.Date).ConfigureAwait(false));
        }

        /// <summary>
        /// Not async: the service task is returned directly, with no state machine and no
        /// ConfigureAwait. An exception thrown while the call starts reaches the caller at the call
        /// itself, not at the await.
        /// </summary>
        public static Task<decimal> DiaNoRegistradoSaldoBaseAsync(int codempresa, string sucursal, System.DateTime dia)
        {
            return ServiceLocator.Arqueo.DiaNoRegistradoSaldoBase(codempresa, sucursal ?? "", dia.Date);
        }

        /// <summary>
        /// fechaApertura is sent with its time part, unlike the other day-not-registered methods. A
        /// null plataformas becomes an empty list, and its items are sent without stamping
        /// codempresa.
        /// </summary>
        public static Task<ArqueoDiaNoRegistradoResultDto> DiaNoRegistradoAperturaAsync(int codempresa, string sucursal, System.DateTime fechaApertura,
            string vendedor, string observacion, string equipo, List<ArqueoAgregarDeducibleInputDto> plataformas)
        {
            var req = new ArqueoDiaNoRegistradoAperturaInputDto
            {
                codempresa = codempresa,
                sucursal = sucursal ?? "",
                fechaApertura = fechaApertura,
                vendedor = vendedor ?? "",
                observacion = observacion ?? "",
                equipo = equipo ?? "",
                plataformas = plataformas ?? new List<ArqueoAgregarDeducibleInputDto>()
            };
            return ServiceLocator.Arqueo.DiaNoRegistradoApertura(req);
        }

        /// <summary>
        /// Also returns the service task directly; the input DTO carries only the two keys.
        /// </summary>
        public static Task<ArqueoDiaNoRegistradoResultDto> DiaNoRegistradoRecalcularAsync(int codempresa, int codarqueo)
        {
            return ServiceLocator.Arqueo.DiaNoRegistradoRecalcular(new ArqueoDiaNoRegistradoRecalcularInputDto { codempresa = codempresa, codarqueo = codarqueo });
        }

        #endregion
    }
}
