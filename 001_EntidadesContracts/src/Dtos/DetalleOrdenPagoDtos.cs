/*
 * Declares carriers for DetalleOrdenPago rows and a generic table shape. The strings codcuenta and
 * codimp start as empty text, so an unassigned value reads as empty rather than null. The add and
 * modify inputs have identical properties and differ only in class name.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DetalleOrdenPagoDto
    {
        public int codorden { get; set; }
        public int codempresa { get; set; }
        public int registro { get; set; }
        public string codcuenta { get; set; } = "";
        public string codimp { get; set; } = "";
        public double debe { get; set; }
        public double haber { get; set; }
        /// <summary>
        /// Top1Found defaults to false and appears only on this shape, not on either input.
        /// </summary>
        public bool Top1Found { get; set; }      
    }

    /// <summary>
    /// Filas stores each row as a list of object. Nothing ties a row's length to Columnas.Count, so
    /// keeping them the same size falls to whoever fills the table. Both lists start empty, not
    /// null.
    /// </summary>
    public class DetalleOrdenPagoTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class DetalleOrdenPagoAgregarInputDto
    {
        public int codorden { get; set; }
        public int codempresa { get; set; }
        public int registro { get; set; }
        public string codcuenta { get; set; } = "";
        public string codimp { get; set; } = "";
        public double debe { get; set; }
        public double haber { get; set; }
    }

    public class DetalleOrdenPagoModificarInputDto
    {
        public int codorden { get; set; }
        public int codempresa { get; set; }
        public int registro { get; set; }
        public string codcuenta { get; set; } = "";
        public string codimp { get; set; } = "";
        public double debe { get; set; }
        public double haber { get; set; }
    }

}
