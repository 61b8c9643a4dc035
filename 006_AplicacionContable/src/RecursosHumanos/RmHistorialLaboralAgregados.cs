/*
 * Extends the labor-history window with a rehire evaluation and a launcher for a second window
 * that manages an employee's contracts. The evaluation asks RhReingreso for a one-row verdict plus
 * a certificate number and shows them in a Yes/No box. Reingresar in the other part uses that
 * answer as a gate, while the standalone button only displays it. FrmEmpleadoContrato loads
 * contract types on Load and, for each employee code, that employee's labor relations and
 * contracts. Saving, renewing, ending or annulling a contract each calls RhEmpleadoContrato and
 * then reloads, so the grid shows the stored state; every handler reports exceptions as warning
 * boxes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;

namespace AplicacionContable.RecursosHumanos
{
public partial class FrmHistorialLaboral
{
    /// <summary>
    /// Null until MontarBotones runs; a non-null value marks the buttons as already placed.
    /// </summary>
    private SimpleButton _btnEvaluarReingreso;
    private SimpleButton _btnContratosHL;
    private readonly RhReingreso _entReingresoHL = new RhReingreso();

    /// <summary>
    /// Chains to the main constructor, which already calls MontarBotones, so passing true adds
    /// nothing a second time.
    /// </summary>
    public FrmHistorialLaboral(bool inyectarBotones) : this()
    {
        if (inyectarBotones) MontarBotones();
    }

    private void MontarBotones()
    {
        // Guards against placing the buttons twice, for example when both constructors call this
        // method.
        if (_btnEvaluarReingreso != null) return;
        try
        {
            // The buttons start at x 620 and 760, to the right of the rehire button, which ends at
            // 610 in the top bar.
            _btnEvaluarReingreso = new SimpleButton { Text = "Evaluar reingreso", Location = new System.Drawing.Point(620, 10), Width = 130 };
            _btnEvaluarReingreso.Click += (s, e) => EvaluarReingresoDialog();

            _btnContratosHL = new SimpleButton { Text = "Contratos", Location = new System.Drawing.Point(760, 10), Width = 100 };
            _btnContratosHL.Click += (s, e) => AbrirContratosHL();

            // Relies on the main constructor adding the top panel last. If the form has no
            // controls at all, the buttons go on the form itself.
            Control barra = Controls.Count > 0 ? Controls[Controls.Count - 1] : this;
            barra.Controls.Add(_btnEvaluarReingreso);
            barra.Controls.Add(_btnContratosHL);
        }
        catch { /* no romper la pantalla si la barra no existe */ }
    }

    private string CodigoEmpleadoHL()
    {
        return (empleado.Text ?? "").Trim();
    }

    /// <summary>
    /// Shows the evaluation on its own; the Yes/No answer is discarded because nothing follows it.
    /// </summary>
    private void EvaluarReingresoDialog()
    {
        try { EvaluarReingresoParaContinuar(Convert.ToDateTime(fecha.EditValue)); }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Evaluar reingreso", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }

    /// <summary>
    /// Throws on a blank code or an empty result so that the callers' catch blocks report it, and
    /// returns true only when the user answers Yes. Only the first row of the first table is read,
    /// using the columns resultado, umbralAplicado, diasEntreEventos, mensaje and advertencias.
    /// </summary>
    private bool EvaluarReingresoParaContinuar(DateTime fechaReingreso)
    {
        string cod = CodigoEmpleadoHL();
        if (string.IsNullOrWhiteSpace(cod)) throw new Exception("Ingrese el código del empleado.");
        long idCon;
        // idCon comes back through the out parameter and is printed as the certificate number.
        DataSet ds = _entReingresoHL.Evaluar(VariablesGlobales.CodEmpresa, cod, fechaReingreso,
            VariablesGlobales.Usuario, Environment.MachineName, out idCon);
        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            throw new Exception("No se obtuvo evaluación.");
        DataRow r = ds.Tables[0].Rows[0];
        string msg = "Resultado: " + Convert.ToString(r["resultado"]) + Environment.NewLine +
            "Umbral aplicado: " + Convert.ToString(r["umbralAplicado"]) + " días" + Environment.NewLine +
            "Días entre eventos: " + Convert.ToString(r["diasEntreEventos"]) + Environment.NewLine +
            "Constancia No.: " + idCon + Environment.NewLine + Environment.NewLine +
            Convert.ToString(r["mensaje"]);
        // The warnings block is appended only when this column holds non-blank text; a DBNull
        // becomes an empty string through Convert.ToString.
        string adv = Convert.ToString(r["advertencias"]);
        if (!string.IsNullOrWhiteSpace(adv)) msg += Environment.NewLine + Environment.NewLine + "Advertencias:" + Environment.NewLine + adv;
        return XtraMessageBox.Show(msg + Environment.NewLine + Environment.NewLine + "¿Continuar?",
            "Evaluación de reingreso", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes;
    }

    /// <summary>
    /// Opens a new non-modal contracts window, owned by this one, on each click. With a blank code
    /// it opens empty and waits for a manual load.
    /// </summary>
    private void AbrirContratosHL()
    {
        try
        {
            string cod = CodigoEmpleadoHL();
            var f = new FrmEmpleadoContrato();
            if (!string.IsNullOrWhiteSpace(cod)) f.SetEmpleado(cod);
            f.Show(this);
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Contratos", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }
}

/// <summary>
/// Window for one employee's contracts. The top bar loads the data, the upper panel holds the
/// editors for a new or renewed contract, and the grid lists the existing contracts. The focused
/// grid row is the target of renew, terminate and annul.
/// </summary>
public class FrmEmpleadoContrato : XtraForm
{
    private readonly TextEdit empleado = new TextEdit();
    private readonly LookUpEdit relacion = new LookUpEdit();
    private readonly LookUpEdit tipo = new LookUpEdit();
    private readonly DateEdit fechaInicio = new DateEdit();
    private readonly DateEdit fechaFin = new DateEdit();
    private readonly DateEdit fechaFirma = new DateEdit();
    private readonly TextEdit sutNumero = new TextEdit();
    private readonly DateEdit sutFecha = new DateEdit();
    private readonly ButtonEdit docRuta = new ButtonEdit();
    private readonly MemoEdit obs = new MemoEdit();
    private readonly DevExpress.XtraGrid.GridControl grid = new DevExpress.XtraGrid.GridControl();
    private readonly GridView vista = new GridView();
    private readonly RhEmpleadoContrato entContrato = new RhEmpleadoContrato();
    private readonly RhTipoContrato entTipo = new RhTipoContrato();
    /// <summary>
    /// Used only to fill the labor-relation lookup with the employee's relations.
    /// </summary>
    private readonly RhRelacionLaboral entRel = new RhRelacionLaboral();

    public FrmEmpleadoContrato()
    {
        Name = "FrmEmpleadoContrato";
        Text = "Contratos del empleado";
        Width = 1180; Height = 720;

        var top = new PanelControl { Dock = DockStyle.Top, Height = 44 };
        top.Controls.Add(new LabelControl { Text = "Empleado:", Location = new System.Drawing.Point(12, 14) });
        empleado.Location = new System.Drawing.Point(80, 12); empleado.Width = 90; top.Controls.Add(empleado);
        var btnCargar = new SimpleButton { Text = "Cargar", Location = new System.Drawing.Point(180, 10), Width = 90 };
        btnCargar.Click += (s, e) => Cargar(); top.Controls.Add(btnCargar);

        // Eight rows at 28-pixel steps put the last editor at y 208, inside the 260-pixel panel.
        // The notes box and the action buttons sit in a second column at x 700.
        var form = new PanelControl { Dock = DockStyle.Top, Height = 260 };
        int y = 12;
        AddRow(form, "Relación laboral:", relacion, ref y);
        AddRow(form, "Tipo de contrato:", tipo, ref y);
        AddRow(form, "Fecha inicio:", fechaInicio, ref y);
        AddRow(form, "Fecha fin:", fechaFin, ref y);
        AddRow(form, "Fecha firma:", fechaFirma, ref y);
        AddRow(form, "SUT número:", sutNumero, ref y);
        AddRow(form, "SUT fecha registro:", sutFecha, ref y);
        AddRow(form, "Documento:", docRuta, ref y);
        obs.Location = new System.Drawing.Point(700, 12); obs.Width = 440; obs.Height = 100;
        var lblObs = new LabelControl { Text = "Observaciones:", Location = new System.Drawing.Point(700, 0) };
        form.Controls.Add(lblObs); form.Controls.Add(obs);

        var btnVigente = new SimpleButton { Text = "Guardar (VIGENTE)", Location = new System.Drawing.Point(700, 130), Width = 150 };
        btnVigente.Click += (s, e) => Guardar("VIGENTE"); form.Controls.Add(btnVigente);
        var btnBorrador = new SimpleButton { Text = "Guardar borrador", Location = new System.Drawing.Point(860, 130), Width = 130 };
        btnBorrador.Click += (s, e) => Guardar("BORRADOR"); form.Controls.Add(btnBorrador);
        var btnRenov = new SimpleButton { Text = "Renovar seleccionado", Location = new System.Drawing.Point(700, 165), Width = 150 };
        btnRenov.Click += (s, e) => RenovarSeleccionado(); form.Controls.Add(btnRenov);
        var btnTerm = new SimpleButton { Text = "Terminar seleccionado", Location = new System.Drawing.Point(860, 165), Width = 150 };
        btnTerm.Click += (s, e) => TerminarSeleccionado(); form.Controls.Add(btnTerm);
        var btnAn = new SimpleButton { Text = "Anular seleccionado", Location = new System.Drawing.Point(1020, 165), Width = 130 };
        btnAn.Click += (s, e) => AnularSeleccionado(); form.Controls.Add(btnAn);

        grid.MainView = vista; grid.Dock = DockStyle.Fill; vista.OptionsBehavior.Editable = false;
        // The dialog is disposed after use, and cancelling it leaves the current path untouched.
        docRuta.ButtonClick += (s, e) =>
        {
            using (var ofd = new OpenFileDialog())
                if (ofd.ShowDialog() == DialogResult.OK) docRuta.Text = ofd.FileName;
        };

        // Added in reverse of their visual order so that the top bar docks first, the editor panel
        // docks below it and the grid fills the rest.
        Controls.Add(grid);
        Controls.Add(form);
        Controls.Add(top);
        fechaInicio.EditValue = DateTime.Today;
        // Contract types load once, when the form is first shown, regardless of which employee is
        // loaded.
        Load += (s, e) => CargarTipos();
    }

    /// <summary>
    /// Places one label and editor pair at the current y and advances y by 28; for example, a row
    /// at 12 leaves y at 40 for the next one. The label is shifted 3 pixels down to line up with
    /// the editor text.
    /// </summary>
    private void AddRow(Control host, string label, Control edit, ref int y)
    {
        host.Controls.Add(new LabelControl { Text = label, Location = new System.Drawing.Point(12, y + 3), Width = 140 });
        edit.Location = new System.Drawing.Point(160, y); edit.Width = 220; host.Controls.Add(edit);
        y += 28;
    }

    /// <summary>
    /// Loads at once only for a non-blank code, so a blank code just clears the box.
    /// </summary>
    public void SetEmpleado(string codigo)
    {
        empleado.Text = codigo ?? "";
        if (!string.IsNullOrWhiteSpace(codigo)) Cargar();
    }

    private void CargarTipos()
    {
        try
        {
            var ds = entTipo.Consultar(VariablesGlobales.CodEmpresa, true);
            if (ds.Tables.Count > 0)
            {
                tipo.Properties.DataSource = ds.Tables[0];
                tipo.Properties.DisplayMember = "nombre";
                tipo.Properties.ValueMember = "codigo";
            }
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Cargar tipos", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }

    /// <summary>
    /// The relation lookup shows each relation's estado, stores its idrelacion and preselects the
    /// first row returned; the contracts grid is then rebound. Both queries use the trimmed code.
    /// </summary>
    private void Cargar()
    {
        try
        {
            if (string.IsNullOrWhiteSpace(empleado.Text)) throw new Exception("Ingrese el código del empleado.");
            var rel = entRel.Consultar(VariablesGlobales.CodEmpresa, empleado.Text.Trim());
            if (rel.Tables.Count > 0)
            {
                relacion.Properties.DataSource = rel.Tables[0];
                relacion.Properties.DisplayMember = "estado";
                relacion.Properties.ValueMember = "idrelacion";
                if (rel.Tables[0].Rows.Count > 0) relacion.EditValue = rel.Tables[0].Rows[0]["idrelacion"];
            }
            var ds = entContrato.ConsultarPorEmpleado(VariablesGlobales.CodEmpresa, empleado.Text.Trim(), true);
            grid.DataSource = ds.Tables.Count > 0 ? ds.Tables[0] : null;
            vista.BestFitColumns();
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Cargar", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }

    /// <summary>
    /// estado is VIGENTE or BORRADOR, depending on which save button was pressed. Empty date
    /// editors are sent as null, except the start date, which Convert.ToDateTime turns into
    /// DateTime.MinValue when cleared. The relation value is converted to an int, so it must be
    /// numeric.
    /// </summary>
    private void Guardar(string estado)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(empleado.Text)) throw new Exception("Ingrese empleado.");
            if (relacion.EditValue == null) throw new Exception("Seleccione la relación laboral.");
            if (tipo.EditValue == null) throw new Exception("Seleccione el tipo de contrato.");
            var id = entContrato.Guardar(VariablesGlobales.CodEmpresa, empleado.Text.Trim(),
                Convert.ToInt32(relacion.EditValue), tipo.EditValue.ToString(),
                Convert.ToDateTime(fechaInicio.EditValue),
                fechaFin.EditValue is DateTime ? (DateTime?)fechaFin.EditValue : null,
                fechaFirma.EditValue is DateTime ? (DateTime?)fechaFirma.EditValue : null,
                estado,
                sutNumero.Text.Trim(),
                sutFecha.EditValue is DateTime ? (DateTime?)sutFecha.EditValue : null,
                docRuta.Text.Trim(), obs.Text.Trim(),
                VariablesGlobales.Usuario, Environment.MachineName, Guid.NewGuid());
            // Shows the id returned by the save and reloads so that the new row appears in the
            // grid.
            XtraMessageBox.Show("Contrato #" + id + " guardado (" + estado + ")", "Contratos");
            Cargar();
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Guardar", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }

    /// <summary>
    /// A negative FocusedRowHandle means no data row is focused, for example in an empty grid, so
    /// the action stops with a message. Otherwise the idcontrato cell of that row is returned.
    /// </summary>
    private int SeleccionadoId()
    {
        int h = vista.FocusedRowHandle;
        if (h < 0) throw new Exception("Seleccione un contrato en la grilla.");
        return Convert.ToInt32(vista.GetRowCellValue(h, "idcontrato"));
    }

    /// <summary>
    /// Renews the focused contract using the editor panel's values for the new contract, not the
    /// values of the selected row, so the type must be chosen again. The id of the new contract is
    /// shown before reloading.
    /// </summary>
    private void RenovarSeleccionado()
    {
        try
        {
            int idOrigen = SeleccionadoId();
            if (tipo.EditValue == null) throw new Exception("Seleccione el tipo de contrato para la renovación.");
            int nuevo = entContrato.Renovar(idOrigen, tipo.EditValue.ToString(),
                Convert.ToDateTime(fechaInicio.EditValue),
                fechaFin.EditValue is DateTime ? (DateTime?)fechaFin.EditValue : null,
                fechaFirma.EditValue as DateTime?,
                sutNumero.Text.Trim(), sutFecha.EditValue as DateTime?, docRuta.Text.Trim(), obs.Text.Trim(),
                VariablesGlobales.Usuario, Environment.MachineName, Guid.NewGuid());
            XtraMessageBox.Show("Renovación #" + nuevo + " creada", "Contratos");
            Cargar();
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Renovar", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }

    /// <summary>
    /// Ends the focused contract as of today once a non-blank reason is given; a blank reason
    /// returns without calling the server.
    /// </summary>
    private void TerminarSeleccionado()
    {
        try
        {
            int id = SeleccionadoId();
            var mot = DevExpress.XtraEditors.XtraInputBox.Show("Motivo de terminación:", "Terminar contrato", "");
            if (string.IsNullOrWhiteSpace(mot)) return;
            entContrato.Terminar(id, DateTime.Today, mot.Trim(), VariablesGlobales.Usuario, Environment.MachineName);
            Cargar();
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Terminar", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }

    /// <summary>
    /// Follows the same flow as terminating, but annuls the contract without passing a date.
    /// </summary>
    private void AnularSeleccionado()
    {
        try
        {
            int id = SeleccionadoId();
            var mot = DevExpress.XtraEditors.XtraInputBox.Show("Motivo de anulación:", "Anular contrato", "");
            if (string.IsNullOrWhiteSpace(mot)) return;
            entContrato.Anular(id, mot.Trim(), VariablesGlobales.Usuario, Environment.MachineName);
            Cargar();
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Anular", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }
}
}
