/*
 * Checks the login form through Ui.Ingresar. A correct password fills the static session values
 * and leaves HttpFactory holding a valid token for company 1. A wrong password leaves those values
 * exactly as the test reset them and shows a message instead.
 */
using System.Windows.Forms;
using AplicacionContable;
using Entidades.Client;
using Xunit;

namespace Bradaren.Tests
{
    public class AccesoTests
    {
        [Fact]
        public void El_acceso_concedido_llena_las_variables_globales_y_la_sesion()
        {
            Ui.Correr(ui =>
            {
                // VariablesGlobales is static and outlives each test, so these are reset first;
                // otherwise an earlier successful login could make the checks below pass without
                // this login doing anything.
                VariablesGlobales.CodEmpresa = 0; VariablesGlobales.Usuario = null;
                var acceso = Ui.Ingresar(Ui.Clave);
                Assert.Equal(DialogResult.OK, acceso.DialogResult);
                Assert.Equal(1, VariablesGlobales.CodEmpresa);
                Assert.Equal("Comercial Demo S.A.", VariablesGlobales.NombreEmpresa);
                Assert.Equal("1790012345001", VariablesGlobales.RUC);
                Assert.Equal("admin", VariablesGlobales.Usuario);
                Assert.Equal("ADMINISTRADOR", VariablesGlobales.Perfil);
                Assert.Equal(2026, VariablesGlobales.Ejercicio);
                // Company 1 here matches Ui.Empresa ("1"), which Ingresar types into the company
                // box.
                Assert.True(HttpFactory.JwtIsValid);
                Assert.Equal(1, HttpFactory.CurrentJwtCodEmpresa);
            });
        }

        [Fact]
        public void Una_clave_errada_se_rechaza_sin_abrir_el_menu()
        {
            Ui.Correr(ui =>
            {
                // These reset values are what the final checks expect back, so a rejected login
                // must not write any session field, not even partially.
                VariablesGlobales.CodEmpresa = 0; VariablesGlobales.Usuario = null;
                var acceso = Ui.Ingresar("otra-clave");
                Assert.NotEqual(DialogResult.OK, acceso.DialogResult);
                Assert.False(string.IsNullOrWhiteSpace(acceso.lblMensaje.Text));
                Assert.Equal(0, VariablesGlobales.CodEmpresa);
                Assert.Null(VariablesGlobales.Usuario);
            });
        }
    }
}
