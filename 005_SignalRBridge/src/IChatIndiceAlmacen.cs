/*
 * Persistence contract for indexed conversations: load all, save one, delete by conversation id or
 * everything, and report the stored size in bytes.
 */
using System.Collections.Generic;

namespace SignalRBridge
{
    /// <summary>Almacen persistente de las conversaciones indexadas.</summary>
    public interface IChatIndiceAlmacen
    {
        IEnumerable<ChatIndiceConversacion> CargarTodas();
        void Guardar(ChatIndiceConversacion conversacion);
        void Borrar(string convId);
        void BorrarTodo();
        long TamanoBytes();
    }
}
