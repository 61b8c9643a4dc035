using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AplicacionContable.Utilidades;
using DevExpress.XtraEditors;
using Entidades.Contracts.Dtos;
using SignalRBridge;

namespace AplicacionContable.NuevosForms
{
    /// <summary>
    /// Conversación de un documento en el chat de operaciones: las notas ya escritas sobre él
    /// (historial por su referencia tipo / origen / empresa), las que llegan mientras está abierta y
    /// una caja para escribir otra en la sala de operaciones. Lo mostrado queda leído.
    /// Sin cliente de chat recibido abre una conexión con la sesión y la cierra al salir.
    /// </summary>
    public class FrmChatOperacionDetalle : XtraForm
    {
        /// <summary>Sala donde se anotan las operaciones.</summary>
        internal const string SalaOperaciones = "operaciones";

        private readonly ChatOperacionDto _operacion;
        private readonly string _irAMensajeId;
        private ChatHubBridgeClient _chat;
        private bool _chatPropio;
        private readonly List<ChatMessagePayload> _mensajes = new List<ChatMessagePayload>();

        internal readonly ListBox lstMensajes = new ListBox();
        internal readonly TextEdit txtMensaje = new TextEdit();
        internal readonly SimpleButton btnEnviar = new SimpleButton();
        internal readonly LabelControl lblEstado = new LabelControl();

        public FrmChatOperacionDetalle(ChatOperacionDto operacion, ChatHubBridgeClient chat, string irAMensajeId)
        {
            _operacion = operacion ?? throw new ArgumentNullException(nameof(operacion));
            _chat = chat;
            _irAMensajeId = irAMensajeId ?? "";

            string numero = !string.IsNullOrWhiteSpace(operacion.NumeroVisible) ? operacion.NumeroVisible : operacion.OrigenId;
            Text = "Notas - " + operacion.Tipo + " " + numero
                + (string.IsNullOrWhiteSpace(operacion.Titulo) ? "" : " - " + operacion.Titulo);
            ClientSize = new Size(520, 400);
            StartPosition = FormStartPosition.CenterParent;

            lblEstado.Dock = DockStyle.Top;
            lstMensajes.Dock = DockStyle.Fill;
            lstMensajes.IntegralHeight = false;

            var pie = new Panel { Dock = DockStyle.Bottom, Height = 34 };
            btnEnviar.Text = "Enviar";
            btnEnviar.Dock = DockStyle.Right;
            btnEnviar.Width = 90;
            btnEnviar.Enabled = false;
            btnEnviar.Click += async (s, e) => await EnviarAsync();
            txtMensaje.Dock = DockStyle.Fill;
            pie.Controls.Add(txtMensaje);
            pie.Controls.Add(btnEnviar);

            Controls.Add(lstMensajes);
            Controls.Add(pie);
            Controls.Add(lblEstado);
            AcceptButton = btnEnviar;

            Load += async (s, e) => await CargarAsync();
            FormClosed += (s, e) => Soltar();
        }

        /// <summary>True si esta ventana muestra la conversación de ese documento.</summary>
        internal bool EsDe(string tipo, string origenId, int codempresa)
            => string.Equals(_operacion.Tipo, tipo, StringComparison.OrdinalIgnoreCase)
               && _operacion.OrigenId == origenId && _operacion.Codempresa == codempresa;

        private ChatOperationReference Referencia()
            => new ChatOperationReference { Tipo = _operacion.Tipo, OrigenId = _operacion.OrigenId, CodEmpresa = _operacion.Codempresa };

        private ChatOperationInfo Info()
            => new ChatOperationInfo
            {
                ThreadId = _operacion.ThreadId, Tipo = _operacion.Tipo, OrigenId = _operacion.OrigenId,
                CodEmpresa = _operacion.Codempresa, NumeroVisible = _operacion.NumeroVisible, Titulo = _operacion.Titulo,
                Estado = _operacion.Estado, Monto = _operacion.Monto, Fecha = _operacion.Fecha
            };

