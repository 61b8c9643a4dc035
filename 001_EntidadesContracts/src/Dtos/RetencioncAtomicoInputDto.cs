/*
 * Input for creating or modifying a withholding in one atomic operation: header fields plus a list
 * of detail lines. EsModificacion together with CodRetencionExistente and CodcobroExistente
 * identify the record being changed. IdempotencyKey is echoed back in RetencioncAtomicoResultDto.
 */
using Entidades.Contracts.Attributes;
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RetencioncAtomicoInputDto
    {
        public bool EsModificacion { get; set; }

        public string IdempotencyKey { get; set; } = "";
        public int Codempresa { get; set; }

        /// <summary>
        /// The four [NoBind] properties are marked apart from the fields a caller fills in.
        /// </summary>
        [NoBind]
        public int StagingId { get; set; }

        [NoBind]
        public bool EncolarContabilizacionSri { get; set; }
        [NoBind]
        public Guid ContabilizacionOperationId { get; set; }

        [NoBind]
        public bool RegistroAutomaticoSri { get; set; }

        // Modificación
        public int CodRetencionExistente { get; set; }
        /// <summary>
        /// Only meaningful when EsModificacion is true. Otherwise both existing codes stay 0.
        /// </summary>
        public int CodcobroExistente { get; set; }

        // Cabecera
        public int Numerodocaso { get; set; }
        /// <summary>
        /// Unlike RetencioncAgregarInputDto, the document type defaults to "RETC" instead of "".
        /// </summary>
        public string tipodocaso { get; set; } = "RETC";
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public DateTime fechadoccliente { get; set; }
        public double total { get; set; }
        public string codcliente { get; set; } = "";
        public string nrodoccliente { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string status { get; set; } = "";
        public string codvendedor { get; set; } = "";

        // Detalle
        public List<RetencioncLineaAtomicoDto> Lineas { get; set; } = new List<RetencioncLineaAtomicoDto>();
    }

    /// <summary>
    /// One detail line. Amounts and percentages are doubles.
    /// </summary>
    public class RetencioncLineaAtomicoDto
    {
        public int numero { get; set; }
        public string tipodoc { get; set; } = "";
        public string codconcepto { get; set; } = "";
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public double porcretenido { get; set; }
        public double porcimponible { get; set; }
    }
}
