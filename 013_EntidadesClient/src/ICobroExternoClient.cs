/*
 * Client contract for external collections. It covers availability, catalogs, pending search by a
 * text criterion, per-invoice history, registering and voiding, the receipt as PDF bytes, and
 * durable confirmation by idempotency key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public interface ICobroExternoClient
    {
        Task<CobroExternoDisponibleDto> DisponibleAsync(int codempresa);
        Task<CobroExternoCatalogosDto> CatalogosAsync(int codempresa);
        Task<List<CobroExternoPendienteDto>> PendientesAsync(int codempresa, string criterio);
        Task<List<CobroExternoHistorialDto>> HistorialAsync(int codempresa, int codfactura);
        Task<CobroExternoResultDto> RegistrarAsync(CobroExternoRegistrarInputDto input);
        Task<CobroExternoResultDto> AnularAsync(CobroExternoAnularInputDto input);
        /// <summary>
        /// Returns the receipt as a raw byte array.
        /// </summary>
        Task<byte[]> ReciboPdfAsync(int codempresa, int idCobroExterno);
        bool ConfirmarAplicacionDurable(string idempotencyKey);
    }
}
