/*
 * Builds a window that shows an employee's labor history in three read-only grids and registers a
 * rehire. The code typed in the top bar drives everything. Consulting first synchronizes the data
 * through RhRelacionLaboral and then loads a DataSet whose first three tables fill the relations,
 * events and evaluations grids. Rehiring checks a permission, runs the rehire evaluation from the
 * other part of the class, asks for a reason and a confirmation, writes the new relation and
 * reloads without synchronizing. The top panel must stay the last control added, because
 * MontarBotones places its extra buttons on the last control in the collection.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;

namespace AplicacionContable.RecursosHumanos
{
public partial class FrmHistorialLaboral : XtraForm
{
    private readonly TextEdit empleado = new TextEdit();
    private readonly DateEdit fecha = new DateEdit();
    private readonly DevExpress.XtraGrid.GridControl relaciones = new DevExpress.XtraGrid.GridControl();
    private readonly DevExpress.XtraGrid.GridControl eventos = new DevExpress.XtraGrid.GridControl();
    private readonly DevExpress.XtraGrid.GridControl evaluaciones = new DevExpress.XtraGrid.GridControl();
    private readonly GridView vistaRelaciones = new GridView();
    private readonly GridView vistaEventos = new GridView();
    private readonly GridView vistaEvaluaciones = new GridView();
    /// <summary>
    /// One instance serves both loading and rehiring for every call made from this window.
    /// </summary>
    private readonly RhRelacionLaboral entidad = new RhRelacionLaboral();

    public FrmHistorialLaboral()
    {
        Name = "FrmHistorialLaboral";
        Text = "Historial laboral y reingreso";
        Width = 1100; Height = 700;

        var top = new PanelControl { Dock = DockStyle.Top, Height = 48 };
        var l = new LabelControl { Text = "Empleado:", Location = new System.Drawing.Point(12, 16) }; top.Controls.Add(l);
        empleado.Location = new System.Drawing.Point(80, 12); empleado.Width = 100; top.Controls.Add(empleado);
        var b = new SimpleButton { Text = "Consultar / conciliar", Location = new System.Drawing.Point(190, 10), Width = 145 };
        b.Click += (s, e) => Cargar(true); top.Controls.Add(b);

        fecha.Location = new System.Drawing.Point(350, 12); fecha.Width = 110; fecha.EditValue = DateTime.Today; top.Controls.Add(fecha);
        var r = new SimpleButton { Text = "Registrar reingreso", Location = new System.Drawing.Point(470, 10), Width = 140 };
        r.Click += (s, e) => Reingresar(); top.Controls.Add(r);

        var panel = new SplitContainerControl { Dock = DockStyle.Fill, Horizontal = true, SplitterPosition = 270 };
        this.relaciones.MainView = this.vistaRelaciones; this.relaciones.Dock = DockStyle.Fill;
        this.eventos.MainView = this.vistaEventos; this.eventos.Dock = DockStyle.Fill;
        this.vistaRelaciones.OptionsBehavior.Editable = false; this.vistaEventos.OptionsBehavior.Editable = false;
        panel.Panel1.Controls.Add(this.relaciones);

        var panelBajo = new SplitContainerControl { Dock = DockStyle.Fill, Horizontal = true, SplitterPosition = 175 };
        this.evaluaciones.MainView = this.vistaEvaluaciones; this.evaluaciones.Dock = DockStyle.Fill;
        this.vistaEvaluaciones.OptionsBehavior.Editable = false;
        panelBajo.Panel1.Controls.Add(this.eventos);
        panelBajo.Panel2.Controls.Add(this.evaluaciones);
        panel.Panel2.Controls.Add(panelBajo);
        // The fill panel is added before the top panel because WinForms docks the last-added
        // control first, so the top bar claims its 48 pixels. This also leaves the top bar as the
        // last control, which is where MontarBotones looks for it.
        Controls.Add(panel);
        Controls.Add(top);
        // Adds the evaluate and contracts buttons to the top bar. Its null guard makes the second
        // call from the bool constructor do nothing.
        this.MontarBotones();
    }

    public void SetEmpleado(string codigo) { empleado.Text = codigo ?? ""; }

    /// <summary>
    /// When conciliar is true, the data is synchronized before it is read; the reload after a
    /// rehire passes false to skip that step. Any failure, including the blank-code check, ends in
    /// a warning box before the grids are rebound.
    /// </summary>
    private void Cargar(bool conciliar)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(empleado.Text)) throw new Exception("Ingrese el código del empleado.");
            if (conciliar) entidad.Sincronizar(VariablesGlobales.CodEmpresa, empleado.Text.Trim(), VariablesGlobales.Usuario, Environment.MachineName);
            var ds = entidad.Consultar(VariablesGlobales.CodEmpresa, empleado.Text.Trim());
            // Tables are matched by position, so a DataSet with fewer than three tables leaves the
            // missing grids empty instead of throwing.
            this.relaciones.DataSource = ds.Tables.Count > 0 ? ds.Tables[0] : null;
            this.eventos.DataSource = ds.Tables.Count > 1 ? ds.Tables[1] : null;
            this.evaluaciones.DataSource = ds.Tables.Count > 2 ? ds.Tables[2] : null;
            this.vistaRelaciones.BestFitColumns(); this.vistaEventos.BestFitColumns(); this.vistaEvaluaciones.BestFitColumns();
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Historial laboral", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }

    /// <summary>
    /// Steps run in a fixed order, and any cancel returns quietly: permission, code, evaluation
    /// dialog, reason, confirmation. Only after all of them is the new relation written, with a
    /// fresh Guid per attempt, and the grids reloaded.
    /// </summary>
    private void Reingresar()
    {
        try
        {
            if (!Utilidades.PermisoNominaUI.Validar(this, "COMUN", "REINGRESO_REGISTRAR")) return;
            var codigo = (empleado.Text ?? "").Trim();
            if (string.IsNullOrWhiteSpace(codigo)) throw new Exception("Ingrese el código del empleado.");
            // A cleared date editor gives null, which Convert.ToDateTime turns into
            // DateTime.MinValue instead of raising an error.
            var fechaReingreso = Convert.ToDateTime(fecha.EditValue);
            if (!EvaluarReingresoParaContinuar(fechaReingreso)) return;
            var motivo = DevExpress.XtraEditors.XtraInputBox.Show("Motivo del reingreso:", "Registrar reingreso", "");
            if (string.IsNullOrWhiteSpace(motivo)) return;
            var r = DevExpress.XtraEditors.XtraMessageBox.Show("Se creará una nueva relación laboral sin alterar la anterior. ¿Continuar?", "Reingreso", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (r != DialogResult.Yes) return;
            entidad.Reingresar(VariablesGlobales.CodEmpresa, codigo, fechaReingreso, VariablesGlobales.Usuario, Environment.MachineName, motivo.Trim(), Guid.NewGuid());
            Cargar(false);
        }
        catch (Exception ex) { XtraMessageBox.Show(ex.Message, "Historial laboral", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
    }
}
}
