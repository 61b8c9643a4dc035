/*
 * Input pairing a company's current payment code, codpag, with a new code, codpagoNuevo.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoTransporteModificaPagoInputDto
    {
        public int codpag { get; set; }
        public int codempresa { get; set; }
        public int codpagoNuevo { get; set; }
    }
}
