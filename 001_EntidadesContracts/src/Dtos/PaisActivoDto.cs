/*
 * Country record with a numeric activo flag, and a list-row variant carrying Codigo, Nombre and a
 * text Estado.
 */
using Entidades.Contracts.Attributes;

namespace Entidades.Contracts.Dtos
{
    public class PaisActivoDto
    {
        public int idpais { get; set; }
        public string nombre { get; set; }
        public int activo { get; set; }
    }

    public class PaisActivoListaDto
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
    }
}
