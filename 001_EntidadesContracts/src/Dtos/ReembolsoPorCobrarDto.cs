/*
 * Request and response shapes for the reimbursement flow: creating and editing the header, plain
 * actions, loan collection, posting to accounts, settlement, attachments, rendering, payment of
 * other items, and adding or changing detail lines. Every request type except ReembolsoInsertDto
 * carries both codreembolso and codempresa, and the insert's answer, ReembolsoIdResultDto, holds a
 * single id. Every string member starts as an empty string, so an omitted text field reads ""
 * instead of null.
 */
namespace Entidades.Contracts.Dtos
{
    // DTOs del flujo Reembolso por Cobrar.

    public class ReembolsoInsertDto
    {
        public int codempresa { get; set; }
        public string codempleado { get; set; } = "";
        /// <summary>
        /// tipo defaults to "R" and sucursal to "001". A caller that leaves them out sends these
        /// values rather than empty strings.
        /// </summary>
        public string tipo { get; set; } = "R";
        /// <summary>
        /// A string rather than DateTime, so this type neither parses nor checks its format; the
        /// text goes through exactly as the caller wrote it.
        /// </summary>
        public string fecha { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string sucursal { get; set; } = "001";
        public string usuarioRegistra { get; set; } = "";
    }

    public class ReembolsoActualizarCabeceraDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; } = "";
        /// <summary>
        /// Same "R" default as the insert, so an edit that omits tipo sends "R", not the stored
        /// value.
        /// </summary>
        public string tipo { get; set; } = "R";
        public string fecha { get; set; } = "";
        public string descripcion { get; set; } = "";
    }

    public class ReembolsoAccionDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        public string usuario { get; set; } = "";         // quién ejecuta la acción
        public string observacion { get; set; } = "";    // nota en la bitácora
    }

    public class ReembolsoPrestamoCobroDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// A decimal with no sign or range check here, so 0 or negative amounts pass through as
        /// given.
        /// </summary>
        public decimal monto { get; set; }
        public int codmovimiento { get; set; }       // movimiento de cobro
        public string formaPago { get; set; } = "";   // efectivo / deposito / transferencia / cheque
        public string origen { get; set; } = "";       // cuenta bancaria de origen
        public string referencia { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    public class ReembolsoContabilizarDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// The voucher is given by four separate ints: number, month, year and ejercicio. Each
        /// reads 0 when not set.
        /// </summary>
        public int numeroComprobante { get; set; }
        public int mesComprobante { get; set; }
        public int anioComprobante { get; set; }
        public int ejercicioComprobante { get; set; }
        public string referenciaManual { get; set; } = "";
        public string usuario { get; set; } = "";
        public string observacion { get; set; } = "";
    }

    public class ReembolsoLiquidarDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// A decimal like monto in the collection request; nothing here compares it with any other
        /// amount.
        /// </summary>
        public decimal montoRendido { get; set; }
        public int codmovimientoLiquidacion { get; set; }
        public string origenLiquidacion { get; set; } = "";
        public string usuario { get; set; } = "";
        public string observacion { get; set; } = "";
    }

    public class ReembolsoAdjuntoInsertDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        public int codlinea { get; set; }
        public string nombreArchivo { get; set; } = "";
        public string tipoContenido { get; set; } = "";
        /// <summary>
        /// A long, so sizes above int.MaxValue (2,147,483,647 bytes) still fit.
        /// </summary>
        public long tamanoBytes { get; set; }
        public string url { get; set; } = "";
        /// <summary>
        /// Kept as plain text; this type does not fix its encoding or length.
        /// </summary>
        public string hashSha256 { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    public class ReembolsoRendirDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        public string usuario { get; set; } = "";
    }

    public class ReembolsoPagoOtrosDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        public int codmovimientopago { get; set; }
        public string formaPagoFinal { get; set; } = "";
        public string codbanco { get; set; } = "";
        public string origenpago { get; set; } = "";
        public string usuarioPaga { get; set; } = "";
    }

    public class DetalleReembolsoInsertDto
    {
        public int codreembolso { get; set; }
        public int codempresa { get; set; }
        public decimal monto { get; set; }
        public string codcuentaingresoegreso { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string documento { get; set; } = "";
        public string urlComprobante { get; set; } = "";
    }

    public class DetalleReembolsoUpdateDto
    {
        public int codreembolso { get; set; }
        /// <summary>
        /// Unlike DetalleReembolsoInsertDto, the update carries registro along with codreembolso
        /// and codempresa, which selects the existing line to change.
        /// </summary>
        public int registro { get; set; }
        public int codempresa { get; set; }
        public decimal monto { get; set; }
        public string codcuentaingresoegreso { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string documento { get; set; } = "";
        public string urlComprobante { get; set; } = "";
    }

    // ---------------- Respuestas ----------------

    public class ReembolsoMensajeDto
    {
        public string mensaje { get; set; } = "";
    }

    public class ReembolsoIdResultDto
    {
        public int id { get; set; }
    }

    public class ReembolsoPrestamoCobroResultDto
    {
        /// <summary>
        /// A decimal balance returned next to the message. It reads 0 when the producer does not
        /// set it.
        /// </summary>
        public decimal saldoPendiente { get; set; }
        public string mensaje { get; set; } = "";
    }

    public class ReembolsoLiquidarResultDto
    {
        public decimal saldoRendicion { get; set; }
        public string mensaje { get; set; } = "";
    }
}
