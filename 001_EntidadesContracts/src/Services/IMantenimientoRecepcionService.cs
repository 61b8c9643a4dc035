/*
 * Declares asynchronous operations on reception records identified by a ficha number and a company
 * number. Agregar returns a result DTO, while the other writes return nothing. Several writes
 * change one aspect of a single record: the linked invoice number, either diagnosis text, pickup
 * details with an integer satisfaction value, the notification value and the sin-solucion value.
 * The search is overloaded, and one form takes a client code as well as the shared filter DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IMantenimientoRecepcionService
{
    Task<MantenimientoRecepcionFichaDto> Top1(int codficha, int codempresa);
    Task<List<MantenimientoRecepcionGridDto>> ObtenerTodosGrid(int codempresa);
    Task<List<MantenimientoRecepcionBucarDto>> BucarRecepciones(MantenimientoRecepcionBuscarInputDto filtro, int codempresa);
    Task<List<MantenimientoRecepcionBucarDto>> BucarRecepciones(
        MantenimientoRecepcionBuscarInputDto filtro,
        string codcliente,
        int codempresa);
    Task<MantenimientoRecepcionAgregarResultDto> Agregar(
        MantenimientoRecepcionAgregarInputDto input);
    Task Modificar(MantenimientoRecepcionModificarInputDto input);
    Task UpdateFactura(int codficha, int codfactura, int codempresa);
    Task ModificarDiagnostico1(int codficha, string diagnostico1, int codempresa);
    Task ModificarDiagnostico2(int codficha, string diagnostico2, int codempresa);
    Task RegistraRetiro(int codficha, string entrega, int satisfaccion, int codempresa);
    Task RegistraNotifica(int codficha, int notificacion, int codempresa);
    Task RegistraSinSolucion(int codficha, int sinSolucion, int codempresa);
}
