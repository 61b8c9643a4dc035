/*
 * Defines two flat shapes. The first is a header for one archived version of a voucher, identified
 * by the Guid `id_evento_archivo`. The second is a single line with account codes, description,
 * two decimal amounts, `auxiliard` and `codcentrocostos`. Non-nullable strings start empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class DiarioVersionDto
    {
        public System.Guid id_evento_archivo { get; set; }
        public int numerocomprobante { get; set; }
        public string codtipocomprobante { get; set; } = "";
        /// <summary>
        /// `fecha` and `fecha_archivo` are both nullable here, unlike `DiarioAnuladoDto.fecha`, so
        /// readers must handle a missing date.
        /// </summary>
        public System.DateTime? fecha { get; set; }
        public string origen { get; set; } = "";
        public long nroorigen { get; set; }
        public string descripciongeneral { get; set; } = "";
        public System.DateTime? fecha_archivo { get; set; }
        public string usuario_archivo { get; set; } = "";
        public string motivo_archivo { get; set; } = "";
        public string tipoArchivo { get; set; } = "";
        public int lineas { get; set; }
        public decimal debe { get; set; }
        public decimal haber { get; set; }
        public int estadoActual { get; set; }
    }

    /// <summary>
    /// Each instance holds one line, and this type has no field pointing back to a header.
    /// </summary>
    public class DiarioLineaDto
    {
        public int registro { get; set; }
        public string codcuenta { get; set; } = "";
        public string cuenta { get; set; } = "";
        public string descripcion { get; set; } = "";
        public decimal debe { get; set; }
        public decimal haber { get; set; }
        public string auxiliard { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
    }
}
