// Sustituto de los controles comerciales DevExpress WinForms: el formulario base (un Form común).
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }
}
