/*
 * Provides static sync and async entry points that forward to
 * ServiceLocator.RhCalculoSalarioDigno. A null employee code is passed as an empty string, and
 * each reply is converted through RhCalculoShimMapper.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class RhCalculoSalarioDigno
    {
        public const string CodAux = "SAL";

        public static async Task<RhResultadoCalculo> CalcularAsync(string codempleado, int anio, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoSalarioDigno.Calcular(codempleado ?? "", anio, codempresa).ConfigureAwait(false));

        /// <summary>
        /// This synchronous form blocks the caller until the service task completes.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoSalarioDigno.Calcular(codempleado ?? "", anio, codempresa).GetAwaiter().GetResult());
    }
}
