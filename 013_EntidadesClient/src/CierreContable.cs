/*
 * Offers the accounting-close operations as plain methods, each in an async and a blocking form,
 * and forwards them to ServiceLocator.CierreContable. Most methods build an input DTO from their
 * arguments. The two depreciation operations go through CalculoDepreciacionResultadoAsync and
 * ContabilizarDepreciacionResultadoAsync, and their string wrappers keep only the Mensaje, with
 * null turned into an empty string. The arqueo, document, receivable-collection and credit-note
 * calls return the service's string unchanged. The blocking forms wait with
 * GetAwaiter().GetResult(), which holds the calling thread until the service replies and rethrows
 * any exception as is rather than wrapped in an AggregateException. The class holds no state.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Fachada del flujo de cierre contable (depreciación, contabilización
    /// puntual de arqueos/cobros/NC reverso), en variantes síncrona y asíncrona.
    /// </summary>
    public class CierreContable
    {
        /// <summary>
        /// Reduces the full ActivoFijoOperacionResultDto to its message and drops Success and
        /// Codigo. A caller that needs to tell failure from success can use
        /// CalculoDepreciacionResultadoAsync instead.
        /// </summary>
        public async Task<string> CalculoDepreciacionAsync(int mes, int año, int codempresa)
        {
            var resultado = await CalculoDepreciacionResultadoAsync(mes, año, codempresa).ConfigureAwait(false);
            return resultado.Mensaje ?? "";
        }

        /// <summary>
        /// Reduces the result to Mensaje the same way as CalculoDepreciacionAsync, but for the
        /// posting step rather than the calculation.
        /// </summary>
        public async Task<string> ContabilizarDepreciacionAsync(int mes, int año, int ejercicio, DateTime fecha,
            string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            var resultado = await ContabilizarDepreciacionResultadoAsync(mes, año, ejercicio, fecha, codtipocomprobantes, codcentrocostos, codempresa)
                .ConfigureAwait(false);
            return resultado.Mensaje ?? "";
        }

        public async Task<string> ContabilizarDocumentosIndividual_RegistroArqueoAsync(long nroorigen, int mes, int año, int ejercicio,
            DateTime fecha, string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            // Awaits the service call directly and returns its string unchanged.
            return await ServiceLocator.CierreContable.ContabilizarDocumentosIndividual_RegistroArqueo(nroorigen, codempresa)
                .ConfigureAwait(false);
        }

        public async Task<string> ContabilizarDocumentosIndividual_Revision_ArqueoAsync(long nroorigen, int codempresa)
        {
            return await ServiceLocator.CierreContable.ContabilizarDocumentosIndividual_Revision_Arqueo(nroorigen, codempresa)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The year argument año is copied into the DTO's anio property.
        /// </summary>
        public async Task<string> ContabilizarDocumentosIndividualAsync(string origen, long nroorigen, int mes, int año,
            int ejercicio, DateTime fecha, string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            return await ServiceLocator.CierreContable.ContabilizarDocumentosIndividual(
                new CierreContableContabilizarDocumentosInputDto
                {
                    origen = origen,
                    nroorigen = nroorigen,
                    mes = mes,
                    anio = año,
                    ejercicio = ejercicio,
                    fecha = fecha,
                    codtipocomprobantes = codtipocomprobantes,
                    codcentrocostos = codcentrocostos,
                    codempresa = codempresa
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// The origin code is fixed to "COBRCXC", so callers pass only the document number. The
        /// service receives the same DTO type that ContabilizarDocumentosIndividual uses.
        /// </summary>
        public async Task<string> ContabilizarCobroCxcAsync(long nroorigen, int mes, int anio, int ejercicio, DateTime fecha,
            string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            return await ServiceLocator.CierreContable.ContabilizarCobroCxc(new CierreContableContabilizarDocumentosInputDto
            {
                origen = "COBRCXC",
                nroorigen = nroorigen,
                mes = mes,
                anio = anio,
                ejercicio = ejercicio,
                fecha = fecha,
                codtipocomprobantes = codtipocomprobantes,
                codcentrocostos = codcentrocostos,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The NCredito argument is stored in the DTO's nCredito property. The other numbers pass
        /// through unchanged.
        /// </summary>
        public async Task<string> ContabilizarDocumentosNC_ReversoAsync(int diarioFactura, int NCredito, int nuevoDiario,
            int codempresa)
        {
            return await ServiceLocator.CierreContable.ContabilizarDocumentosNC_Reverso(
                new CierreContableContabilizarNCReversoInputDto
                {
                    diarioFactura = diarioFactura,
                    nCredito = NCredito,
                    nuevoDiario = nuevoDiario,
                    codempresa = codempresa
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Cálculo del importe de depreciación para el período <paramref name="mes"/>/<paramref name="año"/>.
        /// Devuelve el mensaje resumen del resultado.
        /// </summary>
        public string CalculoDepreciacion(int mes, int año, int codempresa)
        {
            // Blocks on the same task that CalculoDepreciacionAsync awaits. GetResult rethrows the
            // original exception rather than an AggregateException.
            return CalculoDepreciacionResultadoAsync(mes, año, codempresa)
                .GetAwaiter().GetResult().Mensaje ?? "";
        }

        /// <summary>
        /// Contabiliza la depreciación. Devuelve el mensaje resumen del resultado.
        /// </summary>
        public string ContabilizarDepreciacion(int mes, int año, int ejercicio, DateTime fecha,
            string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            // Blocks on the task that ContabilizarDepreciacionAsync awaits. A null Mensaje becomes
            // an empty string here too.
            return ContabilizarDepreciacionResultadoAsync(mes, año, ejercicio, fecha, codtipocomprobantes, codcentrocostos, codempresa)
                .GetAwaiter().GetResult().Mensaje ?? "";
        }

        /// <summary>
        /// Returns the service task without awaiting it. This is the single place where the
        /// calculation DTO is built, shared by the async and blocking wrappers.
        /// </summary>
        public Task<ActivoFijoOperacionResultDto> CalculoDepreciacionResultadoAsync(int mes, int anio, int codempresa)
        {
            return ServiceLocator.CierreContable.CalculoDepreciacion(new CierreContableCalculoDepreciacionInputDto
            {
                mes = mes,
                anio = anio,
                codempresa = codempresa
            });
        }

        /// <summary>
        /// Builds the posting DTO once for both ContabilizarDepreciacionAsync and
        /// ContabilizarDepreciacion and returns the service task unawaited.
        /// </summary>
        public Task<ActivoFijoOperacionResultDto> ContabilizarDepreciacionResultadoAsync(int mes, int anio, int ejercicio, DateTime fecha,
            string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            return ServiceLocator.CierreContable.ContabilizarDepreciacion(new CierreContableContabilizarDepreciacionInputDto
            {
                mes = mes,
                anio = anio,
                ejercicio = ejercicio,
                fecha = fecha,
                codtipocomprobantes = codtipocomprobantes,
                codcentrocostos = codcentrocostos,
                codempresa = codempresa
            });
        }

        /// <summary>
        /// Contabiliza un registro puntual de arqueo identificado por <paramref name="nroorigen"/>.
        /// </summary>
        public string ContabilizarDocumentosIndividual_RegistroArqueo(long nroorigen, int mes, int año, int ejercicio,
            DateTime fecha, string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            // This blocking form calls the service directly, not through
            // ContabilizarDocumentosIndividual_RegistroArqueoAsync.
            return ServiceLocator.CierreContable.ContabilizarDocumentosIndividual_RegistroArqueo(nroorigen, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Contabiliza la revisión de un arqueo.
        /// </summary>
        public string ContabilizarDocumentosIndividual_Revision_Arqueo(long nroorigen, int codempresa)
        {
            // Waits on the same service call as
            // ContabilizarDocumentosIndividual_Revision_ArqueoAsync.
            return ServiceLocator.CierreContable.ContabilizarDocumentosIndividual_Revision_Arqueo(nroorigen, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Contabiliza un documento puntual identificado por <paramref name="origen"/>+<paramref name="nroorigen"/>.
        /// </summary>
        public string ContabilizarDocumentosIndividual(string origen, long nroorigen, int mes, int año,
            int ejercicio, DateTime fecha, string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            // Builds the same DTO, field for field, as ContabilizarDocumentosIndividualAsync, so a
            // change to one mapping has to be made in the other as well.
            return ServiceLocator.CierreContable.ContabilizarDocumentosIndividual(
                new CierreContableContabilizarDocumentosInputDto
                {
                    origen = origen,
                    nroorigen = nroorigen,
                    mes = mes,
                    anio = año,
                    ejercicio = ejercicio,
                    fecha = fecha,
                    codtipocomprobantes = codtipocomprobantes,
                    codcentrocostos = codcentrocostos,
                    codempresa = codempresa
                }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Contabiliza un cobro de cuentas por cobrar (origen "COBRCXC").
        /// </summary>
        public string ContabilizarCobroCxc(long nroorigen, int mes, int anio, int ejercicio, DateTime fecha,
            string codtipocomprobantes, string codcentrocostos, int codempresa)
        {
            // Uses the same fixed "COBRCXC" origin as the async form.
            return ServiceLocator.CierreContable.ContabilizarCobroCxc(new CierreContableContabilizarDocumentosInputDto
            {
                origen = "COBRCXC",
                nroorigen = nroorigen,
                mes = mes,
                anio = anio,
                ejercicio = ejercicio,
                fecha = fecha,
                codtipocomprobantes = codtipocomprobantes,
                codcentrocostos = codcentrocostos,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Contabiliza el reverso de una NC sobre el diario de una factura, hacia el diario <paramref name="nuevoDiario"/>.
        /// </summary>
        public string ContabilizarDocumentosNC_Reverso(int diarioFactura, int NCredito, int nuevoDiario,
            int codempresa)
        {
            // Uses the same field mapping as ContabilizarDocumentosNC_ReversoAsync, then waits for
            // the result.
            return ServiceLocator.CierreContable.ContabilizarDocumentosNC_Reverso(
                new CierreContableContabilizarNCReversoInputDto
                {
                    diarioFactura = diarioFactura,
                    nCredito = NCredito,
                    nuevoDiario = nuevoDiario,
                    codempresa = codempresa
                }).GetAwaiter().GetResult();
        }
    }
}
