/*
 * Declares DetalleProvision shapes: a full row, a listing row that adds Nomcta, and a small
 * four-property summary. The full and listing rows share every other property. Most coded values
 * are strings that start as null, and mes, anio and ejercicio are separate ints with nothing here
 * checking their range.
 */
namespace Entidades.Contracts.Dtos
{
    public class DetalleProvisionDto
    {
        public int codprovision { get; set; }
        public int numerocomprobante { get; set; }
        public int codempresa { get; set; }

        public string codtipocomprobante { get; set; }
        public int registro { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public string codcuenta { get; set; }
        public double valor { get; set; }
        public double valorIVA { get; set; }
        /// <summary>
        /// siIVA and REC are ints rather than bools, so any integer can be stored, not just zero or
        /// one.
        /// </summary>
        public int siIVA { get; set; }
        public string ir { get; set; }
        public string iva { get; set; }
        public string dui { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        public int REC { get; set; }
        public string tar_iva { get; set; }
        public string bl { get; set; }
        public string aux { get; set; }


    }

    public class DetalleProvisionListaDto
    {
        public int codprovision { get; set; }
        public int numerocomprobante { get; set; }
        public int codempresa { get; set; }

        public string codtipocomprobante { get; set; }
        public int registro { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public string codcuenta { get; set; }
        /// <summary>
        /// Nomcta is the only property added over DetalleProvisionDto. The listing row spells dui
        /// as DUI, so a mapper that matches names by exact case will not pair the two.
        /// </summary>
        public string Nomcta { get; set; }
        public double valor { get; set; }
        public double valorIVA { get; set; }
        public int siIVA { get; set; }
        public string ir { get; set; }
        public string iva { get; set; }
        public string DUI { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        public int REC { get; set; }
        public string tar_iva { get; set; }
        public string aux { get; set; }
        public string bl { get; set; }

    }

    /// <summary>
    /// Its four properties start with capitals. Name-based mapping from the lowercase gasto and
    /// valor above needs case-insensitive matching or explicit assignment.
    /// </summary>
    public class DetalleProvisionGastoDto
    {
        public string DUI { get; set; }
        public string Gasto { get; set; }
        public string Nombre { get; set; }
        public double Valor { get; set; }
    }
}
