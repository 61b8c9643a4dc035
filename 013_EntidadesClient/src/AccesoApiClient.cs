using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para endpoints legacy de Acceso.
    ///
    /// Cubiertos:
    ///   - CargarDatosLogin        GET /api/acceso/login-data
    ///   - ValidarLogin            POST /api/acceso/validar-login
    ///
    /// Server-only (lanzan NotSupportedException):
    ///   - SaveRefreshToken / ValidateRefreshToken / InvalidateRefreshToken
    ///     Cliente nuevo usa AuthApiClient.Login/Refresh/Logout.
    ///   - ResolveEmpresaAlias (cliente envia empresaAlias en AuthApiClient.Login).
    /// </summary>
    public class AccesoApiClient : IAccesoService
    {
        private readonly HttpClient _http;

        public AccesoApiClient() : this(HttpFactory.Instance) { }

        public AccesoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<AccesoLoginDto> CargarDatosLogin(string licencia)
        {
            string q = string.IsNullOrWhiteSpace(licencia)
                ? ""
                : "?licencia=" + Uri.EscapeDataString(licencia);
            using var resp = await _http.GetAsync("api/acceso/login-data" + q).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<AccesoLoginDto>().ConfigureAwait(false);
            return dto ?? new AccesoLoginDto();
        }

        public async Task<LoginValidacionDto> ValidarLogin(LoginValidacionRequest req)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/acceso/validar-login", req)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<LoginValidacionDto>().ConfigureAwait(false);
            return dto ?? new LoginValidacionDto();
        }

        // ---------------- Server-only ----------------

        public Task<bool> SaveRefreshToken(string usuario, int usuarioCodempresa, string refreshToken, DateTime expiresAt)
        {
            throw new NotSupportedException(
                "SaveRefreshToken es server-side only. Cliente usa AuthApiClient.Login " +
                "para emitir RefreshToken.");
        }

        public Task<bool> ValidateRefreshToken(string usuario, int codempresaSolicitada, string refreshToken)
        {
            throw new NotSupportedException(
                "ValidateRefreshToken es server-side only. Cliente usa AuthApiClient.Refresh.");
        }

        public Task<bool> InvalidateRefreshToken(string usuario, int usuarioCodempresa)
        {
            throw new NotSupportedException(
                "InvalidateRefreshToken es server-side only. Cliente usa AuthApiClient.Logout.");
        }

        public Task<int?> ResolveEmpresaAlias(string alias)
        {
            throw new NotSupportedException(
                "ResolveEmpresaAlias es server-side only. Cliente envia empresaAlias " +
                "en AuthApiClient.Login.");
        }
    }

    /// <summary>
    /// Contexto de cliente para llamar a IAccesoService, con variantes sincrónicas
    /// para llamadores que usan firma legacy.
    /// </summary>
    public static class AccesoHelpers
    {
        /// <summary>
        /// Versión async que devuelve un DataSet poblado con el formato legacy
        /// (tablas: <c>Codigo</c> + <c>Nombre</c> empresas, <c>Usuario</c>,
        /// <c>Codigo + Nombre + dtnm + ruc</c> empresas2).
        /// </summary>
        public static async Task<System.Data.DataSet> CargarDatosLoginDataSetAsync(string licencia)
        {
            var dto = await ServiceLocator.Acceso.CargarDatosLogin(licencia ?? "").ConfigureAwait(false);
            return MaterializarDataSet(dto);
        }

        /// <summary>Cliente: login POST → DTO con Ok/Mensaje/Empresas/...</summary>
        public static async Task<LoginValidacionDto> ValidarLoginAsync(string usuario, string claveMd5, int codempresa)
        {
            var req = new LoginValidacionRequest
            {
                usuario = usuario ?? "",
                clave = claveMd5 ?? "",
                codempresa = codempresa
            };
            return await ServiceLocator.Acceso.ValidarLogin(req).ConfigureAwait(false);
        }

        /// <summary>
        /// Versión sync que bloquea con .GetAwaiter().GetResult(). Para callers
        /// legacy WinForms que aún no migraron a async.
        /// </summary>
        public static System.Data.DataSet CargarDatosLoginDataSet(string licencia)
        {
            var dto = ServiceLocator.Acceso.CargarDatosLogin(licencia ?? "").GetAwaiter().GetResult();
            return MaterializarDataSet(dto);
        }

        /// <summary>
        /// Indica si la recuperación de password está habilitada
        /// según la licencia. Falla tolerante: si la API no responde,
        /// retorna false.
        /// </summary>
        public static async Task<bool> RecuperacionPasswordHabilitadaAsync(string licencia)
        {
            try
            {
                var dto = await ServiceLocator.Acceso.CargarDatosLogin(licencia ?? "").ConfigureAwait(false);
                return dto != null && dto.RecuperacionPasswordHabilitada;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Wrapper sync sobre ServiceLocator.Acceso.ValidarLogin.
        /// Para callers UI legacy que no tienen context async.
        /// </summary>
        public static LoginValidacionDto ValidarLogin(string usuario, string claveMd5, int codempresa)
        {
            var req = new LoginValidacionRequest { usuario = usuario ?? "", clave = claveMd5 ?? "", codempresa = codempresa };
            return ServiceLocator.Acceso.ValidarLogin(req).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Convierte el DTO strongly-typed en el DataSet esperado por UI legacy:
        /// tabla[0] = empresas  (Codigo int, Nombre string)
        /// tabla[1] = usuarios  (Usuario string)
        /// tabla[2] = empresas2 (Codigo, Nombre, dtnm, ruc)
        /// </summary>
        private static System.Data.DataSet MaterializarDataSet(AccesoLoginDto dto)
        {
            var ds = new System.Data.DataSet();

            var t1 = new System.Data.DataTable();
            t1.Columns.AddDedup("Codigo", typeof(int));
            t1.Columns.AddDedup("Nombre", typeof(string));
            if (dto?.Empresas != null)
                foreach (var e in dto.Empresas)
                    t1.Rows.Add(e.Codigo, e.Nombre ?? "");
            ds.Tables.Add(t1);

            var t2 = new System.Data.DataTable();
            t2.Columns.AddDedup("Usuario", typeof(string));
            if (dto?.Usuarios != null)
                foreach (var u in dto.Usuarios)
                    t2.Rows.Add(u.Usuario ?? "");
            ds.Tables.Add(t2);

            var t3 = new System.Data.DataTable();
            t3.Columns.AddDedup("Codigo", typeof(int));
            t3.Columns.AddDedup("Nombre", typeof(string));
            t3.Columns.AddDedup("dtnm", typeof(string));
            t3.Columns.AddDedup("ruc", typeof(string));
            if (dto?.Empresas2 != null)
                foreach (var e in dto.Empresas2)
                    t3.Rows.Add(e.Codigo, e.Nombre ?? "", e.dtnm ?? "", e.ruc ?? "");
            ds.Tables.Add(t3);

            return ds;
        }
    }
}
