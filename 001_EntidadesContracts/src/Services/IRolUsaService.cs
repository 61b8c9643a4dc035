using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

/// <summary>
/// Servicio del módulo Rol USA (quincenas para empleados de USA).
/// Atómico: todas las operaciones de escritura van dentro de transacción.
/// </summary>
public interface IRolUsaService
{
    Task<RolUsaCatalogosDto> Catalogos();
    Task<RolUsaPaginaDto> Listar(string? desde, string? hasta, string? estado, int pagina, int tamanoPagina);
    Task<RolUsaDto?> Obtener(int idRolUSA);
    Task<RolUsaResultDto> Nuevo(string fechaDesde);
    Task<RolUsaRelojResultDto> ImportarReloj(RolUsaImportarRelojInputDto input);
    Task<RolUsaResultDto> Calcular(RolUsaGuardarInputDto input);
    Task<RolUsaResultDto> Guardar(RolUsaGuardarInputDto input);
    Task<RolUsaResultDto> Aprobar(RolUsaAccionInputDto input);
    Task<RolUsaResultDto> Eliminar(RolUsaAccionInputDto input);
    Task<RolUsaResultDto> Anular(RolUsaAnularInputDto input);
    Task<RolUsaReciboDto?> Recibo(int idRolUSA, int idEmpleadoUSA);
    Task<RolUsaReporteAcumuladoDto> ReporteAcumulado(int anio, int trimestre, int idEmpleadoUSA);
}
