/*
 * Provides static sync and async entry points that forward to
 * ServiceLocator.RhCalculoFondoReserva. Null employee code and modo are replaced with empty
 * strings, and each reply is converted through RhCalculoShimMapper.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class RhCalculoFondoReserva
    {
        public const string CodAux = "FRE";

        public static async Task<RhResultadoCalculo> CalcularAsync(string codempleado, int anio, int mes, string modo, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoFondoReserva.Calcular(codempleado ?? "", anio, mes, modo ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// This synchronous form waits on the service task and blocks the caller until it finishes.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, int mes, string modo, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoFondoReserva.Calcular(codempleado ?? "", anio, mes, modo ?? "", codempresa).GetAwaiter().GetResult());
    }
}
