/*
 * Holds extra invoice information: date, payment, vehicle, email and four auxiliary texts. It also
 * has a plate and a transport auxiliary given both as an int and as a string code.
 */
namespace Entidades.Contracts.Dtos
{
    public class FacturaInfoAdicionalInputDto
    {
        public string info_fecha { get; set; } = "";
        public string info_pago { get; set; } = "";
        public string info_vehiculo { get; set; } = "";
        public string info_correo { get; set; } = "";
        public string info_aux1 { get; set; } = "";
        public string info_aux2 { get; set; } = "";
        public string info_aux3 { get; set; } = "";
        public string info_aux4 { get; set; } = "";
        public string placa { get; set; } = "";
        /// <summary>
        /// codauxiliarTransporte is an int and codigoAuxiliarTransporte is a string, and nothing
        /// here keeps the two in step.
        /// </summary>
        public int codauxiliarTransporte { get; set; }
        public string codigoAuxiliarTransporte { get; set; } = "";
    }
}
