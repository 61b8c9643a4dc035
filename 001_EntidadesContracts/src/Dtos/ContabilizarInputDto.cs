/*
 * Carries the period and codes for an accounting run: month, year, ejercicio and date. origen,
 * codtipocomprobantes and codcentrocostos default to FACTCXC, FE and VEN.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class ContabilizarInputDto
    {
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public string origen { get; set; } = "FACTCXC";
        public string codtipocomprobantes { get; set; } = "FE";
        public string codcentrocostos { get; set; } = "VEN";
        public DateTime fecha { get; set; }
    }
}
