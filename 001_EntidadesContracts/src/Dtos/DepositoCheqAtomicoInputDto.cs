namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input atomico para crear un deposito de cheques con todo su flujo contable
    /// y de movimiento de caja en una sola transaccion.
    /// </summary>
    public class DepositoCheqAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public DepositoCheqAtomicoCabeceraDto Cabecera { get; set; }
        public bool MarcarDepositados { get; set; }
        public System.Collections.Generic.List<DepositoCheqAtomicoFormaDto> Formas { get; set; }
            = new System.Collections.Generic.List<DepositoCheqAtomicoFormaDto>();
        /// <summary>
        /// Cobros (ci/rp) que la UI ya marco Depositados=1.
        /// </summary>
        public System.Collections.Generic.List<DepositoCheqAtomicoDocDepositadoDto> DocumentosDepositados { get; set; }
            = new System.Collections.Generic.List<DepositoCheqAtomicoDocDepositadoDto>();
        /// <summary>
        /// Cheques agrupados por caja.
        /// </summary>
        public System.Collections.Generic.List<DepositoCheqAtomicoCajaChequeDto> ChequesPorCaja { get; set; }
            = new System.Collections.Generic.List<DepositoCheqAtomicoCajaChequeDto>();
        public string IdempotencyKey { get; set; } = "";
    }

    public class DepositoCheqAtomicoCabeceraDto
    {
        public System.DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public double montototal { get; set; }
        public int anulado { get; set; }
        public string docDepo { get; set; }
        public string centro { get; set; }
        public string codsucursal { get; set; }
    }

    public class DepositoCheqAtomicoFormaDto
    {
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string tipodoc { get; set; }
        public string codcaja { get; set; }
        // Cuenta contable que asigna la caja.
        public string codcuenta { get; set; }
        // Banco propio al que depositar.
        public string codcuentaBanco { get; set; }
        public double monto { get; set; }
    }

    public class DepositoCheqAtomicoDocDepositadoDto
    {
        public int registro { get; set; }
        public int codcobro { get; set; }
    }

    public class DepositoCheqAtomicoCajaChequeDto
    {
        public string codcaja { get; set; }
        public double monto { get; set; }
    }

    /// <summary>
    /// Resultado del deposito de cheque atomico.
    /// Coddepositocheq con el ID asignado.
    /// </summary>
    public class DepositoCheqAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public int Coddepositocheq { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
}
