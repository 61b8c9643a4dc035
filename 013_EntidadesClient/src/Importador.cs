/*
 * Forwards atomic adjustment imports to ServiceLocator.Importador, in both an awaitable form and a
 * blocking form.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Importador
    {
        public async Task<ImportarAjusteAtomicoResultDto> ImportarAjusteAtomicoAsync(ImportarAjusteAtomicoInputDto input)
        {
            return await ServiceLocator.Importador.ImportarAjusteAtomico(input).ConfigureAwait(false);
        }

        public ImportarAjusteAtomicoResultDto ImportarAjusteAtomico(ImportarAjusteAtomicoInputDto input)
        {
            // Blocks the calling thread until the import finishes, rethrowing the task's exception
            // unwrapped.
            return ServiceLocator.Importador.ImportarAjusteAtomico(input).GetAwaiter().GetResult();
        }
    }
}
