/*
 * Data shapes for assigning shifts to employees. There is a full assignment record whose end date
 * may be left open, a generic table of column names and rows, and small inputs that select one
 * company's assignments or one assignment to delete.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhEmpleadoTurnoDto
    {
        public int Id { get; set; }
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public string CodArea { get; set; }
        public string CodTurno { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public int Activo { get; set; }
        public string Usuario { get; set; }
    }

    public class RhEmpleadoTurnoTablaDto
    {
        public List<string> Columnas { get; set; }
        /// <summary>
        /// Each row is a list of loosely typed cell values.
        /// </summary>
        public List<List<object>> Filas { get; set; }
    }

    public class RhEmpleadoTurnoEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    public class RhEmpleadoTurnoEliminarInputDto
    {
        public int Id { get; set; }
        public int Codempresa { get; set; }
    }
}
