/*
 * Declares per-company emisor operations: a list query, an integer ambiente lookup, and Agregar
 * and Modificar, which both take FeEmisorAgregarInputDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IFeEmisorService
{
    Task<List<FeEmisorDto>> MuestraDatos(int codempresa);
    Task<int> ObtenerAmbiente(int codempresa);
    Task Agregar(FeEmisorAgregarInputDto input);
    Task Modificar(FeEmisorAgregarInputDto input);
}
