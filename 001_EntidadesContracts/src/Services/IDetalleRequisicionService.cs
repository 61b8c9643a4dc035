/*
 * Asynchronous contract over requisition lines, keyed by requisition code and company. It has
 * three list shapes, a reposición table keyed by provider, and writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IDetalleRequisicionService
    {
        /// <summary>
        /// The line number comes first, then the requisition code and company.
        /// </summary>
        Task<DetalleRequisicionDto> Top1Async(int registro, int codrequisicion, int codempresa);
        Task<int> CantRegAsync(int codrequisicion, int codempresa);
        Task<bool> ExisteRegAsync(int registro, int codrequisicion, int codempresa);
        Task<List<DetalleRequisicionListaDto>> ObtenerTodosAsync(int codrequisicion, int codempresa);
        Task<List<DetalleRequisicionLista2Dto>> ObtenerTodos2Async(int codrequisicion, int codempresa);
        Task<List<DetalleRequisicionParaBuscarDto>> ObtenerTodosParaBuscarAsync(int codrequisicion, int codempresa);
        /// <summary>
        /// The company comes first, then the string provider code and an int tipodecosto. The
        /// result is a GalvefenTablaDto.
        /// </summary>
        Task<GalvefenTablaDto> ObtenerReposicionAsync(int codempresa, string codproveedor, int tipodecosto);
        Task AgregarAsync(DetalleRequisicionAgregarInputDto input);
        /// <summary>
        /// Modify takes the same input DTO as AgregarAsync.
        /// </summary>
        Task ModificarAsync(DetalleRequisicionAgregarInputDto input);
        Task EliminarAsync(int codrequisicion, int codempresa);
    }
}