        private async Task CargarAsync()
        {
            try
            {
                if (_chat == null)
                {
                    _chat = MenuMDI.CrearClienteChat();
                    if (_chat == null)
                    {
                        lblEstado.Text = "Esta sesión no tiene chat.";
                        return;
                    }
                    _chatPropio = true;
                    await _chat.StartAsync();
                }
                _chat.MensajeRecibido += AlRecibir;
                await _chat.JoinRoomAsync(SalaOperaciones);
                List<ChatMessagePayload> historial = await _chat.LoadOperationConversationAsync(Referencia());
                foreach (ChatMessagePayload m in historial.OrderBy(m => m.Seq)) Agregar(m);

                int ir = _mensajes.FindIndex(m => m.MensajeId == _irAMensajeId);
                if (lstMensajes.Items.Count > 0) lstMensajes.SelectedIndex = ir >= 0 ? ir : lstMensajes.Items.Count - 1;
                lblEstado.Text = _mensajes.Count == 0 ? "Este documento no tiene notas todavía." : "";
                btnEnviar.Enabled = true;
                await MarcarLeidoAsync();
            }
            catch (Exception ex)
            {
                LogErrores.Log("No se pudo cargar la conversación del documento.", ex, null, 2, "LOG_UI");
                if (!IsDisposed) lblEstado.Text = "No se pudo cargar la conversación: " + ChatErroresLegibles.Texto(ex);
            }
        }

        private void AlRecibir(ChatMessagePayload m)
        {
            ChatOperationInfo op = m?.Operacion;
            if (op == null || !string.Equals(op.Tipo, _operacion.Tipo, StringComparison.OrdinalIgnoreCase)
                || op.OrigenId != _operacion.OrigenId || (op.CodEmpresa != 0 && op.CodEmpresa != _operacion.Codempresa))
                return;
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                // Llega por el hilo de la conexión: se pinta en el de la ventana.
                BeginInvoke(new MethodInvoker(async () =>
                {
                    Agregar(m);
                    lstMensajes.SelectedIndex = lstMensajes.Items.Count - 1;
                    lblEstado.Text = "";
                    await MarcarLeidoAsync();
                }));
            }
            catch (InvalidOperationException) { /* la ventana se cerró entre medio */ }
        }

        private void Agregar(ChatMessagePayload m)
        {
            if (!string.IsNullOrEmpty(m.MensajeId) && _mensajes.Any(x => x.MensajeId == m.MensajeId)) return;
            _mensajes.Add(m);
            string hora = m.Fecha.HasValue ? ChatPresentacion.AUtc(m.Fecha.Value).ToLocalTime().ToString("dd/MM/yyyy HH:mm") : "";
            string autor = !string.IsNullOrWhiteSpace(m.Usuario) ? m.Usuario : m.RemitenteLogin;
            lstMensajes.Items.Add(hora + "  " + autor + ": " + m.Mensaje);
        }

        // La lectura se lleva por sala hasta el último seq mostrado.
        private async Task MarcarLeidoAsync()
        {
            if (_chat == null) return;
            foreach (var sala in _mensajes.Where(m => !string.IsNullOrWhiteSpace(m.Sala) && m.Seq > 0).GroupBy(m => m.Sala))
            {
                try { await _chat.MarkReadAsync(sala.Key, sala.Max(m => m.Seq)); }
                catch (Exception ex) { LogErrores.Log("No se pudo marcar leída la conversación.", ex, null, 1, "LOG_UI"); }
            }
        }

        internal async Task EnviarAsync()
        {
            string texto = (txtMensaje.Text ?? "").Trim();
            if (texto.Length == 0 || _chat == null) return;
            btnEnviar.Enabled = false;
            try
            {
                ChatAck ack = await _chat.SendOperationMessageAsync(SalaOperaciones, texto, Info());
                Agregar(new ChatMessagePayload
                {
                    Sala = SalaOperaciones, Usuario = VariablesGlobales.Usuario, RemitenteLogin = VariablesGlobales.Usuario,
                    Mensaje = texto, Fecha = ack?.Fecha ?? DateTime.UtcNow, Seq = ack?.Seq ?? 0, MensajeId = ack?.MensajeId,
                    ClientMsgId = ack?.ClientMsgId, Operacion = Info(), CodEmpresaOrigen = VariablesGlobales.CodEmpresa
                });
                lstMensajes.SelectedIndex = lstMensajes.Items.Count - 1;
                txtMensaje.Text = "";
                lblEstado.Text = "";
            }
            catch (Exception ex)
            {
                LogErrores.Log("No se pudo enviar la nota del documento.", ex, null, 2, "LOG_UI");
                lblEstado.Text = "No se pudo enviar la nota: " + ChatErroresLegibles.Texto(ex);
            }
            finally
            {
                if (!IsDisposed) btnEnviar.Enabled = true;
            }
        }

        private void Soltar()
        {
            if (_chat == null) return;
            _chat.MensajeRecibido -= AlRecibir;
            if (_chatPropio) _chat.Dispose();
            _chat = null;
        }
    }
}
