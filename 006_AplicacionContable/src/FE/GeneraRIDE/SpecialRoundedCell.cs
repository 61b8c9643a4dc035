/*
 * Strokes a rounded rectangle inset 1.5 points on each side of the cell, with a 4-point corner
 * radius, on the table's background canvas at index 1.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace GeneraRIDE
{
    internal class SpecialRoundedCell : IPdfPCellEvent
    {
        public void CellLayout(PdfPCell cell, Rectangle rect, PdfContentByte[] canvas)
        {
            PdfContentByte borderCanvas = canvas[1];
            borderCanvas.RoundRectangle(
                rect.Left + 1.5f,
                rect.Bottom + 1.5f,
                rect.Width - 3,
                rect.Height - 3,
                4f
            );
            borderCanvas.Stroke();
        }
    }
}
