using System;
using DBAccess;
using System.Data.SqlClient;

namespace Entidades
{
    #region "GalvefenRetCab"
    /// <summary>
    /// GALVEFEN — Anexo Transaccional Simplificado
    /// Tabla: GalvefenComprasRetencionCab
    /// Cabecera de comprobantes de retención emitidos en compras.
    /// </summary>
    public class GalvefenRetCab
    {
        /// <summary>
        /// Holds values only and has no database code. Amounts are decimal here, while
        /// GalvefenComprasRetencionDet keeps them as double, so moving values between the two needs a
        /// conversion.
        /// </summary>
        public int IdCab { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public string CodSustento { get; set; }
        public string TpIdProv { get; set; }
        public string IdProv { get; set; }
        public string TipoProv { get; set; }
        public string DenoProv { get; set; }
        public string TipoComprobante { get; set; }
        /// <summary>
        /// A DateTime that is never set stays at DateTime.MinValue, not at the 1901-01-01 "no date"
        /// value used by ArticuloProv4.
        /// </summary>
        public DateTime FechaRegistro { get; set; }
        public string Establecimiento { get; set; }
        public string PuntoEmision { get; set; }
        public string Secuencial { get; set; }
        public decimal BaseNoGraIva { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal BaseImpGrav { get; set; }
        public decimal BaseImpExe { get; set; }
        public decimal MontoIce { get; set; }
        public decimal MontoIva { get; set; }
    }
    #endregion

    #region "GalvefenRetDet"
    /// <summary>
    /// GALVEFEN — Anexo Transaccional Simplificado
    /// Tabla: GalvefenComprasRetencionDet
    /// Ítem de retención asociado a una cabecera GalvefenRetCab (detalle de codigo + base imponible + porcentaje + valor).
    /// </summary>
    public class GalvefenRetDet
    {
        /// <summary>
        /// Values-only counterpart of GalvefenComprasRetencionDet. It uses the same columns with decimal
        /// amounts.
        /// </summary>
        public int IdDet { get; set; }
        public int IdCab { get; set; }           // FK -> GalvefenRetCab.IdCab
        public string Codigo { get; set; }
        public string CodigoRetencion { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal PorcentajeRetener { get; set; }
        public decimal ValorRetenido { get; set; }
    }
    #endregion
}
