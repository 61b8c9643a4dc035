/*
 * Describes one form together with an integer permission value and a full-access flag, plus
 * optional hierarchy data.
 */
namespace Entidades.Contracts.Dtos
{
   public class FormularioPermisoDto
    {
        public int codformulario { get; set; }
        public string nombre { get; set; }
        public string? descripcion { get; set; }
        public string grupo { get; set; }
        public int permiso { get; set; }     
        public bool isImplicitFullAccess { get; set; }    
        /// <summary>
        /// codpadre, nivel and orden are nullable ints, so an absent value stays null instead of
        /// reading as zero.
        /// </summary>
        public int? codpadre { get; set; }      
        public int? nivel { get; set; }          
        public int? orden { get; set; }          
    }
}
