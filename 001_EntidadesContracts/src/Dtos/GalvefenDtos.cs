/*
 * Defines the contracts behind the Galvefen retention screens. These are two column-and-row
 * tables, a retention header record (GalvefenRetencionCabDto) and a result type for generated XML.
 * The header record keeps the period as separate Anio and Mes integers and the company in
 * codempresa.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class GalvefenComprasRetencionDetTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class GalvefenRetencionCabDto
    {
        public int IdCab { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public int codempresa { get; set; }
        public string codSustento { get; set; }
        public string tpIdProv { get; set; }
        public string idProv { get; set; }
        public string tipoProv { get; set; }
        public string denoProv { get; set; }
        public string tipoComprobante { get; set; }
        /// <summary>
        /// fechaRegistro is a string, not a DateTime, so its format is whatever the producer wrote.
        /// </summary>
        public string fechaRegistro { get; set; }
        /// <summary>
        /// establecimiento, puntoEmision and secuencial are strings. This keeps any leading zeros
        /// that an integer type would drop.
        /// </summary>
        public string establecimiento { get; set; }
        public string puntoEmision { get; set; }
        public string secuencial { get; set; }
        public double baseNoGraIva { get; set; }
        public double baseImponible { get; set; }
        public double baseImpGrav { get; set; }
        public double baseImpExe { get; set; }
        public double montoIce { get; set; }
        public double montoIva { get; set; }
        public string Observacion { get; set; }
    }

    public class GalvefenRetencionCabTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class GalvefenXmlResultDto
    {
    }
}
