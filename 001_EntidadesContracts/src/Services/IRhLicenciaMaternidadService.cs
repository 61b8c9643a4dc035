/*
 * Async contract for RhLicenciaMaternidadDto keyed by int codigo and company. Agregar returns an
 * int, Modificar takes the key apart from the values, and EstaProtegida checks one employee on a
 * date.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhLicenciaMaternidadService
{
    Task<List<RhLicenciaMaternidadListaDto>> ObtenerTodos(int codempresa);
    Task<RhLicenciaMaternidadDto> Top1(int codigo, int codempresa);
    Task<bool> EstaProtegida(int codempresa, string codempleado, DateTime fecha);
    Task<int> Agregar(RhLicenciaMaternidadDto input);
    Task Modificar(int codigo, int codempresa, RhLicenciaMaternidadDto input);
    Task Eliminar(int codigo, int codempresa);
}
