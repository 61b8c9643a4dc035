/*
 * Defines carrier and plate contracts for searches, combo boxes, records and listings. Search
 * inputs pair a code and a name with descripcionContiene. Combo items reduce a row to Codigo and
 * Nombre. Plate records link a plate to a supplier and a client within a company, and the plate
 * listing adds their display names.
 */
namespace Entidades.Contracts.Dtos
{
    public class TransportistaBuscarInputDto
    {
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// descripcionContiene is a plain bool, so it defaults to false when a caller leaves it
        /// out.
        /// </summary>
        public bool descripcionContiene { get; set; }
    }

    public class TransportistaCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class TransportistaDto
    {
        public string codtransportista { get; set; }
        public string nombre { get; set; }
        public string identificacion { get; set; }
        public int codempresa { get; set; }
    }

    public class TransportistaListaDto
    {
        public string codtransportista { get; set; }
        public string descripciontransportista { get; set; }
        public string identificacion { get; set; }
        public string nombre { get; set; }
    }

    /// <summary>
    /// Has the same four fields as TransportistaBuscarInputDto. The two are separate types,
    /// however, so one does not convert to the other.
    /// </summary>
    public class TransportistaPlacaBuscarInputDto
    {
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }

    public class TransportistaPlacaBuscarResultDto
    {
        public string codPlaca { get; set; }
        public string descripciontransportista { get; set; }
        public string identificacion { get; set; }
        public string nombre { get; set; }
    }

    /// <summary>
    /// Extends the plate combo shape with Propietario as a third string.
    /// </summary>
    public class TransportistaPlacaCboClienteDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Propietario { get; set; }
    }

    public class TransportistaPlacaCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class TransportistaPlacaDto
    {
        public string codPlaca { get; set; }
        public string nombre { get; set; }
        public string identificacion { get; set; }
        public string codproveedor { get; set; }
        public string codcliente { get; set; }
        public int codempresa { get; set; }
    }

    public class TransportistaPlacaListaDto
    {
        /// <summary>
        /// Cliente and Proveedor sit beside codcliente and codproveedor, so a list row carries both
        /// the codes and the names.
        /// </summary>
        public string Cliente { get; set; }
        public string codcliente { get; set; }
        public string codPlaca { get; set; }
        public string codproveedor { get; set; }
        public string identificacion { get; set; }
        public string nombre { get; set; }
        public string Proveedor { get; set; }
    }
}
