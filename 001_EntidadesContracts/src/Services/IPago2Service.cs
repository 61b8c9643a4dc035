/*
 * Declares asynchronous operations on Pago2 records keyed by a payment number and a company
 * number, with typed list DTOs for full, adelanto and paged reads. Adelantos are filtered by a
 * supplier code. Cancellation is split into the record itself, its movements and a reversal of the
 * movement step, while activation returns a result DTO. Multi-invoice calls update through input
 * DTOs and return payment numbers for one number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPago2Service
{
    Task<Pago2Dto> Top1(int codpago, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<Pago2ListaDto>> ObtenerTodos(int codempresa);
    Task<List<Pago2AdelantoDto>> ObtenerAdelantos(int codempresa, string codproveedor);
    Task<List<Pago2PaginadoDto>> ObtenerTodosPaginado(int codempresa);
    Task<bool> ExisteReg(int codpago, int codempresa);
    Task Agregar(Pago2Dto input);
    Task<int> ObtenerNumero(int codempresa);
    Task<Pago2PosicionDto> ObtenerPosicion(int codpago, int codempresa, int registrospagina);
    Task Modificar(Pago2Dto input);
    Task Eliminar(int codpago, int codempresa);
    Task AnularPago(int codpago, int codempresa);
    Task AnularPagoMovimientos(int codpago, int codempresa);
    Task AnularPagoMovimientos_Revertir(int codpago, int codempresa);
    Task<Pago2ActivarResultDto> ActivarPago(int codpago, int codempresa);
    Task ActualizaMultiplesFacturas(Pago2ActualizaMultipleInputDto input);
    Task ActualizaExcedente(Pago2ActualizaExcedenteInputDto input);
    Task<List<int>> PagosMultiplesFacturas(int numero, int codempresa);
}
