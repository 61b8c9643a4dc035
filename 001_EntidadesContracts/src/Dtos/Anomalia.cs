/*
 * Shapes the data exchanged for AnomaliaContable checks. A list result pairs individual cases with
 * a summary, and parameter records hold current values beside their *Defecto counterparts. There
 * is an input for saving parameter values per company, plus review and undo inputs that name cases
 * through AnomaliaContableCasoClaveDto. Every type that describes a kind of anomaly shares the
 * string Tipo. Every list property starts as an empty list and every string as an empty string,
 * not null.
 */
namespace Entidades.Contracts.Dtos {
    using System;
    using System.Collections.Generic;

    public class AnomaliaContableListaDto {
        public long Milisegundos { get; set; }
        public List<AnomaliaContableCasoDto> Casos { get; set; } = new List<AnomaliaContableCasoDto>();
        public List<AnomaliaContableResumenDto> Resumen { get; set; } = new List<AnomaliaContableResumenDto>();
    }

    /// <summary>
    /// Beside the descriptive fields it shares with AnomaliaContableParametroDto, it carries
    /// Evaluado and four int counters (Casos, Pendientes, Revisadas, Cambios), all starting at
    /// zero.
    /// </summary>
    public class AnomaliaContableResumenDto {
        public string Tipo { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Severidad { get; set; } = "";
        public int Orden { get; set; }
        public bool Activo { get; set; }
        public bool Evaluado { get; set; }
        public int Casos { get; set; }
        public int Pendientes { get; set; }
        public int Revisadas { get; set; }
        public int Cambios { get; set; }
    }

    /// <summary>
    /// Each of the four nullable values UmbralMonto, Factor, Dias and Meses has a *Defecto twin of
    /// the same nullable type, so any of the eight can be absent independently.
    /// </summary>
    public class AnomaliaContableParametroDto {
        public string Tipo { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Severidad { get; set; } = "";
        public int Orden { get; set; }
        public bool Activo { get; set; }
        public decimal? UmbralMonto { get; set; }
        public decimal? Factor { get; set; }
        public int? Dias { get; set; }
        public int? Meses { get; set; }
        public decimal? UmbralMontoDefecto { get; set; }
        public decimal? FactorDefecto { get; set; }
        public int? DiasDefecto { get; set; }
        public int? MesesDefecto { get; set; }
        public bool Personalizado { get; set; }
        public DateTime? FechaModificacion { get; set; }
        public string Usuario { get; set; } = "";
    }

    /// <summary>
    /// Carries only Tipo, the four nullable values and Activo; Activo starts true, so an entry
    /// built without setting it is active.
    /// </summary>
    public class AnomaliaContableParametroValorDto {
        public string Tipo { get; set; } = "";
        public decimal? UmbralMonto { get; set; }
        public decimal? Factor { get; set; }
        public int? Dias { get; set; }
        public int? Meses { get; set; }
        public bool Activo { get; set; } = true;
    }

    public class AnomaliaContableParametrosGuardarInputDto {
        public int Codempresa { get; set; }
        public List<AnomaliaContableParametroValorDto> Parametros { get; set; } = new List<AnomaliaContableParametroValorDto>();
    }

    /// <summary>
    /// A case is keyed by Tipo, Codcuenta, Numerocomprobante, Anio, Mes and Monto, with Huella as
    /// an optional int that stays null when not supplied.
    /// </summary>
    public class AnomaliaContableCasoClaveDto {
        public string Tipo { get; set; } = "";
        public string Codcuenta { get; set; } = "";
        public int Numerocomprobante { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public decimal Monto { get; set; }
        public int? Huella { get; set; }
    }

    public class AnomaliaContableRevisionInputDto {
        public int Codempresa { get; set; }
        public string Estado { get; set; } = "";
        public string Comentario { get; set; } = "";
        public List<AnomaliaContableCasoClaveDto> Casos { get; set; } = new List<AnomaliaContableCasoClaveDto>();
    }

    /// <summary>
    /// Unlike the review input, the undo input carries no Estado or Comentario, only the company
    /// and the list of case keys.
    /// </summary>
    public class AnomaliaContableRevisionDeshacerInputDto {
        public int Codempresa { get; set; }
        public List<AnomaliaContableCasoClaveDto> Casos { get; set; } = new List<AnomaliaContableCasoClaveDto>();
    }
}
