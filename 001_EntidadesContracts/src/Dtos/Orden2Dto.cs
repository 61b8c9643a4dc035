/*
 * Read-side Orden2 shapes: the full record with double amounts, a grid row for listings, search
 * criteria, and the input for changing an order's state.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Mirrors the fields of Orden2CabeceraInputDto, plus codOrden2 and codempresa, but stores
    /// amounts as double. Converting decimal input values into this class can therefore lose
    /// decimal precision. Its strings have no initializers and are null unless set.
    /// </summary>
    public class Orden2Dto
    {
        public int codOrden2 { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public int codempresa { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public string status { get; set; }
        public double descuento { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public DateTime fechainc { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public string formadepago2 { get; set; }
        public int retencion { get; set; }
        public double impuesto5 { get; set; }
        public double tarifaiva5 { get; set; }
    }

    /// <summary>
    /// Flattened row for listing Orden2 records, holding display values such as proveedor,
    /// documento, plazo and estado.
    /// </summary>
    public class Orden2GridDto
    {
        public int Codigo { get; set; }
        public string Proveedor { get; set; }
        public string Documento { get; set; }
        public DateTime Fecha { get; set; }
        public int Plazo { get; set; }
        public double Impuesto { get; set; }
        public double Total { get; set; }
        public string Estado { get; set; }
    }

    /// <summary>
    /// Search criteria. fecemis is nullable so it can be left unset, while total is a non-nullable
    /// double that is 0 when not set.
    /// </summary>
    public class Orden2CriterioDto
    {
        public string Tipo { get; set; }
        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        public DateTime? fecemis { get; set; }
        public string Documento { get; set; }
        public double total { get; set; }
        public string nombreproveedor { get; set; }
    }

    /// <summary>
    /// State change request: the new estado, the order code in oc, and the company.
    /// </summary>
    public class Orden2CambiarEstadoInputDto
    {
        public string estado { get; set; }
        public int oc { get; set; }
        public int codempresa { get; set; }
    }
}
