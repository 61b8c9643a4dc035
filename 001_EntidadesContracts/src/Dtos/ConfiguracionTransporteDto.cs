/*
 * Three shapes for transport settings: a combined read view, a company-level save and a
 * branch-level save. Both save shapes carry an IdempotencyKey.
 */
namespace Entidades.Contracts.Dtos;

public class ConfiguracionTransporteDto
{
    public int Codempresa { get; set; }
    public string Codsucursal { get; set; } = "";
    /// <summary>
    /// This flag is kept apart from TipoEmpresaTransporte and the other flags, whose defaults of
    /// zero and false would otherwise look like a saved setting.
    /// </summary>
    public bool ExisteConfiguracionEmpresa { get; set; }
    public int TipoEmpresaTransporte { get; set; }
    public bool PermiteDesactivarCodigoPorSucursal { get; set; }
    /// <summary>
    /// Branch-level counterpart of the company flag; in the branch save shape it is named
    /// PermiteDesactivarCodigoTransporte.
    /// </summary>
    public bool PermiteDesactivarCodigoTransporteSucursal { get; set; }
}

public class ConfiguracionTransporteEmpresaGuardarDto
{
    public int Codempresa { get; set; }
    public int TipoEmpresaTransporte { get; set; }
    public bool PermiteDesactivarCodigoPorSucursal { get; set; }
    /// <summary>
    /// Defaults to an empty string, so a caller that never sets it sends an empty key.
    /// </summary>
    public string IdempotencyKey { get; set; } = "";
}

public class ConfiguracionTransporteSucursalGuardarDto
{
    public int Codempresa { get; set; }
    public string Codsucursal { get; set; } = "";
    public bool PermiteDesactivarCodigoTransporte { get; set; }
    public string IdempotencyKey { get; set; } = "";
}
