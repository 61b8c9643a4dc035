using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IOperacionFinancieraService
    {
        /// <summary>
        /// Consulta todas las operaciones financieras de una empresa.
        /// Cada operación muestra el origen real (Cobro / Pago / Movimiento Banco /
        /// Movimiento Caja) con su tip_referencia para C#. La conciliación NO se
        /// persiste en estas tablas: se consulta a movimiento_banco.v3 por
        /// conciliado / fechaconciliado.
        /// </summary>
        Task<IReadOnlyList<OperacionFinancieraResumenDto>> ListarAsync(OperacionFinancieraConsultaDto input);

        /// <summary>
        /// Paginación server-side. Una consulta para el total (COUNT) y otra para
        /// la página. 4.500 filas no se pueden subir al DataGrid de Avalonia: el
        /// WebSocket lo cierra en silencio (v3.9.9).
        /// </summary>
        Task<OperacionFinancieraPaginaDto> ListarPaginadoAsync(OperacionFinancieraConsultaDto input);

        /// <summary>Total real por EstadoVisual. Reemplaza la suma sobre la página (v3.9.9).</summary>
        Task<OperacionFinancieraConteoDto> ContarEstadosAsync(OperacionFinancieraConsultaDto input);

        /// <summary>Detalle agrupado: una o varias aplicaciones incompletas,
        /// información técnica C#-only y advertencias visibles.</summary>
        Task<OperacionFinancieraDetalleDto> ObtenerDetalleAsync(OperacionFinancieraDetalleConsultaDto input);

        /// <summary>Crea el Movimiento Banco / Caja que faltaba. Botón manual,
        /// nunca automático — el usuario revisa el formulario antes de confirmar.</summary>
        Task<OperacionFinancieraResumenDto> ResolverOrigenAsync(
            OperacionFinancieraOrigenConsultaDto input,
            string idempotencyKey);

        Task<OperacionFinancieraConciliarResultadoDto> ConciliarAsync(
            OperacionFinancieraConciliarDto input,
            string idempotencyKey);
    }
}
