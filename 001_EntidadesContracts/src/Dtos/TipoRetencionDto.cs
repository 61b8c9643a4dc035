/*
 * Retention types as a row, a list row with a display description, a combo option and a search
 * input.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Dtos
{
    public class TipoRetencionDto
    {
        public string codtipo  {get;set;}
        public   string descripcion  {get;set;}
        public   int codempresa  {get;set;}
    }

    /// <summary>Fila de lista/detail_one del mantenimiento TipoRetencion (codtipo, descripcion, descripciontipo).</summary>
    public class TipoRetencionListaDto
    {
        public string codtipo { get; set; }
        public string descripcion { get; set; }
        public string descripciontipo { get; set; }
    }

    /// <summary>Opción codtipo del combo Retenciones.</summary>
    public class TipoRetencionCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>get_tiporetencion (TipoRetencion.aspx.vb).</summary>
    public class TipoRetencionBuscarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// The search accepts a code and a name. descripcionContiene is a flag that switches how
        /// the name is matched.
        /// </summary>
        public string codigo { get; set; }
        public string nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }
}
