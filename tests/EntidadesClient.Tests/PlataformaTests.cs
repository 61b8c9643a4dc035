using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesClient.Tests
{
    /// <summary>La sesión del administrador de plataforma y lo que guarda, con PlatformAdminApiClient.</summary>
    [Collection("erp")]
    public class PlataformaTests
    {
        // claveArranque de stubs/Servidores/datos/erp.json; el arranque vale una vez por proceso del stand-in.
        private const string ClaveArranque = "arranque-demo-2026", Admin = "plataforma", Clave = "clave123";

        // Arranque con la clave si la plataforma aún no tiene administrador; si ya lo tiene, elevación con él.
        private static async Task<(PlatformAdminApiClient Api, PlatformElevationResponseDto Sesion)> ElevarAsync()
        {
            await Sesion.IniciarAsync();
            var api = new PlatformAdminApiClient();
            var r = (await api.AvailabilityAsync()).RequiereBootstrap
                ? await api.BootstrapAsync(new PlatformBootstrapRequestDto { BootstrapKey = ClaveArranque, Usuario = Admin, Password = Clave, TotpSecret = "X", TotpCode = "123456" })
                : await api.ElevateAsync(new PlatformElevateRequestDto { Usuario = Admin, Password = Clave, TotpCode = "123456" });
            return (api, r);
        }

        // Una base y una empresa guardadas en el catálogo se leen en su instantánea, la empresa con los datos de la del ERP.
        [Fact]
        public async Task Base_y_empresa_guardadas_en_el_catalogo()
        {
            var (api, _) = await ElevarAsync();
            string alias = Sesion.Codigo(), aliasEmpresa = Sesion.Codigo();
            int id = await api.SaveBaseAsync(new PlatformSaveBaseRequestDto { Alias = alias, Servidor = "127.0.0.1", BaseDatos = "demo", ConnectionString = "Server=127.0.0.1;Database=demo" });
            int empresaId = await api.SaveCompanyAsync(new PlatformSaveEmpresaRequestDto { BaseDatosId = id, CodEmpresa = Sesion.Empresa, Alias = aliasEmpresa });
            var catalogo = await api.GetCatalogAsync();
            var b = Assert.Single(catalogo.Bases, x => x.BaseDatosId == id);
            Assert.Equal((alias, "127.0.0.1", "demo", true, 1), (b.Alias, b.Servidor, b.BaseDatos, b.TieneConexionCifrada, b.EmpresasRegistradas));
            var e = Assert.Single(catalogo.Empresas, x => x.EmpresaId == empresaId);
            Assert.Equal((aliasEmpresa, alias, "Comercial Demo S.A."), (e.Alias, e.AliasBase, e.Nombre));
        }

        [Fact]
        public async Task Clave_equivocada_rechazada_con_su_mensaje()
        {
            await ElevarAsync();
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => new PlatformAdminApiClient()
                .ElevateAsync(new PlatformElevateRequestDto { Usuario = Admin, Password = "otra", TotpCode = "123456" }));
            Assert.Equal("Usuario o clave de plataforma incorrectos.", ex.Message);
        }

        // Sin X-Platform-Authorization, o con el token de una sesión revocada, la ruta elevada responde 401.
        [Fact]
        public async Task Llamada_elevada_sin_sesion_rechazada()
        {
            var (api, r) = await ElevarAsync();
            await api.RevokeAsync();
            using var http = new HttpClient { BaseAddress = HttpFactory.Instance.BaseAddress };
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await Sesion.IniciarAsync()).AccessToken);
            foreach (var token in new[] { null, r.Token })
            {
                using var pedido = new HttpRequestMessage(HttpMethod.Get, "api/platform-catalog");
                if (token != null)
                    pedido.Headers.Add("X-Platform-Authorization", "Bearer " + token);
                using var respuesta = await http.SendAsync(pedido);
                Assert.Equal(HttpStatusCode.Unauthorized, respuesta.StatusCode);
            }
        }
    }
}
