// Sustituto de los controles comerciales DevExpress WinForms: la vista de la grilla (GridView) sobre el
// DataGridView de su GridControl. El manejador de fila (row handle) es el índice de la fila en la lista
// visible (filtrada y ordenada) del BindingSource, que es también el índice de la fila del DataGridView.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>
    /// BaseView and ColumnView carry only the grid link, a name and init hooks. GridView does all
    /// the work by driving the host's DataGridView, so row handles are plain BindingSource
    /// positions, with no negative handles for group or new-item rows. Filtering, totals,
    /// validation and export are implemented here rather than by the library.
    /// </summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; }

        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public abstract class ColumnView : BaseView
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum NewItemRowPosition { None, Top, Bottom }

    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }

    public class GridOptionsBehavior
    {
        private readonly GridView vista;
        private bool editable = true;
        private DefaultBoolean allowAddRows, allowDeleteRows;

        internal GridOptionsBehavior(GridView vista) { this.vista = vista; }

        public bool Editable { get => editable; set { editable = value; vista.AplicarOpciones(); } }
        /// <summary>Default: según NewItemRowPosition.</summary>
        public DefaultBoolean AllowAddRows { get => allowAddRows; set { allowAddRows = value; vista.AplicarOpciones(); } }
        /// <summary>Default: no se borran filas desde la grilla.</summary>
        public DefaultBoolean AllowDeleteRows { get => allowDeleteRows; set { allowDeleteRows = value; vista.AplicarOpciones(); } }
    }

    public class GridOptionsView
    {
        private readonly GridView vista;
        private bool columnAutoWidth = true, showAutoFilterRow, showFooter, showGroupPanel = true, showColumnHeaders = true, enableAppearanceEvenRow;
        private NewItemRowPosition newItemRowPosition;

        internal GridOptionsView(GridView vista) { this.vista = vista; }

        public bool ColumnAutoWidth { get => columnAutoWidth; set { columnAutoWidth = value; vista.AplicarOpciones(); } }
        /// <summary>
        /// In the library this shows a row of filter cells under the headers, one per column. Here
        /// it shows a single search box above the grid instead, and each space-separated word typed
        /// into it must appear in some visible column, as in a find panel.
        /// </summary>
        public bool ShowAutoFilterRow { get => showAutoFilterRow; set { showAutoFilterRow = value; vista.AplicarOpciones(); } }
        public bool ShowFooter { get => showFooter; set { showFooter = value; vista.AplicarOpciones(); } }
        /// <summary>La grilla sustituta no agrupa: el panel de agrupación no se muestra.</summary>
        public bool ShowGroupPanel { get => showGroupPanel; set => showGroupPanel = value; }
        public bool ShowColumnHeaders { get => showColumnHeaders; set { showColumnHeaders = value; vista.AplicarOpciones(); } }
        public bool EnableAppearanceEvenRow { get => enableAppearanceEvenRow; set { enableAppearanceEvenRow = value; vista.AplicarOpciones(); } }
        /// <summary>
        /// Top and Bottom both only switch on the DataGridView's new-row line, which always sits
        /// below the last row. The library puts the new item row above the data for Top.
        /// </summary>
        public NewItemRowPosition NewItemRowPosition { get => newItemRowPosition; set { newItemRowPosition = value; vista.AplicarOpciones(); } }
    }

    public class GridOptionsSelection
    {
        private readonly GridView vista;
        private bool multiSelect, enableAppearanceFocusedCell = true;
        private GridMultiSelectMode multiSelectMode;

        internal GridOptionsSelection(GridView vista) { this.vista = vista; }

        public bool MultiSelect { get => multiSelect; set { multiSelect = value; vista.ColumnaCambiada(null, true); } }
        public GridMultiSelectMode MultiSelectMode { get => multiSelectMode; set { multiSelectMode = value; vista.ColumnaCambiada(null, true); } }
        /// <summary>
        /// Only stored and never read here, so it changes nothing in this grid. In the library,
        /// false stops the focused cell from using its own appearance within the focused row.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get => enableAppearanceFocusedCell; set => enableAppearanceFocusedCell = value; }
    }

    public class GridView : ColumnView
    {
        private const string ColumnaSeleccion = "__seleccion";
        private GridControl conectada;
        private int iniciando;
        private bool pendiente, validando, filtrando;
        private int filaModificada = -1, filaEnfocada = GridControl.InvalidRowHandle, filaValidando = GridControl.InvalidRowHandle;
        private string activeFilterString = "", filtroPropio = "";
        private readonly HashSet<object> seleccion = new HashSet<object>();
        private readonly List<string> erroresFila = new List<string>();

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            OptionsBehavior = new GridOptionsBehavior(this);
            OptionsView = new GridOptionsView(this);
            OptionsSelection = new GridOptionsSelection(this);
        }

        public GridView(GridControl ownerGrid) : this()
        {
            GridControl = ownerGrid;
        }

        public GridColumnCollection Columns { get; }
        public GridOptionsBehavior OptionsBehavior { get; }
        public GridOptionsView OptionsView { get; }
        public GridOptionsSelection OptionsSelection { get; }

        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CancelEventHandler ShowingEditor;
        public event ValidateRowEventHandler ValidateRow;

        private DataGridView Rejilla => conectada?.Rejilla;
        private BindingSource Origen => conectada?.Origen;
        private bool Enlazada => conectada != null && Origen.DataSource != null;

        // ---------------------------------------------------------------- conexión con la grilla

        internal void Conectar()
        {
            conectada = GridControl;
            var g = Rejilla;
            g.CellFormatting += Rejilla_CellFormatting;
            g.CellValueChanged += Rejilla_CellValueChanged;
            g.CellBeginEdit += Rejilla_CellBeginEdit;
            g.RowValidating += Rejilla_RowValidating;
            g.UserAddedRow += Rejilla_UserAddedRow;
            g.CellContentClick += Rejilla_CellContentClick;
            g.ColumnHeaderMouseClick += Rejilla_ColumnHeaderMouseClick;
            g.CurrentCellDirtyStateChanged += Rejilla_CurrentCellDirtyStateChanged;
            g.DataError += Rejilla_DataError;
            g.ColumnWidthChanged += RepintarPie;
            g.Scroll += RepintarPie;
            Origen.PositionChanged += Origen_PositionChanged;
            Origen.ListChanged += Origen_ListChanged;
            conectada.Pie.Paint += Pie_Paint;
            conectada.Filtro.TextChanged += Filtro_TextChanged;
            EnlazarOrigen();
            AplicarOpciones();
            Reconstruir();
        }

        internal void Desconectar()
        {
            if (conectada == null) return;
            var g = Rejilla;
            g.CellFormatting -= Rejilla_CellFormatting;
            g.CellValueChanged -= Rejilla_CellValueChanged;
            g.CellBeginEdit -= Rejilla_CellBeginEdit;
            g.RowValidating -= Rejilla_RowValidating;
            g.UserAddedRow -= Rejilla_UserAddedRow;
            g.CellContentClick -= Rejilla_CellContentClick;
            g.ColumnHeaderMouseClick -= Rejilla_ColumnHeaderMouseClick;
            g.CurrentCellDirtyStateChanged -= Rejilla_CurrentCellDirtyStateChanged;
            g.DataError -= Rejilla_DataError;
            g.ColumnWidthChanged -= RepintarPie;
            g.Scroll -= RepintarPie;
            Origen.PositionChanged -= Origen_PositionChanged;
            Origen.ListChanged -= Origen_ListChanged;
            conectada.Pie.Paint -= Pie_Paint;
            conectada.Filtro.TextChanged -= Filtro_TextChanged;
            conectada = null;
        }

        /// <summary>Enlaza el BindingSource (y por él el DataGridView) al DataSource de la grilla.</summary>
        internal void EnlazarOrigen()
        {
            if (conectada == null) return;
            seleccion.Clear();
            filaModificada = -1;
            Rejilla.DataSource = null;
            // El filtro puesto por la grilla no pasa al origen nuevo.
            if (filtrando) Origen.RemoveFilter();
            filtrando = false;
            // El filtro que ya trae el origen (RowFilter de su DataView) se conserva.
            var vista = conectada.DataSource as DataView ?? (conectada.DataSource as DataTable)?.DefaultView;
            filtroPropio = vista?.RowFilter ?? "";
            Origen.DataSource = conectada.DataSource;
            if (vista != null && vista.RowFilter != filtroPropio) vista.RowFilter = filtroPropio;
            if (Origen.DataSource != null && Columns.Count == 0 && conectada.IsHandleCreated) PopulateColumns();
            Rejilla.DataSource = Origen.DataSource == null ? null : Origen;
            AplicarFiltro();
            Origen_PositionChanged(this, EventArgs.Empty);
            conectada.Pie.Invalidate();
        }

        /// <summary>Al crearse la grilla en pantalla: si nadie definió columnas, se muestran todas las del origen.</summary>
        internal void AlMostrar()
        {
            if (Enlazada && Columns.Count == 0) PopulateColumns();
            else Reconstruir();
        }

        public override void BeginInit() => iniciando++;

        public override void EndInit()
        {
            if (iniciando > 0) iniciando--;
            if (iniciando == 0 && pendiente) Reconstruir();
        }

        internal void ColumnaCambiada(GridColumn columna, bool estructura)
        {
            if (columna != null && !estructura && conectada != null && !pendiente)
            {
                var c = ColumnaRejilla(columna);
                if (c != null)
                {
                    c.HeaderText = columna.Caption;
                    if (OptionsView.ColumnAutoWidth) c.FillWeight = Math.Max(1, columna.Width);
                    else c.Width = Math.Max(5, columna.Width);
                }
                conectada.Pie.Invalidate();
                Rejilla.Invalidate();
                return;
            }
            Reconstruir();
        }

        /// <summary>Vuelve a crear las columnas del DataGridView a partir de las columnas visibles.</summary>
        internal void Reconstruir()
        {
            if (conectada == null || iniciando > 0 || conectada.Iniciando)
            {
                pendiente = true;
                return;
            }
            pendiente = false;
            var g = Rejilla;
            var actual = FocusedRowHandle;
            g.Columns.Clear();
            if (SeleccionConCasillas)
            {
                g.Columns.Add(new DataGridViewCheckBoxColumn
                {
                    Name = ColumnaSeleccion,
                    HeaderText = "",
                    Width = 28,
                    FillWeight = 10,
                    ReadOnly = true,
                    Frozen = true,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                });
            }
            var visibles = Columns.Where(c => c.Visible)
                .OrderBy(c => c.Fixed == FixedStyle.Left ? 0 : c.Fixed == FixedStyle.Right ? 2 : 1)
                .ThenBy(c => c.VisibleIndex).ToList();
            foreach (var columna in visibles)
            {
                var c = CrearColumna(columna);
                g.Columns.Add(c);
                if (columna.Fixed == FixedStyle.Left) c.Frozen = true;
            }
            AplicarOpciones();
            if (actual >= 0 && actual < RowCount) FocusedRowHandle = actual;
            conectada.Pie.Invalidate();
        }

        private DataGridViewColumn CrearColumna(GridColumn columna)
        {
            DataGridViewColumn c;
            var tipo = TipoCampo(columna.FieldName);
            switch (columna.ColumnEdit)
            {
                case RepositoryItemCheckEdit _:
                    c = new DataGridViewCheckBoxColumn();
                    break;
                case RepositoryItemLookUpEdit lookUp:
                    c = new DataGridViewComboBoxColumn
                    {
                        DataSource = lookUp.DataSource,
                        DisplayMember = lookUp.DisplayMember,
                        ValueMember = lookUp.ValueMember,
                        DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing,
                        FlatStyle = FlatStyle.Flat
                    };
                    break;
                case RepositoryItemComboBox combo:
                    var cc = new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing, FlatStyle = FlatStyle.Flat };
                    foreach (var item in combo.Items) cc.Items.Add(item);
                    c = cc;
                    break;
                default:
                    c = tipo == typeof(bool) && columna.ColumnEdit == null ? new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                    break;
            }
            c.Name = columna.Name;
            c.DataPropertyName = columna.FieldName;
            // El tipo del campo: con él la celda convierte lo escrito antes de pasarlo al origen.
            if (tipo != null && c is DataGridViewTextBoxColumn)
            {
                c.ValueType = tipo;
                // Una celda vacía vuelve al origen como DBNull (tablas) o null.
                c.DefaultCellStyle.NullValue = "";
                c.DefaultCellStyle.DataSourceNullValue = Origen.List is DataView ? (object)DBNull.Value : null;
            }
            c.HeaderText = columna.Caption;
            c.Tag = columna;
            c.ReadOnly = !columna.OptionsColumn.AllowEdit || (columna.ColumnEdit?.ReadOnly ?? false);
            c.SortMode = DataGridViewColumnSortMode.Automatic;
            if (OptionsView.ColumnAutoWidth) c.FillWeight = Math.Max(1, columna.Width);
            else c.Width = Math.Max(5, columna.Width);
            if (tipo != null && EsNumero(tipo)) c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            return c;
        }

        /// <summary>Aplica las opciones de comportamiento y presentación al DataGridView.</summary>
        internal void AplicarOpciones()
        {
            if (conectada == null) return;
            var g = Rejilla;
            bool agregar = OptionsBehavior.Editable && OptionsBehavior.AllowAddRows != DefaultBoolean.False
                && (OptionsBehavior.AllowAddRows == DefaultBoolean.True || OptionsView.NewItemRowPosition != NewItemRowPosition.None);
            g.ReadOnly = !OptionsBehavior.Editable;
            // Con ReadOnly general, las casillas de selección siguen respondiendo (se marcan por código).
            g.AllowUserToAddRows = agregar && Origen.AllowNew;
            g.AllowUserToDeleteRows = OptionsBehavior.Editable && OptionsBehavior.AllowDeleteRows == DefaultBoolean.True;
            // CellSelect is handled like RowSelect, because the DataGridView is kept in full-row
            // selection. The library selects single cells in that mode.
            g.MultiSelect = OptionsSelection.MultiSelect && !SeleccionConCasillas;
            g.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            g.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            // Even rows get this fixed color here. The library takes it from the view's EvenRow
            // appearance, which this stub does not have.
            g.AlternatingRowsDefaultCellStyle.BackColor = OptionsView.EnableAppearanceEvenRow ? Color.FromArgb(242, 246, 252) : Color.Empty;
            conectada.Pie.Visible = OptionsView.ShowFooter;
            if (conectada.BarraFiltro.Visible != OptionsView.ShowAutoFilterRow)
            {
                conectada.BarraFiltro.Visible = OptionsView.ShowAutoFilterRow;
                // The placeholder string becomes the search box's tooltip. In the library it is
                // shown as prompt text inside the empty find box.
                conectada.Ayuda.SetToolTip(conectada.Filtro, GridLocalizer.Active.GetLocalizedString(GridStringId.FindControlFindPlaceholder));
                if (!OptionsView.ShowAutoFilterRow) conectada.Filtro.Text = "";
            }
        }

        private bool SeleccionConCasillas => OptionsSelection.MultiSelect && OptionsSelection.MultiSelectMode == GridMultiSelectMode.CheckBoxRowSelect;

        // ---------------------------------------------------------------- filas y valores

        /// <summary>Número de filas visibles (después del filtro).</summary>
        public int RowCount => Enlazada ? Origen.Count : 0;

        public int FocusedRowHandle
        {
            get => Enlazada && Origen.Count > 0 && Origen.Position >= 0 ? Origen.Position : GridControl.InvalidRowHandle;
            set
            {
                if (!Enlazada || value < 0 || value >= Origen.Count) return;
                Origen.Position = value;
                var g = Rejilla;
                if (value < g.Rows.Count && g.Columns.Count > 0)
                {
                    var columna = g.CurrentCell?.ColumnIndex ?? PrimeraColumnaVisible();
                    if (columna >= 0)
                    {
                        try { g.CurrentCell = g.Rows[value].Cells[columna]; }
                        catch (InvalidOperationException) { }
                    }
                }
            }
        }

        public GridColumn FocusedColumn
        {
            get => Rejilla?.CurrentCell == null ? null : Rejilla.Columns[Rejilla.CurrentCell.ColumnIndex].Tag as GridColumn;
            set
            {
                var c = value == null ? null : ColumnaRejilla(value);
                int fila = FocusedRowHandle;
                if (c == null || fila < 0 || fila >= Rejilla.Rows.Count) return;
                Rejilla.CurrentCell = Rejilla.Rows[fila].Cells[c.Index];
            }
        }

        /// <summary>El objeto de datos de la fila (DataRowView para tablas).</summary>
        private object GetRow(int rowHandle) => Enlazada && rowHandle >= 0 && rowHandle < Origen.Count ? Origen[rowHandle] : null;

        public DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as DataRowView)?.Row;

        public DataRow GetFocusedDataRow() => GetDataRow(FocusedRowHandle);

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var fila = GetRow(rowHandle);
            if (fila == null || string.IsNullOrEmpty(fieldName)) return null;
            var propiedad = Propiedad(fieldName);
            return propiedad?.GetValue(fila);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column) => column == null ? null : GetRowCellValue(rowHandle, column.FieldName);

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            var fila = GetRow(rowHandle);
            var propiedad = fila == null ? null : Propiedad(fieldName);
            if (propiedad == null || propiedad.IsReadOnly) return;
            if (value != null && !(value is DBNull))
            {
                var tipo = Nullable.GetUnderlyingType(propiedad.PropertyType) ?? propiedad.PropertyType;
                if (tipo != typeof(object) && !tipo.IsInstanceOfType(value)) value = Convert.ChangeType(value, tipo);
            }
            else if (fila is DataRowView) value = DBNull.Value;
            propiedad.SetValue(fila, value);
            if (!(fila is DataRowView) && !(fila is INotifyPropertyChanged)) Origen.ResetItem(rowHandle);
            Rejilla?.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, Columns.ColumnByFieldName(fieldName), value));
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (column != null) SetRowCellValue(rowHandle, column.FieldName, value);
        }

        /// <summary>Manejador de la fila cuyo índice en el origen de datos es el dado.</summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            if (!Enlazada || dataSourceIndex < 0) return GridControl.InvalidRowHandle;
            object buscado = null;
            switch (conectada.DataSource)
            {
                case DataTable t when dataSourceIndex < t.Rows.Count: buscado = t.Rows[dataSourceIndex]; break;
                case DataView v when dataSourceIndex < v.Count: buscado = v[dataSourceIndex].Row; break;
                case System.Collections.IList l when dataSourceIndex < l.Count: buscado = l[dataSourceIndex]; break;
            }
            if (buscado == null) return GridControl.InvalidRowHandle;
            for (int i = 0; i < Origen.Count; i++)
                if (Equals(Clave(Origen[i]), Clave(buscado))) return i;
            return GridControl.InvalidRowHandle;
        }

        public int[] GetSelectedRows()
        {
            if (!Enlazada) return new int[0];
            if (!OptionsSelection.MultiSelect)
            {
                int f = FocusedRowHandle;
                return f >= 0 ? new[] { f } : new int[0];
            }
            if (SeleccionConCasillas)
            {
                var filas = new List<int>();
                for (int i = 0; i < Origen.Count; i++) if (seleccion.Contains(Clave(Origen[i]))) filas.Add(i);
                return filas.ToArray();
            }
            return Rejilla.SelectedRows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Index).OrderBy(i => i).ToArray();
        }

        /// <summary>Crea una columna visible por cada campo del origen de datos.</summary>
        public void PopulateColumns()
        {
            if (!Enlazada) return;
            iniciando++;
            try
            {
                Columns.Clear();
                foreach (PropertyDescriptor p in Origen.GetItemProperties(null))
                {
                    if (typeof(System.Collections.IList).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(byte[])) continue;
                    Columns.AddVisible(p.Name);
                }
            }
            finally { iniciando--; }
            Reconstruir();
        }

        /// <summary>Ajusta el ancho de cada columna a su contenido.</summary>
        public void BestFitColumns()
        {
            if (conectada == null) return;
            if (pendiente) Reconstruir();
            var fuente = Rejilla.Font;
            using (var negrita = new Font(fuente, FontStyle.Bold))
                foreach (DataGridViewColumn c in Rejilla.Columns)
                {
                    if (!(c.Tag is GridColumn columna)) continue;
                    // Ancho del título y de los textos mostrados (hasta 500 filas).
                    int ancho = TextRenderer.MeasureText(columna.Caption ?? "", negrita).Width + 24;
                    if (c is DataGridViewCheckBoxColumn) ancho = Math.Max(ancho, 40);
                    else
                        for (int f = 0; f < Math.Min(RowCount, 500); f++)
                            ancho = Math.Max(ancho, TextRenderer.MeasureText(TextoCelda(f, columna, GetRowCellValue(f, columna)), fuente).Width + 12);
                    columna.Width = Math.Min(400, ancho);
                }
        }

        public void RefreshData()
        {
            if (!Enlazada) return;
            Origen.ResetBindings(false);
            Rejilla.Invalidate();
            conectada.Pie.Invalidate();
        }

        public void ShowEditor()
        {
            if (Rejilla?.CurrentCell != null) Rejilla.BeginEdit(true);
        }

        /// <summary>Pasa el valor del editor abierto a la fila sin cerrarlo.</summary>
        public bool PostEditor()
        {
            if (Rejilla == null || !Rejilla.IsCurrentCellInEditMode) return true;
            return Rejilla.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>Pasa el valor del editor abierto a la fila y lo cierra.</summary>
        public void CloseEditor()
        {
            if (Rejilla == null || !Rejilla.IsCurrentCellInEditMode) return;
            Rejilla.EndEdit();
        }

        /// <summary>Valida la fila actual (ValidateRow) y, si es válida, confirma su edición en el origen.</summary>
        public bool UpdateCurrentRow()
        {
            if (!Enlazada) return true;
            CloseEditor();
            int fila = FocusedRowHandle;
            if (fila >= 0 && fila == filaModificada && !ValidarFila(fila)) return false;
            Origen.EndEdit();
            filaModificada = -1;
            conectada.Pie.Invalidate();
            return true;
        }

        /// <summary>Marca un error en una celda de la fila que se valida (o de la fila con foco).</summary>
        public void SetColumnError(GridColumn column, string errorText)
        {
            int fila = filaValidando != GridControl.InvalidRowHandle ? filaValidando : FocusedRowHandle;
            if (conectada == null || fila < 0 || fila >= Rejilla.Rows.Count) return;
            if (!string.IsNullOrEmpty(errorText)) erroresFila.Add(errorText);
            var c = column == null ? null : ColumnaRejilla(column);
            if (c == null) Rejilla.Rows[fila].ErrorText = errorText ?? "";
            else Rejilla.Rows[fila].Cells[c.Index].ErrorText = errorText ?? "";
        }

        /// <summary>Filtro con la sintaxis de criterios ("[Campo] = 5", "1=0"); vacío muestra todo.</summary>
        public string ActiveFilterString
        {
            get => activeFilterString;
            set
            {
                // The string is not parsed as criteria: it is wrapped in parentheses and handed to
                // BindingSource.Filter as an ADO.NET expression. It therefore only filters sources
                // whose list supports filtering, such as a DataTable or DataView, and a plain list
                // stays unfiltered; the library filters any source.
                activeFilterString = value ?? "";
                AplicarFiltro();
            }
        }

        // ---------------------------------------------------------------- exportación

        internal void ExportarXlsx(string ruta)
        {
            CloseEditor();
            var columnas = ColumnasVisibles();
            using (var libro = new XLWorkbook())
            {
                var hoja = libro.Worksheets.Add("Hoja1");
                for (int c = 0; c < columnas.Count; c++)
                {
                    hoja.Cell(1, c + 1).Value = columnas[c].Caption;
                    hoja.Cell(1, c + 1).Style.Font.Bold = true;
                }
                for (int f = 0; f < RowCount; f++)
                {
                    for (int c = 0; c < columnas.Count; c++)
                    {
                        var celda = hoja.Cell(f + 2, c + 1);
                        var valor = GetRowCellValue(f, columnas[c]);
                        if (EsNumero(valor?.GetType()) && !(columnas[c].ColumnEdit is RepositoryItemLookUpEdit))
                        {
                            celda.Value = Convert.ToDouble(valor);
                            var formato = FormatoExcel(columnas[c].DisplayFormat.FormatString);
                            if (formato != null) celda.Style.NumberFormat.Format = formato;
                        }
                        else if (valor is DateTime fecha)
                        {
                            celda.Value = fecha;
                            celda.Style.DateFormat.Format = fecha.TimeOfDay == TimeSpan.Zero ? "dd/MM/yyyy" : "dd/MM/yyyy HH:mm";
                        }
                        else if (valor is bool b) celda.Value = b;
                        else celda.Value = TextoCelda(f, columnas[c], valor);
                    }
                }
                if (OptionsView.ShowFooter)
                {
                    int filaPie = RowCount + 2;
                    for (int c = 0; c < columnas.Count; c++)
                    {
                        var texto = TextoPie(columnas[c]);
                        if (!string.IsNullOrEmpty(texto)) { hoja.Cell(filaPie, c + 1).Value = texto; hoja.Cell(filaPie, c + 1).Style.Font.Bold = true; }
                    }
                }
                hoja.Columns().AdjustToContents();
                libro.SaveAs(ruta);
            }
        }

        private static string FormatoExcel(string formato)
        {
            if (string.IsNullOrEmpty(formato)) return null;
            var f = formato.Trim('{', '}');
            if (f.StartsWith("0:")) f = f.Substring(2);
            if (f.Length >= 1 && (f[0] == 'n' || f[0] == 'N'))
            {
                int dec = f.Length > 1 && int.TryParse(f.Substring(1), out var d) ? d : 2;
                return dec == 0 ? "#,##0" : "#,##0." + new string('0', dec);
            }
            return null;
        }

        // ---------------------------------------------------------------- apoyo

        private List<GridColumn> ColumnasVisibles() => Rejilla == null
            ? Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList()
            : Rejilla.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => c.Tag as GridColumn).Where(c => c != null).ToList();

        private DataGridViewColumn ColumnaRejilla(GridColumn columna) =>
            Rejilla?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == columna);

        private int PrimeraColumnaVisible()
        {
            foreach (DataGridViewColumn c in Rejilla.Columns) if (c.Visible && c.Tag is GridColumn) return c.Index;
            return Rejilla.Columns.Count > 0 ? 0 : -1;
        }

        private PropertyDescriptor Propiedad(string campo)
        {
            if (!Enlazada) return null;
            var propiedades = Origen.GetItemProperties(null);
            return propiedades.Find(campo, true);
        }

        private Type TipoCampo(string campo)
        {
            var p = Propiedad(campo);
            return p == null ? null : Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
        }

        private static bool EsNumero(Type t) =>
            t == typeof(decimal) || t == typeof(double) || t == typeof(float) || t == typeof(int) || t == typeof(long) || t == typeof(short);

        /// <summary>Lo que identifica una fila aunque se reordene la lista: la DataRow o el objeto.</summary>
        private static object Clave(object fila) => fila is DataRowView drv ? drv.Row : fila;

        private void LimpiarErrores(int fila)
        {
            var r = Rejilla.Rows[fila];
            r.ErrorText = "";
            foreach (DataGridViewCell c in r.Cells) c.ErrorText = "";
        }

        /// <summary>Levanta ValidateRow; si la fila no es válida avisa y ofrece corregirla o descartar los cambios.</summary>
        private bool ValidarFila(int fila)
        {
            if (ValidateRow == null || validando) return true;
            validando = true;
            try
            {
                if (fila < Rejilla.Rows.Count) LimpiarErrores(fila);
                erroresFila.Clear();
                filaValidando = fila;
                var args = new ValidateRowEventArgs(fila, GetRow(fila));
                ValidateRow(this, args);
                if (args.Valid) return true;
                var texto = string.Join(Environment.NewLine, new[] { args.ErrorText }.Concat(erroresFila).Where(t => !string.IsNullOrEmpty(t)));
                // The question is asked every time a handler leaves Valid false. The library first
                // raises InvalidRowException, whose handler can pick another ExceptionMode to skip
                // or change this message, and that event does not exist in this stub.
                var respuesta = XtraMessageBox.Show(conectada.FindForm(),
                    (texto.Length > 0 ? texto : "La fila tiene valores no válidos.") + Environment.NewLine + Environment.NewLine + "¿Desea corregir los valores?",
                    "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (respuesta == DialogResult.Yes) return false;
                // Descartar: se deshace la edición pendiente de la fila.
                Rejilla.CancelEdit();
                Origen.CancelEdit();
                if (fila < Rejilla.Rows.Count) LimpiarErrores(fila);
                filaModificada = -1;
                return true;
            }
            finally
            {
                filaValidando = GridControl.InvalidRowHandle;
                validando = false;
            }
        }

        private string TextoCelda(int fila, GridColumn columna, object valor)
        {
            string texto = null;
            if (!string.IsNullOrEmpty(columna.DisplayFormat.FormatString)) texto = columna.DisplayFormat.Formatear(valor);
            else if (columna.ColumnEdit is RepositoryItemTextEdit rit && rit.Mask.UseMaskAsDisplayFormat) texto = FormatoMascara(rit, valor);
            else if (columna.ColumnEdit is RepositoryItemLookUpEdit lookUp) texto = lookUp.TextoDe(valor);
            if (texto == null) texto = valor == null || valor is DBNull ? "" : valor is DateTime d && d.TimeOfDay == TimeSpan.Zero ? d.ToShortDateString() : Convert.ToString(valor);
            if (CustomColumnDisplayText != null)
            {
                var args = new CustomColumnDisplayTextEventArgs(fila, columna, valor, texto);
                CustomColumnDisplayText(this, args);
                texto = args.DisplayText;
            }
            return texto;
        }

        private static string FormatoMascara(RepositoryItemTextEdit rit, object valor)
        {
            var formato = rit.Mask.FormatoVisible;
            if (formato == null || valor == null || valor is DBNull) return null;
            if (valor is string s)
            {
                // Máscara de dígitos sobre texto ("1" con "000" se ve "001").
                if (formato.All(ch => ch == '0') && s.Length > 0 && s.All(char.IsDigit)) return s.PadLeft(formato.Length, '0');
                return null;
            }
            return valor is IFormattable f ? f.ToString(formato, null) : null;
        }

        private string TextoPie(GridColumn columna)
        {
            var totales = columna.Totales.ToList();
            if (totales.Count == 0 || !Enlazada) return "";
            var partes = new List<string>();
            foreach (var t in totales)
            {
                var campo = string.IsNullOrEmpty(t.FieldName) ? columna.FieldName : t.FieldName;
                var valores = Enumerable.Range(0, Origen.Count).Select(i => GetRowCellValue(i, campo));
                try { partes.Add(t.Calcular(valores)); }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { }
            }
            // Several totals of one column are joined with two spaces on a single footer line. The
            // library shows each total item of a column on its own footer line.
            return string.Join("  ", partes);
        }

        private void AplicarFiltro()
        {
            if (!Enlazada) return;
            var partes = new List<string>();
            if (!string.IsNullOrWhiteSpace(activeFilterString)) partes.Add("(" + activeFilterString + ")");
            var texto = OptionsView.ShowAutoFilterRow ? conectada.Filtro.Text.Trim() : "";
            if (texto.Length > 0)
            {
                // Cada fragmento separado por espacio debe aparecer en alguna columna visible.
                var campos = ColumnasVisibles().Select(c => c.FieldName).Where(f => Propiedad(f) != null).ToList();
                foreach (var fragmento in texto.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var f = fragmento.Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
                    if (campos.Count > 0)
                        partes.Add("(" + string.Join(" OR ", campos.Select(c => "CONVERT([" + c + "], 'System.String') LIKE '%" + f + "%'")) + ")");
                }
            }
            // Sin filtro propio no se toca el del origen (un DataView puede traer el suyo).
            if (!Origen.SupportsFiltering || (partes.Count == 0 && !filtrando)) return;
            filtrando = partes.Count > 0;
            if (filtrando && filtroPropio.Length > 0) partes.Insert(0, "(" + filtroPropio + ")");
            try { Origen.Filter = partes.Count > 0 ? string.Join(" AND ", partes) : filtroPropio; }
            catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException || ex is ArgumentException || ex is InvalidOperationException)
            {
                Origen.Filter = "";
            }
            conectada.Pie.Invalidate();
        }

        // ---------------------------------------------------------------- eventos del DataGridView

        private void Rejilla_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= RowCount) return;
            var dgvColumna = Rejilla.Columns[e.ColumnIndex];
            if (dgvColumna.Name == ColumnaSeleccion)
            {
                e.Value = seleccion.Contains(Clave(Origen[e.RowIndex]));
                return;
            }
            if (!(dgvColumna.Tag is GridColumn columna)) return;
            bool editando = Rejilla.IsCurrentCellInEditMode && Rejilla.CurrentCell != null
                && Rejilla.CurrentCell.RowIndex == e.RowIndex && Rejilla.CurrentCell.ColumnIndex == e.ColumnIndex;
            if (dgvColumna is DataGridViewTextBoxColumn)
            {
                // Al editar se muestra el valor tal cual (sin separadores de miles), para que se lea de vuelta sin error.
                e.Value = !editando ? TextoCelda(e.RowIndex, columna, e.Value)
                    : e.Value is DateTime d ? (d.TimeOfDay == TimeSpan.Zero ? d.ToShortDateString() : d.ToString())
                    : e.Value is IFormattable f ? f.ToString(null, null) : e.Value is DBNull ? "" : Convert.ToString(e.Value);
                e.FormattingApplied = true;
            }
            var aspecto = new AppearanceObject();
            RowStyle?.Invoke(this, new RowStyleEventArgs(e.RowIndex, aspecto));
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(e.RowIndex, columna, GetRowCellValue(e.RowIndex, columna), aspecto));
            if (aspecto.HayBackColor) e.CellStyle.BackColor = aspecto.BackColor;
            if (aspecto.HayForeColor) e.CellStyle.ForeColor = aspecto.ForeColor;
            if (aspecto.HayFont) e.CellStyle.Font = aspecto.Font;
            var alineacion = aspecto.AlineacionCelda;
            if (alineacion.HasValue) e.CellStyle.Alignment = alineacion.Value;
        }

        private void Rejilla_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Casillas y listas pasan su valor al instante, como en la grilla original.
            if (Rejilla.IsCurrentCellDirty && (Rejilla.CurrentCell is DataGridViewCheckBoxCell || Rejilla.CurrentCell is DataGridViewComboBoxCell))
                Rejilla.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void Rejilla_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || !(Rejilla.Columns[e.ColumnIndex].Tag is GridColumn columna)) return;
            filaModificada = e.RowIndex;
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, columna, GetRowCellValue(e.RowIndex, columna)));
            conectada.Pie.Invalidate();
        }

        private void Rejilla_UserAddedRow(object sender, DataGridViewRowEventArgs e) => filaModificada = Math.Max(0, e.Row.Index - 1);

        private void Rejilla_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (ShowingEditor == null) return;
            var args = new CancelEventArgs();
            ShowingEditor(this, args);
            e.Cancel = args.Cancel;
        }

        private void Rejilla_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex != filaModificada || Rejilla.Rows[e.RowIndex].IsNewRow) return;
            if (!ValidarFila(e.RowIndex)) e.Cancel = true;
            else filaModificada = -1;
        }

        private void Rejilla_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= RowCount || Rejilla.Columns[e.ColumnIndex].Name != ColumnaSeleccion) return;
            var clave = Clave(Origen[e.RowIndex]);
            if (!seleccion.Remove(clave)) seleccion.Add(clave);
            Rejilla.InvalidateRow(e.RowIndex);
        }

        private void Rejilla_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (Rejilla.Columns[e.ColumnIndex].Name != ColumnaSeleccion || !Enlazada) return;
            // La cabecera de las casillas marca todas las filas visibles, o las desmarca si ya lo estaban.
            bool todas = Enumerable.Range(0, Origen.Count).All(i => seleccion.Contains(Clave(Origen[i])));
            for (int i = 0; i < Origen.Count; i++)
            {
                if (todas) seleccion.Remove(Clave(Origen[i]));
                else seleccion.Add(Clave(Origen[i]));
            }
            Rejilla.Invalidate();
        }

        private void Rejilla_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Un valor que la celda no sabe convertir: se deja sin mostrar el diálogo del DataGridView.
            e.ThrowException = false;
            if (e.Context.HasFlag(DataGridViewDataErrorContexts.Commit) && e.RowIndex >= 0)
                Rejilla.Rows[e.RowIndex].ErrorText = e.Exception?.Message ?? "";
        }

        private void Origen_PositionChanged(object sender, EventArgs e)
        {
            int actual = FocusedRowHandle;
            if (actual == filaEnfocada) return;
            int anterior = filaEnfocada;
            filaEnfocada = actual;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(anterior, actual));
        }

        private void Origen_ListChanged(object sender, ListChangedEventArgs e)
        {
            conectada?.Pie.Invalidate();
            if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType == ListChangedType.ItemDeleted) Origen_PositionChanged(sender, e);
        }

        private void Filtro_TextChanged(object sender, EventArgs e) => AplicarFiltro();

        private void RepintarPie(object sender, EventArgs e) => conectada?.Pie.Invalidate();

        private void Pie_Paint(object sender, PaintEventArgs e)
        {
            if (!OptionsView.ShowFooter || conectada == null) return;
            var g = Rejilla;
            foreach (DataGridViewColumn c in g.Columns)
            {
                if (!(c.Tag is GridColumn columna) || !c.Displayed) continue;
                var texto = TextoPie(columna);
                if (string.IsNullOrEmpty(texto)) continue;
                var zona = g.GetColumnDisplayRectangle(c.Index, false);
                var rect = new Rectangle(zona.Left + 2, 2, zona.Width - 4, conectada.Pie.Height - 4);
                TextRenderer.DrawText(e.Graphics, texto, conectada.Font, rect, conectada.ForeColor,
                    TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
