/*
 * Wraps GuardarAtomica from ServiceLocator.Cotizacion2Atomico, exposing it both as an awaitable
 * call and as a blocking call that waits on the same task.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Cotizacion2Atomico
    {
        public async Task<Cotizacion2AtomicoResultDto> GuardarAsync(Cotizacion2AtomicoInputDto input)
        {
            return await ServiceLocator.Cotizacion2Atomico.GuardarAtomica(input).ConfigureAwait(false);
        }

        public Cotizacion2AtomicoResultDto Guardar(Cotizacion2AtomicoInputDto input)
        {
            // Sync wrapper — usar GuardarAsync en codigo nuevo.
            return ServiceLocator.Cotizacion2Atomico.GuardarAtomica(input).GetAwaiter().GetResult();
        }
    }
}
