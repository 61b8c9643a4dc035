namespace Entidades.Contracts.CajaChicaCircuitos;

public static class CajaChicaAutorizacionEstado
{
    public const string Vigente = "VIGENTE";
    public const string Consumida = "CONSUMIDA";
    public const string Invalidada = "INVALIDADA";
    public const string Revocada = "REVOCADA";
}

public static class CajaChicaMovimientoEstado
{
    public const string Vigente = "VIGENTE";
    public const string Revertido = "REVERTIDO";
}

public static class CajaChicaReposicionEstado
{
    public const string Solicitada = "SOLICITADA";
    public const string Aplicada = "APLICADA";
    public const string Anulada = "ANULADA";
}

public static class CajaChicaReposicionOrigenFondos
{
    public const string Banco = "BAN";
    public const string Caja = "CAJ";
}

/// <summary>Distingue el diagnóstico de un fondo sin política de la falla de datos.</summary>
public static class CajaChicaEstadoConfiguracion
{
    /// <summary>La versión vigente de la política.</summary>
    public const string Ok = "OK";
    /// <summary>Nivel que no consume la política.</summary>
    public const string NoAplica = "NO_APLICA";
    /// <summary>Indica una falla estructural de política.</summary>
    public const string EsquemaPendiente = "ESQUEMA_PENDIENTE";
    public const string SinVersion = "SIN_VERSION";
    public const string Inconsistente = "INCONSISTENTE";
    public const string Incompleta = "INCOMPLETA";
    public const string NivelInvalido = "NIVEL_INVALIDO";
    public const string CajaInexistente = "CAJA_INEXISTENTE";
}

public static class CajaChicaRol
{
    public const string Responsable = "RESPONSABLE";
    public const string Autorizador = "AUTORIZADOR";
}
