/*
 * Provides static sync and async entry points that forward to ServiceLocator.RhCalculoRetencionIR,
 * passing a null employee code as an empty string. Each reply is converted through
 * RhCalculoShimMapper.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class RhCalculoRetencionIR
    {
        public const double PorcIess = 9.45;

        public static async Task<RhResultadoCalculo> CalcularAsync(string codempleado, int anio, int mesActual, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoRetencionIR.Calcular(codempleado ?? "", anio, mesActual, codempresa).ConfigureAwait(false));

        /// <summary>
        /// This synchronous form blocks the calling thread until the remote calculation returns.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, int mesActual, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoRetencionIR.Calcular(codempleado ?? "", anio, mesActual, codempresa).GetAwaiter().GetResult());
    }
}
