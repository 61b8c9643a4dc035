/*
 * Supplies Spanish placeholder text for the grid's find panel and defers every other grid string
 * to the base DevExpress localizer.
 */
using DevExpress.XtraGrid.Localization;

namespace AplicacionContable
{
    public class GridLocalizerBradaren : GridLocalizer
    {
        public override string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                case GridStringId.FindControlFindPlaceholder:
                   // Escaped quotes keep the sample search terms inside this single string
                   // literal.
                   return "Escribe partes de lo que buscas, separadas por espacio. Ejem. \"Car Mar\" = Carlos Martinez, \"1204 90\" = 1204567890";

                default:
                    // For other translations, use the base implementation
                    return base.GetLocalizedString(id);
            }
        }
    }
}
