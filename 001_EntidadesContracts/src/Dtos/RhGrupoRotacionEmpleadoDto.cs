/*
 * Shapes for employee membership in rotation groups over date ranges: the membership record, a
 * generic table, and inputs that query by group, by company or by employee. Further inputs check
 * an employee's candidate range for overlap and delete one membership. The delete input identifies
 * a membership by company, group, employee and start date together, not by a single id.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhGrupoRotacionEmpleadoDto
    {
        public int Codempresa { get; set; }
        public int CodGrupo { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaDesde { get; set; }
        /// <summary>
        /// Unlike the shift assignment's end date, FechaHasta is not nullable, so every membership
        /// carries an end date.
        /// </summary>
        public DateTime FechaHasta { get; set; }
        public int Activo { get; set; }
        public DateTime Fechainc { get; set; }
        public string Usuario { get; set; }
    }

    public class RhGrupoRotacionEmpleadoTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    public class RhGrupoRotacionEmpleadoPorGrupoInputDto
    {
        public int Codempresa { get; set; }
        public int CodGrupo { get; set; }
    }

    public class RhGrupoRotacionEmpleadoEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    public class RhGrupoRotacionEmpleadoEmpleadoInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
    }

    public class RhGrupoRotacionEmpleadoSolapamientoInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public int CodGrupoExcluir { get; set; }
    }

    public class RhGrupoRotacionEmpleadoEliminarInputDto
    {
        public int Codempresa { get; set; }
        public int CodGrupo { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaDesde { get; set; }
    }
}
