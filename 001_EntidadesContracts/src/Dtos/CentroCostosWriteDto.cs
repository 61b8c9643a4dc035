/*
 * Holds the four values written for a basic centro de costos: codcentrocostos, descripcion, the
 * integer codempresa and dui.
 */
namespace Entidades.Contracts.Dtos
{
    public class CentroCostosWriteDto
    {
        public string codcentrocostos { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string dui { get; set; }
    }
}
