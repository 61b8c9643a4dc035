using System.Windows.Forms;
using DevExpress.XtraEditors;
using Entidades;

namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Permiso del perfil de la sesión para un evento de nómina
    /// (<see cref="RhNominaPermisoEvento.TienePermiso"/>); si no lo tiene, lo avisa.
    /// </summary>
    public static class PermisoNominaUI
    {
        public static bool Validar(Form dueno, string modalidad, string evento)
        {
            if (new RhNominaPermisoEvento().TienePermiso(VariablesGlobales.CodEmpresa, VariablesGlobales.Perfil, modalidad, evento))
                return true;
            XtraMessageBox.Show(dueno, "Su perfil no tiene permiso para este evento de nómina (" + modalidad + " / " + evento + ").",
                "Permisos de nómina", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }
}
