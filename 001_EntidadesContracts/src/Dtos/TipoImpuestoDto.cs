namespace Entidades.Contracts.Dtos
{
    /// <summary>Fila de vw_tipoimpuesto. Los alias de campo reproducen el dataset
    /// del SP original.</summary>
    public class TipoImpuestoDto
    {
        public string? codimp { get; set; }
        public string? descripcion { get; set; }
        public string? descripcionimpuesto { get; set; }
    }

    /// <summary>Opción del combo de tipo de impuesto.</summary>
    public class TipoImpuestoCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>Entrada get_tipoimpuesto / get_tipoimpuestocriterio.</summary>
    public class TipoImpuestoBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    /// <summary>vw_tipoimpuestobuscar (codimp, descripcion, descripcionimpuesto).</summary>
    public class TipoImpuestoBuscarDto
    {
        public string codimp { get; set; }
        public string descripcion { get; set; }
        public string descripcionimpuesto { get; set; }
    }

    /// <summary>get_guardartipoimpuesto (+create/update + codigopredeterminado, TipoImpuesto.aspx.vb).</summary>
    public class TipoImpuestoGuardarInputDto
    {
        public bool EsNuevo { get; set; }
        public string codimp { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>get_codigopredeterminado(s) (TipoImpuesto.aspx.vb Page_Load).</summary>
    public class TipoImpuestoCodigoPredeterminadoInputDto
    {
        /// <summary>Clave de constante "codimpgeneral" (cuentafin.codigopredeterminado).</summary>
        public string codimpgeneral { get; set; }
        /// <summary>Clave de constante "codimpexento" (cuentafin.codigopredeterminado).</summary>
        public string codimpexento { get; set; }
    }

    public class TipoImpuestoGuardarResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        /// <summary>Equivalente al flag "retryable" de ProblemDetails.</summary>
        public bool Retryable { get; set; }
    }
}
