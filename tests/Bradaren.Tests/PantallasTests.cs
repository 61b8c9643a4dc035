/*
 * Checks the MDI menu built from api/formulario after logging in. As admin, every option is
 * clicked in turn and must open exactly one visible child form, in menu order. Logging in as
 * contador yields only the SRI group. A third test opens screens that are normally reached from
 * other screens. Ui.Correr's timer closes and records every modal dialog. DialogosAjenosASql
 * filters out the SQL connection message that each screen is allowed to show.
 */
using System.Linq;
using System.Windows.Forms;
using AplicacionContable;
using AplicacionContable.RecursosHumanos;
using Xunit;

namespace Bradaren.Tests
{
    public class PantallasTests
    {
        /// <summary>
        /// El menú sale de api/formulario (las 13 filas que ve el perfil ADMINISTRADOR en los datos del stand-in,
        /// agrupadas por grupo) y cada opción abre su pantalla como hija MDI; cada una carga sin más aviso que el de la
        /// conexión SQL.
        /// </summary>
        [Fact]
        public void Cada_opcion_del_menu_abre_y_carga_su_pantalla()
        {
            Ui.Correr(ui =>
            {
                Assert.Equal(DialogResult.OK, Ui.Ingresar(Ui.Clave).DialogResult);
                var menu = new MenuMDI();
                menu.Show();
                // The menu fills after the form is shown, so it is read only once items exist.
                Ui.Esperar(() => menu.menu.Items.Count > 0);
                // Only top-level items with children count as groups; other top-level items are
                // ignored.
                var grupos = menu.menu.Items.OfType<ToolStripMenuItem>().Where(g => g.DropDownItems.Count > 0).ToList();
                Assert.Equal(new[] { "Bancos", "Logística", "SRI", "Recursos Humanos" }, grupos.Select(g => g.Text));
                var opciones = grupos.SelectMany(g => g.DropDownItems.OfType<ToolStripMenuItem>()).ToList();
                Assert.Equal(13, opciones.Count);
                foreach (var opcion in opciones)
                {
                    int antes = menu.MdiChildren.Length;
                    // The exception is rewrapped with the option text and the exceptions caught
                    // from event handlers, so a failure names the screen that broke.
                    try { opcion.PerformClick(); }
                    catch (System.Exception ex) { throw new System.Exception(opcion.Text + ": " + string.Join(" | ", ui.Excepciones.Select(e => e.ToString())), ex); }
                    // Pumping messages for 300 ms lets the new child's load handlers run before
                    // the children are counted.
                    Ui.Bombear(300);
                    // The count must grow by exactly one per click; a click that opens nothing or
                    // several forms breaks the comparison.
                    Assert.Equal(antes + 1, menu.MdiChildren.Length);
                    Assert.True(menu.MdiChildren.Last().Visible, opcion.Text);
                }
                // MdiChildren follows opening order, so this list mirrors the menu grouped as
                // above.
                Assert.Equal(new[]
                {
                    "FrmConciliacionPendiente", "FrmCosteoGuiaAerea", "FrmDiagnosticoRetenciones", "FrmFormulario103",
                    "FrmFormulario104", "FrmGalvefenRetencionesCrud", "FrmAprobarHorasExtrasJornada", "FrmProcesoHorasExtras",
                    "FrmReversarHorasExtras", "FrmNominaUnificada", "FrmFiniquitoHistorico", "FrmRegistrarDispositivoReloj",
                    "FrmEnrolamientoRelojEmpresa"
                }, menu.MdiChildren.Select(f => f.GetType().Name));

                // Los diálogos que abre el enrolamiento.
                var enrolamiento = menu.MdiChildren.OfType<FrmEnrolamientoRelojEmpresa>().Single();
                // Both buttons open modal dialogs. The timer closes them and records "TypeName:
                // labels", which is why only the prefix is checked.
                Ui.Boton(enrolamiento, "2) Nuevo vinculo").PerformClick();
                Ui.Boton(enrolamiento, "5) Ver pendientes").PerformClick();
                Assert.Contains(ui.Dialogos, d => d.StartsWith("FrmVinculoEditor"));
                Assert.Contains(ui.Dialogos, d => d.StartsWith("FrmPendientesReloj"));

                Assert.Empty(ui.Excepciones);
                // The only dialogs tolerated are the SQL connection message and the Frm-prefixed
                // entries recorded for the two dialogs above.
                Assert.Empty(ui.DialogosAjenosASql().Where(d => !d.StartsWith("Frm")));
            });
        }

        /// <summary>El menú de otro perfil (CONTADOR) trae solo las pantallas que api/formulario le da: las del SRI.</summary>
        [Fact]
        public void El_menu_muestra_solo_las_pantallas_del_perfil()
        {
            Ui.Correr(ui =>
            {
                // The user name is passed as the second argument; the company is still Ui.Empresa.
                Assert.Equal(DialogResult.OK, Ui.Ingresar("clave456", "contador").DialogResult);
                var menu = new MenuMDI();
                menu.Show();
                Ui.Esperar(() => menu.menu.Items.Count > 0);
                var grupos = menu.menu.Items.OfType<ToolStripMenuItem>().Where(g => g.DropDownItems.Count > 0).ToList();
                Assert.Equal(new[] { "SRI" }, grupos.Select(g => g.Text));
                // The single SRI group must hold exactly 4 options.
                Assert.Equal(4, grupos[0].DropDownItems.Count);
            });
        }

        /// <summary>Las pantallas que se abren desde otras: jornadas indeterminadas, historial → contratos, texto local.</summary>
        [Fact]
        public void Las_pantallas_internas_abren_y_cargan()
        {
            Ui.Correr(ui =>
            {
                Assert.Equal(DialogResult.OK, Ui.Ingresar(Ui.Clave).DialogResult);
                var resolver = new FrmResolverJornadasIndeterminadas(11, 2025);
                resolver.Show();
                var historial = new FrmHistorialLaboral();
                historial.Show();
                // Contratos opens FrmEmpleadoContrato as an owned form rather than an MDI child,
                // so it is looked up in OwnedForms.
                Ui.Boton(historial, "Contratos").PerformClick();
                Ui.Bombear(300);
                Assert.Contains(historial.OwnedForms, f => f is FrmEmpleadoContrato && f.Visible);
                var texto = new FrmEnrolamientoRelojEmpresa.FrmPedirTextoLocal("Motivo (opcional):");
                texto.Show();
                Ui.Bombear(300);
                Assert.True(resolver.Visible && historial.Visible && texto.Visible);
                Assert.Empty(ui.Excepciones);
                // None of these screens may raise any dialog other than the SQL connection
                // message.
                Assert.Empty(ui.DialogosAjenosASql());
            });
        }
    }
}
