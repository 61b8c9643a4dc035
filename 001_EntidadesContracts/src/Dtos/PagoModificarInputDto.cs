/*
 * Inputs for editing a payment. One replaces provider, description, total and date; the other
 * carries only date and description.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoModificarInputDto
    {
        public int codpago { get; set; }
        public System.DateTime fecha { get; set; }
        public string codproveedor { get; set; } = "";
        public string descripcion { get; set; } = "";
        public double montototal { get; set; }
        public int codempresa { get; set; }
    }

    // Entrada para editar comentario + fecha
    public class PagoModificarComentarioInputDto
    {
        /// <summary>
        /// Has no codproveedor or montototal, so this input has no way to change them.
        /// </summary>
        public System.DateTime fecha { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public string descripcion { get; set; } = "";
    }
}
