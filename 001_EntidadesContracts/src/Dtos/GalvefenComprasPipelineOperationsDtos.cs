/*
 * Shapes for a Galvefen pipeline. They cover withholding detail rows linked to a header by IdCab,
 * per-company configuration switches, a sales-load request by mes, ano or semestre, and a sales
 * summary of three tables with a total. They also cover the IdCab returned after adding a header,
 * and card rows with their detail key.
 */
namespace Entidades.Contracts.Dtos;

public class GalvefenComprasRetencionDetDto
{
    public int IdDet { get; set; }
    public int IdCab { get; set; }
    public string codigo { get; set; }
    public string codigoRetencion { get; set; }
    /// <summary>
    /// Amounts here are double, while GalvefenResumenVentasDto uses decimal, so values moved
    /// between them need a conversion and can pick up binary rounding.
    /// </summary>
    public double baseImponible { get; set; }
    public double porcentajeRetener { get; set; }
    public double valorRetenido { get; set; }
}

public class GalvefenConfiguracionDto
{
    public int Codempresa { get; set; }
    public bool Retencion332SinComprobante { get; set; }
    public bool SustentoCostoGasto02 { get; set; }
    public bool VentasElectronicas { get; set; }
    public bool VentasFisicas { get; set; }
    /// <summary>
    /// The only nullable switch in this configuration, so null can be told apart from false.
    /// </summary>
    public bool? BancarizacionMayor500 { get; set; }
}

public class GalvefenCargaVentasInputDto
{
    public int codempresa { get; set; }
    public string mes { get; set; } = "";
    public string ano { get; set; } = "";
    public int semestre { get; set; }
    public string tipo1 { get; set; } = "";
    public string tipo2 { get; set; } = "";
}

public class GalvefenResumenVentasDto
{
    /// <summary>
    /// Each table starts as a new GalvefenTablaDto, so none is null on a freshly created summary.
    /// </summary>
    public GalvefenTablaDto Ventas { get; set; } = new();
    public GalvefenTablaDto TotalesNC { get; set; } = new();
    public GalvefenTablaDto TotalesVentasElectronicas { get; set; } = new();
    public decimal TotalVentasGalvefen { get; set; }
}

public class GalvefenRetencionCabAgregarResultDto
{
    public int IdCab { get; set; }
}

public class GALVEFEN_TarjetasAgregarDto
{
    public string idCliente { get; set; }
    public string tipoComprobante { get; set; }
    public string retencion { get; set; }
    public double valorRetIva { get; set; }
    public double valorRetRenta { get; set; }
    public int codempresa { get; set; }
    public int coddepositotarj { get; set; }
    public int codfactura { get; set; }
    public int codcobro { get; set; }
    public int registro { get; set; }
}

public class GALVEFEN_TarjetasDetalleDto
{
    public int codempresa { get; set; }
    public int codcobro { get; set; }
    public int registro { get; set; }
}
