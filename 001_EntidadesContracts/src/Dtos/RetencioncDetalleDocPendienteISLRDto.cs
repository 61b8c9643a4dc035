/*
 * A pending document for the ISLR list. Dates are held as strings, and fecemis and fecemis2 are
 * separate fields.
 */
namespace Entidades.Contracts.Dtos
{
    public class RetencioncDetalleDocPendienteISLRDto
    {
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string operacion { get; set; }
        public double saldo { get; set; }
        public double total { get; set; }
        public string fecemis { get; set; }
        public string fecemis2 { get; set; }
        public string fecvenc { get; set; }
    }
}
