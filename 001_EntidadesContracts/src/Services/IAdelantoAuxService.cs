/*
 * Declares adding, listing and deleting rows. Reads and deletes are keyed by codempresa first and
 * then codadelanto, the reverse of the order most interfaces here use.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAdelantoAuxService
{
    Task Agregar(AdelantoAuxAgregarDto input);
    Task<List<AdelantoAuxFilaDto>> ObtenerUnAdelanto(int codempresa, int codadelanto);
    Task Eliminar(int codempresa, int codadelanto);
}
