/*
 * Declares a DetallePagoDocumcp2 input row and a listing row. The listing row drops codempresa and
 * adds operacion, saldo and montototal, plus fecemis and fecvenc held as strings. Those dates
 * therefore keep whatever text format the filler used, and sorting them sorts text, not dates.
 */
namespace Entidades.Contracts.Dtos
{
    public class DetallePagoDocumcp2Dto
    {
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string numerodocprov { get; set; }
        public double montoabono { get; set; }
        public int codempresa { get; set; }
    }

    public class DetallePagoDocumcp2ListaDto
    {
        public int codpago { get; set; }
        public int registro { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string numerodocprov { get; set; }
        public double montoabono { get; set; }
        public string operacion { get; set; }
        public double saldo { get; set; }
        public double montototal { get; set; }
        public string fecemis { get; set; }
        public string fecvenc { get; set; }
    }
}
