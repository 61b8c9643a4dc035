using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente del catálogo de configuración de la empresa. El logo del RIDE se
    /// baja del servidor y se guarda en LocalApplicationData\Bradaren\Cache\Logos\{codempresa}.
    /// </summary>
    public class CatalogoConfigApiClient
    {
        private const int MaxBytesLogo = 1_500_000;

        private readonly HttpClient _http;

        public CatalogoConfigApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Ruta local del logo de la empresa. "" si la empresa no tiene logo; si el
        /// servidor no responde queda la copia ya guardada.
        /// </summary>
        public async Task<string> ObtenerRutaLogoCacheAsync(int codempresa)
        {
            string carpeta = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Bradaren", "Cache", "Logos", codempresa.ToString(CultureInfo.InvariantCulture));
            string ruta = Path.Combine(carpeta, "logo.png");

            byte[] bytes;
            try
            {
                using var resp = await _http.GetAsync($"api/catalogo-config/logo?codempresa={codempresa}").ConfigureAwait(false);
                if (resp.StatusCode == HttpStatusCode.NotFound)
                {
                    if (File.Exists(ruta)) File.Delete(ruta);
                    return "";
                }
                resp.EnsureSuccessStatusCode();
                bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException)
            {
                return File.Exists(ruta) ? ruta : "";
            }
            catch (TaskCanceledException)
            {
                return File.Exists(ruta) ? ruta : "";
            }

            if (bytes == null || bytes.Length == 0 || bytes.Length > MaxBytesLogo || !EmpresaMarcaAguaApiClient.EsImagen(bytes))
                return "";

            Directory.CreateDirectory(carpeta);
            string temporal = ruta + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllBytes(temporal, bytes);
            if (File.Exists(ruta)) File.Delete(ruta);
            File.Move(temporal, ruta);
            return ruta;
        }
    }
}
