using System.Collections.Generic;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>Puente al servidor para buscar en los canales (salas) del servidor.</summary>
    public interface IChatBusquedaServidor
    {
        Task<List<ChatRoomInfo>> SalasBuscablesAsync();
        Task<ChatSearchResultado> BuscarEnServidorAsync(string sala, ChatBusquedaFiltro filtro);
    }
}
