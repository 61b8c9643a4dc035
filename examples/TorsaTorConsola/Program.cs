// Ejemplo de TorsaTor.Desktop: la consola del técnico, DeskForm(false). El servidor HTTPS se escribe en la ventana.
using System;
using TorsaTor.Desktop;

namespace TorsaTorConsola
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            DesktopApplication.Initialize();
            DesktopApplication.Run(new DeskForm(false), args);
        }
    }
}
