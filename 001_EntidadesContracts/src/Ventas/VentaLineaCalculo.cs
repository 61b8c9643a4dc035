/*
 * Computes the amounts of one sale line from quantity, unit price, discount percentage, tax code,
 * rate and Ice, returning them as an immutable result. With masIva the price excludes tax:
 * discount and subtotal are rounded to cents, the line total equals that subtotal, and IVA is
 * reported separately. Otherwise the price includes tax and Ice, so a unit base is backed out
 * first and the line total rebuilds tax on top of it. Code "0" marks an exempt line.
 */
using System;

namespace Entidades.Contracts.Ventas
{
    /// <summary>
    /// Resultado del cálculo de una línea de venta.
    /// </summary>
    public sealed class VentaLineaCalculoResultado
    {
        public VentaLineaCalculoResultado(
            decimal subtotal,
            decimal totalLinea,
            decimal baseSinDescuento,
            decimal descuento,
            decimal iva,
            decimal ice,
            bool exento)
        {
            Subtotal = subtotal;
            TotalLinea = totalLinea;
            BaseSinDescuento = baseSinDescuento;
            Descuento = descuento;
            Iva = iva;
            Ice = ice;
            Exento = exento;
        }

        public decimal Subtotal { get; }
        public decimal TotalLinea { get; }
        public decimal BaseSinDescuento { get; }
        public decimal Descuento { get; }
        public decimal Iva { get; }
        public decimal Ice { get; }
        public bool Exento { get; }
    }

    /// <summary>
    /// Fórmula POS de una línea en decimal, usada también por el redondeo de facturas.
    /// </summary>
    public static class VentaLineaCalculo
    {
        public static VentaLineaCalculoResultado Calcular(
            decimal cantidad,
            decimal precio,
            decimal porcentajeDescuento,
            string codimp,
            decimal tasa,
            bool masIva,
            decimal ice)
        {
            // The comparison ignores case, and any code other than "0" is taxed at tasa.
            bool exento = string.Equals(codimp, "0", StringComparison.OrdinalIgnoreCase);
            decimal factorDescuento = porcentajeDescuento / 100m;
            decimal precioBase;
            decimal descuento;
            decimal subtotal;
            decimal totalLinea;
            decimal baseSinDescuento;
            decimal iva;

            if (masIva)
            {
                // Example: price 1, quantity 3, discount 10 gives 3.00 − 0.30 = 2.70 as both
                // subtotal and total; IVA at 0.15 is 0.405 and is left unrounded.
                precioBase = precio;
                decimal sinDescuento = precioBase * cantidad;
                descuento = Round(sinDescuento * factorDescuento, 2);
                subtotal = Round(sinDescuento - descuento, 2);
                totalLinea = subtotal;
                baseSinDescuento = Round(sinDescuento, 2);

                iva = exento ? 0m : subtotal * (tasa + 1m) - subtotal;
            }
            else
            {
                // Divides by cantidad, so this branch needs a non-zero quantity; RedondeoVenta and
                // DesdeEscritorio only pass positive ones. Price 1.15 at rate 0.15 with no Ice
                // gives a base of 1.0000000.
                precioBase = exento
                    ? precio - ice / cantidad
                    : precio / (tasa + 1m) - ice / cantidad;
                precioBase = Round(precioBase, 7);

                decimal sinDescuento = precioBase * cantidad;
                descuento = Round(sinDescuento * factorDescuento, 2);
                // Unlike the cent rounding of the other branch, the subtotal keeps seven decimals
                // here.
                subtotal = Round(sinDescuento - descuento, 7);
                baseSinDescuento = Round(precioBase * cantidad, 2);

                if (exento)
                {
                    totalLinea = subtotal;
                    iva = 0m;
                }
                else
                {
                    // Continuing the example with quantity 2: (2 + 0) × 1.15 gives a total of
                    // 2.3000 and IVA of 0.30.
                    totalLinea = Round((subtotal + ice) * (tasa + 1m), 4);
                    iva = ((subtotal + ice) * (tasa + 1m)) - (subtotal + ice);
                    if (ice > 0m)
                    {
                        // When Ice is present, the reported base before discount is the unit base,
                        // later rounded to cents, not base × quantity.
                        baseSinDescuento = precioBase;
                    }
                }
            }

            // Only TotalLinea and BaseSinDescuento are rounded again here; Iva stays unrounded.
            return new VentaLineaCalculoResultado(
                subtotal,
                Round(totalLinea, 4),
                Round(baseSinDescuento, 2),
                descuento,
                iva,
                ice,
                exento);
        }

        private static decimal Round(decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
    }
}
