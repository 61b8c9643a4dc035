/*
 * Splits a balance into 1 to 8 monthly installments, and checks installment lists against a
 * balance. Construir works in whole cents and gives the leftover cents to the last installments.
 * It dates the installments a month apart, starting plazo days after the purchase date. It then
 * runs Validar on its own output, so both paths share one set of rules.
 */
using System;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // ══════════════════════════════════════════════════════════════════════════
    // Calculadora del cronograma de cuotas V3.
    // ══════════════════════════════════════════════════════════════════════════
    public static class PlanCxPCronogramaV3
    {
        public static List<PlanCxPCuotaV3Dto> Construir(
            decimal saldo, int numeroCuotas, DateTime fechaCompra, int plazo)
        {
            if (saldo <= 0m) throw new InvalidOperationException("El saldo a planificar debe ser mayor a cero.");
            if (numeroCuotas < 1 || numeroCuotas > 8) throw new InvalidOperationException("El número de cuotas debe estar entre 1 y 8.");
            if (plazo < 0) throw new InvalidOperationException("El plazo no puede ser negativo.");
            // The balance is rounded to cents before the split, so 100.005 becomes 100.01, and the
            // installments add up to the rounded figure that Validar compares against.
            saldo = decimal.Round(saldo, 2, MidpointRounding.AwayFromZero);
            // decimal.ToInt32 throws OverflowException for a balance above int.MaxValue cents.
            int totalCentavos = decimal.ToInt32(decimal.Round(saldo * 100m, 0, MidpointRounding.AwayFromZero));
            if (totalCentavos < numeroCuotas) throw new InvalidOperationException("El saldo es demasiado pequeño para generar todas las cuotas.");

            // Example: 100.00 in 3 installments is 10000 cents, base 3333 and residuo 1; only i =
            // 3 satisfies i > 3 - 1, giving 33.33, 33.33 and 33.34.
            int baseCentavos = totalCentavos / numeroCuotas;
            int residuo = totalCentavos % numeroCuotas;
            DateTime inicio = fechaCompra.Date.AddDays(plazo);
            var resultado = new List<PlanCxPCuotaV3Dto>();
            for (int i = 1; i <= numeroCuotas; i++)
            {
                int centavos = baseCentavos + (residuo > 0 && i > numeroCuotas - residuo ? 1 : 0);
                decimal monto = centavos / 100m;
                // Months are added to the fixed start rather than chained. A start on day 31 lands
                // on the last day of any shorter month, and later months return to day 31 where it
                // exists.
                DateTime fecha = inicio.AddMonths(i - 1);
                resultado.Add(new PlanCxPCuotaV3Dto
                {
                    Numero = i,
                    Fecha = fecha,
                    FechaOriginal = fecha,
                    Cuota = monto,
                    Saldo = monto,
                    Comentario = "",
                    ComentarioOriginal = "",
                    Pagada = false
                });
            }
            Validar(saldo, numeroCuotas, resultado);
            return resultado;
        }

        public static void Validar(decimal saldo, int numeroCuotas, IList<PlanCxPCuotaV3Dto> cuotas)
        {
            if (cuotas == null || cuotas.Count != numeroCuotas)
                throw new InvalidOperationException("La cantidad de detalles no coincide con el número de cuotas.");
            decimal acumulado = 0m;
            DateTime? fechaAnterior = null;
            var numeros = new HashSet<int>();
            foreach (var c in cuotas)
            {
                // Numbers must be 1 to 8 and distinct, but need not be contiguous or match their
                // position in the list.
                if (c == null || c.Numero < 1 || c.Numero > 8 || !numeros.Add(c.Numero))
                    throw new InvalidOperationException("La numeración de cuotas es inválida o está duplicada.");
                if (c.Cuota <= 0m || c.Saldo <= 0m)
                    throw new InvalidOperationException("Todas las cuotas deben ser mayores a cero.");
                if (c.Fecha == DateTime.MinValue)
                    throw new InvalidOperationException("Todas las cuotas requieren una fecha.");
                // Dates compare by day and may repeat; only a day earlier than the previous one
                // fails.
                if (fechaAnterior.HasValue && c.Fecha.Date < fechaAnterior.Value.Date)
                    throw new InvalidOperationException("Las fechas de las cuotas deben estar ordenadas.");
                acumulado += decimal.Round(c.Cuota, 2, MidpointRounding.AwayFromZero);
                fechaAnterior = c.Fecha.Date;
            }
            if (decimal.Round(acumulado, 2, MidpointRounding.AwayFromZero) !=
                decimal.Round(saldo, 2, MidpointRounding.AwayFromZero))
                throw new InvalidOperationException("La suma de las cuotas no coincide con el saldo planificado.");
        }
    }
}
