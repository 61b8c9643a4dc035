/*
 * Checks that RhHorasExtraSimpleFormula.SugerirTurno gives D for starts at 07:00 or 05:30, even
 * when the shift ends late, and gives N for a 19:00 start.
 */
using System;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesContracts.Tests
{
    public class RhHorasExtraTests
    {
        [Fact]
        public void UnaJornadaDiurnaConSalidaTardeSigueSiendoDiurna()
        {
            var entrada = new DateTime(2026, 3, 4, 7, 0, 0);
            Assert.Equal("D", RhHorasExtraSimpleFormula.SugerirTurno(entrada, "07:00 19:30"));
            Assert.Equal("D", RhHorasExtraSimpleFormula.SugerirTurno(entrada.AddHours(-1.5), "05:30 14:00"));
            Assert.Equal("N", RhHorasExtraSimpleFormula.SugerirTurno(entrada.AddHours(12), "19:00 06:00"));
        }
    }
}
