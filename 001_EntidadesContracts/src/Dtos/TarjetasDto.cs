/*
 * Card data in several shapes: the full grid row, a combo option, a bank option with its form
 * type, a reconciliation row and a search input with its result. Only the grid row and the search
 * input carry codempresa, so tenant filtering travels with those two.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>Columnas actuales del grid de tarjetas.</summary>
    public class TarjetasDto
    {
        public string codtarjeta { get; set; }
        public string nombre { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// The three percentages are doubles, not decimals, so arithmetic on them is binary
        /// floating point.
        /// </summary>
        public double porccomision { get; set; }
        public double porcretir { get; set; }
        public double porcretiva { get; set; }
        public string codbanco { get; set; }
        public string codcuenta { get; set; }
        public string ruc { get; set; }
        /// <summary>vw_tarjetas.descripciontarjeta.</summary>
        public string descripciontarjeta { get; set; }
    }

    /// <summary>Combo Retenciones cmbtarjetas (get_tarjetasretencion).</summary>
    public class TarjetasCboDto
    {
        public string Tarjeta { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>cmbbanco + hidden codtipoforma en Retenciones.</summary>
    public class TarjetasBancoTarjDto
    {
        public string codbanco { get; set; }
        public string nombre { get; set; }
        public string tipo { get; set; }
    }

    /// <summary>Fila de conciliación de tarjetas en Retenciones.</summary>
    public class TarjetasConciliacionDto
    {
        public string factura { get; set; }
        public string tarjeta { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string lote { get; set; }
        /// <summary>
        /// fechainc is a string, so the date format is set by the producer and must be parsed by
        /// readers.
        /// </summary>
        public string fechainc { get; set; }
        /// <summary>
        /// monto and the rates below are doubles, like the grid row's percentages, so amounts
        /// computed from them inherit floating point rounding.
        /// </summary>
        public double monto { get; set; }
        public double porccomision { get; set; }
        public double porcretir { get; set; }
        public double porcretiva { get; set; }
        public string registro { get; set; }
        public string codcobro { get; set; }
        public string codfactura { get; set; }
        public string RUC { get; set; }
        public string Retencion { get; set; }
    }

    /// <summary>Entrada de búsqueda de tarjetas.</summary>
    public class TarjetasBuscarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// termino is a single free-text term, scoped to the company in codempresa.
        /// </summary>
        public string termino { get; set; }
    }

    /// <summary>vw_tarjetasbuscar (ayuda de tarjeta).</summary>
    public class TarjetasBuscarDto
    {
        public string codtarjeta { get; set; }
        public string nombre { get; set; }
        public string descripciontarjeta { get; set; }
    }
}
