/*
 * Declares a single asynchronous insert of a bank reconciliation log entry built from an input
 * DTO.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IConciliacionBancariaLogService
    {
        Task Insertar(ConciliacionBancariaLogInsertarDto input);
    }
}
