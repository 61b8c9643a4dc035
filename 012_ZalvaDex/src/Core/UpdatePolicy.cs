namespace ZalvaDex.Core;

/// <summary>
/// Serialized as names with JsonStringEnumConverter, so renaming members breaks stored files while
/// reordering does not.
/// </summary>
public enum UpdatePolicy
{
    Opcional,
    Obligatoria,
    Bloqueada,
    Retirada
}

/// <summary>
/// Estados de una operacion de actualizacion. La ausencia de humano nunca deja la operacion marcada como exitosa.
/// </summary>
public enum UpdateState
{
    Descubierta,
    Descargando,
    Descargada,
    Validada,
    Preparada,
    Aplicando,
    Verificando,
    Aplicada,
    Revirtiendo,
    Revertida,
    Fallida,
    /// <summary>Aplicada y pospuesta: la verificacion se vuelve a intentar sin reinstalar.</summary>
    AplicadaPendienteValidacion,
    RequiereIntervencion
}

public enum HealthCheckMode
{
    Estructural,
    Funcional
}

public enum HealthCheckOutcome
{
    ConfirmadaFuncional,
    SoloEstructural,
    Pendiente,
    Fallida,
    /// <summary>Funcional pero con dependencias no esenciales caidas.</summary>
    Degradada
}

/// <summary>
/// Dependencias que pueden fallar sin invalidar la instalacion.
/// </summary>
public enum DependenciaExterna
{
    BackendHttp,
    SqlServer
}

public enum EnforcementDecision
{
    Permitir,
    AdvertirObligatoria,
    BloquearHastaActualizar
}

public enum FileActionKind
{
    Reemplazar,
    Crear,
    Eliminar
}

public enum FileActionStatus
{
    Pendiente,
    Preparado,
    Aplicado,
    Revertido,
    NoRevertido
}
