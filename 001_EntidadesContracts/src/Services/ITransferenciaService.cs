using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITransferenciaService
{
    Task<TransferenciaDto> Top1Async(int codtransferencia, int codempresa);
    Task<GalvefenTablaDto> Top1ParaGuiaAsync(int codtransfer, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterio2Async(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa);
    Task<TransferenciaPosicionDto> ObtenerPosicionAsync(
        int codtransferencia, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(int codtransferencia, int codempresa);
    Task AgregarAsync(TransferenciaDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa);
    Task ModificarAsync(TransferenciaDto input);
    Task EliminarAsync(int codtransferencia, int codempresa);
    Task AnularTransferenciaAsync(int codtransferencia, int codempresa);
    Task UpdateAsync(string status, int codtransferencia, int codempresa);
    Task<GalvefenTablaDto> TransferenciaAutomaticaAsync(
        string bodegaori, string bodegades, int codempresa, int dias);
    Task ProcesarTransferenciaAsync(int codtransferencia, int codempresa);
    Task<GalvefenTablaDto> ConfirmarTransferenciaDetAsync(TransferenciaConfirmarDetalleInputDto input);
}
