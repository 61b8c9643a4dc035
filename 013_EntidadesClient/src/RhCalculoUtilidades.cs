/*
 * Provides static sync and async entry points that forward to ServiceLocator.RhCalculoUtilidades.
 * The utility total is passed through unchanged, and each reply is converted through
 * RhCalculoShimMapper.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class RhCalculoUtilidades
    {
        public const string CodAux = "UTI";

        public static async Task<RhResultadoCalculo> CalcularAsync(string codempleado, int anio, double totalUtilidad, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoUtilidades.Calcular(codempleado ?? "", anio, totalUtilidad, codempresa).ConfigureAwait(false));

        /// <summary>
        /// This synchronous form blocks the calling thread until the remote call finishes, and a
        /// null employee code is sent as empty text.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, double totalUtilidad, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoUtilidades.Calcular(codempleado ?? "", anio, totalUtilidad, codempresa).GetAwaiter().GetResult());
    }
}
