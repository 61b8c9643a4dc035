// Stand-in: el servidor de actualizaciones (feed) del updater ZalvaDex. Sirve por HTTP, tal cual,
// los archivos de la carpeta que recibe como argumento: {canal}/latest.json y los paquetes .zip.
// Uso: dotnet Servidores.dll feed <puerto> <carpeta>
public static class ServidorFeed
{
    public static void Mapear(WebApplication app, string[] args)
    {
        var raiz = Path.GetFullPath(args[2]);
        app.MapGet("/{**ruta}", (string ruta) =>
        {
            var archivo = Path.GetFullPath(Path.Combine(raiz, ruta ?? ""));
            if (!archivo.StartsWith(raiz + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(archivo))
                return Results.NotFound();
            var tipo = archivo.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? "application/json" : "application/zip";
            return Results.File(File.ReadAllBytes(archivo), tipo);
        });
    }
}
