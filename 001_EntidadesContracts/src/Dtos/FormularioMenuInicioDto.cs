/*
 * Holds a start-menu entry whose codformulario is a string, unlike the integer key in
 * FormularioMenuDto.
 */
namespace Entidades.Contracts.Dtos
{
   public class FormularioMenuInicioDto
    {

        public string codformulario { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
    }
}
