/*
 * Builds the monthly Form 103 withholding declaration for the current company: the form loads the
 * period and surcharge inputs, Calcular asks Entidades.Formulario103 for a table of boxes (columns
 * "concepto" and "valor") and binds it to the grid, and the two export handlers recalculate before
 * writing that table to an XML or JSON file. The field dtCasilleros is the state they share,
 * replaced on every calculation, so an export always reflects the inputs at the moment of
 * clicking. Both exports skip zero values and the concept "0", and add box 120 only for a
 * 13-character accountant RUC.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using DevExpress.XtraEditors;

namespace AplicacionContable.Impuestos
{
    /// <summary>
    /// Formulario 103 - Declaración Mensual de Retenciones en la Fuente del Impuesto a la Renta
    /// Genera XML y JSON listos para importar en el formulario electrónico del SRI.
    /// </summary>
    public partial class FrmFormulario103 : XtraForm
    {
        private DataTable dtCasilleros;

        public MenuMDI FormMenuPrincipal { get; internal set; }

        public FrmFormulario103()
        {
            InitializeComponent();
        }

        private void FrmFormulario103_Load(object sender, EventArgs e)
        {
            lblEmpresa.Text = "Empresa: " + VariablesGlobales.CodEmpresa.ToString() + " - " + VariablesGlobales.NombreEmpresa;

            cboMes.Properties.Items.Clear();
            for (int m = 1; m <= 12; m++)
                cboMes.Properties.Items.Add(m.ToString("00"));
            // Items are added in order "01" to "12", so index is month minus one; in March the
            // index is 2 and the combo shows "03".
            cboMes.SelectedIndex = DateTime.Now.Month - 1;

            spAnio.EditValue = DateTime.Now.Year;
            spPagoPrevio.EditValue = 0m;
            spInteresMora.EditValue = 0m;
            spMulta.EditValue = 0m;
        }

        /// <summary>
        /// Round-trips through a string in the current culture so spin edit values parse with the
        /// user's decimal separator; null or unparsable input yields 0 instead of throwing.
        /// </summary>
        private decimal ToDec(object v)
        {
            decimal r;
            if (!decimal.TryParse(Convert.ToString(v), NumberStyles.Any, CultureInfo.CurrentCulture, out r))
                return 0m;
            return r;
        }

        private bool LeerParametros(out int mes, out int anio, out decimal pagoPrevio, out decimal interesMora, out decimal multa)
        {
            // Outputs are zeroed first because C# requires every out parameter to be assigned,
            // even on the early false returns.
            mes = 0;
            anio = 0;
            pagoPrevio = 0m;
            interesMora = 0m;
            multa = 0m;

            if (cboMes.SelectedIndex < 0)
            {
                XtraMessageBox.Show("Seleccione el mes.", "Formulario 103");
                return false;
            }
            // Converts the zero-based index back to a month number 1 to 12.
            mes = cboMes.SelectedIndex + 1;
            // Rejects years below 2000, matching the spin edit's MinValue, and any value that is
            // not an integer.
            if (!int.TryParse(Convert.ToString(spAnio.EditValue), out anio) || anio < 2000)
            {
                XtraMessageBox.Show("Año inválido.", "Formulario 103");
                return false;
            }
            pagoPrevio = ToDec(spPagoPrevio.EditValue);
            interesMora = ToDec(spInteresMora.EditValue);
            multa = ToDec(spMulta.EditValue);
            return true;
        }

        /// <summary>
        /// Calcula todos los casilleros del Formulario 103 del mes/año seleccionados.
        /// Devuelve false si hubo un error de validación.
        /// </summary>
        private bool Calcular()
        {
            int mes, anio;
            decimal pagoPrevio, interesMora, multa;
            if (!LeerParametros(out mes, out anio, out pagoPrevio, out interesMora, out multa))
                return false;

            // Replaces the shared table on every call; the export handlers rely on this to write
            // freshly computed values.
            dtCasilleros = new Entidades.Formulario103().ObtenerCasilleros(VariablesGlobales.CodEmpresa, mes, anio, pagoPrevio, interesMora, multa);
            gridCasilleros.DataSource = dtCasilleros;
            return true;
        }

        private void btnCalcular_Click(object sender, EventArgs e)
        {
            if (!Calcular())
                return;

            // Calcular can succeed with an empty table, so this case only informs the user.
            if (dtCasilleros == null || dtCasilleros.Rows.Count == 0)
                XtraMessageBox.Show("Sin datos para el período seleccionado.", "Formulario 103");
        }

        private string RutaArchivo(string ext, int mes, int anio)
        {
            // Target is Documents\Formulario103\<code>_<name>\103_MMYYYY.ext; month 3 gives a name
            // starting "103_03" followed by the four-digit year.
            string carpetaBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Formulario103");
            string carpetaEmpresa = VariablesGlobales.CodEmpresa.ToString() + "_" + VariablesGlobales.NombreEmpresa;
            // The company name becomes a folder name, so characters invalid in file names are
            // removed first.
            foreach (char c in Path.GetInvalidFileNameChars())
                carpetaEmpresa = carpetaEmpresa.Replace(c.ToString(), "");
            string carpetaDestino = Path.Combine(carpetaBase, carpetaEmpresa);
            // CreateDirectory also creates the missing parent Formulario103 folder; an existing
            // file with the same name is overwritten by both writers.
            if (!Directory.Exists(carpetaDestino))
                Directory.CreateDirectory(carpetaDestino);
            return Path.Combine(carpetaDestino, "103_" + mes.ToString("00") + anio.ToString() + "." + ext);
        }

        private string FormatVal(decimal val)
        {
            // Invariant culture forces a dot separator and two decimals regardless of locale;
            // 1234.5 becomes "1234.50".
            return val.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private void btnXml_Click(object sender, EventArgs e)
        {
            int mes, anio;
            decimal pagoPrevio, interesMora, multa;
            // Parameters are read here for the file name; Calcular reads them again and validates
            // before anything is written.
            if (!LeerParametros(out mes, out anio, out pagoPrevio, out interesMora, out multa))
                return;
            if (!Calcular())
                return;
            if (dtCasilleros == null || dtCasilleros.Rows.Count == 0)
            {
                XtraMessageBox.Show("Sin datos para generar el archivo.", "Formulario 103");
                return;
            }

            string rucContador = (txtRucContador.Text ?? "").Trim();
            string ruta = RutaArchivo("xml", mes, anio);

            XmlWriterSettings xs = new XmlWriterSettings();
            xs.Indent = true;
            xs.IndentChars = "\t";
            // UTF-8 without a byte order mark.
            xs.Encoding = new UTF8Encoding(false);

            using (XmlWriter w = XmlWriter.Create(ruta, xs))
            {
                // Writes an XML declaration with standalone="yes".
                w.WriteStartDocument(true);
                w.WriteStartElement("detallesDeclaracion");

                // Todos los casilleros aplicables (distintos de cero)
                foreach (DataRow row in dtCasilleros.Rows)
                {
                    decimal valor = Convert.ToDecimal(row["valor"]);
                    // Zero boxes are left out, so only boxes with values appear as detalle
                    // elements.
                    if (valor == 0m)
                        continue;

                    string concepto = Convert.ToString(row["concepto"]);
                    if (concepto == "0")
                        continue;

                    w.WriteStartElement("detalle");
                    w.WriteAttributeString("concepto", concepto);
                    w.WriteString(FormatVal(valor));
                    w.WriteEndElement();
                }

                // Datos informativos del contador (casillero 120)
                if (rucContador.Length == 13)
                {
                    w.WriteStartElement("detalle");
                    w.WriteAttributeString("concepto", "120");
                    w.WriteString(rucContador);
                    w.WriteEndElement();
                }

                w.WriteEndElement();
                w.WriteEndDocument();
            }

            XtraMessageBox.Show("XML generado:" + Environment.NewLine + ruta, "Formulario 103");
        }

        private void btnJson_Click(object sender, EventArgs e)
        {
            int mes, anio;
            decimal pagoPrevio, interesMora, multa;
            if (!LeerParametros(out mes, out anio, out pagoPrevio, out interesMora, out multa))
                return;
            if (!Calcular())
                return;
            if (dtCasilleros == null || dtCasilleros.Rows.Count == 0)
            {
                XtraMessageBox.Show("Sin datos para generar el archivo.", "Formulario 103");
                return;
            }

            string rucContador = (txtRucContador.Text ?? "").Trim();
            string ruta = RutaArchivo("json", mes, anio);

            List<string> items = new List<string>();

            foreach (DataRow row in dtCasilleros.Rows)
            {
                decimal valor = Convert.ToDecimal(row["valor"]);
                if (valor == 0m)
                    continue;

                string concepto = Convert.ToString(row["concepto"]);
                if (concepto == "0")
                    continue;

                // Each box becomes a key with its value as a quoted string, in the table's row
                // order, matching the XML detalle entries.
                items.Add("    \"" + concepto + "\": \"" + FormatVal(valor) + "\"");
            }

            if (rucContador.Length == 13)
                items.Add("    \"120\": \"" + rucContador + "\"");

            StringBuilder sb = new StringBuilder();
            sb.Append("{" + Environment.NewLine);
            sb.Append("  \"detallesDeclaracion\": {" + Environment.NewLine);
            // Joining with comma and newline puts no trailing comma after the last item; with no
            // items the object is simply empty.
            sb.Append(string.Join("," + Environment.NewLine, items.ToArray()));
            sb.Append(Environment.NewLine + "  }" + Environment.NewLine + "}");

            // Same encoding as the XML export, without a byte order mark.
            File.WriteAllText(ruta, sb.ToString(), new UTF8Encoding(false));

            XtraMessageBox.Show("JSON generado:" + Environment.NewLine + ruta, "Formulario 103");
        }
    }
}
