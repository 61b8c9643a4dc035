/*
 * Async source feeding the chat index: it lists direct conversations, gives a conversation's last
 * sequence number, pages messages after a sequence, decrypts a list and reads retention days.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>Puente al hub/servidor para alimentar el indice de chats.</summary>
    public interface IChatIndiceFuente
    {
        Task<List<ChatIndiceDirecta>> ListarDirectasAsync();
        Task<long> UltimoSeqAsync(string convId);
        Task<List<ChatMessagePayload>> PaginaAsync(string convId, long afterSeq, int limit);
        Task DescifrarAsync(List<ChatMessagePayload> lista);
        Task<int?> DiasRetencionAsync(string convId);
    }
}
