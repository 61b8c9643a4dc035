using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Entidades.Client;

namespace AplicacionContable
{
    /// <summary>
    /// Ventana principal (MDI). Su menú sale de los formularios que el perfil de la sesión tiene
    /// en la empresa (api/formulario), agrupados por <c>grupo</c>; cada opción abre como hija el
    /// formulario cuyo nombre de clase trae la fila.
    /// </summary>
    public class MenuMDI : XtraForm
    {
        internal readonly MenuStrip menu = new MenuStrip();

        public MenuMDI()
        {
            Text = "Bradaren - " + VariablesGlobales.NombreEmpresa + " - " + VariablesGlobales.Usuario;
            IsMdiContainer = true;
            WindowState = FormWindowState.Maximized;
            MainMenuStrip = menu;
            Controls.Add(menu);
            Load += async (s, e) => await CargarMenuAsync();
        }

        internal async Task CargarMenuAsync()
        {
            DataTable formularios;
            try
            {
                formularios = await new Formulario().ObtenerTodosAsync(VariablesGlobales.Perfil, VariablesGlobales.CodEmpresa);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, "No se pudo cargar el menú: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            menu.Items.Clear();
            foreach (var grupo in formularios.AsEnumerable().GroupBy(f => f.Field<string>("grupo")))
            {
                var itemGrupo = new ToolStripMenuItem(grupo.Key);
                foreach (DataRow f in grupo)
                {
                    string nombre = f.Field<string>("nombre");
                    var item = new ToolStripMenuItem(f.Field<string>("descripcion"));
                    item.Click += (s, e) => AbrirFormulario(nombre);
                    itemGrupo.DropDownItems.Add(item);
                }
                menu.Items.Add(itemGrupo);
            }
        }

        /// <summary>Abre como hija MDI el formulario de esta aplicación cuya clase se llama <paramref name="nombre"/>.</summary>
        internal Form AbrirFormulario(string nombre)
        {
            Type tipo = typeof(MenuMDI).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == nombre && typeof(Form).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            if (tipo == null)
            {
                XtraMessageBox.Show(this, "El formulario " + nombre + " no está disponible en esta versión.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            var frm = (Form)Activator.CreateInstance(tipo);
            frm.MdiParent = this;
            frm.Show();
            return frm;
        }

        /// <summary>
        /// Lleva el chat de operaciones a la conversación de un documento. Esta ventana aún no
        /// tiene el chat: devuelve false y quien llama abre la conversación por su cuenta.
        /// </summary>
        public Task<bool> AbrirChatEnOperacionAsync(string tipo, string origenId, string ultimoMensajeId)
        {
            return Task.FromResult(false);
        }
    }
}
