/*
 * Provides static sync and async entry points that forward to
 * ServiceLocator.RhCalculoDecimoTercero. Null text arguments are passed on as empty strings, and
 * each reply is converted through RhCalculoShimMapper.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class RhCalculoDecimoTercero
    {
        public const string CodAux = "DT3";

        public static async Task<RhResultadoCalculo> CalcularAsync(string codempleado, int anio, string forma, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoDecimoTercero.Calcular(codempleado ?? "", anio, forma ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// This form waits synchronously on the service task, which blocks the caller until the
        /// request ends.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, string forma, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoDecimoTercero.Calcular(codempleado ?? "", anio, forma ?? "", codempresa).GetAwaiter().GetResult());
    }
}
