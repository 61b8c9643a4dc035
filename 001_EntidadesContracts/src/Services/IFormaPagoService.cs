/*
 * Declares payment-form lookups and combo lists. No member takes codempresa, so none of these
 * operations is split by company. Results are either full FormaPagoDto lists or FormaPagoCboDto
 * lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IFormaPagoService
{
    /// <summary>
    /// codtipo is the key for both Top1 and ExisteReg.
    /// </summary>
    Task<Entidades.Contracts.Dtos.FormaPagoDto> Top1(string codtipo);
    Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodos();
    Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodosTransporte();
    Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboFormaPagoCobro();
    Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboFormaPago();
    Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboFormaPagoTransporte();
    /// <summary>
    /// Despite the ObtenerTodos name, ObtenerTodos2 returns the combo DTO rather than FormaPagoDto.
    /// </summary>
    Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> ObtenerTodos2();
    Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodos3();
    Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodos4();
    Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboTodos4();
    Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboObtenerForma();
    Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboObtenerFormaROL();
    Task<bool> ExisteReg(string codtipo);
}
