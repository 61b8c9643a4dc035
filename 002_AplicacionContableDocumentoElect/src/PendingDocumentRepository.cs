/*
 * Reads company ids, pending documents and per-company settings from DataTables returned by
 * data-access helpers, and maps their columns into worker objects. Each method creates its own
 * helper instances and treats a null table as an empty result. Settings are built in layers:
 * company data comes first, then blank values are filled from Empresa, then the logo, signature
 * and authorized-file paths are added.
 */
using Entidades;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class PendingDocumentRepository
    {
        /// <summary>
        /// An explicit company id short-circuits the lookup and is returned alone, with no query.
        /// Otherwise each row whose codempresa parses as an integer is kept, and any other row is
        /// skipped silently.
        /// </summary>
        public IList<int> GetCompanyIds(int? requestedCompanyId)
        {
            List<int> ids = new List<int>();
            if (requestedCompanyId.HasValue)
            {
                ids.Add(requestedCompanyId.Value);
                return ids;
            }

            Fe fe = new Fe();
            DataTable dt = fe.ObtenerEmpresasFacturacion();
            if (dt == null)
            {
                return ids;
            }

            foreach (DataRow row in dt.Rows)
            {
                int companyId;
                if (int.TryParse(Convert.ToString(row["codempresa"], CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out companyId))
                {
                    ids.Add(companyId);
                }
            }

            return ids;
        }

        /// <summary>
        /// Converts each row strictly, unlike GetCompanyIds. A DBNull or non-numeric CodEmpresa,
        /// TipoOp, IdDoc or EmailEnviado makes the conversion throw, and the exception leaves the
        /// whole call. EmailEnviado counts as sent only when it equals 1; 0, 2 or any other value
        /// means not sent.
        /// </summary>
        public IList<PendingDocument> GetPendingDocuments(int companyId, int lookbackDays)
        {
            List<PendingDocument> docs = new List<PendingDocument>();
            Fe fe = new Fe();
            DataTable dt = fe.ObtenerPendientesWorker_hoy(companyId, lookbackDays);
            if (dt == null)
            {
                return docs;
            }

            foreach (DataRow row in dt.Rows)
            {
                PendingDocument doc = new PendingDocument();
                doc.CompanyId = Convert.ToInt32(row["CodEmpresa"], CultureInfo.InvariantCulture);
                doc.TypeOp = Convert.ToInt32(row["TipoOp"], CultureInfo.InvariantCulture);
                doc.IdDoc = Convert.ToInt32(row["IdDoc"], CultureInfo.InvariantCulture);
                doc.EmissionDate = Convert.ToDateTime(row["FechaEmision"], CultureInfo.InvariantCulture);
                doc.DocumentNumber = Convert.ToString(row["Numdoc"], CultureInfo.InvariantCulture);
                doc.CurrentStatus = Convert.ToString(row["EstadoComprobante"], CultureInfo.InvariantCulture);
                doc.EmailSent = Convert.ToInt32(row["EmailEnviado"], CultureInfo.InvariantCulture) == 1;
                docs.Add(doc);
            }

            return docs;
        }

        public CompanySettings GetCompanySettings(int companyId)
        {
            CompanySettings settings = new CompanySettings();
            settings.CompanyId = companyId;
            // EnvironmentId stays 2 unless c_ambiente is present and parses as an integer.
            settings.EnvironmentId = 2;

            Fe fe = new Fe();
            DataTable companyTable = fe.ObtenerDatos(companyId);
            if (companyTable != null && companyTable.Rows.Count > 0)
            {
                DataRow row = companyTable.Rows[0];
                settings.CompanyName = Convert.ToString(row["d_NombreRazonSoc"], CultureInfo.InvariantCulture);
                settings.Ruc = Convert.ToString(row["d_RUC"], CultureInfo.InvariantCulture);

                int environmentId;
                if (int.TryParse(Convert.ToString(row["c_ambiente"], CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out environmentId))
                {
                    settings.EnvironmentId = environmentId;
                }
            }

            Empresa empresa = new Empresa(companyId);
            // A blank name or RUC is filled from the Empresa object. This includes the case where
            // the first query returned no rows. The object is constructed every time, even when
            // neither value is blank.
            if (string.IsNullOrWhiteSpace(settings.CompanyName))
            {
                settings.CompanyName = empresa.nombre;
            }

            if (string.IsNullOrWhiteSpace(settings.Ruc))
            {
                settings.Ruc = empresa.ruc;
            }

            FeFacturador feFacturador = new FeFacturador();
            // When several configuration rows come back, each one overwrites the paths, so the
            // last row's logo and signature paths win. With no rows the paths stay unset.
            DataTable configTable = feFacturador.ConfigComprobante("", companyId);
            if (configTable != null)
            {
                foreach (DataRow row in configTable.Rows)
                {
                    settings.RutaLogo = Convert.ToString(row["d_logo"], CultureInfo.InvariantCulture);
                    settings.RutaFirma = Convert.ToString(row["d_RutaFirma"], CultureInfo.InvariantCulture);
                }
            }

            DataTable autorizadosTable = feFacturador.ObtenerRutaAutorizados(companyId);
            if (autorizadosTable != null)
            {
                // Same last-row-wins rule for the authorized documents path.
                foreach (DataRow row in autorizadosTable.Rows)
                {
                    settings.RutaAutorizado = Convert.ToString(row["d_rutacompAutorizados"], CultureInfo.InvariantCulture);
                }
            }

            return settings;
        }
    }
}
