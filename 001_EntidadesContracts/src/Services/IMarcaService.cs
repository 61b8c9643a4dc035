/*
 * Declares asynchronous operations on marca records keyed by a marca code string and a company
 * number. Besides the single lookup, count, lists and combo list, it offers existence checks by
 * code or by description, a code lookup from a description and a last-number query. A bulk import
 * takes a list of item DTOs and returns a catalog import result DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IMarcaService
{
    Task<MarcaDto> Top1(string codmarca, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<MarcaListaDto>> ObtenerTodos(int codempresa);
    Task<List<MarcaCboDto>> CboMarcas(int codempresa);
    Task<bool> ExisteReg(string codmarca, int codempresa);
    Task<bool> ExisteRegDescri(string descripcion, int codempresa);
    Task<string> ObtCodigo(string descripcion, int codempresa);
    Task<string> ObtenerUltnum(int codempresa);
    Task Agregar(MarcaDto input);
    Task<ImportarCatalogoResultDto> ImportarMarcasArticuloAtomico(List<ArticuloMarcaImportItemDto> items);
    Task Modificar(MarcaDto input);
    Task Eliminar(string codmarca, int codempresa);
    Task<List<MarcaListaDto>> Buscar(MarcaBuscarInputDto input);
}
