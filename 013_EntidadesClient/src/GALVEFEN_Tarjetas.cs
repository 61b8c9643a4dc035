/*
 * Holds the values of one record in public properties and forwards them to
 * ServiceLocator.GALVEFEN_Tarjetas to add, save or clear its detail. Callers set the properties
 * first and then call an operation. Each call copies the current values into a new DTO at that
 * moment. Each operation has two forms: an async one that does not resume on the captured context,
 * and a blocking one that waits with GetAwaiter().GetResult(), so failures surface as the original
 * exception.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class GALVEFEN_Tarjetas
    {
        public async Task AgregarAsync()
        {
            // Builds inline the same ten-field DTO that ToAgregarDto produces. A field added to
            // the DTO must be copied here, in Agregar and in ToAgregarDto.
            await ServiceLocator.GALVEFEN_Tarjetas.Agregar(new GALVEFEN_TarjetasAgregarDto
            {
                idCliente = idCliente,
                tipoComprobante = tipoComprobante,
                retencion = retencion,
                valorRetIva = valorRetIva,
                valorRetRenta = valorRetRenta,
                codempresa = codempresa,
                coddepositotarj = coddepositotarj,
                codfactura = codfactura,
                codcobro = codcobro,
                registro = registro
            }).ConfigureAwait(false);
        }

        public double valorRetIva { get; set; }
        public double valorRetRenta { get; set; }
        public int codempresa { get; set; }
        public int coddepositotarj { get; set; }
        public int codfactura { get; set; }
        public int codcobro { get; set; }
        /// <summary>
        /// These three strings start empty rather than null, so a DTO built before they are set
        /// carries "" for each.
        /// </summary>
        public string idCliente { get; set; } = "";
        public string tipoComprobante { get; set; } = "";
        public string retencion { get; set; } = "";
        public int registro { get; set; }

        public GALVEFEN_Tarjetas() { }

        /// <summary>
        /// Blocks the calling thread until the add finishes. A failure is rethrown as the original
        /// exception, not wrapped in an AggregateException.
        /// </summary>
        public void Agregar()
            => ServiceLocator.GALVEFEN_Tarjetas.Agregar(new GALVEFEN_TarjetasAgregarDto
            {
                idCliente = idCliente,
                tipoComprobante = tipoComprobante,
                retencion = retencion,
                valorRetIva = valorRetIva,
                valorRetRenta = valorRetRenta,
                codempresa = codempresa,
                coddepositotarj = coddepositotarj,
                codfactura = codfactura,
                codcobro = codcobro,
                registro = registro
            }).GetAwaiter().GetResult();

        public void Guardar()
            => ServiceLocator.GALVEFEN_Tarjetas.Guardar(ToAgregarDto()).GetAwaiter().GetResult();

        public async Task GuardarAsync()
            => await ServiceLocator.GALVEFEN_Tarjetas.Guardar(ToAgregarDto()).ConfigureAwait(false);

        public void LimpiarDetalle()
            => ServiceLocator.GALVEFEN_Tarjetas.LimpiarDetalle(ToDetalleDto()).GetAwaiter().GetResult();

        public async Task LimpiarDetalleAsync()
            => await ServiceLocator.GALVEFEN_Tarjetas.LimpiarDetalle(ToDetalleDto()).ConfigureAwait(false);

        private GALVEFEN_TarjetasAgregarDto ToAgregarDto() => new GALVEFEN_TarjetasAgregarDto
        {
            idCliente = idCliente,
            tipoComprobante = tipoComprobante,
            retencion = retencion,
            valorRetIva = valorRetIva,
            valorRetRenta = valorRetRenta,
            codempresa = codempresa,
            coddepositotarj = coddepositotarj,
            codfactura = codfactura,
            codcobro = codcobro,
            registro = registro,
        };

        /// <summary>
        /// Only codempresa, codcobro and registro are sent for LimpiarDetalle and the other
        /// properties are ignored, so those three must be set before the call.
        /// </summary>
        private GALVEFEN_TarjetasDetalleDto ToDetalleDto() => new GALVEFEN_TarjetasDetalleDto
        {
            codempresa = codempresa,
            codcobro = codcobro,
            registro = registro,
        };
    }
}
