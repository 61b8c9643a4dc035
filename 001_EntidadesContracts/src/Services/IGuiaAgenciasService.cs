/*
 * Declares per-company agency operations: lookups by id or by client, counts, listings, add,
 * modify, client linking, delete, and master-guide queries and inserts. AgregarAsync returns an
 * int, while ModificarAsync returns nothing. ModificarAsync and AgregarAsync each have their own
 * input DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGuiaAgenciasService
{
    Task<GuiaAgenciasDto> Top1ByIdAsync(int id, int codempresa);
    Task<GuiaAgenciasDto> Top1ByCodclienteAsync(string codcliente, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<bool> ExisteRegAsync(int id, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosSPAsync(int codempresa);
    Task<int> AgregarAsync(GuiaAgenciasAgregarInputDto input);
    Task ModificarAsync(GuiaAgenciasModificarInputDto input);
    /// <summary>
    /// VincularClienteAsync completes with no value, while VincularClienteSpAsync takes the same
    /// id, company and client and returns a result DTO.
    /// </summary>
    Task VincularClienteAsync(int id, int codempresa, string codcliente);
    Task<GuiaAgenciasVincularResultDto> VincularClienteSpAsync(int id, int codempresa, string codCliente);
    Task EliminarAsync(int id, int codempresa);
    /// <summary>
    /// Links a master to an agent using int codes. The Full variant passes everything in one input
    /// DTO.
    /// </summary>
    Task AgregarGuiaMasterPorAgenteAsync(int agente, int master, int codempresa);
    Task AgregarGuiaMasterFullAsync(GuiaAgenciasAwbFullInputDto input);
    Task<GalvefenTablaDto> ObtenerGuiasAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerGuiasAwbAsync(int agente, int codempresa);
    Task<GalvefenTablaDto> ObtenerGuiasAgenteAsync(int agente, int codempresa);
    /// <summary>
    /// Adds a date range from fecha1 to fecha2 to the agent query.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerGuiasAgenteFechaAsync(int agente, int codempresa, System.DateTime fecha1, System.DateTime fecha2);
    /// <summary>
    /// Takes no arguments, not even the company.
    /// </summary>
    Task<GalvefenTablaDto> UltimaMasterAsync();
    Task<GalvefenTablaDto> ObtenerGuiasIdAsync(int codempresa);
}
