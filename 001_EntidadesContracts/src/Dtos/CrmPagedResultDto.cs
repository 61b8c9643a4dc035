/*
 * Sealed generic page of results: an item list that starts empty, plus the page number, page size
 * and total count.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public sealed class CrmPagedResultDto<T>
    {
        public List<T> Items { get; set; } = new List<T>();
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public int Total { get; set; }
    }
}
