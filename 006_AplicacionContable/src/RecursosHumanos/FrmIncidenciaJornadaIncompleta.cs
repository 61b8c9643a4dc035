/*
 * A modal dialog built entirely in code records an employee's incomplete attendance for a given
 * date and confirmed shift: a classification code, worked and unworked minutes, and a reason or
 * supporting note. The caller shows it, checks for DialogResult.OK, and then reads the four public
 * properties. Those properties read the editors directly, so they return whatever the controls
 * hold at that moment. Confirm closes the dialog only after validation passes, while Cancel or
 * Escape closes it with DialogResult.Cancel and no checks.
 */
using DevExpress.XtraEditors;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AplicacionContable.RecursosHumanos
{
    /// <summary>
    /// Captura explícita para conservar una marcación incompleta. No genera
    /// automáticamente horas extraordinarias ni descuentos.
    /// </summary>
    internal sealed class FrmIncidenciaJornadaIncompleta : XtraForm
    {
        public string TipoIncidencia => Convert.ToString(cboTipo.EditValue);
        public int MinutosTrabajados => Convert.ToInt32(spnTrabajados.EditValue);
        public int MinutosNoTrabajados => Convert.ToInt32(spnNoTrabajados.EditValue);
        /// <summary>
        /// Convert.ToString turns a null EditValue into an empty string, so Trim is safe on an
        /// untouched memo, and a reason made only of spaces comes back empty.
        /// </summary>
        public string Motivo => Convert.ToString(txtMotivo.EditValue).Trim();

        private readonly ComboBoxEdit cboTipo = new ComboBoxEdit();
        private readonly SpinEdit spnTrabajados = new SpinEdit();
        private readonly SpinEdit spnNoTrabajados = new SpinEdit();
        private readonly MemoEdit txtMotivo = new MemoEdit();

        public FrmIncidenciaJornadaIncompleta(string empleado, string fecha, string turno)
        {
            Text = "Confirmar asistencia incompleta";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(560, 330);

            var lblContexto = new LabelControl
            {
                Text = "Empleado: " + empleado + "\r\nFecha: " + fecha +
                       "   Turno confirmado: " + turno + "\r\n" +
                       "Se conservará la asistencia. No genera horas extras ni descuentos automáticos.",
                Location = new Point(18, 15),
                AutoSizeMode = LabelAutoSizeMode.Vertical,
                Width = 520
            };
            Controls.Add(lblContexto);

            AgregarEtiqueta("Clasificación:", 82);
            cboTipo.Location = new Point(175, 78);
            cboTipo.Size = new Size(350, 22);
            // With the text editor disabled, the user can only pick one of the listed codes, and
            // SelectedIndex 0 makes SALIDA_OMITIDA the default value of TipoIncidencia.
            cboTipo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cboTipo.Properties.Items.AddRange(new object[]
            {
                "SALIDA_OMITIDA", "PERMISO_AUTORIZADO", "FALTA_JUSTIFICADA",
                "FALTA_INJUSTIFICADA", "ENFERMEDAD", "CALAMIDAD_DOMESTICA",
                "FUERZA_MAYOR", "OTRO"
            });
            cboTipo.SelectedIndex = 0;
            Controls.Add(cboTipo);

            AgregarEtiqueta("Minutos trabajados:", 116);
            ConfigurarMinutos(spnTrabajados, 175, 112);
            Controls.Add(spnTrabajados);

            AgregarEtiqueta("Minutos no trabajados:", 150);
            ConfigurarMinutos(spnNoTrabajados, 175, 146);
            Controls.Add(spnNoTrabajados);

            AgregarEtiqueta("Motivo / respaldo:", 184);
            txtMotivo.Location = new Point(175, 180);
            txtMotivo.Size = new Size(350, 75);
            Controls.Add(txtMotivo);

            var btnAceptar = new SimpleButton { Text = "Confirmar", Location = new Point(339, 278) };
            btnAceptar.Click += Aceptar_Click;
            Controls.Add(btnAceptar);

            // Because this button carries DialogResult.Cancel and is also the CancelButton,
            // clicking it or pressing Escape closes the dialog without running Aceptar_Click.
            var btnCancelar = new SimpleButton { Text = "Cancelar", Location = new Point(440, 278), DialogResult = DialogResult.Cancel };
            Controls.Add(btnCancelar);
            CancelButton = btnCancelar;
        }

        private void AgregarEtiqueta(string texto, int y)
        {
            Controls.Add(new LabelControl { Text = texto, Location = new Point(18, y) });
        }

        private static void ConfigurarMinutos(SpinEdit control, int x, int y)
        {
            control.Location = new Point(x, y);
            control.Size = new Size(120, 22);
            // Whole minutes only, from 0 up to 1440 (24 × 60, one full day), so Convert.ToInt32 in
            // the properties always receives an integral value within that range.
            control.Properties.IsFloatValue = false;
            control.Properties.MinValue = 0;
            control.Properties.MaxValue = 1440;
        }

        private void Aceptar_Click(object sender, EventArgs e)
        {
            // The reason is checked first and then the worked minutes, and each failure focuses
            // its own editor and leaves the dialog open. For example, a reason of "   " with 240
            // minutes stops at the first check.
            if (string.IsNullOrWhiteSpace(Motivo))
            {
                XtraMessageBox.Show("Indique el motivo o respaldo de la incidencia.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtMotivo.Focus();
                return;
            }
            // Zero worked minutes is rejected here, while zero unworked minutes is accepted.
            if (MinutosTrabajados <= 0)
            {
                XtraMessageBox.Show("Indique los minutos efectivamente trabajados. La marcación por sí sola no permite calcularlos.",
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                spnTrabajados.Focus();
                return;
            }
            // Setting DialogResult on a modal form closes it, which is why only a Confirm that
            // passes both checks returns OK.
            DialogResult = DialogResult.OK;
        }
    }
}
