/*
 * List form of DetalleEjercicioDto: it drops ejercicio and codempresa and keeps the other six
 * fields.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleEjercicioListaDto
{
    public int registro { get; set; }
    public int mes { get; set; }
    public int anio { get; set; }
    public int numerocomprobante { get; set; }
    public string status { get; set; }
    public string indicador { get; set; }
}
