/*
 * Holds data for cross-account offsets without any behaviour. CruceCuentasDetalle describes one
 * document line with its montoabono, while ResultadoCruce and ResultadoAnulacionCruce carry an
 * outcome flag, mensaje, codes and numerocomprobante values for creating or annulling an offset.
 */
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class CruceCuentasDetalle
    {
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string numerodoc { get; set; }
        public decimal montoabono { get; set; }
    }

    public class ResultadoCruce
    {
        public bool ok { get; set; }
        public string mensaje { get; set; }
        public int codcruce { get; set; }
        public int codpago { get; set; }
        public int codcobro { get; set; }
        public int numerocomprobante { get; set; }
        public bool replayed { get; set; }
    }

    public class ResultadoAnulacionCruce
    {
        public bool ok { get; set; }
        public string mensaje { get; set; }
        public int codcruce { get; set; }
        public int numerocomprobanteReverso { get; set; }
        public bool yaAnulado { get; set; }
    }
}
