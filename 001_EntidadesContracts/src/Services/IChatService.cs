/*
 * Declares two message queries and two send operations. ObtenerTodos takes a destinatario, while
 * ObtenerTodos2 takes an emisor and a perfil, each along with tipo and codempresa.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IChatService
{
    Task<List<ChatMensajeDto>> ObtenerTodos(string destinatario, string tipo, int codempresa);
    Task<List<ChatMensajeDto>> ObtenerTodos2(string emisor, string perfil, string tipo, int codempresa);
    Task AgregarChat(ChatAgregarDto input);
    Task EnviarChatAtomico(ChatEnvioAtomicoDto input);
}
