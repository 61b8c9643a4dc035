/*
 * Holds one installment of a payment plan as mutable properties, loads it through
 * ServiceLocator.PlanCxPdetalle.Top1 and saves it through that service's Agregar. Loading is
 * offered as a blocking constructor and as an async factory with identical mapping, and saving as
 * async and blocking forms that send the same DTO.
 */
using System;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Cuota de plan de pagos leida y guardada a traves de la API.
    public class PlanCxPdetalle
    {
        public string tipo { get; set; } = "";
        public int codcompra { get; set; }
        public int nCuota { get; set; }
        public double cuota { get; set; }
        /// <summary>
        /// This fixed 1901 default is kept when nothing is loaded or the service returns no date.
        /// </summary>
        public DateTime fecha { get; set; } = new DateTime(1901, 1, 1);
        public int pago { get; set; }
        public int pagoDet { get; set; }
        public int pagoFor { get; set; }
        public int pago2 { get; set; }
        public int pagoDet2 { get; set; }
        public int pagoFor2 { get; set; }
        public int pago3 { get; set; }
        public int pagoDet3 { get; set; }
        public int pagoFor3 { get; set; }
        public double saldo { get; set; }
        public string comentario { get; set; } = "";
        public int codempresa { get; set; }

        public PlanCxPdetalle() { }

        /// <summary>
        /// Blocks on the async call with GetAwaiter().GetResult(), so exceptions surface here
        /// unwrapped rather than as AggregateException.
        /// </summary>
        public PlanCxPdetalle(string tipoArg, int codcompraArg, int nCuotaArg, int codempresaArg)
        {
            var dto = ServiceLocator.PlanCxPdetalle.Top1(tipoArg, codcompraArg, nCuotaArg, codempresaArg).GetAwaiter().GetResult();
            // A null DTO, or one with an empty tipo as Top1 returns for an empty body, leaves
            // every property at its default, so an empty tipo marks an installment that was not
            // found.
            if (dto != null && !string.IsNullOrEmpty(dto.tipo))
            {
                // The key fields come from the arguments, not from the DTO.
                tipo = tipoArg;
                codcompra = codcompraArg;
                nCuota = nCuotaArg;
                cuota = dto.cuota;
                // Read with DateTime.Parse, which uses the current culture; an empty string maps
                // to the 1901 default.
                fecha = string.IsNullOrEmpty(dto.fecha) ? new DateTime(1901, 1, 1) : DateTime.Parse(dto.fecha);
                pago = dto.pago;
                pagoDet = dto.pagoDet;
                pagoFor = dto.pagoFor;
                pago2 = dto.pago2;
                pagoDet2 = dto.pagoDet2;
                pagoFor2 = dto.pagoFor2;
                pago3 = dto.pago3;
                pagoDet3 = dto.pagoDet3;
                pagoFor3 = dto.pagoFor3;
                saldo = dto.saldo;
                comentario = dto.comentario ?? "";
                codempresa = codempresaArg;
            }
        }

        /// <summary>
        /// Async counterpart of the loading constructor; the instance is returned even when nothing
        /// was found, holding default values.
        /// </summary>
        public static async System.Threading.Tasks.Task<PlanCxPdetalle> CreateAsync(string tipoArg, int codcompraArg, int nCuotaArg, int codempresaArg)
        {
            var instance = new PlanCxPdetalle();
            await instance.InitializeFromApiAsync1(tipoArg, codcompraArg, nCuotaArg, codempresaArg).ConfigureAwait(false);
            return instance;
        }

        private async System.Threading.Tasks.Task InitializeFromApiAsync1(string tipoArg, int codcompraArg, int nCuotaArg, int codempresaArg)
        {
            var dto = await ServiceLocator.PlanCxPdetalle.Top1(tipoArg, codcompraArg, nCuotaArg, codempresaArg).ConfigureAwait(false);
            if (dto != null && !string.IsNullOrEmpty(dto.tipo))
            {
                tipo = tipoArg;
                codcompra = codcompraArg;
                nCuota = nCuotaArg;
                cuota = dto.cuota;
                fecha = string.IsNullOrEmpty(dto.fecha) ? new DateTime(1901, 1, 1) : DateTime.Parse(dto.fecha);
                pago = dto.pago;
                pagoDet = dto.pagoDet;
                pagoFor = dto.pagoFor;
                pago2 = dto.pago2;
                pagoDet2 = dto.pagoDet2;
                pagoFor2 = dto.pagoFor2;
                pago3 = dto.pago3;
                pagoDet3 = dto.pagoDet3;
                pagoFor3 = dto.pagoFor3;
                saldo = dto.saldo;
                comentario = dto.comentario ?? "";
                codempresa = codempresaArg;
            }
        }

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            // Only the listed fields are sent, so pago, pagoDet, pagoFor and their 2 and 3
            // variants are not saved; the date goes as eight digits of year, month and day in
            // invariant culture.
            await ServiceLocator.PlanCxPdetalle.Agregar(new PlanCxPdetalleDto
            {
                tipo = tipo,
                codcompra = codcompra,
                nCuota = nCuota,
                cuota = cuota,
                fecha = fecha.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                saldo = saldo,
                codempresa = codempresa,
                comentario = comentario
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking version of AgregarAsync that sends the same DTO.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.PlanCxPdetalle.Agregar(new PlanCxPdetalleDto
            {
                tipo = tipo,
                codcompra = codcompra,
                nCuota = nCuota,
                cuota = cuota,
                fecha = fecha.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                saldo = saldo,
                codempresa = codempresa,
                comentario = comentario
            }).GetAwaiter().GetResult();
        }
    }
}
