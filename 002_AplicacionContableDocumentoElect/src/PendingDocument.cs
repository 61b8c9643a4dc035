/*
 * Holds one pending document row identified by company, operation type and document id, with a
 * composite key and a readable label for logging.
 */
using System;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class PendingDocument
    {
        public int CompanyId { get; set; }
        public int TypeOp { get; set; }
        public int IdDoc { get; set; }
        public DateTime EmissionDate { get; set; }
        public string DocumentNumber { get; set; }
        public string CurrentStatus { get; set; }
        public bool EmailSent { get; set; }
        public string RequestedByUser { get; set; }

        /// <summary>
        /// Joins the three identifiers with colons, so company 3, type 1 and id 42 give "3:1:42";
        /// two documents share a key only when all three values match.
        /// </summary>
        public string Key
        {
            get { return CompanyId + ":" + TypeOp + ":" + IdDoc; }
        }

        public string TypeName
        {
            get
            {
                // Codes not listed fall to the default, so type 5 yields "TIPO_5" instead of
                // failing.
                switch (TypeOp)
                {
                    case 1: return "FACTURA";
                    case 3: return "RETENCION";
                    case 4: return "NOTA_CREDITO";
                    case 6: return "GUIA";
                    default: return "TIPO_" + TypeOp;
                }
            }
        }

        public override string ToString()
        {
            return "Empresa=" + CompanyId +
                   " Tipo=" + TypeName +
                   " Id=" + IdDoc +
                   " Doc=" + DocumentNumber +
                   " Estado=" + (CurrentStatus ?? string.Empty) +
                   " Email=" + (EmailSent ? "1" : "0");
        }
    }
}
