/*
 * Pairs a header table and a detail table; neither is initialized, so both start as null.
 */
namespace Entidades.Contracts.Dtos
{
   public class GuiaRecepcionCargaFormDto
    {
        public GalvefenTablaDto Cabecera { get; set; }
        public GalvefenTablaDto Detalle { get; set; }
    }
}
