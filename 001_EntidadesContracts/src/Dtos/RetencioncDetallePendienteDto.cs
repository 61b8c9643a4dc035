/*
 * A pending document tied to a withholding by codRetencion and registro. Dates are strings.
 */
namespace Entidades.Contracts.Dtos
{
    public class RetencioncDetallePendienteDto
    {
        public int codRetencion { get; set; }
        public int registro { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string operacion { get; set; }
        public double saldo { get; set; }
        public double montototal { get; set; }
        public string fecemis { get; set; }
        public string fecvenc { get; set; }
    }
}
