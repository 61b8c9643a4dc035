/*
 * Contracts for recurring accounting processes: a per-company process setting, a request to
 * generate one Anio and Mes, actions on an existing run identified by Idejecucion, two adjustment
 * requests and a result. Each action and adjustment input carries a Motivo string. The result
 * returns Success, Code, Mensaje, the Idejecucion, a NumeroComprobante and a Generadas count.
 */
namespace Entidades.Contracts.Dtos;

public class ContabilidadContinuaProcesoDto
{
    public int Codempresa { get; set; }
    public string Tipoproceso { get; set; } = "";
    /// <summary>
    /// Modo defaults to PROPUESTA and FechaAsiento to U. Both are plain strings, so nothing in this
    /// class rejects other values.
    /// </summary>
    public string Modo { get; set; } = "PROPUESTA";
    public bool Activo { get; set; }
    /// <summary>
    /// Nullable, so a process can be saved with no execution day.
    /// </summary>
    public int? DiaEjecucion { get; set; }
    public string FechaAsiento { get; set; } = "U";
    public string Codtipocomprobante { get; set; } = "";
    public string Codcentrocostos { get; set; } = "";
}

public class ContabilidadContinuaGenerarInputDto
{
    public int Codempresa { get; set; }
    public int Anio { get; set; }
    public int Mes { get; set; }
    public string Tipoproceso { get; set; } = "";
}

public class ContabilidadContinuaAccionInputDto
{
    public int Codempresa { get; set; }
    public long Idejecucion { get; set; }
    /// <summary>
    /// A bool that stays false unless the caller sets it.
    /// </summary>
    public bool PeriodoFuturoConfirmado { get; set; }
    public string Motivo { get; set; } = "";
}

public class ContabilidadContinuaAjusteDepreciacionInputDto
{
    public int Codempresa { get; set; }
    public long Idejecucion { get; set; }
    public string Codactivo { get; set; } = "";
    /// <summary>
    /// Nullable, unlike Debe and Haber in the line adjustment, so an unset amount stays
    /// distinguishable from zero.
    /// </summary>
    public decimal? MontoAjustado { get; set; }
    public string Motivo { get; set; } = "";
}

public class ContabilidadContinuaAjusteLineaInputDto
{
    public int Codempresa { get; set; }
    public long Idejecucion { get; set; }
    public int Registro { get; set; }
    public decimal Debe { get; set; }
    public decimal Haber { get; set; }
    public string Motivo { get; set; } = "";
}

public class ContabilidadContinuaResultadoDto
{
    public bool Success { get; set; }
    public string Code { get; set; } = "";
    public string Mensaje { get; set; } = "";
    public long Idejecucion { get; set; }
    public int NumeroComprobante { get; set; }
    public int Generadas { get; set; }
}
