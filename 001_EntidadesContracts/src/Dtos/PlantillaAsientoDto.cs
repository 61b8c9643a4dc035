/*
 * A template with header fields for Frequencia, a validity window, cuota counts,
 * Codtipocomprobante, Codcentrocostos and Glosa. It also holds an ordered list of lines, each
 * naming a Codcuenta, a Lado, and an amount that is either a fixed Monto or a Porcentaje.
 */
namespace Entidades.Contracts.Dtos;

public class PlantillaAsientoDto
{
    public int Codempresa { get; set; }
    public string Codplantilla { get; set; } = "";
    public string Descripcion { get; set; } = "";
    /// <summary>
    /// Frecuencia defaults to MENSUAL. VigenteHasta, MesInicio and NumeroCuotas are nullable, so
    /// they can be left unset.
    /// </summary>
    public string Frecuencia { get; set; } = "MENSUAL";
    public bool Activa { get; set; }
    public int? MesInicio { get; set; }
    public DateTime VigenteDesde { get; set; }
    public DateTime? VigenteHasta { get; set; }
    public int? NumeroCuotas { get; set; }
    /// <summary>
    /// CuotasGeneradas is a non-nullable int next to the nullable NumeroCuotas.
    /// </summary>
    public int CuotasGeneradas { get; set; }
    public string Codtipocomprobante { get; set; } = "";
    public string Codcentrocostos { get; set; } = "";
    public string Glosa { get; set; } = "";
    public List<PlantillaAsientoLineaDto> Lineas { get; set; } = new();
}

public class PlantillaAsientoLineaDto
{
    public int Orden { get; set; }
    public string Codcuenta { get; set; } = "";
    /// <summary>
    /// Lado defaults to D and TipoMonto to FIJO. Monto and Porcentaje are both nullable decimals,
    /// and CuentaBase is a string beside them.
    /// </summary>
    public string Lado { get; set; } = "D";
    public string TipoMonto { get; set; } = "FIJO";
    public decimal? Monto { get; set; }
    public decimal? Porcentaje { get; set; }
    public string CuentaBase { get; set; } = "";
    public string Codcentrocostos { get; set; } = "";
}
