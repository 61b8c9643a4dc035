/*
 * Groups the mail-related contracts. These are a requeue request keyed by TipoOp and IdDoc, and a
 * status made of success and terminal flags. There are also per-company form template settings in
 * two shapes with the same fields, a form catalogue entry, and per-company SMTP settings.
 */
namespace Entidades.Contracts.Dtos
{
    public class CorreoDocumentoReencolarDto
    {
        public int TipoOp { get; set; }
        public long IdDoc { get; set; }
    }

    public class CorreoDocumentoReencolarResultadoDto
    {
    }

    public class CorreoEnviarDto
    {
    }

    public class CorreoEnviarResultadoDto
    {
    }

    public class CorreoEstadoDto
    {
        public bool Exito { get; set; }
        /// <summary>
        /// Terminal is kept apart from Exito, so a result can be unsuccessful without being final,
        /// or final whether or not it succeeded.
        /// </summary>
        public bool Terminal { get; set; }
    }

    public class CorreoFormularioDetalleAgregarDto
    {
        public string asunto { get; set; }
        public string cc { get; set; }
        public string detalle { get; set; }
        public string firma { get; set; }
        public string reportepredet { get; set; }
        public string rutaguardararchivo { get; set; }
        public string codformulario { get; set; }
        public int codempresa { get; set; }
        public int html { get; set; }
    }

    /// <summary>
    /// Has the same nine fields as CorreoFormularioDetalleAgregarDto, in a different order. As
    /// there, html is an int rather than a bool.
    /// </summary>
    public class CorreoFormularioDetalleDto
    {
        public string asunto { get; set; }
        public string cc { get; set; }
        public int codempresa { get; set; }
        public string codformulario { get; set; }
        public string detalle { get; set; }
        public string firma { get; set; }
        public int html { get; set; }
        public string reportepredet { get; set; }
        public string rutaguardararchivo { get; set; }
    }

    public class CorreoFormularioDto
    {
        public string codformulario { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        public string modulo { get; set; }
    }

    public class CorreoSMTPDto
    {
        public string host { get; set; }
        /// <summary>
        /// port is a string and enablessl is an int, so neither has the type its name suggests.
        /// Reading them as a number or a flag needs a conversion.
        /// </summary>
        public string port { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public int enablessl { get; set; }
        public int codempresa { get; set; }
    }
}
