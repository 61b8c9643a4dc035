/*
 * Inputs that register night hours for an employee's working date with a backing reference, and
 * that void one registered entry by its number with a reason.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RhHorasNocturnaRegistrarInputDto
    {
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaLaboral { get; set; }
        public decimal horas { get; set; }
        public string respaldo { get; set; }
    }

    public class RhHorasNocturnaAnularInputDto
    {
        public int codempresa { get; set; }
        public int registro { get; set; }
        public string motivo { get; set; }
    }
}
