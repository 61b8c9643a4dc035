/*
 * Describes one cobro sent for atomic save and the outcome returned. The input carries the Cobro
 * itself and optional Actividad, RetencionOpcional and Contabilizacion parts. It also holds lists
 * of detail rows, cash and bank movements, extra DOCUMCC inserts and retention details. The result
 * returns CodcobroAsignado, CodRetencionAsignado, the CodmovimientosCaja and CodmovimientosBanco
 * lists, and the error fields Code, TraceId, Retryable and PasoQueFallo. The helper classes at the
 * end hold row data for DOCUMCC inserts, the RETENCIONC header and its details, and a posting
 * fecha and origen.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CobroStandaloneAtomicoInputDto
    {
        /// <summary>
        /// None of these Int32 fields is nullable, so an unset one reads as 0 and cannot be told
        /// apart from an explicit 0.
        /// </summary>
        public Boolean EsModificacion { get; set; }
        public Int32 Codempresa { get; set; }
        public Int32 CodcobroExistente { get; set; }
        public Int32 CodRetencionPrevio { get; set; }
        public Int32 Recaudacion { get; set; }
        /// <summary>
        /// The null! initializer only silences the nullable-reference warning; Cobro is still null
        /// until a caller assigns it. The optional parts below are declared nullable instead.
        /// </summary>
        public CobroInputDto Cobro { get; set; } = null!;
        public String? codruta { get; set; }
        public ActividadInputDto? Actividad { get; set; }
        public RetencioncInputDto? RetencionOpcional { get; set; }
        /// <summary>
        /// Nullable, so leaving it unset (null) is distinct from sending 0.
        /// </summary>
        public Int32? CodarqueoAsignado { get; set; }
        public ContabilizacionStandaloneInputDto? Contabilizacion { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, so code reading it sees an empty key when
        /// none was sent.
        /// </summary>
        public String IdempotencyKey { get; set; } = "";

        /// <summary>
        /// Every list starts empty, so a cobro with no rows of a kind iterates or serializes as
        /// zero items rather than null.
        /// </summary>
        public List<DetalleCobroDocumccInputDto> DetallesCobroDocumcc { get; set; } = new List<DetalleCobroDocumccInputDto>();
        public List<DetalleCobroFormaInputDto> DetallesCobroForma { get; set; } = new List<DetalleCobroFormaInputDto>();
        public List<MovimientoCajaInputDto> MovimientosCaja { get; set; } = new List<MovimientoCajaInputDto>();
        public List<MovimientoBancoInputDto> MovimientosBanco { get; set; } = new List<MovimientoBancoInputDto>();

        // Inserts adicionales de DOCUMCC
        public List<DocumccInsertInputDto> DocumccInsertsExtras { get; set; } = new List<DocumccInsertInputDto>();

        public List<RetencioncDetalleInputDto> RetencionDetalles { get; set; } = new List<RetencioncDetalleInputDto>();

        public String OrigenArqueo { get; set; } = "";
    }

    public class CobroStandaloneAtomicoResultDto
    {
        public Boolean Success { get; set; }
        public String? Error { get; set; }
        public String? Code { get; set; }
        public String? TraceId { get; set; }
        public Boolean Retryable { get; set; }
        public String? PasoQueFallo { get; set; }
        public Int32 CodcobroAsignado { get; set; }
        /// <summary>
        /// Present only here and not in CobroGlobalItemResultDto, so a batch result carries no
        /// per-item retention code.
        /// </summary>
        public Int32 CodRetencionAsignado { get; set; }
        public String IdempotencyKey { get; set; } = "";
        public ContabilizacionResultDto? Contabilizacion { get; set; }
        public List<Int32> CodmovimientosCaja { get; set; } = new List<Int32>();
        public List<Int32> CodmovimientosBanco { get; set; } = new List<Int32>();
    }

    // =================================================================
    // === Helpers para DOCUMCC e RETENCIONC
    // =================================================================

    public class DocumccInsertInputDto
    {
        /// <summary>
        /// Amounts in these helper classes are Double, while CompraCabeceraInputDto and
        /// VerificarSaldoDocItemDto use decimal. Moving values between them needs an explicit
        /// conversion.
        /// </summary>
        public String tipodoc { get; set; } = "";
        public Int32 numero { get; set; }
        public String codcliente { get; set; } = "";
        public String codvendedor { get; set; } = "";
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public Int32 numerodocaso { get; set; }
        public String status { get; set; } = "";
        public Double totalexento { get; set; }
        public Double totalimponible { get; set; }
        public Double porcimp { get; set; }
        public Double totalimpuesto { get; set; }
        public Double totalneto { get; set; }
        public Double saldo { get; set; }
        public String tipodocaso { get; set; } = "";
        public String numerocontrol { get; set; } = "";
        public String numerocomp { get; set; } = "";
        public String descripcion { get; set; } = "";
        public String codimp { get; set; } = "";
        public String numeroplanillaexp { get; set; } = "";
        public String impuestostring { get; set; } = "";
        public String nroautorizacion { get; set; } = "";
        public String codcorrelativo { get; set; } = "";
    }

    public class RetencioncInputDto
    {
        /// <summary>
        /// DateTime fields are not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime fecha { get; set; }
        public Int32 numerodocaso { get; set; }
        public Double total { get; set; }
        public String codcliente { get; set; } = "";
        public String descripcion { get; set; } = "";
        public String nroautorizacion { get; set; } = "";
        public String tipodocaso { get; set; } = "";
        public DateTime fechadoccliente { get; set; }
        public String nrodoccliente { get; set; } = "";
        public String status { get; set; } = "";
        public String codtipo { get; set; } = "";
    }

    public class RetencioncDetalleInputDto
    {
        public Int32 registro { get; set; }
        public Int32 numero { get; set; }
        public String tipodoc { get; set; } = "";
        public String codconcepto { get; set; } = "";
        public Double montoobjeto { get; set; }
        public Double montoretenido { get; set; }
        public Double porcretenido { get; set; }
        public Double porcimponible { get; set; }
        public Double montosustraendo { get; set; }
        public Double montototal { get; set; }
    }

    public class ContabilizacionStandaloneInputDto
    {
        public DateTime fecha { get; set; }
        /// <summary>
        /// origen defaults to COBRCXC when the caller sends only a fecha.
        /// </summary>
        public String origen { get; set; } = "COBRCXC";
    }

}
