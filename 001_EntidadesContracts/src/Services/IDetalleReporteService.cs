/*
 * Read-only contract with one member listing report detail rows for a string report code, without
 * a company parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleReporteService
{
    Task<List<DetalleReporteDto>> ObtenerTodos(string codreporte);
}
