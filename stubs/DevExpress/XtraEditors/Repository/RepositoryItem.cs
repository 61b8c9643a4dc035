// Sustituto de los controles comerciales DevExpress WinForms: las "Properties" de los editores
// (RepositoryItem*). Un editor las aplica a su control WinForms interno; una columna de grilla
// (GridColumn.ColumnEdit) las usa para elegir su tipo de celda.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, Simple, Numeric, DateTime, RegEx }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; } = "";
        public bool UseMaskAsDisplayFormat { get; set; }

        /// <summary>Formato .NET equivalente a la máscara, para mostrar el valor ("n2", "dd/MM/yyyy", "000").</summary>
        internal string FormatoVisible
        {
            get
            {
                if (string.IsNullOrEmpty(EditMask)) return null;
                if (MaskType != MaskType.Simple) return EditMask;
                // Máscara simple de dígitos ("000"): se muestra como número con ceros a la izquierda.
                foreach (var c in EditMask) if (c != '0' && c != '9') return null;
                return new string('0', EditMask.Length);
            }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;
        private int suspendido;

        public RepositoryItem()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => AvisarCambio();
        }

        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public AppearanceObject Appearance { get; }
        public bool ReadOnly { get => readOnly; set { readOnly = value; AvisarCambio(); } }

        /// <summary>Lo escucha el editor dueño para volver a aplicar las propiedades.</summary>
        internal event EventHandler Cambiado;

        protected void AvisarCambio()
        {
            if (suspendido == 0) Cambiado?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit() => suspendido++;

        public void EndInit()
        {
            if (suspendido > 0) suspendido--;
            AvisarCambio();
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;
        private bool useSystemPasswordChar;

        public int MaxLength { get => maxLength; set { maxLength = value; AvisarCambio(); } }
        public bool UseSystemPasswordChar { get => useSystemPasswordChar; set { useSystemPasswordChar = value; AvisarCambio(); } }
        public MaskProperties Mask { get; } = new MaskProperties();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = "";

        public string Caption { get => caption; set { caption = value; AvisarCambio(); } }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using DevExpress.XtraEditors.Controls;

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles textEditStyle;

        public RepositoryItemButtonEdit()
        {
            Buttons.Cambiado += (s, e) => AvisarCambio();
        }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; AvisarCambio(); } }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private decimal increment = 1m, minValue, maxValue;
        private bool isFloatValue = true;

        public decimal Increment { get => increment; set { increment = value; AvisarCambio(); } }
        public bool IsFloatValue { get => isFloatValue; set { isFloatValue = value; AvisarCambio(); } }
        /// <summary>Con MinValue = MaxValue = 0 no hay límites.</summary>
        public decimal MinValue { get => minValue; set { minValue = value; AvisarCambio(); } }
        public decimal MaxValue { get => maxValue; set { maxValue = value; AvisarCambio(); } }
    }

    /// <summary>
    /// This class adds nothing to the button-edit properties, and the same is true of the time item
    /// below. DevExpress's calculator and time items have settings of their own, such as precision
    /// and time format.
    /// </summary>
    public class RepositoryItemCalcEdit : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        private object nullDate;

        public object NullDate { get => nullDate; set { nullDate = value; AvisarCambio(); } }
        /// <summary>
        /// CalendarTimeEditing and the two Vista settings are only stored: they raise no change and
        /// the date editor never reads them. DevExpress uses them to add time editing to the
        /// calendar.
        /// </summary>
        public DevExpress.Utils.DefaultBoolean CalendarTimeEditing { get; set; }
        public DevExpress.Utils.DefaultBoolean VistaDisplayMode { get; set; }
        public DevExpress.Utils.DefaultBoolean VistaEditTime { get; set; }
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox()
        {
            Items.Cambiado += (s, e) => AvisarCambio();
        }

        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        private object dataSource;
        private string displayMember = "", valueMember = "", nullText = "";

        public object DataSource { get => dataSource; set { dataSource = value; AvisarCambio(); } }
        public string DisplayMember { get => displayMember; set { displayMember = value ?? ""; AvisarCambio(); } }
        public string ValueMember { get => valueMember; set { valueMember = value ?? ""; AvisarCambio(); } }
        public string NullText { get => nullText; set { nullText = value ?? ""; AvisarCambio(); } }
        public bool ShowHeader { get; set; } = true;
        public int DropDownRows { get; set; } = 7;
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();

        /// <summary>Una columna de lista por cada campo del origen de datos.</summary>
        public void PopulateColumns()
        {
            Columns.Clear();
            foreach (PropertyDescriptor p in Propiedades()) Columns.Add(new LookUpColumnInfo(p.Name, p.Name, 0));
        }

        /// <summary>Filas (u objetos) del origen de datos.</summary>
        internal IList Filas()
        {
            if (dataSource is IListSource fuente) return fuente.GetList();
            return dataSource as IList;
        }

        internal PropertyDescriptorCollection Propiedades()
        {
            var filas = Filas();
            if (filas is ITypedList tipada) return tipada.GetItemProperties(null);
            if (filas != null && filas.Count > 0) return TypeDescriptor.GetProperties(filas[0]);
            return PropertyDescriptorCollection.Empty;
        }

        /// <summary>Lo que se muestra para el valor dado (DisplayMember de la fila cuyo ValueMember coincide).</summary>
        internal string TextoDe(object valor)
        {
            if (valor == null || valor is DBNull) return nullText;
            var filas = Filas();
            var props = Propiedades();
            var pValor = string.IsNullOrEmpty(valueMember) ? null : props.Find(valueMember, true);
            var pTexto = string.IsNullOrEmpty(displayMember) ? null : props.Find(displayMember, true);
            if (filas == null || pValor == null) return Convert.ToString(valor);
            foreach (var f in filas)
            {
                var v = pValor.GetValue(f);
                if (Equals(v, valor) || Convert.ToString(v) == Convert.ToString(valor))
                    return Convert.ToString(pTexto != null ? pTexto.GetValue(f) : v);
            }
            return Convert.ToString(valor);
        }
    }
}
