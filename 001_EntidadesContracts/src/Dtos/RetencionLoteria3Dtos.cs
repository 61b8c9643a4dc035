/*
 * Types for the lottery-withholding request workflow. A request is created (SolicitudCrearInput),
 * answered with approve or reject (ResponderInput) or cancelled (CancelarInput), and each step
 * returns an OperacionResultDto. An approved request is then executed atomically with a chosen
 * origin of money (AtomicoInput/AtomicoResult). The static classes hold the one-letter codes for
 * request state and money origin, and turn those codes into display text.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// One-letter state codes stored in the request's Estado field.
    /// </summary>
    public static class RetencionLoteria3Estado
    {
        public const string Pendiente = "P";
        public const string Aprobada = "A";
        public const string Rechazada = "R";
        public const string Cancelada = "C";
        public const string Vencida = "V";
        public const string Usada = "U";

        /// <summary>
        /// Trims the code before matching. For example, " A " gives "Aprobada", and "U" gives
        /// "Retencion emitida" rather than the constant's name. An unknown code is returned as
        /// given, untrimmed, and null gives "".
        /// </summary>
        public static string Texto(string estado) => (estado ?? "").Trim() switch
        {
            "P" => "Pendiente",
            "A" => "Aprobada",
            "R" => "Rechazada",
            "C" => "Cancelada",
            "V" => "Vencida",
            "U" => "Retencion emitida",
            _ => estado ?? ""
        };
    }

    public static class RetencionLoteria3OrigenDinero
    {
        public const string CajaHoy = "H";
        public const string CajaBase = "B";
        public const string SinDinero = "N";

        /// <summary>
        /// Exact, case-sensitive comparison without trimming. So " H" is rejected here even though
        /// Texto(" H") returns "Caja de hoy", and null is rejected.
        /// </summary>
        public static bool EsValido(string v) => v == CajaHoy || v == CajaBase || v == SinDinero;
        /// <summary>
        /// Unknown codes map to "", unlike RetencionLoteria3Estado.Texto, which echoes them back.
        /// </summary>
        public static string Texto(string v) => (v ?? "").Trim() switch
        {
            CajaHoy => "Caja de hoy",
            CajaBase => "Caja base",
            SinDinero => "Sin dinero",
            _ => ""
        };
    }

    public class RetencionLoteria3SucursalDto
    {
        public string Codsucursal { get; set; } = "";
        public string Nombre { get; set; } = "";
        public bool TieneCajaBase { get; set; }
        public bool EsSupervisor { get; set; }
        public bool TieneSupervisor { get; set; }
    }

    /// <summary>
    /// Session context: who the user is, their role flags, the server date, and the branches they
    /// can work with.
    /// </summary>
    public class RetencionLoteria3ContextoDto
    {
        public string Usuario { get; set; } = "";
        public bool EsSupervisor { get; set; }
        public bool EsAdministrador { get; set; }
        public DateTime FechaServidor { get; set; }
        public List<RetencionLoteria3SucursalDto> Sucursales { get; set; } = new List<RetencionLoteria3SucursalDto>();
    }

    public class RetencionLoteria3FacturaDto
    {
        public int Codfactura { get; set; }
        public string Numero { get; set; } = "";
        public DateTime Fecha { get; set; }
        public string Codcliente { get; set; } = "";
        public string Cliente { get; set; } = "";
        public string Serie { get; set; } = "";
        public decimal Total { get; set; }
    }

    public class RetencionLoteria3SolicitudCrearInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
        public decimal Premio { get; set; }
        public string Codsucursal { get; set; } = "";
        public string Motivo { get; set; } = "";
        public string Vendedor { get; set; } = "";
        public string Equipo { get; set; } = "";
    }

    public class RetencionLoteria3ResponderInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Request ids are long, while invoice and company codes are int.
        /// </summary>
        public long Id { get; set; }
        public bool Aprobar { get; set; }
        public string Motivo { get; set; } = "";
    }

    public class RetencionLoteria3CancelarInputDto
    {
        public int Codempresa { get; set; }
        public long Id { get; set; }
    }

    /// <summary>
    /// Common result for create, respond and cancel. Id and Estado report the affected request and
    /// its resulting state code.
    /// </summary>
    public class RetencionLoteria3OperacionResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public long Id { get; set; }
        public string Estado { get; set; } = "";
    }

    /// <summary>
    /// Full view of one request. Answer, approval-limit and execution dates are nullable until
    /// those steps happen. PuedeRegistrar and PuedeResponder are per-row flags carried to the
    /// caller.
    /// </summary>
    public class RetencionLoteria3SolicitudDto
    {
        public long Id { get; set; }
        public int Codfactura { get; set; }
        public string Numerofactura { get; set; } = "";
        public DateTime Fechafactura { get; set; }
        public decimal Totalfactura { get; set; }
        public decimal Premio { get; set; }
        public decimal Retencion { get; set; }
        public decimal Entregar { get; set; }
        public string Codsucursal { get; set; } = "";
        public string Codcliente { get; set; } = "";
        public string Cliente { get; set; } = "";
        public string Motivo { get; set; } = "";
        public string Estado { get; set; } = "";
        public string EstadoTexto { get; set; } = "";
        public string Usuariosolicita { get; set; } = "";
        public string Vendedorsolicita { get; set; } = "";
        public string Supervisor { get; set; } = "";
        public string Motivorespuesta { get; set; } = "";
        public DateTime Fechasolicitud { get; set; }
        public DateTime? Fecharespuesta { get; set; }
        public DateTime? Aprobadahasta { get; set; }
        public string Origendinero { get; set; } = "";
        public string Codcaja { get; set; } = "";
        public int Codmovimiento { get; set; }
        public int Codretencion { get; set; }
        public string Nroretencion { get; set; } = "";
        public DateTime? Fechaejecuta { get; set; }
        public string Usuarioejecuta { get; set; } = "";
        public bool PuedeRegistrar { get; set; }
        public bool PuedeResponder { get; set; }
    }

    public class RetencionLoteria3AtomicoInputDto
    {
        public int Codempresa { get; set; }
        public long IdSolicitud { get; set; }
        /// <summary>
        /// Defaults to "", which RetencionLoteria3OrigenDinero.EsValido rejects, so callers must
        /// set a code.
        /// </summary>
        public string OrigenDinero { get; set; } = "";
        public string Vendedor { get; set; } = "";
        public string Detalle { get; set; } = "";
    }

    /// <summary>
    /// Echoes the request and invoice, the codes assigned, the origin and cash box used, and the
    /// amounts, including MontoEgreso.
    /// </summary>
    public class RetencionLoteria3AtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public long IdSolicitud { get; set; }
        public int Codfactura { get; set; }
        public int CodmovimientoAsignado { get; set; }
        public int CodReten { get; set; }
        public string DocuRetencion { get; set; }
        public string OrigenDinero { get; set; }
        public string Codcaja { get; set; }
        public decimal Premio { get; set; }
        public decimal Retencion { get; set; }
        public decimal Entregar { get; set; }
        public decimal MontoEgreso { get; set; }
    }
}
