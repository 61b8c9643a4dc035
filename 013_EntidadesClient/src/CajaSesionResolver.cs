using System;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Determina la caja cobrable de la sesión.
    ///
    /// Un código vacío, compuesto sólo de ceros o "N/A" no se considera
    /// utilizable. La asignación usuario-caja se usa como último respaldo
    /// cuando ni la caja activa ni la de la sesión existen.
    /// </summary>
    public static class CajaSesionResolver
    {
        /// <summary>Normaliza un código de caja recibido como texto.</summary>
        public static string Normalizar(string codcaja)
        {
            return (codcaja ?? string.Empty).Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Indica si el texto representa un código real.
        /// Rechaza textos vacíos, compuestos sólo de ceros o "N/A".
        /// </summary>
        public static bool EsCodigoUtilizable(string codcaja)
        {
            string valor = Normalizar(codcaja);
            return valor.Length > 0
                && valor.Trim('0').Length > 0
                && !string.Equals(valor, "N/A", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resuelve la caja que la operación actual debe usar.
        /// Orden de prioridad:
        /// 1) caja activa en vivo;
        /// 2) caja sembrada en la sesión;
        /// 3) asignación usuario-caja como respaldo.
        /// </summary>
        public static async Task<string> ResolverAsync(
            string cajaActiva,
            string cajaSesion,
            string usuario,
            int codempresa)
        {
            if (codempresa <= 0) return string.Empty;

            string activa = Normalizar(cajaActiva);
            if (await ExisteAsync(activa, codempresa).ConfigureAwait(false)) return activa;

            string sesion = Normalizar(cajaSesion);
            if (!string.Equals(sesion, activa, StringComparison.OrdinalIgnoreCase)
                && await ExisteAsync(sesion, codempresa).ConfigureAwait(false))
            {
                return sesion;
            }

            if (string.IsNullOrWhiteSpace(usuario)) return string.Empty;

            var asignacion = await ServiceLocator.AsignacionUsuario
                .Top1(usuario.Trim(), codempresa)
                .ConfigureAwait(false);
            string asignada = Normalizar(asignacion?.codcaja);

            return await ExisteAsync(asignada, codempresa).ConfigureAwait(false)
                ? asignada
                : string.Empty;
        }

        private static async Task<bool> ExisteAsync(string codcaja, int codempresa)
        {
            return EsCodigoUtilizable(codcaja)
                && await ServiceLocator.Caja.ExisteReg(codcaja, codempresa).ConfigureAwait(false);
        }
    }
}
