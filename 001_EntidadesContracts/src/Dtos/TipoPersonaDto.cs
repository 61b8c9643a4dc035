/*
 * Person types as a row, a search input and result, and a save request with its outcome.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>Columnas actuales del grid/lookup
    /// (vista tipopersona expone codtipopersona/descripcion/descripciontipopersona).</summary>
    public class TipoPersonaDto
    {
        public string codtipopersona { get; set; }
        public string descripcion { get; set; }
        public string descripciontipopersona { get; set; }
    }

    /// <summary>Entrada get_tipopersonacriterio.</summary>
    public class TipoPersonaBuscarInputDto
    {
        /// <summary>
        /// The search carries a single term plus the company code, so results are scoped per
        /// company.
        /// </summary>
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    /// <summary>vw_tipopersonabuscar (codtipopersona, descripcion, descripciontipopersona).</summary>
    public class TipoPersonaBuscarDto
    {
        public string codtipopersona { get; set; }
        public string descripcion { get; set; }
        public string descripciontipopersona { get; set; }
    }

    /// <summary>get_guardartipopersona (+create/update).</summary>
    public class TipoPersonaGuardarInputDto
    {
        /// <summary>
        /// EsNuevo chooses create or update. Unlike the other save inputs in this namespace, this
        /// one carries no codempresa.
        /// </summary>
        public bool EsNuevo { get; set; }
        public string codtipopersona { get; set; }
        public string descripcion { get; set; }
    }

    public class TipoPersonaGuardarResultDto
    {
        /// <summary>
        /// Success false pairs with Error, PasoQueFallo, Code and TraceId. Retryable tells the
        /// caller whether resending may succeed.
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
