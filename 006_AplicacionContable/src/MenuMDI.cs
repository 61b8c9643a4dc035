using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AplicacionContable.NuevosForms;
using AplicacionContable.Utilidades;
using DevExpress.XtraEditors;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using SignalRBridge;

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

        /// <summary>Chat de la sesión (hub del Notifier que nombra el acceso); null si no conectó.</summary>
        internal ChatHubBridgeClient chat;
        internal Task conexionChat = Task.CompletedTask;

        public MenuMDI()
        {
            Text = "Bradaren - " + VariablesGlobales.NombreEmpresa + " - " + VariablesGlobales.Usuario;
            IsMdiContainer = true;
            Bounds = Screen.PrimaryScreen.WorkingArea;
            WindowState = FormWindowState.Maximized;
            MainMenuStrip = menu;
            Controls.Add(menu);
            Load += async (s, e) => await CargarMenuAsync();
            Load += (s, e) => conexionChat = ConectarChatAsync();
            FormClosed += (s, e) => chat?.Dispose();
        }

        /// <summary>
        /// Cliente del hub de chat del Notifier de la sesión (NotifierBaseUrl del acceso), con el JWT de
        /// la sesión; null si el acceso no trajo Notifier.
        /// </summary>
        internal static ChatHubBridgeClient CrearClienteChat()
        {
            if (string.IsNullOrWhiteSpace(VariablesGlobales.NotifierBaseUrl)) return null;
            return new ChatHubBridgeClient(VariablesGlobales.NotifierBaseUrl.TrimEnd('/') + "/hubs/chat", async () =>
            {
                if (!HttpFactory.JwtIsValid) await HttpFactory.TryRefreshJwtAsync();
                return HttpFactory.CurrentJwt;
            });
        }

        internal async Task ConectarChatAsync()
        {
            ChatHubBridgeClient cliente = CrearClienteChat();
            if (cliente == null) return;
            try
            {
                await cliente.StartAsync();
                chat = cliente;
            }
            catch (Exception ex)
            {
                // Sin chat la sesión sigue: las notas de un documento abren su propia conexión.
                AppLog.Error("No se pudo conectar el chat.", ex);
                cliente.Dispose();
            }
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
        /// Lleva el chat de operaciones a la conversación de un documento: la abre como hija (o activa
        /// la ya abierta). Devuelve false si el chat no está conectado; quien llama la abre por su cuenta.
        /// </summary>
        public async Task<bool> AbrirChatEnOperacionAsync(string tipo, string origenId, string ultimoMensajeId)
        {
            await conexionChat;
            if (chat == null || !chat.EstaConectado) return false;
            FrmChatOperacionDetalle frm = MdiChildren.OfType<FrmChatOperacionDetalle>()
                .FirstOrDefault(f => f.EsDe(tipo, origenId, VariablesGlobales.CodEmpresa));
            if (frm == null)
            {
                var operacion = new ChatOperacionDto { Codempresa = VariablesGlobales.CodEmpresa, Tipo = tipo ?? "", OrigenId = origenId ?? "" };
                frm = new FrmChatOperacionDetalle(operacion, chat, ultimoMensajeId) { MdiParent = this };
                frm.Show();
            }
            else
                frm.Activate();
            return true;
        }
    }
}
