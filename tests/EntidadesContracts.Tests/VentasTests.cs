/*
 * Checks sale-line arithmetic and the header totals built from it. VentaLineaCalculo.Calcular
 * prices one line from quantity, price, discount percent, tax code and rate, and a flag for
 * whether the price excludes tax. TotalesCabeceraVenta.Calcular groups line results into buckets
 * for the 15 percent rate, the 5 percent rate and exempt, and lines may come from a computed
 * result or from raw doubles through DesdeEscritorio. RedondeoVenta changes line prices so that
 * the total including tax lands on a multiple of five cents.
 */
using System.Collections.Generic;
using System.Linq;
using Entidades.Contracts.Ventas;
using Xunit;

namespace EntidadesContracts.Tests
{
    public class VentasTests
    {
        [Fact]
        public void VentaLineaCalculo_MasIvaPrecioConIvaYExento()
        {
            // 2 × 10 = 20, a 10 percent discount of 2 leaves 18, and 15 percent of 18 is 2.7;
            // because the price is flagged as before tax, TotalLinea equals the subtotal.
            var masIva = VentaLineaCalculo.Calcular(2m, 10m, 10m, "2", 0.15m, true, 0m);
            Assert.Equal(20m, masIva.BaseSinDescuento);
            Assert.Equal(2m, masIva.Descuento);
            Assert.Equal(18m, masIva.Subtotal);
            Assert.Equal(18m, masIva.TotalLinea);
            Assert.Equal(2.7m, masIva.Iva);

            // With the flag false the price already includes tax, so 11.5 / 1.15 = 10 is the
            // subtotal and 1.5 is the tax.
            var conIva = VentaLineaCalculo.Calcular(1m, 11.5m, 0m, "2", 0.15m, false, 0m);
            Assert.Equal(10m, conIva.Subtotal);
            Assert.Equal(11.5m, conIva.TotalLinea);
            Assert.Equal(1.5m, conIva.Iva);

            var exento = VentaLineaCalculo.Calcular(1m, 3m, 0m, "0", 0.15m, false, 0m);
            Assert.True(exento.Exento);
            Assert.Equal(3m, exento.TotalLinea);
            Assert.Equal(0m, exento.Iva);
        }

        [Fact]
        public void TotalesCabecera_AgrupaPorTarifaConRedondeo()
        {
            // The two 15 percent lines give a base of 10 + 10 = 20 and tax of 1.5 + 1.5 = 3. The 5
            // percent line gives 4 and 0.2, and the rate-0 line puts 3 in exempt. The
            // zero-quantity line adds nothing, so the total is 20 + 3 + 4 + 0.2 + 3 = 30.2.
            var r = TotalesCabeceraVenta.Calcular(new[]
            {
                TotalesCabeceraVentaLinea.DesdeCalculo(VentaLineaCalculo.Calcular(1m, 10m, 0m, "2", 0.15m, true, 0m), "2", 0.15m, true),
                TotalesCabeceraVentaLinea.DesdeCalculo(VentaLineaCalculo.Calcular(1m, 3m, 0m, "0", 0m, true, 0m), "0", 0m, true),
                TotalesCabeceraVentaLinea.DesdeCalculo(VentaLineaCalculo.Calcular(1m, 4m, 0m, "5", 0.05m, true, 0m), "5", 0.05m, true),
                TotalesCabeceraVentaLinea.DesdeEscritorio(1, 11.5, 0, "2", 0.15, false, 0),
                TotalesCabeceraVentaLinea.DesdeEscritorio(0, 99, 0, "2", 0.15, false, 0),
            });
            Assert.Equal(20m, r.TarifaIva);
            Assert.Equal(3m, r.Impuesto);
            Assert.Equal(4m, r.TarifaIva5);
            Assert.Equal(0.2m, r.Impuesto5);
            Assert.Equal(3m, r.Exento);
            Assert.Equal(30.2m, r.Total);
        }

        /// <summary>
        /// Each line has quantity 1, tax code 2 and rate 0.15, so the total is the sum of the
        /// prices times 1.15.
        /// </summary>
        private static List<RedondeoVentaLinea> Lineas(params decimal[] precios)
            => precios.Select(p => new RedondeoVentaLinea { Cantidad = 1m, Precio = p, Codimp = "2", Tasa = 0.15m }).ToList();

        [Fact]
        public void RedondeoVenta_LlevaElTotalAMultiploDe5Centavos()
        {
            // 1 + 2 + 3.01 = 6.01 before tax, and times 1.15 that is 6.9115, or 6.91, which is not
            // a multiple of five cents.
            var lineas = Lineas(1m, 2m, 3.01m);
            var r = RedondeoVenta.Calcular(lineas, true);
            Assert.Equal(6.91m, r.TotalOriginal);
            Assert.True(r.Aplicado);
            Assert.True(r.TotalRedondeado > r.TotalOriginal);
            Assert.True(RedondeoVenta.EsMultiploDe5Centavos(r.TotalRedondeado));
            // Applying each adjustment's new price at its line index must reproduce the rounded
            // total exactly.
            foreach (var a in r.Ajustes) lineas[a.Indice].Precio = a.PrecioNuevo;
            Assert.Equal(r.TotalRedondeado, RedondeoVenta.Total(lineas, true));

            // With fewer than three lines no rounding is attempted.
            Assert.Equal("MENOS_DE_3", RedondeoVenta.Calcular(Lineas(1m, 2.01m), true).Motivo);
            // 1 + 2 + 3 = 6, and times 1.15 that is 6.90, already a multiple of five cents, so
            // nothing changes.
            Assert.Equal("SIN_NECESIDAD", RedondeoVenta.Calcular(Lineas(1m, 2m, 3m), true).Motivo);
            var noElegibles = Lineas(1m, 2m, 3.01m);
            noElegibles.ForEach(l => l.Elegible = false);
            // Three lines that need rounding, none of them eligible, leave no line whose price may
            // change.
            Assert.Equal("SIN_CANDIDATO", RedondeoVenta.Calcular(noElegibles, true).Motivo);
        }
    }
}
