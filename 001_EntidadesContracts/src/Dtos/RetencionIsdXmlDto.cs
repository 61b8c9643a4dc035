/*
 * Data shapes for importing an ISD withholding voucher from XML, in several stages.
 * RetencionIsdXmlComprobanteDto holds the parsed voucher: header fields, the source XML, its
 * detail lines, and separate lists of warnings and errors. RetencionIsdXmlResultadoGuardadoDto
 * reports the result of a save, RetencionIsdXmlListaDto is one row of a listing, and
 * RetencionIsdXmlObtenerDto pairs a stored RetencionIsdXmlCabeceraDto with its
 * RetencionIsdXmlDetalleDto lines. The detail type is shared by the parsed form and the stored
 * form, and IdRetencionIsd is the field name common to the detail, header, list and save-result
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// One withholding line of the voucher, tied to its document of support. IdRetencionIsdDet and
    /// IdRetencionIsd stay 0 until a caller assigns them.
    /// </summary>
    public class RetencionIsdXmlDetalleDto
    {
        public int IdRetencionIsdDet { get; set; }
        public int IdRetencionIsd { get; set; }
        public int PosicionDocSustento { get; set; }
        public int PosicionRetencion { get; set; }

        public string CodSustento { get; set; } = "";
        public string CodDocSustento { get; set; } = "";
        public string NumDocSustento { get; set; } = "";
        public string NumAutDocSustento { get; set; } = "";
        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue. FechaRegistroContable below
        /// can be null instead.
        /// </summary>
        public DateTime FechaEmisionDocSustento { get; set; }
        public DateTime? FechaRegistroContable { get; set; }
        public decimal ImporteTotal { get; set; }
        public decimal BaseImponible { get; set; }
        public string PagoLocExt { get; set; } = "";
        public string CodigoImpuesto { get; set; } = "";
        public string CodigoRetencion { get; set; } = "";
        public decimal PorcentajeRetener { get; set; }
        public decimal ValorRetenido { get; set; }
        public string FormaPago { get; set; } = "";
    }

    public class RetencionIsdXmlComprobanteDto
    {
        public string Estado { get; set; } = "";
        public string NumeroAutorizacion { get; set; } = "";
        public DateTime FechaAutorizacion { get; set; }
        public string ClaveAcceso { get; set; } = "";
        public string VersionComprobante { get; set; } = "";
        public string RucEmisor { get; set; } = "";
        public string RazonSocialEmisor { get; set; } = "";
        public string CodDoc { get; set; } = "";
        public string Establecimiento { get; set; } = "";
        public string PuntoEmision { get; set; } = "";
        public string Secuencial { get; set; } = "";
        public DateTime FechaEmision { get; set; }
        public string RucSujetoRetenido { get; set; } = "";
        public string TipoIdentificacionSujetoRetenido { get; set; } = "";
        public string RazonSocialSujetoRetenido { get; set; } = "";
        public string PeriodoFiscal { get; set; } = "";
        /// <summary>
        /// Keeps the source XML text next to the fields read from it.
        /// </summary>
        public string XmlOriginal { get; set; } = "";
        public List<RetencionIsdXmlDetalleDto> Detalles { get; set; } = new List<RetencionIsdXmlDetalleDto>();
        /// <summary>
        /// Warnings are collected here but do not affect EsValido.
        /// </summary>
        public List<string> Advertencias { get; set; } = new List<string>();
        public List<string> Errores { get; set; } = new List<string>();

        /// <summary>
        /// Valid only when there are no errors and at least one detail line. For example, zero
        /// errors and an empty Detalles list gives false.
        /// </summary>
        public bool EsValido => Errores.Count == 0 && Detalles.Count > 0;
        /// <summary>
        /// Recomputed on every read by summing ValorRetenido, with no rounding. An empty Detalles
        /// list gives 0.
        /// </summary>
        public decimal TotalRetenidoIsd => Detalles.Sum(x => x.ValorRetenido);
    }

    public class RetencionIsdXmlResultadoGuardadoDto
    {
        public int IdRetencionIsd { get; set; }
        public bool FueInsertado { get; set; }
        public string Estado { get; set; } = "";
        public string Mensaje { get; set; } = "";
        /// <summary>
        /// Case-insensitive, so "duplicado" also counts. A null or empty Estado gives false.
        /// </summary>
        public bool EsDuplicado => string.Equals(Estado, "DUPLICADO", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Listing row. TotalRetenidoIsd and NumDetalles are plain stored values here, not computed
    /// from lines as in the voucher type.
    /// </summary>
    public class RetencionIsdXmlListaDto
    {
        public int IdRetencionIsd { get; set; }
        public string NumeroAutorizacion { get; set; } = "";
        public DateTime FechaAutorizacion { get; set; }
        public string ClaveAcceso { get; set; } = "";
        public string PeriodoFiscal { get; set; } = "";
        public string RucEmisor { get; set; } = "";
        public string RazonSocialEmisor { get; set; } = "";
        public string Establecimiento { get; set; } = "";
        public string PuntoEmision { get; set; } = "";
        public string Secuencial { get; set; } = "";
        public DateTime FechaEmision { get; set; }
        public decimal TotalRetenidoIsd { get; set; }
        public int NumDetalles { get; set; }
        public string Estado { get; set; } = "";
        public DateTime FechaImportacion { get; set; }
        public string UsuarioImportacion { get; set; } = "";
    }

    /// <summary>
    /// Stored header. It adds CodEmpresa, FechaImportacion and UsuarioImportacion to the voucher
    /// fields and has no lists.
    /// </summary>
    public class RetencionIsdXmlCabeceraDto
    {
        public int IdRetencionIsd { get; set; }
        public int CodEmpresa { get; set; }
        public string Estado { get; set; } = "";
        public string NumeroAutorizacion { get; set; } = "";
        public DateTime FechaAutorizacion { get; set; }
        public string ClaveAcceso { get; set; } = "";
        public string VersionComprobante { get; set; } = "";
        public string RucEmisor { get; set; } = "";
        public string RazonSocialEmisor { get; set; } = "";
        public string CodDoc { get; set; } = "";
        public string Establecimiento { get; set; } = "";
        public string PuntoEmision { get; set; } = "";
        public string Secuencial { get; set; } = "";
        public DateTime FechaEmision { get; set; }
        public string RucSujetoRetenido { get; set; } = "";
        public string TipoIdentificacionSujetoRetenido { get; set; } = "";
        public string RazonSocialSujetoRetenido { get; set; } = "";
        public string PeriodoFiscal { get; set; } = "";
        public string XmlOriginal { get; set; } = "";
        public DateTime FechaImportacion { get; set; }
        public string UsuarioImportacion { get; set; } = "";
    }

    public class RetencionIsdXmlObtenerDto
    {
        /// <summary>
        /// Has no initializer, so it is null until set, while Detalles starts as an empty list.
        /// </summary>
        public RetencionIsdXmlCabeceraDto Cabecera { get; set; }
        public List<RetencionIsdXmlDetalleDto> Detalles { get; set; } = new List<RetencionIsdXmlDetalleDto>();
    }

    public class GalvefenIsdResumenDto
    {
        public string AutorizacionRetencion { get; set; } = "";
        public string Banco { get; set; } = "";
        public decimal BaseISD { get; set; }
        public decimal Porcentaje { get; set; }
        public decimal ValorRetenido { get; set; }
        public string DocumentoSustento { get; set; } = "";
        /// <summary>
        /// Held as a string, unlike the DateTime fields in the other types.
        /// </summary>
        public string FechaRegistro { get; set; } = "";
        public string DestinoGALVEFEN { get; set; } = "";
    }
}
