namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input atomico para crear un deposito de tarjeta de credito con todo su
    /// flujo contable y de movimiento de caja en una sola transaccion.
    /// </summary>
    public class DepositoTarjAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public DepositoTarjAtomicoCabeceraDto Cabecera { get; set; }
        public System.Collections.Generic.List<DepositoTarjAtomicoFormaDto> Formas { get; set; }
            = new System.Collections.Generic.List<DepositoTarjAtomicoFormaDto>();
        /// <summary>
        /// Documentos (ci/rp) que la UI ya marco Depositados=1.
        /// </summary>
        public System.Collections.Generic.List<DepositoTarjAtomicoDocDepositadoDto> DocumentosDepositados { get; set; }
            = new System.Collections.Generic.List<DepositoTarjAtomicoDocDepositadoDto>();
        /// <summary>Idempotency key del cliente.</summary>
        public string IdempotencyKey { get; set; } = "";
    }

    public class DepositoTarjAtomicoCabeceraDto
    {
        /// <summary>Fecha del deposito.</summary>
        public System.DateTime fecha { get; set; }
        /// <summary>Descripcion del deposito.</summary>
        public string descripcion { get; set; }
        /// <summary>Total de la cabecera.</summary>
        public double montototal { get; set; }
        public int anulado { get; set; }
    }

    public class DepositoTarjAtomicoFormaDto
    {
        public string nrodocumento { get; set; }
        /// <summary>Lote de la tarjeta.</summary>
        public string nrotarjeta { get; set; }
        /// <summary>
        /// Cuenta destino.
        /// </summary>
        public string codcuenta { get; set; }
        public double monto { get; set; }
        /// <summary>
        /// True si la forma requiere banco (tarjeta propia).
        /// </summary>
        public bool requiereBanco { get; set; }
    }

    public class DepositoTarjAtomicoDocDepositadoDto
    {
        public int registro { get; set; }
        public int codcobro { get; set; }
    }

    /// <summary>
    /// Resultado del deposito de tarjeta atomico.
    /// Coddepositotarj con el ID asignado.
    /// </summary>
    public class DepositoTarjAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public int Coddepositotarj { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
}
