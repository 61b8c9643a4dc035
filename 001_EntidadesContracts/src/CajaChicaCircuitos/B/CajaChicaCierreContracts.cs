/*
 * Contracts for closing a petty-cash fund at a cut-off date, reopening a closure by id, and
 * completing the supporting document of an already recorded movement. Each write input carries an
 * IdempotencyKey. Each result repeats the same envelope: Success, Retryable, Code, Error, TraceId
 * and PasoQueFallo, plus one nullable payload object.
 */
namespace Entidades.Contracts.CajaChicaCircuitos.B;

/// <summary>
/// Closes one fund, identified by Codcaja, as of FechaCorte. FechaCorte is not nullable, so an
/// input that omits it holds DateTime.MinValue.
/// </summary>
public class CajaChicaCierreRegistrarInputDto
{
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Codcaja { get; set; } = "";
    public System.DateTime FechaCorte { get; set; }
    /// <summary>
    /// Counted cash is a decimal, so cent amounts such as 150.25 stay exact.
    /// </summary>
    public decimal EfectivoContado { get; set; }
    public string Observacion { get; set; } = "";
}

/// <summary>Reapertura controlada de un cierre de tesorería.</summary>
public class CajaChicaCierreReabrirInputDto
{
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    /// <summary>
    /// The closure is addressed by a long id, not by fund code and date.
    /// </summary>
    public long IdCierre { get; set; }
    public string Motivo { get; set; } = "";
}

/// <summary>Contrato de salida; un rechazo no aparenta escritura.</summary>
public class CajaChicaCierreResultDto
{
    public bool Success { get; set; }
    public bool Retryable { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public string TraceId { get; set; } = "";
    public string PasoQueFallo { get; set; } = "";
    /// <summary>
    /// Null when no closure is returned, so readers must check it before use.
    /// </summary>
    public CajaChicaCierreDto? Cierre { get; set; }
}

/// <summary>
/// Snapshot of one movement: its fund, its level, its source document and its amounts.
/// PuedeCompletarSustento comes with MotivoNoCompletar, which holds the reason as text.
/// </summary>
public class CajaChicaMovimientoClasificacionDto
{
    public int Codempresa { get; set; }
    public int Codmovimiento { get; set; }
    public string Codcaja { get; set; } = "";
    public bool EsCajaChica { get; set; }
    public int NivelCaja { get; set; }
    public string Naturaleza { get; set; } = "";
    public string Estado { get; set; } = "";
    public string DocumentoTipo { get; set; } = "";
    public long DocumentoId { get; set; }
    public decimal MontoBruto { get; set; }
    public decimal MontoNeto { get; set; }
    /// <summary>
    /// MontoRepuesto sits beside MontoBruto and MontoNeto as a separate decimal.
    /// </summary>
    public decimal MontoRepuesto { get; set; }
    public string EstadoSustento { get; set; } = "";
    public string SustentoTipo { get; set; } = "";
    public string SustentoReferencia { get; set; } = "";
    /// <summary>
    /// Nullable, so a movement without recorded support carries no date.
    /// </summary>
    public System.DateTime? FechaSustento { get; set; }
    public string UsuarioSustento { get; set; } = "";
    public bool PuedeCompletarSustento { get; set; }
    public string MotivoNoCompletar { get; set; } = "";
}

/// <summary>Corrige sólo el soporte de un gasto ya registrado.</summary>
public class CajaChicaSustentoCompletarInputDto
{
    public int Codempresa { get; set; }
    /// <summary>Movimiento de origen gasto no anulado.</summary>
    public int Codmovimiento { get; set; }
    public string IdempotencyKey { get; set; } = "";
    /// <summary>Tipo físico o RECAUDACION_HISTORICA.</summary>
    public string SustentoTipo { get; set; } = "";
    /// <summary>Número o código documental.</summary>
    public string SustentoReferencia { get; set; } = "";
}

/// <summary>Contrato de salida; no cambia caja, monto ni documento.</summary>
public class CajaChicaSustentoCompletarResultDto
{
    public bool Success { get; set; }
    public bool Retryable { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public string TraceId { get; set; } = "";
    public string PasoQueFallo { get; set; } = "";
    /// <summary>
    /// Nullable payload. Callers must check it even when Success is true.
    /// </summary>
    public CajaChicaMovimientoClasificacionDto? Clasificacion { get; set; }
}
