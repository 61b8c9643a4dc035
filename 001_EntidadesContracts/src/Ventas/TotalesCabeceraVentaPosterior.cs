/*
 * Builds the per-tax header totals of a sale from per-line amounts. Each line first becomes a
 * TotalesCabeceraVentaLinea, either from a VentaLineaCalculo result or from double inputs rounded
 * to six decimals and sent through the same calculation. TotalesCabeceraVenta keeps unrounded
 * running sums per tax code and inclusion mode, plus the exempt base and Ice. Agregar and Quitar
 * are exact inverses, so a caller can swap a line in and out and read Resultado at any point.
 * Resultado rounds each group to cents before deriving its tax and adding everything into the
 * final total.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Ventas
{
    /// <summary>Datos de una línea exactamente como se registrarán al guardar la factura.</summary>
    public sealed class TotalesCabeceraVentaLinea
    {
        public string Codimp { get; set; } = "";
        public decimal Tasa { get; set; }
        public decimal Base { get; set; }
        public decimal TotalConIva { get; set; }
        public bool PrecioIncluyeIva { get; set; }
        public bool Exento { get; set; }
        public decimal Ice { get; set; }

        public static TotalesCabeceraVentaLinea DesdeCalculo(
            VentaLineaCalculoResultado calculo,
            string codimp,
            decimal tasa,
            bool masIva)
        {
            return new TotalesCabeceraVentaLinea
            {
                Codimp = codimp ?? "",
                Tasa = tasa,
                Base = calculo.Subtotal,
                TotalConIva = calculo.TotalLinea,
                PrecioIncluyeIva = !masIva,
                Exento = calculo.Exento,
                Ice = calculo.Ice
            };
        }

        /// <summary>
        /// Construye la línea a partir de valores de escritorio convertidos a decimal con 6 decimales.
        /// </summary>
        public static TotalesCabeceraVentaLinea DesdeEscritorio(
            double cantidad,
            double precio,
            double porcentajeDescuento,
            string codimp,
            double tasa,
            bool masIva,
            double ice)
        {
            decimal can = ADecimal(cantidad, 6);
            decimal pre = ADecimal(precio, 6);
            decimal porc = ADecimal(porcentajeDescuento, 6);
            decimal tas = ADecimal(tasa, 6);
            decimal icev = ADecimal(ice, 6);

            // Una línea sin cantidad positiva no suma importes a las cabeceras.
            if (can <= 0m)
            {
                // Exento still follows code "0", so the empty line is classified like computed
                // ones while its amounts stay zero.
                return new TotalesCabeceraVentaLinea
                {
                    Codimp = codimp ?? "",
                    Tasa = tas,
                    PrecioIncluyeIva = !masIva,
                    Exento = string.Equals(codimp, "0", StringComparison.OrdinalIgnoreCase)
                };
            }

            return DesdeCalculo(VentaLineaCalculo.Calcular(can, pre, porc, codimp ?? "", tas, masIva, icev), codimp, tas, masIva);
        }

        private static decimal ADecimal(double valor, int decimales)
        {
            // Casts to decimal, then rounds half away from zero to the requested number of places.
            return Math.Round((decimal)valor, decimales, MidpointRounding.AwayFromZero);
        }
    }

    public sealed class TotalesCabeceraVentaResultado
    {
        public decimal TarifaIva { get; set; }
        public decimal Impuesto { get; set; }
        public decimal TarifaIva5 { get; set; }
        public decimal Impuesto5 { get; set; }
        public decimal Exento { get; set; }
        public decimal Ice { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>Calcula las cabeceras posteriores acumulando por grupo de impuesto con redondeo a 2 decimales.</summary>
    public sealed class TotalesCabeceraVenta
    {
        /// <summary>
        /// Lines with this code go to TarifaIva5 and Impuesto5; every other code, including empty,
        /// goes to TarifaIva and Impuesto.
        /// </summary>
        public const string CodigoTarifa5 = "5";

        /// <summary>
        /// Keyed by the trimmed code plus "|C" (tax-included price with a non-zero rate) or "|S";
        /// the code is compared ignoring case.
        /// </summary>
        private readonly Dictionary<string, Grupo> _grupos = new Dictionary<string, Grupo>(StringComparer.OrdinalIgnoreCase);
        private decimal _exento;
        private decimal _ice;

        public static TotalesCabeceraVentaResultado Calcular(IEnumerable<TotalesCabeceraVentaLinea> lineas)
        {
            var acumulador = new TotalesCabeceraVenta();
            if (lineas != null)
                foreach (TotalesCabeceraVentaLinea linea in lineas) acumulador.Agregar(linea);
            return acumulador.Resultado();
        }

        /// <summary>
        /// Unrounded sums for one key; Tasa comes from the line that created the group, and later
        /// lines do not change it.
        /// </summary>
        private sealed class Grupo
        {
            public string Codimp;
            public bool Incluye;
            public decimal Tasa;
            public decimal Base;
            public decimal Total;
            public decimal Ice;
        }

        public void Agregar(TotalesCabeceraVentaLinea linea) { Mover(linea, 1m); }
        /// <summary>
        /// Subtracts exactly what Agregar added, so removing a previously added entry restores the
        /// sums. A group emptied this way stays in the dictionary with zero sums and adds nothing
        /// to Resultado.
        /// </summary>
        public void Quitar(TotalesCabeceraVentaLinea linea) { Mover(linea, -1m); }

        private void Mover(TotalesCabeceraVentaLinea linea, decimal signo)
        {
            if (linea == null) return;

            _ice += signo * linea.Ice;
            // Exempt lines add only their base to _exento, their Ice having been added above, and
            // never create a group.
            if (linea.Exento)
            {
                _exento += signo * linea.Base;
                return;
            }

            string codimp = (linea.Codimp ?? "").Trim();
            // A tax-included price with a zero rate is treated as tax-excluded, so it shares the
            // "|S" group for that code.
            bool incluye = linea.PrecioIncluyeIva && linea.Tasa != 0m;
            string llave = codimp + (incluye ? "|C" : "|S");
            Grupo g;
            if (!_grupos.TryGetValue(llave, out g)) _grupos[llave] = g = new Grupo { Codimp = codimp, Incluye = incluye, Tasa = linea.Tasa };
            g.Base += signo * linea.Base;
            g.Total += signo * linea.TotalConIva;
            g.Ice += signo * linea.Ice;
        }

        public TotalesCabeceraVentaResultado Resultado()
        {
            var r = new TotalesCabeceraVentaResultado { Exento = Round(_exento), Ice = Round(_ice) };
            foreach (Grupo g in _grupos.Values)
            {
                // Tax comes from group sums rounded once, not per line. Tax-included groups take
                // rounded total minus base minus Ice (11.50 − 10.00 − 0 = 1.50); the others take
                // base × rate (10.00 × 0.15 = 1.50).
                decimal baseGrupo = Round(g.Base);
                decimal impuesto = g.Incluye
                    ? Round(g.Total) - baseGrupo - Round(g.Ice)
                    : Round(baseGrupo * g.Tasa);
                if (g.Codimp == CodigoTarifa5)
                {
                    r.TarifaIva5 += baseGrupo;
                    r.Impuesto5 += impuesto;
                }
                else
                {
                    r.TarifaIva += baseGrupo;
                    r.Impuesto += impuesto;
                }
            }
            // Total adds parts that are each already rounded, so it never has more than two
            // decimals.
            r.Total = r.TarifaIva + r.TarifaIva5 + r.Exento + r.Impuesto + r.Impuesto5 + r.Ice;
            return r;
        }

        private static decimal Round(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }
    }
}
