/*
 * Inputs that update a payment's multiple-invoice flag or its unassigned excess amount, each keyed
 * by codPago and codempresa.
 */
namespace Entidades.Contracts.Dtos
{
    public class Pago2ActualizaMultipleInputDto
    {
        public int esMultiFacturas { get; set; }  // 0 o 1
        public int codPago { get; set; }
        public int codempresa { get; set; }
    }

    public class Pago2ActualizaExcedenteInputDto
    {
        public double excedente { get; set; }  // monto excedente sin asignar
        public int codPago { get; set; }
        public int codempresa { get; set; }
    }
}
