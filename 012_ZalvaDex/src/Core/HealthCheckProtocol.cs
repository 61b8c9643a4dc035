using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>
/// Protocolo entre el updater y el arranque de la app, sobre un pipe nombrado propio.
///
/// El updater lanza la app con la bandera de comprobacion y los datos de la
/// operacion (id, token, pipe, version y producto esperados); la app se conecta al
/// pipe y reporta por el las etapas de su arranque.
/// </summary>
public static class HealthCheckProtocol
{
    /// <summary>Bandera que identifica una invocacion de comprobacion.</summary>
    public const string Bandera = "--bradaren-healthcheck";
    /// <summary>
    /// Values are taken after the prefix, with no quoting. The prefixes are matched
    /// case-insensitively.
    /// </summary>
    public const string PrefijoOperacion = "--operacion=";
    public const string PrefijoToken = "--token=";
    public const string PrefijoPipe = "--pipe=";

    /// <summary>
    /// Version que el paquete que se esta instalando declara ser; la app debe
    /// reportar esta misma version.
    /// </summary>
    public const string PrefijoVersion = "--version-esperada=";

    /// <summary>
    /// Producto del software que se esta probando (<c>comercial</c> o <c>legacy</c>).
    /// </summary>
    public const string PrefijoProducto = "--producto=";

