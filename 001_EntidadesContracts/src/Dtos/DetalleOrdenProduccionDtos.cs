/*
 * Declares DetalleOrdenProduccion shapes: an input row that also carries header-like values, a
 * listing row, a search row and a formula row. The shapes overlap but are unrelated classes: only
 * the search row has precio and totalsindesc, and only the formula row has stock values. Nothing
 * here computes totals or stock. Each number holds whatever was assigned and starts at zero.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleOrdenProduccionDto
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double cantidadf { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public double pesoneto{ get; set; }
        public double pesobruto { get; set; }
        public int registro { get; set; }
        public int codordenproduccion { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// These six values, from tipoMovimiento through codcliente2, sit on every line row, so
        /// each row sent in repeats them. The two DateTime values default to DateTime.MinValue when
        /// unset.
        /// </summary>
        public string tipoMovimiento { get; set; }
        public DateTime fecemis2 { get; set; }
        public DateTime fechainc2 { get; set; }
        public string estado { get; set; }
        public string usuario { get; set; }
        public string codcliente2 { get; set; }

        /// <summary>
        /// color and lotemarcado are ints, while talla and tallaM are strings. None of the four
        /// appears on the listing row.
        /// </summary>
        public int color { get; set; }
        public int lotemarcado { get; set; }
        public string talla { get; set; }
        public string tallaM { get; set; }
    }

    public class DetalleOrdenProduccionListaDto
    {
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }  
        public string codalmacen { get; set; }       
        public string codmedida { get; set; }
        public double cantidad { get; set; }
        public double cantidadf { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public double pesobruto { get; set; }
        public double pesoneto { get; set; }
    }

    /// <summary>
    /// Unlike the input and listing rows, it has precio, codimp, porcdescuento, pendiente and
    /// totalsindesc, and it has no costo, cantidadf or weights.
    /// </summary>
    public class DetalleOrdenProduccionBuscarDto
    {
        public int registro { get; set; }
        public double seleccion { get; set; }
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }  
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public string codmedida { get; set; }

        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }

        public double pendiente { get; set; }
        public double totalsindesc { get; set; }
    }

    public class DetalleOrdenProduccionFormulaDto
    {
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }
        public string codalmacen { get; set; }
        public string codmedida { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        /// <summary>
        /// Stock and StockFaltante are independent doubles. Neither is derived from cantidad here,
        /// so StockFaltante holds only what was stored.
        /// </summary>
        public double Stock { get; set; }
        public double StockFaltante { get; set; }
    }
}
