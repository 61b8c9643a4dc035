/*
 * Runs SQL Server stored procedures for two kinds of work: queries scoped by company, month, year
 * and employee code, and save or cancel actions on a single record. Each public method opens its
 * own connection from DBDatos.ObtenerCadenaConexion, fills a DataTable and disposes everything
 * before returning. Nothing is kept between calls. Read methods return the filled table unchanged.
 * Write methods turn the first result row into an RhPausaAjusteResult. PrepararPreview and
 * PrepararDefinitivo call the same procedure and differ only in the @soloPreview bit, so a caller
 * can show the preview and then run the definitive pass with the same arguments.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Holds the outcome read from the first row a procedure returns. Which fields get set depends
    /// on the caller. PrepararDefinitivo sets estado, insertadas and omitidas. LeerResultado sets
    /// estado, mensaje, idAjuste and idAjusteAnterior. Any field not set keeps its default, so 0
    /// for the numbers.
    /// </summary>
    public class RhPausaAjusteResult
    {
        public string estado { get; set; }
        public string mensaje { get; set; }
        public long idAjuste { get; set; }
        public long idAjusteAnterior { get; set; }
        public int insertadas { get; set; }
        /// <summary>
        /// PrepararDefinitivo fills this from the result column omitidas_ya_activas.
        /// </summary>
        public int omitidas { get; set; }
    }

    public class RhJornadaPausaAjuste
    {
        public DataTable Consultar(int codempresa, int mes, int anio, string codempleado, string estado)
        {
            // The connection is never opened explicitly here. SqlDataAdapter.Fill opens a closed
            // connection for the query and closes it again afterwards.
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhConsultarPausasNocturnas", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                // A null code is sent as an empty string, not as DBNull. The parameter size is 5,
                // so a longer string is cut to 5 characters when sent.
                cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                cmd.Parameters.Add("@estado", SqlDbType.VarChar, 30).Value = estado ?? "";
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        // Prepara sin confirmar (@soloPreview = 1) y devuelve la tabla de previsualizacion.
        public DataTable PrepararPreview(int codempresa, int mes, int anio, string codempleado, string usuario, string pc)
        {
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhPrepararPausasNocturnas", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
                // With the bit at 1 the procedure's rows are returned to the caller as is.
                // PrepararDefinitivo sends 0 with otherwise identical parameters.
                cmd.Parameters.Add("@soloPreview", SqlDbType.Bit).Value = 1;
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        public RhPausaAjusteResult PrepararDefinitivo(int codempresa, int mes, int anio, string codempleado, string usuario, string pc)
        {
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhPrepararPausasNocturnas", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
                cmd.Parameters.Add("@soloPreview", SqlDbType.Bit).Value = 0;
                DataTable dt = new DataTable();
                da.Fill(dt);

                // The defaults mean success: estado "OK" with zero counts. So an empty result set
                // reads as OK here, while LeerResultado reads an empty result as ERROR. mensaje is
                // never read from the row in this method.
                RhPausaAjusteResult r = new RhPausaAjusteResult { estado = "OK", mensaje = "" };
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    // Each column is read only if present, so a result without it keeps the
                    // default. For example, a row with estado "OK" and no insertadas column gives
                    // insertadas 0.
                    if (dt.Columns.Contains("estado")) r.estado = row["estado"].ToString();
                    // A DBNull count becomes 0. Convert.ToInt32 accepts any numeric column type,
                    // so a bigint 12 becomes 12.
                    if (dt.Columns.Contains("insertadas")) r.insertadas = row["insertadas"] == DBNull.Value ? 0 : Convert.ToInt32(row["insertadas"]);
                    if (dt.Columns.Contains("omitidas_ya_activas")) r.omitidas = row["omitidas_ya_activas"] == DBNull.Value ? 0 : Convert.ToInt32(row["omitidas_ya_activas"]);
                }
                return r;
            }
        }

        /// <summary>
        /// The values go to the procedure unchecked. minutosManual can be zero or negative and
        /// tipoPausa can be empty. Any validation and the returned estado and mensaje come from the
        /// procedure's first row.
        /// </summary>
        public RhPausaAjusteResult GuardarManual(long idJornada, string tipoPausa, int minutosManual, string motivo, string usuario, string pc)
        {
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhGuardarPausaNocturnaManual", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@idJornada", SqlDbType.BigInt).Value = idJornada;
                cmd.Parameters.Add("@tipoPausa", SqlDbType.VarChar, 20).Value = tipoPausa ?? "";
                cmd.Parameters.Add("@minutosManual", SqlDbType.Int).Value = minutosManual;
                cmd.Parameters.Add("@motivo", SqlDbType.VarChar, 500).Value = motivo ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
                DataTable dt = new DataTable();
                da.Fill(dt);
                return LeerResultado(dt);
            }
        }

        /// <summary>
        /// Cancels the record with the given id. The procedure's first row is read through
        /// LeerResultado, so an empty result yields estado ERROR.
        /// </summary>
        public RhPausaAjusteResult Anular(long id, string motivo, string usuario, string pc)
        {
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhAnularPausaNocturna", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@id", SqlDbType.BigInt).Value = id;
                cmd.Parameters.Add("@motivo", SqlDbType.VarChar, 500).Value = motivo ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
                DataTable dt = new DataTable();
                da.Fill(dt);
                return LeerResultado(dt);
            }
        }

        /// <summary>
        /// Takes no usuario or pc and returns the procedure's rows without interpreting them.
        /// </summary>
        public DataTable PreviewCalculo(int codempresa, int mes, int anio, string codempleado)
        {
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhPreviewCalculoPausasNocturnas", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Starts from estado "ERROR" and mensaje "Sin resultado.", so a null table or zero rows is
        /// reported as a failure. A field is overwritten only when its column exists. The ids are
        /// also skipped when the value is DBNull. Example: a row with estado "OK", mensaje
        /// "Guardado", idAjuste 15 and idAjusteAnterior NULL gives idAjuste 15 and idAjusteAnterior
        /// 0.
        /// </summary>
        private static RhPausaAjusteResult LeerResultado(DataTable dt)
        {
            RhPausaAjusteResult r = new RhPausaAjusteResult { estado = "ERROR", mensaje = "Sin resultado." };
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                if (dt.Columns.Contains("estado")) r.estado = row["estado"].ToString();
                if (dt.Columns.Contains("mensaje")) r.mensaje = row["mensaje"].ToString();
                if (dt.Columns.Contains("idAjuste") && row["idAjuste"] != DBNull.Value) r.idAjuste = Convert.ToInt64(row["idAjuste"]);
                if (dt.Columns.Contains("idAjusteAnterior") && row["idAjusteAnterior"] != DBNull.Value) r.idAjusteAnterior = Convert.ToInt64(row["idAjusteAnterior"]);
            }
            return r;
        }
    }
}
