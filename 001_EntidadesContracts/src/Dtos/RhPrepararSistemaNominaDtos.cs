/*
 * Reports the result of preparing the payroll setup for a company: a success flag and message,
 * counts of inserted forms, permissions and auxiliaries, counts of pending accounts, a summary,
 * and the lists of inserted forms and auxiliaries. Strings start empty, and the summary and both
 * lists are created up front, so none of them is null at construction.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhPrepararSistemaNominaResultDto
    {
        public bool Exito { get; set; }
        public string Mensaje { get; set; } = "";
        public int CodEmpresa { get; set; }
        public string Modalidad { get; set; } = "";
        public int FormulariosInsertados { get; set; }
        public int PermisosInsertados { get; set; }
        public int AuxiliaresInsertados { get; set; }
        public string EstadoPreparacion { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
        public int CuentasRolPendientes { get; set; }
        public int CuentasCiePendientes { get; set; }
        public RhPrepararSistemaNominaResumenDto Resumen { get; set; } = new RhPrepararSistemaNominaResumenDto();
        public List<RhPrepararSistemaNominaFormularioDto> Formularios { get; set; } = new List<RhPrepararSistemaNominaFormularioDto>();
        public List<RhPrepararSistemaNominaAuxiliarDto> Auxiliares { get; set; } = new List<RhPrepararSistemaNominaAuxiliarDto>();
    }

    /// <summary>
    /// The summary repeats the top-level counts under other names and adds EmpresasProcesadas;
    /// nothing keeps the two sets of counts in step.
    /// </summary>
    public class RhPrepararSistemaNominaResumenDto
    {
        public int FormsInsertados { get; set; }
        public int PermisosInsertados { get; set; }
        public int RhAuxiliaresInsertados { get; set; }
        public int EmpresasProcesadas { get; set; }
    }

    public class RhPrepararSistemaNominaFormularioDto
    {
        public string codformulario { get; set; } = "";
        public string nombre { get; set; } = "";
        public string nombremenu { get; set; } = "";
        public string grupo { get; set; } = "";
    }

    public class RhPrepararSistemaNominaAuxiliarDto
    {
    }
}
