using System.IO;
using System.Threading.Tasks;
using Entidades.Client;
using Xunit;

namespace EntidadesClient.Tests
{
    /// <summary>Archivos subidos a la API del ERP con StorageApiClient.</summary>
    [Collection("erp")]
    public class ArchivosTests
    {
        // Un archivo subido con su origen se halla por ese origen y se descarga con los mismos bytes.
        [Fact]
        public async Task Archivo_guardado_se_lee_por_origen_y_con_sus_bytes()
        {
            await Sesion.IniciarAsync();
            var st = new StorageApiClient();
            byte[] bytes = { 1, 2, 3, 4, 5 };
            var origen = Sesion.Codigo();
            var subido = await st.SubirArchivoAsync(new MemoryStream(bytes), "cinco.bin", "application/octet-stream", "otro", "factura", origen);
            var hallado = Assert.Single(await st.ListarPorOrigenAsync("factura", origen));
            Assert.Equal((subido.FileId, "cinco.bin", 5L), (hallado.FileId, hallado.NombreOriginal, hallado.Tamano));
            Assert.Equal(bytes, await st.DescargarBytesAsync(hallado.FileId));
        }
    }
}
