/*
 * A fixed-size login dialog lays out its fields in code, and Ingresar, or Enter, runs
 * IngresarAsync. That method checks the user and company text and logs in either by numeric
 * company code or by alias. On success it stores the tokens and session, then closes the dialog
 * with OK. Cancel, or Escape, closes it with Cancel without touching the session.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace AplicacionContable
{
    /// <summary>
    /// Acceso al sistema: usuario, clave y empresa (código o alias). Autentica contra la API del
    /// ERP (<see cref="AuthApiClient"/>), guarda la sesión en <see cref="HttpFactory"/> y llena
    /// <see cref="VariablesGlobales"/> con la respuesta. Cierra con OK solo si el acceso se concedió.
    /// </summary>
    internal sealed class FrmAcceso : XtraForm
    {
        internal readonly TextEdit txtUsuario = new TextEdit();
        internal readonly TextEdit txtClave = new TextEdit();
        internal readonly TextEdit txtEmpresa = new TextEdit();
        internal readonly LabelControl lblMensaje = new LabelControl();
        private readonly SimpleButton btnIngresar = new SimpleButton();

        public FrmAcceso()
        {
            Text = "Bradaren - Acceso";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(380, 200);

            AgregarCampo("Usuario:", txtUsuario, 20);
            AgregarCampo("Clave:", txtClave, 54);
            txtClave.Properties.UseSystemPasswordChar = true;
            AgregarCampo("Empresa:", txtEmpresa, 88);

            lblMensaje.Location = new Point(20, 122);
            lblMensaje.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lblMensaje.Width = 340;
            lblMensaje.Appearance.ForeColor = Color.Firebrick;
            lblMensaje.Appearance.Options.UseForeColor = true;
            Controls.Add(lblMensaje);

            btnIngresar.Text = "Ingresar";
            btnIngresar.Location = new Point(184, 160);
            // This async void handler relies on IngresarAsync catching failures of the login call
            // inside its own try block.
            btnIngresar.Click += async (s, e) => await IngresarAsync();
            Controls.Add(btnIngresar);
            AcceptButton = btnIngresar;

            // Because the button carries DialogResult.Cancel, clicking it closes the modal dialog
            // with no handler, and CancelButton maps Escape to it.
            var btnCancelar = new SimpleButton { Text = "Cancelar", Location = new Point(280, 160), DialogResult = DialogResult.Cancel };
            Controls.Add(btnCancelar);
            CancelButton = btnCancelar;
        }

        /// <summary>
        /// The label sits 4 pixels below its editor's top, so y = 54 puts the label at 58 and the
        /// editor at 54. Each row is 34 pixels apart.
        /// </summary>
        private void AgregarCampo(string etiqueta, TextEdit editor, int y)
        {
            Controls.Add(new LabelControl { Text = etiqueta, Location = new Point(20, y + 4) });
            editor.Location = new Point(110, y);
            editor.Size = new Size(250, 22);
            Controls.Add(editor);
        }

        /// <summary>
        /// Intenta el acceso con lo escrito. Devuelve true y cierra con OK si la API lo concede;
        /// si no, deja el motivo en pantalla y el formulario abierto.
        /// </summary>
        internal async Task<bool> IngresarAsync()
        {
            // Only user and company are trimmed and required. The password is sent untrimmed and
            // may be empty.
            string usuario = (txtUsuario.Text ?? "").Trim();
            string empresa = (txtEmpresa.Text ?? "").Trim();
            if (usuario.Length == 0 || empresa.Length == 0)
            {
                lblMensaje.Text = "Ingrese usuario y empresa.";
                return false;
            }

            // The button stays disabled until the finally block, so a second click or Enter cannot
            // start a parallel login.
            btnIngresar.Enabled = false;
            lblMensaje.Text = "";
            try
            {
                var auth = new AuthApiClient();
                // "15" parses and logs in by code 15. "matriz" fails to parse, leaves codempresa
                // at 0 and logs in by alias.
                AuthLoginResponseDto r = int.TryParse(empresa, out int codempresa)
                    ? await auth.LoginAsync(usuario, txtClave.Text ?? "", codempresa)
                    : await auth.LoginAsync(usuario, txtClave.Text ?? "", empresa);
                if (r == null || !r.Success)
                {
                    // A null response, or one without error text, falls back to the generic
                    // message.
                    lblMensaje.Text = string.IsNullOrWhiteSpace(r?.Error) ? "No se pudo ingresar." : r.Error;
                    return false;
                }

                HttpFactory.SetJwt(r.AccessToken, r.AccessTokenExpiresAt);
                HttpFactory.SetRefreshToken(r.RefreshToken, r.RefreshTokenExpiresAt);
                // The alias is kept only when codempresa is not positive. For input "0" the login
                // goes by code 0, yet "0" is also stored as the alias.
                HttpFactory.SetSession(r.Usuario ?? usuario, r.Codempresa, codempresa > 0 ? "" : empresa);

                VariablesGlobales.Usuario = r.Usuario ?? usuario;
                VariablesGlobales.Perfil = r.UsuarioPerfil ?? "";
                VariablesGlobales.CodEmpresa = r.Codempresa;
                VariablesGlobales.NombreEmpresa = r.EmpresaNombre ?? "";
                VariablesGlobales.RUC = r.EmpresaRuc ?? "";
                VariablesGlobales.Ejercicio = r.Ejercicio;
                VariablesGlobales.NotifierBaseUrl = r.NotifierBaseUrl ?? "";

                // Setting DialogResult on a modal form closes it and returns OK to ShowDialog.
                DialogResult = DialogResult.OK;
                return true;
            }
            catch (Exception ex)
            {
                lblMensaje.Text = "No se pudo conectar con el servidor: " + ex.Message;
                return false;
            }
            finally
            {
                // The check skips the button when the form was disposed while the request was
                // pending.
                if (!IsDisposed) btnIngresar.Enabled = true;
            }
        }
    }
}
