/*
 * Groups every part of a combined invoice and payment request into one object. It holds the
 * invoice header with two extra-info blocks, detail lines and remission codes. It also holds the
 * cobro header with its document, payment-form, cash and bank lines, the optional clean-up and
 * email actions, the accounting parameters and a print request. EsFactura, EsModificacion,
 * VentaVentanilla and RegistroDocumentoYaEmitido are plain booleans that start false.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CobroAtomicoInputDto
    {
        /// <summary>
        /// Starts as an empty string and is non-null unless a null is assigned.
        /// CobroAtomicoResultDto has a field with the same name.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
        public string QuienOrigen { get; set; } = "";
        public bool EsModificacion { get; set; }
        public int PesNuevo { get; set; }

        // Factura principal
        public bool EsFactura { get; set; }
        public int Codempresa { get; set; }
        public string CodigoDocumSerie { get; set; } = "";

        // Modificacion: ids existentes
        public int CodfacturaExistente { get; set; }
        public int CodcobroExistente { get; set; }

        public FacturaInputDto Factura { get; set; }
        public FacturaInfoAdicionalInputDto FacturaInfoAdicional { get; set; }
        public FacturaInfoAdicional2InputDto FacturaInfoAdicional2 { get; set; }
        public ActividadInputDto Actividad { get; set; }
        /// <summary>
        /// Unlike the other lists, CodsRemision has no initializer, so it is null until a caller
        /// sets it.
        /// </summary>
        public List<long> CodsRemision { get; set; }
        public List<DetalleFacturaInputDto> DetallesFactura { get; set; } = new List<DetalleFacturaInputDto>();

        // Cobro
        public CobroInputDto Cobro { get; set; }
        /// <summary>
        /// These lists start empty, as DetallesFactura does, so a request with no rows of a kind
        /// can leave them as they are.
        /// </summary>
        public List<DetalleCobroDocumccInputDto> DetallesCobroDocumcc { get; set; } = new List<DetalleCobroDocumccInputDto>();
        public List<DetalleCobroFormaInputDto> DetallesCobroForma { get; set; } = new List<DetalleCobroFormaInputDto>();
        public List<MovimientoCajaInputDto> MovimientosCaja { get; set; } = new List<MovimientoCajaInputDto>();
        public List<MovimientoBancoInputDto> MovimientosBanco { get; set; } = new List<MovimientoBancoInputDto>();
        /// <summary>
        /// Each of these three objects starts null; a caller sets only the ones that apply.
        /// </summary>
        public EliminarRetencionInputDto EliminacionRetencionc { get; set; }
        public EliminarArticuloProv3InputDto EliminarArticuloProv3 { get; set; }
        public ClienteCorreoInputDto ActualizarCorreoCliente { get; set; }

        // Contabilizacion
        public ContabilizarInputDto Contabilizacion { get; set; }

        // Impresion de comprobante
        public SolicitudImpresionDto Impresion { get; set; }
        public bool VentaVentanilla { get; set; }
        public string Codbeneficiario { get; set; }
        public bool RegistroDocumentoYaEmitido { get; set; }
    }
}
