/*
 * Describes a paged cobro search: a text criterio, nullable codcobro and fecha that can be left
 * unset, the company, the requested page and the rows per page.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CobroPaginadoBusquedaInputDto
    {
        public string criterio { get; set; } = "";
        public int? codcobro { get; set; }
        public int codempresa { get; set; }
        public int paginaSolicitada { get; set; }
        public int registrosPagina { get; set; }
        public DateTime? fecha { get; set; }
    }
}
