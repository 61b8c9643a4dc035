using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    /// <summary>
    /// Contrato del dominio Entrega.
    /// </summary>
    public interface IEntregaService
    {
        // ===== Lecturas (sin transaccion) =====
        Task<EntregaDto> Top1(int codentrega, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<List<EntregaDto>> ObtenerTodos(int codempresa);
        Task<List<EntregaCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa);
        Task<List<EntregaCriterioDto>> ObtenerTodosCriterio2(string criterio, int codempresa);
        Task<EntregaPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
        Task<bool> ExisteReg(int codentrega, int codempresa);

        // ===== Lookups secundarios (sin transaccion) =====
        Task Agregar(EntregaDto input);
        Task<int> ObtenerNumero(int codempresa);
        Task<EntregaPosicionDto> ObtenerPosicion(int codentrega, int codempresa, int registrospagina);

        // ===== Mutaciones atómicas por entidad =====
        Task Modificar(EntregaDto input);
        Task Eliminar(int codentrega, int codempresa);
        Task AnularEntrega(int codentrega, int codempresa);

        // ===== Validaciones (solo lectura) =====
        Task<bool> ExistePedidoRelacionado(int codpedido, int codempresa);
        Task<bool> ExisteCotizacionRelacionado(int codcotizacion, int codempresa);

        // ===== Método compuesto atomico =====
        Task<EntregaAtomicoResultDto> AgregarEntregaAtomica(EntregaAtomicoInputDto input);

        // Paginado con tabla rica para la busqueda del modulo de Entregas.
        Task<EntregaPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(EntregaPaginadoBusquedaInputDto input);
    }
}
