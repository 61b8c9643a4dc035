using System.Threading.Tasks;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Cuerpo del correo al cliente: el mismo que arma crearMensajeCorreoAsync.
        /// </summary>
        private static class GeneraMensaje
        {
            public static Task<string> crearMensajeCorreoAsync(string codDoc, int coddoc)
            {
                return new AutorizacionUnicoDoc().crearMensajeCorreoAsync(codDoc, coddoc);
            }
        }
    }
}
