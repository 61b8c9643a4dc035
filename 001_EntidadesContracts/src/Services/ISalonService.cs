/*
 * Contract for salon records: lookup, grid and combo lists, a last-code query, CRUD, and a CrearV2
 * path that returns its own result DTO. ExisteReg and Eliminar take only id_Salon, without the
 * company code that Top1 requires.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface ISalonService
    {
        Task<SalonDto?> Top1(string id_Salon, int codempresa);
        Task<List<SalonGridDto>> ObtenerTodos_Grid(int codempresa);
        Task<List<SalonCboDto>> CboBanco(int codempresa);
        Task<string> ObtenerUltimoCod(int codempresa);
        Task<bool> ExisteReg(string id_Salon);
        Task<SalonCrearV2ResultDto> CrearV2(SalonCrearV2InputDto input);
        Task Agregar(SalonGuardarDto input);
        Task Modificar(SalonGuardarDto input);
        Task Eliminar(string id_Salon);
    }
}
