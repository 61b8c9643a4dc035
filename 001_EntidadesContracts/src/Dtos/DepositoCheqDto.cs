/*
 * Cheque deposit record with the same eight fields as DepositoCheqAgregarDto in a different order:
 * a double montototal and an int anulado.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DepositoCheqDto
    {
        public int coddepositocheq { get; set; }
        public DateTime fecha { get; set; }
        public string tipodoc { get; set; }
        public string tipo { get; set; }
        public string descripcion { get; set; }
        public double montototal { get; set; }
        public int codempresa { get; set; }
        public int anulado { get; set; }
    }
}
