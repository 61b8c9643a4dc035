/*
 * Defines fixed text codes for update failures and refusals, one string constant per condition,
 * each value distinct and written in upper case with underscores. Because they are const, each
 * value is copied into the code that uses it at compile time, so changing one needs every
 * referencing project rebuilt, and any text already compared against or written with the old value
 * stops matching.
 */
namespace ZalvaDex.Core;

/// <summary>
/// Codigos estables que la GUI traduce a una solucion accionable.
/// Nunca se muestran en crudo.
/// </summary>
public static class UpdateErrorCodes
{
    public const string ManifiestoNulo = "MANIFIESTO_NULO";
    public const string SchemaDesconocido = "SCHEMA_DESCONOCIDO";
    public const string ProductoDistinto = "PRODUCTO_DISTINTO";
    public const string CanalDistinto = "CANAL_DISTINTO";
    public const string VersionInvalida = "VERSION_INVALIDA";
    public const string ArchivoInvalido = "ARCHIVO_INVALIDO";
    public const string ShaInvalido = "SHA_INVALIDO";
    public const string TamanoInvalido = "TAMANO_INVALIDO";
    public const string PoliticaDesconocida = "POLITICA_DESCONOCIDA";
    public const string HealthCheckDesconocido = "HEALTHCHECK_DESCONOCIDO";
    public const string UpdaterDesactualizado = "UPDATER_DESACTUALIZADO";
    public const string Downgrade = "DOWNGRADE";
    public const string AlDia = "AL_DIA";
    public const string VersionRepetidaHashDistinto = "VERSION_REPETIDA_HASH_DISTINTO";
    public const string VersionRetirada = "VERSION_RETIRADA";
    public const string VersionBloqueada = "VERSION_BLOQUEADA";
    public const string VersionFallida = "VERSION_FALLIDA";
    public const string VersionRevertida = "VERSION_REVERTIDA";
    public const string PaqueteInvalido = "PAQUETE_INVALIDO";
    public const string RutaNoPermitida = "RUTA_NO_PERMITIDA";
    public const string HashArchivoDistinto = "HASH_ARCHIVO_DISTINTO";
    public const string LimiteExcedido = "LIMITE_EXCEDIDO";
    public const string CopiaFallida = "COPIA_FALLIDA";
    public const string ArchivoEnUso = "ARCHIVO_EN_USO";
    public const string HealthCheckFallido = "HEALTHCHECK_FALLIDO";
    public const string RollbackIncompleto = "ROLLBACK_INCOMPLETO";
    public const string OperacionEnCurso = "OPERACION_EN_CURSO";
    public const string AutenticidadNoConfigurada = "AUTENTICIDAD_NO_CONFIGURADA";
    public const string AutenticidadInvalida = "AUTENTICIDAD_INVALIDA";
}
