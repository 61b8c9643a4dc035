/*
 * Carries one int key and five string members, each null until set, with no logic or validation.
 */
namespace Entidades.Contracts.Dtos
{
    public class FormularioDto
    {
        public int codformulario { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        public string grupo { get; set; }
        public string nombremenu { get; set; }
        public string form { get; set; }
    }
}
