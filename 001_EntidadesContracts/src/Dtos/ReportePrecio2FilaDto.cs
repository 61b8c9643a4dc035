using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Una fila de la matriz de precio2 (una factura + un articulo) para el reporte
    /// de Auditoria comercial.
    /// </summary>
    public class ReportePrecio2FilaDto
    {
        public DateTime Fecha { get; set; }
        public int Factura { get; set; }
        public string CodCliente { get; set; }
        public string Cliente { get; set; }
        public string CodSucursal { get; set; }
        public string Sucursal { get; set; }
        public string Awb { get; set; }
        public string Guias { get; set; }
        public string Articulo { get; set; }
        public decimal Cantidad { get; set; }
        public decimal Precio { get; set; }
        public decimal Total { get; set; }
        public decimal Precio2 { get; set; }
        public decimal Total2 { get; set; }
        public decimal LibrasReales { get; set; }
        public decimal TotalTeorico { get; set; }
    }
}
