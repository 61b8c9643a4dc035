/*
 * Gathers what is needed to save a purchase return in one operation. It holds the header Cabecera,
 * the Detalles lines, a DocumcpAgregarInputDto, optional payment values, Cruce values,
 * activity-log strings and accounting period settings. EsModificacion sits beside the codes of an
 * existing return, credit note and payment. Cabecera and Documcp start as null! and must be
 * assigned, while Detalles starts as an empty list.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DevolucionCompraGuardarAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";

        public int CoddevolucioncompraExistente { get; set; }

        public int CodnotacreditoExistente { get; set; }

        public int CodpagoExistente { get; set; }

        public DevolucionCompraDto Cabecera { get; set; } = null!;

        public List<DetalleDevolucionCompraDto> Detalles { get; set; } = new();

        public DocumcpAgregarInputDto Documcp { get; set; } = null!;

        public bool CrearPago { get; set; }

        public System.DateTime PagoFecha { get; set; }
        public string PagoDescripcion { get; set; } = "";

        public string PagoCodproveedor { get; set; } = "";

        public double MontoAbono { get; set; }

        public int CruceNumeroFactura { get; set; }
        public string CruceTipoorigen { get; set; } = "";
        public string CruceDocprov { get; set; } = "";

        public double ActividadTotal { get; set; }
        public string ActividadUsuario { get; set; } = "";
        public string ActividadTipodoc { get; set; } = "N_CRCXP";
        public string ActividadAccion { get; set; } = "";
        public string ActividadDetalles { get; set; } = "";
        public string ActividadPc { get; set; } = "";

        /// <summary>
        /// Contabilizar defaults to true, so a caller that never sets it leaves it on. The Contab
        /// values after it start at zero, at DateTime.MinValue or as empty strings.
        /// </summary>
        public bool Contabilizar { get; set; } = true;

        public int ContabMes { get; set; }
        public int ContabAnio { get; set; }
        public int ContabEjercicio { get; set; }
        public System.DateTime ContabFecha { get; set; }
        public string ContabCodtipocomprobante { get; set; } = "";
        public string ContabCodcentrocostos { get; set; } = "";
    }
}
