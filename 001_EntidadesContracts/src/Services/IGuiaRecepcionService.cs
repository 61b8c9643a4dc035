/*
 * Declares per-company reception operations: load form data by codguia, Agregar returning an int,
 * list all, and fetch the last number.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGuiaRecepcionService
{
    Task<GuiaRecepcionCargaFormDto> CargarParaForm(int codguia, int codempresa);
    Task<int> Agregar(GuiaRecepcionAgregarInputDto input);
    Task<GalvefenTablaDto> ObtenerTodos(int codempresa);
    Task<int> ObtenerUltimoNumero(int codempresa);
}
