// Sustituto de los controles comerciales DevExpress WinForms: botones de editor, estilos de edición,
// columnas de listas de búsqueda y colección de elementos de combos.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo, Plus, Minus, SpinUp, SpinDown, SpinLeft, SpinRight, Close, OK, Delete, Search, Glyph, DropDown }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }

        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        public ButtonPredefines Kind { get; set; }

        /// <summary>Texto que muestra el botón sustituto.</summary>
        internal string Rotulo
        {
            get
            {
                // The stub shows each button kind as a short text caption, and Ellipsis, Glyph and
                // any kind not listed fall back to three dots. DevExpress paints a skinned image
                // for each kind instead.
                switch (Kind)
                {
                    case ButtonPredefines.Combo:
                    case ButtonPredefines.DropDown:
                    case ButtonPredefines.SpinDown: return "v";
                    case ButtonPredefines.SpinUp: return "^";
                    case ButtonPredefines.Plus: return "+";
                    case ButtonPredefines.Minus: return "-";
                    case ButtonPredefines.SpinLeft: return "<";
                    case ButtonPredefines.SpinRight: return ">";
                    case ButtonPredefines.Close:
                    case ButtonPredefines.Delete: return "x";
                    case ButtonPredefines.OK: return "ok";
                    case ButtonPredefines.Search: return "?";
                    default: return "...";
                }
            }
        }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        internal event EventHandler Cambiado;

        public void AddRange(EditorButton[] buttons)
        {
            foreach (var b in buttons) Items.Add(b);
            Cambiado?.Invoke(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); Cambiado?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Cambiado?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Cambiado?.Invoke(this, EventArgs.Empty); }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }

        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption, int width)
        {
            FieldName = fieldName;
            Caption = caption;
            Width = width;
        }

        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class LookUpColumnInfoCollection : Collection<LookUpColumnInfo>
    {
        /// <summary>La columna del campo dado; null si no hay.</summary>
        public LookUpColumnInfo this[string fieldName]
        {
            get
            {
                foreach (var c in Items) if (string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)) return c;
                return null;
            }
        }
    }

    /// <summary>
    /// This collection offers only Add, AddRange, Clear, Contains, IndexOf and enumeration.
    /// DevExpress's collection also has an indexer, Insert and Remove.
    /// </summary>
    public class ComboBoxItemCollection : IEnumerable<object>
    {
        private readonly List<object> items = new List<object>();

        internal event EventHandler Cambiado;

        public int Count => items.Count;

        public int Add(object item) { items.Add(item); Avisar(); return items.Count - 1; }

        public void AddRange(object[] values) { items.AddRange(values); Avisar(); }

        public void Clear() { items.Clear(); Avisar(); }

        public bool Contains(object item) => items.Contains(item);

        public int IndexOf(object item) => items.IndexOf(item);

        private void Avisar() => Cambiado?.Invoke(this, EventArgs.Empty);

        public IEnumerator<object> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
