/*
 * Shows unhandled UI-thread exceptions in a message box instead of ending the process, then runs
 * the given form as the main window.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace TorsaTor.Desktop;

public static class DesktopApplication
{
    public static void Initialize()
    {
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        Application.ThreadException += (_, e) =>
            XtraMessageBox.Show(e.Exception.Message, "TorsaTor");
    }

    public static void Run(DeskForm form, string[] args)
        => Application.Run(form);
}
