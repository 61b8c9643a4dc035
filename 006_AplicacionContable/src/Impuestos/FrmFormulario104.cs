/*
 * Reads the period and tax-credit inputs, gets a table of box values from Entidades.Formulario104,
 * shows it in the grid, and can export it as XML or JSON. dtCasilleros is the state shared by
 * these steps: Calcular replaces it, and the export handlers read it. Both export handlers first
 * validate the inputs and recalculate, so each file matches what is on screen at that moment.
 * Files go to a folder for each company under the user's documents folder, one file per month and
 * year.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraEditors;

namespace AplicacionContable.Impuestos
{
    public partial class FrmFormulario104 : DevExpress.XtraEditors.XtraForm
    {
        public MenuMDI FormMenuPrincipal { get; internal set; }

        /// <summary>
        /// Holds the most recent result of Calcular and is replaced on every calculation. The
        /// export code reads its "concepto" and "valor" columns.
        /// </summary>
        private DataTable dtCasilleros;

        public FrmFormulario104()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the defaults. The month list holds "01" to "12", and SelectedIndex is Month - 1, so
        /// for March the index is 2. Credits and prior payment start at zero, and the checkbox
        /// starts checked.
        /// </summary>
        private void FrmFormulario104_Load(object sender, EventArgs e)
        {
            lblEmpresa.Text = "Empresa: " + VariablesGlobales.CodEmpresa.ToString() + " - " + VariablesGlobales.NombreEmpresa;

            cboMes.Properties.Items.Clear();
            for (int i = 1; i <= 12; i++)
            {
                cboMes.Properties.Items.Add(i.ToString("00"));
            }
            cboMes.SelectedIndex = DateTime.Now.Month - 1;
            spAnio.EditValue = DateTime.Now.Year;
            spCredAdq.EditValue = 0m;
            spCredRet.EditValue = 0m;
            spPagoPrevio.EditValue = 0m;
            chkVentas0ConCredito.Checked = true;
        }

        /// <summary>
        /// Converts any editor value through its string form using the current culture. Null gives
        /// an empty string, and that or any text that fails to parse yields 0 instead of throwing.
        /// </summary>
        private decimal ToDec(object v)
        {
            decimal d;
            if (!decimal.TryParse(Convert.ToString(v), NumberStyles.Any, CultureInfo.CurrentCulture, out d))
            {
                return 0;
            }
            return d;
        }

        private bool LeerParametros(out int mes, out int anio, out decimal cAdq, out decimal cRet, out decimal pp, out bool con0)
        {
            // Every out parameter has to be assigned before the early returns below. con0 is taken
            // from the checkbox before any validation.
            mes = 0; anio = 0; cAdq = 0; cRet = 0; pp = 0; con0 = chkVentas0ConCredito.Checked;
            if (cboMes.SelectedIndex < 0)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Seleccione el mes.", "Formulario 104");
                return false;
            }
            // The combo holds months in order, so index 0 becomes month 1 and index 11 becomes
            // month 12.
            mes = cboMes.SelectedIndex + 1;
            if (!int.TryParse(Convert.ToString(spAnio.EditValue), out anio) || anio < 2000)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Año inválido.", "Formulario 104");
                return false;
            }
            cAdq = ToDec(spCredAdq.EditValue);
            cRet = ToDec(spCredRet.EditValue);
            pp = ToDec(spPagoPrevio.EditValue);
            return true;
        }

        /// <summary>
        /// Returns false only when the inputs fail validation. An empty table still returns true,
        /// so callers must check the row count themselves. The grid is rebound to the new table.
        /// </summary>
        private bool Calcular()
        {
            int mes, anio;
            decimal cAdq, cRet, pp;
            bool con0;
            if (!LeerParametros(out mes, out anio, out cAdq, out cRet, out pp, out con0))
            {
                return false;
            }
            dtCasilleros = new Entidades.Formulario104().ObtenerCasilleros(VariablesGlobales.CodEmpresa, mes, anio, cAdq, cRet, pp, con0);
            gridCasilleros.DataSource = dtCasilleros;
            return true;
        }

        private void btnCalcular_Click(object sender, EventArgs e)
        {
            if (!Calcular()) return;
            if (dtCasilleros == null || dtCasilleros.Rows.Count == 0)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Sin datos para el período seleccionado.", "Formulario 104");
            }
        }

        /// <summary>
        /// Builds the path
        /// Documents\Formulario104\&lt;code&gt;_&lt;name&gt;\104_&lt;MM&gt;&lt;year&gt;.&lt;ext&gt;
        /// and creates the company folder if it is missing. For example, mes 7 gives "104_07"
        /// followed by the year. Characters that are invalid in file names are removed from the
        /// company part so the folder name can be created.
        /// </summary>
        private string RutaArchivo(string ext, int mes, int anio)
        {
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string dir = Path.Combine(docs, "Formulario104");
            string nombreEmp = VariablesGlobales.CodEmpresa + "_" + VariablesGlobales.NombreEmpresa;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                nombreEmp = nombreEmp.Replace(c.ToString(), "");
            }
            string dirEmp = Path.Combine(dir, nombreEmp);
            if (!Directory.Exists(dirEmp))
            {
                Directory.CreateDirectory(dirEmp);
            }
            return Path.Combine(dirEmp, "104_" + mes.ToString("00") + anio.ToString() + "." + ext);
        }

        /// <summary>
        /// Uses invariant culture so the decimal separator is always a dot. Concept "2110" gets
        /// four decimals (12.5 becomes "12.5000") and every other concept gets two ("12.50").
        /// </summary>
        private string FormatVal(string concepto, decimal val)
        {
            if (concepto == "2110")
            {
                return val.ToString("0.0000", CultureInfo.InvariantCulture);
            }
            return val.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private void btnXml_Click(object sender, EventArgs e)
        {
            int mes, anio;
            decimal cAdq, cRet, pp;
            bool con0;
            // The inputs are read again here because mes and anio are needed locally to name the
            // file. Calcular reads them separately.
            if (!LeerParametros(out mes, out anio, out cAdq, out cRet, out pp, out con0)) return;
            if (!Calcular()) return;
            if (dtCasilleros == null || dtCasilleros.Rows.Count == 0)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Sin datos para generar el archivo.", "Formulario 104");
                return;
            }

            // The accountant RUC is exported only when it is exactly 13 characters after trimming.
            string rucContador = (txtRucContador.Text ?? "").Trim();
            string ruta = RutaArchivo("xml", mes, anio);

            XmlWriterSettings st = new XmlWriterSettings();
            st.Indent = true;
            st.IndentChars = "\t";
            // Passing false to the UTF8Encoding constructor writes the file without a byte order
            // mark.
            st.Encoding = new UTF8Encoding(false);

            // Creating the writer on an existing path overwrites any earlier export for the same
            // company and period.
            using (XmlWriter w = XmlWriter.Create(ruta, st))
            {
                w.WriteStartDocument(true);
                w.WriteStartElement("detalleDeclaracion");
                foreach (DataRow r in dtCasilleros.Rows)
                {
                    decimal val = Convert.ToDecimal(r["valor"]);
                    // Boxes with a zero value are left out, so the file lists only nonzero values.
                    if (val == 0) continue;
                    string concepto = Convert.ToString(r["concepto"]);
                    w.WriteStartElement("detalle");
                    w.WriteAttributeString("concepto", concepto);
                    w.WriteString(FormatVal(concepto, val));
                    w.WriteEndElement();
                }
                // Concept 2810 is written after all the calculated boxes and carries the RUC text
                // instead of an amount.
                if (rucContador.Length == 13)
                {
                    w.WriteStartElement("detalle");
                    w.WriteAttributeString("concepto", "2810");
                    w.WriteString(rucContador);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            DevExpress.XtraEditors.XtraMessageBox.Show("XML generado:" + Environment.NewLine + ruta, "Formulario 104");
        }

        private void btnJson_Click(object sender, EventArgs e)
        {
            int mes, anio;
            decimal cAdq, cRet, pp;
            bool con0;
            if (!LeerParametros(out mes, out anio, out cAdq, out cRet, out pp, out con0)) return;
            if (!Calcular()) return;
            if (dtCasilleros == null || dtCasilleros.Rows.Count == 0)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Sin datos para generar el archivo.", "Formulario 104");
                return;
            }

            string rucContador = (txtRucContador.Text ?? "").Trim();
            string ruta = RutaArchivo("json", mes, anio);

            // The JSON is assembled as text. Every value, amounts included, is written as a JSON
            // string rather than a number, with the same zero skipping and 2810 rule as the XML
            // export.
            System.Collections.Generic.List<string> partes = new System.Collections.Generic.List<string>();
            foreach (DataRow r in dtCasilleros.Rows)
            {
                decimal val = Convert.ToDecimal(r["valor"]);
                if (val == 0) continue;
                string concepto = Convert.ToString(r["concepto"]);
                partes.Add("    \"" + concepto + "\": \"" + FormatVal(concepto, val) + "\"");
            }
            if (rucContador.Length == 13)
            {
                partes.Add("    \"2810\": \"" + rucContador + "\"");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("{" + Environment.NewLine);
            sb.Append("  \"detallesDeclaracion\": {" + Environment.NewLine);
            // Joining with a comma between entries leaves no trailing comma. With no entries, the
            // object body is just an empty line, which is still valid JSON.
            sb.Append(string.Join("," + Environment.NewLine, partes.ToArray()));
            sb.Append(Environment.NewLine + "  }" + Environment.NewLine + "}");

            // WriteAllText replaces any existing file for the period and writes it as UTF-8
            // without a byte order mark.
            File.WriteAllText(ruta, sb.ToString(), new UTF8Encoding(false));
            DevExpress.XtraEditors.XtraMessageBox.Show("JSON generado:" + Environment.NewLine + ruta, "Formulario 104");
        }
    }
}
