/*
 * Data contracts for loading a company's chart of accounts. Account rows (CargaPlanFilaDto) feed
 * the atomic load and the enrichment requests. The result types carry success and error text,
 * warnings, or counters. The upsert inputs link a business code to one or more account codes. The
 * classes hold only properties and have no behavior; every input carries codempresa so the
 * receiver can scope its work to one company.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Carries a concept code plus four string slots, c1 to c4, that are passed through as they
    /// stand.
    /// </summary>
    public class CargaPlanUpsertConceptoRetencionCuentaInputDto
    {
        public string codconcepto { get; set; }
        public string c1 { get; set; }
        public string c2 { get; set; }
        public string c3 { get; set; }
        public string c4 { get; set; }
        public int codempresa { get; set; }
    }

    public class CargaPlanUpsertTipoArticuloCuentaInputDto
    {
        public string codigo { get; set; }
        public string tipoarticulo { get; set; }
        public string ingreso { get; set; }
        public string inventario { get; set; }
        public string costo { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Each string property holds one general account code, and all of them are scoped by
    /// codempresa.
    /// </summary>
    public class CargaPlanEnsureCuentasGeneralesInputDto
    {
        public string clientes { get; set; }
        public string proveedores { get; set; }
        public string tarjetas { get; set; }
        public string cheques { get; set; }
        public string caja { get; set; }
        public string retir { get; set; }
        public string retiva { get; set; }
        public string proveedorExt { get; set; }
        public string importacionTrans { get; set; }
        public string clientes9 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Borrar and Enriquecido are plain flags for the receiver. Filas starts as an empty list, so a
    /// newly built instance can be iterated without a null check.
    /// </summary>
    public class CargaPlanContableAtomicoInputDto
    {
        public int codempresa { get; set; }
        public bool Borrar { get; set; }
        public bool Enriquecido { get; set; }
        public List<CargaPlanFilaDto> Filas { get; set; } = new List<CargaPlanFilaDto>();
    }

    /// <summary>
    /// Error is only meaningful when Success is false; nothing here enforces that pairing.
    /// </summary>
    public class CargaPlanContableAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// Carries raw rows in; the matching result hands rows back in Datos.
    /// </summary>
    public class CargaPlanEnriquecerInputDto
    {
        public int codempresa { get; set; }
        public List<CargaPlanFilaDto> Filas { get; set; } = new List<CargaPlanFilaDto>();
    }

    /// <summary>
    /// All three lists start empty. An empty Errores does not by itself mean Datos has any rows.
    /// </summary>
    public class CargaPlanEnriquecerResultDto
    {
        public List<string> Advertencias { get; set; } = new List<string>();
        public List<CargaPlanFilaDto> Datos { get; set; } = new List<CargaPlanFilaDto>();
        public List<string> Errores { get; set; } = new List<string>();
    }

    /// <summary>
    /// Every field is a string, including flag-like columns. The fuente_ fields pair by name with
    /// tipo_pat, monetario and naturaleza.
    /// </summary>
    public class CargaPlanFilaDto
    {
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public string tipo_pat { get; set; }
        public string monetario { get; set; }
        public string naturaleza { get; set; }
        public string inutilizado { get; set; }
        public string manejaauxiliar { get; set; }
        public string exc_pat { get; set; }
        public string centro { get; set; }
        public string requiere_centrocosto { get; set; }
        public string fuente_tipo_pat { get; set; }
        public string fuente_monetario { get; set; }
        public string fuente_naturaleza { get; set; }
    }

    /// <summary>
    /// Counts live in three integers, and Detalle carries one text line per reported item.
    /// </summary>
    public class CargaPlanReparacionDto
    {
        public List<string> Detalle { get; set; } = new List<string>();
        public int QuedaronEn0 { get; set; }
        public int Reparadas { get; set; }
        public int Total { get; set; }
    }

    /// <summary>
    /// Counts insertions, updates, skips and errors separately; Mensajes holds the accompanying
    /// text.
    /// </summary>
    public class CargaPlanResultadoDto
    {
        public int Actualizadas { get; set; }
        public int Errores { get; set; }
        public int Insertadas { get; set; }
        public List<string> Mensajes { get; set; } = new List<string>();
        public int Saltadas { get; set; }
    }

    /// <summary>
    /// Links a bank account code to a single asset account code.
    /// </summary>
    public class CargaPlanUpsertBancoCuentaInputDto
    {
        public string codcuentabancaria { get; set; }
        public string codcuentaactivo1 { get; set; }
        public int codempresa { get; set; }
    }

    public class CargaPlanUpsertCajaCuentaInputDto
    {
        public string codcaja { get; set; }
        public string codcuentaactivo1 { get; set; }
        public int codempresa { get; set; }
    }

    public class CargaPlanUpsertDocumentoCuentaInputDto
    {
        public string tipodoc { get; set; }
        public string c1 { get; set; }
        public string c2 { get; set; }
        public string c3 { get; set; }
        public string c4 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Links a tax code to an asset account and a liability account.
    /// </summary>
    public class CargaPlanUpsertImpuestoCuentaInputDto
    {
        public string codimp { get; set; }
        public string cuentaActivo { get; set; }
        public string cuentaPasivo { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Carries two string slots, c1 and c2, alongside the adjustment type code.
    /// </summary>
    public class CargaPlanUpsertTipoAjusteCuentaInputDto
    {
        public string codtipoajuste { get; set; }
        public string c1 { get; set; }
        public string c2 { get; set; }
        public int codempresa { get; set; }
    }
}
