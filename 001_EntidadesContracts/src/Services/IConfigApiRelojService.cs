/*
 * Declares two Obtener overloads, one without arguments and one taking a codempresaLocal, each
 * returning a nullable ConfigApiRelojDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IConfigApiRelojService
{
    Task<ConfigApiRelojDto?> Obtener();
    Task<ConfigApiRelojDto?> Obtener(int codempresaLocal);
}
