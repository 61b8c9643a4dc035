/*
 * Comprobante types as a row, a search input and result, and a save request with its outcome.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoComprobanteDto
    {
        public  string codtipocomprobante  {get;set;}
        public   string descripcion  {get;set;}
        public   int codempresa  {get;set;}
    }

    /// <summary>Entrada get_tipocomprobante (vw_tipocomprobantebuscar).</summary>
    public class TipoComprobanteBuscarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// termino is one free-text term, applied within the company in codempresa.
        /// </summary>
        public string termino { get; set; }
    }

    /// <summary>vw_tipocomprobantebuscar (codtipocomprobante, descripcion).</summary>
    public class TipoComprobanteBuscarDto
    {
        public string codtipocomprobante { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>set_tipocomprobante (RegistroTipoComprobante.aspx.vb).</summary>
    public class TipoComprobanteGuardarInputDto
    {
        /// <summary>
        /// EsNuevo chooses insert or update of codtipocomprobante.
        /// </summary>
        public bool EsNuevo { get; set; }
        public string codtipocomprobante { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
    }

    public class TipoComprobanteGuardarResultDto
    {
        /// <summary>
        /// On failure, Error, PasoQueFallo, Code and TraceId describe it. Retryable tells the
        /// caller whether the same request may succeed if repeated.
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
