/*
 * Holds fixed user-facing Spanish texts for the end-to-end encryption layer as compile-time
 * constants.
 */
namespace SignalRBridge
{
    /// <summary>
    /// Textos comunes de la capa E2EE.
    /// </summary>
    public static class ChatE2eeTextos
    {
        /// <summary>
        /// Being const, these values are copied into referencing assemblies at compile time, so
        /// changing a text means rebuilding those assemblies.
        /// </summary>
        public const string EsperandoClave = "Esperando clave…";
        public const string NoDescifrable = "🔒 No se pudo descifrar";

        public const string SistemaNoCifrado = "No cifrado — mensaje del sistema";

        public const string CifradoExtremo = "Mensaje directo cifrado";

        public const string AvisoCustodia =
            "Los mensajes directos están cifrados. Solo pueden abrirse por orden judicial mediante la llave de custodia de la empresa.";

        public const string AvisoPerdida =
            "La clave de este equipo no se puede recuperar: si se pierde, el historial cifrado solo vuelve cuando el otro participante (u otro dispositivo suyo) esté conectado.";

        /// <summary>
        /// Ends with a space so that text appended after it reads as one phrase.
        /// </summary>
        public const string TareaDesdeMensajeCifrado = "Tarea desde mensaje de ";
    }
}
