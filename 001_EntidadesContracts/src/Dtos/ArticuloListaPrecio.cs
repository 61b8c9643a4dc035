/*
 * Shapes of an article's price-list rows. The full rows hold codarticulo, codlista and codempresa
 * with precio, ice and rentabilidad as doubles. Narrower projections keep only some of those
 * columns, one shape is a two-field check result, and one is a flat ten-slot form. Numeric members
 * default to 0 and string members to null, so a column left unset reads as zero rather than as
 * missing.
 */
namespace Entidades.Contracts.Dtos
{
    public class ArticuloListaPrecioDto
    {
        public string codarticulo { get; set; }

        public string codlista { get; set; }

        public int codempresa { get; set; }

        public double precio { get; set; }

        public double ice { get; set; }

        public double rentabilidad { get; set; }
    }

    /// <summary>
    /// Same columns as ArticuloListaPrecioDto, plus Lista as a second string beside codlista.
    /// </summary>
    public class ArticuloListaPrecioConListaDto
    {
        public string codarticulo { get; set; }

        public string codlista { get; set; }

        public string Lista { get; set; }

        public int codempresa { get; set; }

        public double precio { get; set; }

        public double ice { get; set; }

        public double rentabilidad { get; set; }
    }

    /// <summary>
    /// Matches ArticuloListaPrecioDto except that rentabilidad is absent.
    /// </summary>
    public class ArticuloListaPrecioObtenerTodosDto
    {
        public string codarticulo { get; set; }

        public string codlista { get; set; }

        public int codempresa { get; set; }

        public double precio { get; set; }

        public double ice { get; set; }
    }

    /// <summary>
    /// Has no article or company key, so the object alone does not record which article a codlista
    /// and precio pair belongs to.
    /// </summary>
    public class ArticuloListaPrecioCodLista_PrecioDto
    {
        public string codlista { get; set; }

        public double precio { get; set; }
    }

    public class ArticuloListaPrecioPrecio_IceDto
    {
        public double precio { get; set; }

        public double ice { get; set; }

        public double rentabilidad { get; set; }
    }

    /// <summary>
    /// Existe is an int, not a bool, so its range is whatever the code that fills it writes.
    /// </summary>
    public class ArticuloListaPrecioVerificaPreciosDto
    {
        public int Existe { get; set; }

        public string Lista { get; set; }
    }

    /// <summary>
    /// Has the same members as ArticuloListaPrecioDto and ArticuloListaPrecioModificarDto. The
    /// three are distinct types, so values pass between them only member by member.
    /// </summary>
    public class ArticuloListaPrecioAgregar2Dto
    {
        public string codarticulo { get; set; }

        public string codlista { get; set; }

        public int codempresa { get; set; }

        public double precio { get; set; }

        public double ice { get; set; }

        public double rentabilidad { get; set; }
    }

    public class ArticuloListaPrecioModificarDto
    {
        public string codarticulo { get; set; }

        public string codlista { get; set; }

        public int codempresa { get; set; }

        public double precio { get; set; }

        public double ice { get; set; }

        public double rentabilidad { get; set; }
    }

    /// <summary>
    /// Slot n is spread over precioN, iceN and rentaN; for example, slot 3 is precio3, ice3 and
    /// renta3. The type has no codlista, so which list a slot number stands for is fixed outside
    /// it, and an unset slot reads as 0.
    /// </summary>
    public class ArticuloListaPrecioAgregarPreciosDto
    {
        public string codarticulo { get; set; }

        public int codempresa { get; set; }

        public double precio1 { get; set; }

        public double precio2 { get; set; }

        public double precio3 { get; set; }

        public double precio4 { get; set; }

        public double precio5 { get; set; }

        public double precio6 { get; set; }

        public double precio7 { get; set; }

        public double precio8 { get; set; }

        public double precio9 { get; set; }

        public double precio10 { get; set; }

        public double ice1 { get; set; }

        public double ice2 { get; set; }

        public double ice3 { get; set; }

        public double ice4 { get; set; }

        public double ice5 { get; set; }

        public double ice6 { get; set; }

        public double ice7 { get; set; }

        public double ice8 { get; set; }

        public double ice9 { get; set; }

        public double ice10 { get; set; }

        public double renta1 { get; set; }

        public double renta2 { get; set; }

        public double renta3 { get; set; }

        public double renta4 { get; set; }

        public double renta5 { get; set; }

        public double renta6 { get; set; }

        public double renta7 { get; set; }

        public double renta8 { get; set; }

        public double renta9 { get; set; }

        public double renta10 { get; set; }
    }
}
