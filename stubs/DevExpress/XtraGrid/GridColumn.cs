// Sustituto de los controles comerciales DevExpress WinForms: columnas de la grilla y sus totales.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.Data
{
    /// <summary>
    /// Columns only hold settings and pass every change to their view, which rebuilds the
    /// DataGridView columns for structural changes or otherwise just repaints. Footer totals are
    /// worked out by this code over the rows the view currently shows.
    /// </summary>
    public enum SummaryItemType { None, Sum, Min, Max, Count, Average, Custom }
}

namespace DevExpress.XtraGrid
{
    /// <summary>Un total del pie de la grilla: tipo, campo sobre el que se calcula y formato.</summary>
    public class GridColumnSummaryItem
    {
        private SummaryItemType summaryType;
        private string displayFormat = "";

        public GridColumnSummaryItem() { }

        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            this.summaryType = summaryType;
            FieldName = fieldName;
            this.displayFormat = displayFormat ?? "";
        }

        internal GridColumn Columna { get; set; }

        public string FieldName { get; set; }
        public SummaryItemType SummaryType { get => summaryType; set { summaryType = value; Columna?.AvisarCambio(false); } }
        public string DisplayFormat { get => displayFormat; set { displayFormat = value ?? ""; Columna?.AvisarCambio(false); } }

        /// <summary>Calcula el total sobre los valores dados y lo formatea.</summary>
        internal string Calcular(IEnumerable<object> valores)
        {
            var lista = valores.Where(v => v != null && !(v is DBNull)).ToList();
            object total;
            switch (summaryType)
            {
                case SummaryItemType.Count: total = lista.Count; break;
                case SummaryItemType.Sum: total = lista.Sum(v => Convert.ToDecimal(v)); break;
                case SummaryItemType.Average: total = lista.Count == 0 ? 0m : lista.Average(v => Convert.ToDecimal(v)); break;
                case SummaryItemType.Min: total = lista.Count == 0 ? null : lista.Min(); break;
                case SummaryItemType.Max: total = lista.Count == 0 ? null : lista.Max(); break;
                // Custom totals reach this branch and yield null, which ends up as empty footer
                // text. The library fills them through the view's CustomSummaryCalculate event,
                // which this stub does not raise.
                default: return null;
            }
            if (total == null) return "";
            if (string.IsNullOrEmpty(displayFormat)) return Convert.ToString(total);
            return displayFormat.Contains("{") ? string.Format(displayFormat, total) : ((IFormattable)total).ToString(displayFormat, null);
        }
    }

    public class GridColumnSummaryItemCollection : List<GridColumnSummaryItem>
    {
        private readonly GridColumn columna;

        internal GridColumnSummaryItemCollection(GridColumn columna) { this.columna = columna; }

        public GridColumnSummaryItem Add(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            var item = new GridColumnSummaryItem(summaryType, fieldName, displayFormat) { Columna = columna };
            Add(item);
            columna.AvisarCambio(false);
            return item;
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        private readonly GridColumn columna;
        private bool allowEdit = true;

        internal OptionsColumn(GridColumn columna) { this.columna = columna; }

        public bool AllowEdit { get => allowEdit; set { allowEdit = value; columna.AvisarCambio(true); } }
    }

    public class GridColumn
    {
        private string fieldName = "", caption, name;
        private bool visible;
        private int visibleIndex = -1, width = 75;
        private FixedStyle fixedStyle;
        private RepositoryItem columnEdit;

        public GridColumn()
        {
            OptionsColumn = new OptionsColumn(this);
            SummaryItem = new GridColumnSummaryItem { Columna = this };
            Summary = new GridColumnSummaryItemCollection(this);
        }

        /// <summary>La vista dueña (la pone la colección de columnas).</summary>
        public GridView View { get; internal set; }

        public string Name { get => name ?? "col" + fieldName; set => name = value; }

        public string FieldName { get => fieldName; set { fieldName = value ?? ""; AvisarCambio(true); } }

        public string Caption { get => string.IsNullOrEmpty(caption) ? fieldName : caption; set { caption = value; AvisarCambio(false); } }

        public bool Visible
        {
            get => visible;
            set
            {
                if (value == visible) return;
                Ubicar(value ? int.MaxValue : -1);
                AvisarCambio(true);
            }
        }

        /// <summary>Posición entre las columnas visibles; las demás se corren. Menor que 0 oculta la columna.</summary>
        public int VisibleIndex
        {
            get => visibleIndex;
            set
            {
                Ubicar(value);
                AvisarCambio(true);
            }
        }

        private void Ubicar(int posicion)
        {
            visible = posicion >= 0;
            if (View == null)
            {
                visibleIndex = visible ? (posicion == int.MaxValue ? 0 : posicion) : -1;
                return;
            }
            var orden = View.Columns.Where(c => c.visible && c != this).OrderBy(c => c.visibleIndex).ToList();
            if (visible) orden.Insert(Math.Min(posicion, orden.Count), this);
            else visibleIndex = -1;
            for (int i = 0; i < orden.Count; i++) orden[i].visibleIndex = i;
        }

        public int Width { get => width; set { width = value; AvisarCambio(false); } }

        public FixedStyle Fixed { get => fixedStyle; set { fixedStyle = value; AvisarCambio(true); } }

        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; AvisarCambio(true); } }

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public OptionsColumn OptionsColumn { get; }

        public GridColumnSummaryItem SummaryItem { get; }

        public GridColumnSummaryItemCollection Summary { get; }

        /// <summary>Totales de la columna: el SummaryItem (si tiene tipo) y los de Summary.</summary>
        internal IEnumerable<GridColumnSummaryItem> Totales
        {
            get
            {
                if (SummaryItem.SummaryType != SummaryItemType.None) yield return SummaryItem;
                foreach (var s in Summary) if (s.SummaryType != SummaryItemType.None) yield return s;
            }
        }

        /// <summary>estructura: cambia qué columnas/celdas hay; si no, basta repintar.</summary>
        internal void AvisarCambio(bool estructura) => View?.ColumnaCambiada(this, estructura);

        public override string ToString() => Caption;
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> columnas = new List<GridColumn>();
        private readonly GridView vista;

        internal GridColumnCollection(GridView vista) { this.vista = vista; }

        public int Count => columnas.Count;

        public GridColumn this[int index] => columnas[index];

        /// <summary>La columna con ese FieldName (o ese Name); null si no hay.</summary>
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName) ?? columnas.FirstOrDefault(c => c.Name == fieldName);

        public GridColumn ColumnByFieldName(string fieldName) =>
            columnas.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));

        public GridColumn Add(GridColumn column)
        {
            column.View = vista;
            columnas.Add(column);
            vista.ColumnaCambiada(column, true);
            return column;
        }

        public GridColumn AddVisible(string fieldName) => AddVisible(fieldName, null);

        public GridColumn AddVisible(string fieldName, string caption)
        {
            var columna = new GridColumn { FieldName = fieldName, Caption = caption };
            columna.View = vista;
            columna.Visible = true;
            return Add(columna);
        }

        public void Clear()
        {
            foreach (var c in columnas) c.View = null;
            columnas.Clear();
            vista.ColumnaCambiada(null, true);
        }

        public IEnumerator<GridColumn> GetEnumerator() => columnas.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
