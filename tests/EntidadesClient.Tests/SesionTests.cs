/*
 * Drives the client session against the server at the configured base URL: login, renewal after a
 * rejected token, logout, a wrong password, and a durable write sent twice. Each test that needs a
 * session calls Sesion.IniciarAsync, which writes the static HttpFactory state every client reads,
 * so these tests share that state. Being in the "erp" collection, xUnit runs them one at a time
 * with the other classes of that collection.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesClient.Tests
{
    [Collection("erp")]
    public class SesionTests
    {
        [Fact]
        public async Task Login_401_renovado_y_reintentado_y_logout()
        {
            var login = await Sesion.IniciarAsync();
            Assert.Equal(Sesion.Empresa, HttpFactory.CurrentJwtCodEmpresa);
            Assert.True(HttpFactory.CurrentJwtPermiteGlobal);

            // Un acceso que el servidor ya no acepta: el 401 se renueva con el refresh token y se reintenta.
            var rechazado = login.AccessToken.Substring(0, login.AccessToken.LastIndexOf('.') + 1) + "firmaInvalida";
            // The forged token keeps everything up to the last '.' of the real one and only swaps
            // the signature, so it is well formed but fails on the server.
            HttpFactory.SetJwt(rechazado, login.AccessTokenExpiresAt);
            // This call receives the 401; it returns the menu only if the client renewed with the
            // refresh token and retried.
            var menu = await new Formulario().ObtenerTodosAsync(login.UsuarioPerfil, Sesion.Empresa);
            Assert.Contains(menu.Rows.Cast<DataRow>(), f => (string)f["nombre"] == "FrmNominaUnificada");
            Assert.NotEqual(rechazado, HttpFactory.CurrentJwt);
            // Both tokens changed, so the renewal also issued a new refresh token.
            Assert.NotEqual(login.RefreshToken, HttpFactory.CurrentRefreshToken);

            // Tras el logout la sesión ya no se puede renovar.
            var refresco = HttpFactory.CurrentRefreshToken;
            Assert.Equal(200, await new AuthApiClient().LogoutAsync(Sesion.Usuario, Sesion.Empresa, null, null, default));
            // Clears the stored tokens; the renewal below therefore sends only the refresh token
            // saved in refresco before logout.
            HttpFactory.ClearAuth();
            var renovacion = await new AuthApiClient().RefreshConDetalleAsync(Sesion.Usuario, refresco, Sesion.Empresa);
            // 401 shows the logout made the saved refresh token unusable.
            Assert.Equal(401, renovacion.StatusCode);
            Assert.False(renovacion.Dto.Success);
        }

        [Fact]
        public async Task Login_con_clave_erronea_devuelve_el_fallo()
        {
            var r = await new AuthApiClient().LoginAsync(Sesion.Usuario, "otra", Sesion.Empresa);
            Assert.False(r.Success);
            // PasoQueFallo names the step that failed and Code gives the machine-readable reason.
            Assert.Equal("credenciales", r.PasoQueFallo);
            Assert.Equal("invalid_credentials", r.Code);
        }

        [Fact]
        public async Task Escritura_durable_repetida_con_la_misma_clave_se_aplica_una_vez()
        {
            await Sesion.IniciarAsync();
            var descripcion = Sesion.Codigo();
            var clave = Guid.NewGuid().ToString();
            var carpeta = Path.Combine(Path.GetTempPath(), "erp-durable-" + Guid.NewGuid().ToString("N"));
            // Dos almacenes de operaciones (el puesto que perdió la respuesta y el que la reenvía) con la misma clave.
            Task<MedidaWriteResultDto> EnviarAsync(string almacen)
                => new MedidaApiClient(HttpFactory.Instance, new DurableHttpPostClient(new DurableHttpOperationStore(Path.Combine(carpeta, almacen))))
                    .CrearV2(new MedidaCrearV2InputDto { codmedida = "", descripcion = descripcion, codempresa = Sesion.Empresa, IdempotencyKey = clave });

            // Each call uses its own operation store folder, "a" then "b", so nothing saved
            // locally by the first send can answer the second; only the shared IdempotencyKey
            // links them.
            var primera = await EnviarAsync("a");
            var segunda = await EnviarAsync("b");

            Assert.Equal(primera.Codmedida, segunda.Codmedida);
            var medidas = await new Medida().ObtenerTodosAsync(Sesion.Empresa);
            // Exactly one row with this unique description proves the server applied the write
            // once.
            Assert.Single(medidas.Rows.Cast<DataRow>(), f => (string)f["descripcion"] == descripcion);
            Directory.Delete(carpeta, true);
        }
    }
}
