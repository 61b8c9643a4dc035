/*
 * Holds paging, sorting and per-column text filters for the sales-invoice return list. It starts
 * on page 1 with 100 rows, sorted by Codigo in DESC order. Every filter is a nullable string that
 * stays null unless set, even for numeric or date columns such as FiltroTotal and FiltroFecha.
 * Sucursal has no default.
 */
namespace Entidades.Contracts.Dtos;

public class FiltroDevolucionFacturaPaginadoDto
{
    public string Sucursal { get; set; }
    public int Pagina { get; set; } = 1;
    public int TamanoPagina { get; set; } = 100;
    public string OrdenCampo { get; set; } = "Codigo";
    public string OrdenDireccion { get; set; } = "DESC";
    public string? FiltroCodigo { get; set; }
    public string? FiltroCliente { get; set; }

    public string? FiltroFecha { get; set; }
    public string? FiltroNCredito { get; set; }
    public string? FiltroStatus { get; set; }
    public string? FiltroFactura { get; set; }

    public string? FiltroDescripcion { get; set; }
    public string? FiltroSubtotal { get; set; }
    public string? FiltroImpuesto { get; set; }
    public string? FiltroTotal { get; set; }
    public string? FiltroSaldo { get; set; }
    public string? FiltroAutorizacion { get; set; }

    public string? FiltroDevolucionEfectivo { get; set; }

    public string? FiltroGlobal { get; set; }
}
