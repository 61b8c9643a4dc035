using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

/// <summary>
/// Puerto del generador de asiento de reembolso.
/// </summary>
public interface IReembolsoContabilizador
{
    /// <summary>
    /// Genera el asiento para un reembolso.
    /// </summary>
    Task<ReembolsoAsientoRef> GenerarAsientoAsync(int codreembolso, int codempresa, string usuario);
}
