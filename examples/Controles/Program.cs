// Ejemplo de WindowsControlLibrary5: una ventana con Rect2, Rect3 y Rect4 que abre Form1 y Form2.
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary5;
using WindowsControlLibrary6;

namespace Controles
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // A client width of 470 fits the three controls of width 140, 140 and 150 at x 10, 160
            // and 310, since 310 + 150 = 460 leaves a 10-pixel right margin. A height of 180 at y
            // 10 leaves 10 pixels below in the 200 height.
            var principal = new Form { Text = "Controles", ClientSize = new Size(470, 200) };
            principal.Controls.Add(new Rect2 { Location = new Point(10, 10), Size = new Size(140, 180) });
            principal.Controls.Add(new Rect3 { Location = new Point(160, 10), Size = new Size(140, 180) });
            principal.Controls.Add(new Rect4 { Location = new Point(310, 10), Size = new Size(150, 180), ColorRect = Color.Green });
            // Form1 and Form2 open only once the main window is shown. They are owned by it, so
            // they stay above it and close with it.
            principal.Shown += (s, e) =>
            {
                new Form1().Show(principal);
                new Form2().Show(principal);
            };
            Application.Run(principal);
        }
    }
}
