using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Serializa los registros de RhAtrdep (Anexo RDEP del SRI) a un XML compatible con el
    /// formato del Servicio de Rentas Internas para el Anexo de Empleador.
    /// </summary>
    public class RhAtrdepXml
    {
        /// <summary>
        /// Invariant culture used by F and I, so decimals always use a point and no group
        /// separators whatever the machine's regional settings; with a Spanish culture 1234.5 would
        /// otherwise print as "1234,50".
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Genera el archivo XML y retorna la cantidad de empleados exportados.
        /// Si hay datos inválidos, retorna -1 y llena mensajeValidacion.
        /// </summary>
        public static int Generar(int codempresa, int anio, string rutaArchivo, out string mensajeValidacion)
        {
            // Assigned first so the out parameter has a value on every return path, including
            // success, where it stays empty.
            mensajeValidacion = "";
            DBDatos d = new DBDatos();

            // Company header data; if no row comes back, ruc and razon fall back to empty strings
            // and the RUC check below rejects the export with -1 before any employee data is read.
            DataRow emp = d.RegistroTabla("SELECT TOP 1 nombre, ruc FROM Empresa WHERE codempresa=" + codempresa.ToString());
            string ruc = emp != null ? (emp["ruc"] ?? "").ToString().Trim() : "";
            string razon = emp != null ? (emp["nombre"] ?? "").ToString().Trim() : "";
            if (string.IsNullOrEmpty(ruc))
            {
                mensajeValidacion = "La empresa no tiene RUC configurado.";
                return -1;
            }

            // Ordering by surname then first name fixes the order of the empleado elements, so
            // exporting the same data twice yields the same file.
            DataTable dt = d.DatosTabla(
                "SELECT * FROM RhAtrdep WHERE codempresa=" + codempresa.ToString() +
                " AND [año]=" + anio.ToString() +
                " ORDER BY apellidoTrab, nombreTrab");

            // No rows returns 0, not -1, with a message, so callers can tell "nothing to export"
            // from "invalid data"; no file is written in this case.
            if (dt == null || dt.Rows.Count == 0)
            {
                mensajeValidacion = "No hay empleados en el Anexo RDEP para el año " + anio.ToString() + ".";
                return 0;
            }

            // The first pass only validates: every row is checked so the message lists all
            // employees without idRet at once, instead of stopping at the first.
            int invalidos = 0;
            StringBuilder sb = new StringBuilder();
            foreach (DataRow r in dt.Rows)
            {
                // A value made only of spaces counts as missing because of Trim; a DBNull cell
                // also ends up empty, since DBNull.ToString returns an empty string.
                string id = (r["idRet"] ?? "").ToString().Trim();
                if (string.IsNullOrEmpty(id))
                {
                    invalidos++;
                    sb.AppendLine("- Empleado " + r["codempleado"]?.ToString() + " sin cédula/RUC.");
                }
            }
            // Any invalid row aborts with -1 before the document is built or the file is opened,
            // so no partial file is left on disk.
            if (invalidos > 0)
            {
                mensajeValidacion = "Hay " + invalidos.ToString() + " empleados sin identificación:\n" + sb.ToString();
                return -1;
            }

            XDocument doc = new XDocument(
                new XDeclaration("1.0", "UTF-8", null),
                new XElement("rdep",
                    new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                    new XAttribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "noNamespaceSchemaLocation", "rdep.xsd"),
                    new XElement("Informante",
                        new XElement("numRuc", ruc),
                        new XElement("razonSocial", razon),
                        new XElement("anio", I(anio))
                    ),
                    BuildEmpleados(dt)
                )
            );

            // Asegurar que el directorio de destino existe
            string dir = Path.GetDirectoryName(rutaArchivo);
            // Creates any missing folders in the path; GetDirectoryName is empty for a bare file
            // name, in which case nothing is created and the file goes to the current directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);

            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.IndentChars = "  ";
            // UTF8Encoding(false) suppresses the byte order mark, so the file starts directly with
            // the XML declaration.
            ws.Encoding = new UTF8Encoding(false);
            ws.OmitXmlDeclaration = false;
            // XmlWriter.Create with a path creates or overwrites the file; the using block
            // disposes the writer, which flushes and closes it.
            using (var w = System.Xml.XmlWriter.Create(rutaArchivo, ws))
            {
                doc.Save(w);
            }

            // This equals every loaded row, because any row without idRet already returned -1.
            return dt.Rows.Count;
        }

        /// <summary>
        /// Builds one empleado element per row, in the table's order; the argument order below is
        /// the order of child elements in the file. Text columns go through S, amounts and
        /// percentages through D then F with two decimals, and month counts through IInt then I.
        /// Some element names differ from their column names (tipIdRet from tipoIdRet, tipIdDiscap
        /// from tipoIdDiscap, deducAliement from deducAlimen), so renaming a column means editing
        /// the string passed to S, D or IInt, not the element name.
        /// </summary>
        private static XElement BuildEmpleados(DataTable dt)
        {
            XElement e = new XElement("empleados");
            foreach (DataRow r in dt.Rows)
            {
                // For a row with suelSal 1200 and a null decimCuar this yields
                // <suelSal>1200.00</suelSal> and <decimCuar>0.00</decimCuar>, while a null estab
                // becomes an empty <estab></estab>.
                XElement emp = new XElement("empleado",
                    new XElement("tipIdRet",            S(r, "tipoIdRet")),
                    new XElement("idRet",               S(r, "idRet")),
                    new XElement("apellidoTrab",        S(r, "apellidoTrab")),
                    new XElement("nombreTrab",          S(r, "nombreTrab")),
                    new XElement("estab",               S(r, "estab")),
                    new XElement("residenciaTrab",      S(r, "residenciaTrab")),
                    new XElement("paisResidencia",      S(r, "paisResidencia")),
                    new XElement("aplicaConvenio",      S(r, "aplicaConvenio")),
                    new XElement("tipoTrabajDiscap",    S(r, "tipoTrabajDiscap")),
                    new XElement("porcentajeDiscap",    F(D(r, "porcentajeDiscap"))),
                    new XElement("tipIdDiscap",         S(r, "tipoIdDiscap")),
                    new XElement("idDiscap",            S(r, "idDiscap")),
                    new XElement("suelSal",             F(D(r, "suelSal"))),
                    new XElement("sobSuelComRemu",      F(D(r, "sobSuelComRemu"))),
                    new XElement("partUtil",            F(D(r, "partUtil"))),
                    new XElement("intGrabGen",          F(D(r, "intGrabGen"))),
                    new XElement("impRentEmpl",         F(D(r, "impRentEmpl"))),
                    new XElement("decimTer",            F(D(r, "decimTer"))),
                    new XElement("decimCuar",           F(D(r, "decimCuar"))),
                    new XElement("fondoReserva",        F(D(r, "fondoReserva"))),
                    new XElement("salarioDigno",        F(D(r, "salarioDigno"))),
                    new XElement("otrosIngRenGrav",     F(D(r, "otrosIngRenGrav"))),
                    new XElement("ingGravConEsteEmpl",  F(D(r, "ingGravConEsteEmpl"))),
                    new XElement("sisSalNet",           S(r, "sisSalNet")),
                    new XElement("apoPerIess",              F(D(r, "apoPerIess"))),
                    new XElement("apoPerIessConOtrosEmpls", F(D(r, "apoPerIessConOtrosEmpls"))),
                    new XElement("deducVivienda",       F(D(r, "deducVivienda"))),
                    new XElement("deducSalud",          F(D(r, "deducSalud"))),
                    new XElement("deducEduca",          F(D(r, "deducEduca"))),
                    new XElement("deducAliement",       F(D(r, "deducAlimen"))),
                    new XElement("deducVestim",         F(D(r, "deducVestim"))),
                    new XElement("deducTurismo",        F(D(r, "deducTurismo"))),
                    new XElement("exoDiscap",           F(D(r, "exoDiscap"))),
                    new XElement("exoTerEd",            F(D(r, "exoTerEd"))),
                    new XElement("basImp",              F(D(r, "basImp"))),
                    new XElement("impRentCaus",         F(D(r, "impRentCaus"))),
                    new XElement("valRetAsuOtrosEmpls", F(D(r, "valRetAsuOtrosEmpls"))),
                    new XElement("valImpAsuEsteEmpl",   F(D(r, "valImpAsuEsteEmpl"))),
                    new XElement("valRet",              F(D(r, "valRet"))),
                    new XElement("remunContrEstEmpl",   F(D(r, "remunContrEstEmpl"))),
                    new XElement("remunContrOtrEmpl",   F(D(r, "remunContrOtrEmpl"))),
                    new XElement("exonRemunContr",      F(D(r, "exonRemunContr"))),
                    new XElement("totRemunContr",       F(D(r, "totRemunContr"))),
                    new XElement("numMesTrabContrEstEmpl", I(IInt(r, "numMesTrabContrEstEmpl"))),
                    new XElement("numMesTrabContrOtrEmpl", I(IInt(r, "numMesTrabContrOtrEmpl"))),
                    new XElement("totNumMesTrabContr",  I(IInt(r, "totNumMesTrabContr"))),
                    new XElement("remunMenPromContr",   F(D(r, "remunMenPromContr"))),
                    new XElement("numMesContrGenEstEmpl", I(IInt(r, "numMesContrGenEstEmpl"))),
                    new XElement("numMesContrGenOtrEmpl", I(IInt(r, "numMesContrGenOtrEmpl"))),
                    new XElement("totNumMesContrGen",   I(IInt(r, "totNumMesContrGen"))),
                    new XElement("totContrGen",         F(D(r, "totContrGen"))),
                    new XElement("credTribDonContrOtrEmpl", F(D(r, "credTribDonContrOtrEmpl"))),
                    new XElement("credTribDonContrEstEmpl", F(D(r, "credTribDonContrEstEmpl"))),
                    new XElement("credTribDonContrNOEstEmpl", F(D(r, "credTribDonContrNOEstEmpl"))),
                    new XElement("totCredTribDonContr",     F(D(r, "totCredTribDonContr"))),
                    new XElement("contrPag",            F(D(r, "contrPag"))),
                    new XElement("contrAsuOtrEmpl",     F(D(r, "contrAsuOtrEmpl"))),
                    new XElement("contrRetOtrEmpl",     F(D(r, "contrRetOtrEmpl"))),
                    new XElement("contrAsuEstEmpl",     F(D(r, "contrAsuEstEmpl"))),
                    new XElement("contrRetEstEmpl",     F(D(r, "contrRetEstEmpl")))
                );
                e.Add(emp);
            }
            return e;
        }

        /// <summary>
        /// Fixed two decimals with no thousands separator: 1234.5 gives "1234.50" and 0 gives
        /// "0.00".
        /// </summary>
        private static string F(double v)   { return v.ToString("0.00", Inv); }
        /// <summary>
        /// Plain invariant integer text, for example 12 gives "12".
        /// </summary>
        private static string I(int v)      { return v.ToString(Inv); }
        /// <summary>
        /// Null or DBNull becomes 0, so empty numeric columns export as 0.00; a column name missing
        /// from the table makes the DataRow indexer throw instead of defaulting.
        /// </summary>
        private static double D(DataRow r, string c)
        {
            object o = r[c];
            return o != null && o != DBNull.Value ? Convert.ToDouble(o) : 0;
        }
        /// <summary>
        /// Same null handling as D, but Convert.ToInt32 rounds a fractional value to the nearest
        /// even integer, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private static int IInt(DataRow r, string c)
        {
            object o = r[c];
            return o != null && o != DBNull.Value ? Convert.ToInt32(o) : 0;
        }
        /// <summary>
        /// Null or DBNull becomes an empty string and other values are trimmed, so padded text
        /// exports without surrounding spaces.
        /// </summary>
        private static string S(DataRow r, string c)
        {
            object o = r[c];
            return o != null && o != DBNull.Value ? o.ToString().Trim() : "";
        }
    }
}
