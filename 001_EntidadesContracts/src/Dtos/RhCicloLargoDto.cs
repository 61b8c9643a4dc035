/*
 * Carries cycle definitions built from DiasOn and DiasOff counts, and the assignment of a cycle to
 * an employee over a date range. Several small input types each carry only the company, cycle,
 * employee or date values for one request. Grid results come back as RhCicloLargoTablaDto or
 * RhCicloLargoEmpleadoTablaDto, which hold column names and rows of untyped values.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhCicloLargoDto
    {
        public int Id { get; set; }

        public int Codempresa { get; set; }

        public string Nombre { get; set; }

        public int DiasOn { get; set; }

        public int DiasOff { get; set; }

        /// <summary>
        /// This is a plain string, so the type enforces no time format.
        /// </summary>
        public string HoraInicioVirtual { get; set; }

        /// <summary>
        /// Activo is an int rather than a bool, so any integer value is accepted.
        /// </summary>
        public int Activo { get; set; }

        public DateTime Fechainc { get; set; }

        public string Usuario { get; set; }

        public string Observacion { get; set; }
    }

    public class RhCicloLargoTablaDto
    {
        public List<string> Columnas { get; set; }
        /// <summary>
        /// Each row is a list of objects, and nothing in the type ties a row's length or element
        /// types to Columnas. Both lists start null unless set.
        /// </summary>
        public List<List<object>> Filas { get; set; }
    }

    public class RhCicloLargoEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    public class RhCicloLargoEmpleadoDto
    {
        public int Codempresa { get; set; }

        public int CodCicloLargo { get; set; }

        public string Codempleado { get; set; }

        public DateTime FechaInicioCiclo { get; set; }

        public DateTime FechaDesde { get; set; }

        public DateTime FechaHasta { get; set; }

        public int Activo { get; set; }

        public DateTime Fechainc { get; set; }

        public string Usuario { get; set; }
    }

    public class RhCicloLargoEmpleadoTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    public class RhCicloLargoEmpleadoPorCicloInputDto
    {
        public int Codempresa { get; set; }
        public int CodCicloLargo { get; set; }
    }

    public class RhCicloLargoEmpleadoEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    public class RhCicloLargoEmpleadoEmpleadoInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
    }

    public class RhCicloLargoEmpleadoSolapadoInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public DateTime FechaInicioActual { get; set; }
    }

    /// <summary>
    /// Names the row by company, employee and FechaDesde only; it carries no CodCicloLargo.
    /// </summary>
    public class RhCicloLargoEmpleadoEliminarInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaDesde { get; set; }
    }
}
