/*
 * Declares a single async Agregar that takes an add DTO and returns no value.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAuxiliar_CaracteristicasPorUsuarioService
{
    Task Agregar(Auxiliar_CaracteristicasPorUsuarioAgregarDto input);
}
