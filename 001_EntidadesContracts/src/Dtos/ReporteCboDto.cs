/*
 * Has the same three string members as ReporteAsociadoDto but is a separate type. All of them
 * default to null.
 */
namespace Entidades.Contracts.Dtos
{
    public class ReporteCboDto
    {
        public string codreporte { get; set; }
        public string nombrereporte { get; set; }
        public string boton { get; set; }
    }
}
