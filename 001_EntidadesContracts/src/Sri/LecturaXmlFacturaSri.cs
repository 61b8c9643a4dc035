/*
 * Plain data holders for the result of reading an electronic invoice: a success flag with the
 * failing stage and message, the issuer and numbering header values, two optional dates, the total
 * discount and one DetalleXmlFacturaSri per detail line. Both constructors start every string as
 * empty and the detail list as a new empty list, so consumers can concatenate or trim without null
 * checks. Failures are built through Fallo, which leaves every data field at those defaults.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Sri
{
    public sealed class DetalleXmlFacturaSri
    {
        /// <summary>
        /// Strings start empty rather than null; the numeric fields keep their zero default.
        /// </summary>
        public DetalleXmlFacturaSri()
        {
            CodigoPrincipal = "";
            CodigoAuxiliar = "";
            Descripcion = "";
            CodigoImpuesto = "";
            CodigoPorcentaje = "";
        }

        public int Renglon { get; set; }
        public string CodigoPrincipal { get; set; }
        public string CodigoAuxiliar { get; set; }
        public string Descripcion { get; set; }
        public decimal Cantidad { get; set; }
        public decimal Descuento { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal PrecioTotalSinImpuesto { get; set; }
        public string CodigoImpuesto { get; set; }
        public string CodigoPorcentaje { get; set; }
        public decimal Tarifa { get; set; }
    }

    public sealed class LecturaXmlFacturaSri
    {
        public LecturaXmlFacturaSri()
        {
            Error = "";
            Etapa = "";
            RazonSocial = "";
            NombreComercial = "";
            ClaveAcceso = "";
            Ruc = "";
            DirMatriz = "";
            DirEstablecimiento = "";
            Establecimiento = "";
            PuntoEmision = "";
            Secuencial = "";
            ObligadoContabilidad = "";
            Detalles = new List<DetalleXmlFacturaSri>();
        }

        public bool Exito { get; set; }
        public string Error { get; set; }
        public string Etapa { get; set; }

        public string RazonSocial { get; set; }
        public string NombreComercial { get; set; }
        public string ClaveAcceso { get; set; }
        public string Ruc { get; set; }
        /// <summary>
        /// Nullable, so an absent date stays distinct from a real one instead of defaulting to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? FechaEmision { get; set; }
        public DateTime? FechaClaveAcceso { get; set; }
        public string DirMatriz { get; set; }
        public string DirEstablecimiento { get; set; }
        public string Establecimiento { get; set; }
        public string PuntoEmision { get; set; }
        public string Secuencial { get; set; }
        public string ObligadoContabilidad { get; set; }
        public decimal TotalDescuento { get; set; }
        public List<DetalleXmlFacturaSri> Detalles { get; set; }

        /// <summary>
        /// Joins establishment and emission point with no separator, e.g. "001" and "002" give
        /// "001002"; an empty part adds nothing.
        /// </summary>
        public string Serie { get { return Establecimiento + PuntoEmision; } }
        /// <summary>
        /// Builds a failed result with Exito false and the given stage and message; every other
        /// field keeps its constructor default.
        /// </summary>
        public static LecturaXmlFacturaSri Fallo(string etapa, string error)
        {
            return new LecturaXmlFacturaSri { Exito = false, Etapa = etapa, Error = error };
        }
    }
}
