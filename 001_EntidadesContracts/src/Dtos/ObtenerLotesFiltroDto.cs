/*
 * Filters batch queries by company, account, bank type and a non-nullable date range.
 * incluirAnulados defaults to false.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class ObtenerLotesFiltroDto
    {
        public int codempresa { get; set; }
        public string codctabco { get; set; }
        public string tipobanco { get; set; }
        public DateTime desde { get; set; }
        public DateTime hasta { get; set; }
        public bool incluirAnulados { get; set; }
    }
}
