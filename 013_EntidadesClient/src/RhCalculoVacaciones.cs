/*
 * Provides static sync and async entry points that forward to ServiceLocator.RhCalculoVacaciones.
 * A null employee code is passed as an empty string, and each reply is converted through
 * RhCalculoShimMapper.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class RhCalculoVacaciones
    {
        public const string CodAux = "VAC";

        public static async Task<RhResultadoCalculo> CalcularAsync(string codempleado, DateTime fechaCorte, int diasATomar, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoVacaciones.Calcular(codempleado ?? "", fechaCorte, diasATomar, codempresa).ConfigureAwait(false));

        /// <summary>
        /// This synchronous form waits on the service task, which blocks the caller until the
        /// request ends.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, DateTime fechaCorte, int diasATomar, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoVacaciones.Calcular(codempleado ?? "", fechaCorte, diasATomar, codempresa).GetAwaiter().GetResult());
    }
}
