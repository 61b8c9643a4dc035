using System;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesClient.Tests
{
    /// <summary>
    /// Sesión contra el stand-in de la API del ERP (`erp` en 127.0.0.1:5080), unida como en el inicio de
    /// Bradaren.exe: ServiceLocator.Configurar con ApiBaseUrl y el login de AuthApiClient guardado en HttpFactory.
    /// </summary>
    internal static class Sesion
    {
        public const string Usuario = "admin", Clave = "clave123";
        public const int Empresa = 1;

        static Sesion()
        {
            ServiceLocator.Configurar("http://127.0.0.1:5080/");
        }

        public static async Task<AuthLoginResponseDto> IniciarAsync()
        {
            var r = await new AuthApiClient().LoginAsync(Usuario, Clave, Empresa);
            Assert.True(r.Success, r.Error);
            HttpFactory.SetJwt(r.AccessToken, r.AccessTokenExpiresAt);
            HttpFactory.SetRefreshToken(r.RefreshToken, r.RefreshTokenExpiresAt);
            HttpFactory.SetSession(r.Usuario, r.Codempresa);
            return r;
        }

        public static string Codigo() => "T" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }
}
