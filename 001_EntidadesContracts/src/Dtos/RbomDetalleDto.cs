/*
 * Plain data shapes for a recipe: its header, its component lines and a row of the per-article
 * recipe listing. They hold no logic, so any checks on quantities, prices or codes happen wherever
 * these objects are consumed. Every string member starts as an empty string rather than null, so
 * an object built without setting them reads "" for those fields.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Cabecera de la receta.
    /// </summary>
    public class RbomCabeceraDto
    {
        public decimal horasmodporunidad { get; set; }
        public decimal tarifamodpresupuesto { get; set; }
        public decimal cifpresupuestoporunidad { get; set; }
        public decimal cantidadrendimiento { get; set; }
        public string codarticulo { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// Detalle de la receta.
    /// </summary>
    public class RbomDetalleDto
    {
        public int registro { get; set; }
        public string codarticulo { get; set; } = "";
        public decimal cantidadporunidad { get; set; }
        public string codmedida { get; set; } = "";

        /// <summary>Costo presupuestado del componente.</summary>
        public decimal preciopresupuesto { get; set; }

        /// <summary>
        /// Nullable, unlike cantidadporunidad, so an unset lot quantity stays null instead of
        /// reading as 0.
        /// </summary>
        public decimal? cantidadlote { get; set; }
    }

    /// <summary>
    /// Fila del listado de recetas por artículo.
    /// </summary>
    public class RbomFilaDto
    {
        public int codempresa { get; set; }
        public int recetaid { get; set; }
        public int version { get; set; }

        /// <summary>Inicio de vigencia de la versión. Puede ser nulo.</summary>
        public System.DateTime? vigentedesde { get; set; }

        public bool activa { get; set; }
        public decimal horasmodporunidad { get; set; }
        public decimal tarifamodpresupuesto { get; set; }
        public decimal cifpresupuestoporunidad { get; set; }
        /// <summary>
        /// Defaults to 1 here but to 0 in RbomCabeceraDto, which has no initializer. A listing row
        /// built without setting it therefore reads 1, while a fresh header reads 0.
        /// </summary>
        public decimal cantidadrendimiento { get; set; } = decimal.One;
        /// <summary>
        /// Nullable, so a row without a date reads null rather than DateTime.MinValue.
        /// </summary>
        public System.DateTime? fecha { get; set; }
        public string codarticulo { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string usuario { get; set; } = "";
    }
}
