/*
 * Document type row plus a code/name combo option.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipodoccpDto
    {
        public string coddoc { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>Opción cmbtipoop (get_tipodoccpcbo FacturaRecibo.aspx.vb).</summary>
    public class TipodoccpCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
