/*
 * Shapes of ICE tax records: a full record with company code, a list row without it, a code and
 * name pair for sub-groups, and a group row that has a percentage but no rate.
 */
namespace Entidades.Contracts.Dtos
{
    public class ICEDto
    {
        public string codICE { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// porcentaje and tasa are separate doubles, and nothing here derives one from the other.
        /// </summary>
        public double porcentaje { get; set; }
        public double tasa { get; set; }
        public int codempresa { get; set; }
    }

    public class ICEListaDto
    {
        public string codICE { get; set; }
        public string Nombre { get; set; }
        public double porcentaje { get; set; }
        public double tasa { get; set; }
    }

    public class ICESubGrupoDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class ICEGrupoDto
    {
        public string codICE { get; set; }
        public string nombre { get; set; }
        public double porcentaje { get; set; }
    }
}
