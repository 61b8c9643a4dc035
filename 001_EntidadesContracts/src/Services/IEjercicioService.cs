/*
 * Declares the asynchronous contract for ejercicio records. Every method except the DTO-based
 * mutations and Buscar takes the company code codempresa as a separate argument.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IEjercicioService
    {
        // Consultas de lectura
        Task<EjercicioDto> Top1(int ejercicio, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<List<EjercicioListaDto>> ObtenerTodos(int codempresa);
        Task<bool> ExisteReg(int ejercicio, int codempresa);
        Task<int> EjercicioProximo(int ejercicio, int codempresa);

        // Mutaciones atómicas + validaciones.
        Task Agregar(EjercicioDto input);
        Task Modificar(EjercicioDto input);
        Task Cerrar(EjercicioCerrarInputDto input);
        Task Eliminar(int ejercicio, int codempresa);
        /// <summary>
        /// GuardarAtomico and EliminarAtomico return result DTOs. Agregar, Modificar, Cerrar and
        /// Eliminar return a bare Task, so those four report nothing beyond completion or a faulted
        /// task.
        /// </summary>
        Task<EjercicioGuardarAtomicoResultDto> GuardarAtomico(EjercicioGuardarAtomicoInputDto input);
        Task<EjercicioEliminarAtomicoResultDto> EliminarAtomico(int ejercicio, int codempresa);

        // Consultas de validación / lookups
        Task<int> ObtenerEjercicio(int mes, int anio, int codempresa);
        Task<int> PeridoCerrado(int anio, int codempresa);
        Task<List<EjercicioValidezPeriodoDto>> ValidezPeriodo(int mes, int anio, int codempresa);
        Task<List<int>> PeriodosAbiertos(int anioActual, int codempresa);

        // Búsqueda
        Task<List<EjercicioBuscarDto>> Buscar(EjercicioBuscarInputDto input);
    }
}
