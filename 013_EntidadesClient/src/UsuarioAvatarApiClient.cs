using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente del API de fotos de perfil.
    ///
    /// Cachea cada imagen en disco con su ETag: la primera carga baja la imagen completa y las
    /// siguientes preguntan al servidor con If-None-Match, que contesta 304 sin cuerpo cuando la
    /// foto no cambio.
    /// </summary>
    public class UsuarioAvatarApiClient
    {
        private readonly HttpClient _http;
        private readonly string _particion;
        private const string Endpoint = "api/usuario-avatar/";

        // Serializa el pedido por archivo dentro del proceso: dos pedidos del mismo avatar no se
        // pisan las escrituras ni reiteran la descarga.
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> Candados
            = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        // Limite del peso de la imagen antes de mandarla por la red.
        private const int LimiteBytes = 1_500_000;

        public UsuarioAvatarApiClient(string particion)
            : this(HttpFactory.LongInstance, particion)
        {
        }

        public UsuarioAvatarApiClient(HttpClient http, string particion)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _particion = SanearParticion(string.IsNullOrWhiteSpace(particion) ? "general" : particion);
        }

        /// <summary>
        /// Bytes de la foto del usuario. Usa la copia local si todavia es vigente (revalida con
        /// ETag). Devuelve null si el usuario no tiene foto. No lanza ante fallos de red: con copia
        /// local devuelve la copia; sin nada, null.
        /// </summary>
        public async Task<byte[]> ObtenerAsync(string usuario, string versionConocida, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(usuario))
                return null;

            var archivo = RutaCache(usuario, crear: true);
            var archivoEtag = archivo + ".etag";

            var candado = Candados.GetOrAdd(archivo, _ => new SemaphoreSlim(1, 1));
            await candado.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                var etagLocal = File.Exists(archivoEtag) ? File.ReadAllText(archivoEtag).Trim() : null;
                var hayCopia = File.Exists(archivo) && !string.IsNullOrEmpty(etagLocal);

                // Si la versión del pedido coincide con la de la copia, se sirve de disco sin red.
                if (hayCopia && !string.IsNullOrWhiteSpace(versionConocida)
                    && string.Equals(etagLocal.Trim('"'), versionConocida.Trim('"'), StringComparison.OrdinalIgnoreCase))
                {
                    return File.ReadAllBytes(archivo);
                }

                // Una version conocida vacia indica que el usuario no tiene foto: no se pregunta en balde.
                if (versionConocida != null && versionConocida.Length == 0)
                {
                    Quitar(archivo, archivoEtag);
                    return null;
                }

                using var req = new HttpRequestMessage(HttpMethod.Get, Endpoint + Uri.EscapeDataString(usuario.Trim()));
                var etagRemoto = hayCopia && EntityTagHeaderValue.TryParse(etagLocal, out var etagParseado) ? etagParseado : null;
                if (etagRemoto != null) req.Headers.IfNoneMatch.Add(etagRemoto);

                using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);

                if (resp.StatusCode == HttpStatusCode.NotModified && hayCopia)
                    return File.ReadAllBytes(archivo);

                if (resp.StatusCode == HttpStatusCode.NotFound)
                {
                    Quitar(archivo, archivoEtag);
                    return null;
                }

                if (!resp.IsSuccessStatusCode)
                    return hayCopia ? File.ReadAllBytes(archivo) : null;

                var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var etagNuevo = resp.Headers.ETag?.ToString();

                var tmp = archivo + ".tmp";
                File.WriteAllBytes(tmp, bytes);
                if (File.Exists(archivo))
                    File.Replace(tmp, archivo, null);
                else
                    File.Move(tmp, archivo);

                if (!string.IsNullOrWhiteSpace(etagNuevo))
                    File.WriteAllText(archivoEtag, etagNuevo);

                return bytes;
            }
            catch (Exception ex) when (ex is HttpRequestException
                                       || ex is TaskCanceledException
                                       || ex is IOException
                                       || ex is UnauthorizedAccessException)
            {
                return File.Exists(archivo) ? TryLeer(archivo) : null;
            }
            finally
            {
                candado.Release();
            }
        }

        /// <summary>
        /// Guarda la foto del usuario logueado. Envia los bytes con el content type indicado
        /// (image/png si no se indica).
        /// </summary>
        public async Task<UsuarioAvatarInfoDto> GuardarPropioAsync(byte[] imagen, string contentType, CancellationToken ct = default)
        {
            if (imagen == null || imagen.Length == 0)
                return new UsuarioAvatarInfoDto { Exito = false, Error = "Imagen requerida.", Code = "INVALID_INPUT" };
            if (imagen.Length > LimiteBytes)
                return new UsuarioAvatarInfoDto { Exito = false, Error = "La imagen supera 1,5 MB.", Code = "PAYLOAD_TOO_LARGE" };

            using var req = new HttpRequestMessage(HttpMethod.Put, Endpoint + "me")
            {
                Content = new ByteArrayContent(imagen)
            };
            req.Content.Headers.ContentType = new MediaTypeHeaderValue(
                string.IsNullOrWhiteSpace(contentType) ? "image/png" : contentType);
            IdempotencyKeyHelper.ApplyExact(req, IdempotencyKeyHelper.NewKey());

            using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
            return await LeerAsync(resp).ConfigureAwait(false);
        }

        /// <summary>Quita la foto del usuario logueado.</summary>
        public async Task<UsuarioAvatarInfoDto> QuitarPropioAsync(CancellationToken ct = default)
        {
            using var req = new HttpRequestMessage(HttpMethod.Delete, Endpoint + "me");
            IdempotencyKeyHelper.ApplyExact(req, IdempotencyKeyHelper.NewKey());
            using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
            return await LeerAsync(resp).ConfigureAwait(false);
        }

        /// <summary>Forzar refresco de la copia local de un usuario (tras subir/borrar su foto).</summary>
        public void OlvidarCache(string usuario)
        {
            try
            {
                var archivo = RutaCache(usuario, crear: false);
                Quitar(archivo, archivo + ".etag");
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
            }
        }

        private static async Task<UsuarioAvatarInfoDto> LeerAsync(HttpResponseMessage resp)
        {
            UsuarioAvatarInfoDto dto = null;
            try { dto = await resp.Content.ReadFromJsonAsync<UsuarioAvatarInfoDto>().ConfigureAwait(false); }
            catch (Exception) { }

            return dto ?? new UsuarioAvatarInfoDto
            {
                Exito = resp.IsSuccessStatusCode,
                Error = resp.IsSuccessStatusCode ? null : $"El servidor respondio {(int)resp.StatusCode}.",
                Code = resp.IsSuccessStatusCode ? null : $"HTTP_{(int)resp.StatusCode}"
            };
        }

        private string RutaCache(string usuario, bool crear)
        {
            var raiz = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrWhiteSpace(raiz))
                throw new IOException("No se encontro la carpeta local de la aplicacion.");

            var dir = Path.Combine(raiz, "Bradaren", "Cache", "Avatares", _particion);
            if (crear) Directory.CreateDirectory(dir);

            var claveArchivo = $"u-{BitConverter.ToString(Encoding.UTF8.GetBytes(usuario.Trim().ToLowerInvariant())).Replace("-", string.Empty).ToLowerInvariant()}";
            return Path.Combine(dir, $"{claveArchivo}.img");
        }

        private static string SanearParticion(string texto)
        {
            var sb = new StringBuilder();
            foreach (var c in texto.Trim())
                sb.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_');
            return sb.Length == 0 ? "general" : sb.ToString();
        }

        private static void Quitar(string archivo, string archivoEtag)
        {
            if (File.Exists(archivo)) File.Delete(archivo);
            if (File.Exists(archivoEtag)) File.Delete(archivoEtag);
        }

        private static byte[] TryLeer(string archivo)
        {
            try { return File.ReadAllBytes(archivo); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { return null; }
        }
    }
}
