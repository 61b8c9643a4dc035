namespace ZalvaDex.Core;

/// <summary>
/// Lo que el updater cierra, relanza y nunca pisa segun el producto de un canal.
/// </summary>
public sealed class ProductProfile
{
    public string Producto { get; init; }
    public string ExePrincipal { get; init; }
    /// <summary>Nombres de proceso, sin extension, que se cierran antes de aplicar y se relanzan.</summary>
    public string[] ProcesosGestionados { get; init; }
    /// <summary>Rutas relativas a la instalacion que ningun paquete puede escribir ni eliminar.</summary>
    public string[] ArchivosPreservados { get; init; }

    /// <summary>Lanza, como <see cref="UpdateChannel.Producto"/>, si el canal no es conocido.</summary>
    public static ProductProfile ParaCanal(string canal)
    {
        var producto = UpdateChannel.Producto(canal);
        return new ProductProfile
        {
            Producto = producto,
            ExePrincipal = "Bradaren.exe",
            ProcesosGestionados = ["Bradaren", "Bradaren2", "Bradaren3"],
            // Legacy guarda en su .config la cadena de conexion del equipo; Comercial la recibe del paquete.
            ArchivosPreservados = producto == UpdateChannel.ProductoLegacy
                ? ["version.cfg", "Updater/appsettings.json", "Bradaren.exe.config"]
                : ["version.cfg", "Updater/appsettings.json"],
        };
    }
}
