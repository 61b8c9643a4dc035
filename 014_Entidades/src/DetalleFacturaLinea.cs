/*
 * Holds the values of one detail line as auto-properties with no logic or validation, so
 * everything stays at its type default until a caller sets it. Strings and the nullable
 * PorcDescuento, FecEmis2 and FechaInc2 can stay null to mean "not given", while the other numeric
 * fields start at 0 and cannot tell an unset value from a real zero. Callers fill one instance per
 * line and pass the set to the batch insert.
 */
using System;

namespace Entidades
{
    /// <summary>
    /// Una línea de DetalleFactura para la inserción por lote (DetalleFactura.AgregarBatchTrasaction /
    /// AgregarBatchConTransaccion). Solo valores, sin código de base de datos.
    /// </summary>
    public class DetalleFacturaLinea
    {
        public string CodArticulo { get; set; }
        public double Cantidad { get; set; }
        public double Precio { get; set; }
        public int Registro { get; set; }
        /// <summary>
        /// CodFactura and CodEmpresa are set on each line individually, and nothing here links them
        /// to a parent invoice, so every line in one batch has to carry the same values itself.
        /// </summary>
        public int CodFactura { get; set; }
        public int CodEmpresa { get; set; }
        public string CodAlmacen { get; set; }
        public string CodMedida { get; set; }
        public double Total { get; set; }
        /// <summary>
        /// This is nullable, unlike Descuento, so a line can tell "no discount percentage given"
        /// apart from 0%.
        /// </summary>
        public double? PorcDescuento { get; set; }
        public string CodImp { get; set; }
        public string TipoOrigen { get; set; }
        public int NroOrigen { get; set; }
        public int RenglonOrigen { get; set; }
        public double Pendiente { get; set; }
        public double UltimoCosto { get; set; }
        public double Costo { get; set; }
        public double ContenidoSec { get; set; }
        public string CodMedidaSec { get; set; }
        public double CantidadSec { get; set; }
        public int CantFraccion { get; set; }
        public double PrecFraccion { get; set; }
        public double PrecioSec { get; set; }
        public double TotalSec { get; set; }
        public double ValorSec { get; set; }
        public string DescripcionDetalle { get; set; }
        public string CodVendedorDetalle { get; set; }
        public double Descuento { get; set; }
        public double DescFraccion { get; set; }
        public double TotalSinDesc { get; set; }
        public double PorcRentabilidad { get; set; }
        public string CodLista { get; set; }
        public double PrecioReal { get; set; }
        public double PrecioUni { get; set; }
        public double Ice { get; set; }
        public string Aux { get; set; }
        public string Aux2 { get; set; }
        public string Aux3 { get; set; }
        public DateTime? FecEmis2 { get; set; }
        public DateTime? FechaInc2 { get; set; }
        public string Estado { get; set; }
        public string Usuario { get; set; }
        public string CodCliente2 { get; set; }
        public string Centro { get; set; }
        public double Precio2 { get; set; }
        public double Total2 { get; set; }
    }
}
