/*
 * Provides static sync and async entry points that forward to ServiceLocator.RhCalculoFiniquito.
 * Null employee code, motivo and region are replaced with empty strings, and each reply is
 * converted through RhCalculoShimMapper.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class RhCalculoFiniquito
    {
        public const string CodAux = "FIN";

        public static async Task<RhResultadoCalculo> CalcularAsync(
            string codempleado, DateTime fechaSalida, string motivo, string region, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoFiniquito.Calcular(codempleado ?? "", fechaSalida, motivo ?? "", region ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// This synchronous form blocks the calling thread until the remote call completes.
        /// </summary>
        public static RhResultadoCalculo Calcular(
            string codempleado, DateTime fechaSalida, string motivo, string region, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoFiniquito.Calcular(codempleado ?? "", fechaSalida, motivo ?? "", region ?? "", codempresa).GetAwaiter().GetResult());
    }
}
