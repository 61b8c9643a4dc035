/*
 * Subgroup shapes: a full record scoped by company and parent group, a list row with an extra
 * subgroup description, a code/name pair for combo boxes, and a search filter by company, code and
 * name with a description-contains flag.
 */
namespace Entidades.Contracts.Dtos
{
    public class SubGrupoDto
    {
        public string codsubgrupo { get; set; }
        public string codgrupo { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
    }

    public class SubGrupoListaDto
    {
        public string codsubgrupo { get; set; }
        public string codgrupo { get; set; }
        public string descripcion { get; set; }
        public string descripcionsubgrupo { get; set; }
    }

    public class SubGrupoCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class SubGrupoBuscarInputDto
    {
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }
}
