/*
 * Two result shapes: a `Resultado` string, and an `Ok` and `Msg` result with trace fields.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumcpCrearRetencionResultDto
    {
        public string Resultado { get; set; } = "";
    }

    public class DocumcpVincularProveedorResultDto
    {
        /// <summary>
        /// `Ok` is an int. `Msg` starts empty while `Code` and `TraceId` start null.
        /// </summary>
        public int Ok { get; set; }
        public string Msg { get; set; } = "";
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
