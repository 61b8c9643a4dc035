/*
 * Declares two plain data holders. The first is an import tally of received, inserted, duplicate
 * and skipped counts. The second is an internal clock-punch record carrying the device, serial,
 * company, PIN, timestamp, the verify, status and work codes, the raw line and a dedupe hash.
 */
using System;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Script.Serialization;
using DBAccess;

namespace Entidades
{
    public class RhEnrutamientoImportResult
    {
        public int recibidas { get; set; }
        public int insertadas { get; set; }
        public int duplicadas { get; set; }
        public int omitidas { get; set; }
    }

    internal class RhMarcacionImportItemCompartido
    {
        public int? DispositivoId { get; set; }
        public string SerialNumber { get; set; }
        public int? codempresaDispositivo { get; set; }
        public string PinEnReloj { get; set; }
        public DateTime FechaHora { get; set; }
        public int? VerifyType { get; set; }
        public int? StatusCode { get; set; }
        public int? WorkCode { get; set; }
        public string RawLine { get; set; }
        public string HashDedupe { get; set; }
    }
}
