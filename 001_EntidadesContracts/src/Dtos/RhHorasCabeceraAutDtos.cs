/*
 * Shapes for RhHorasCabeceraAut records: a generic column-and-row table, inputs that select a
 * company's records or one record's detail by Id, and an input to calculate one month and year. A
 * result pairs a summary table with a detail table, and a void input carries a reason, user and
 * PC.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhHorasCabeceraAutTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    public class RhHorasCabeceraAutEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    public class RhHorasCabeceraAutDetalleInputDto
    {
        public int Id { get; set; }
    }

    public class RhHorasCabeceraAutCalcularInputDto
    {
        public int Codempresa { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public string Usuario { get; set; }
        public string Pc { get; set; }
        /// <summary>
        /// SoloPreview is an int flag, not a bool.
        /// </summary>
        public int SoloPreview { get; set; }
    }

    public class RhHorasCabeceraAutCalcularResultDto
    {
        public RhHorasCabeceraAutTablaDto Resumen { get; set; }
        public RhHorasCabeceraAutTablaDto Detalle { get; set; }
    }

    public class RhHorasCabeceraAutAnularInputDto
    {
        public int IdCabecera { get; set; }
        public string Motivo { get; set; }
        public string Usuario { get; set; }
        public string Pc { get; set; }
    }
}
