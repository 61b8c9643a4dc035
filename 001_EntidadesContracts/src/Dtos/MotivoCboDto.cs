/*
 * Two plain carriers for motive data: a code-and-name pair for lists, and a company-scoped search
 * input with a contains flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    public class MotivoCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
    public class MotivoBuscarInputDto
    {
        public int codempresa  { get; set; }
        public string codigo  { get; set; }
        public string nombre  { get; set; }
        public bool descripcionContiene  { get; set; }
    }
}
