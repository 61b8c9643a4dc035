/*
 * Data shapes for payment plans on purchases. The shapes without V3 in their names use double
 * amounts and string dates, and PlanCxPAtomicoInputDto bundles one header with its instalments for
 * a single save. The V3 shapes use decimal amounts and DateTime dates, carry original values next
 * to edited ones, and batch several plans per request with a ClaveIdempotencia string. The
 * payment-sync input lists how one payment applies to purchases.
 */
using System;
using System.Collections.Generic;


namespace Entidades.Contracts.Dtos
{
    public class PlanCxPdetalleDto
    {
        public string tipo { get; set; }
        public int codcompra { get; set; }
        public int nCuota { get; set; }
        /// <summary>
        /// Money fields here are double, so a value such as 0.1 is a binary approximation; the V3
        /// shapes use decimal instead.
        /// </summary>
        public double cuota { get; set; }
        /// <summary>
        /// fecha is a string, so its format is whatever the sender wrote; PlanCxPCuotaV3Dto uses
        /// DateTime.
        /// </summary>
        public string fecha { get; set; }
        /// <summary>
        /// pago, pagoDet and pagoFor repeat in three numbered sets, all plain ints that default to
        /// zero when not sent.
        /// </summary>
        public int pago { get; set; }
        public int pagoDet { get; set; }
        public int pagoFor { get; set; }
        public int pago2 { get; set; }
        public int pagoDet2 { get; set; }
        public int pagoFor2 { get; set; }
        public int pago3 { get; set; }
        public int pagoDet3 { get; set; }
        public int pagoFor3 { get; set; }
        public double saldo { get; set; }
        public string comentario { get; set; }
        public int codempresa { get; set; }
    }

    public class PlanCxPDto
    {
        public string tipo { get; set; }
        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        public int codempresa { get; set; }
        public string fechaCompra { get; set; }
        public int plazo { get; set; }
        public string factura { get; set; }
        public double Retencion { get; set; }
        public double Ncredito { get; set; }
        public double totalfactura { get; set; }
        public double saldofactura { get; set; }
        /// <summary>
        /// nCuotas is stored apart from any instalment list, so it can differ from the number of
        /// instalments actually sent.
        /// </summary>
        public int nCuotas { get; set; }
        public string comentario { get; set; }
    }

    public class PlanCxPPagoPlanificadoInputDto
    {
        public int codempresa { get; set; }
        public string tipodoc { get; set; }
        public int codcompra { get; set; }
        public double cuota { get; set; }
        public int codpago { get; set; }
        public int codpagoDet { get; set; }
        public string origen { get; set; }
    }

    public class PlanCxPAnularInputDto
    {
        public string estado { get; set; }
        public string tipo { get; set; }
        public int compra { get; set; }
        public int codempresa { get; set; }
    }

    public class PlanCxPAtomicoInputDto
    {
        /// <summary>
        /// Codempresa on the wrapper is separate from Cabecera.codempresa. Cabecera has no
        /// initializer and is null until set, while Cuotas starts empty.
        /// </summary>
        public int Codempresa { get; set; }
        public PlanCxPDto Cabecera { get; set; }
        public List<PlanCxPdetalleDto> Cuotas { get; set; } = new List<PlanCxPdetalleDto>();
    }

    public class PlanCxPAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// PasoQueFallo names the failing step next to Error; both stay null when not set.
        /// </summary>
        public string PasoQueFallo { get; set; }
    }

    public class PlanCxPCuotaV3Dto
    {
        public int Numero { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Fecha pairs with FechaOriginal and Comentario with ComentarioOriginal, holding each
        /// edited value beside its starting value. Unsent DateTime fields default to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime FechaOriginal { get; set; }
        public decimal Cuota { get; set; }
        public decimal Saldo { get; set; }
        public string Comentario { get; set; } = "";
        public string ComentarioOriginal { get; set; } = "";
        public bool Pagada { get; set; }
    }

    public class PlanCxPCabeceraV3Dto
    {
        public int CodCompra { get; set; }
        public int CodEmpresa { get; set; }
        public string Tipo { get; set; } = "";
        public string CodProveedor { get; set; } = "";
        public string Factura { get; set; } = "";
        public DateTime FechaCompra { get; set; }
        public int Plazo { get; set; }
        public decimal Retencion { get; set; }
        public decimal NotaCredito { get; set; }
        public decimal TotalFactura { get; set; }
        public decimal SaldoFactura { get; set; }
        public int NumeroCuotas { get; set; }
        public string Comentario { get; set; } = "";
    }

    public class PlanCxPGrupoGuardarV3Dto
    {
        /// <summary>
        /// Cabecera has no initializer and is null until set; Cuotas starts as an empty list.
        /// </summary>
        public PlanCxPCabeceraV3Dto Cabecera { get; set; }
        public List<PlanCxPCuotaV3Dto> Cuotas { get; set; } = new List<PlanCxPCuotaV3Dto>();
    }

    public class PlanCxPGuardarLoteV3InputDto
    {
        public int CodEmpresa { get; set; }
        /// <summary>
        /// ClaveIdempotencia defaults to empty, and Planes can hold several header-and-instalments
        /// groups for one company.
        /// </summary>
        public string ClaveIdempotencia { get; set; } = "";
        public List<PlanCxPGrupoGuardarV3Dto> Planes { get; set; } = new List<PlanCxPGrupoGuardarV3Dto>();
    }

    public class PlanCxPEdicionV3Dto
    {
        public int CodCompra { get; set; }
        public int CodEmpresa { get; set; }
        public string Tipo { get; set; } = "";
        public string Proveedor { get; set; } = "";
        public string Factura { get; set; } = "";
        public decimal SaldoFactura { get; set; }
        public int NumeroCuotas { get; set; }
        public string Comentario { get; set; } = "";
        public string ComentarioOriginal { get; set; } = "";
        public List<PlanCxPCuotaV3Dto> Cuotas { get; set; } = new List<PlanCxPCuotaV3Dto>();
    }

    public class PlanCxPModificarPendientesV3InputDto
    {
        public int CodEmpresa { get; set; }
        public int CodCompra { get; set; }
        public string Tipo { get; set; } = "";
        public string ComentarioOriginal { get; set; } = "";
        /// <summary>
        /// Both the original and the new comment are sent, so the old and new values travel
        /// together with the edited instalments.
        /// </summary>
        public string ComentarioNuevo { get; set; } = "";
        public List<PlanCxPCuotaV3Dto> Cuotas { get; set; } = new List<PlanCxPCuotaV3Dto>();
        public string ClaveIdempotencia { get; set; } = "";
    }

    public class PlanCxPAplicacionV3Dto
    {
        public string Tipo { get; set; } = "";
        public int CodCompra { get; set; }
        public decimal Monto { get; set; }
        public int PagoDet { get; set; }
    }

    public class PlanCxPSincronizarPagoV3InputDto
    {
        public int CodEmpresa { get; set; }
        public int CodPago { get; set; }
        public string Origen { get; set; } = "";
        public string ClaveIdempotencia { get; set; } = "";
        /// <summary>
        /// Aplicaciones starts empty. Each entry names a purchase by Tipo and CodCompra with a
        /// decimal Monto and an int PagoDet, all under the single CodPago and Origen above.
        /// </summary>
        public List<PlanCxPAplicacionV3Dto> Aplicaciones { get; set; } = new List<PlanCxPAplicacionV3Dto>();
    }
}
