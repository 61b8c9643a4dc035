/*
 * Wraps the ServiceLocator.DevolucionFactura lookup of an invoice code from a return code and
 * company code, in an awaitable and a blocking form.
 */
using System;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DevolucionFacturaAux
    {
        public async Task<int> ObtenerCodFacturaPorDevolucionAsync(int coddevolucionfactura, int codempresa)
        {
            return await ServiceLocator.DevolucionFactura
                .ObtenerCodFacturaPorDevolucion(coddevolucionfactura, codempresa)
                .ConfigureAwait(false);
        }

        // compatibilidad con código sincrónico existente (opcional)
        public int ObtenerCodFacturaPorDevolucion(int coddevolucionfactura, int codempresa)
        {
            // Blocks until the task finishes; GetResult rethrows the task's original exception
            // rather than an AggregateException.
            return ServiceLocator.DevolucionFactura
                .ObtenerCodFacturaPorDevolucion(coddevolucionfactura, codempresa)
                .GetAwaiter()
                .GetResult();
        }
    }
}
