// Stand-in: un programa que levanta, en 127.0.0.1, uno de los servidores externos que el producto llama.
// Uso: dotnet Servidores.dll <servidor> <puerto> [argumentos del servidor]
// Cada servidor es una clase estática Servidor<Nombre> con Mapear(WebApplication, string[]) y,
// si lo necesita, Configurar(WebApplicationBuilder, string[]).
using System.Reflection;

if (args.Length < 2)
{
    Console.Error.WriteLine("Uso: Servidores <servidor> <puerto> [argumentos]");
    return 2;
}
var tipo = typeof(Program).Assembly.GetTypes()
    .FirstOrDefault(t => t.Name.Equals("Servidor" + args[0], StringComparison.OrdinalIgnoreCase));
if (tipo == null)
{
    Console.Error.WriteLine("Servidor desconocido: " + args[0]);
    return 2;
}
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.UseUrls($"http://127.0.0.1:{int.Parse(args[1])}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
tipo.GetMethod("Configurar", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, new object[] { builder, args });
var app = builder.Build();
tipo.GetMethod("Mapear", BindingFlags.Public | BindingFlags.Static)!.Invoke(null, new object[] { app, args });
app.Run();
return 0;
