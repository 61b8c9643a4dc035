/*
 * Declares property-only classes for vendedor data: an autorizacion request, search input and
 * result rows, a Codigo and Nombre combo pair, and the full record.
 */
namespace Entidades.Contracts.Dtos
{
    public class VendedorAutorizacionInputDto
    {
        /// <summary>
        /// These names are Pascal-cased, unlike the lower-case codempresa and codvendedor in the
        /// other classes here, so mapping between them must be done by hand.
        /// </summary>
        public int Codempresa { get; set; }
        public string Codvendedor { get; set; }
        public string Password { get; set; }
    }

    public class VendedorBuscarDto
    {
        public string codvendedor { get; set; }
        public string descripcionvendedor { get; set; }
        public string direccion { get; set; }
        public string nombre { get; set; }
        public string ruc { get; set; }
        public string tlf { get; set; }
    }

    public class VendedorBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    public class VendedorCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class VendedorDto
    {
        public string codvendedor { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string ruc { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// inactivo is an int, not a bool, so code that tests it compares numbers; it is 0 when
        /// unset.
        /// </summary>
        public int inactivo { get; set; }
        public string usuario { get; set; }
        public string contra { get; set; }
        public string codempleado { get; set; }
    }
}
