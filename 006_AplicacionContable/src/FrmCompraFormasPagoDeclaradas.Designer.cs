using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Entidades.Contracts.Dtos;

namespace AplicacionContable
{
    internal sealed class FrmCompraFormasPagoDeclaradas : XtraForm
    {
        private readonly decimal _totalCompra;
        private readonly BindingList<CompraFormaPagoDeclaradaDto> _formas;
        private readonly bool _editable;
        private System.ComponentModel.IContainer components;

        public IList<CompraFormaPagoDeclaradaDto> Formas => _formas;

        public FrmCompraFormasPagoDeclaradas(DataTable catalogo, IList<CompraFormaPagoDeclaradaDto> formas, decimal totalCompra, bool editable)
        {
            _totalCompra = decimal.Round(totalCompra, 2, MidpointRounding.AwayFromZero);
            _editable = editable;
            _formas = new BindingList<CompraFormaPagoDeclaradaDto>(
                (formas ?? new List<CompraFormaPagoDeclaradaDto>()).Select(CopiarForma).ToList());
            InitializeComponent();
            _grid.DataSource = _formas;
            _vista.OptionsBehavior.Editable = editable;
            ConfigurarColumnas(catalogo);
            cmdAgregar.Enabled = editable;
            cmdQuitar.Enabled = editable;
            cmdCancelar.Text = editable ? "Cancelar" : "Cerrar";
            cmdAceptar.Visible = editable;
            AcceptButton = editable ? cmdAceptar : cmdCancelar;
            _formas.ListChanged += delegate { ActualizarTotal(); };
            ActualizarTotal();
        }

        private static CompraFormaPagoDeclaradaDto CopiarForma(CompraFormaPagoDeclaradaDto forma)
        {
            if (forma == null) return null;
            var clonar = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return (CompraFormaPagoDeclaradaDto)clonar.Invoke(forma, null);
        }

        private void cmdAgregar_Click(object sender, EventArgs e) => AgregarForma();

        private void cmdQuitar_Click(object sender, EventArgs e) => QuitarForma();

        private void cmdAceptar_Click(object sender, EventArgs e) => Aceptar();

        private void vista_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            ActualizarTotal();
        }

        private void AgregarForma()
        {
            _vista.PostEditor();
            var declarado = _formas.Sum(f => f.montoDeclarado);
            var diferencia = _totalCompra - declarado;
            _formas.Add(new CompraFormaPagoDeclaradaDto
            {
                registro = _formas.Count + 1,
                codigoSri = "20",
                montoDeclarado = diferencia > 0m ? diferencia : 0m,
                plazo = 0,
                unidadTiempo = "DIAS",
                observacion = "",
                origen = "MANUAL",
                activo = true
            });
            _vista.FocusedRowHandle = _formas.Count - 1;
        }

