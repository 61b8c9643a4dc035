/*
 * Defines the print-flow records: the prepared print result, one print attempt input and its
 * result, a state view, and a summary row. Every type except `IntentoImpresionResultDto` carries a
 * Guid `SnapshotId`. All strings default to empty, and `PayloadTicket` is the only reference
 * property without an initializer.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// `OpcionImpresion` and `EstadoImpresion` are plain strings, and this type does not apply the
    /// matching constants' validity checks.
    /// </summary>
    public class ResultadoImpresionDto
    {
        public Guid SnapshotId { get; set; }
        public int Codfactura { get; set; }
        public string OpcionImpresion { get; set; } = "";
        public string EstadoImpresion { get; set; } = "";
        public int? CodigoFormato { get; set; }
        public string ReportKey { get; set; } = "";
        public string ReportClass { get; set; } = "";
        public string TableName { get; set; } = "";
        /// <summary>
        /// This defaults to "v1" rather than empty, so an unset version still reads as v1.
        /// </summary>
        public string VersionFormato { get; set; } = "v1";
        /// <summary>
        /// `Copias` starts at 1, so an instance built without setting it reads as one copy.
        /// </summary>
        public int Copias { get; set; } = 1;
        public string ModoEntrega { get; set; } = "";
        public string ImpresoraResuelta { get; set; } = "";
        /// <summary>
        /// `PayloadTicket` stays null unless assigned.
        /// </summary>
        public SnapshotDatosReporteDto PayloadTicket { get; set; }
        public string HashPayload { get; set; } = "";
        public string StatusUrl { get; set; } = "";
        public string ResultUrl { get; set; } = "";
        /// <summary>
        /// `RideOperationId` is nullable, while `SnapshotId` is not, so an unset `SnapshotId` is
        /// `Guid.Empty`.
        /// </summary>
        public Guid? RideOperationId { get; set; }
        public string HashArtefacto { get; set; } = "";
        public string NombreArchivo { get; set; } = "";
        public long TamanoBytes { get; set; }
        public string UltimoErrorCodigo { get; set; } = "";
        public string UltimoError { get; set; } = "";
    }

    public class IntentoImpresionInputDto
    {
        public Guid SnapshotId { get; set; }
        public int Codempresa { get; set; }
        /// <summary>
        /// This defaults to `AccionImpresion.Imprimir`, so an attempt sent without an action reads
        /// as "IMPRIMIR".
        /// </summary>
        public string Accion { get; set; } = AccionImpresion.Imprimir;
        public bool Exito { get; set; }
        public bool EsReimpresion { get; set; }
        public string NombreEquipo { get; set; } = "";
        public string NombreImpresora { get; set; } = "";
        public int Copias { get; set; } = 1;
        public string ErrorCodigo { get; set; } = "";
        public string Error { get; set; } = "";
    }

    public class IntentoImpresionResultDto
    {
        public bool Success { get; set; }
        public long IdIntento { get; set; }
        public bool Creado { get; set; }
        public string EstadoSnapshot { get; set; } = "";
        public bool FueImpreso { get; set; }
        /// <summary>
        /// This is nullable and stays null while no print time is recorded.
        /// </summary>
        public DateTime? UltimaImpresionUtc { get; set; }
        public string Error { get; set; } = "";
        public string Code { get; set; } = "";
    }

    public class EstadoImpresionDto
    {
        public Guid SnapshotId { get; set; }
        public int Codfactura { get; set; }
        public string Estado { get; set; } = "";
        public string OpcionImpresion { get; set; } = "";
        public string StatusUrl { get; set; } = "";
        public string ResultUrl { get; set; } = "";
        public Guid? RideOperationId { get; set; }
        public string NombreArchivo { get; set; } = "";
        public string HashArtefacto { get; set; } = "";
        public long TamanoBytes { get; set; }
        public string Engine { get; set; } = "";
        public string LayoutVersion { get; set; } = "";
        public string UltimoErrorCodigo { get; set; } = "";
        public string UltimoError { get; set; } = "";
        public bool FueImpreso { get; set; }
        public DateTime? UltimaImpresionUtc { get; set; }
        /// <summary>
        /// The counts are ints defaulting to 0, and nothing here ties `FueImpreso` to
        /// `CantidadImpresionesOk` being above zero.
        /// </summary>
        public int CantidadImpresionesOk { get; set; }
        public int CantidadIntentosFallidos { get; set; }
    }

    public class SnapshotImpresionResumenDto
    {
        public Guid SnapshotId { get; set; }
        public int Codfactura { get; set; }
        public string NumeroFiscal { get; set; } = "";
        public string OpcionImpresion { get; set; } = "";
        public string Estado { get; set; } = "";
        public string ModoEntrega { get; set; } = "";
        public string ReportKey { get; set; } = "";
        public int Copias { get; set; } = 1;
        public DateTime FechaCreacionUtc { get; set; }
        /// <summary>
        /// `Entregable` is a stored flag separate from `EstadoImpresion.EsEntregable`, and nothing
        /// here keeps it in step with `Estado`.
        /// </summary>
        public bool Entregable { get; set; }
        public bool EsReimpresion { get; set; }
        public string OrigenUi { get; set; } = "";
        public string NombreArchivo { get; set; } = "";
        public string HashArtefacto { get; set; } = "";
        public string UltimoErrorCodigo { get; set; } = "";
        public bool FueImpreso { get; set; }
        public DateTime? UltimaImpresionUtc { get; set; }
        public int CantidadImpresionesOk { get; set; }
        public int CantidadIntentosFallidos { get; set; }
    }
}
