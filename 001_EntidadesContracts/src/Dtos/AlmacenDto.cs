/*
 * Warehouse shapes: a full record, a code/name pair for combo boxes, search input and result, and
 * a write form. AlmacenWriteDto has the same fields as AlmacenDto, including the four int fields
 * compras, ventas, mp and planta.
 */
namespace Entidades.Contracts.Dtos
{
    public class AlmacenDto
    {
        public string? codalmacen { get; set; }
        public string? nombre { get; set; }
        public int codempresa { get; set; }
        public int compras { get; set; }
        public int ventas { get; set; }
        public int mp { get; set; }
        public int planta { get; set; }
    }

    /// <summary>Cuadro Almacén codigo/nombre (lotes, kardex, producción).</summary>
    public class AlmacenCboDto
    {
        public string? Codigo { get; set; }
        public string? Nombre { get; set; }
    }

    /// <summary>Búsqueda de almacenes por término dentro de una empresa.</summary>
    public class AlmacenBuscarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// termino is nullable; this type does not define how a null or empty term is matched.
        /// </summary>
        public string? termino { get; set; }
    }

    public class AlmacenBuscarDto
    {
        public string? codalmacen { get; set; }
        public string? nombre { get; set; }
        /// <summary>
        /// Adds descripcionalmacen beside nombre; neither field is required.
        /// </summary>
        public string? descripcionalmacen { get; set; }
    }

    public class AlmacenWriteDto
    {
        public string? codalmacen { get; set; }
        public string? nombre { get; set; }
        public int codempresa { get; set; }
        public int compras { get; set; }
        public int ventas { get; set; }
        public int mp { get; set; }
        public int planta { get; set; }
    }
}
