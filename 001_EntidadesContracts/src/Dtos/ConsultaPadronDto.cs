/*
 * Carries the outcome of an identification lookup. Encontrado and Mensaje report whether a record
 * matched. The other string fields stay null until set, and they hold the matched party's names,
 * address, status and classification.
 */
namespace Entidades.Contracts.Dtos
{
    public class ConsultaPadronDto
    {
        public string Identificacion { get; set; }
        public string Direccion { get; set; }
        public bool Encontrado { get; set; }
        public string Estado { get; set; }
        public string EstadoContribuyente { get; set; }
        public string Mensaje { get; set; }
        public string Nombre { get; set; }
        public string NombreRegistroCivil { get; set; }
        public string RazonSocial { get; set; }
        public string TipoContribuyente { get; set; }
        public string TipoIdentificacion { get; set; }
        public string TipoPersona { get; set; }
        public string TipoProveedorGalvefen { get; set; }
    }
}
