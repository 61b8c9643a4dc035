/*
 * Describes a proposed return for a purchase and a credit-note XML. The input names the company,
 * the purchase and the XML text. The proposal carries document identifiers, decimal amounts, and
 * two line lists, one for inventory mode and one for discount mode, with a flag and reason saying
 * whether the inventory version is complete. Homologacion records, for each credit-note line,
 * whether it was homologated, the criterio and motivo, the article, and the cost, pending and
 * proposed quantities.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DevolucionNcPropuestaInputDto
    {
        public int Codempresa { get; set; }

        public int Codcompra { get; set; }

        public string XmlNotaCredito { get; set; } = "";
    }

    public class DevolucionNcPropuestaLineaDto
    {
        public decimal Cantidad { get; set; }
        public decimal Costo { get; set; }
        public decimal Total { get; set; }
        public string Codarticulo { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Codalmacen { get; set; } = "";
        public string Codmedida { get; set; } = "";
        public string Codimp { get; set; } = "";
        public int Renglonorigen { get; set; }
    }

    public class DevolucionNcPropuestaDto
    {
        /// <summary>
        /// ModoInventario and ModoDescuento are the two mode strings, and ModoSugerido starts at
        /// ModoDescuento, so a proposal that never sets it suggests discount mode.
        /// </summary>
        public const string ModoInventario = "INVENTARIO";
        public const string ModoDescuento = "DESCUENTO";

        public int Codcompra { get; set; }
        public string Codproveedor { get; set; } = "";

        public string Documento { get; set; } = "";

        public string ClaveCompra { get; set; } = "";

        public string ClaveAcceso { get; set; } = "";
        public string NumeroNc { get; set; } = "";

        public string CodDocModificado { get; set; } = "";

        public string NumDocModificado { get; set; } = "";
        public decimal Subtotal { get; set; }
        public decimal Impuesto { get; set; }
        public decimal Impuesto5 { get; set; }
        public decimal Total { get; set; }
        public List<DevolucionNcPropuestaLineaDto> LineasInventario { get; set; } = new();
        public List<DevolucionNcPropuestaLineaDto> LineasDescuento { get; set; } = new();

        public bool InventarioCompleta { get; set; }
        public string InventarioMotivo { get; set; } = "";

        public string ModoSugerido { get; set; } = DevolucionNcPropuestaDto.ModoDescuento;

        public string AvisoTarifas { get; set; } = "";
        public List<DevolucionNcHomologacionDto> Homologacion { get; set; } = new();
    }

    public class DevolucionNcHomologacionDto
    {
        public int Linea { get; set; }
        /// <summary>
        /// Every amount and quantity here is decimal, unlike the double amounts of
        /// DevolucionCompraDto, so moving values between them needs an explicit cast.
        /// </summary>
        public decimal Base { get; set; }
        public bool Homologado { get; set; }
        public string CodigoPrincipal { get; set; } = "";
        public string CodigoAuxiliar { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Criterio { get; set; } = "";
        public string Codarticulo { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Motivo { get; set; } = "";
        public int Renglonorigen { get; set; }
        public decimal Costo { get; set; }
        public decimal Pendiente { get; set; }
        public decimal CantidadPropuesta { get; set; }
    }
}
