/*
 * Has four string properties and no logic. Without initializers, every one of them reads null
 * until it is assigned.
 */
namespace Entidades.Contracts.Dtos
{
    public class ReporteDto
    {
        public string nombrereporte { get; set; }
        public string nombrearchivo { get; set; }
        public string codmodulo { get; set; }
        public string codreporte { get; set; }
    }
}
