using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Jala las marcas de agua de las empresas desde la API.
    ///
    /// Lo que se baja SI se guarda en disco.
    ///
    /// Cache:
    ///   %LocalAppData%\Bradaren\Cache\MarcasAgua\{codempresa}\{nombre}__{ticks}_{bytes}.{ext}
    ///
    /// El directorio se parte por codempresa, por eso una marca de OTRA empresa
    /// jamas se reusa aqui aunque el archivo se llame igual. El nombre incluye la
    /// fecha de modificacion y el tamano, asi que una marca re-subida se descarga
    /// otra vez y la vigente jamas se sirve vieja.
    /// </summary>
    public class EmpresaMarcaAguaApiClient
    {
        private const string Endpoint = "api/empresa-assets/marcas-agua";

        private readonly HttpClient _http;
        private readonly int? _codempresa;

        /// <summary>
        /// Marca de agua de la empresa del token de sesion.
        /// </summary>
        public EmpresaMarcaAguaApiClient() : this(HttpFactory.Instance, null) { }

        /// <summary>
        /// Administrar la marca de una empresa puntual.
        /// </summary>
        public EmpresaMarcaAguaApiClient(int codempresa)
            : this(HttpFactory.Instance, codempresa) { }

        /// <summary>Inyeccion de prueba.</summary>
        public EmpresaMarcaAguaApiClient(HttpClient http)
            : this(http, null) { }

        /// <summary>Inyeccion de prueba sobre una empresa puntual.</summary>
        public EmpresaMarcaAguaApiClient(HttpClient http, int? codempresa)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _codempresa = codempresa is > 0 ? codempresa : null;
        }

        /// <summary>
        /// Sufijo "?codempresa=" o "&amp;codempresa=" segun venga la ruta armada.
        /// Vacio cuando se administra la empresa de la sesion.
        /// </summary>
        private string SufijoEmpresa(bool yaHayQuery)
        {
            if (_codempresa == null) return string.Empty;
            return (yaHayQuery ? '&' : '?') + "codempresa=" + _codempresa.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Empresa que manda en la cache. Usa la explicita si la hay; si no, la
        /// de la sesion. Sin ninguna de las dos no se cachea.
        /// </summary>
        private int EmpresaCache()
        {
            if (_codempresa != null) return _codempresa.Value;
            return HttpFactory.TryGetSessionTenant(out int sessionTenant) ? sessionTenant : 0;
        }

        // ---------- consulta ----------

        /// <summary>
        /// Las marcas vigentes de la empresa.
        /// Lista vacia si no tiene ninguna o si el servidor respondio con error.
        /// </summary>
        public async Task<List<MarcaAguaItemDto>> ListarAsync(CancellationToken cancellationToken = default)
        {
            using var resp = await _http.GetAsync(Endpoint + SufijoEmpresa(false), cancellationToken).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode) return new List<MarcaAguaItemDto>();

            var lista = await resp.Content.ReadFromJsonAsync<MarcaAguaListaDto>().ConfigureAwait(false);
            return lista != null && lista.Archivos != null
                ? lista.Archivos
                : new List<MarcaAguaItemDto>();
        }

        /// <summary>
        /// <c>true</c> si el catalogo de marcas de agua de la empresa responde con
        /// exito; <c>false</c> si responde con error o no hay conexion.
        /// </summary>
        public async Task<bool> PuedeAdministrarAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                using var resp = await _http.GetAsync(Endpoint + SufijoEmpresa(false), cancellationToken).ConfigureAwait(false);
                return resp.IsSuccessStatusCode;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        // ---------- imagen ----------

        /// <summary>
        /// Bytes de la imagen. Usa la copia en cache si la hay y baja del servidor
        /// si no.
        ///
        /// Devuelve <c>null</c> cuando el item no trae archivo o el servidor no
        /// devuelve una imagen valida.
        /// </summary>
        public async Task<byte[]> ObtenerImagenAsync(MarcaAguaItemDto? item, CancellationToken cancellationToken = default)
        {
            if (item == null || string.IsNullOrWhiteSpace(item.Archivo)) return null;

            string rutaCache = RutaCache(item);

            byte[]? enCache = LeerCache(rutaCache);
            if (enCache != null) return enCache;

            byte[]? bajado = await DescargarAsync(item.Archivo, cancellationToken).ConfigureAwait(false);
            if (bajado == null) return null;

            GuardarCache(rutaCache, bajado, item.Archivo);

            return bajado;
        }

        private async Task<byte[]?> DescargarAsync(string archivo, CancellationToken cancellationToken)
        {
            string ruta = Endpoint + "/imagen?archivo=" + Uri.EscapeDataString(archivo) + SufijoEmpresa(true);

            using var resp = await _http.GetAsync(ruta, cancellationToken).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound) return null;
            if (!resp.IsSuccessStatusCode) return null;

            byte[] buffer = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

            // Una respuesta que no se puede dibujar no debe llegar al documento ni a la cache.
            if (buffer == null || buffer.Length == 0 || buffer.Length > 1_500_000) return null;
            return EsImagen(buffer) ? buffer : null;
        }

        // ---------- administracion ----------

        /// <summary>
        /// Sube una imagen como marca de agua nueva. Solo acepta PNG, JPG, GIF o
        /// BMP de hasta 1.5 MB.
        /// </summary>
        public async Task<MarcaAguaInfoDto> SubirAsync(byte[] imagen, string nombreArchivo, CancellationToken cancellationToken = default)
        {
            if (imagen == null || imagen.Length == 0)
                return Fallo("Seleccione una imagen.", "INVALID_INPUT");
            if (imagen.Length > 1_500_000)
                return Fallo("La imagen supera el limite de " + (1.5).ToString("0.0", CultureInfo.InvariantCulture) + " MB.", "PAYLOAD_TOO_LARGE");
            if (!EsImagen(imagen))
                return Fallo("El archivo no es una imagen PNG, JPG, GIF o BMP.", "INVALID_INPUT");

            string ruta = Endpoint + "?nombre=" + Uri.EscapeDataString(nombreArchivo ?? "marca-de-agua") + SufijoEmpresa(true);

            using var request = new HttpRequestMessage(HttpMethod.Put, ruta);
            request.Content = new ByteArrayContent(imagen);
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            IdempotencyKeyHelper.Apply(request);

            using var resp = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            return await LeerInfoAsync(resp).ConfigureAwait(false);
        }

        /// <summary>
        /// Elimina una marca de agua en el servidor y, si tuvo exito, la saca de la
        /// cache local.
        /// </summary>
        public async Task<MarcaAguaInfoDto> EliminarAsync(string archivo, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(archivo))
                return Fallo("Seleccione una marca de agua.", "INVALID_INPUT");

            string ruta = Endpoint + "?archivo=" + Uri.EscapeDataString(archivo) + SufijoEmpresa(true);

            using var request = new HttpRequestMessage(HttpMethod.Delete, ruta);
            IdempotencyKeyHelper.Apply(request);

            using var resp = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            MarcaAguaInfoDto info = await LeerInfoAsync(resp).ConfigureAwait(false);

            if (info.Exito) BorrarDelCache(archivo);

            return info;
        }

        /// <summary>
        /// Copia una marca de agua a otra empresa.
        /// </summary>
        public async Task<MarcaAguaInfoDto> CopiarAsync(string archivo, int codempresaDestino, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(archivo))
                return Fallo("Seleccione una marca de agua.", "INVALID_INPUT");
            if (codempresaDestino <= 0)
                return Fallo("Seleccione la empresa de destino.", "INVALID_INPUT");

            string ruta = Endpoint + "/copiar?archivo=" + Uri.EscapeDataString(archivo)
                        + "&codempresaDestino=" + codempresaDestino.ToString(CultureInfo.InvariantCulture)
                        + SufijoEmpresa(true);

            using var request = new HttpRequestMessage(HttpMethod.Post, ruta);
            IdempotencyKeyHelper.Apply(request);

            using var resp = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            return await LeerInfoAsync(resp).ConfigureAwait(false);
        }

        /// <summary>
        /// Limpia la cache de esta empresa de las marcas de agua que ya no van: se
        /// borraron, o alguien re-subio la imagen y el nombre nuevo las dejo huerfanas.
        /// <paramref name="vigentes"/> es la respuesta entera.
        /// </summary>
        public void PurgarCache(IEnumerable<MarcaAguaItemDto> vigentes)
        {
            string carpeta = DirectorioCache(false, EmpresaCache());
            if (carpeta == null || !Directory.Exists(carpeta)) return;

            var validas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (vigentes != null)
            {
                foreach (var item in vigentes)
                {
                    if (item == null || string.IsNullOrWhiteSpace(item.Archivo)) continue;
                    string ruta = RutaCache(item);
                    if (ruta != null) validas.Add(Path.GetFileName(ruta));
                }
            }

            try
            {
                foreach (var archivo in Directory.GetFiles(carpeta))
                {
                    if (!validas.Contains(Path.GetFileName(archivo))) TryBorrar(archivo);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
        }

        // ---------- cache ----------

        /// <summary>Carpeta de cache en la sesion activa. <c>null</c> sin sesion.</summary>
        public static string? DirectorioCache(bool crear)
        {
            if (!HttpFactory.TryGetSessionTenant(out int codempresa) || codempresa <= 0) return null;
            return DirectorioCache(crear, codempresa);
        }

        /// <summary>
        /// Carpeta propia de una empresa dentro de la cache, confinada bajo la raiz.
        /// <c>null</c> si la ruta sale de la raiz o pasa por un reparse point.
        /// </summary>
        public static string? DirectorioCache(bool crear, int codempresa)
        {
            if (codempresa <= 0) return null;

            string? basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrWhiteSpace(basePath)) return null;

            string baseFull = Path.GetFullPath(basePath);
            string raiz = Path.GetFullPath(Path.Combine(baseFull, "Bradaren", "Cache", "MarcasAgua"));
            string carpeta = Path.GetFullPath(Path.Combine(raiz, codempresa.ToString(CultureInfo.InvariantCulture)));

            if (!carpeta.StartsWith(raiz.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
                    StringComparison.OrdinalIgnoreCase))
                return null;

            try
            {
                if (crear) Directory.CreateDirectory(carpeta);
                if (ContieneReparsePoint(baseFull, carpeta)) return null;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return null;
            }

            return carpeta;
        }

        private string? RutaCache(MarcaAguaItemDto item)
        {
            string? carpeta = DirectorioCache(false, EmpresaCache());
            if (carpeta == null) return null;

            // De este valor sale una ruta de archivo: no se admite un nombre con
            // caracteres invalidos.
            if (item.Archivo.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;

            string nombre = Path.GetFileNameWithoutExtension(item.Archivo);
            string ext = Path.GetExtension(item.Archivo);

            // La fecha entra en el nombre: al re-subir la misma marca la fecha cambia
            // y la copia vieja deja de coincidir. Sin eso imprimiria la imagen anterior.
            long ticks = 0;
            if (DateTime.TryParse(item.FechaUtc, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime fecha))
                ticks = fecha.Ticks;

            string nombreLocal = string.Format(CultureInfo.InvariantCulture, "{0}__{1}_{2}{3}", nombre, ticks, item.Bytes, ext);
            return Path.Combine(carpeta, nombreLocal);
        }

        private static byte[]? LeerCache(string? ruta)
        {
            if (ruta == null || !File.Exists(ruta)) return null;

            try
            {
                var info = new FileInfo(ruta);
                if (info.Length <= 0 || info.Length > 1_500_000) return null;

                byte[] bytes = File.ReadAllBytes(ruta);
                return EsImagen(bytes) ? bytes : null;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return null;
            }
        }

        private void GuardarCache(string? ruta, byte[] bytes, string archivo)
        {
            if (ruta == null) return;

            try
            {
                if (DirectorioCache(true, EmpresaCache()) == null) return;

                string temporal = ruta + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllBytes(temporal, bytes);

                if (File.Exists(ruta)) File.Delete(ruta);
                File.Move(temporal, ruta);

                BorrarVariantesViejas(ruta, archivo);
            }
            catch (Exception)
            {
                // Sin cache la imagen se vuelve a bajar; no justifica abortar la impresion.
            }
        }

        /// <summary>
        /// Borra las copias de la misma marca con otra fecha o tamano y deja solo
        /// la vigente.
        /// </summary>
        private static void BorrarVariantesViejas(string rutaVigente, string archivo)
        {
            string? carpeta = Path.GetDirectoryName(rutaVigente);
            if (carpeta == null) return;

            string prefijo = Path.GetFileNameWithoutExtension(archivo) + "__*";
            string actual = Path.GetFileName(rutaVigente);

            foreach (var f in Directory.GetFiles(carpeta, prefijo))
            {
                if (!string.Equals(Path.GetFileName(f), actual, StringComparison.OrdinalIgnoreCase)) TryBorrar(f);
            }
        }

        /// <summary>
        /// Saca de la cache todas las copias de una marca que se borro.
        /// </summary>
        private void BorrarDelCache(string archivo)
        {
            string? carpeta = DirectorioCache(false, EmpresaCache());
            if (carpeta == null || !Directory.Exists(carpeta)) return;

            try
            {
                string prefijo = Path.GetFileNameWithoutExtension(archivo) + "__*";
                foreach (var f in Directory.GetFiles(carpeta, prefijo)) TryBorrar(f);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
        }

        private static void TryBorrar(string ruta)
        {
            try { File.Delete(ruta); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
        }

        /// <summary>
        /// Un reparse point a mitad del camino permitiria que un enlace simbolico
        /// hiciera crear o borrar fuera de la cache. Se comprueba desde la base hasta
        /// la carpeta antes de tocar el disco.
        /// </summary>
        private static bool ContieneReparsePoint(string raiz, string carpeta)
        {
            string actual = carpeta;
            while (!string.IsNullOrEmpty(actual) && actual.Length >= raiz.Length && Directory.Exists(actual))
            {
                if ((File.GetAttributes(actual) & FileAttributes.ReparsePoint) != 0) return true;
                if (string.Equals(actual, raiz, StringComparison.OrdinalIgnoreCase)) break;
                actual = Path.GetDirectoryName(actual) ?? string.Empty;
            }

            return false;
        }

        /// <summary>
        /// Reconoce la imagen por la firma del formato (PNG, JPEG, GIF o BMP), no
        /// por el nombre.
        /// </summary>
        internal static bool EsImagen(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 4) return false;

            if (bytes.Length >= 8
                && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47
                && bytes[4] == 0x0D && bytes[5] == 0x0A && bytes[6] == 0x1A && bytes[7] == 0x0A)
                return true;

            if (bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF) return true;   // JPEG

            if (bytes.Length >= 6 && bytes[0] == 0x47 && bytes[1] == 0x49 && bytes[2] == 0x46
                && bytes[3] == 0x38 && (bytes[4] == 0x37 || bytes[4] == 0x39) && bytes[5] == 0x61)
                return true;                                                             // GIF

            if (bytes[0] == 0x42 && bytes[1] == 0x4D) return true;                       // BMP

            return false;
        }

        private static async Task<MarcaAguaInfoDto> LeerInfoAsync(HttpResponseMessage resp)
        {
            try
            {
                if (resp.Content != null)
                {
                    var info = await resp.Content
                        .ReadFromJsonAsync<MarcaAguaInfoDto>()
                        .ConfigureAwait(false);
                    if (info != null) return info;
                }
            }
            catch (Exception ex) when (ex is System.Text.Json.JsonException || ex is NotSupportedException
                                       || ex is ArgumentNullException || ex is HttpRequestException) { }

            return Fallo("El servidor no devolvio una respuesta valida (HTTP " + (int)resp.StatusCode + ").",
                "HTTP_" + (int)resp.StatusCode);
        }

        private static MarcaAguaInfoDto Fallo(string error, string code)
        {
            return new MarcaAguaInfoDto { Exito = false, Error = error, Code = code };
        }
    }
}
