using System;

namespace Entidades.Client
{
    /// <summary>
    /// El cliente de escritorio ya no maneja <c>SqlConnection</c>/<c>SqlTransaction</c>; la atomicidad
    /// la garantiza cada operación del servidor.
    /// <para>
    /// <see cref="TransaccionAmbiente"/> conserva la API pública (IniciarTransaccion/ConfirmarTransaccion/
    /// RevertirTransaccion) como un alcance lógico por hilo, sin transacción SQL: códigos legacy que ya la usan
    /// compilan y siguen sin romperse.
    /// </para>
    /// </summary>
    public static class TransaccionAmbiente
    {
        [ThreadStatic]
        private static bool _activa;

        [Obsolete("El cliente API ya no expone conexiones SQL.")]
        public static object? Conexion => null;

        [Obsolete("El cliente API ya no expone transacciones SQL.")]
        public static object? Transaccion => null;

        public static void IniciarTransaccion()
        {
            if (_activa) throw new InvalidOperationException(
                "Ya existe un alcance lógico activo en este hilo. Llame ConfirmarTransaccion() o RevertirTransaccion() primero.");
            _activa = true;
        }

        public static void ConfirmarTransaccion()
        {
            if (!_activa) throw new InvalidOperationException(
                "No hay un alcance lógico activo para confirmar.");
            _activa = false;
        }

        public static void RevertirTransaccion()
        {
            _activa = false;
        }
    }
}
