using System;

namespace Entidades
{
    /// <summary>
    /// Saldos de banco y de mayor de una cuenta bancaria a la fecha de corte
    /// del cierre de conciliación.
    /// </summary>
    public sealed class SaldosCierreConciliacion
    {
        public string   CuentaBancaria         { get; set; }
        public string   CuentaContable         { get; set; }
        public DateTime FechaCorte             { get; set; }
        public decimal  SaldoBancoCierre       { get; set; }
        public decimal  SaldoMayorCierre       { get; set; }
        public decimal  SaldoMayorOperativo    { get; set; }
        public int      CantidadMapeosContables { get; set; }
        public int      MovimientosSinOperacion { get; set; }
        public int      CantidadMovimientosContables { get; set; }

        /// <summary>
        /// True when ledger movements exist but the operative and closing ledger balances differ by
        /// more than one cent.
        /// </summary>
        public bool MayorPendienteDeContabilizar
        {
            get
            {
                // With no ledger movements the balances are not compared at all. Example:
                // operative 1000.00 and closing 999.98 differ by 0.02, so it is true; 999.995
                // differs by 0.005, so it is false.
                return CantidadMovimientosContables > 0
                    && Math.Abs(SaldoMayorOperativo - SaldoMayorCierre) > 0.01m;
            }
        }
    }
}
