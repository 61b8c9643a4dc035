/*
 * Bank movement types as a nullable row and as a slim movement option.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoMovimientoBancoDto
    {
        public string? codtipo { get; set; }
        public string? nombre { get; set; }
        public string? operacion { get; set; }
        public string? descripciontipo { get; set; }
    }

    /// <summary>vw_tipomovimientobanco para el movimiento bancario.</summary>
    public class TipoMovimientoBancoMovDto
    {
        public string codtipo { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Operacion is text here, just as operacion is in the row, and nothing constrains its
        /// values.
        /// </summary>
        public string Operacion { get; set; }
    }
}
