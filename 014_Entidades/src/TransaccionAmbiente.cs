using System;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public static class TransaccionAmbiente
    {
        // ThreadStatic: cada hilo tiene su propio valor
        [ThreadStatic] private static SqlConnection _cn;
        [ThreadStatic] private static SqlTransaction _tx;

        public static SqlConnection Conexion => _cn;
        public static SqlTransaction Transaccion => _tx;

        /// <summary>Abre conexión y hace BEGIN TRAN en este hilo.</summary>
        public static void IniciarTransaccion()
        {
            if (_tx != null)
                throw new InvalidOperationException("Ya existe una transacción activa en este hilo. Llame ConfirmarTransaccion() o RevertirTransaccion() primero.");

            string cs = DBDatos.ObtenerCadenaConexion();
            if (string.IsNullOrEmpty(cs))
                throw new InvalidOperationException("La cadena de conexión no está configurada. Verifique que DBDatos esté inicializado.");

            _cn = new SqlConnection(cs);
            _cn.Open();
            _tx = _cn.BeginTransaction();

            DBDatos.EstablecerAmbiente(_cn, _tx);
        }

        /// <summary>COMMIT y limpieza del ambiente en este hilo.</summary>
        public static void ConfirmarTransaccion()
        {
            if (_tx == null)
                throw new InvalidOperationException("No hay transacción activa para confirmar.");

            _tx.Commit();
            Limpiar();
        }

        /// <summary>ROLLBACK (si hay tx) y limpieza en este hilo.</summary>
        public static void RevertirTransaccion()
        {
            try { _tx?.Rollback(); }
            catch { /* ignorar: ya revertida o conexión caída */ }
            finally { Limpiar(); }
        }

        private static void Limpiar()
        {
            DBDatos.LimpiarAmbiente();

            _tx?.Dispose(); _tx = null;
            _cn?.Dispose(); _cn = null;
        }
    }
}
