/*
 * Carries tabulador rows and slim code/name combo options for a dropdown.
 */
namespace Entidades.Contracts.Dtos
{
    public class TabuladorRislrDto
    {
        public string codtabulador { get; set; }
        public string descripcion { get; set; }
        public string codtipopersona { get; set; }
    }

    /// <summary>Opción cmbtabuladorrislr en Retenciones (get_tabuladorrislrcbo).</summary>
    public class TabuladorRislrCboDto
    {
        /// <summary>
        /// Uses Codigo/Nombre casing, unlike the lowercase fields of the row class.
        /// </summary>
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
