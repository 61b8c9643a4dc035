// Sustituto de los controles comerciales DevExpress WinForms: la grilla. GridControl aloja un DataGridView
// enlazado a su DataSource por un BindingSource; su vista principal (GridView) define columnas, opciones,
// eventos y exportación. Encima, una caja de filtro (ShowAutoFilterRow); debajo, el pie con los totales.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// The grid control is a plain WinForms Control that hosts a DataGridView, a search box and a
    /// footer panel instead of painting its own cells. Only a GridView set as MainView is wired to
    /// them; any other BaseView is just stored, and ExportToXlsx throws for it.
    /// </summary>
    public class ViewCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] vistas)
        {
            foreach (var v in vistas) if (!Contains(v)) Add(v);
        }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (var i in items) Add(i);
        }
    }

    public class GridControl : Control, ISupportInitialize
    {
        /// <summary>Manejador de fila que no corresponde a ninguna fila.</summary>
        public const int InvalidRowHandle = int.MinValue;

        private object dataSource;
        private BaseView mainView;
        private int iniciando;

        public GridControl()
        {
            Rejilla = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 24,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = SystemColors.Window,
                BorderStyle = BorderStyle.None,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2
            };
            Origen = new BindingSource();
            Filtro = new TextBox { Dock = DockStyle.Fill };
            BarraFiltro = new Panel { Dock = DockStyle.Top, Height = Filtro.PreferredHeight + 4, Padding = new Padding(2), Visible = false };
            BarraFiltro.Controls.Add(Filtro);
            BarraFiltro.Controls.Add(new Label { Text = "Buscar:", Dock = DockStyle.Left, AutoSize = false, Width = 52, TextAlign = ContentAlignment.MiddleLeft });
            Pie = new PanelDoble { Dock = DockStyle.Bottom, Height = 22, Visible = false, BackColor = SystemColors.Control };
            Controls.Add(Rejilla);
            Controls.Add(BarraFiltro);
            Controls.Add(Pie);
            Size = new Size(400, 200);
        }

        internal DataGridView Rejilla { get; }
        internal BindingSource Origen { get; }
        internal TextBox Filtro { get; }
        internal Panel BarraFiltro { get; }
        internal ToolTip Ayuda { get; } = new ToolTip();
        internal Panel Pie { get; }
        internal bool Iniciando => iniciando > 0;

        /// <summary>Lista, DataTable o DataView que muestra la vista principal.</summary>
        [AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                (mainView as GridView)?.EnlazarOrigen();
            }
        }

        public BaseView MainView
        {
            get => mainView;
            set
            {
                if (mainView == value) return;
                (mainView as GridView)?.Desconectar();
                mainView = value;
                if (value == null) return;
                value.GridControl = this;
                if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                (value as GridView)?.Conectar();
            }
        }

        public ViewCollection ViewCollection { get; } = new ViewCollection();

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        /// <summary>Escribe lo que muestra la vista principal en un libro de Excel (ClosedXML).</summary>
        public void ExportToXlsx(string filePath)
        {
            if (!(mainView is GridView vista)) throw new InvalidOperationException("La grilla no tiene una vista principal.");
            vista.ExportarXlsx(filePath);
        }

        public void BeginInit() => iniciando++;

        public void EndInit()
        {
            if (iniciando > 0) iniciando--;
            if (iniciando == 0) (mainView as GridView)?.Reconstruir();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            (mainView as GridView)?.AlMostrar();
        }

        /// <summary>Panel sin parpadeo para el pie de totales.</summary>
        private sealed class PanelDoble : Panel
        {
            public PanelDoble() { DoubleBuffered = true; ResizeRedraw = true; }
        }
    }
}
