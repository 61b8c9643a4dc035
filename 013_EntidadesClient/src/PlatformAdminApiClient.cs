/*
 * Client for platform administration endpoints: it elevates or bootstraps a session, then manages
 * companies, catalog bases, licences, configuration, audit, support devices and client versions.
 * Elevation stores a bearer token and expiry on the instance. Each call marked elevated adds that
 * token as X-Platform-Authorization and fails before sending once the expiry has passed, and
 * RevokeAsync or ClearSession drops it. Requests after elevation go through SendAsync, which
 * attaches an idempotency key and throws HttpRequestException with the server's error detail on a
 * non-success status. The last instance to elevate is exposed statically through a weak reference.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public sealed class PlatformAdminApiClient
    {
        /// <summary>
        /// Weak, so the static slot does not keep a discarded client and its token alive; it is
        /// overwritten each time a session is captured.
        /// </summary>
        private static WeakReference<PlatformAdminApiClient> _currentElevated;
        private readonly HttpClient _http;
        private string _platformToken;
        private DateTime _expiresAtUtc;

        /// <summary>
        /// Returns the last elevated instance only while it is still alive, its session has not
        /// expired and it was built on the shared HttpFactory.Instance client; otherwise it returns
        /// null, so a client built over another HttpClient is never handed out here.
        /// </summary>
        public static PlatformAdminApiClient CurrentElevatedClient =>
            _currentElevated != null
            && _currentElevated.TryGetTarget(out PlatformAdminApiClient client)
            && client.HasElevatedSession
            && ReferenceEquals(client._http, HttpFactory.Instance)
                ? client
                : null;

        public PlatformAdminApiClient() : this(HttpFactory.Instance) { }
        public PlatformAdminApiClient(HttpClient http)
        {
            // Unlike the parameterless constructor, an explicit null client is rejected.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// True only with a non-blank token whose expiry is still after UtcNow; after ClearSession
        /// the expiry is DateTime's default, which is always in the past.
        /// </summary>
        public bool HasElevatedSession => !string.IsNullOrWhiteSpace(_platformToken) && _expiresAtUtc > DateTime.UtcNow;

        /// <summary>
        /// Sent without the platform header; a JSON null body gives an empty
        /// PlatformAvailabilityDto instead of null.
        /// </summary>
        public async Task<PlatformAvailabilityDto> AvailabilityAsync()
        {
            using var response = await _http.GetAsync("api/platform-auth/disponible").ConfigureAwait(false);
            await EnsureSuccessAsync(response).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<PlatformAvailabilityDto>().ConfigureAwait(false)
                   ?? new PlatformAvailabilityDto();
        }

        /// <summary>
        /// No session exists yet, so the request goes without the platform header. CaptureSession
        /// then throws InvalidOperationException unless the response reports success and carries a
        /// token.
        /// </summary>
        public async Task<PlatformElevationResponseDto> ElevateAsync(PlatformElevateRequestDto input)
        {
            PlatformElevationResponseDto response = await SendAsync<PlatformElevationResponseDto>(HttpMethod.Post,
                "api/platform-auth/elevate", input).ConfigureAwait(false);
            CaptureSession(response);
            return response;
        }

        public async Task<PlatformElevationResponseDto> BootstrapAsync(PlatformBootstrapRequestDto input)
        {
            PlatformElevationResponseDto response = await SendAsync<PlatformElevationResponseDto>(HttpMethod.Post,
                "api/platform-auth/bootstrap", input).ConfigureAwait(false);
            CaptureSession(response);
            return response;
        }

        /// <summary>
        /// Without a valid session, nothing is sent and the local state is just cleared. Otherwise
        /// the revoke request is sent with the platform header, and the session is cleared in
        /// finally: it is dropped locally even when the server call throws, and that exception
        /// still reaches the caller.
        /// </summary>
        public async Task RevokeAsync()
        {
            if (!HasElevatedSession)
            {
                ClearSession();
                return;
            }

            try
            {
                await SendAsync<object>(HttpMethod.Post, "api/platform-auth/revoke", new { }, elevated: true)
                    .ConfigureAwait(false);
            }
            finally
            {
                ClearSession();
            }
        }

        /// <summary>
        /// Uri.EscapeDataString throws ArgumentNullException for a null alias, so a string must be
        /// passed.
        /// </summary>
        public Task<PlatformEmpresaValidacionDto> ValidarEmpresaNuevaAsync(int codigo, string alias)
            => SendAsync<PlatformEmpresaValidacionDto>(HttpMethod.Get,
                $"api/platform-empresas/validar?codempresa={codigo}&alias={Uri.EscapeDataString(alias)}", elevated: true);

        public Task<PlatformEmpresaNuevaResultDto> CrearEmpresaNuevaAsync(PlatformCrearEmpresaInputDto input)
            => SendAsync<PlatformEmpresaNuevaResultDto>(HttpMethod.Post, "api/platform-empresas/crear", input,
                true, input.IdempotencyKey);

        public Task<PlatformEmpresaNuevaResultDto> RegistrarEmpresaNuevaAsync(int codigo,
            PlatformRegistrarEmpresaInputDto input, string key)
            => SendAsync<PlatformEmpresaNuevaResultDto>(HttpMethod.Post,
                $"api/platform-empresas/{codigo}/registrar-catalogo", input, true, key);

        /// <summary>
        /// The multipart boundary is built from the idempotency key, so the same key always gives
        /// the same boundary. Guid.Parse throws FormatException before anything is sent when the
        /// key is not a GUID, and the "N" format writes its 32 hex digits without hyphens.
        /// </summary>
        public Task<CertificadoInfoDto> CertificadoEmpresaNuevaAsync(int codigo, byte[] archivo, string clave,
            string key)
        {
            var content = new MultipartFormDataContent("bradaren-" + Guid.Parse(key).ToString("N"))
            {
                { new ByteArrayContent(archivo), "archivo", "firma.p12" },
                { new StringContent(clave), "clave" }
            };

            // Passed as HttpContent, so SendAsync sends it as is instead of serializing it to
            // JSON.
            return SendAsync<CertificadoInfoDto>(HttpMethod.Post,
                $"api/platform-empresas/{codigo}/certificado", content, true, key);
        }

        public Task<LogoInfoDto> LogoEmpresaNuevaAsync(int codigo, byte[] archivo, string key)
            => SendAsync<LogoInfoDto>(HttpMethod.Put, $"api/platform-empresas/{codigo}/logo",
                new ByteArrayContent(archivo), true, key);

        public Task<PlatformCatalogSnapshotDto> GetCatalogAsync()
            => SendAsync<PlatformCatalogSnapshotDto>(HttpMethod.Get, "api/platform-catalog", elevated: true);

        /// <summary>
        /// Returns the new base id from the response, or 0 when the server answers with no content.
        /// </summary>
        public async Task<int> SaveBaseAsync(PlatformSaveBaseRequestDto input)
        {
            SaveBaseResponse response = await SendAsync<SaveBaseResponse>(
                    HttpMethod.Post, "api/platform-catalog/bases", input, true)
                .ConfigureAwait(false);
            return response?.baseDatosId ?? 0;
        }

        public Task<PlatformConnectionTestResultDto> TestConnectionAsync(PlatformConnectionTestRequestDto input)
            => SendAsync<PlatformConnectionTestResultDto>(HttpMethod.Post,
                "api/platform-catalog/bases/test", input, true);

        /// <summary>
        /// The empty anonymous object makes SendAsync send the JSON body {} instead of no body.
        /// </summary>
        public Task<List<PlatformDiscoveredCompanyDto>> DiscoverCompaniesAsync(int baseDatosId)
            => SendAsync<List<PlatformDiscoveredCompanyDto>>(HttpMethod.Post,
                $"api/platform-catalog/bases/{baseDatosId}/empresas/discover", new { }, elevated: true);

        public async Task<int> SaveCompanyAsync(PlatformSaveEmpresaRequestDto input)
        {
            SaveCompanyResponse response = await SendAsync<SaveCompanyResponse>(
                    HttpMethod.Post, "api/platform-catalog/empresas", input, true)
                .ConfigureAwait(false);
            return response?.empresaId ?? 0;
        }

        public Task<List<PlatformEmpresaLicenciaDto>> GetLicenciasAsync()
            => SendAsync<List<PlatformEmpresaLicenciaDto>>(
                HttpMethod.Get, "api/platform-catalog/licencias", elevated: true);

        public Task SaveLicenciaAsync(PlatformSaveLicenciaRequestDto input)
            => SendAsync<object>(HttpMethod.Put, "api/platform-catalog/licencias", input, true);

        public Task<List<PlatformServicioConfigDto>> GetConfigAsync()
            => SendAsync<List<PlatformServicioConfigDto>>(
                HttpMethod.Get, "api/platform-catalog/config", elevated: true);

        public Task SaveConfigAsync(PlatformServicioConfigUpdateDto input)
            => SendAsync<object>(HttpMethod.Put, "api/platform-catalog/config", input, true);

        /// <summary>
        /// take is clamped into 1..200 before it goes on the query string, e.g. 500 becomes 200,
        /// and 0 or -5 becomes 1.
        /// </summary>
        public Task<List<PlatformAuditDto>> GetAuditAsync(int take = 100)
            => SendAsync<List<PlatformAuditDto>>(HttpMethod.Get,
                $"api/platform-catalog/audit?take={Math.Max(1, Math.Min(200, take))}", elevated: true);

        public Task<SupportOwnerStatusDto> SupportOwnerAsync()
            => SendAsync<SupportOwnerStatusDto>(HttpMethod.Get, "api/platform-support/owner", elevated: true);

        public Task<SupportOwnerStatusDto> SupportAssignOwnerAsync(SupportOwnerAssignRequestDto input,
            string idempotencyKey = null)
            => SendAsync<SupportOwnerStatusDto>(HttpMethod.Post, "api/platform-support/owner/assign", input, true,
                idempotencyKey);

        public Task<SupportChallengeDto> SupportEnrollmentChallengeAsync(
            SupportEnrollmentChallengeRequestDto input, string idempotencyKey = null)
            => SendAsync<SupportChallengeDto>(HttpMethod.Post,
                "api/platform-support/devices/enrollment-challenge", input, true, idempotencyKey);

        public Task<SupportDeviceEnrollmentResponseDto> SupportEnrollDeviceAsync(SupportEnrollDeviceRequestDto input,
            string idempotencyKey = null)
            => SendAsync<SupportDeviceEnrollmentResponseDto>(HttpMethod.Post,
                "api/platform-support/devices/enroll", input, true, idempotencyKey);

        public Task<List<SupportDeviceDto>> SupportDevicesAsync()
            => SendAsync<List<SupportDeviceDto>>(HttpMethod.Get, "api/platform-support/devices", elevated: true);

        public Task SupportRevokeDeviceAsync(Guid supportDeviceId, string motivo, string idempotencyKey = null)
            => SendAsync<object>(HttpMethod.Post,
                $"api/platform-support/devices/{supportDeviceId:D}/revoke",
                new SupportRevokeDeviceRequestDto { Motivo = motivo }, true, idempotencyKey);

        /// <summary>
        /// estado is left out of the query when blank, pagina is raised to at least 1 and tamano is
        /// clamped to 1..500. For example, pagina 0 with tamano 1000 is sent as
        /// pagina=1&amp;tamano=500.
        /// </summary>
        public Task<VersionClienteListaDto> VersionesClientesAsync(bool soloActivas, string estado, int pagina = 1,
            int tamano = 500)
            => SendAsync<VersionClienteListaDto>(HttpMethod.Get,
                $"api/platform/versiones-clientes?soloActivas={(soloActivas ? "true" : "false")}"
                + (string.IsNullOrWhiteSpace(estado) ? "" : $"&estado={Uri.EscapeDataString(estado)}")
                + $"&pagina={Math.Max(1, pagina)}&tamano={Math.Max(1, Math.Min(500, tamano))}",
                elevated: true);

        public Task<VersionClienteResumenDto> VersionesClientesResumenAsync()
            => SendAsync<VersionClienteResumenDto>(
                HttpMethod.Get, "api/platform/versiones-clientes/resumen", elevated: true);

        public Task<AvisarVersionResultDto> AvisarVersionAsync(AvisarVersionRequestDto input,
            string idempotencyKey = null)
            => SendAsync<AvisarVersionResultDto>(
                HttpMethod.Post, "api/platform/versiones-clientes/avisar", input, true, idempotencyKey);

        /// <summary>
        /// A blank canal falls back to comercial.
        /// </summary>
        public Task<VersionClienteCoberturaDto> VersionesCoberturaAsync(string canal)
            => SendAsync<VersionClienteCoberturaDto>(HttpMethod.Get,
                "api/platform/versiones-clientes/cobertura?canal=" + Uri.EscapeDataString(
                    string.IsNullOrWhiteSpace(canal) ? "comercial" : canal),
                elevated: true);

        public void ClearSession()
        {
            _platformToken = null;
            _expiresAtUtc = default;
        }

        /// <summary>
        /// A body that already is HttpContent, such as the multipart or raw byte bodies above, is
        /// sent as is; any other body is serialized as JSON. An elevated call throws
        /// InvalidOperationException before sending when the session has expired.
        /// </summary>
        private async Task<T> SendAsync<T>(
            HttpMethod method,
            string path,
            object body = null,
            bool elevated = false,
            string idempotencyKey = null)
        {
            using var request = new HttpRequestMessage(method, path);

            if (body != null)
            {
                request.Content = body as HttpContent ?? JsonContent.Create(body);
            }

            if (elevated)
            {
                ApplyPlatformHeader(request);
            }

            // A blank key lets IdempotencyKeyHelper.Apply pick the key for this request; a
            // supplied key is applied exactly, so retries of one operation share it.
            if (string.IsNullOrWhiteSpace(idempotencyKey))
            {
                IdempotencyKeyHelper.Apply(request);
            }
            else
            {
                // El llamador ya fijó la key canónica (alta de empresa, etc.);
                // se aplica tal cual, sin regenerarla.
                IdempotencyKeyHelper.ApplyExact(request, idempotencyKey);
            }

            using var response = await _http.SendAsync(request).ConfigureAwait(false);
            // Non-success statuses throw before anything is read, so the checks below only see
            // successful responses.
            await EnsureSuccessAsync(response).ConfigureAwait(false);

            // A 204, a missing body or a declared length of zero return default(T), which is null
            // for the reference types used here. A body without a Content-Length header, such as a
            // chunked one, is still parsed.
            if (response.StatusCode == HttpStatusCode.NoContent || response.Content == null
                || response.Content.Headers.ContentLength == 0)
            {
                return default;
            }

            return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
        }

        private void ApplyPlatformHeader(HttpRequestMessage request)
        {
            if (!HasElevatedSession)
            {
                throw new InvalidOperationException("La sesión administrativa expiró. Ingrese nuevamente.");
            }

            // Add appends instead of replacing, so any old value is removed first to leave exactly
            // one header.
            request.Headers.Remove("X-Platform-Authorization");
            request.Headers.Add("X-Platform-Authorization", "Bearer " + _platformToken);
        }

        private void CaptureSession(PlatformElevationResponseDto response)
        {
            if (response == null || !response.Success || string.IsNullOrWhiteSpace(response.Token))
            {
                // The server's Error text is preferred; the generic message is used only when the
                // response is null or has no error text.
                throw new InvalidOperationException(response?.Error ?? "No se creó la sesión administrativa.");
            }

            _platformToken = response.Token;
            _expiresAtUtc = response.ExpiresAtUtc;
            // Publishes this instance as the current elevated client, replacing any previous one
            // even if that one still holds a session.
            _currentElevated = new WeakReference<PlatformAdminApiClient>(this);
        }

        private static async Task EnsureSuccessAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            // The exception message is the error detail that ApiErrorHelper reads from the
            // response.
            throw new HttpRequestException(await ApiErrorHelper.LeerDetalleAsync(response).ConfigureAwait(false));
        }

        /// <summary>
        /// Private shape for the save-base response, of which only the generated id is read;
        /// SaveCompanyResponse plays the same role for companies.
        /// </summary>
        private sealed class SaveBaseResponse
        {
            public int baseDatosId { get; set; }
        }

        private sealed class SaveCompanyResponse
        {
            public int empresaId { get; set; }
        }
    }
}
