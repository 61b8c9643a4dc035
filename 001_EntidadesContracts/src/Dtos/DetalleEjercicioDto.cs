/*
 * Plain data carrier for one DetalleEjercicio row. mes and anio are unchecked ints, and status and
 * indicador are free strings with no allowed values enforced here.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleEjercicioDto {
    public int registro { get; set; }
    public int mes { get; set; }
    public int anio { get; set; }
    public int numerocomprobante { get; set; }
    public string status { get; set; }
    public string indicador { get; set; }
    public int ejercicio { get; set; }
    public int codempresa { get; set; }
}
