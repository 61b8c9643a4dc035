using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IRecetaBomService
{
    /// <summary>Guarda una receta existente de forma atómica.</summary>
    Task<RbomAtomicoResultDto> GuardarRecetaAtomica(RbomAtomicoInputDto input);

    /// <summary>Marca una receta como la activa de su empresa.</summary>
    Task<RbomAtomicoResultDto> PonerActiva(int codempresa, int recetaid);

    /// <summary>Lista el maestro de recetas de la empresa.</summary>
    Task<List<RbomFilaDto>> ObtenerTodos(int codempresa);

    Task<RbomFilaDto> ObtenerPorCodigo(int codempresa, int recetaid);

    /// <summary>Detalle de la receta con la información de costos.</summary>
    Task<List<RbomDetalleDto>> ObtenerDetalle(int codempresa, int recetaid);
}
