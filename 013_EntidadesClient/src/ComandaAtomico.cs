using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Facade del servicio atómico de comandas: una llamada, todo se commitea o se rollback en el server.
    /// </summary>
    public class ComandaAtomico
    {
        public async Task<ComandaAtomicoResultDto> GuardarAsync(ComandaAtomicoInputDto input)
        {
            return await ServiceLocator.ComandaAtomico.GuardarComandaAtomica(input).ConfigureAwait(false);
        }

        public ComandaAtomicoResultDto Guardar(ComandaAtomicoInputDto input)
        {
            return ServiceLocator.ComandaAtomico.GuardarComandaAtomica(input).GetAwaiter().GetResult();
        }
    }
}
