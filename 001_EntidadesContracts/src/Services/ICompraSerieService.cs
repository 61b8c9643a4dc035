/*
 * Declares serial-number operations for one article within one company. It lists serials per
 * purchase, free, or in full, and checks existence by serial, by purchase, by an invoice random
 * value, or by free status. It also counts serials per invoice, adds a serial, and updates invoice
 * links in two ways.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICompraSerieService
    {
        Task<List<CompraSerieDto>> ObtenerTodosPorCompra(string codarticulo, int codempresa, int codcompra);
        Task<List<CompraSerieDto>> ObtenerTodosLibres(string codarticulo, int codempresa);
        Task<List<CompraSerieDto>> ObtenerTodos2(string codarticulo, int codempresa);
        Task<bool> ExisteSerie(string codarticulo, int codempresa, string serie);
        Task<bool> ExisteReg(string codarticulo, int codempresa, int codcompra);
        /// <summary>
        /// The invoice check takes a parameter named random rather than an invoice code, unlike the
        /// count below.
        /// </summary>
        Task<bool> ExisteRegFactura(string codarticulo, int codempresa, int random);
        Task<bool> ExisteRegLibre(string codarticulo, int codempresa);
        Task<int> CantRegFactura(string codarticulo, int codempresa, int codfactura);
        Task Agregar(CompraSerieAgregarInputDto input);
        /// <summary>
        /// ModificarFactura and ModificarFacturaRandom each take their own input DTO for updating
        /// the invoice link.
        /// </summary>
        Task ModificarFactura(CompraSerieModificarFacturaInputDto input);
        Task ModificarFacturaRandom(CompraSerieModificarFacturaRandomInputDto input);
    }
}