        private void QuitarForma()
        {
            var handle = _vista.FocusedRowHandle;
            if (handle < 0 || handle >= _formas.Count) return;
            if (_formas.Count == 1)
            {
                XtraMessageBox.Show(
                    "La compra debe conservar al menos una forma declarada.",
                    "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            _formas.RemoveAt(Enumerable.Range(0, _formas.Count).First(i => _vista.GetRowHandle(i) == handle));
        }

        private void Aceptar()
        {
            _vista.PostEditor();
            _vista.UpdateCurrentRow();
            if (_formas.Count == 0)
            {
                XtraMessageBox.Show(
                    "Agregue al menos una forma de pago declarada.",
                    "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            foreach (var forma in _formas)
            {
                if (string.IsNullOrWhiteSpace(forma.codigoSri))
                {
                    XtraMessageBox.Show(
                        "Seleccione la forma SRI en todas las filas.",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (forma.montoDeclarado <= 0m)
                {
                    XtraMessageBox.Show(
                        "Todos los montos deben ser mayores que cero.",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (forma.plazo < 0)
                {
                    XtraMessageBox.Show(
                        "El plazo no puede ser negativo.",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            var suma = _formas.Sum(f => decimal.Round(f.montoDeclarado, 2, MidpointRounding.AwayFromZero));
            if (Math.Abs(suma - _totalCompra) > 0.01m)
            {
                XtraMessageBox.Show(
                    "La suma declarada es " + suma.ToString("N2") + " y debe coincidir con el total de la compra " + _totalCompra.ToString("N2") + ".",
                    "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var registro = 1;
            foreach (var forma in _formas)
            {
                forma.registro = registro++;
                forma.origen = "MANUAL";
                forma.activo = true;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ActualizarTotal()
        {
            var declarado = _formas.Sum(f => f.montoDeclarado);
            var diferencia = _totalCompra - declarado;
            _lblTotal.Text = "Compra: " + _totalCompra.ToString("N2")
                + "   Declarado: " + declarado.ToString("N2")
                + "   Diferencia: " + diferencia.ToString("N2");
            _lblTotal.Appearance.ForeColor = Math.Abs(diferencia) <= 0.01m
                ? Color.DarkGreen
                : Color.DarkRed;
        }

        public FrmCompraFormasPagoDeclaradas()
        {
            _formas = new BindingList<CompraFormaPagoDeclaradaDto>();
            InitializeComponent();
            _grid.DataSource = _formas;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.aviso = new DevExpress.XtraEditors.LabelControl();
            this._grid = new DevExpress.XtraGrid.GridControl();
            this._vista = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.pie = new DevExpress.XtraEditors.PanelControl();
            this.cmdAgregar = new DevExpress.XtraEditors.SimpleButton();
            this.cmdQuitar = new DevExpress.XtraEditors.SimpleButton();
            this._lblTotal = new DevExpress.XtraEditors.LabelControl();
            this.cmdAceptar = new DevExpress.XtraEditors.SimpleButton();
            this.cmdCancelar = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._vista)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pie)).BeginInit();
            this.pie.SuspendLayout();
            this.SuspendLayout();
            //
            // aviso
            //
            this.aviso.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.aviso.Dock = System.Windows.Forms.DockStyle.Top;
            this.aviso.Height = 42;
            this.aviso.Name = "aviso";
            this.aviso.Padding = new System.Windows.Forms.Padding(8, 6, 8, 3);
            this.aviso.Text = "Esta información es declarativa. Guardar la compra no crea un Pago, no mueve caja/bancos y no contabiliza PAGOCXP.";
            this.aviso.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            //
            // _grid
            //
            this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grid.MainView = this._vista;
            this._grid.Name = "_grid";
            this._grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this._vista });
            this._vista.GridControl = this._grid;
            this._vista.Name = "_vista";
            this._vista.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None;
            this._vista.OptionsView.ShowGroupPanel = false;
            this._vista.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.vista_CellValueChanged);
            //
            // pie
            //
            this.pie.Controls.Add(this.cmdAgregar);
            this.pie.Controls.Add(this.cmdQuitar);
            this.pie.Controls.Add(this._lblTotal);
            this.pie.Controls.Add(this.cmdAceptar);
            this.pie.Controls.Add(this.cmdCancelar);
            this.pie.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pie.Height = 55;
            this.pie.Name = "pie";
            //
            // cmdAgregar
            //
            this.cmdAgregar.Location = new System.Drawing.Point(8, 15);
            this.cmdAgregar.Name = "cmdAgregar";
            this.cmdAgregar.Size = new System.Drawing.Size(105, 26);
            this.cmdAgregar.Text = "Agregar forma";
            this.cmdAgregar.Click += new System.EventHandler(this.cmdAgregar_Click);
            //
            // cmdQuitar
            //
            this.cmdQuitar.Location = new System.Drawing.Point(119, 15);
            this.cmdQuitar.Name = "cmdQuitar";
            this.cmdQuitar.Size = new System.Drawing.Size(105, 26);
            this.cmdQuitar.Text = "Quitar forma";
            this.cmdQuitar.Click += new System.EventHandler(this.cmdQuitar_Click);
            //
            // _lblTotal
            //
            this._lblTotal.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this._lblTotal.Appearance.Options.UseFont = true;
            this._lblTotal.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this._lblTotal.Location = new System.Drawing.Point(245, 20);
            this._lblTotal.Name = "_lblTotal";
            //
            // cmdAceptar
            //
            this.cmdAceptar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdAceptar.Location = new System.Drawing.Point(737, 15);
            this.cmdAceptar.Name = "cmdAceptar";
            this.cmdAceptar.Size = new System.Drawing.Size(85, 26);
            this.cmdAceptar.Text = "Aceptar";
            this.cmdAceptar.Click += new System.EventHandler(this.cmdAceptar_Click);
            //
            // cmdCancelar
            //
            this.cmdCancelar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancelar.Location = new System.Drawing.Point(828, 15);
            this.cmdCancelar.Name = "cmdCancelar";
            this.cmdCancelar.Size = new System.Drawing.Size(85, 26);
            this.cmdCancelar.Text = "Cancelar";
            //
            // FrmCompraFormasPagoDeclaradas
            //
            this.CancelButton = this.cmdCancelar;
            this.ClientSize = new System.Drawing.Size(924, 461);
            this.Controls.Add(this._grid);
            this.Controls.Add(this.aviso);
            this.Controls.Add(this.pie);
            this.MinimumSize = new System.Drawing.Size(840, 430);
            this.Name = "FrmCompraFormasPagoDeclaradas";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Formas de pago declaradas de la compra";
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._vista)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pie)).EndInit();
            this.pie.ResumeLayout(false);
            this.pie.PerformLayout();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.LabelControl aviso;
        private DevExpress.XtraGrid.GridControl _grid;
        private DevExpress.XtraGrid.Views.Grid.GridView _vista;
        private DevExpress.XtraEditors.PanelControl pie;
        private DevExpress.XtraEditors.SimpleButton cmdAgregar;
        private DevExpress.XtraEditors.SimpleButton cmdQuitar;
        private DevExpress.XtraEditors.LabelControl _lblTotal;
        private DevExpress.XtraEditors.SimpleButton cmdAceptar;
        private DevExpress.XtraEditors.SimpleButton cmdCancelar;

        private void ConfigurarColumnas(DataTable catalogo)
        {
            var repoForma = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit
            {
                DataSource = catalogo,
                DisplayMember = "Nombre",
                ValueMember = "Codigo",
                NullText = ""
            };
            repoForma.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Codigo", "Código", 55));
            repoForma.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Nombre", "Forma de pago", 280));
            _grid.RepositoryItems.Add(repoForma);

            var repoMonto = new DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit();
            repoMonto.Mask.EditMask = "n2";
            repoMonto.Mask.UseMaskAsDisplayFormat = true;
            _grid.RepositoryItems.Add(repoMonto);

            var repoPlazo = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit
            {
                IsFloatValue = false,
                MinValue = 0,
                MaxValue = 9999
            };
            _grid.RepositoryItems.Add(repoPlazo);

            var repoUnidad = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            repoUnidad.Items.AddRange(new object[] { "DIAS", "MESES" });
            repoUnidad.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            _grid.RepositoryItems.Add(repoUnidad);

            var formaColumn = _vista.Columns.AddVisible("codigoSri", "Forma SRI");
            formaColumn.ColumnEdit = repoForma;
            formaColumn.Width = 290;

            var montoColumn = _vista.Columns.AddVisible("montoDeclarado", "Monto declarado");
            montoColumn.ColumnEdit = repoMonto;
            montoColumn.Width = 110;

            var plazoColumn = _vista.Columns.AddVisible("plazo", "Plazo");
            plazoColumn.ColumnEdit = repoPlazo;
            plazoColumn.Width = 70;

            var unidadColumn = _vista.Columns.AddVisible("unidadTiempo", "Unidad");
            unidadColumn.ColumnEdit = repoUnidad;
            unidadColumn.Width = 80;

            var observacionColumn = _vista.Columns.AddVisible("observacion", "Observación");
            observacionColumn.Width = 260;
        }
    }
}
