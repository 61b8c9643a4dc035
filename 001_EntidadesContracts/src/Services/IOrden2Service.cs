/*
 * Declares the asynchronous contract for a company's Orden2 records. It covers lookups, numbering,
 * grid and criteria listings, state changes and create, edit and delete, plus atomic and newer
 * creation paths that return result DTOs.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IOrden2Service
    {
        Task<Orden2Dto> Top1(int codOrden2, int codempresa);
        Task<int> ObtenerNumero(int codempresa);
        Task<int> CantReg(int codempresa);
        Task<Boolean> ExisteReg(int codOrden2, int codempresa);
        Task<List<Orden2Dto>> ObtenerTodos(int codempresa);
        /// <summary>
        /// Looks up by codcompra, where Top1 looks up by codOrden2.
        /// </summary>
        Task<Orden2Dto> Top2(int codcompra, int codempresa);
        Task<int> IniciaOrden(int codempresa);
        /// <summary>
        /// The state change goes through an input DTO rather than separate parameters.
        /// </summary>
        Task CambiarEstadoOC(Orden2CambiarEstadoInputDto input);
        Task<List<Orden2GridDto>> ObtenerTodosGrid(int codempresa);
        Task<List<Orden2CriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa);
        Task Agregar(Orden2Dto input);
        Task Modificar(Orden2Dto input);
        Task Eliminar(int codOrden2, int codempresa);
        /// <summary>
        /// Sits beside CrearV2; each takes its own input DTO and returns its own result DTO.
        /// </summary>
        Task<Orden2AtomicoResultDto> AgregarOrden2Atomica(Orden2AtomicoInputDto input);

        // Crear la OC (v3.9.24). Reemplaza la cadena Agregar + ExecuteSql dentro del
        // repositorio. Ver Orden2CrearV2InputDto para el detalle de lo que arregla.
        Task<Orden2CrearV2ResultDto> CrearV2(Orden2CrearV2InputDto input);
    }
}
