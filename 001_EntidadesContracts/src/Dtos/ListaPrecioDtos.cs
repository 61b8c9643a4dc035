/*
 * Price list shapes for a company and list code: the stored record, a list row that adds
 * descripcionlistaprecio, a code and name pair for combo boxes, and a search input.
 */
namespace Entidades.Contracts.Dtos
{
    // ---------------------------------------------------------------
    // LISTA PRECIO DTOs
    // Tablas : listaprecio, listaprecio_web, listaprecio_portal, listaprecio_rutas
    // PK     : (codempresa + codlista)
    // ---------------------------------------------------------------

    public class ListaPrecioDto
    {
        public string codlista { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// status is an int in both the record and the list row.
        /// </summary>
        public int status { get; set; }
        public int codempresa { get; set; }
    }

    public class ListaPrecioListaDto
    {
        public string codlista { get; set; }
        public string descripcion { get; set; }
        public int status { get; set; }
        public string descripcionlistaprecio { get; set; }
    }

    public class ListaPrecioCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class ListaPrecioBuscarInputDto
    {
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// A boolean switch that travels with the nombre filter in the search input.
        /// </summary>
        public bool descripcionContiene { get; set; }
    }
}
