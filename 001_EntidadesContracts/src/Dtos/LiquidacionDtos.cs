/*
 * Form payload and inputs for a settlement. The load form pairs a header table with a detail
 * table. The two input types carry identical fields for the MP and Pr variants: supplier, company,
 * issue date, description, lot, aguaje, type, status, the doubles descabezar through rendimiento,
 * and a price list.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class LiquidacionMPCargaFormDto
    {
        /// <summary>
        /// Neither table is initialized, so both are null until set.
        /// </summary>
        public GalvefenTablaDto Cabecera { get; set; }
        public GalvefenTablaDto Detalle { get; set; }
    }

    public class LiquidacionMPInputDto
    {
        public int codliquidacion { get; set; }
        public string codproveedor { get; set; }
        public int codempresa { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public string lote_real { get; set; }
        public string aguaje { get; set; }
        public string tipo { get; set; }
        public string status { get; set; }
        /// <summary>
        /// All quantities are doubles, and nothing in this type checks that diferencia or neto
        /// agree with remitidas, recibidas and basura.
        /// </summary>
        public double descabezar { get; set; }
        public double remitidas { get; set; }
        public double recibidas { get; set; }
        public double basura { get; set; }
        public double diferencia { get; set; }
        public double neto { get; set; }
        public double cola { get; set; }
        public double rendimiento { get; set; }
        public string listaprecio { get; set; }
    }

    /// <summary>
    /// Same members and types as LiquidacionMPInputDto, so a field added to one shape does not
    /// appear in the other unless it is added there too.
    /// </summary>
    public class LiquidacionPrInputDto
    {
        public int codliquidacion { get; set; }
        public string codproveedor { get; set; }
        public int codempresa { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public string lote_real { get; set; }
        public string aguaje { get; set; }
        public string tipo { get; set; }
        public string status { get; set; }
        public double descabezar { get; set; }
        public double remitidas { get; set; }
        public double recibidas { get; set; }
        public double basura { get; set; }
        public double diferencia { get; set; }
        public double neto { get; set; }
        public double cola { get; set; }
        public double rendimiento { get; set; }
        public string listaprecio { get; set; }
    }
}
