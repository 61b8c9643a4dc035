using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente web de las imágenes de artículos: una imagen por código de
    /// artículo, con caché en disco bajo LocalApplicationData\Bradaren\Cache.
    /// La versión de cada imagen va en el nombre del archivo de caché.
    /// </summary>
    public class ArticuloImagenApiClient
    {
        private const string Endpoint = "api/articulo-imagen";

        private readonly HttpClient _http;

        /// <summary>Diagnóstico opcional: nunca participa en la decisión.</summary>
        public Action<string> DiagnosticoLectura { get; set; }

        private void InformarLectura(string detalle)
        {
            try { DiagnosticoLectura?.Invoke(detalle); } catch { }
        }

        public ArticuloImagenApiClient() : this(HttpFactory.Instance) { }

        public ArticuloImagenApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Lista de imágenes que anuncia el servidor. Null si el servidor no
        /// responde o responde con error.
        /// </summary>
        public async Task<ArticuloImagenListaDto> ListarAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                using (var resp = await _http.GetAsync(Endpoint + "/lista", cancellationToken)
                                             .ConfigureAwait(false))
                {
                    InformarLectura("Lista HTTP=" + ((int)resp.StatusCode).ToString());
                    if (!resp.IsSuccessStatusCode) return null;

                    var lista = await resp.Content
                        .ReadFromJsonAsync<ArticuloImagenListaDto>()
                        .ConfigureAwait(false);
                    if (lista != null && lista.Imagenes == null)
                        lista.Imagenes = new List<ArticuloImagenItemDto>();
                    return lista;
                }
            }
            catch (Exception ex) when (EsFalloDeRed(ex))
            {
                InformarLectura("Lista Error=" + ex.GetType().Name);
                return null;   // sin respuesta útil: no se toca nada
            }
        }

        /// <summary>
        /// Índice por NombreBase para consultar cada artículo sin recorrer la
        /// lista entera. Las entradas con nombre vacío no se indexan.
        /// </summary>
        public static Dictionary<string, ArticuloImagenItemDto> Indice(ArticuloImagenListaDto lista)
        {
            var indice = new Dictionary<string, ArticuloImagenItemDto>(
                StringComparer.OrdinalIgnoreCase);
            if (lista?.Imagenes == null) return indice;

            foreach (var item in lista.Imagenes)
            {
                if (item == null || string.IsNullOrWhiteSpace(item.NombreBase)) continue;

                // Con duplicados gana la última entrada de la lista.
                indice[item.NombreBase] = item;
            }
            return indice;
        }

        /// <summary>
        /// Ruta de caché de la imagen SOLO si el archivo de la versión anunciada
        /// existe (ver RutaCache). Null en cualquier otro caso.
        /// </summary>
        public static string RutaCacheVigente(
            int empresaId, ArticuloImagenItemDto item)
        {
            string ruta = RutaCache(empresaId, item, crear: false);
            if (ruta == null || !File.Exists(ruta)) return null;
            return ruta;
        }

        /// <summary>
        /// La imagen del artículo <paramref name="codarticulo"/>: de la caché si
        /// existe la versión anunciada; si no, se descarga y se guarda en caché.
        /// </summary>
        public async Task<byte[]> ObtenerAsync(
            int empresaId,
            ArticuloImagenItemDto item,
            string codarticulo,
            CancellationToken cancellationToken = default)
        {
            if (item == null || string.IsNullOrWhiteSpace(codarticulo)) return null;

            byte[] enCache = LeerCache(RutaCache(empresaId, item, crear: false));
            if (enCache != null) return enCache;  // cache hit: cero HTTP

            byte[] descargado = await DescargarAsync(codarticulo, cancellationToken).ConfigureAwait(false);
            if (descargado == null) return null;  // sin red: conserva lo que ya había en pantalla

            GuardarCache(empresaId, item, descargado);
            return descargado;
        }

        /// <summary>
        /// Descarga la imagen del artículo. Null si no existe, si falla la red
        /// o si no es una imagen válida de hasta 2 MB.
        /// </summary>
        public async Task<byte[]> DescargarAsync(string codarticulo, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(codarticulo)) return null;

            try
            {
                string url = Endpoint + "?codarticulo=" + Uri.EscapeDataString(codarticulo.Trim());

                using (var resp = await _http.GetAsync(url, cancellationToken).ConfigureAwait(false))
                {
                    InformarLectura("Imagen Articulo=" + codarticulo + " HTTP=" + ((int)resp.StatusCode).ToString());
                    if (resp.StatusCode == HttpStatusCode.NotFound || !resp.IsSuccessStatusCode) return null;

                    var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (bytes == null || bytes.Length == 0 || bytes.Length > 2_000_000) return null;

                    return EmpresaMarcaAguaApiClient.EsImagen(bytes) ? bytes : null;
                }
            }
            catch (Exception ex) when (EsFalloDeRed(ex))
            {
                InformarLectura("Imagen Articulo=" + codarticulo + " Error=" + ex.GetType().Name);
                return null; // sin red: queda la imagen ya dibujada
            }
        }

        /// <summary>
        /// Sube la imagen de un artículo. Se valida el código, el tamaño y la
        /// firma del archivo antes de enviarla.
        /// </summary>
        public async Task<ArticuloImagenInfoDto> SubirAsync(
            string codarticulo, byte[] imagen, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(codarticulo))
                return Fallo("Guarde o elija un articulo antes de cargar su foto.", "INVALID_INPUT");

            if (ArticuloImagenContract.NombreBase(codarticulo) == null)
                return Fallo("El codigo del articulo no es valido para guardar una imagen.", "INVALID_INPUT");

            if (imagen == null || imagen.Length == 0)
                return Fallo("Seleccione una imagen.", "INVALID_INPUT");

            if (imagen.Length > 2_000_000)
                return Fallo(
                    "La imagen supera el limite de " + (2_000_000 / 1000000.0).ToString("0.0", CultureInfo.InvariantCulture) + " MB.",
                    "PAYLOAD_TOO_LARGE");

            if (!EmpresaMarcaAguaApiClient.EsImagen(imagen))
                return Fallo("El archivo no es una imagen PNG, JPG, GIF o BMP.", "INVALID_INPUT");

            string url = Endpoint + "?codarticulo=" + Uri.EscapeDataString(codarticulo.Trim());

            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Put, url))
                {
                    request.Content = new ByteArrayContent(imagen);
                    request.Content.Headers.ContentType =
                        new MediaTypeHeaderValue("application/octet-stream");
                    IdempotencyKeyHelper.Apply(request);

                    using (var resp = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false))
                        return await LeerInfoAsync(resp).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (EsFalloDeRed(ex))
            {
                return Fallo("No se pudo conectar con el servidor para subir la imagen.", "NETWORK");
            }
        }

        /// <summary>Carpeta de caché de las imágenes de artículo de una empresa.</summary>
        public static string DirectorioCache(int empresaId, bool crear)
        {
            if (empresaId <= 0) return null;

            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrWhiteSpace(local)) return null;

            string raiz = Path.GetFullPath(Path.Combine(local, "Bradaren", "Cache", "ArticulosImagen"));
            string destino = Path.GetFullPath(Path.Combine(raiz,
                empresaId.ToString(CultureInfo.InvariantCulture)));

            try
            {
                if (crear) Directory.CreateDirectory(destino);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return null;
            }

            return destino;
        }

        /// <summary>NombreBase__&lt;ticks&gt;_&lt;bytes&gt;&lt;extension&gt;.</summary>
        private static string RutaCache(int empresaId, ArticuloImagenItemDto item, bool crear)
        {
            if (item == null || string.IsNullOrWhiteSpace(item.NombreBase)) return null;

            // Se confirma que nombre y extensión no traigan caracteres de ruta
            // antes de armar un archivo en disco.
            if (item.NombreBase.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;

            string extension = item.Extension ?? "";
            if (extension.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;

            string carpeta = DirectorioCache(empresaId, crear);
            if (carpeta == null) return null;

            // La versión del nombre son los ticks de FechaUtc; si no se puede
            // leer la fecha queda 0.
            long tskCache = 0;
            if (DateTime.TryParse(
                item.FechaUtc,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                out DateTime fecha))
                tskCache = fecha.Ticks;

            string archivo = string.Format(CultureInfo.InvariantCulture,
                "{0}__{1}_{2}{3}", item.NombreBase, tskCache, item.Bytes, extension);
            return Path.Combine(carpeta, archivo);
        }

        private static byte[] LeerCache(string ruta)
        {
            if (ruta == null || !File.Exists(ruta)) return null;

            try
            {
                var info = new FileInfo(ruta);
                if (info.Length <= 0 || info.Length > 2_000_000) return null;

                byte[] bytes = File.ReadAllBytes(ruta);
                return EmpresaMarcaAguaApiClient.EsImagen(bytes) ? bytes : null;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reemplazo vía archivo temporal y poda de versiones viejas del mismo
        /// artículo. Best effort: nunca tumba al formulario.
        /// </summary>
        private static void GuardarCache(int empresaId, ArticuloImagenItemDto item, byte[] bytes)
        {
            try
            {
                string ruta = RutaCache(empresaId, item, crear: true);
                if (ruta == null) return;

                string temporal = ruta + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllBytes(temporal, bytes);
                if (File.Exists(ruta)) File.Delete(ruta);
                File.Move(temporal, ruta);

                // Del mismo NombreBase queda solo la versión recién guardada.
                // Los archivos bloqueados se ignoran y se reintenta en el
                // próximo guardado.
                string carpeta = Path.GetDirectoryName(ruta);
                string conservar = Path.GetFileName(ruta);
                foreach (string viejo in Directory.GetFiles(carpeta, item.NombreBase + "__*"))
                {
                    if (string.Equals(Path.GetFileName(viejo), conservar, StringComparison.OrdinalIgnoreCase))
                        continue;
                    try { File.Delete(viejo); }
                    catch (Exception exOld) when (exOld is IOException || exOld is UnauthorizedAccessException) { }
                }
            }
            catch (Exception)
            {
                // Una imagen no puede tumbar al operador.
            }
        }

        private static bool EsFalloDeRed(Exception ex)
        {
            return ex is HttpRequestException
                || ex is TaskCanceledException
                || ex is IOException
                || ex is JsonException
                || ex is NotSupportedException;
        }

        /// <summary>
        /// Lee la respuesta JSON del servidor; si no trae una respuesta válida,
        /// devuelve un fallo con un mensaje según el estado HTTP.
        /// </summary>
        private static async Task<ArticuloImagenInfoDto> LeerInfoAsync(HttpResponseMessage resp)
        {
            try
            {
                if (resp.Content != null)
                {
                    var info = await resp.Content
                        .ReadFromJsonAsync<ArticuloImagenInfoDto>()
                        .ConfigureAwait(false);
                    if (info != null)
                    {
                        if (!info.Exito && string.IsNullOrWhiteSpace(info.Error))
                            info.Error = MensajePorEstado(resp.StatusCode);
                        return info;
                    }
                }
            }
            catch (Exception ex)
                when (ex is JsonException || ex is NotSupportedException
                   || ex is ArgumentNullException || ex is HttpRequestException)
            {
                // Cae al mensaje por estado.
            }

            return Fallo(
                MensajePorEstado(resp.StatusCode),
                "HTTP_" + ((int)resp.StatusCode).ToString());
        }

        private static string MensajePorEstado(HttpStatusCode estado)
        {
            if (estado == HttpStatusCode.Forbidden)
                return "No tiene permiso para modificar articulos.";
            if (estado == HttpStatusCode.Unauthorized)
                return "La sesion vencio. Vuelva a ingresar.";
            if (estado == HttpStatusCode.RequestEntityTooLarge)
                return "La imagen es demasiado grande.";
            return "El servidor no devolvio una respuesta valida (HTTP " + ((int)estado).ToString() + ").";
        }

        private static ArticuloImagenInfoDto Fallo(string error, string code)
        {
            return new ArticuloImagenInfoDto { Exito = false, Error = error, Code = code };
        }
    }
}
