/*
 * One hours entry for an employee, with a type, a decimal amount and dates. A table shape uses
 * arrays rather than lists, and an add input wraps the entry together with the user and PC making
 * the change.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RhHorasDto
    {
        public int registro { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public string tipo { get; set; }
        public decimal horas { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechainc { get; set; }
    }

    public class RhHorasTablaDto
    {
        public string[] Columnas { get; set; }
        public object[][] Filas { get; set; }
    }

    public class RhHorasAgregarInputDto
    {
        public RhHorasDto Datos { get; set; }
        public string usuario { get; set; }
        public string pc { get; set; }
    }
}
