using System;
using System.Threading;
using System.Windows.Forms;

namespace DBAccess
{
    /// <summary>
    /// Modo "ambient" para decidir si un código debe mostrar UI normal (MsgBox/Form)
    /// o correr en modo silencioso/batch (sin mostrar forms).
    /// 
    /// AsyncLocal funciona bien en:
    /// - async/await
    /// - Task/ConfigureAwait
    /// </summary>
    public static class UiAmbient
    {
        /// <summary>
        /// AsyncLocal makes the flag follow the logical call flow through async/await. Setting it
        /// inside an awaited method does not change the caller's value after the await.
        /// </summary>
        private static readonly AsyncLocal<bool> _silencioso = new AsyncLocal<bool>();

        /// <summary>
        /// true = modo silencioso/batch (NO mostrar forms)
        /// false = modo normal (mostrar MsgBox y forms)
        /// </summary>
        public static bool ModoSilencioso
        {
            get => _silencioso.Value;
            set => _silencioso.Value = value;
        }

        /// <summary>
        /// Muestra error respetando el modo ambiente.
        /// En silencio: no muestra nada.
        /// </summary>
        public static DialogResult MostrarError(string texto,string titulo)
        {
            // In silent mode the caller receives OK as if the user had dismissed the box. Code
            // that branches on the result must accept that.
            if(ModoSilencioso) return DialogResult.OK;

            // MessageBox.Show blocks until the user closes it, and it should be called from a UI
            // thread.
            return MessageBox.Show(
                texto,
                titulo,
                MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Muestra warning respetando el modo ambiente.
        /// </summary>
        public static DialogResult MostrarAdvertencia(string texto,string titulo)
        {
            if(ModoSilencioso) return DialogResult.OK;

            return MessageBox.Show(
                texto,
                titulo,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Muestra info respetando el modo ambiente.
        /// </summary>
        public static DialogResult MostrarInfo(string texto,string titulo)
        {
            if(ModoSilencioso) return DialogResult.OK;

            return MessageBox.Show(
                texto,
                titulo,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }
    }
}
