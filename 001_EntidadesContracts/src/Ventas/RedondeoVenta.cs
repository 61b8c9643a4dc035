/*
 * Raises a sale total to the next multiple of five cents by nudging unit prices upward, measuring
 * every attempt with the same header accumulator (TotalesCabeceraVenta) and line formula
 * (VentaLineaCalculo) that produce the stored totals. Calcular builds one header entry per valid
 * line, reads the starting total, and stops early for fewer than three valid lines or a total
 * already on a five-cent step. Otherwise it spreads the missing cents over the best-ranked
 * candidate lines, searches each one's first sufficient price, and corrects the last one in 0.0001
 * steps if per-group rounding misses the target. If that fails, it falls back to raising a single
 * line. The result reports the reason, the route and each changed price.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Entidades.Contracts.Ventas
{
    public sealed class RedondeoVentaLinea
    {
        public decimal Cantidad { get; set; }
        public decimal Precio { get; set; }
        public decimal PorcDescuento { get; set; }
        public string Codimp { get; set; } = "";
        public decimal Tasa { get; set; }
        public decimal Ice { get; set; }

        /// <summary>
        /// Indica si la línea puede recibir el ajuste de precio del redondeo.
        /// </summary>
        public bool Elegible { get; set; } = true;
    }

    public sealed class RedondeoVentaAjuste
    {
        public int Indice { get; set; }
        public decimal PrecioOriginal { get; set; }
        public decimal PrecioNuevo { get; set; }
        public decimal Centavos { get; set; }
    }

    public sealed class RedondeoVentaResultado
    {
        public decimal TotalOriginal { get; set; }
        public decimal TotalRedondeado { get; set; }
        /// <summary>
        /// Defaults to SIN_NECESIDAD; Calcular may set MENOS_DE_3, SIN_CANDIDATO or APLICADO, and
        /// only APLICADO makes Aplicado true.
        /// </summary>
        public string Motivo { get; set; } = "SIN_NECESIDAD";
        /// <summary>0 = ruta normal, 1 = ajuste fino por límite, 2 = línea muy grande respaldada.</summary>
        public int Via { get; set; }
        public List<RedondeoVentaAjuste> Ajustes { get; set; } = new List<RedondeoVentaAjuste>();

        public bool Aplicado { get { return Motivo == "APLICADO"; } }
        /// <summary>
        /// Zero whenever nothing was applied, because Calcular sets both totals to the same
        /// starting value.
        /// </summary>
        public decimal Incremento { get { return TotalRedondeado - TotalOriginal; } }
    }

    public static class RedondeoVenta
    {
        /// <summary>
        /// Price resolution used by every search: four decimal places.
        /// </summary>
        private static readonly decimal Paso = 0.0001m;
        /// <summary>
        /// Largest rise over the original total that the single-line fallback accepts: 9 cents.
        /// </summary>
        private static readonly decimal PicoMaximo = 0.09m;
        private const int PasosCorreccion = 2000;
        private const long LimiteBusqueda = 5000000L;
        /// <summary>
        /// Reparto[k] holds the cent weights for k missing cents and adds up to k; four cents put
        /// two on the top-ranked line.
        /// </summary>
        private static readonly int[][] Reparto =
        {
            new int[0],
            new[] { 1 },
            new[] { 1, 1 },
            new[] { 1, 1, 1 },
            new[] { 2, 1, 1 }
        };

        public static bool EsMultiploDe5Centavos(decimal total)
        {
            // Rounds to cents first, so 12.345 becomes 12.35, i.e. 1235 cents with remainder 0,
            // giving true; 12.37 gives 1237, remainder 2, giving false.
            decimal centavos = Math.Round(total, 2, MidpointRounding.AwayFromZero) * 100m;
            return decimal.Remainder(centavos, 5m) == 0m;
        }

        /// <summary>
        /// Gives the same figure as Calcular's starting total: invalid lines are skipped and a null
        /// list yields zero.
        /// </summary>
        public static decimal Total(IList<RedondeoVentaLinea> lineas, bool masIva)
        {
            var acumulador = new TotalesCabeceraVenta();
            if (lineas == null) return 0m;
            foreach (RedondeoVentaLinea l in lineas)
            {
                if (!EsValida(l)) continue;
                acumulador.Agregar(Cabecera(l, l.Precio, masIva));
            }
            return acumulador.Resultado().Total;
        }

        public static RedondeoVentaResultado Calcular(IList<RedondeoVentaLinea> lineas, bool masIva)
        {
            var resultado = new RedondeoVentaResultado();
            lineas = lineas ?? new List<RedondeoVentaLinea>();
            var validas = new List<int>();
            // Indexes keep their positions in the caller's list, so Ajustes.Indice points back
            // into it. cabeceras is sized to the full list and stays null for invalid lines.
            for (int i = 0; i < lineas.Count; i++) if (EsValida(lineas[i])) validas.Add(i);

            var cabeceras = new TotalesCabeceraVentaLinea[lineas.Count];
            var acumulador = new TotalesCabeceraVenta();
            foreach (int i in validas)
            {
                cabeceras[i] = Cabecera(lineas[i], lineas[i].Precio, masIva);
                acumulador.Agregar(cabeceras[i]);
            }
            decimal t0 = acumulador.Resultado().Total;

            resultado.TotalOriginal = t0;
            resultado.TotalRedondeado = t0;
            // Fewer than three valid lines are never adjusted.
            if (validas.Count < 3) { resultado.Motivo = "MENOS_DE_3"; return resultado; }
            if (EsMultiploDe5Centavos(t0)) { resultado.Motivo = "SIN_NECESIDAD"; return resultado; }

            // t0 is a sum of cent-rounded parts, so t0*100 is whole. For example, t0 = 12.37 gives
            // actual 2, quedan 3 and objetivo 12.40; for a positive total quedan is 1 to 4.
            int actual = (int)decimal.Remainder(t0 * 100m, 5m);
            int quedan = 5 - actual;
            decimal objetivo = t0 + (quedan / 100m);

            // With a discount of 100% or more the line total cannot rise with price, so those
            // lines are excluded, together with lines marked not eligible.
            var candidatos = validas.Where(i => lineas[i].Elegible && lineas[i].PorcDescuento < 100m).ToList();
            if (candidatos.Count == 0) { resultado.Motivo = "SIN_CANDIDATO"; return resultado; }

            var totalLineaOriginal = new Dictionary<int, decimal>();
            foreach (int i in candidatos) totalLineaOriginal[i] = Linea(lineas[i], lineas[i].Precio, masIva).TotalLinea;

            // Lines with a quantity of exactly 1 rank first, then other whole quantities, then
            // fractional ones. Within a group the larger line total comes first, and ties go by
            // position.
            var ordenados = candidatos
                .OrderBy(i => Grupo(lineas[i].Cantidad))
                .ThenByDescending(i => totalLineaOriginal[i])
                .ThenBy(i => i)
                .ToList();
            // Weights are dealt round-robin over no more lines than there are candidates; e.g.
            // quedan 4 with two candidates gives 2+1 = 3 cents and 1 cent.
            var pesos = Reparto[quedan];
            int activas = Math.Min(pesos.Length, ordenados.Count);
            var centavosPorLinea = new int[activas];
            for (int i = 0; i < pesos.Length; i++) centavosPorLinea[i % activas] += pesos[i];

            var nuevosPrecios = new Dictionary<int, decimal>();
            bool rutaRapidaCompleta = true;
            // Each active line gets the first scanned price whose own total reaches its original
            // total plus its cents; a single failure abandons the whole fast route.
            for (int i = 0; i < activas; i++)
            {
                int idx = ordenados[i];
                decimal? menor = MenorPrecioParaSubirLinea(lineas[idx], masIva, totalLineaOriginal[idx] + centavosPorLinea[i] / 100m);
                if (menor == null) { rutaRapidaCompleta = false; break; }
                nuevosPrecios[idx] = menor.Value;
            }

            if (rutaRapidaCompleta)
            {
                // The per-line targets are met, but rounding per tax group can still make the
                // combined total differ from objetivo.
                decimal total = TotalCon(lineas, cabeceras, acumulador, nuevosPrecios, masIva);
                int via = 0;
                if (total != objetivo)
                {
                    via = 1;
                    // Only the lowest-ranked active line is corrected, moving its price 0.0001
                    // toward the target for at most 2000 steps. The loop stops early once the
                    // price would drop to or below the original.
                    int idx = ordenados[activas - 1];
                    decimal precioLimite = lineas[idx].Precio;
                    decimal corregido = nuevosPrecios[idx];
                    decimal paso = total < objetivo ? Paso : -Paso;
                    for (int intento = 0; intento < PasosCorreccion; intento++)
                    {
                        corregido += paso;
                        // El precio corregido debe quedar por encima del precio original.
                        if (corregido <= precioLimite) break;
                        nuevosPrecios[idx] = corregido;
                        total = TotalCon(lineas, cabeceras, acumulador, nuevosPrecios, masIva);
                        if (total == objetivo) break;
                    }
                }
                // If correction missed the target exactly, control falls through to the
                // single-line fallback and nuevosPrecios is discarded.
                if (total == objetivo)
                {
                    resultado.Motivo = "APLICADO";
                    resultado.TotalRedondeado = total;
                    resultado.Via = via;
                    for (int i = 0; i < activas; i++)
                    {
                        int idx = ordenados[i];
                        resultado.Ajustes.Add(new RedondeoVentaAjuste
                        {
                            Indice = idx,
                            PrecioOriginal = lineas[idx].Precio,
                            PrecioNuevo = nuevosPrecios[idx],
                            Centavos = centavosPorLinea[i] / 100m
                        });
                    }
                    return resultado;
                }
            }

            // Respaldo: sube el precio de una sola línea hasta que el total sea múltiplo de 5 centavos.
            int mejorIdx = -1;
            decimal mejorPrecio = 0m;
            decimal mejorTotal = 0m;
            // Every candidate is tried and the smallest resulting total wins; because the
            // comparison is strict, the earlier-ranked line keeps the place on equal totals.
            for (int i = 0; i < ordenados.Count; i++)
            {
                int idx = ordenados[i];
                decimal total;
                decimal? precio = PrecioRespaldo(lineas[idx], masIva, cabeceras[idx], acumulador, t0, out total);
                if (precio == null) continue;
                if (mejorIdx < 0 || total < mejorTotal) { mejorIdx = idx; mejorPrecio = precio.Value; mejorTotal = total; }
            }
            if (mejorIdx < 0) { resultado.Motivo = "SIN_CANDIDATO"; return resultado; }

            resultado.Motivo = "APLICADO";
            resultado.TotalRedondeado = mejorTotal;
            resultado.Via = 2;
            // Centavos is the actual rise here and can exceed quedan cents when a price step jumps
            // past objetivo, up to PicoMaximo.
            resultado.Ajustes.Add(new RedondeoVentaAjuste
            {
                Indice = mejorIdx,
                PrecioOriginal = lineas[mejorIdx].Precio,
                PrecioNuevo = mejorPrecio,
                Centavos = mejorTotal - t0
            });
            return resultado;
        }

        private static bool EsValida(RedondeoVentaLinea l)
        {
            // Null lines and lines with a zero or negative quantity or price are ignored by every
            // total and never adjusted.
            return l != null && l.Cantidad > 0m && l.Precio > 0m;
        }

        private static int Grupo(decimal cantidad)
        {
            // Returns 0 for exactly one unit, 1 for other whole quantities such as 2 or 10, and 2
            // for fractional ones such as 0.5.
            if (cantidad == 1m) return 0;
            return cantidad == decimal.Truncate(cantidad) ? 1 : 2;
        }

        private static VentaLineaCalculoResultado Linea(RedondeoVentaLinea l, decimal precio, bool masIva)
        {
            return VentaLineaCalculo.Calcular(l.Cantidad, precio, l.PorcDescuento, l.Codimp, l.Tasa, masIva, l.Ice);
        }

        /// <summary>
        /// Header entry at a trial price, built like TotalesCabeceraVentaLinea.DesdeCalculo except
        /// that Codimp is copied without the null-to-empty step.
        /// </summary>
        private static TotalesCabeceraVentaLinea Cabecera(RedondeoVentaLinea l, decimal precio, bool masIva)
        {
            VentaLineaCalculoResultado r = Linea(l, precio, masIva);
            return new TotalesCabeceraVentaLinea
            {
                Codimp = l.Codimp,
                Tasa = l.Tasa,
                Base = r.Subtotal,
                TotalConIva = r.TotalLinea,
                PrecioIncluyeIva = !masIva,
                Exento = r.Exento,
                Ice = r.Ice
            };
        }

        /// <summary>
        /// Swaps each repriced line's original entry out of the shared accumulator, reads the
        /// total, then swaps the originals back, so the accumulator ends as it began. The second
        /// loop pairs entries by position, relying on the unmodified dictionary enumerating in the
        /// same order.
        /// </summary>
        private static decimal TotalCon(IList<RedondeoVentaLinea> lineas, TotalesCabeceraVentaLinea[] cabeceras, TotalesCabeceraVenta acumulador, Dictionary<int, decimal> precios, bool masIva)
        {
            var reemplazos = new List<TotalesCabeceraVentaLinea>(precios.Count);
            foreach (var par in precios)
            {
                TotalesCabeceraVentaLinea nueva = Cabecera(lineas[par.Key], par.Value, masIva);
                reemplazos.Add(nueva);
                acumulador.Quitar(cabeceras[par.Key]);
                acumulador.Agregar(nueva);
            }
            decimal total = acumulador.Resultado().Total;
            int pos = 0;
            foreach (var par in precios)
            {
                acumulador.Quitar(reemplazos[pos++]);
                acumulador.Agregar(cabeceras[par.Key]);
            }
            return total;
        }

        private static decimal Base4(decimal precio)
        {
            // Truncates rather than rounds, so 1.23456 becomes 1.2345 and every scan starts at or
            // below the current price.
            return decimal.Truncate(precio * 10000m) / 10000m;
        }

        private static decimal Holgura(RedondeoVentaLinea l)
        {
            // Margin in currency that pulls the estimated start below the answer; quantity 0.1 and
            // rate 0.15 give (0.0000001 + 0.03) × 1.15 + 0.001 ≈ 0.0355.
            return (l.Cantidad * 0.000001m + 0.03m) * (decimal.One + Math.Abs(l.Tasa)) + 0.001m;
        }

        /// <summary>
        /// Estimates the step count as the missing amount minus the margin, divided by the line's
        /// change per 0.0001, clamped to 1..LimiteBusqueda. With necesario 0.04, pendiente 0.1 and
        /// a margin of 0.0355 it returns floor(449.99) = 449; a zero or negative slope starts at 1.
        /// </summary>
        private static long Arranque(decimal necesario, decimal pendiente, decimal holgura)
        {
            if (pendiente <= 0m) return 1L;
            decimal suelo = (necesario - holgura) / (0.0001m * pendiente);
            if (suelo <= 1m) return 1L;
            if (suelo >= 5000000m) return LimiteBusqueda;
            return (long)decimal.Floor(suelo);
        }

        private static decimal? MenorPrecioParaSubirLinea(RedondeoVentaLinea l, bool masIva, decimal meta)
        {
            decimal precioActual = l.Precio;
            decimal totalActual = Linea(l, precioActual, masIva).TotalLinea;
            // Approximate change of the line total per unit of price: quantity times the share
            // left after the discount.
            decimal pendiente = l.Cantidad * (decimal.One - l.PorcDescuento / 100m);
            decimal inicio = Base4(precioActual);
            long i = Arranque(meta - totalActual, pendiente, Holgura(l));
            // Linear scan from the estimated start over at most LimiteBusqueda prices; null if
            // none reaches meta, which makes Calcular drop the fast route.
            for (long n = 0; n < LimiteBusqueda; n++, i++)
            {
                decimal precio = inicio + i * Paso;
                if (Linea(l, precio, masIva).TotalLinea >= meta) return precio;
            }
            return null;
        }

        private static decimal? PrecioRespaldo(RedondeoVentaLinea l, bool masIva, TotalesCabeceraVentaLinea original, TotalesCabeceraVenta acumulador, decimal t0, out decimal totalNuevo)
        {
            totalNuevo = t0;
            decimal precioActual = l.Precio;
            decimal inicio = Base4(precioActual);
            // The original entry is removed for the whole scan and restored in finally, so the
            // shared accumulator is unchanged on every exit, including exceptions.
            acumulador.Quitar(original);
            try
            {
                for (long i = 1L; i <= LimiteBusqueda; i++)
                {
                    decimal precio = inicio + i * Paso;
                    TotalesCabeceraVentaLinea cambiada = Cabecera(l, precio, masIva);
                    acumulador.Agregar(cambiada);
                    decimal total = acumulador.Resultado().Total;
                    acumulador.Quitar(cambiada);
                    // Gives up once the rise passes 9 cents; a total that rose but is not yet on a
                    // five-cent step keeps the scan going.
                    if (total - t0 > PicoMaximo) return null;
                    if (total > t0 && EsMultiploDe5Centavos(total)) { totalNuevo = total; return precio; }
                }
                return null;
            }
            finally { acumulador.Agregar(original); }
        }
    }
}
