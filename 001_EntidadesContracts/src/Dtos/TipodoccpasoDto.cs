/*
 * Document type row with description and display description.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipodoccpasoDto
    {
        public string coddoc { get; set; }
        public string descripcion { get; set; }
        public string descripcionTipodoccpaso { get; set; }     
    }

       
}
