using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Entidades.Client;

namespace AplicacionContable
{
    /// <summary>
    /// Da a la API del SRI (piloto de la factura 01) la primera oportunidad sobre el documento,
    /// a través de SriFactura01PilotCoordinator. El piloto no está habilitado en el cliente: la API
    /// sólo se queda con el documento que ya reconoce como suyo (api/sri/authorizations/current);
    /// en otro caso el resultado pide el circuito legacy.
    /// </summary>
    public static class SriFactura01PilotBridge
    {
        private const bool PilotoHabilitado = false;

        private static readonly SriFactura01PilotCoordinator coordinador =
            new SriFactura01PilotCoordinator(new SriFactura01PilotGateway());

        public static Task<SriFactura01PilotResult> TryAuthorizeAsync(string doc, int tipoDoc, int ambienteTxt, int numeroDocumento, int idEmpresa, bool? modoDiferido)
        {
            long documentoId;
            long.TryParse(doc, out documentoId);
            return coordinador.TryAuthorizeAsync(PilotoHabilitado, modoDiferido, documentoId, tipoDoc, idEmpresa, ambienteTxt);
        }

        /// <summary>
        /// Muestra el mensaje del piloto cuando la API retiene el documento y trae uno para el usuario.
        /// </summary>
        public static void TryShowCertificateBlock(SriFactura01PilotResult result)
        {
            if (result == null || string.IsNullOrEmpty(result.UserMessage) || !Environment.UserInteractive)
                return;
            MessageBox.Show(result.UserMessage, "SRI", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
