/*
 * Asset type data as a row, a search input and result, and a save request with its outcome. The
 * save request names its company, and the result reports success or a structured failure.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoActivoDto
    {
        public string codtipo { get; set; }
        public string descripcion { get; set; }
        public string descripciontipo { get; set; }
        public int codempresa { get; set; }
    }
    /// <summary>get_tipoactivo/get_tipoactivoscriterio.</summary>
    public class TipoActivoBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    /// <summary>vw_tipoactivobuscar (codtipo, descripcion, descripciontipo).</summary>
    public class TipoActivoBuscarDto
    {
        public string codtipo { get; set; }
        public string descripcion { get; set; }
        public string descripciontipo { get; set; }
    }

    /// <summary>get_guardartipoactivo (+create/update).</summary>
    public class TipoActivoGuardarInputDto
    {
        /// <summary>
        /// EsNuevo selects create versus update, and codtipo identifies the record in both cases.
        /// </summary>
        public bool EsNuevo { get; set; }
        public string codtipo { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
    }

    public class TipoActivoGuardarResultDto
    {
        /// <summary>
        /// Success is false when a step fails. Error, PasoQueFallo, Code and TraceId describe that
        /// failure, and Retryable tells the caller whether repeating the same request makes sense.
        /// </summary>
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        /// <summary>Equivalente al flag "retryable" de ProblemDetails.</summary>
        public bool Retryable { get; set; }
    }
}
