using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AplicacionContable;
using AplicacionContable.NuevosForms;
using AplicacionContable.Utilidades;
using DevExpress.XtraEditors;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using SignalRBridge;
using Xunit;

namespace Bradaren.Tests
{
    /// <summary>Necesita además el stand-in del Notifier ("notificador" en 127.0.0.1:5083, el NotifierBaseUrl del acceso).</summary>
    public class ChatOperacionTests
    {
        private static void Esperar(Task tarea)
        {
            Ui.Esperar(() => tarea.IsCompleted);
            tarea.GetAwaiter().GetResult();
        }

        /// <summary>
        /// El botón "Notas" de un documento abre, desde la ventana principal, su conversación en el chat de
        /// operaciones: lo que anotó otra persona sale en el historial y queda leído (ella lo ve), lo que se
        /// escribe le llega, y lo que ella escribe llega a la ventana abierta (no lo de otro documento).
        /// </summary>
        [Fact]
        public void Las_notas_de_un_documento_se_leen_y_se_escriben_en_el_chat_de_operaciones()
        {
            Ui.Correr(ui =>
            {
                string origen = new Random().Next(100000, 999999).ToString();
                Assert.Equal(DialogResult.OK, Ui.Ingresar(Ui.Clave).DialogResult);
                Assert.Equal("http://127.0.0.1:5083/", VariablesGlobales.NotifierBaseUrl);
                var menu = new MenuMDI();
                menu.Show();
                Ui.Esperar(() => menu.chat != null);

                // La contadora, desde su propio cliente del chat.
                AuthLoginResponseDto suya = Ui.Esperar(new AuthApiClient().LoginAsync("contador", "clave456", 1));
                var otra = new ChatHubBridgeClient(suya.NotifierBaseUrl.TrimEnd('/') + "/hubs/chat", () => Task.FromResult(suya.AccessToken));
                var recibidos = new ConcurrentQueue<ChatMessagePayload>();
                var lecturas = new ConcurrentQueue<ChatReadUpdate>();
                otra.MensajeRecibido += recibidos.Enqueue;
                otra.LecturaActualizada += lecturas.Enqueue;
                Esperar(otra.StartAsync());
                Esperar(otra.JoinRoomAsync(FrmChatOperacionDetalle.SalaOperaciones));
                var documento = new ChatOperationInfo { Tipo = "FV", OrigenId = origen, CodEmpresa = 1 };
                ChatAck pregunta = Ui.Esperar(otra.SendOperationMessageAsync("operaciones", "¿Se aplicó el descuento?", documento));

                // El documento con su botón, como hijo de la ventana principal.
                var frmDocumento = new Form { MdiParent = menu };
                var boton = new SimpleButton();
                frmDocumento.Controls.Add(boton);
                frmDocumento.Show();
                var notas = new ChatNotasDocumentoHelper(boton, frmDocumento, "FV", () => int.Parse(origen), () => VariablesGlobales.CodEmpresa);
                notas.Actualizar();
                Ui.Esperar(() => boton.Enabled);
                Assert.Equal("Notas (1)", boton.Text);
                boton.PerformClick();
                Ui.Esperar(() => menu.MdiChildren.OfType<FrmChatOperacionDetalle>().Any());
                FrmChatOperacionDetalle chat = menu.MdiChildren.OfType<FrmChatOperacionDetalle>().Single();

                Ui.Esperar(() => chat.lstMensajes.Items.Count == 1);
                Assert.EndsWith("Contadora: ¿Se aplicó el descuento?", (string)chat.lstMensajes.Items[0]);
                Ui.Esperar(() => lecturas.Any(l => l.Seq >= pregunta.Seq));
                Assert.Equal(0, Ui.Esperar(menu.chat.GetUnreadAsync("operaciones")).NoLeidos);

                chat.txtMensaje.Text = "Sí, el 5 %";
                chat.btnEnviar.PerformClick();
                Ui.Esperar(() => recibidos.Any(m => m.Mensaje == "Sí, el 5 %" && m.Operacion?.OrigenId == origen && m.RemitenteLogin == "admin"));

                Ui.Esperar(otra.SendOperationMessageAsync("operaciones", "Otro documento", new ChatOperationInfo { Tipo = "FV", OrigenId = origen + "9", CodEmpresa = 1 }));
                ChatAck gracias = Ui.Esperar(otra.SendOperationMessageAsync("operaciones", "Gracias", documento));
                Ui.Esperar(() => chat.lstMensajes.Items.Count == 3);
                Ui.Bombear(300);
                Assert.Equal(3, chat.lstMensajes.Items.Count);
                Assert.EndsWith("Contadora: Gracias", (string)chat.lstMensajes.Items[2]);
                Ui.Esperar(() => lecturas.Any(l => l.Seq >= gracias.Seq));

                // Otro clic vuelve a la misma ventana.
                boton.PerformClick();
                Ui.Bombear(300);
                Assert.Single(menu.MdiChildren.OfType<FrmChatOperacionDetalle>());

                // Sin el chat de la ventana principal (así la abre el botón cuando no lo hay) conecta por su cuenta.
                var sola = new FrmChatOperacionDetalle(new ChatOperacionDto { Tipo = "FV", OrigenId = origen, Codempresa = 1 }, null, null);
                sola.Show();
                Ui.Esperar(() => sola.lstMensajes.Items.Count == 3);
                sola.Close();

                menu.Close();
                otra.Dispose();
                Assert.Empty(ui.Excepciones);
            });
        }
    }
}
