/*
 * Declares asynchronous access to DatosEmpresa data in which no member takes a key or a company
 * code. Top1, ProbarConexion and Eliminar take no arguments.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDatosEmpresaService
{
    Task<DatosEmpresaDto> Top1();
    Task<DatosEmpresaProbeDto> ProbarConexion();
    Task Agregar(DatosEmpresaAgregarInputDto input);
    Task Eliminar();
    Task<DatosEmpresaGuardarAtomicoResultDto> GuardarAtomicoAsync(DatosEmpresaGuardarAtomicoInputDto input);
}
