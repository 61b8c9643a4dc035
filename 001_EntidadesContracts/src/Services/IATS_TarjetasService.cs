/*
 * Declares three awaitable operations that return no value: two take a GALVEFEN_TarjetasAgregarDto
 * and one takes a detail DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IATS_TarjetasService
{
    Task Agregar(GALVEFEN_TarjetasAgregarDto input);
    Task Guardar(GALVEFEN_TarjetasAgregarDto input);
    Task LimpiarDetalle(GALVEFEN_TarjetasDetalleDto input);
}
