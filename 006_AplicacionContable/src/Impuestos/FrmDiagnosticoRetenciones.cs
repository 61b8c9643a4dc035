/*
 * Builds a WinForms screen that reconciles a company's tax withholdings against invoice balances.
 * On load, and whenever the user asks, it calls Documcc.DiagnosticarSaldosRetenciones for the
 * chosen company code and binds the returned tables to a summary label and three read-only grids.
 * Users can fix one focused crossed withholding or all of them through other Documcc calls, and
 * each fix is followed by a fresh diagnosis so the grids show the new state. Row colouring is done
 * by RowStyle handlers that read cell values of each bound row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;

namespace AplicacionContable.Impuestos
{
    /// <summary>
    /// Diagnóstico y corrección del saldo/documcc y de retenciones mal asignadas.
    /// </summary>
    public class FrmDiagnosticoRetenciones : XtraForm
    {
        public FrmDiagnosticoRetenciones()
        {
            InitializeComponent();
        }

        private void FrmDiagnosticoRetenciones_Load(object sender, EventArgs e)
        {
            // The RowStyle handlers are attached here rather than in InitializeComponent, so row
            // colouring starts once the form loads.
            gridViewCruces.RowStyle += gridViewCruces_RowStyle;
            gridViewSoloXml.RowStyle += gridViewSoloXml_RowStyle;

            // Prefills the session company so the first Diagnosticar call, which runs right after,
            // has a code to read.
            txtCodEmpresa.Text = VariablesGlobales.CodEmpresa.ToString();
            Diagnosticar();
        }

        /// <summary>
        /// Colorea las filas según el tipo de cruce y según si la factura correcta
        /// se confirmó con el XML.
        /// </summary>
        private void gridViewCruces_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Any exception while reading cells is swallowed, so that row keeps its default look
            // and the grid keeps painting.
            try
            {
                GridView view = sender as GridView;
                // Negative row handles are grid-internal rows, such as group rows or the auto
                // filter row, which have no data to read.
                if (view == null || e.RowHandle < 0) { return; }

                // Convert.ToString turns DBNull into an empty string, so rows with null values
                // fall through to the last branch.
                string tipo = Convert.ToString(view.GetRowCellValue(e.RowHandle, "tipo"));
                string estado = Convert.ToString(view.GetRowCellValue(e.RowHandle, "origen_factura_correcta"));

                // The combined check must come before the plain CRUZADA branch, or XML-confirmed
                // crossings would get the weaker style.
                if (tipo == "CRUZADA" && estado == "XML")
                {
                    e.Appearance.BackColor = Color.FromArgb(0xFF, 0xC7, 0xCE);
                    e.Appearance.ForeColor = Color.FromArgb(0x9C, 0x00, 0x06);
                }
                else if (tipo == "CRUZADA")
                {
                    e.Appearance.BackColor = Color.FromArgb(0xFF, 0xEB, 0x9C);
                    e.Appearance.ForeColor = Color.FromArgb(0x9C, 0x65, 0x00);
                }
                else
                {
                    // Any other tipo value, including an empty one, gets this neutral style.
                    e.Appearance.BackColor = Color.FromArgb(0xD9, 0xD9, 0xD9);
                    e.Appearance.ForeColor = Color.FromArgb(0x5A, 0x5A, 0x5A);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Resalta las retenciones SOLO en ArticuloProv4 cuya factura no existe.
        /// </summary>
        private void gridViewSoloXml_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                GridView view = sender as GridView;
                if (view == null || e.RowHandle < 0) { return; }

                // Only the exact text "NO" is highlighted; every other value keeps the grid's
                // default appearance.
                string existe = Convert.ToString(view.GetRowCellValue(e.RowHandle, "factura_existe"));
                if (existe == "NO")
                {
                    e.Appearance.BackColor = Color.FromArgb(0xFF, 0xDD, 0xB3);
                    e.Appearance.ForeColor = Color.FromArgb(0x8C, 0x46, 0x00);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Devuelve el codigo de empresa escrito en el campo; si no es valido, usa el de la seccion
        /// actual.
        /// </summary>
        private int ObtenerCodEmpresa()
        {
            int codEmpresa;
            // For example, " 12 " gives 12, while "abc", "0" or "-3" fall back to the session
            // company.
            if (!int.TryParse((txtCodEmpresa.Text ?? "").Trim(), out codEmpresa) || codEmpresa <= 0)
            {
                codEmpresa = VariablesGlobales.CodEmpresa;
            }
            return codEmpresa;
        }

        /// <summary>
        /// Ejecuta el diagnostico y llena las tres grillas: retenciones cruzadas, facturas con
        /// saldo incorrecto y retenciones que solo existen en el XML.
        /// </summary>
        private void Diagnosticar()
        {
            try
            {
                // The result is read by position: table 0 is the summary, 1 the crossed
                // withholdings, 2 the wrong balances and an optional 3 the XML-only withholdings.
                DataSet resultado = new Documcc().DiagnosticarSaldosRetenciones(ObtenerCodEmpresa());

                // With fewer than three tables all grids are unbound, so stale rows from an
                // earlier diagnosis are not left on screen.
                if (resultado == null || resultado.Tables.Count < 3)
                {
                    lblResumen.Text = "Sin datos.";
                    gridControlCruces.DataSource = null;
                    gridControlSaldos.DataSource = null;
                    gridControlSoloXml.DataSource = null;
                    return;
                }

                // If the summary table is empty, lblResumen keeps whatever text it already had.
                if (resultado.Tables[0].Rows.Count > 0)
                {
                    DataRow resumen = resultado.Tables[0].Rows[0];
                    // The two optional columns default to "0", whereas retenciones_mal_asignadas
                    // and facturas_saldo_incorrecto are indexed directly and throw if absent,
                    // which the catch below reports.
                    string confirmadas = resumen.Table.Columns.Contains("confirmadas_con_xml")
                        ? resumen["confirmadas_con_xml"].ToString()
                        : "0";
                    string soloXml = resumen.Table.Columns.Contains("retenciones_solo_en_xml")
                        ? resumen["retenciones_solo_en_xml"].ToString()
                        : "0";
                    lblResumen.Text = "Mal asignadas: " + resumen["retenciones_mal_asignadas"].ToString()
                        + " (confirmadas por XML: " + confirmadas + ")"
                        + "     |  Saldo incorrecto: " + resumen["facturas_saldo_incorrecto"].ToString()
                        + "     |  Solo en ArticuloProv4: " + soloXml;
                }

                gridControlCruces.DataSource = resultado.Tables[1];
                gridControlSaldos.DataSource = resultado.Tables[2];
                // A DataSet with exactly three tables leaves the XML-only grid empty instead of
                // failing.
                gridControlSoloXml.DataSource = resultado.Tables.Count > 3 ? resultado.Tables[3] : null;
                // Fitting runs after binding because ColumnAutoWidth is off and column widths must
                // follow the new data.
                gridViewCruces.BestFitColumns();
                gridViewSaldos.BestFitColumns();
                gridViewSoloXml.BestFitColumns();
            }
            catch (Exception e)
            {
                // On error the grids keep their previous data sources; only the message is shown.
                XtraMessageBox.Show("Aviso. " + e.Message, "Sistema Bradaren",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnDiagnosticar_Click(object sender, EventArgs e)
        {
            Diagnosticar();
        }

        /// <summary>
        /// Corrige la retención seleccionada de la grilla de cruces usando la factura del XML.
        /// </summary>
        private void btnCorregir_Click(object sender, EventArgs e)
        {
            try
            {
                // The focused row is accepted either as a DataRowView or as a DataRow; anything
                // else leaves drCruce null.
                object fila = gridViewCruces.GetFocusedDataRow();
                DataRowView rowView = fila as DataRowView;
                DataRow drCruce = rowView != null ? rowView.Row : fila as DataRow;

                if (drCruce == null)
                {
                    XtraMessageBox.Show("Seleccione una retención de la lista de arriba.",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // A DBNull target invoice means the row cannot be reassigned automatically, so it
                // stops before asking for confirmation.
                if (drCruce["codfac_correcta"] == DBNull.Value)
                {
                    XtraMessageBox.Show("Esta retención no tiene una factura válida del XML (número 0 o factura inexistente).\n\nNo se puede reclasificar automáticamente; revísela o anúlela a mano.",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int codEmpresa = ObtenerCodEmpresa();
                // codRetencion must be convertible to int, otherwise the catch block shows the
                // conversion error.
                int codRetencion = Convert.ToInt32(drCruce["codRetencion"]);
                string destinoCorrecto = drCruce["factura_correcta"].ToString();
                string cayoDonde = drCruce["factura_donde_cayo"].ToString();

                // Button2 makes No the default, so pressing Enter does not run the correction.
                if (XtraMessageBox.Show(this,
                        "Retención " + codRetencion + "\n\n" +
                        "Se reclasificará de la factura:\n     " + cayoDonde + "\n" +
                        "a la factura correcta (del XML):\n     " + destinoCorrecto + "\n\n" +
                        "y se corregirá el saldo de ambas facturas.\n\n" +
                        "¿Confirma la corrección?",
                        "Sistema Bradaren - Reclasificar retención",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                // The result message comes from the first row's mensaje column when present;
                // otherwise a generic text is shown.
                DataTable respuesta = new Documcc().CorregirRetencionCruzada(codEmpresa, codRetencion, false);
                string mensaje = "Corrección ejecutada.";
                if (respuesta != null && respuesta.Rows.Count > 0 && respuesta.Columns.Contains("mensaje"))
                {
                    mensaje = respuesta.Rows[0]["mensaje"].ToString();
                }

                XtraMessageBox.Show(mensaje, "Sistema Bradaren",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Re-diagnosing refreshes all three grids and the summary after the correction.
                Diagnosticar();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Aviso. " + ex.Message, "Sistema Bradaren",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Corrige automaticamente TODAS las retenciones cruzadas detectadas en la empresa.
        /// </summary>
        private void btnCorregirTodas_Click(object sender, EventArgs e)
        {
            try
            {
                int codEmpresa = ObtenerCodEmpresa();

                // This call with true happens before the user confirms, and only its
                // total_detectadas value is read.
                DataSet resumen = new Documcc().CorregirTodasRetencionesCruzadas(codEmpresa, true);
                DataRow drResumen = FilaConColumna(resumen, "total_detectadas");
                int detectadas = drResumen != null ? Convert.ToInt32(drResumen["total_detectadas"]) : 0;

                // Zero also covers a null DataSet or one without any row carrying
                // total_detectadas.
                if (detectadas == 0)
                {
                    XtraMessageBox.Show("No hay retenciones cruzadas corregibles automáticamente.\n\n(Las de tipo NÚMERO CERO o SIN FACTURA DESTINO se revisan a mano.)",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (XtraMessageBox.Show(this,
                        "Se corregirán automáticamente " + detectadas + " retención(es) cruzada(s).\n\n" +
                        "Cada una se reasignará a la factura de su XML y se recalcularán los saldos de las facturas afectadas.\n\n" +
                        "¿Confirma la corrección masiva?",
                        "Sistema Bradaren - Corregir todas",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                // The call with false runs only after confirmation, and its counts are the ones
                // reported to the user.
                DataSet resultado = new Documcc().CorregirTodasRetencionesCruzadas(codEmpresa, false);
                DataRow drFinal = FilaConColumna(resultado, "total_detectadas");

                string mensaje = "Proceso terminado.";
                if (drFinal != null)
                {
                    // corregidas and con_error are read from the same row that has
                    // total_detectadas, so all three must sit in one table.
                    mensaje = "Detectadas: " + drFinal["total_detectadas"].ToString()
                        + "\nCorregidas: " + drFinal["corregidas"].ToString()
                        + "\nCon error: " + drFinal["con_error"].ToString();
                }

                XtraMessageBox.Show(mensaje, "Sistema Bradaren",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                Diagnosticar();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Aviso. " + ex.Message, "Sistema Bradaren",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Busca, dentro de varias tablas, la primera fila que tenga la columna indicada
        /// (útil para el resumen del procedimiento masivo).
        /// </summary>
        private DataRow FilaConColumna(DataSet ds, string columna)
        {
            // A null DataSet yields null, which callers treat as a count of zero or a generic
            // message.
            if (ds == null) { return null; }
            foreach (DataTable dt in ds.Tables)
            {
                // Tables are scanned in order; a table with the column but no rows is skipped, so
                // with tables [A(empty, has column), B(one row, has column)] the first row of B is
                // returned.
                if (dt.Columns.Contains(columna) && dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
            }
            return null;
        }

        // Designer
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose, not from the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl labelControlEmpresa;
        private DevExpress.XtraEditors.TextEdit txtCodEmpresa;
        private DevExpress.XtraEditors.SimpleButton btnDiagnosticar;
        private DevExpress.XtraEditors.SimpleButton btnCorregir;
        private DevExpress.XtraEditors.SimpleButton btnCorregirTodas;
        private DevExpress.XtraEditors.LabelControl lblResumen;
        private DevExpress.XtraEditors.LabelControl labelCruces;
        private DevExpress.XtraGrid.GridControl gridControlCruces;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewCruces;
        private DevExpress.XtraEditors.LabelControl labelSaldos;
        private DevExpress.XtraGrid.GridControl gridControlSaldos;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewSaldos;
        private DevExpress.XtraEditors.LabelControl labelSoloXml;
        private DevExpress.XtraGrid.GridControl gridControlSoloXml;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewSoloXml;

        /// <summary>
        /// The BeginInit/EndInit pairs and SuspendLayout/ResumeLayout bracket all property setting
        /// so the grids and editor apply their settings once; anchoring lets the correction button
        /// follow the right edge and the XML-only grid stretch with the window.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlEmpresa = new DevExpress.XtraEditors.LabelControl();
            this.txtCodEmpresa = new DevExpress.XtraEditors.TextEdit();
            this.btnDiagnosticar = new DevExpress.XtraEditors.SimpleButton();
            this.btnCorregir = new DevExpress.XtraEditors.SimpleButton();
            this.btnCorregirTodas = new DevExpress.XtraEditors.SimpleButton();
            this.lblResumen = new DevExpress.XtraEditors.LabelControl();
            this.labelCruces = new DevExpress.XtraEditors.LabelControl();
            this.gridControlCruces = new DevExpress.XtraGrid.GridControl();
            this.gridViewCruces = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.labelSaldos = new DevExpress.XtraEditors.LabelControl();
            this.gridControlSaldos = new DevExpress.XtraGrid.GridControl();
            this.gridViewSaldos = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.labelSoloXml = new DevExpress.XtraEditors.LabelControl();
            this.gridControlSoloXml = new DevExpress.XtraGrid.GridControl();
            this.gridViewSoloXml = new DevExpress.XtraGrid.Views.Grid.GridView();

            ((System.ComponentModel.ISupportInitialize)(this.txtCodEmpresa.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlCruces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCruces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlSaldos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewSaldos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlSoloXml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewSoloXml)).BeginInit();
            this.SuspendLayout();

            // labelControlEmpresa
            this.labelControlEmpresa.Location = new System.Drawing.Point(12, 16);
            this.labelControlEmpresa.Name = "labelControlEmpresa";
            this.labelControlEmpresa.Size = new System.Drawing.Size(45, 13);
            this.labelControlEmpresa.TabIndex = 0;
            this.labelControlEmpresa.Text = "Empresa:";

            // txtCodEmpresa
            this.txtCodEmpresa.Location = new System.Drawing.Point(63, 13);
            this.txtCodEmpresa.Name = "txtCodEmpresa";
            this.txtCodEmpresa.Size = new System.Drawing.Size(80, 20);
            this.txtCodEmpresa.TabIndex = 1;

            // btnDiagnosticar
            this.btnDiagnosticar.Location = new System.Drawing.Point(153, 11);
            this.btnDiagnosticar.Name = "btnDiagnosticar";
            this.btnDiagnosticar.Size = new System.Drawing.Size(110, 24);
            this.btnDiagnosticar.TabIndex = 2;
            this.btnDiagnosticar.Text = "Diagnosticar";
            this.btnDiagnosticar.Click += new System.EventHandler(this.btnDiagnosticar_Click);

            // btnCorregir
            this.btnCorregir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCorregir.Location = new System.Drawing.Point(636, 11);
            this.btnCorregir.Name = "btnCorregir";
            this.btnCorregir.Size = new System.Drawing.Size(340, 24);
            this.btnCorregir.TabIndex = 3;
            this.btnCorregir.Text = "Reclasificar retención y corregir saldo";
            this.btnCorregir.Click += new System.EventHandler(this.btnCorregir_Click);

            // btnCorregirTodas
            this.btnCorregirTodas.Location = new System.Drawing.Point(300, 11);
            this.btnCorregirTodas.Name = "btnCorregirTodas";
            this.btnCorregirTodas.Size = new System.Drawing.Size(260, 24);
            this.btnCorregirTodas.TabIndex = 11;
            this.btnCorregirTodas.Text = "Corregir TODAS las cruzadas";
            this.btnCorregirTodas.Click += new System.EventHandler(this.btnCorregirTodas_Click);

            // lblResumen
            this.lblResumen.Location = new System.Drawing.Point(12, 44);
            this.lblResumen.Name = "lblResumen";
            this.lblResumen.Size = new System.Drawing.Size(0, 13);
            this.lblResumen.TabIndex = 4;

            // labelCruces
            this.labelCruces.Location = new System.Drawing.Point(12, 68);
            this.labelCruces.Name = "labelCruces";
            this.labelCruces.Size = new System.Drawing.Size(376, 13);
            this.labelCruces.TabIndex = 5;
            this.labelCruces.Text = "Retenciones mal asignadas (seleccione una y presione Reclasificar):";

            // gridControlCruces
            this.gridControlCruces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridControlCruces.Location = new System.Drawing.Point(12, 86);
            this.gridControlCruces.MainView = this.gridViewCruces;
            this.gridControlCruces.Name = "gridControlCruces";
            this.gridControlCruces.Size = new System.Drawing.Size(964, 260);
            this.gridControlCruces.TabIndex = 6;
            this.gridControlCruces.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewCruces });

            this.gridViewCruces.GridControl = this.gridControlCruces;
            this.gridViewCruces.Name = "gridViewCruces";
            this.gridViewCruces.OptionsBehavior.Editable = false;
            this.gridViewCruces.OptionsView.ColumnAutoWidth = false;
            this.gridViewCruces.OptionsView.ShowAutoFilterRow = true;
            this.gridViewCruces.OptionsView.ShowGroupPanel = false;

            // labelSaldos
            this.labelSaldos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.labelSaldos.Location = new System.Drawing.Point(12, 352);
            this.labelSaldos.Name = "labelSaldos";
            this.labelSaldos.Size = new System.Drawing.Size(228, 13);
            this.labelSaldos.TabIndex = 7;
            this.labelSaldos.Text = "Facturas con saldo incorrecto (para reconstruir):";

            // gridControlSaldos
            this.gridControlSaldos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridControlSaldos.Location = new System.Drawing.Point(12, 372);
            this.gridControlSaldos.MainView = this.gridViewSaldos;
            this.gridControlSaldos.Name = "gridControlSaldos";
            this.gridControlSaldos.Size = new System.Drawing.Size(964, 175);
            this.gridControlSaldos.TabIndex = 8;
            this.gridControlSaldos.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewSaldos });

            this.gridViewSaldos.GridControl = this.gridControlSaldos;
            this.gridViewSaldos.Name = "gridViewSaldos";
            this.gridViewSaldos.OptionsBehavior.Editable = false;
            this.gridViewSaldos.OptionsView.ColumnAutoWidth = false;
            this.gridViewSaldos.OptionsView.ShowAutoFilterRow = true;
            this.gridViewSaldos.OptionsView.ShowGroupPanel = false;

            // labelSoloXml
            this.labelSoloXml.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelSoloXml.Location = new System.Drawing.Point(12, 553);
            this.labelSoloXml.Name = "labelSoloXml";
            this.labelSoloXml.Size = new System.Drawing.Size(320, 13);
            this.labelSoloXml.TabIndex = 9;
            this.labelSoloXml.Text = "Retenciones SOLO en ArticuloProv4 (XML cargado, sin registrar):";

            // gridControlSoloXml
            this.gridControlSoloXml.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridControlSoloXml.Location = new System.Drawing.Point(12, 571);
            this.gridControlSoloXml.MainView = this.gridViewSoloXml;
            this.gridControlSoloXml.Name = "gridControlSoloXml";
            this.gridControlSoloXml.Size = new System.Drawing.Size(964, 190);
            this.gridControlSoloXml.TabIndex = 10;
            this.gridControlSoloXml.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewSoloXml });

            this.gridViewSoloXml.GridControl = this.gridControlSoloXml;
            this.gridViewSoloXml.Name = "gridViewSoloXml";
            this.gridViewSoloXml.OptionsBehavior.Editable = false;
            this.gridViewSoloXml.OptionsView.ColumnAutoWidth = false;
            this.gridViewSoloXml.OptionsView.ShowAutoFilterRow = true;
            this.gridViewSoloXml.OptionsView.ShowGroupPanel = false;

            // FrmDiagnosticoRetenciones
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(988, 788);
            this.Controls.Add(this.gridControlSoloXml);
            this.Controls.Add(this.labelSoloXml);
            this.Controls.Add(this.gridControlSaldos);
            this.Controls.Add(this.labelSaldos);
            this.Controls.Add(this.gridControlCruces);
            this.Controls.Add(this.labelCruces);
            this.Controls.Add(this.lblResumen);
            this.Controls.Add(this.btnCorregirTodas);
            this.Controls.Add(this.btnCorregir);
            this.Controls.Add(this.btnDiagnosticar);
            this.Controls.Add(this.txtCodEmpresa);
            this.Controls.Add(this.labelControlEmpresa);
            this.MinimumSize = new System.Drawing.Size(700, 400);
            this.Name = "FrmDiagnosticoRetenciones";
            this.Text = "Diagnóstico y corrección de retenciones / saldos";
            this.Load += new System.EventHandler(this.FrmDiagnosticoRetenciones_Load);

            ((System.ComponentModel.ISupportInitialize)(this.txtCodEmpresa.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlCruces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCruces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlSaldos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewSaldos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlSoloXml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewSoloXml)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