    /// <summary>Indica si el producto es uno de los conocidos (<c>comercial</c> o <c>legacy</c>).</summary>
    public static bool EsProductoConocido(string producto) =>
        string.Equals(producto?.Trim(), UpdateChannel.ProductoComercial, StringComparison.OrdinalIgnoreCase)
        || string.Equals(producto?.Trim(), UpdateChannel.ProductoLegacy, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Dependencia que se exige que responda, derivada del producto: la decide el
    /// updater, no el ejecutable que reporta.
    /// </summary>
    public static string DependenciaEsperada(string producto) =>
        string.Equals(producto?.Trim(), UpdateChannel.ProductoLegacy, StringComparison.OrdinalIgnoreCase)
            ? DependenciaSqlServer
            : DependenciaBackend;

    /// <summary>Estados del informe. <c>degradado</c>: el producto esta vivo pero una de
    /// sus dependencias no respondio.</summary>
    public const string EstadoOk = "ok";
    /// <summary>
    /// A report whose estado is not one of these three is not covered by the shown helpers.
    /// </summary>
    public const string EstadoError = "error";
    public const string EstadoDegradado = "degradado";

    /// <summary>Dependencia exigida al producto Comercial.</summary>
    public const string DependenciaBackend = "backend";

    /// <summary>Dependencia exigida al producto Legacy.</summary>
    public const string DependenciaSqlServer = "sqlserver";

    /// <summary>Maximo de informes que se aceptan para una misma operacion.</summary>
    public const int MaximoReportes = 12;

    /// <summary>Hitos del arranque, en orden.</summary>
    public static class Etapas
    {
        public const string ProcesoIniciado         = "ProcessStarted";
        public const string ConfiguracionCargada    = "ConfigurationLoaded";
        public const string DependenciasResueltas   = "DependenciesLoaded";
        public const string ShellListo              = "ShellReady";
        public const string Saludable               = "Healthy";

        /// <summary>
        /// The order sets the index used by EsProgreso and AdmiteDegradacion. Inserting or
        /// reordering stages shifts both.
        /// </summary>
        public static readonly string[] EnOrden =
        {
            ProcesoIniciado, ConfiguracionCargada, DependenciasResueltas, ShellListo, Saludable,
        };

        public static int Indice(string etapa)
        {
            if (string.IsNullOrWhiteSpace(etapa)) return -1;
            var c = etapa.Trim();
            for (var i = 0; i < EnOrden.Length; i++)
                if (string.Equals(EnOrden[i], c, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        public static bool EsTerminal(string etapa) =>
            string.Equals(etapa?.Trim(), Saludable, StringComparison.OrdinalIgnoreCase);

        /// <summary>¿Cuenta como progreso? Cualquier etapa conocida anterior a la
        /// terminal.</summary>
        public static bool EsProgreso(string etapa) =>
            Indice(etapa) is >= 0 and < 4;  // toda antes de Healthy

        /// <summary>
        /// Unlike Indice, this neither trims nor handles null. A stage with surrounding spaces
        /// never counts as a local failure.
        /// </summary>
        public static bool EsFalloLocal(string etapa) =>
            string.Equals(etapa, ProcesoIniciado, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(etapa, ConfiguracionCargada, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(etapa, DependenciasResueltas, StringComparison.OrdinalIgnoreCase);

        /// <summary>¿Habilita el camino degradado? Solo desde la etapa de dependencias
        /// resueltas en adelante.</summary>
        public static bool AdmiteDegradacion(string etapa) =>
            Indice(etapa) >= Indice(Etapas.DependenciasResueltas);
    }

    /// <summary>
    /// Construye los argumentos de la invocacion de comprobacion. El producto solo se
    /// anade si viene informado.
    /// </summary>
    public static string[] ConstruirArgumentos(
        string idOperacion, string token, string nombrePipe, string versionEsperada,
        string producto = null)
    {
        // La bandera va primero.
        return string.IsNullOrWhiteSpace(producto)
            ? new[] { Bandera, PrefijoOperacion + idOperacion, PrefijoToken + token,
                      PrefijoPipe + nombrePipe, PrefijoVersion + versionEsperada }
            : new[] { Bandera, PrefijoOperacion + idOperacion, PrefijoToken + token,
                      PrefijoPipe + nombrePipe, PrefijoVersion + versionEsperada,
                      PrefijoProducto + producto };
    }

    /// <summary>
    /// Opciones JSON del protocolo: nombres sin distinguir mayusculas y nulos omitidos
    /// al escribir.
    /// </summary>
    public static readonly System.Text.Json.JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
    };

    /// <summary>
    /// Lee la solicitud de comprobacion desde los argumentos, si los hubiera.
    /// Devuelve <c>false</c> si falta la bandera o alguno de operacion, token o pipe.
    /// </summary>
    public static bool TryLeerSolicitud(string[] args, out HealthCheckRequest solicitud)
    {
        solicitud = null;
        // Without the flag, nothing is parsed. The rest of the arguments can be in any order.
        if (args == null || !args.Any(a => string.Equals(a, Bandera, StringComparison.OrdinalIgnoreCase)))
            return false;

        var parcial = new HealthCheckRequest();
        foreach (var arg in args)
        {
            if (arg.StartsWith(PrefijoOperacion, StringComparison.OrdinalIgnoreCase))
                parcial.IdOperacion = arg[PrefijoOperacion.Length..];
            else if (arg.StartsWith(PrefijoToken, StringComparison.OrdinalIgnoreCase))
                parcial.Token = arg[PrefijoToken.Length..];
            else if (arg.StartsWith(PrefijoPipe, StringComparison.OrdinalIgnoreCase))
                parcial.NombrePipe = arg[PrefijoPipe.Length..];
            else if (arg.StartsWith(PrefijoVersion, StringComparison.OrdinalIgnoreCase))
                parcial.VersionEsperada = arg[PrefijoVersion.Length..];
            else if (arg.StartsWith(PrefijoProducto, StringComparison.OrdinalIgnoreCase))
                parcial.Producto = arg[PrefijoProducto.Length..];
        }

        // Expected version and product are optional here. Only operation, token and pipe are
        // required.
        if (string.IsNullOrWhiteSpace(parcial.IdOperacion) ||
            string.IsNullOrWhiteSpace(parcial.Token) ||
            string.IsNullOrWhiteSpace(parcial.NombrePipe))
            return false;

        solicitud = parcial;
        return true;
    }

    /// <summary>
    /// Nombre del pipe por el que el updater recibe el reporte, derivado del id de
    /// operacion sin guiones y en minusculas.
    /// </summary>
    public static string NombrePipe(string idOperacion)
        => "BradarenHealth." + (idOperacion ?? "").Replace("-", "").ToLowerInvariant();
}
