/*
 * Checks how IdentificacionEc.Clasificar sorts a raw identification number into a type, a person
 * kind (N, J or empty) and whether it can be looked up. It also checks the helpers built on that
 * result. The theory classifies one number per row and compares all four outputs. The fact covers
 * passport mode, the error text, the warning helpers, the Galvefen provider code and
 * NumerosParecidos.
 */
using Entidades.Contracts.Identificacion;
using Xunit;

namespace EntidadesContracts.Tests
{
    public class IdentificacionEcTests
    {
        [Theory]
        [InlineData("1710034065", TipoIdentificacionEc.Cedula, "N", true)]
        [InlineData("171-003406 5", TipoIdentificacionEc.Cedula, "N", true)]
        [InlineData("1710034065001", TipoIdentificacionEc.RucNatural, "N", true)]
        [InlineData("1790011674001", TipoIdentificacionEc.RucSociedad, "J", true)]
        [InlineData("1760000070001", TipoIdentificacionEc.RucPublico, "J", true)]
        [InlineData("1760000080001", TipoIdentificacionEc.RucPublico, "J", false)]
        [InlineData("9999999999999", TipoIdentificacionEc.ConsumidorFinal, "N", false)]
        [InlineData("1710034066", TipoIdentificacionEc.Invalido, "", false)]
        [InlineData("5010034065", TipoIdentificacionEc.Invalido, "", false)]
        [InlineData("1111111111", TipoIdentificacionEc.Invalido, "", false)]
        [InlineData("ABC123", TipoIdentificacionEc.Invalido, "", false)]
        public void Clasificar_DaTipoPersonaYSiSeConsulta(string numero, TipoIdentificacionEc tipo, string persona, bool consultable)
        {
            var c = IdentificacionEc.Clasificar(numero);
            Assert.Equal(tipo, c.Tipo);
            Assert.Equal(persona, c.TipoPersona);
            Assert.Equal(consultable, c.Consultable);
            // Only an Invalido result carries a message; every valid type must leave Mensaje
            // empty.
            Assert.Equal(tipo == TipoIdentificacionEc.Invalido, c.Mensaje.Length > 0);
        }

        [Fact]
        public void Pasaporte_DigitoErradoYCodigoGalvefen()
        {
            Assert.Equal(TipoIdentificacionEc.Pasaporte, IdentificacionEc.Clasificar("AB123456", esPasaporte: true).Tipo);
            Assert.Equal("La cedula no es valida.", IdentificacionEc.Clasificar("1710034066").Mensaje);
            // A cedula with a wrong last digit is still admitted with a warning, while AvisoCedula
            // gives null for a correct one.
            Assert.True(IdentificacionEc.EsCedulaAdmitidaConAviso("1710034066"));
            Assert.Null(IdentificacionEc.AvisoCedula("1710034065"));
            Assert.Equal("01", IdentificacionEc.Clasificar("1710034065001").TipoProveedorGalvefen);
            Assert.Equal("02", IdentificacionEc.Clasificar("1790011674001").TipoProveedorGalvefen);
            // The thirteen-digit natural RUC yields its first ten digits as the only similar
            // number.
            Assert.Equal(new[] { "1710034065" }, IdentificacionEc.NumerosParecidos("1710034065001"));
        }
    }
}
