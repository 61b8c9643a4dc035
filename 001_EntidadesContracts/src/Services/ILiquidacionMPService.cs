/*
 * Declares asynchronous operations on liquidation records identified by a liquidation number and a
 * company number. Listing, start-up, last-number and Top1 reads return a generic table DTO.
 * Loading by key returns the same input DTO type that Agregar and Modificar accept, so a loaded
 * record can be edited and passed straight back.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface ILiquidacionMPService
    {
        Task<GalvefenTablaDto> ObtenerTodos(string tipo, int codempresa);
        Task<GalvefenTablaDto> IniciaLiquidacion(int codempresa);
        Task<GalvefenTablaDto> ObtenerUltimoNumero(int codempresa);
        Task<GalvefenTablaDto> Top1(int codliquidacion, int codempresa);
        Task<int> ObtenerNumero(int codempresa);
        Task<LiquidacionMPInputDto> CargarPorPK(int codliquidacion, int codempresa);
        Task<LiquidacionMPCargaFormDto> CargarParaForm(int codliquidacion, int codempresa);
        Task Agregar(LiquidacionMPInputDto input);
        Task Modificar(LiquidacionMPInputDto input);
        Task Eliminar(int codliquidacion, int codempresa);
    }
}
