/*
 * Forwards employee exit (salida) and severance settlement (finiquito) operations to the service
 * object held in ServiceLocator.RhEmpleadoSalida. Each call copies its arguments into a request
 * DTO and awaits the service. Most operations come in pairs: an async method, and a synchronous
 * one that blocks on the same service call. Tabular replies arrive as RhEmpleadoSalidaTablaDto.
 * ToDt and Unwrap turn them into DataTables with object-typed columns, and the single-result
 * methods keep only row 0. Only Registrar and RegistrarAsync read the instance properties. Every
 * other member works from its own arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Several parameters share names with the properties (idsalida, codempresa, codempleado,
    /// fechaSalida, codCausa) and shadow them inside those methods. Setting a property on the
    /// instance therefore changes nothing for Anular, Historial, CalcularFiniquito or the other
    /// parameter-driven calls.
    /// </summary>
    public class RhEmpleadoSalida
    {
        public int idsalida { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaSalida { get; set; }
        public DateTime fechaAvisoIess { get; set; }
        public string codCausa { get; set; }
        public string causaTexto { get; set; }
        public string observacion { get; set; }

        /// <summary>
        /// Strings start empty and both dates start at the first of January 1900. A Registrar call
        /// on an instance whose fields were never set therefore sends non-null text and a fixed
        /// early date rather than DateTime.MinValue.
        /// </summary>
        public RhEmpleadoSalida()
        {
            codempleado = "";
            codCausa = "";
            causaTexto = "";
            observacion = "";
            fechaSalida = new DateTime(1900, 1, 1);
            fechaAvisoIess = new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// The property values are read when the request DTO is built, at the start of the call,
        /// and only usuario is added from outside. ConfigureAwait(false) affects only where this
        /// method resumes. A caller that awaits RegistrarAsync still resumes on its own context.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> RegistrarAsync(string usuario)
        {
            return await ServiceLocator.RhEmpleadoSalida.Registrar(new RegistrarSalidaInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaSalida = fechaSalida,
                FechaAvisoIess = fechaAvisoIess,
                CodCausa = codCausa,
                CausaTexto = causaTexto,
                Observacion = observacion,
                Usuario = usuario
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same request as RegistrarAsync and blocks the calling thread with
        /// GetAwaiter().GetResult() until the service task completes. If the task fails, GetResult
        /// rethrows the original exception rather than wrapping it in an AggregateException. Every
        /// synchronous sibling below uses the same pattern.
        /// </summary>
        public RhEmpleadoSalidaOperacionResultDto Registrar(string usuario)
        {
            return ServiceLocator.RhEmpleadoSalida.Registrar(new RegistrarSalidaInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaSalida = fechaSalida,
                FechaAvisoIess = fechaAvisoIess,
                CodCausa = codCausa,
                CausaTexto = causaTexto,
                Observacion = observacion,
                Usuario = usuario
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The record to cancel is the idsalida argument, which shadows the property of the same
        /// name. The instance's own idsalida is never consulted, so callers must pass the id
        /// explicitly.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> AnularAsync(int idsalida, string usuario, string motivo)
        {
            return await ServiceLocator.RhEmpleadoSalida.Anular(new AnularSalidaInputDto
            {
                Idsalida = idsalida,
                Usuario = usuario,
                Motivo = motivo
            }).ConfigureAwait(false);
        }

        public RhEmpleadoSalidaOperacionResultDto Anular(int idsalida, string usuario, string motivo)
        {
            return ServiceLocator.RhEmpleadoSalida.Anular(new AnularSalidaInputDto
            {
                Idsalida = idsalida,
                Usuario = usuario,
                Motivo = motivo
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The reply goes through ToDt, so this never returns null. A null reply, or one without a
        /// column list, yields a table with no columns and no rows. Callers that index columns by
        /// name should check Columns.Count as well as Rows.Count.
        /// </summary>
        public async Task<DataTable> HistorialAsync(int codempresa, string codempleado)
        {
            var dto = await ServiceLocator.RhEmpleadoSalida.Historial(new SalidaPorEmpleadoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado
            }).ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// Same request and conversion as HistorialAsync, completed synchronously.
        /// </summary>
        public DataTable Historial(int codempresa, string codempleado)
        {
            var dto = ServiceLocator.RhEmpleadoSalida.Historial(new SalidaPorEmpleadoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado
            }).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        /// <summary>
        /// Sends only company, employee, exit date and cause; region, extra amounts, the discount
        /// flag and loan exclusions are not set on the DTO. The converted table is reduced to its
        /// header row. A reply with three rows returns row 0 only, and a null or row-less reply
        /// returns null.
        /// </summary>
        public async Task<DataRow?> CalcularFiniquitoAsync(int codempresa, string codempleado, DateTime fechaSalida, string codCausa)
        {
            var dto = await ServiceLocator.RhEmpleadoSalida.CalcularFiniquito(new CalcularFiniquitoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaSalida = fechaSalida,
                CodCausa = codCausa
            }).ConfigureAwait(false);
            var dt = ToDt(dto);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Same four-field request and first-row rule as CalcularFiniquitoAsync, but blocking until
        /// the service answers.
        /// </summary>
        public DataRow? CalcularFiniquito(int codempresa, string codempleado, DateTime fechaSalida, string codCausa)
        {
            var dto = ServiceLocator.RhEmpleadoSalida.CalcularFiniquito(new CalcularFiniquitoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaSalida = fechaSalida,
                CodCausa = codCausa
            }).GetAwaiter().GetResult();
            var dt = ToDt(dto);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Every amount is supplied by the caller and sent as given. Nothing here recomputes or
        /// compares the values; for example, totalFiniquito is not checked against the sum of the
        /// other amounts. Region, SueldoPagadoFuera and the concept texts are not set, unlike in
        /// the GuardarFiniquitoMotorAsync overloads.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> GuardarFiniquitoAsync(
            int idsalida, int codempresa, string codempleado,
            DateTime fechaEntrada, DateTime fechaSalida, string codCausa,
            decimal aniosServicio, decimal sueldo, int diasTrabajadosMes,
            decimal sueldoProporcional, decimal decimoTercero, decimal decimoCuarto,
            decimal vacaciones, decimal bonifDesahucio, decimal indemnizacion,
            decimal otrosIngresos, decimal descuentos, decimal totalFiniquito,
            string usuario)
        {
            return await ServiceLocator.RhEmpleadoSalida.GuardarFiniquito(new GuardarFiniquitoInputDto
            {
                Idsalida = idsalida,
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaEntrada = fechaEntrada,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                AniosServicio = aniosServicio,
                Sueldo = sueldo,
                DiasTrabajadosMes = diasTrabajadosMes,
                SueldoProporcional = sueldoProporcional,
                DecimoTercero = decimoTercero,
                DecimoCuarto = decimoCuarto,
                Vacaciones = vacaciones,
                BonifDesahucio = bonifDesahucio,
                Indemnizacion = indemnizacion,
                OtrosIngresos = otrosIngresos,
                Descuentos = descuentos,
                TotalFiniquito = totalFiniquito,
                Usuario = usuario
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking counterpart of GuardarFiniquitoAsync with the identical field mapping.
        /// </summary>
        public RhEmpleadoSalidaOperacionResultDto GuardarFiniquito(
            int idsalida, int codempresa, string codempleado,
            DateTime fechaEntrada, DateTime fechaSalida, string codCausa,
            decimal aniosServicio, decimal sueldo, int diasTrabajadosMes,
            decimal sueldoProporcional, decimal decimoTercero, decimal decimoCuarto,
            decimal vacaciones, decimal bonifDesahucio, decimal indemnizacion,
            decimal otrosIngresos, decimal descuentos, decimal totalFiniquito,
            string usuario)
        {
            return ServiceLocator.RhEmpleadoSalida.GuardarFiniquito(new GuardarFiniquitoInputDto
            {
                Idsalida = idsalida,
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaEntrada = fechaEntrada,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                AniosServicio = aniosServicio,
                Sueldo = sueldo,
                DiasTrabajadosMes = diasTrabajadosMes,
                SueldoProporcional = sueldoProporcional,
                DecimoTercero = decimoTercero,
                DecimoCuarto = decimoCuarto,
                Vacaciones = vacaciones,
                BonifDesahucio = bonifDesahucio,
                Indemnizacion = indemnizacion,
                OtrosIngresos = otrosIngresos,
                Descuentos = descuentos,
                TotalFiniquito = totalFiniquito,
                Usuario = usuario
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses the same SalidaPorEmpleadoInputDto as HistorialAsync and the same ToDt conversion.
        /// Only the service method called differs.
        /// </summary>
        public async Task<DataTable> FiniquitosPorEmpleadoAsync(int codempresa, string codempleado)
        {
            var dto = await ServiceLocator.RhEmpleadoSalida.FiniquitosPorEmpleado(new SalidaPorEmpleadoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado
            }).ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// Synchronous form; returns an empty, column-less table when the reply is null.
        /// </summary>
        public DataTable FiniquitosPorEmpleado(int codempresa, string codempleado)
        {
            var dto = ServiceLocator.RhEmpleadoSalida.FiniquitosPorEmpleado(new SalidaPorEmpleadoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado
            }).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        /// <summary>
        /// Takes the eight amounts as separate arguments and builds the input itself.
        /// VerificarCuentasMotorAsync instead accepts a prebuilt input and only stamps the company
        /// on it.
        /// </summary>
        public async Task<DataTable> VerificarCuentasAsync(int codempresa,
            decimal sueldoProp, decimal decimoTercero, decimal decimoCuarto,
            decimal vacaciones, decimal bonifDesahucio, decimal indemnizacion,
            decimal otrosIngresos, decimal descuentos)
        {
            var dto = await ServiceLocator.RhEmpleadoSalida.VerificarCuentas(new VerificarCuentasFiniquitoInputDto
            {
                Codempresa = codempresa,
                SueldoProp = sueldoProp,
                DecimoTercero = decimoTercero,
                DecimoCuarto = decimoCuarto,
                Vacaciones = vacaciones,
                BonifDesahucio = bonifDesahucio,
                Indemnizacion = indemnizacion,
                OtrosIngresos = otrosIngresos,
                Descuentos = descuentos
            }).ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// Same mapping as VerificarCuentasAsync, blocking until the service returns.
        /// </summary>
        public DataTable VerificarCuentas(int codempresa,
            decimal sueldoProp, decimal decimoTercero, decimal decimoCuarto,
            decimal vacaciones, decimal bonifDesahucio, decimal indemnizacion,
            decimal otrosIngresos, decimal descuentos)
        {
            var dto = ServiceLocator.RhEmpleadoSalida.VerificarCuentas(new VerificarCuentasFiniquitoInputDto
            {
                Codempresa = codempresa,
                SueldoProp = sueldoProp,
                DecimoTercero = decimoTercero,
                DecimoCuarto = decimoCuarto,
                Vacaciones = vacaciones,
                BonifDesahucio = bonifDesahucio,
                Indemnizacion = indemnizacion,
                OtrosIngresos = otrosIngresos,
                Descuentos = descuentos
            }).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        /// <summary>
        /// Supplies the bank account and cheque number for an immediate payment. Ejercicio and the
        /// voucher type are sent exactly as passed, with no defaults filled in, unlike
        /// ContabilizarSinPagoAsync and RegistrarPagoAsync.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> ContabilizarAsync(int codempresa, int idfiniquito,
            DateTime fecha, int ejercicio, string codtipocomprobante, string codcentrocostos,
            string codcuentabancaria, int nrocheque, decimal retencionIR, string usuario)
        {
            return await ServiceLocator.RhEmpleadoSalida.Contabilizar(new ContabilizarFiniquitoInputDto
            {
                Codempresa = codempresa,
                Idfiniquito = idfiniquito,
                Fecha = fecha,
                Ejercicio = ejercicio,
                Codtipocomprobante = codtipocomprobante,
                Codcentrocostos = codcentrocostos,
                Codcuentabancaria = codcuentabancaria,
                Nrocheque = nrocheque,
                RetencionIR = retencionIR,
                Usuario = usuario
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking counterpart of ContabilizarAsync with the same ten fields.
        /// </summary>
        public RhEmpleadoSalidaOperacionResultDto Contabilizar(int codempresa, int idfiniquito,
            DateTime fecha, int ejercicio, string codtipocomprobante, string codcentrocostos,
            string codcuentabancaria, int nrocheque, decimal retencionIR, string usuario)
        {
            return ServiceLocator.RhEmpleadoSalida.Contabilizar(new ContabilizarFiniquitoInputDto
            {
                Codempresa = codempresa,
                Idfiniquito = idfiniquito,
                Fecha = fecha,
                Ejercicio = ejercicio,
                Codtipocomprobante = codtipocomprobante,
                Codcentrocostos = codcentrocostos,
                Codcuentabancaria = codcuentabancaria,
                Nrocheque = nrocheque,
                RetencionIR = retencionIR,
                Usuario = usuario
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Keyed by company and idfiniquito, not by idsalida. AnularAsync cancels the exit record,
        /// while this call targets the posting of one settlement.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> AnularContabilizacionAsync(int codempresa, int idfiniquito, string usuario, string motivo)
        {
            return await ServiceLocator.RhEmpleadoSalida.AnularContabilizacion(new AnularContabilizacionInputDto
            {
                Codempresa = codempresa,
                Idfiniquito = idfiniquito,
                Usuario = usuario,
                Motivo = motivo
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronous form of AnularContabilizacionAsync.
        /// </summary>
        public RhEmpleadoSalidaOperacionResultDto AnularContabilizacion(int codempresa, int idfiniquito, string usuario, string motivo)
        {
            return ServiceLocator.RhEmpleadoSalida.AnularContabilizacion(new AnularContabilizacionInputDto
            {
                Codempresa = codempresa,
                Idfiniquito = idfiniquito,
                Usuario = usuario,
                Motivo = motivo
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Unlike CalcularFiniquitoAsync, this returns the service's RhEmpleadoSalidaTablaDto
        /// untouched. Callers that need the header as a DataRow pass it to CabeceraComoFila.
        /// DescuentoAutorizado and PrestamosExcluidos are left unset in this overload.
        /// </summary>
        public async Task<RhEmpleadoSalidaTablaDto> CalcularFiniquitoMotorAsync(
            int codempresa, string codempleado, DateTime fechaSalida, string codCausa, string region,
            decimal sueldoPagadoFuera, decimal otrosIngresos, string otrosIngresosConcepto,
            decimal otrosDescuentos, string otrosDescuentosConcepto)
        {
            return await ServiceLocator.RhEmpleadoSalida.CalcularFiniquito(new CalcularFiniquitoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                Region = region,
                SueldoPagadoFuera = sueldoPagadoFuera,
                OtrosIngresos = otrosIngresos,
                OtrosIngresosConcepto = otrosIngresosConcepto,
                OtrosDescuentos = otrosDescuentos,
                OtrosDescuentosConcepto = otrosDescuentosConcepto
            }).ConfigureAwait(false);
        }

        // Sobrecarga CON el flag de autorizacion del descuento (Art.158 CT).
        public async Task<RhEmpleadoSalidaTablaDto> CalcularFiniquitoMotorAsync(
            int codempresa, string codempleado, DateTime fechaSalida, string codCausa, string region,
            decimal sueldoPagadoFuera, decimal otrosIngresos, string otrosIngresosConcepto,
            decimal otrosDescuentos, string otrosDescuentosConcepto, bool descuentoAutorizado)
        {
            // Identical request to the shorter overload plus DescuentoAutorizado.
            // PrestamosExcluidos is still not set.
            return await ServiceLocator.RhEmpleadoSalida.CalcularFiniquito(new CalcularFiniquitoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                Region = region,
                SueldoPagadoFuera = sueldoPagadoFuera,
                OtrosIngresos = otrosIngresos,
                OtrosIngresosConcepto = otrosIngresosConcepto,
                OtrosDescuentos = otrosDescuentos,
                OtrosDescuentosConcepto = otrosDescuentosConcepto,
                DescuentoAutorizado = descuentoAutorizado
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserta el finiquito CALCULADO POR EL MOTOR al historial, con la region y lo
        /// pagado por fuera.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> GuardarFiniquitoMotorAsync(
            int idsalida, int codempresa, string codempleado,
            DateTime fechaEntrada, DateTime fechaSalida, string codCausa,
            string region, decimal sueldoPagadoFuera,
            decimal otrosIngresos, string otrosIngresosConcepto,
            decimal otrosDescuentos, string otrosDescuentosConcepto, string usuario)
        {
            // Sends the calculation inputs (region, amount paid outside, other income and
            // deductions with their concepts) instead of the computed amounts that
            // GuardarFiniquitoAsync carries. AniosServicio, Sueldo, TotalFiniquito and the other
            // amount fields are not set by this call. The discount flag and its reference are left
            // unset too.
            return await ServiceLocator.RhEmpleadoSalida.GuardarFiniquito(new GuardarFiniquitoInputDto
            {
                Idsalida = idsalida,
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaEntrada = fechaEntrada,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                Region = region,
                SueldoPagadoFuera = sueldoPagadoFuera,
                OtrosIngresos = otrosIngresos,
                OtrosIngresosConcepto = otrosIngresosConcepto,
                OtrosDescuentos = otrosDescuentos,
                OtrosDescuentosConcepto = otrosDescuentosConcepto,
                Usuario = usuario
            }).ConfigureAwait(false);
        }

        // Sobrecarga CON el flag de autorizacion del descuento (Art.158 CT).
        public async Task<RhEmpleadoSalidaOperacionResultDto> GuardarFiniquitoMotorAsync(
            int idsalida, int codempresa, string codempleado,
            DateTime fechaEntrada, DateTime fechaSalida, string codCausa,
            string region, decimal sueldoPagadoFuera,
            decimal otrosIngresos, string otrosIngresosConcepto,
            decimal otrosDescuentos, string otrosDescuentosConcepto, string usuario,
            bool descuentoAutorizado, string descuentoAutorizacionRef)
        {
            // Adds DescuentoAutorizado and DescuentoAutorizacionRef to the previous overload's
            // fields. The reference string is passed through as is, with no check that it is
            // filled in when the flag is true.
            return await ServiceLocator.RhEmpleadoSalida.GuardarFiniquito(new GuardarFiniquitoInputDto
            {
                Idsalida = idsalida,
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaEntrada = fechaEntrada,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                Region = region,
                SueldoPagadoFuera = sueldoPagadoFuera,
                OtrosIngresos = otrosIngresos,
                OtrosIngresosConcepto = otrosIngresosConcepto,
                OtrosDescuentos = otrosDescuentos,
                OtrosDescuentosConcepto = otrosDescuentosConcepto,
                Usuario = usuario,
                DescuentoAutorizado = descuentoAutorizado,
                DescuentoAutorizacionRef = descuentoAutorizacionRef
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Cálculo del motor indicando los préstamos excluidos
        /// (prestamosExcluidos = IDs NO marcados).
        /// </summary>
        public async Task<RhEmpleadoSalidaTablaDto> CalcularFiniquitoMotorAsync(
            int codempresa, string codempleado, DateTime fechaSalida, string codCausa, string region,
            decimal sueldoPagadoFuera, decimal otrosIngresos, string otrosIngresosConcepto,
            decimal otrosDescuentos, string otrosDescuentosConcepto, bool descuentoAutorizado,
            List<int> prestamosExcluidos)
        {
            // Same as the flag overload plus PrestamosExcluidos. The caller's list, null included,
            // is assigned as given; this wrapper neither copies nor filters it.
            return await ServiceLocator.RhEmpleadoSalida.CalcularFiniquito(new CalcularFiniquitoInputDto
            {
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                Region = region,
                SueldoPagadoFuera = sueldoPagadoFuera,
                OtrosIngresos = otrosIngresos,
                OtrosIngresosConcepto = otrosIngresosConcepto,
                OtrosDescuentos = otrosDescuentos,
                OtrosDescuentosConcepto = otrosDescuentosConcepto,
                DescuentoAutorizado = descuentoAutorizado,
                PrestamosExcluidos = prestamosExcluidos
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Guarda el finiquito indicando los préstamos excluidos
        /// (prestamosExcluidos = IDs NO marcados).
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> GuardarFiniquitoMotorAsync(
            int idsalida, int codempresa, string codempleado,
            DateTime fechaEntrada, DateTime fechaSalida, string codCausa,
            string region, decimal sueldoPagadoFuera,
            decimal otrosIngresos, string otrosIngresosConcepto,
            decimal otrosDescuentos, string otrosDescuentosConcepto, string usuario,
            bool descuentoAutorizado, string descuentoAutorizacionRef,
            List<int> prestamosExcluidos)
        {
            // Carries every field of the flag-and-reference overload plus the exclusion list,
            // assigned unchanged, null included.
            return await ServiceLocator.RhEmpleadoSalida.GuardarFiniquito(new GuardarFiniquitoInputDto
            {
                Idsalida = idsalida,
                Codempresa = codempresa,
                Codempleado = codempleado,
                FechaEntrada = fechaEntrada,
                FechaSalida = fechaSalida,
                CodCausa = codCausa,
                Region = region,
                SueldoPagadoFuera = sueldoPagadoFuera,
                OtrosIngresos = otrosIngresos,
                OtrosIngresosConcepto = otrosIngresosConcepto,
                OtrosDescuentos = otrosDescuentos,
                OtrosDescuentosConcepto = otrosDescuentosConcepto,
                Usuario = usuario,
                DescuentoAutorizado = descuentoAutorizado,
                DescuentoAutorizacionRef = descuentoAutorizacionRef,
                PrestamosExcluidos = prestamosExcluidos
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Fila de CABECERA (tabla 0) del RhEmpleadoSalidaTablaDto del motor,
        /// como DataRow, para compatibilidad con el código del cliente WinForms.
        /// </summary>
        public static DataRow? CabeceraComoFila(RhEmpleadoSalidaTablaDto dto)
        {
            // Reuses ToDt, so the header row gets the same object-typed columns and JsonElement
            // unwrapping as every other table here. A null dto, a missing column list or zero rows
            // all return null. The method is static because it uses no instance state.
            var dt = ToDt(dto);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>Verificar cuentas usando sueldo y otros ingresos/descuentos del dto.</summary>
        public async Task<DataTable> VerificarCuentasMotorAsync(int codempresa, VerificarCuentasFiniquitoInputDto input)
        {
            // Overwrites Codempresa on the caller's own object, so the new value is still set
            // after the call returns. A null input throws a NullReferenceException here, before
            // any service call is made.
            input.Codempresa = codempresa;
            var dto = await ServiceLocator.RhEmpleadoSalida.VerificarCuentas(input).ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// Listado de sustento del calculo del finiquito de la empresa.
        /// </summary>
        public async Task<List<RhFiniquitoSustentoDto>> SustentoAsync(int codempresa)
        {
            // The ?? applies to the awaited result, so a null reply becomes a new empty list.
            // Callers can enumerate the result without a null check.
            return await ServiceLocator.RhEmpleadoSalida.Sustento(new FiniquitoSustentoInputDto
            {
                Codempresa = codempresa
            }).ConfigureAwait(false) ?? new List<RhFiniquitoSustentoDto>();
        }

        /// <summary>
        /// PDF de la hoja de liquidacion del finiquito.
        /// </summary>
        public async Task<byte[]?> HojaPdfAsync(int codempresa, int idfiniquito)
        {
            // Passes the two ids directly rather than through an input DTO. A null reply is
            // returned as is, so callers must check for null before saving or showing the bytes.
            return await ServiceLocator.RhEmpleadoSalida.HojaPdf(codempresa, idfiniquito)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Contabiliza SIN pago inmediato. El pago
        /// posterior se hace con RegistrarPagoAsync.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> ContabilizarSinPagoAsync(
            int codempresa,
            int idfiniquito,
            DateTime? fecha,
            decimal retencionIR,
            bool? descuentoAutorizado,
            string? descuentoAutorizacionRef,
            string usuario)
        {
            // Ejercicio is derived from fecha: a fecha in year N sends Ejercicio N, and a null
            // fecha sends a null Fecha with Ejercicio 0. The voucher type is fixed at "DIAR" and
            // the cost centre is empty. No bank account or cheque number is set, because no
            // payment is made here.
            return await ServiceLocator.RhEmpleadoSalida.ContabilizarSinPago(new ContabilizarSinPagoFiniquitoInputDto
            {
                Codempresa = codempresa,
                Idfiniquito = idfiniquito,
                Fecha = fecha,
                Ejercicio = fecha.HasValue ? fecha.Value.Year : 0,
                Codtipocomprobante = "DIAR",
                Codcentrocostos = "",
                RetencionIR = retencionIR,
                DescuentoAutorizado = descuentoAutorizado,
                DescuentoAutorizacionRef = descuentoAutorizacionRef,
                Usuario = usuario
            }).ConfigureAwait(false);
        }

        /// <summary>Registra un pago parcial/total contra el pasivo del finiquito.</summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> RegistrarPagoAsync(RegistrarPagoFiniquitoInputDto input)
        {
            // Defaults are written into the caller's own input before sending. An Ejercicio of
            // zero or less becomes the year of Fecha, so 0 with a Fecha in year N becomes N. A
            // positive Ejercicio is kept even if it differs from Fecha's year.
            if (input.Ejercicio <= 0)
            {
                input.Ejercicio = input.Fecha.Year;
            }

            // A null, empty or whitespace voucher type becomes "DIAR", the same value
            // ContabilizarSinPagoAsync sends. Both defaults stay set on the caller's object after
            // the call.
            if (string.IsNullOrWhiteSpace(input.Codtipocomprobante))
            {
                input.Codtipocomprobante = "DIAR";
            }

            return await ServiceLocator.RhEmpleadoSalida.RegistrarPago(input).ConfigureAwait(false);
        }

        /// <summary>Anula un pago contabilizado del finiquito.</summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> AnularPagoAsync(
            int codempresa, int idpago, string motivo, string usuario)
        {
            // Keyed by idpago rather than idfiniquito. Note the argument order motivo then
            // usuario, the reverse of AnularAsync and AnularContabilizacionAsync, which take
            // usuario then motivo; positional string arguments are easy to swap.
            return await ServiceLocator.RhEmpleadoSalida.AnularPago(new AnularPagoFiniquitoInputDto
            {
                Codempresa = codempresa,
                Idpago = idpago,
                Motivo = motivo,
                Usuario = usuario
            }).ConfigureAwait(false);
        }

        /// <summary>Listado de pagos de un finiquito.</summary>
        public async Task<List<RhFiniquitoPagoDto>> PagosAsync(int codempresa, int idfiniquito)
        {
            // A null reply becomes an empty list. The FiniquitoIdInputDto pair of company and
            // settlement id is the same input AlertasAsync sends.
            return await ServiceLocator.RhEmpleadoSalida.Pagos(new FiniquitoIdInputDto
            {
                Codempresa = codempresa,
                Idfiniquito = idfiniquito
            }).ConfigureAwait(false) ?? new List<RhFiniquitoPagoDto>();
        }

        /// <summary>Alertas del finiquito.</summary>
        public async Task<List<RhFiniquitoLineaDto>> AlertasAsync(int codempresa, int idfiniquito)
        {
            // Same null-to-empty rule and the same input as PagosAsync; only the service method
            // differs.
            return await ServiceLocator.RhEmpleadoSalida.Alertas(new FiniquitoIdInputDto
            {
                Codempresa = codempresa,
                Idfiniquito = idfiniquito
            }).ConfigureAwait(false) ?? new List<RhFiniquitoLineaDto>();
        }

        /// <summary>
        /// Indica si una operación de escritura con el operationId dado fue
        /// aplicada por el servidor. Solo disponible cuando el cliente es el
        /// transporte real por HTTP; en otro caso devuelve false.
        /// </summary>
        /// <param name="operationId">operationId exacto del request de escritura original.</param>
        public static bool ConfirmarOperacionAplicada(string operationId)
        {
            // The type pattern fails for a null locator entry or any other implementation, and &&
            // short-circuits. MarkApplied therefore runs only on an RhEmpleadoSalidaApiClient, and
            // its boolean is returned directly.
            return ServiceLocator.RhEmpleadoSalida is RhEmpleadoSalidaApiClient httpClient
                && httpClient.MarkApplied(operationId);
        }

        /// <summary>
        /// Convierte el DTO a DataTable. Las columnas llegan como JSON (object),
        /// por eso se crean con tipo object y se normalizan los JsonElement
        /// para que los helpers Row(...) de los formularios funcionen igual que
        /// con datos de SQL.
        /// </summary>
        private static DataTable ToDt(RhEmpleadoSalidaTablaDto? src)
        {
            // A fresh table is built on every call, so callers never share rows between results.
            var dt = new DataTable();
            // With no reply or no column list there is nothing to shape rows against, so an empty
            // table with no columns is returned.
            if (src == null || src.Columnas == null)
            {
                return dt;
            }
            foreach (var col in src.Columnas)
            {
                // Every column is typed object, so each cell keeps whatever runtime type Unwrap
                // produces. Columns are added through AddDedup in the order the DTO lists them,
                // which is the order row values are matched by index.
                dt.Columns.AddDedup(col, typeof(object));
            }
            // When columns exist but Filas is null, the result has the full schema and zero rows.
            // This differs from the column-less table returned above.
            if (src.Filas == null)
            {
                dt.AcceptChanges();
                return dt;
            }
            foreach (var fila in src.Filas)
            {
                // The value array is sized to the column count, and the loop stops at whichever is
                // shorter, the columns or the row. With three columns, a row of four cells drops
                // its fourth cell, and a row of two leaves the third entry null in the array given
                // to Rows.Add.
                var vals = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                {
                    vals[i] = Unwrap(fila[i]);
                }
                dt.Rows.Add(vals);
            }
            // AcceptChanges marks every added row Unchanged. GetChanges and HasChanges then report
            // nothing, and the table behaves like freshly loaded data rather than pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object? v)
        {
            // A missing value becomes DBNull, so DataRow.IsNull and Convert.IsDBNull checks in the
            // forms behave as they do with SQL results.
            if (v == null)
            {
                return DBNull.Value;
            }
            // Only JsonElement values need unwrapping; any other object skips the switch and is
            // returned unchanged at the end.
            if (v is JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.Null:
                        return DBNull.Value;
                    case JsonValueKind.String:
                        return el.GetString() ?? "";
                    case JsonValueKind.Number:
                        // Whole numbers that fit in a long return as long, so 30 becomes long 30.
                        // A value such as 1500.75 fails TryGetInt64 and returns as double 1500.75.
                        // Amount columns can therefore hold long in one row and double in another,
                        // and none arrive as decimal.
                        if (el.TryGetInt64(out long l))
                        {
                            return l;
                        }
                        if (el.TryGetDouble(out double d))
                        {
                            return d;
                        }
                        // A number that neither TryGetInt64 nor TryGetDouble accepts is kept as
                        // its raw JSON text, a string.
                        return el.GetRawText();
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    default:
                        // Objects, arrays and undefined values are not expanded. They reach the
                        // cell as their raw JSON text.
                        return el.GetRawText();
                }
            }
            // Values that are not JsonElement, such as ones already converted to CLR types, pass
            // through unchanged.
            return v;
        }
    }
}
