/*
 * Carries one voucher from its flat header fields, its logical-deletion date, user and reason, and
 * a line count with `debe` and `haber` totals. Every string defaults to empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class DiarioAnuladoDto
    {
        public int numerocomprobante { get; set; }
        public string codtipocomprobante { get; set; } = "";
        public System.DateTime fecha { get; set; }
        public string origen { get; set; } = "";
        public long nroorigen { get; set; }
        public string numeracion { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        /// <summary>
        /// This is nullable, unlike `fecha`, so a record without a deletion date can be
        /// represented.
        /// </summary>
        public System.DateTime? fechaEliminacionLogica { get; set; }
        public string usuarioEliminacionLogica { get; set; } = "";
        public string motivoEliminacionLogica { get; set; } = "";
        public int lineas { get; set; }
        public decimal debe { get; set; }
        public decimal haber { get; set; }
        public int numeroVigente { get; set; }
    }
}
