/*
 * Wraps the pause-adjustment procedures for workdays: querying, preparing (as a preview or for
 * real), saving a manual pause, voiding one, and previewing the calculation. Every call goes
 * through ConsultarTabla, which sets up a stored-procedure command and runs a callback to add
 * parameters. Periodo adds the company, month, year and employee parameters shared by the period
 * calls. PrepararDefinitivo and LeerResultado turn the first returned row into a
 * RhPausaAjusteResult, which starts as "ERROR" with "Sin resultado." until the row says otherwise.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class RhJornadaPausaAjusteGeneral
    {
        public DataTable Consultar(int codempresa, int mes, int anio, string codempleado, string estado)
        {
            // The period parameters are added first, then estado. A null estado is sent as an
            // empty string.
            return ConsultarTabla("dbo.spRhConsultarPausasJornada", cmd =>
            {
                Periodo(cmd, codempresa, mes, anio, codempleado);
                cmd.Parameters.Add("@estado", SqlDbType.VarChar, 30).Value = estado ?? "";
            });
        }

        /// <summary>
        /// The preview hands back the raw table unchanged, while the definitive run is read into a
        /// result object.
        /// </summary>
        public DataTable PrepararPreview(int codempresa, int mes, int anio, string codempleado, string usuario, string pc)
        {
            return Preparar(codempresa, mes, anio, codempleado, usuario, pc, true);
        }

        /// <summary>
        /// Reads other columns than LeerResultado does: insertadas, omitidas_ya_activas and
        /// pendientes. Each one is copied only when the column exists and is not null, so anything
        /// missing keeps its default.
        /// </summary>
        public RhPausaAjusteResult PrepararDefinitivo(int codempresa, int mes, int anio, string codempleado, string usuario, string pc)
        {
            DataTable dt = Preparar(codempresa, mes, anio, codempleado, usuario, pc, false);
            RhPausaAjusteResult r = new RhPausaAjusteResult();
            r.estado = "ERROR";
            r.mensaje = "Sin resultado.";
            // ConsultarTabla always returns a table, so only the row count needs checking here.
            if (dt.Rows.Count == 0)
                return r;
            DataRow row = dt.Rows[0];
            if (dt.Columns.Contains("estado"))
                r.estado = row["estado"].ToString();
            if (dt.Columns.Contains("insertadas") && row["insertadas"] != DBNull.Value)
                r.insertadas = Convert.ToInt32(row["insertadas"]);
            if (dt.Columns.Contains("omitidas_ya_activas") && row["omitidas_ya_activas"] != DBNull.Value)
                r.omitidas = Convert.ToInt32(row["omitidas_ya_activas"]);
            // A pendientes value of 3 gives "Pendientes de revision manual: 3". Without that
            // column the message stays "Sin resultado." whatever estado says.
            if (dt.Columns.Contains("pendientes") && row["pendientes"] != DBNull.Value)
                r.mensaje = "Pendientes de revision manual: " + Convert.ToInt32(row["pendientes"]).ToString();
            return r;
        }

        /// <summary>
        /// Sends the workday id as BigInt, along with the pause type, the manual minutes, the
        /// reason and the audit fields. The first returned row is interpreted by LeerResultado.
        /// </summary>
        public RhPausaAjusteResult GuardarManual(long idJornada, string tipoPausa, int minutosManual, string motivo, string usuario, string pc)
        {
            return LeerResultado(ConsultarTabla("dbo.spRhGuardarPausaJornadaManual", cmd =>
            {
                cmd.Parameters.Add("@idJornada", SqlDbType.BigInt).Value = idJornada;
                cmd.Parameters.Add("@tipoPausa", SqlDbType.VarChar, 20).Value = tipoPausa ?? "";
                cmd.Parameters.Add("@minutosManual", SqlDbType.Int).Value = minutosManual;
                cmd.Parameters.Add("@motivo", SqlDbType.VarChar, 500).Value = motivo ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
            }));
        }

        /// <summary>
        /// Voids one pause adjustment by its id. The outcome is read the same way as for
        /// GuardarManual.
        /// </summary>
        public RhPausaAjusteResult Anular(long id, string motivo, string usuario, string pc)
        {
            return LeerResultado(ConsultarTabla("dbo.spRhAnularPausaJornada", cmd =>
            {
                cmd.Parameters.Add("@id", SqlDbType.BigInt).Value = id;
                cmd.Parameters.Add("@motivo", SqlDbType.VarChar, 500).Value = motivo ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
            }));
        }

        /// <summary>
        /// Only the period parameters are sent, since this procedure takes no user or preview flag.
        /// </summary>
        public DataTable PreviewCalculo(int codempresa, int mes, int anio, string codempleado)
        {
            return ConsultarTabla("dbo.spRhPreviewCalculoPausasJornada", cmd =>
            {
                Periodo(cmd, codempresa, mes, anio, codempleado);
            });
        }

        /// <summary>
        /// Shared by both preparation paths. soloPreview is the only argument that differs between
        /// them.
        /// </summary>
        private DataTable Preparar(int codempresa, int mes, int anio, string codempleado, string usuario, string pc, bool soloPreview)
        {
            return ConsultarTabla("dbo.spRhPrepararPausasJornada", cmd =>
            {
                Periodo(cmd, codempresa, mes, anio, codempleado);
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
                cmd.Parameters.Add("@soloPreview", SqlDbType.Bit).Value = soloPreview;
            });
        }

        /// <summary>
        /// The parameter names and the size of 5 for the employee code must match every procedure
        /// that uses the period filter.
        /// </summary>
        private static void Periodo(SqlCommand cmd, int codempresa, int mes, int anio, string codempleado)
        {
            cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
            cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
            cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
            cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
        }

        /// <summary>
        /// The callback runs after CommandType is set and before Fill, so the parameters exist when
        /// the procedure executes. Filling a DataTable keeps only the first result set.
        /// </summary>
        private static DataTable ConsultarTabla(string procedimiento, Action<SqlCommand> parametros)
        {
            using (SqlConnection conn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(procedimiento, conn))
            using (SqlDataAdapter ad = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                parametros(cmd);
                DataTable dt = new DataTable();
                ad.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Also accepts a null table and returns the default result for it.
        /// </summary>
        private static RhPausaAjusteResult LeerResultado(DataTable dt)
        {
            RhPausaAjusteResult r = new RhPausaAjusteResult();
            r.estado = "ERROR";
            r.mensaje = "Sin resultado.";
            if (dt == null || dt.Rows.Count == 0)
                return r;
            DataRow row = dt.Rows[0];
            if (dt.Columns.Contains("estado"))
                r.estado = row["estado"].ToString();
            // The message from the row replaces the default, even when that message is empty.
            if (dt.Columns.Contains("mensaje"))
                r.mensaje = row["mensaje"].ToString();
            // Each id is converted to a long only when its column exists and holds a value.
            // Otherwise the field keeps the value the new result object started with.
            if (dt.Columns.Contains("idAjuste") && row["idAjuste"] != DBNull.Value)
                r.idAjuste = Convert.ToInt64(row["idAjuste"]);
            if (dt.Columns.Contains("idAjusteAnterior") && row["idAjusteAnterior"] != DBNull.Value)
                r.idAjusteAnterior = Convert.ToInt64(row["idAjusteAnterior"]);
            return r;
        }
    }
}
