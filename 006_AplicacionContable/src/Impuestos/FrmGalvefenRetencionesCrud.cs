/*
 * Provides a Windows Forms screen for entering bank withholding receipts for one fixed period and
 * company, with a header grid above and a detail grid below that is filtered to the focused
 * header. CargarDatos pulls both tables from the data-layer classes and rebinds the grids. Edits
 * stay in the in-memory DataTables and are tracked through DataRow.RowState until GuardarCambios
 * sends them row by row through Agregar, Modificar and Eliminar, then reloads. New headers get
 * provisional negative ids that their details share, and saving swaps these for the id Agregar
 * returns before the details are inserted. Row validation on both grids enforces the format rules
 * for the RUC, the sequence number and the detail amounts.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace AplicacionContable.Impuestos
{
    /// <summary>
    /// The two DataTables _dtCab and _dtDet are the working copy. The grids edit them directly, and
    /// nothing reaches the data layer until GuardarCambios runs, either from Guardar or at the end
    /// of EliminarSeleccionado.
    /// </summary>
    public class FrmGalvefenRetencionesCrud : XtraForm
    {
        private readonly string _cn;
        /// <summary>
        /// The period is set once in the constructor. It drives the title, both loads and the
        /// period columns of new headers, and those columns are read-only in the grid.
        /// </summary>
        private readonly int _anio, _mes;

        private GridControl gcCab;
        private GridView gvCab;
        private GridControl gcDet;
        private GridView gvDet;
        private SimpleButton btnNuevo, btnGuardar, btnEliminar, btnRefrescar;

        private DataSet _ds;
        private System.Data.SqlClient.SqlDataAdapter _daCab, _daDet;
        private DataTable _dtCab, _dtDet;
        /// <summary>
        /// This view over _dtDet is bound to the detail grid. Per-header filtering is done by the
        /// grid's ActiveFilterString, not by this view's RowFilter.
        /// </summary>
        private DataView _dvDet;
        /// <summary>
        /// Source of provisional header ids: it starts at zero and is pre-decremented, so new
        /// headers get -1, -2, -3 and so on. Reloads do not reset it, so these ids stay unique for
        /// the life of the form.
        /// </summary>
        private int _idCabNuevo;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The controls are built at once, but the first load waits for Load; it is the same
        /// CargarDatos that Refrescar calls.
        /// </summary>
        public FrmGalvefenRetencionesCrud()
        {
            _anio = 2025;                             // <-- año fijo fiscal
            _mes = 11;                               // mes fijo

            this.Text = $"GALVEFEN - Retenciones Bancarias (CRUD)  Periodo: {_anio}-{_mes:00}";
            this.Width = 1200;
            this.Height = 700;
            this.StartPosition = FormStartPosition.CenterScreen;

            InitializeUi();

            this.Load += (s, e) => CargarDatos();
        }

        /// <summary>
        /// Creates the button bar and the two stacked grids and wires their events. No columns
        /// exist yet, because CargarDatos binds the data and builds the columns later.
        /// </summary>
        private void InitializeUi()
        {
            this.SuspendLayout();

            // Layout principal: Cabecera arriba / Detalle abajo
            var root = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2, ColumnCount = 1 };
            // A fixed 52-pixel band holds the 34-pixel buttons placed at Top 8, and the grids take
            // the remaining height.
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 52F));
            root.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.Controls.Add(root);

            // Barra de botones
            var pnlBtns = new PanelControl { Dock = DockStyle.Fill, Padding = new Padding(6) };
            btnNuevo = new SimpleButton { Text = "Nuevo", Width = 110, Height = 34, Left = 10, Top = 8 };
            btnGuardar = new SimpleButton { Text = "Guardar", Width = 110, Height = 34, Left = 130, Top = 8 };
            btnEliminar = new SimpleButton { Text = "Eliminar", Width = 110, Height = 34, Left = 250, Top = 8 };
            btnRefrescar = new SimpleButton { Text = "Refrescar", Width = 110, Height = 34, Left = 370, Top = 8 };
            pnlBtns.Controls.AddRange(new Control[] { btnNuevo, btnGuardar, btnEliminar, btnRefrescar });

            // Refrescar reloads from the data layer, which discards any unsaved edits held in the
            // tables.
            btnNuevo.Click += (s, e) => NuevoCab();
            btnGuardar.Click += (s, e) => GuardarCambios();
            btnEliminar.Click += (s, e) => EliminarSeleccionado();
            btnRefrescar.Click += (s, e) => CargarDatos();

            // Contenedor grillas (dos paneles verticales)
            var split = new DevExpress.XtraEditors.SplitContainerControl
            {
                Dock = DockStyle.Fill,
                Horizontal = false,
                SplitterPosition = 340
            };

            // GRID CABECERA
            gcCab = new GridControl { Dock = DockStyle.Fill };
            // The header grid has no new-item row, so headers are created only through Nuevo,
            // which fills in the defaults. With MultiSelect off there is a single focused header
            // for the detail filter and for deletion.
            gvCab = new GridView(gcCab)
            {
                OptionsBehavior = { Editable = true },
                OptionsView = { NewItemRowPosition = NewItemRowPosition.None, ShowGroupPanel = false },
                OptionsSelection = { MultiSelect = false }
            };
            gcCab.MainView = gvCab;
            gcCab.ViewCollection.Add(gvCab);
            split.Panel1.Controls.Add(gcCab);

            // GRID DETALLE
            gcDet = new GridControl { Dock = DockStyle.Fill };
            // The detail grid keeps a new-item row at the bottom, so details are typed in
            // directly, and GvDet_ValidateRow links them to the focused header.
            gvDet = new GridView(gcDet)
            {
                OptionsBehavior = { Editable = true },
                OptionsView = { NewItemRowPosition = NewItemRowPosition.Bottom, ShowGroupPanel = false }
            };
            gcDet.MainView = gvDet;
            gcDet.ViewCollection.Add(gvDet);
            split.Panel2.Controls.Add(gcDet);

            // Changing the focused header refilters the detail grid. The two ValidateRow handlers
            // run when the user leaves an edited row, and they can keep the user on that row.
            gvCab.FocusedRowChanged += (s, e) => FiltrarDetallePorCabSeleccionada();
            gvCab.ValidateRow += GvCab_ValidateRow;
            gvDet.ValidateRow += GvDet_ValidateRow;

            root.Controls.Add(pnlBtns, 0, 0);
            root.Controls.Add(split, 0, 1);

            this.ResumeLayout(true);
        }

        // ==================== DATOS ====================
        private void CargarDatos()
        {
            _dtCab = new DataTable("Cab");
            _dtDet = new DataTable("Det");

            // CAB: cabeceras del periodo y de la empresa global
            var objCab = new Entidades.Client.GalvefenRetencionCab();
            // This replaces the table reference, so any unsaved rows of the old table are dropped.
            // AsegurarEsquemaCab gives an empty result the columns that the grid setup indexes by
            // name.
            _dtCab = objCab.ObtenerCab(_anio, _mes, VariablesGlobales.CodEmpresa);
            AsegurarEsquemaCab(_dtCab);

            // DET: detalles del mismo periodo
            var objDet = new Entidades.GalvefenComprasRetencionDet();
            // A null result falls back to an empty table with the detail schema, so the grid and
            // the Select calls still find IdCab.
            _dtDet = objDet.ObtenerPorPeriodo(_anio, _mes, VariablesGlobales.CodEmpresa) ?? CrearEsquemaDet();

            // Each grid is bound before its columns are configured, because PopulateColumns builds
            // the columns from the current data source.
            gcCab.DataSource = _dtCab;
            ConfigurarColumnasCabecera();

            _dvDet = new DataView(_dtDet);
            gcDet.DataSource = _dvDet;
            ConfigurarColumnasDetalle();

            // Reapplies the detail filter for whichever header is focused after the rebind. With
            // no header focused, every detail is hidden.
            FiltrarDetallePorCabSeleccionada();
        }


        // ==================== COLUMNAS / UI ====================
        private void ConfigurarColumnasCabecera()
        {
            // Helpers para setear columnas de forma segura
            void SetCaption(string col, string caption)
            {
                // These helpers skip missing columns. The direct indexers below do not, so IdCab,
                // Anio, Mes and the combo, date and mask columns must exist in the bound table.
                if (gvCab.Columns[col] != null) gvCab.Columns[col].Caption = caption;
            }
            void FormatearDecimal(string col)
            {
                if (gvCab.Columns[col] == null) return;
                gvCab.Columns[col].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                gvCab.Columns[col].DisplayFormat.FormatString = "n2";
            }

            // Clearing before PopulateColumns keeps repeated reloads from stacking duplicate
            // columns.
            gvCab.Columns.Clear();
            gvCab.PopulateColumns();

            // Ocultar ID y proteger periodo
            gvCab.Columns["IdCab"].Visible = false;
            gvCab.Columns["Anio"].OptionsColumn.AllowEdit = false;
            gvCab.Columns["Mes"].OptionsColumn.AllowEdit = false;

            // Combos fijos
            // codSustento => '02'
            var riSustento = new RepositoryItemComboBox();
            // Each combo offers one fixed code that matches the default NuevoCab writes.
            // GvCab_ValidateRow also forces codSustento and tipoComprobante back to their codes.
            riSustento.Items.AddRange(new object[] { "02" });
            gcCab.RepositoryItems.Add(riSustento);
            gvCab.Columns["codSustento"].ColumnEdit = riSustento;

            // tpIdProv => '01'
            var riTpIdProv = new RepositoryItemComboBox();
            riTpIdProv.Items.AddRange(new object[] { "01" });
            gcCab.RepositoryItems.Add(riTpIdProv);
            gvCab.Columns["tpIdProv"].ColumnEdit = riTpIdProv;

            // tipoProv => '01'
            var riTipoProv = new RepositoryItemComboBox();
            riTipoProv.Items.AddRange(new object[] { "01" });
            gcCab.RepositoryItems.Add(riTipoProv);
            gvCab.Columns["tipoProv"].ColumnEdit = riTipoProv;

            // tipoComprobante => '07'
            var riTipoComp = new RepositoryItemComboBox();
            riTipoComp.Items.AddRange(new object[] { "07" });
            gcCab.RepositoryItems.Add(riTipoComp);
            gvCab.Columns["tipoComprobante"].ColumnEdit = riTipoComp;

            // fechaRegistro (dd/MM/yyyy)
            var riFecha = new RepositoryItemDateEdit();
            // The date is edited and shown as day/month/year with no time part, while the column
            // type stays DateTime.
            riFecha.Mask.EditMask = "dd/MM/yyyy";
            riFecha.Mask.UseMaskAsDisplayFormat = true;
            riFecha.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            riFecha.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            riFecha.VistaEditTime = DevExpress.Utils.DefaultBoolean.False;
            gcCab.RepositoryItems.Add(riFecha);
            gvCab.Columns["fechaRegistro"].ColumnEdit = riFecha;

            // establecimiento y puntoEmision => 3 dígitos (001)
            var riE3 = new RepositoryItemTextEdit();
            // A simple mask of three zeros takes exactly three digits, such as 001. The same
            // editor instance serves both establecimiento and puntoEmision.
            riE3.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Simple;
            riE3.Mask.EditMask = "000";
            riE3.Mask.UseMaskAsDisplayFormat = true;
            gcCab.RepositoryItems.Add(riE3);
            gvCab.Columns["establecimiento"].ColumnEdit = riE3;
            gvCab.Columns["puntoEmision"].ColumnEdit = riE3;

            // secuencial => 9 dígitos (000000001)
            var riSec = new RepositoryItemTextEdit();
            riSec.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Simple;
            // The nine-digit mask matches the nine-digit check that GvCab_ValidateRow performs on
            // secuencial.
            riSec.Mask.EditMask = "000000000";
            riSec.Mask.UseMaskAsDisplayFormat = true;
            gcCab.RepositoryItems.Add(riSec);
            gvCab.Columns["secuencial"].ColumnEdit = riSec;

            // Decimales y etiquetas
            FormatearDecimal("baseNoGraIva");
            FormatearDecimal("baseImponible");
            FormatearDecimal("baseImpGrav");
            FormatearDecimal("baseImpExe");
            FormatearDecimal("montoIce");
            FormatearDecimal("montoIva");

            SetCaption("codSustento", "Sustento");
            SetCaption("tpIdProv", "Tipo Id");
            SetCaption("idProv", "RUC Banco");
            SetCaption("denoProv", "Banco");
            SetCaption("tipoComprobante", "Tipo Comp");
            SetCaption("fechaRegistro", "Fecha");
            SetCaption("establecimiento", "Estab");
            SetCaption("puntoEmision", "PtoEmi");
            SetCaption("secuencial", "Secuencial");

            gvCab.BestFitColumns();
        }
        /// <summary>
        /// Builds the columns the same way as for the header, from the bound DataView. Both keys
        /// are hidden because the code handles the linking.
        /// </summary>
        private void ConfigurarColumnasDetalle()
        {
            void FormatearDecimalDet(string col)
            {
                if (gvDet.Columns[col] == null) return;
                gvDet.Columns[col].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                gvDet.Columns[col].DisplayFormat.FormatString = "n2";
            }

            gvDet.Columns.Clear();
            gvDet.PopulateColumns();

            gvDet.Columns["IdDet"].Visible = false;
            gvDet.Columns["IdCab"].Visible = false;

            // Código = impuesto: 1=IVA, 2=Renta
            var riCodigo = new RepositoryItemComboBox();
            // The combo lists the Renta code first, and GvDet_ValidateRow accepts only 1 or 2.
            riCodigo.Items.AddRange(new object[] { "2", "1" });
            gcDet.RepositoryItems.Add(riCodigo);
            gvDet.Columns["codigo"].ColumnEdit = riCodigo;

            gvDet.Columns["codigo"].Caption = "Impuesto (1=IVA,2=Renta)";
            gvDet.Columns["codigoRetencion"].Caption = "Cod. Retención";

            FormatearDecimalDet("baseImponible");
            FormatearDecimalDet("porcentajeRetener");
            FormatearDecimalDet("valorRetenido");

            gvDet.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            gvDet.BestFitColumns();
        }
        private void FiltrarDetallePorCabSeleccionada()
        {
            // A header not yet saved has a provisional negative IdCab. It shows no details until
            // it is saved.
            int idCab = GetIdCabSeleccionado();
            if (idCab <= 0)
            {
                gvDet.ActiveFilterString = "1=0";
                return;
            }
            // With the saved header 57 focused, the filter is [IdCab] = 57. The "1=0" filter above
            // is never true, so it hides every row, including when no header is focused (id 0).
            gvDet.ActiveFilterString = $"[IdCab] = {idCab}";
        }
        // ==================== ACCIONES CRUD ====================
        #region Helpers esquema seguro
        private void AsegurarEsquemaCab(DataTable dt)
        {
            // A table that already has columns is left untouched, so a loaded schema is never
            // altered. An empty one gets the same twenty columns as CrearEsquemaCab.
            if (dt.Columns.Count > 0) return; // ya hay columnas
            dt.Columns.Add("IdCab", typeof(int));
            dt.Columns.Add("Anio", typeof(int));
            dt.Columns.Add("Mes", typeof(int));
            dt.Columns.Add("codSustento", typeof(string));
            dt.Columns.Add("tpIdProv", typeof(string));
            dt.Columns.Add("idProv", typeof(string));
            dt.Columns.Add("tipoProv", typeof(string));
            dt.Columns.Add("denoProv", typeof(string));
            dt.Columns.Add("tipoComprobante", typeof(string));
            dt.Columns.Add("fechaRegistro", typeof(DateTime));
            dt.Columns.Add("establecimiento", typeof(string));
            dt.Columns.Add("puntoEmision", typeof(string));
            dt.Columns.Add("secuencial", typeof(string));
            dt.Columns.Add("baseNoGraIva", typeof(decimal));
            dt.Columns.Add("baseImponible", typeof(decimal));
            dt.Columns.Add("baseImpGrav", typeof(decimal));
            dt.Columns.Add("baseImpExe", typeof(decimal));
            dt.Columns.Add("montoIce", typeof(decimal));
            dt.Columns.Add("montoIva", typeof(decimal));
            dt.Columns.Add("Observacion", typeof(string));
        }

        /// <summary>
        /// Builds a fresh header table with the same twenty columns, used by NuevoCab when no
        /// header table is loaded.
        /// </summary>
        private DataTable CrearEsquemaCab()
        {
            var dt = new DataTable
            {
                Columns =
        {
            { "IdCab", typeof(int) },
            { "Anio", typeof(int) },
            { "Mes", typeof(int) },
            { "codSustento", typeof(string) },
            { "tpIdProv", typeof(string) },
            { "idProv", typeof(string) },
            { "tipoProv", typeof(string) },
            { "denoProv", typeof(string) },
            { "tipoComprobante", typeof(string) },
            { "fechaRegistro", typeof(DateTime) },
            { "establecimiento", typeof(string) },
            { "puntoEmision", typeof(string) },
            { "secuencial", typeof(string) },
            { "baseNoGraIva", typeof(decimal) },
            { "baseImponible", typeof(decimal) },
            { "baseImpGrav", typeof(decimal) },
            { "baseImpExe", typeof(decimal) },
            { "montoIce", typeof(decimal) },
            { "montoIva", typeof(decimal) },
            { "Observacion", typeof(string) }
        }
            };
            return dt;
        }

        /// <summary>
        /// Empty detail schema used when the period load returns null. Its names match those read
        /// by the detail grid setup, the validation and GuardarCambios.
        /// </summary>
        private DataTable CrearEsquemaDet()
        {
            var dt = new DataTable
            {
                Columns =
        {
            { "IdDet", typeof(int) },
            { "IdCab", typeof(int) },
            { "codigo", typeof(string) },          // 1=IVA | 2=Renta
            { "codigoRetencion", typeof(string) }, // ej: '332'
            { "baseImponible", typeof(decimal) },
            { "porcentajeRetener", typeof(decimal) },
            { "valorRetenido", typeof(decimal) }
        }
            };
            return dt;
        }


        #endregion

        /// <summary>
        /// Appends a header row with defaults and focuses it for editing. The row exists only in
        /// memory until Guardar.
        /// </summary>
        private void NuevoCab()
        {
            // Si no hay tabla cargada, construirla de cero
            if (_dtCab == null)
            {
                _dtCab = CrearEsquemaCab();
                _dtCab.TableName = "Cab";
                gcCab.DataSource = _dtCab;
                gvCab.PopulateColumns();
                ConfigurarColumnasCabecera();
            }

            // The new row carries a provisional negative IdCab, which the details entered under it
            // take, until Guardar stores the id returned by Agregar.
            var dr = _dtCab.NewRow();
            dr["IdCab"] = --_idCabNuevo;

            // Valores por defecto
            dr["Anio"] = _anio;        // 2025
            dr["Mes"] = _mes;          // 11
            dr["codSustento"] = "02";
            dr["tpIdProv"] = "01";     // RUC del banco
            dr["tipoProv"] = "01";
            dr["tipoComprobante"] = "07";

            dr["fechaRegistro"] = DateTime.Today;
            dr["establecimiento"] = "001";
            dr["puntoEmision"] = "001";
            dr["secuencial"] = "000000001";

            // Totales en 0 para evitar [DBNull]
            dr["baseNoGraIva"] = 0m;
            dr["baseImponible"] = 0m;
            dr["baseImpGrav"] = 0m;
            dr["baseImpExe"] = 0m;
            dr["montoIce"] = 0m;
            dr["montoIva"] = 0m;

            dr["idProv"] = "";     // RUC del banco se completa luego
            dr["denoProv"] = "";   // Nombre del banco
            dr["Observacion"] = "";

            // Adding the row gives it the state Added, which is how GuardarCambios routes it to
            // Agregar.
            _dtCab.Rows.Add(dr);
            // GetRowHandle turns the data-source index of the last row into a grid handle, so
            // focus lands on the new row even if the grid is sorted. ShowEditor then opens the
            // focused cell.
            gvCab.FocusedRowHandle = gvCab.GetRowHandle(_dtCab.Rows.Count - 1);
            gvCab.ShowEditor();
        }


        /// <summary>
        /// Sends the tracked changes to the data layer in a fixed order: header inserts and
        /// updates, header deletes, detail inserts and updates, detail deletes. It then accepts all
        /// changes and reloads. Headers go first so that details can be stored with real ids.
        /// </summary>
        private void GuardarCambios()
        {
            try
            {
                // Commits any cell still being edited into its DataRow. Without this, the last
                // typed value would be missing from both RowState and the values read below.
                gvCab.CloseEditor(); gvCab.UpdateCurrentRow();
                gvDet.CloseEditor(); gvDet.UpdateCurrentRow();

                var cab = _ds != null ? _ds.Tables["Cab"] : _dtCab;
                var det = _ds != null ? _ds.Tables["Det"] : _dtDet;

                // CAB
                foreach (DataRow r in cab.Rows)
                {
                    // Deleted rows fall through both branches, because their current values cannot
                    // be read. GetChanges handles them further down.
                    if (r.RowState == DataRowState.Added)
                    {
                        var o = new Entidades.Client.GalvefenRetencionCab
                        {
                            Anio = ToInt(r["Anio"]),
                            Mes = ToInt(r["Mes"]),
                            codempresa = VariablesGlobales.CodEmpresa,
                            codSustento = Nz(r["codSustento"]),
                            tpIdProv = Nz(r["tpIdProv"]),
                            idProv = Nz(r["idProv"]),
                            tipoProv = Nz(r["tipoProv"]),
                            denoProv = Nz(r["denoProv"]),
                            tipoComprobante = Nz(r["tipoComprobante"]),
                            fechaRegistro = ToDate(r["fechaRegistro"]),
                            establecimiento = Nz(r["establecimiento"]),
                            puntoEmision = Nz(r["puntoEmision"]),
                            secuencial = Nz(r["secuencial"]),
                            baseNoGraIva = ToDbl(r["baseNoGraIva"]),
                            baseImponible = ToDbl(r["baseImponible"]),
                            baseImpGrav = ToDbl(r["baseImpGrav"]),
                            baseImpExe = ToDbl(r["baseImpExe"]),
                            montoIce = ToDbl(r["montoIce"]),
                            montoIva = ToDbl(r["montoIva"]),
                            Observacion = r.Table.Columns.Contains("Observacion") ? Nz(r["Observacion"]) : ""
                        };
                        // The provisional id is kept before Agregar replaces it, so the details
                        // that point at it can be found. For example, if header -2 is stored as
                        // 57, every added detail with IdCab -2 moves to 57.
                        int idCabNuevo = ToInt(r["IdCab"]);
                        int newIdCab = o.Agregar();

                        // ⚠️ CLAVE: actualiza el IdCab en el DataRow para poder “enlazar” los detalles
                        r["IdCab"] = newIdCab;
                        // Accepting right after the id change leaves the row Unchanged, so the new
                        // id does not make it count as Modified and it is not sent to Modificar.
                        r.AcceptChanges();

                        // Actualizamos los detalles nuevos que llevan el IdCab provisional de esta cabecera
                        foreach (DataRow d in det.Rows)
                        {
                            if (d.RowState == DataRowState.Added)
                            {
                                // si IdCab es el provisional, lo fijamos al recién creado
                                if (ToInt(d["IdCab"]) == idCabNuevo)
                                    d["IdCab"] = newIdCab;
                            }
                        }
                    }
                    else if (r.RowState == DataRowState.Modified)
                    {
                        var o = new Entidades.Client.GalvefenRetencionCab
                        {
                            IdCab = ToInt(r["IdCab"]),
                            Anio = ToInt(r["Anio"]),
                            Mes = ToInt(r["Mes"]),
                            codempresa = VariablesGlobales.CodEmpresa,
                            codSustento = Nz(r["codSustento"]),
                            tpIdProv = Nz(r["tpIdProv"]),
                            idProv = Nz(r["idProv"]),
                            tipoProv = Nz(r["tipoProv"]),
                            denoProv = Nz(r["denoProv"]),
                            tipoComprobante = Nz(r["tipoComprobante"]),
                            fechaRegistro = ToDate(r["fechaRegistro"]),
                            establecimiento = Nz(r["establecimiento"]),
                            puntoEmision = Nz(r["puntoEmision"]),
                            secuencial = Nz(r["secuencial"]),
                            baseNoGraIva = ToDbl(r["baseNoGraIva"]),
                            baseImponible = ToDbl(r["baseImponible"]),
                            baseImpGrav = ToDbl(r["baseImpGrav"]),
                            baseImpExe = ToDbl(r["baseImpExe"]),
                            montoIce = ToDbl(r["montoIce"]),
                            montoIva = ToDbl(r["montoIva"]),
                            Observacion = r.Table.Columns.Contains("Observacion") ? Nz(r["Observacion"]) : ""
                        };
                        // Updates are keyed by the stored IdCab. The row stays Modified until the
                        // cab.AcceptChanges at the end.
                        o.Modificar();
                    }
                }

                // GetChanges returns a copy that holds only the deleted rows, or null when there
                // are none. Their id must be read through the Original version, because a deleted
                // row has no current version.
                var cabDel = cab.GetChanges(DataRowState.Deleted);
                if (cabDel != null)
                {
                    foreach (DataRow r in cabDel.Rows)
                    {
                        int id = ToInt(r["IdCab", DataRowVersion.Original]);
                        new Entidades.Client.GalvefenRetencionCab().Eliminar(id);
                    }
                }
                // This is read after the header inserts, so a focused header that was just stored
                // yields its real id rather than the provisional one.
                int idCabSel = GetIdCabSeleccionado();

                foreach (DataRow r in det.Rows)
                {
                    // This is the fallback for details still unlinked. They go to the focused
                    // header, or to its provisional id when that header is unsaved.
                    if (r.RowState == DataRowState.Added)
                    {
                        // si quedó DBNull o 0, lo enlazamos con la cabecera seleccionada        
                        if (r["IdCab"] == DBNull.Value || ToInt(r["IdCab"]) == 0)
                            r["IdCab"] = idCabSel;

                        // Each added detail is inserted with whatever IdCab it holds after the
                        // remapping above and the fallback just applied.
                        var o = new Entidades.GalvefenComprasRetencionDet
                        {
                            IdCab = ToInt(r["IdCab"]),
                            codigo = Nz(r["codigo"]),
                            codigoRetencion = Nz(r["codigoRetencion"]),
                            baseImponible = ToDbl(r["baseImponible"]),
                            porcentajeRetener = ToDbl(r["porcentajeRetener"]),
                            valorRetenido = ToDbl(r["valorRetenido"])
                        };
                        o.Agregar();
                        // Each detail is accepted right after its own insert, in the same way as
                        // headers.
                        r.AcceptChanges();

                    }
                    else if (r.RowState == DataRowState.Modified)
                    {
                        var o = new Entidades.GalvefenComprasRetencionDet
                        {
                            IdDet = ToInt(r["IdDet"]),
                            IdCab = ToInt(r["IdCab"]),
                            codigo = Nz(r["codigo"]),
                            codigoRetencion = Nz(r["codigoRetencion"]),
                            baseImponible = ToDbl(r["baseImponible"]),
                            porcentajeRetener = ToDbl(r["porcentajeRetener"]),
                            valorRetenido = ToDbl(r["valorRetenido"])
                        };
                        // Updates are keyed by the IdDet that came with the loaded row.
                        o.Modificar();
                    }
                }

                var detDel = det.GetChanges(DataRowState.Deleted);
                if (detDel != null)
                {
                    foreach (DataRow r in detDel.Rows)
                    {
                        // As with headers, the detail id comes from the Original version of the
                        // deleted row.
                        int id = ToInt(r["IdDet", DataRowVersion.Original]);
                        new Entidades.GalvefenComprasRetencionDet().Eliminar(id);
                    }
                }

                // AcceptChanges runs only after every data-layer call succeeds. Each inserted row is
                // accepted as soon as it is stored, so if a later call throws, the next save does
                // not insert it again.
                cab.AcceptChanges();
                det.AcceptChanges();
                XtraMessageBox.Show(this, "Cambios guardados correctamente.", "GALVEFEN", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The reload replaces both tables with what the data layer now returns, so
                // provisional ids and local row states disappear.
                CargarDatos();
            }
            catch (Exception ex)
            {
                // No reload happens on failure. The tables keep their pending changes, and inserts
                // already stored stay accepted, so the user can correct the data and save again.
                XtraMessageBox.Show(this, "Error al guardar:\n" + ex.Message, "GALVEFEN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        // Helpers para parsear
        private static string Nz(object v) => (v == null || v == DBNull.Value) ? "" : v.ToString().Trim();
        /// <summary>
        /// Turns a cell value into an int. Null or DBNull give 0, plain integer text parses
        /// directly, and text with a dot keeps only the part before it, so "1.00" gives 1 and
        /// "12.7" gives 12. Anything else that fails to parse gives 0.
        /// </summary>
        private static int ToInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (int.TryParse(v.ToString(), out var i)) return i;
            // por si viene "1.00"
            var txt = v.ToString();
            if (txt.Contains(".")) txt = txt.Split('.')[0];
            int.TryParse(txt, out i);
            return i;
        }
        /// <summary>
        /// Converts to double by formatting the value as text and parsing it back in the current
        /// culture. Null, DBNull or text that does not parse give 0.
        /// </summary>
        private static double ToDbl(object v)
        {
            if (v == null || v == DBNull.Value) return 0d;
            if (double.TryParse(v.ToString(), out var d)) return d;
            return 0d;
        }
        /// <summary>
        /// Null, DBNull or text that does not parse fall back to a fixed date, which
        /// Convert.ToDateTime parses from text in the current culture.
        /// </summary>
        private static DateTime ToDate(object v)
        {
            if (v == null || v == DBNull.Value) return Convert.ToDateTime("01/01/1901");
            if (DateTime.TryParse(v.ToString(), out var d)) return d;
            return Convert.ToDateTime("01/01/1901");
        }


        /// <summary>
        /// After confirmation, deletes the focused saved header and all its details by marking the
        /// rows Deleted and running the normal save path.
        /// </summary>
        private void EliminarSeleccionado()
        {
            int idCab = GetIdCabSeleccionado();
            // An unsaved header has a provisional negative id, so nothing happens. It is not
            // removed from the grid.
            if (idCab <= 0) return;

            if (XtraMessageBox.Show(this,
                "¿Eliminar la retención seleccionada (cabecera y detalles)?", "Confirmar",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            try
            {
                var tablaCab = _ds != null ? _ds.Tables["Cab"] : _dtCab;
                var tablaDet = _ds != null ? _ds.Tables["Det"] : _dtDet;

                // Eliminar detalles del Cab seleccionado (marca Deleted en memoria)
                var detRows = tablaDet.Select($"IdCab={idCab}");
                foreach (var dr in detRows)
                {
                    // Marcamos deleted; la baja en BD se hace en GuardarCambios
                    dr.Delete();
                }

                // Borrar cabecera (se marca Deleted en memoria)
                DataRow cabRow = tablaCab.Select($"IdCab={idCab}").FirstOrDefault();
                // If no header row matches, the header is left as it is, while any details found
                // above stay marked.
                if (cabRow != null) cabRow.Delete();

                // Guardar => elimina en BD y hace AcceptChanges
                GuardarCambios();
            }
            catch (Exception ex)
            {
                // GuardarCambios catches its own errors, so this handler only sees failures raised
                // while rows are being marked.
                XtraMessageBox.Show(this, "Error al eliminar:\n" + ex.Message, "GALVEFEN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



        /// <summary>
        /// Returns the focused header's IdCab: positive for a stored header, negative for one added
        /// by Nuevo, and 0 when nothing is focused or the value is DBNull or not an integer. The
        /// filter and delete treat 0 and negatives alike, while GvDet_ValidateRow and the save
        /// fallback also link details to a negative id.
        /// </summary>
        private int GetIdCabSeleccionado()
        {
            var row = gvCab.GetFocusedDataRow();
            if (row == null) return 0;
            if (row["IdCab"] == DBNull.Value) return 0;
            if (int.TryParse(row["IdCab"].ToString(), out int id)) return id;
            return 0;
        }

        // ====== VALIDACIÓN CABECERA ======
        private void GvCab_ValidateRow(object sender, DevExpress.XtraGrid.Views.Base.ValidateRowEventArgs e)
        {
            // Setting e.Valid to false keeps the user on the row, and SetColumnError marks the
            // offending cell. Every check runs, so several cells can be flagged at once.
            var dr = gvCab.GetDataRow(e.RowHandle);
            if (dr == null) return;

            // Values are trimmed before their length is checked, so surrounding spaces do not
            // count.
            string ruc = (dr["idProv"] ?? "").ToString().Trim();
            string deno = (dr["denoProv"] ?? "").ToString().Trim();
            string secuencial = (dr["secuencial"] ?? "").ToString().Trim();

            // (fijar siempre estos valores)
            dr["tipoComprobante"] = "07";
            dr["codSustento"] = "02";

            // The RUC must be exactly 13 digits: "1234567890001" passes, while "123456789" or text
            // with a letter fails.
            if (ruc.Length != 13 || !ruc.All(char.IsDigit))
            {
                e.Valid = false;
                gvCab.SetColumnError(gvCab.Columns["idProv"], "RUC del banco debe tener 13 dígitos.");
            }
            if (string.IsNullOrWhiteSpace(deno))
            {
                e.Valid = false;
                gvCab.SetColumnError(gvCab.Columns["denoProv"], "Nombre del banco requerido.");
            }
            // "000000001" passes; "12345" and "00000000A" fail.
            if (secuencial.Length != 9 || !secuencial.All(char.IsDigit))
            {
                e.Valid = false;
                gvCab.SetColumnError(gvCab.Columns["secuencial"], "Secuencial debe tener 9 dígitos.");
            }
        }
        // ====== VALIDACIÓN DETALLE ======
        private void GvDet_ValidateRow(object sender, DevExpress.XtraGrid.Views.Base.ValidateRowEventArgs e)
        {
            // Applies the same pattern to detail rows: each failing rule marks its cell and keeps
            // the user on the row.
            var dr = gvDet.GetDataRow(e.RowHandle);
            if (dr == null) return;

            // General: cada retención detalle debe estar bien formado
            string codigo = (dr["codigo"] ?? "").ToString().Trim(); // 1 IVA / 2 Renta
            string codigoRetencion = (dr["codigoRetencion"] ?? "").ToString().Trim();
            // Amounts go through SafeDec, so blank or unparseable cells count as 0 and fail the
            // greater-than-zero checks.
            decimal baseI = SafeDec(dr["baseImponible"]);
            decimal pct = SafeDec(dr["porcentajeRetener"]);
            decimal valor = SafeDec(dr["valorRetenido"]);

            // Codes are compared as trimmed text, so "1" passes but "01" or "3" fails.
            if (codigo != "1" && codigo != "2")
            {
                e.Valid = false;
                gvDet.SetColumnError(gvDet.Columns["codigo"], "Código debe ser 1 (IVA) o 2 (Renta).");
            }
            if (string.IsNullOrWhiteSpace(codigoRetencion))
            {
                e.Valid = false;
                gvDet.SetColumnError(gvDet.Columns["codigoRetencion"], "Código de retención requerido (ej: 332).");
            }
            if (baseI <= 0)
            {
                e.Valid = false;
                gvDet.SetColumnError(gvDet.Columns["baseImponible"], "Base imponible debe ser mayor a 0.");
            }
            if (pct <= 0)
            {
                e.Valid = false;
                gvDet.SetColumnError(gvDet.Columns["porcentajeRetener"], "Porcentaje debe ser mayor a 0.");
            }
            if (valor <= 0)
            {
                e.Valid = false;
                gvDet.SetColumnError(gvDet.Columns["valorRetenido"], "Valor retenido debe ser mayor a 0.");
            }

            // Enlazar a la cabecera seleccionada si el detalle quedó “suelto” (IdCab nulo/0)
            int idCab = GetIdCabSeleccionado();
            if (idCab != 0)
            {
                if (dr["IdCab"] == DBNull.Value || Convert.ToInt32(dr["IdCab"]) == 0)
                    dr["IdCab"] = idCab;
            }
        }

        /// <summary>
        /// Parses with the invariant culture first, and only when that yields 0 (a failed parse or
        /// a real zero) tries again with the current culture. Null or DBNull give 0, and text that
        /// neither culture parses, such as "abc", also ends as 0.
        /// </summary>
        private decimal SafeDec(object val)
        {
            if (val == null || val == DBNull.Value) return 0m;

            // Intentar parsear con punto decimal (invariante)
            decimal.TryParse(val.ToString(), System.Globalization.NumberStyles.Any,
                             System.Globalization.CultureInfo.InvariantCulture, out var d);
            if (d == 0)
            {
                // Intentar parsear con coma decimal (cultura actual)
                decimal.TryParse(val.ToString(), System.Globalization.NumberStyles.Any,
                                 System.Globalization.CultureInfo.CurrentCulture, out d);
            }
            return d;
        }

        /// <summary>
        /// Disposes the components container when one is set, then the base form, which disposes
        /// its child controls.
        /// </summary>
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 456);
            this.Name = "FrmGalvefenRetencionesCrud";
            this.Text = "FrmGalvefenRetencionesCrud";
            this.ResumeLayout(false);
        }
    }
}
