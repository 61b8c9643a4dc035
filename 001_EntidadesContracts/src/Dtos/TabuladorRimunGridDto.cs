/*
 * Grid row and search input for tabulador records.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>Columnas actuales del grid (TabuladorRimun.aspx.vb llena
    /// descripciontabulador/descripciontipopersona).</summary>
    public class TabuladorRimunGridDto
    {
        public string codtabulador { get; set; }
        public string descripcion { get; set; }
        public string codtipopersona { get; set; }
        public string descripciontipopersona { get; set; }
        public string descripciontabulador { get; set; }
    }

    /// <summary>Entrada get_tabuladorrimun.</summary>
    public class TabuladorRimunBuscarInputDto
    {
        /// <summary>
        /// The search takes both a code and a name. descripcionContiene is a flag that switches how
        /// the name is matched.
        /// </summary>
        public string codigo { get; set; }
        public string nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }
}
