/*
 * Enums naming a message's encryption state and origin, and an outgoing message's kind, status and
 * retry verdict.
 */
namespace SignalRBridge
{
    /// <summary>
    /// Ninguno is the first member, so it is the value of an uninitialised field of this type.
    /// </summary>
    public enum ChatEstadoE2ee
    {
        Ninguno,
        Descifrado,
        EsperandoClave,
        NoDescifrable,
        SistemaNoCifrado,
        AnteriorAlCifrado
    }

    public enum ChatOrigenMensaje
    {
        EnVivo,
        Recuperado,
        Historial
    }

    public enum ChatSalidaTipo
    {
        Sala,
        Directa,
        Operacion,
        Aviso,
        Soporte
    }

    public enum ChatSalidaEstado
    {
        Enviando,
        Pendiente,
        Guardado,
        Fallida,
        Reemplazada,
        Descartada
    }

    public enum ChatSalidaDecision
    {
        Reintentar,
        YaGuardado,
        VersionObsoleta,
        Definitivo
    }
}
