/*
 * Contract for a single remote-server record. No method takes a key, so Top1, Modificar and
 * Eliminar act without an identifier.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IServidorRemotoService
    {
        Task<ServidorRemotoDto?> Top1();
        Task<int> CantReg();
        Task Agregar(ServidorRemotoDto input);
        Task Modificar(ServidorRemotoDto input);
        Task Eliminar();
    }
}
