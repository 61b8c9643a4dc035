/*
 * A plain record with three string properties and no initializers, so each one reads null until it
 * is assigned.
 */
namespace Entidades.Contracts.Dtos
{
    public class ReporteAsociadoDto
    {
        public string codreporte { get; set; }
        public string nombrereporte { get; set; }
        public string boton { get; set; }
    }
}
