/*
 * Inputs and review shapes for article maintenance: property text fields, deletion by code, a
 * deletion check, image registration, an H code link, a stock update, and a stock preview built
 * from per-Codalmacen rows. String members start as "" except in the three stock types, where they
 * start null.
 */
namespace Entidades.Contracts.Dtos
{
    public class ArticuloPropiedadesInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";

        public string Pais { get; set; } = "";

        public string Motor { get; set; } = "";

        public string Color { get; set; } = "";

        public string Tamano { get; set; } = "";

        public string Cilindraje { get; set; } = "";

        /// <summary>
        /// Anio and Anio2 are strings, so they can hold any text, not only numbers.
        /// </summary>
        public string Anio { get; set; } = "";

        public string Anio2 { get; set; } = "";
    }

    public class ArticuloEliminarPropiedadesInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";
    }

    public class ArticuloEliminarInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";
    }

    /// <summary>
    /// PuedeBorrar and Motivo travel with Existe and a decimal Stock. The type does not compute
    /// PuedeBorrar from Stock.
    /// </summary>
    public class ArticuloBorradoRevisionDto
    {
        public bool Existe { get; set; }

        public string Codarticulo { get; set; } = "";

        public string Nombre { get; set; } = "";

        public decimal Stock { get; set; }

        public bool PuedeBorrar { get; set; }

        public string Motivo { get; set; } = "";
    }

    public class ArticuloRegistrarImagenInputDto
    {
        public int Codempresa { get; set; }

        /// <summary>
        /// Principal is an int rather than a bool, so its values are set by whatever writes it.
        /// </summary>
        public int Principal { get; set; }

        public string Codarticulo { get; set; } = "";

        public string Url { get; set; } = "";

        public string Tipo1 { get; set; } = "";
    }

    public class ArticuloHInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";

        public string CodarticuloH { get; set; } = "";
    }

    public class ArticuloActualizarStockInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; }

        public string Usuario { get; set; }

        public string Pc { get; set; }
    }

    public class ArticuloStockPrevisualizacionDto
    {
        public string Codarticulo { get; set; }

        public bool General { get; set; }

        public int Cambios { get; set; }

        /// <summary>
        /// Filas starts as an empty list. Cambios is a separate int and is not derived from Filas
        /// here.
        /// </summary>
        public System.Collections.Generic.List<ArticuloStockPrevisualizacionFilaDto> Filas { get; set; } = new System.Collections.Generic.List<ArticuloStockPrevisualizacionFilaDto>();
    }

    public class ArticuloStockPrevisualizacionFilaDto
    {
        public string Codalmacen { get; set; }

        public string Nombre { get; set; }

        public string Codarticulo { get; set; }

        /// <summary>
        /// Diferencia is stored rather than computed from StockActual and StockRecalculado here.
        /// SinFila is a separate flag.
        /// </summary>
        public decimal StockActual { get; set; }

        public decimal StockRecalculado { get; set; }

        public decimal Diferencia { get; set; }

        public bool SinFila { get; set; }
    }
}
