using System.Collections.Generic;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>Almacen de la cola de salida; el retiro es por identidad de clientMsgId.</summary>
    public interface IChatSalidaAlmacen
    {
        IEnumerable<ChatSalidaEntrada> CargarTodas();
        void Guardar(ChatSalidaEntrada entrada);
        void Quitar(string clientMsgId);
    }

    /// <summary>Transporte de la cola de salida hacia el servidor.</summary>
    public interface IChatSalidaTransporte
    {
        bool Conectado { get; }
        Task<ChatSalidaSobre> PrepararSobreAsync(ChatSalidaEntrada entrada, bool forzarRotacion);
        Task<ChatAck> EnviarAsync(ChatSalidaEntrada entrada);
        Task<string> AbrirSobrePropioAsync(ChatSalidaEntrada entrada);
        Task<ChatMessagePayload> SincronizarAsync(ChatSalidaEntrada entrada);
    }
}
