using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using AplicacionContable.NuevosForms;
using DevExpress.XtraEditors;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace AplicacionContable.Utilidades
{
    // Cablea el botón "Notas" de un formulario de documento: al cargar el documento, consulta si tiene
    // notas/comentarios en el chat de operaciones, habilita el botón con el total y — al hacer clic —
    // abre o crea su conversación (la de los Movimientos del documento) para leerlas o responderlas.
    public sealed class ChatNotasDocumentoHelper
    {
        private readonly SimpleButton _boton;
        private readonly Form _dueno;
        private readonly string _tipo;
        private readonly Func<int> _obtenerNroOrigen;
        private readonly Func<int> _obtenerCodempresa;

        private int _origenCargado;
        private bool _consultando;
        private bool _pendiente;

        // Última nota del documento, para que "abrir" salte sola al primer comentario nuevo del chat
        // (índice global; el cliente lo coteja con sus notas ya leídas). Vacío si el documento no tiene notas.
        private string _ultimoMensajeId = "";

        public ChatNotasDocumentoHelper(
            SimpleButton boton, Form dueno, string tipo,
            Func<int> obtenerNroOrigen, Func<int> obtenerCodempresa)
        {
            _boton = boton ?? throw new ArgumentNullException(nameof(boton));
            // May be null; clicking then shows the message asking to open the chat from the main
            // menu.
            _dueno = dueno;
            _tipo = tipo ?? "";
            _obtenerNroOrigen = obtenerNroOrigen ?? throw new ArgumentNullException(nameof(obtenerNroOrigen));
            _obtenerCodempresa = obtenerCodempresa ?? throw new ArgumentNullException(nameof(obtenerCodempresa));
            // Stays disabled until a refresh reports at least one note.
            _boton.Enabled = false;
            _boton.Text = "Notas";
            _boton.Click += Boton_Click;
        }

        // Vuelve a consultar; llamar al cargar o cambiar de documento.
        public void Actualizar()
        {
            _ = ActualizarAsync();
        }

        private async Task ActualizarAsync()
        {
            // A call made while a query is still running is queued and runs once that query ends,
            // so the button ends up reflecting the latest loaded document.
            if (_consultando) { _pendiente = true; return; }
            _consultando = true;
            try
            {
                int nroOrigen = 0;
                // A provider that throws is treated like an unsaved document (origin 0), leaving
                // the button disabled.
                try { nroOrigen = _obtenerNroOrigen(); }
                catch (Exception) { nroOrigen = 0; }

                _origenCargado = nroOrigen;
                // Cleared before the query so a click during it never jumps to the previous
                // document's last note.
                _ultimoMensajeId = "";

                // Un documento nuevo (origen 0) no tiene notas todavía.
                AplicarEstado(0);
                if (nroOrigen <= 0) return;

                var api = new ChatOperacionesApiClient();
                ChatOperacionNotasResumenDto resumen = await api.NotasResumenAsync(
                    _tipo, nroOrigen.ToString(), _obtenerCodempresa());

                // Si mientras consultaba cambió de documento, descarta la respuesta vieja.
                if (nroOrigen != _origenCargado || _pendiente)
                    return;

                if (resumen == null)
                {
                    AplicarEstado(0);
                    return;
                }

                _ultimoMensajeId = resumen.UltimoMensajeId ?? "";
                AplicarEstado(resumen.TotalNotas, resumen.UltimaFechaUtc);
            }
            catch (Exception ex)
            {
                // Es no-crítico: si falla, se queda inhabilitado y se registra en el log local de UI.
                LogErrores.Log("No se pudo consultar las notas del documento.", ex, null, 1, "LOG_UI");
                AplicarEstado(0);
            }
            finally
            {
                _consultando = false;
                if (_pendiente)
                {
                    _pendiente = false;
                    Actualizar();
                }
            }
        }

        private void AplicarEstado(int totalNotas, DateTime? ultimaFechaUtc = null)
        {
            if (_boton.IsDisposed) return;
            if (_boton.InvokeRequired)
            {
                // The refresh can resume off the UI thread after the await, so the update is
                // posted back to the button's thread and re-enters this method there.
                try { _boton.BeginInvoke(new MethodInvoker(() => AplicarEstado(totalNotas, ultimaFechaUtc))); }
                catch (InvalidOperationException) { /* el formulario se cerró entre medio */ }
                return;
            }

            // Zero or negative counts both mean no notes.
            _boton.Enabled = totalNotas > 0;
            _boton.Text = totalNotas > 0 ? "Notas (" + totalNotas + ")" : "Notas";
            _boton.ToolTip = totalNotas > 0
                ? "Ver las notas de este documento en el chat de operaciones"
                    + (ultimaFechaUtc.HasValue
                        ? Environment.NewLine + "Última: " + ultimaFechaUtc.Value.ToLocalTime().ToString("dd/MM/yyyy HH:mm")
                        : string.Empty)
                : "Este documento no tiene notas en el chat";
        }

        private void Boton_Click(object sender, EventArgs e)
        {
            _ = AbrirAsync();
        }

        private async Task AbrirAsync()
        {
            try
            {
                // Uses the origin captured by the last refresh, not the provider, so the click
                // matches what the button's count describes.
                int nroOrigen = _origenCargado;
                if (nroOrigen <= 0) return;

                // Si el chat está abierto, navega a la conversación del documento; si no, abre este
                // detalle directamente con ella.
                MenuMDI menuMdi = _dueno?.MdiParent as MenuMDI ?? _dueno?.Owner as MenuMDI;
                if (menuMdi == null)
                {
                    XtraMessageBox.Show("Abre el chat desde el menú principal para ver las notas.", "Notas",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // A true result means the main window jumped to the conversation itself; only on
                // false is it resolved here and shown as a dialog.
                if (await menuMdi.AbrirChatEnOperacionAsync(_tipo, nroOrigen.ToString(), _ultimoMensajeId))
                    return;

                var api = new ChatOperacionesApiClient();
                ChatOperacionDto conversacion = await api.ResolverAsync(_tipo, nroOrigen.ToString(), _obtenerCodempresa());
                if (conversacion == null)
                {
                    XtraMessageBox.Show("No se pudo ubicar la conversación de este documento.", "Notas",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Modal over the owner form; disposed when closed.
                using (var frm = new FrmChatOperacionDetalle(conversacion, null, null))
                {
                    frm.ShowDialog(_dueno);
                }
            }
            catch (Exception ex)
            {
                // Error visible: lo informamos y lo registramos en el log local de UI.
                LogErrores.Log("No se pudo abrir las notas del documento.", ex, null, 3, "LOG_UI");
                XtraMessageBox.Show("No se pudo abrir las notas del documento.", "Notas",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
