/*
 * Carries CodRetencion and CodCobro as integers; it is the type of EliminacionRetencionc in the
 * combined request.
 */
namespace Entidades.Contracts.Dtos
{
    public class EliminarRetencionInputDto
    {
        public int CodRetencion { get; set; }
        public int CodCobro { get; set; }
    }
}
