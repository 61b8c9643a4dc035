/*
 * Imports clock punches for one calendar month from a web endpoint into dbo.RhMarcacionOrigen,
 * then exposes the steps that work over that table. Those steps are reprocessing pending rows,
 * previewing and running promotion for a company, listing unlinked rows and resolving one punch's
 * destination. TraerARutear needs HttpFactoryReloj.TokenVigente to be true before it makes the
 * HTTP request. It inserts each valid item by its 32-byte hash inside a single transaction, and
 * after committing it calls Reprocesar for the same period. The other methods are independent
 * single calls that open their own connection and return rows. Promover folds its first row into a
 * result object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using DBAccess;

namespace Entidades
{
    public class RhMarcacionEnrutamiento
    {
        // Trae las marcaciones del reloj (web /api/marcaciones/export del central) y las guarda como
        // pendientes en RhMarcacionOrigen. Es idempotente: hash de dedupe + INSERT condicional.
        // Devuelve el contador {recibidas, insertadas, duplicadas, omitidas}.
        public RhEnrutamientoImportResult TraerARutear(int codempresaImporta, int codempresaCentral, int mes, int anio, string usuario)
        {
            // Both checks run before any network or database work, so a missing session or a
            // codempresaCentral of zero or below fails fast. The message is shown to the caller.
            if (!HttpFactoryReloj.TokenVigente)
                throw new InvalidOperationException("No hay una sesion vigente con el reloj. Autentiquese nuevamente.");
            if (codempresaCentral <= 0)
                throw new InvalidOperationException("ConfigApiReloj no tiene codempresaCentral configurado.");

            // fechaIni/fechaFin como yyyy-MM-dd.
            DateTime desde = new DateTime(anio, mes, 1);
            // DaysInMonth gives the last day, so mes 2 of a leap year gives day 29. A mes outside
            // 1 to 12 makes the DateTime constructor throw before any request.
            DateTime hasta = new DateTime(anio, mes, DateTime.DaysInMonth(anio, mes));
            // Values are joined as plain text. With codempresaCentral 7 and mes 2 of a leap year,
            // the query reads codempresa=7&fechaIni=…-02-01&fechaFin=…-02-29. Only ints and
            // fixed-format dates go in, so no escaping is needed.
            string ruta = "api/marcaciones/export?codempresa=" + codempresaCentral
                        + "&fechaIni=" + desde.ToString("yyyy-MM-dd")
                        + "&fechaFin=" + hasta.ToString("yyyy-MM-dd");

            List<RhMarcacionImportItemCompartido> items;
            // The async calls are blocked on with GetAwaiter().GetResult(). A network failure
            // therefore surfaces as its own exception rather than wrapped in an
            // AggregateException.
            using (HttpResponseMessage resp = HttpFactoryReloj.Instance.GetAsync(ruta).GetAwaiter().GetResult())
            {
                // 401 is tested before the general success check so that a credential problem gets
                // its own message.
                if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    throw new InvalidOperationException("El reloj rechazo las credenciales (401). Verifique clientId y secret.");
                if (!resp.IsSuccessStatusCode)
                    throw new InvalidOperationException("El endpoint de marcaciones respondio " + (int)resp.StatusCode + " (" + resp.ReasonPhrase + ").");
                string json = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (string.IsNullOrWhiteSpace(json))
                    throw new InvalidOperationException("El reloj devolvio una respuesta vacia.");
                JavaScriptSerializer js = new JavaScriptSerializer();
                // Raising the serializer's length limit lets a large month of punches deserialize
                // instead of throwing on size.
                js.MaxJsonLength = int.MaxValue;
                // A JSON body of "null" deserializes to null and is replaced by an empty list, so
                // items is never null below.
                items = js.Deserialize<List<RhMarcacionImportItemCompartido>>(json) ?? new List<RhMarcacionImportItemCompartido>();
            }

            RhEnrutamientoImportResult resultado = new RhEnrutamientoImportResult();
            resultado.recibidas = items.Count;
            // With nothing received the result holds only recibidas. No transaction is opened, and
            // Reprocesar is not called.
            if (items.Count == 0) return resultado;

            // UPDLOCK with HOLDLOCK keeps the existence check locked until the transaction ends.
            // Two concurrent imports therefore cannot both see a hash as absent and insert it
            // twice. When the hash already exists no INSERT runs and the affected count is not
            // positive.
            const string sql = @"
IF NOT EXISTS (SELECT 1 FROM dbo.RhMarcacionOrigen WITH (UPDLOCK,HOLDLOCK) WHERE HashDedupe=@h)
BEGIN
  INSERT INTO dbo.RhMarcacionOrigen
    (HashDedupe, codempresaImporta, codempresaDispositivo, DispositivoIdOrigen, SerialDispositivoOrigen,
     PinEnReloj, FechaHora, VerifyType, StatusCode, WorkCode, RawLine, usuario)
  VALUES
    (@h, @ci, @cd, @dev, @serial, @p, @f, @v, @s, @w, @r, @u);
END";

            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            {
                cnn.Open();
                // All items share one transaction. Any exception rolls back every insert from this
                // run, and the counts are lost with the rethrow.
                using (SqlTransaction tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cnn, tran))
                    {
                        // The timeout applies to each ExecuteNonQuery, one per item, not to the
                        // whole loop.
                        cmd.CommandTimeout = 120;
                        // The parameters are created once and reused for each item. Only @ci and
                        // @u stay the same for the whole run, so they are set before the loop.
                        SqlParameter pH = cmd.Parameters.Add("@h", SqlDbType.Binary, 32);
                        SqlParameter pCI = cmd.Parameters.Add("@ci", SqlDbType.Int);
                        SqlParameter pCD = cmd.Parameters.Add("@cd", SqlDbType.Int);
                        SqlParameter pDev = cmd.Parameters.Add("@dev", SqlDbType.Int);
                        SqlParameter pSer = cmd.Parameters.Add("@serial", SqlDbType.VarChar, 50);
                        SqlParameter pPin = cmd.Parameters.Add("@p", SqlDbType.VarChar, 30);
                        SqlParameter pFH = cmd.Parameters.Add("@f", SqlDbType.DateTime2);
                        SqlParameter pVT = cmd.Parameters.Add("@v", SqlDbType.Int);
                        SqlParameter pST = cmd.Parameters.Add("@s", SqlDbType.Int);
                        SqlParameter pWC = cmd.Parameters.Add("@w", SqlDbType.Int);
                        SqlParameter pRaw = cmd.Parameters.Add("@r", SqlDbType.NVarChar, -1);
                        SqlParameter pUsu = cmd.Parameters.Add("@u", SqlDbType.VarChar, 20);
                        pCI.Value = codempresaImporta;
                        pUsu.Value = usuario ?? "";

                        try
                        {
                            foreach (RhMarcacionImportItemCompartido it in items)
                            {
                                byte[] hash = null;
                                if (it != null && !string.IsNullOrWhiteSpace(it.HashDedupe))
                                {
                                    // A HashDedupe that is not valid base64 leaves hash null
                                    // through the swallowed exception. The item is then counted as
                                    // omitted instead of aborting the import.
                                    try { hash = Convert.FromBase64String(it.HashDedupe); } catch { }
                                }
                                // Items are skipped and counted in omitidas when they are null,
                                // when the hash is not exactly 32 bytes to match Binary(32), or
                                // when the PIN is blank or longer than the 30-character parameter.
                                // For example, a hash that decodes to 24 bytes adds one to
                                // omitidas.
                                if (it == null || hash == null || hash.Length != 32 || string.IsNullOrWhiteSpace(it.PinEnReloj) || it.PinEnReloj.Length > 30)
                                {
                                    resultado.omitidas++;
                                    continue;
                                }
                                pH.Value = hash;
                                // A null codempresaDispositivo is sent as 0. The optional device
                                // and status fields below are sent as DBNull when null.
                                pCD.Value = (object)it.codempresaDispositivo ?? 0;
                                pDev.Value = (object)it.DispositivoId ?? DBNull.Value;
                                // The serial becomes "" when empty and is cut to its first 50
                                // characters when longer, matching VarChar(50).
                                pSer.Value = string.IsNullOrEmpty(it.SerialNumber) ? "" : (it.SerialNumber.Length > 50 ? it.SerialNumber.Substring(0, 50) : it.SerialNumber);
                                pPin.Value = it.PinEnReloj;
                                pFH.Value = it.FechaHora;
                                pVT.Value = (object)it.VerifyType ?? DBNull.Value;
                                pST.Value = (object)it.StatusCode ?? DBNull.Value;
                                pWC.Value = (object)it.WorkCode ?? DBNull.Value;
                                pRaw.Value = (object)it.RawLine ?? DBNull.Value;
                                int n = cmd.ExecuteNonQuery();
                                // A positive count means the row was inserted. Anything else means
                                // the hash was already stored, so recibidas = insertadas +
                                // duplicadas + omitidas.
                                if (n > 0) resultado.insertadas++; else resultado.duplicadas++;
                            }
                            tran.Commit();
                        }
                        catch
                        {
                            // A failed rollback is swallowed so that the original exception is the
                            // one rethrown.
                            try { tran.Rollback(); } catch { }
                            throw;
                        }
                    }
                }
            }

            // Tras importar, reprocesa las pendientes del periodo.
            Reprocesar(codempresaImporta, 0, "", mes, anio);
            // At this point the import is already committed. The count returned by Reprocesar is
            // discarded. If Reprocesar throws, the caller gets the exception even though the rows
            // stay inserted.
            return resultado;
        }

        // Reprocesa las marcaciones pendientes del periodo y devuelve el valor escalar del SP.
        public int Reprocesar(int codempresaImporta, int dispositivoId, string pin, int mes, int anio)
        {
            // TraerARutear calls this with dispositivoId 0 and pin "" for its period. The method
            // passes both values as given.
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhReprocesarMarcacionesPendientes", cnn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresaImporta", SqlDbType.Int).Value = codempresaImporta;
                cmd.Parameters.Add("@DispositivoId", SqlDbType.Int).Value = dispositivoId;
                cmd.Parameters.Add("@PinEnReloj", SqlDbType.VarChar, 30).Value = pin ?? "";
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                cnn.Open();
                object r = cmd.ExecuteScalar();
                // ExecuteScalar reads the first column of the first row. No row or a NULL value
                // gives 0.
                return (r == null || r == DBNull.Value) ? 0 : Convert.ToInt32(r);
            }
        }

        // Previsualizacion de la promocion de marcaciones de una empresa en el periodo.
        public DataSet ObtenerPreview(int codempresa, int mes, int anio)
        {
            // A DataSet is filled so that every result set the procedure returns lands in its own
            // table: Table, Table1 and so on.
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhPreviewPromocionMarcacionesEmpresa", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                DataSet ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
        }

        // Huerfanos (SIN_DISPOSITIVO/DISPOSITIVO_DESCONOCIDO/SIN_VINCULAR/EMPLEADO_INACTIVO/ESTADO_INVALIDO/AMBIGUA)
        // agrupados por Estado+Dispositivo+Pin, y los empleados activos que comparten un PIN ambiguo con su
        // fechaEntrada/fechaSalida. No se promueve ni se marca nada.
        public DataSet ObtenerProblemasVinculacion(int codempresaImporta, int mes, int anio)
        {
            // Runs two statements, so ds.Tables[0] holds the grouped unprocessed orphans and
            // ds.Tables[1] holds active employees for each ambiguous PIN. PINs are trimmed on both
            // sides, so " 12 " and "12" group and join together. The month filter uses MONTH and
            // YEAR of FechaHora. MAX over a text cut to 500 characters picks one message per
            // group. The semicolon before WITH ends the first statement as a CTE requires. The
            // employee join filters only on PIN and status 'A', not on company.
            const string sql = @"
SELECT o.estadoAsignacion AS Estado,
       o.DispositivoIdOrigen AS Dispositivo,
       o.SerialDispositivoOrigen AS Serial,
       LTRIM(RTRIM(o.PinEnReloj)) AS Pin,
       COUNT(*) AS Marcaciones,
       MAX(CONVERT(varchar(500),o.mensajeAsignacion)) AS Mensaje
FROM dbo.RhMarcacionOrigen o
WHERE o.codempresaImporta=@ce AND o.procesado=0
  AND MONTH(o.FechaHora)=@mes AND YEAR(o.FechaHora)=@anio
  AND o.estadoAsignacion IN ('SIN_DISPOSITIVO','DISPOSITIVO_DESCONOCIDO','SIN_VINCULAR','EMPLEADO_INACTIVO','ESTADO_INVALIDO','AMBIGUA')
GROUP BY o.estadoAsignacion,o.DispositivoIdOrigen,o.SerialDispositivoOrigen,LTRIM(RTRIM(o.PinEnReloj))
ORDER BY o.estadoAsignacion,LTRIM(RTRIM(o.PinEnReloj));

;WITH PinesAmbiguos AS (
    SELECT DISTINCT LTRIM(RTRIM(o.PinEnReloj)) AS Pin
    FROM dbo.RhMarcacionOrigen o
    WHERE o.codempresaImporta=@ce AND o.procesado=0
      AND MONTH(o.FechaHora)=@mes AND YEAR(o.FechaHora)=@anio
      AND o.estadoAsignacion='AMBIGUA'
)
SELECT p.Pin,e.codempresa,e.codempleado,
       LTRIM(RTRIM(ISNULL(e.nombres,'')+' '+ISNULL(e.apellidos,''))) AS Empleado,
       e.status,e.fechaEntrada,e.fechaSalida
FROM PinesAmbiguos p
JOIN dbo.RhEmpleado e ON LTRIM(RTRIM(e.Id_enReloj))=p.Pin AND e.status='A'
ORDER BY p.Pin,e.codempresa,e.codempleado;";

            // This is an inline batch run as CommandType.Text, with @ce bound to codempresaImporta
            // in both statements.
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(sql, cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.Parameters.Add("@ce", SqlDbType.Int).Value = codempresaImporta;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                DataSet ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
        }

        // Promueve las marcaciones de UNA empresa. Sin filas devuelve ERROR / "Sin resultado.".
        public RhEnrutamientoPromocionResult Promover(int codempresaDestino, int mes, int anio, string usuario)
        {
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhPromoverMarcacionesEmpresa", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresaDestino", SqlDbType.Int).Value = codempresaDestino;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                DataTable dt = new DataTable();
                da.Fill(dt);
                // Without rows the result stays ERROR with "Sin resultado.". The columns are read
                // without a Contains check, so a result missing any of them throws.
                RhEnrutamientoPromocionResult r = new RhEnrutamientoPromocionResult { estado = "ERROR", mensaje = "Sin resultado." };
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    r.estado = row["estado"].ToString();
                    r.mensaje = row["mensaje"].ToString();
                    // ToInt turns null or DBNull into 0. A NULL promovidas therefore counts as 0.
                    r.promovidas = ToInt(row["promovidas"]);
                    r.duplicadas = ToInt(row["duplicadas"]);
                    r.bloqueadas = ToInt(row["bloqueadas"]);
                }
                return r;
            }
        }

        // Resuelve el destino de UNA marcacion. Devuelve la primera fila del SP o null si no hay.
        public DataRow ResolverDestino(int? dispositivoId, int codempresaDispositivo, string pin, DateTime fechaHora, int codempresaImporta)
        {
            using (SqlConnection cnn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhResolverDestinoMarcacion", cnn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // A null dispositivoId is sent as DBNull. A null pin is sent as an empty string.
                cmd.Parameters.Add("@DispositivoId", SqlDbType.Int).Value = (object)dispositivoId ?? DBNull.Value;
                cmd.Parameters.Add("@codempresaDispositivo", SqlDbType.Int).Value = codempresaDispositivo;
                cmd.Parameters.Add("@PinEnReloj", SqlDbType.VarChar, 30).Value = pin ?? "";
                cmd.Parameters.Add("@FechaHora", SqlDbType.DateTime2).Value = fechaHora;
                cmd.Parameters.Add("@codempresaImporta", SqlDbType.Int).Value = codempresaImporta;
                DataTable dt = new DataTable();
                da.Fill(dt);
                // The returned row stays attached to its DataTable. It remains readable after the
                // connection is disposed, and only the first row is kept when there are several.
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
            }
        }

        /// <summary>
        /// Shared by Promover for count columns. A null or DBNull value becomes 0, and other values
        /// go through Convert.ToInt32.
        /// </summary>
        private static int ToInt(object o) { return (o == null || o == DBNull.Value) ? 0 : Convert.ToInt32(o); }
    }
}
