/*
 * Describes one past external cobro for display. Date, amount, SaldoAnterior and SaldoNuevo are
 * strings rather than numbers. The record also carries branch, cash box, user, an Anulado flag and
 * MotivoAnulacion.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroExternoHistorialDto
    {
        public int IdCobroExterno { get; set; }
        public string Fecha { get; set; }
        public string Monto { get; set; }
        public string SaldoAnterior { get; set; }
        public string SaldoNuevo { get; set; }
        public string Codsucursal { get; set; }
        public string Codcaja { get; set; }
        public string Usuario { get; set; }
        public bool Anulado { get; set; }
        public string MotivoAnulacion { get; set; }
    }
}
