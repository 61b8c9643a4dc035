/*
 * Provides static sync and async entry points that forward to the service in ServiceLocator and
 * convert its DTO into an RhResultadoCalculo. RhCalculoShimMapper performs that conversion for
 * every calculation shim.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>Shim de compatibilidad: delega en la API vía <see cref="ServiceLocator.RhCalculoDecimoCuarto"/>.</summary>
    public static class RhCalculoDecimoCuarto
    {
        public const string CodAux = "DT4";

        public static async Task<RhResultadoCalculo> CalcularAsync(string codempleado, int anio, string region, int codempresa) =>
            RhCalculoShimMapper.Map(await ServiceLocator.RhCalculoDecimoCuarto.Calcular(codempleado ?? "", anio, region ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// This form blocks the calling thread until the remote call finishes.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, string region, int codempresa) =>
            RhCalculoShimMapper.Map(ServiceLocator.RhCalculoDecimoCuarto.Calcular(codempleado ?? "", anio, region ?? "", codempresa).GetAwaiter().GetResult());
    }

    internal static class RhCalculoShimMapper
    {
        internal static RhResultadoCalculo Map(RhResultadoCalculoDto dto)
        {
            // A null dto, or any missing field, falls back to false, empty text or zero, so a
            // result object is still built.
            var r = new RhResultadoCalculo
            {
                EsValido = dto?.EsValido ?? false,
                Mensaje = dto?.Mensaje ?? "",
                Valor = dto?.Valor ?? 0d,
                Concepto = dto?.Concepto ?? ""
            };
            // Breakdown lines are passed to Agregar in their original order, and a null label
            // becomes empty text.
            if (dto?.Desglose != null)
                foreach (var l in dto.Desglose) r.Agregar(l.Etiqueta ?? "", l.Valor);
            return r;
        }
    }
}
