/*
 * Declares async lookups, searches and writes for beneficiario records keyed by a codbeneficiario
 * string and codempresa. Reads return BeneficiarioDto and writes take BeneficiarioWriteDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IBeneficiarioService
{
    Task<BeneficiarioDto> Top1(string codbeneficiario, int codempresa);
    Task<List<BeneficiarioDto>> ObtenerTodos(int codempresa);
    Task<bool> ExisteReg(string codbeneficiario, int codempresa);
    /// <summary>
    /// Takes a nombre string and returns the narrower BeneficiarioNombreDto rows instead of full
    /// records.
    /// </summary>
    Task<List<BeneficiarioNombreDto>> ObtenerTodosNombre(string nombre, int codempresa);
    Task<List<BeneficiarioTerceroDto>> ObtenerTercerosClienteProveedores(int codempresa);
    Task<List<BeneficiarioBuscarDto>> Buscar(BeneficiarioBuscarInputDto input);
    Task<int> CantReg(int codempresa);
    Task Agregar(BeneficiarioWriteDto input);
    Task Modificar(BeneficiarioWriteDto input);
    Task Eliminar(string codbeneficiario, int codempresa);
}
