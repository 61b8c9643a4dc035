using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Reporte diario de facturación, caja y cuentas bancarias por sucursal.
    /// </summary>
    /// <remarks>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </remarks>
    public class DashboardFinancieroDiarioDto
    {
        public DateTime FechaCorte { get; set; }
        public DateTime GeneradoUtc { get; set; }
        public long SaldoBancarioCentavos { get; set; }
        public long CuentasPorCobrarCentavos { get; set; }
        public long CuentasPorPagarCentavos { get; set; }
        public DashboardVentasPeriodoDto VentasDia { get; set; } = new();
        public List<DashboardBancoSaldoDto> Bancos { get; set; } = new();
        public List<DashboardSucursalVentasDto> Sucursales { get; set; } = new();
    }

    /// <summary>
    /// Vista ejecutiva del grupo financiero entre empresas y bancos desde maestros existentes.
    /// </summary>
    public sealed class DashboardGrupoConsolidadoDto
    {
        public int GrupoEmpresarialId { get; set; }
        public string GrupoNombre { get; set; } = "";
        public DateTime FechaCorte { get; set; }
        public DateTime GeneradoUtc { get; set; }
        public long SaldoBancarioCentavos { get; set; }
        public long CuentasPorCobrarCentavos { get; set; }
        public long CuentasPorPagarCentavos { get; set; }
        public DashboardVentasPeriodoDto VentasDia { get; set; } = new();
        public List<DashboardGrupoEmpresaDto> Empresas { get; set; } = new();
    }

    /// <summary>
    /// KPI del grupo para una empresa participante en el corte seleccionado.
    /// </summary>
    public sealed class DashboardGrupoEmpresaDto
    {
        public int CodEmpresa { get; set; }
        public string Empresa { get; set; } = "";
        public string Ruc { get; set; } = "";
        public long SaldoBancarioCentavos { get; set; }
        public long CuentasPorCobrarCentavos { get; set; }
        public long CuentasPorPagarCentavos { get; set; }
        public DashboardVentasPeriodoDto VentasDia { get; set; } = new();
        public List<DashboardBancoSaldoDto> Bancos { get; set; } = new();
        public List<DashboardSucursalVentasDto> Sucursales { get; set; } = new();
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardBancoSaldoDto
    {
        public string Codcuenta { get; set; } = "";
        public string Cuenta { get; set; } = "";
        public string Banco { get; set; } = "";
        public string Sucursal { get; set; } = "";
        public long SaldoCentavos { get; set; }
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardSucursalVentasDto
    {
        public string Codsucursal { get; set; } = "";
        public string Sucursal { get; set; } = "";
        public DashboardVentasPeriodoDto Ventas { get; set; } = new();
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardVentasPeriodoDto
    {
        public int CantidadFacturas { get; set; }
        public int CantidadCredito { get; set; }
        public int CantidadEfectivo { get; set; }
        public int CantidadOtrasContado { get; set; }
        public int CantidadMixtas { get; set; }
        /// <summary>Notas de crédito en el mismo rango (v_vdetallenotacredito, netas).</summary>
        public int CantidadNotasCredito { get; set; }
        public long VentaBrutaCentavos { get; set; }
        public long CreditoCentavos { get; set; }
        public long EfectivoCentavos { get; set; }
        public long OtrasContadoCentavos { get; set; }
        /// <summary>Total neto devoluciones (coherente con v_venta por NC del mismo día).</summary>
        public long NotasCreditoCentavos { get; set; }
        /// <summary>Venta neta del período (misma regla que agregado v_venta diario).</summary>
        public long VentaNetaCentavos { get; set; }
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardCarteraVentasDto
    {
        /// <summary>Todas las vistas de ventas usan este corte por defecto para los últimos 30 días.</summary>
        public DateTime FechaCorte { get; set; }
        public DateTime DesdeUltimos30 { get; set; }
        public DateTime DesdeUltimos60 { get; set; }
        public DateTime GeneradoUtc { get; set; }
        public DashboardRecuperabilidadDto Recuperabilidad30 { get; set; } = new();
        public DashboardVentasPeriodoDto VentasUltimos30 { get; set; } = new();
        public DashboardVentasPeriodoDto VentasAnteriores30 { get; set; } = new();
        public DashboardVentasPeriodoDto VentasUltimos60 { get; set; } = new();
        public List<DashboardSucursalCarteraVentasDto> Sucursales { get; set; } = new();
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardSucursalCarteraVentasDto
    {
        public string Codsucursal { get; set; } = "";
        public string Sucursal { get; set; } = "";
        public DashboardRecuperabilidadDto Recuperabilidad30 { get; set; } = new();
        public DashboardVentasPeriodoDto VentasUltimos30 { get; set; } = new();
        public DashboardVentasPeriodoDto VentasAnteriores30 { get; set; } = new();
        public DashboardVentasPeriodoDto VentasUltimos60 { get; set; } = new();
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardRecuperabilidadDto
    {
        public long CreditoOriginadoCentavos { get; set; }
        public long CreditoRecuperadoCentavos { get; set; }
        public long CreditoPendienteCentavos { get; set; }
        /// <summary>0, 10, 20, 30, 40 o sin evidencia visible.</summary>
        public int? IndicePuntosBase { get; set; }
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardResumenDto
    {
        public decimal VentasDia { get; set; }
        public int NumFacturasDia { get; set; }
        public decimal VentasMes { get; set; }
        public decimal CobrosDia { get; set; }
        public int NumCobrosDia { get; set; }
        public decimal SaldoPorCobrar { get; set; }
        public decimal CarteraVencida { get; set; }
        public int StockCriticoCount { get; set; }
        public decimal ValorInventario { get; set; }
        public List<DashboardTopClienteDto> TopClientes { get; set; } = new();
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashboardTopClienteDto
    {
        public string Nombre { get; set; } = "";
        public decimal Saldo { get; set; }
    }
}
