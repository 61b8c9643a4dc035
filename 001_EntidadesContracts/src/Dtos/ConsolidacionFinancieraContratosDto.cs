/*
 * Contracts for group financial consolidation: a configuration view that lists member companies
 * and statement nodes, save requests for configuration, account mappings and adjustments, and a
 * shared operation result. Each of the three save requests carries CodEmpresaActual and
 * GrupoEmpresarialId. The result reports Success, Code, Error and an optional AjusteId. Nodes
 * reference one another through NodoPadreId, which has the same long type as NodoId.
 */
namespace Entidades.Contracts.Dtos;

public sealed class ConsolidacionFinancieraConfiguracionDto
{
    public bool Configurado { get; set; }
    /// <summary>
    /// This is nullable, as is CodEmpresaReferencia. In the configuration save shape both become
    /// plain ints, so an unset value is sent as zero.
    /// </summary>
    public int? GrupoEmpresarialId { get; set; }
    /// <summary>
    /// GrupoNombre, MonedaPresentacion and Estado have no initializer and start null; only
    /// MarcoContable has a default, NIIF.
    /// </summary>
    public string GrupoNombre { get; set; }
    public int CodEmpresaActual { get; set; }
    public int? CodEmpresaReferencia { get; set; }
    public string MonedaPresentacion { get; set; }
    public string MarcoContable { get; set; } = "NIIF";
    public bool PuedeAdministrar { get; set; }
    public string Estado { get; set; }
    public List<ConsolidacionFinancieraEmpresaDto> Empresas { get; set; } = new();
    public List<ConsolidacionFinancieraNodoDto> Nodos { get; set; } = new();
}

public sealed class ConsolidacionFinancieraEmpresaDto
{
    public int CodEmpresa { get; set; }
    public string Empresa { get; set; }
    public string Moneda { get; set; }
    public bool IncluyeConsolidacion { get; set; }
    /// <summary>
    /// Defaults to DETALLADO. ConsolidacionFinancieraEmpresaMetodoDto has a field of the same name
    /// with no default, so there it starts null.
    /// </summary>
    public string MetodoHomologacion { get; set; } = "DETALLADO";
    public int? CodEmpresaReferencia { get; set; }
    public int CuentasMovimiento { get; set; }
    public int CuentasSinMapeo { get; set; }
}

public sealed class ConsolidacionFinancieraNodoDto
{
    public long NodoId { get; set; }
    public string EstadoFinanciero { get; set; }
    public string Codigo { get; set; }
    public string Descripcion { get; set; }
    /// <summary>
    /// A nullable long of the same type as NodoId, so a node can name another node as its parent,
    /// or none.
    /// </summary>
    public long? NodoPadreId { get; set; }
    public string Naturaleza { get; set; }
    public int Orden { get; set; }
}

public sealed class ConsolidacionFinancieraGuardarConfiguracionDto
{
    public int CodEmpresaActual { get; set; }
    public int GrupoEmpresarialId { get; set; }
    public int CodEmpresaReferencia { get; set; }
    public string MonedaPresentacion { get; set; }
    public string MarcoContable { get; set; } = "NIIF";
    /// <summary>
    /// Each company's method choice; the list is created empty, never null, on construction.
    /// </summary>
    public List<ConsolidacionFinancieraEmpresaMetodoDto> Empresas { get; set; } = new();
}

public sealed class ConsolidacionFinancieraEmpresaMetodoDto
{
    public int CodEmpresa { get; set; }
    public string MetodoHomologacion { get; set; }
}

public sealed class ConsolidacionFinancieraGuardarMapeosDto
{
    public int CodEmpresaActual { get; set; }
    public int GrupoEmpresarialId { get; set; }
    public List<ConsolidacionFinancieraMapeoDto> Mapeos { get; set; } = new();
}

public sealed class ConsolidacionFinancieraMapeoDto
{
    public int CodEmpresa { get; set; }
    public string CuentaOrigen { get; set; }
    public string CodigoDestino { get; set; }
    public string TipoMapeo { get; set; }
    /// <summary>
    /// Activo starts true, so a mapping built without setting it is active.
    /// </summary>
    public bool Activo { get; set; } = true;
}

public sealed class ConsolidacionFinancieraAjusteDto
{
    /// <summary>
    /// Nullable, so an adjustment can be sent without an id; the result DTO has a matching nullable
    /// AjusteId.
    /// </summary>
    public long? AjusteId { get; set; }
    public int CodEmpresaActual { get; set; }
    public int GrupoEmpresarialId { get; set; }
    public DateTime Fecha { get; set; }
    /// <summary>
    /// Tipo defaults to ELIMINACION and Estado to APLICADO, so an adjustment built without them
    /// takes those values.
    /// </summary>
    public string Tipo { get; set; } = "ELIMINACION";
    public string Descripcion { get; set; }
    public string Estado { get; set; } = "APLICADO";
    public List<ConsolidacionFinancieraAjusteDetalleDto> Detalles { get; set; } = new();
}

public sealed class ConsolidacionFinancieraAjusteDetalleDto
{
    public int Linea { get; set; }
    public string CodigoDestino { get; set; }
    public int? CodEmpresa { get; set; }
    /// <summary>
    /// Each detail line carries Debe and Haber as separate decimals; Linea is an int and CodEmpresa
    /// is optional.
    /// </summary>
    public decimal Debe { get; set; }
    public decimal Haber { get; set; }
}

public sealed class ConsolidacionFinancieraOperacionResultDto
{
    public bool Success { get; set; }
    public string Code { get; set; }
    public string Error { get; set; }
    /// <summary>
    /// Nullable, so a result can carry no adjustment id at all.
    /// </summary>
    public long? AjusteId { get; set; }
}
