/*
 * Runs without a server over the petty-cash classification helpers and the withholding base
 * calculators. The first test checks predicates and mappings: levels, decisions, operations,
 * natures, authorization types and the HTTP status for each reason code. The theory feeds
 * RetencionBasesCalculo.Validar one line of concept 312 and one of concept 725, and each row
 * changes one input to reach one error code. The last test edits one base in RetencionBasesExactas
 * and follows how the other lines and the checks respond.
 */
using System.Collections.Generic;
using Entidades.Contracts.CajaChicaCircuitos;
using Entidades.Contracts.CajaChicaCircuitos.C;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesContracts.Tests
{
    public class CajaChicaYRetencionTests
    {
        [Fact]
        public void CajaChicaCircuitos_ClasificanOperacionesYCodigos()
        {
            Assert.False(CajaChicaNivel.EsCajaChica(CajaChicaNivel.Recaudacion));
            Assert.True(CajaChicaNivel.EsCajaChica(CajaChicaNivel.ConTope));
            Assert.False(CajaChicaNivel.EsValido(4));
            Assert.True(CajaChicaDecision.PermiteContinuar(CajaChicaDecision.Advertir));
            Assert.False(CajaChicaDecision.PermiteContinuar(CajaChicaDecision.RequerirAutorizacion));
            Assert.True(CajaChicaOperacion.SacaEfectivo(CajaChicaOperacion.PagoOrden));
            Assert.False(CajaChicaOperacion.SacaEfectivo(CajaChicaOperacion.Reposicion));
            // SolicitudOrden has no nature, so NaturalezaDe returns an empty string for it.
            Assert.Equal("", CajaChicaOperacion.NaturalezaDe(CajaChicaOperacion.SolicitudOrden));
            Assert.Equal("E", CajaChicaNaturaleza.Sentido(CajaChicaOperacion.NaturalezaDe(CajaChicaOperacion.DisminucionFondo)));
            Assert.Equal("I", CajaChicaNaturaleza.Sentido(CajaChicaOperacion.NaturalezaDe(CajaChicaOperacion.Reintegro)));
            Assert.False(CajaChicaNaturaleza.EsValida("OTRA"));
            Assert.Equal(CajaChicaDocumentoTipo.Reembolso, CajaChicaAutorizacionTipo.DocumentoDe(CajaChicaAutorizacionTipo.EquivalenciaReembolso));
            Assert.Equal(200, CajaChicaMotivo.StatusHttp(CajaChicaMotivo.Permitido));
            Assert.Equal(403, CajaChicaMotivo.StatusHttp(CajaChicaMotivo.Segregacion));
            Assert.Equal(409, CajaChicaMotivo.StatusHttp(CajaChicaMotivo.BFechaEnCierre));
            // A code not in the table, here "OTRO", falls to 422.
            Assert.Equal(422, CajaChicaMotivo.StatusHttp("OTRO"));
            Assert.Equal(403, ReembolsoCajaCodigos.StatusHttp(ReembolsoCajaCodigos.CajaSinAcceso));
            // ReembolsoCajaCodigos also maps a CajaChicaMotivo code, giving 409 for
            // BFechaEnCierre.
            Assert.Equal(409, ReembolsoCajaCodigos.StatusHttp(CajaChicaMotivo.BFechaEnCierre));
            Assert.Equal(422, ReembolsoCajaCodigos.StatusHttp(ReembolsoCajaCodigos.EntradaInvalida));
        }

        /// <summary>
        /// Only concept 725 counts as IVA here; the calculators receive this as the predicate that
        /// separates IVA lines from the rest.
        /// </summary>
        private static bool EsIva(string codconcepto) => codconcepto == "725";

        /// <summary>
        /// Without an explicit retenido the amount comes from CalcularRetenido, so only a row that
        /// passes one can have a mismatched amount.
        /// </summary>
        private static CompraRetencionLineaDto Linea(string concepto, decimal baseImponible, decimal porcentaje, decimal? retenido = null)
            => new CompraRetencionLineaDto
            {
                Codconcepto = concepto,
                MontoObjeto = baseImponible,
                PorcRetenido = porcentaje,
                MontoRetenido = retenido ?? RetencionBasesCalculo.CalcularRetenido(baseImponible, porcentaje)
            };

        /// <summary>
        /// Columns are renta base and percent, IVA base and percent, forced renta amount, prior
        /// renta and the expected code; row five forces 1.00 where 100 at 1.75% gives 1.75, so the
        /// amounts do not match.
        /// </summary>
        [Theory]
        [InlineData(100, 1.75, 15, 30, null, 0, "")]
        [InlineData(-1, 1.75, 15, 30, null, 0, "RETENCIONP_DETALLE_INVALIDO")]
        [InlineData(100, 1.75, 15, 101, null, 0, "RETENCIONP_IVA_EXCEDE")]
        [InlineData(100, 1.75, 16, 30, null, 0, "RETENCIONP_IVA_EXCEDE")]
        [InlineData(100, 1.75, 15, 30, 1.00, 0, "RETENCIONP_MONTO_RETENIDO_NO_COINCIDE")]
        [InlineData(100, 1.75, 15, 30, null, 0.01, "RETENCIONP_BASE_RENTA_EXCEDE")]
        public void RetencionBasesCalculo_Validar(double baseRenta, double porcRenta, double baseIva, double porcIva,
            double? retenidoRenta, double rentaPrevia, string codigo)
        {
            var lineas = new List<CompraRetencionLineaDto>
            {
                Linea("312", (decimal)baseRenta, (decimal)porcRenta, (decimal?)retenidoRenta),
                Linea("725", (decimal)baseIva, (decimal)porcIva),
            };
            // With 100m and 15m passed, the rows expect an IVA base of 16 or a percent of 101 to
            // exceed, and a prior 0.01 on top of the 100 renta base to exceed too.
            Assert.Equal(codigo, RetencionBasesCalculo.Validar(lineas, EsIva, 100m, 15m, (decimal)rentaPrevia, 0m, 0m, out string error));
            // The error text is empty exactly when the returned code is empty.
            Assert.Equal(codigo == "", error == "");
        }

        [Fact]
        public void RetencionBasesExactas_LaAbsorbenteLlevaLaDiferencia()
        {
            var lineas = new List<CompraRetencionLineaDto> { Linea("312", 60m, 1.75m), Linea("332", 40m, 0m), Linea("725", 15m, 30m) };
            // The absorbing line is index 0, the first non-IVA line, when the flag is false, and
            // index 2, the IVA line, when it is true.
            Assert.Equal(0, RetencionBasesExactas.Absorbente(lineas, EsIva, false));
            Assert.Equal(2, RetencionBasesExactas.Absorbente(lineas, EsIva, true));

            Assert.True(RetencionBasesExactas.AplicarEdicion(lineas, 1, 30m, EsIva, false, 100m, out string error), error);
            Assert.Equal(30m, lineas[1].MontoObjeto);
            Assert.Equal(70m, lineas[0].MontoObjeto);
            Assert.Equal(1.23m, lineas[0].MontoRetenido);
            Assert.Equal("", RetencionBasesExactas.Validar(lineas, EsIva, 100m, 15m, out error));

            // 120 exceeds the total of 100, so the edit is refused and the message names that
            // maximum.
            Assert.False(RetencionBasesExactas.AplicarEdicion(lineas, 1, 120m, EsIva, false, 100m, out error));
            Assert.Contains("como máximo 100", error);
            // The bases sum to 100, short of the 120 passed, so the check reports the base
            // incomplete; with 10m instead of 15m it reports an excess.
            Assert.Equal("RETENCION_BASE_INCOMPLETA", RetencionBasesExactas.Validar(lineas, EsIva, 120m, 15m, out error));
            Assert.Equal("RETENCION_BASE_EXCEDE", RetencionBasesExactas.Validar(lineas, EsIva, 100m, 10m, out error));
            Assert.Equal(30m, RetencionBasesExactas.Propuesta(lineas, 1, EsIva, false, 100m));
        }
    }
}
