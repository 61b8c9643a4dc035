// Sustituto de los controles comerciales DevExpress WinForms: textos de la grilla que el programa puede
// reemplazar asignando su propio localizador a GridLocalizer.Active.
namespace DevExpress.XtraGrid.Localization
{
    public enum GridStringId
    {
        FindControlFindPlaceholder
    }

    public class GridLocalizer
    {
        private static GridLocalizer active = new GridLocalizer();

        /// <summary>El localizador en uso; null vuelve al predeterminado.</summary>
        public static GridLocalizer Active
        {
            get => active;
            set => active = value ?? new GridLocalizer();
        }

        public virtual string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                case GridStringId.FindControlFindPlaceholder: return "Buscar...";
                default: return id.ToString();
            }
        }
    }
}
