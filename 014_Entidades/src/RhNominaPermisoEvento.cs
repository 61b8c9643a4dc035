using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Matriz de permisos de evento de nomina por perfil y modalidad.
    ///
    /// Contrato de datos:
    /// - Listar: catalogo de eventos con el estado de permiso actual para el perfil.
    /// - Guardar: registra el permiso de un evento para perfil y modalidad.
    /// - TienePermiso: indica si el evento esta permitido para perfil y modalidad.
    /// </summary>
    public class RhNominaPermisoEvento
    {
        /// <summary>
        /// Returns an empty table instead of null when the procedure gives no result set, so
        /// callers can bind or iterate without checks.
        /// </summary>
        public DataTable Listar(int codempresa, string perfil)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            DataSet ds = o.EjecutarSP("spRhNominaPermisoEvento_Listar",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@perfil", SqlDbType.VarChar, 20) { Value = perfil ?? "" });

            return ds == null || ds.Tables.Count == 0 ? new DataTable() : ds.Tables[0];
        }

        /// <summary>
        /// Sends permitido as a bool directly, while other classes convert flags to 1/0; both map
        /// to the bit parameter.
        /// </summary>
        public void Guardar(int codempresa, string perfil, string modalidad,
            string evento, bool permitido, string usuario)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            o.EjecutarSP("spRhNominaPermisoEvento_Guardar",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@perfil", SqlDbType.VarChar, 20) { Value = perfil ?? "" },
                new SqlParameter("@modalidad", SqlDbType.VarChar, 12) { Value = modalidad ?? "" },
                new SqlParameter("@evento", SqlDbType.VarChar, 40) { Value = evento ?? "" },
                new SqlParameter("@permitido", SqlDbType.Bit) { Value = permitido },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" });
        }

        /// <summary>
        /// Denies by default: no result set, no rows, or a false first-row permitido all give
        /// false. Only the first row is consulted.
        /// </summary>
        public bool TienePermiso(int codempresa, string perfil, string modalidad, string evento)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            DataSet ds = o.EjecutarSP("spRhNominaPermisoEvento_TienePermiso",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@perfil", SqlDbType.VarChar, 20) { Value = perfil ?? "" },
                new SqlParameter("@modalidad", SqlDbType.VarChar, 12) { Value = modalidad ?? "" },
                new SqlParameter("@evento", SqlDbType.VarChar, 40) { Value = evento ?? "" });

            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0
                && Convert.ToBoolean(ds.Tables[0].Rows[0]["permitido"]);
        }
    }
}
