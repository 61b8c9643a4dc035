/*
 * Company data shapes. There is a read view holding nombre, direccion, telefono, ruc and aux, and
 * a probe result with an integer hayerror plus deserror, Code, TraceId and Retryable. Two input
 * shapes, for add and for atomic save, have identical fields.
 */
namespace Entidades.Contracts.Dtos
{
    public class DatosEmpresaDto
    {
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string telefono { get; set; }
        public string ruc { get; set; }
        public string aux { get; set; }
    }
    public class DatosEmpresaProbeDto
    {
        public int hayerror { get; set; }
        public string deserror { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }

    public class DatosEmpresaAgregarInputDto
    {
        public string nombre { get; set; }
        public string direccion { get; set; }
        /// <summary>
        /// Named tlf here while the read view uses telefono, so mapping between them must rename
        /// the field.
        /// </summary>
        public string tlf { get; set; }
        public string aux { get; set; }
        public string ruc { get; set; }
    }

    public class DatosEmpresaGuardarAtomicoInputDto
    {
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string aux { get; set; }
        public string ruc { get; set; }
    }

    /// <summary>
    /// Result of the atomic save: Success, Error text, the PasoQueFallo step name, a Code, a
    /// TraceId and a Retryable flag.
    /// </summary>
    public class DatosEmpresaGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
