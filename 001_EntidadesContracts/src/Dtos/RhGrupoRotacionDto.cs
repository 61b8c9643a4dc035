/*
 * Describes a rotation group: a named cycle type with counts of day and night days, an anchor
 * date, an initial shift and an int active flag. The file also has a generic column-and-row table
 * and an input that selects one company's groups.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhGrupoRotacionDto
    {
        public int Id { get; set; }
        public int Codempresa { get; set; }
        public string Nombre { get; set; }
        public string TipoCiclo { get; set; }
        public int DiasDiurno { get; set; }
        public int DiasNocturno { get; set; }
        public DateTime FechaAncla { get; set; }
        public string TurnoInicial { get; set; }
        public int Activo { get; set; }
        public DateTime Fechainc { get; set; }
        public string Usuario { get; set; }
        public string Observacion { get; set; }
    }

    public class RhGrupoRotacionTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    public class RhGrupoRotacionEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }
}
