/*
 * Moves one month of clock punches from a remote HTTP API into a staging table, lets a user review
 * and exclude days there, then copies the remaining rows into the main punch table. TraerAStaging
 * needs a live session from HttpFactoryReloj, checks each JSON item and stages it once per
 * company, month, year and hash. ObtenerPreview and ExcluirDia read and flag those staged rows.
 * Promover copies the unflagged rows under a placeholder store and device that it creates on
 * demand. Every query is keyed by the same company, month and year parameters, which
 * AgregarPeriodo adds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web.Script.Serialization;
using DBAccess;

namespace Entidades
{
    public class RhMarcacionReloj
    {
        /// <summary>
        /// Name of the placeholder store that ObtenerTienda finds or creates, and that promoted
        /// punches are attached to.
        /// </summary>
        private const string TiendaImportacion = "[IMPORT RELOJ]";

        /// <summary>
        /// Uses the same company both as the staging key and as the company sent to the remote
        /// endpoint.
        /// </summary>
        public RhMarcacionImportResult TraerAStaging(int codempresa, int mes, int anio)
        {
            return TraerAStaging(codempresa, codempresa, mes, anio);
        }

        /// <summary>
        /// codempresa keys the staged rows, while codempresaCentral is only sent in the remote
        /// query. Every failure before staging, including a 401, another non-success status or an
        /// empty body, surfaces as InvalidOperationException.
        /// </summary>
        public RhMarcacionImportResult TraerAStaging(int codempresa, int codempresaCentral, int mes, int anio)
        {
            if (!HttpFactoryReloj.TokenVigente)
            {
                throw new InvalidOperationException(
                    "No hay una sesión vigente con el reloj. Autentíquese nuevamente.");
            }
            if (codempresaCentral <= 0)
            {
                throw new InvalidOperationException(
                    "ConfigApiReloj no tiene codempresaCentral configurado.");
            }
            // A month outside 1–12 makes this constructor throw before any request is sent.
            var inicio = new DateTime(anio, mes, 1);
            // Inclusive last day of the month; for example mes=2 and anio=2024 give 2024-02-01 to
            // 2024-02-29.
            var fin = inicio.AddMonths(1).AddDays(-1);
            var url = "api/marcaciones/export?codempresa=" + codempresaCentral + "&fechaIni=" +
                      inicio.ToString("yyyy-MM-dd") + "&fechaFin=" + fin.ToString("yyyy-MM-dd");
            // Blocks on the async call so the method stays synchronous.
            HttpResponseMessage resp = HttpFactoryReloj.Instance.GetAsync(url).GetAwaiter().GetResult();
            using (resp)
            {
                // A 401 is checked first so it gets its own credential message rather than the
                // generic status text.
                if (resp.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new InvalidOperationException(
                        "El reloj rechazó las credenciales (401). Verifique clientId y secret.");
                }
                if (!resp.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException(
                        "El endpoint de marcaciones respondió " + (int)resp.StatusCode + " (" + resp.ReasonPhrase + ").");
                }
                var json = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (string.IsNullOrWhiteSpace(json))
                {
                    throw new InvalidOperationException("El reloj devolvió una respuesta vacía.");
                }
                var ser = new JavaScriptSerializer();
                // Raises the serializer's length limit so a large monthly export deserializes
                // instead of throwing.
                ser.MaxJsonLength = int.MaxValue;
                // A body of JSON null deserializes to null, so it falls back to an empty list and
                // reports zero received.
                var items = ser.Deserialize<List<RhMarcacionImportItem>>(json) ?? new List<RhMarcacionImportItem>();
                var resultado = new RhMarcacionImportResult { recibidas = items.Count };
                // With nothing received, no database connection is opened.
                if (items.Count == 0) return resultado;

                // UPDLOCK and HOLDLOCK keep the existence check locked until commit, so two
                // concurrent imports cannot both insert the same hash. The check is scoped to
                // company, month and year, so the same hash staged for another period is inserted
                // again. When the row already exists, no insert runs and the affected count is not
                // above zero, which the loop counts as a duplicate.
                const string insert =
                    "IF NOT EXISTS (SELECT 1 FROM dbo.RhMarcacionStaging WITH (UPDLOCK,HOLDLOCK) " +
                    @"              WHERE codempresa=@ce AND mes=@mes AND anio=@anio AND HashDedupe=@h)
BEGIN
  INSERT INTO dbo.RhMarcacionStaging (codempresa,mes,anio,PinEnReloj,FechaHora,VerifyType,StatusCode,WorkCode,RawLine,HashDedupe,usuario)
  VALUES (@ce,@mes,@anio,@p,@f,@v,@s,@w,@r,@h,@u);
END";
                using (var cn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
                {
                    cn.Open();
                    // One transaction covers the whole batch, so any failing item rolls back every
                    // row staged by this call.
                    using (var tx = cn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                    {
                        using (var cmd = new SqlCommand(insert, cn, tx))
                        {
                            // The timeout applies to each item's execution, not to the whole loop.
                            cmd.CommandTimeout = 120;
                            AgregarPeriodo(cmd, codempresa, mes, anio);
                            // The parameters are created once and only their values change per
                            // item, so the same command runs repeatedly.
                            var pPin = cmd.Parameters.Add("@p", SqlDbType.VarChar, 30);
                            var pFecha = cmd.Parameters.Add("@f", SqlDbType.DateTime2);
                            var pVerify = cmd.Parameters.Add("@v", SqlDbType.Int);
                            var pStatus = cmd.Parameters.Add("@s", SqlDbType.Int);
                            var pWork = cmd.Parameters.Add("@w", SqlDbType.Int);
                            var pRaw = cmd.Parameters.Add("@r", SqlDbType.NVarChar, -1);
                            // The size matches the 32-byte check below; for example, a
                            // 44-character base64 string ending in one '=' decodes to 32 bytes.
                            var pHash = cmd.Parameters.Add("@h", SqlDbType.Binary, 32);
                            // The user column is always staged as an empty string.
                            cmd.Parameters.Add("@u", SqlDbType.VarChar, 20).Value = "";
                            try
                            {
                                foreach (var item in items)
                                {
                                    byte[] hash = null;
                                    if (item != null && !string.IsNullOrWhiteSpace(item.HashDedupe))
                                    {
                                        // Invalid base64 leaves hash null, so the check below
                                        // skips the item.
                                        try { hash = Convert.FromBase64String(item.HashDedupe); }
                                        catch { /* base64 inválido: se omite validando longitud */ }
                                    }
                                    // An item is skipped when it is null, its hash is missing or
                                    // not 32 bytes, or its PIN is blank or longer than the
                                    // VarChar(30) parameter. Received therefore always equals
                                    // inserted plus duplicate plus skipped.
                                    if (item == null || hash == null || hash.Length != 32
                                        || string.IsNullOrWhiteSpace(item.PinEnReloj)
                                        || item.PinEnReloj.Length > 30)
                                    {
                                        resultado.omitidas++;
                                        continue;
                                    }
                                    pPin.Value = item.PinEnReloj;
                                    // FechaHora is not validated; a default DateTime still fits
                                    // DateTime2.
                                    pFecha.Value = item.FechaHora;
                                    // Null optional codes and a null raw line are sent as database
                                    // NULL.
                                    pVerify.Value = (object)item.VerifyType ?? DBNull.Value;
                                    pStatus.Value = (object)item.StatusCode ?? DBNull.Value;
                                    pWork.Value = (object)item.WorkCode ?? DBNull.Value;
                                    pRaw.Value = (object)item.RawLine ?? DBNull.Value;
                                    pHash.Value = hash;
                                    if (cmd.ExecuteNonQuery() > 0) resultado.insertadas++;
                                    else resultado.duplicadas++;
                                }
                                tx.Commit();
                            }
                            catch
                            {
                                // The rollback can itself fail if the transaction is already gone;
                                // that error is swallowed so the original exception is rethrown.
                                try { tx.Rollback(); } catch { /* sin transacción que restaurar */ }
                                throw;
                            }
                        }
                    }
                }
                return resultado;
            }
        }

        /// <summary>
        /// Returns one row per PIN per calendar day, using the first and last punch as entry and
        /// exit. The PIN is matched to an employee through Id_enReloj in the same company. A day is
        /// flagged as excluded if any of its punches is. The anomaly label follows a fixed
        /// priority: excluded day, unmapped PIN, single punch, then exit not after entry. For
        /// example, two punches both at 08:00 give a count of 2 and 'Salida &lt;= entrada'.
        /// </summary>
        public DataTable ObtenerPreview(int codempresa, int mes, int anio)
        {
            var dt = new DataTable();
            const string sql =
                @"
SELECT e.codempleado,LTRIM(RTRIM(ISNULL(e.nombres,'')+' '+ISNULL(e.apellidos,''))) AS Empleado,
       s.PinEnReloj AS Pin,CAST(s.FechaHora AS date) AS Fecha,MIN(s.FechaHora) AS Entrada,
       MAX(s.FechaHora) AS Salida,COUNT(*) AS Marcaciones,
       CAST(CASE WHEN e.codempleado IS NULL THEN 0 ELSE 1 END AS bit) AS Mapeado,
       CAST(MAX(CAST(s.excluido AS int)) AS bit) AS Excluido,
       CASE WHEN MAX(CAST(s.excluido AS int))=1 THEN 'Día excluido'
            WHEN e.codempleado IS NULL THEN 'Pin sin empleado (Id_enReloj)'
            WHEN COUNT(*)=1 THEN 'Solo 1 marcación (sin salida)'
            WHEN MAX(s.FechaHora)<=MIN(s.FechaHora) THEN 'Salida <= entrada' ELSE '' END AS Anomalia
FROM dbo.RhMarcacionStaging s
LEFT JOIN dbo.RhEmpleado e ON e.codempresa=s.codempresa AND e.Id_enReloj=s.PinEnReloj
WHERE s.codempresa=@ce AND s.mes=@mes AND s.anio=@anio
GROUP BY e.codempleado,e.nombres,e.apellidos,s.PinEnReloj,CAST(s.FechaHora AS date)
ORDER BY Empleado,Fecha";
            using (var cn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            {
                using (var cmd = new SqlCommand(sql, cn))
                using (var da = new SqlDataAdapter(cmd))
                {
                    AgregarPeriodo(cmd, codempresa, mes, anio);
                    cn.Open(); da.Fill(dt);
                }
            }
            return dt;
        }

        /// <summary>
        /// Sets or clears the exclusion flag on every staged punch of one PIN on one calendar day;
        /// the time part of fecha is ignored. A null pin is sent as an empty string, which
        /// TraerAStaging never stages. Matching no rows is not an error.
        /// </summary>
        public void ExcluirDia(int codempresa, int mes, int anio, string pin, DateTime fecha, bool excluir)
        {
            const string sql = @"UPDATE dbo.RhMarcacionStaging SET excluido=@ex
WHERE codempresa=@ce AND mes=@mes AND anio=@anio AND PinEnReloj=@p AND CAST(FechaHora AS date)=@fecha";
            using (var cn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (var cmd = new SqlCommand(sql, cn))
            {
                AgregarPeriodo(cmd, codempresa, mes, anio);
                cmd.Parameters.Add("@ex", SqlDbType.Bit).Value = excluir;
                cmd.Parameters.Add("@p", SqlDbType.VarChar, 30).Value = pin ?? "";
                cmd.Parameters.Add("@fecha", SqlDbType.Date).Value = fecha.Date;
                cn.Open(); cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Counts the non-excluded staged rows, then copies them in one set-based insert, skipping
        /// any whose hash already exists anywhere in RhMarcacion. Unlike staging, this check is not
        /// limited to a company or period. Staged hashes are unique within a period, so the batch
        /// cannot insert the same hash twice. For example, with 100 eligible rows of which 70 are
        /// already present, the result is 30 inserted and 70 duplicates; the skipped count stays 0.
        /// </summary>
        public RhMarcacionImportResult Promover(int codempresa, int mes, int anio)
        {
            var resultado = new RhMarcacionImportResult();
            using (var cn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            {
                cn.Open();
                using (var tx = cn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        using (var cc = new SqlCommand(
                            "SELECT COUNT(*) FROM dbo.RhMarcacionStaging WHERE codempresa=@ce AND mes=@mes AND anio=@anio AND excluido=0",
                            cn,
                            tx))
                        {
                            AgregarPeriodo(cc, codempresa, mes, anio);
                            resultado.recibidas = Convert.ToInt32(cc.ExecuteScalar());
                        }
                        // With nothing to promote, it commits at once, and neither the placeholder
                        // store nor the device is created.
                        if (resultado.recibidas == 0)
                        {
                            tx.Commit(); return resultado;
                        }
                        // The store and device are created inside the same transaction, so a later
                        // failure also rolls back their creation.
                        var tienda = ObtenerTienda(cn, tx, codempresa);
                        var disp = ObtenerDispositivo(cn, tx, codempresa, tienda);
                        const string ins =
                            @"
INSERT INTO dbo.RhMarcacion (codempresa,TiendaId,DispositivoId,PinEnReloj,FechaHora,VerifyType,StatusCode,WorkCode,RawLine,HashDedupe,CreatedAtUtc,fechainc)
SELECT s.codempresa,@t,@d,s.PinEnReloj,s.FechaHora,s.VerifyType,s.StatusCode,s.WorkCode,s.RawLine,s.HashDedupe,sysutcdatetime(),getdate()
FROM dbo.RhMarcacionStaging s
WHERE s.codempresa=@ce AND s.mes=@mes AND s.anio=@anio AND s.excluido=0
  AND NOT EXISTS (SELECT 1 FROM dbo.RhMarcacion m WITH (UPDLOCK,HOLDLOCK) WHERE m.HashDedupe=s.HashDedupe);";
                        using (var cmd = new SqlCommand(ins, cn, tx))
                        {
                            cmd.CommandTimeout = 120;
                            AgregarPeriodo(cmd, codempresa, mes, anio);
                            cmd.Parameters.Add("@t", SqlDbType.Int).Value = tienda;
                            cmd.Parameters.Add("@d", SqlDbType.Int).Value = disp;
                            // The single INSERT…SELECT reports how many rows it added.
                            resultado.insertadas = cmd.ExecuteNonQuery();
                        }
                        // Duplicates are derived by subtraction and clamped so the count is never
                        // negative.
                        resultado.duplicadas = Math.Max(0, resultado.recibidas - resultado.insertadas);
                        tx.Commit();
                    }
                    catch
                    {
                        try { tx.Rollback(); } catch { /* sin tx */ }
                        throw;
                    }
                }
            }
            return resultado;
        }

        /// <summary>
        /// Every SQL in this class relies on these three parameter names. Calling this twice on one
        /// command would add duplicate names.
        /// </summary>
        private static void AgregarPeriodo(SqlCommand cmd, int ce, int mes, int anio)
        {
            cmd.Parameters.Add("@ce", SqlDbType.Int).Value = ce;
            cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
            cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
        }

        /// <summary>
        /// Finds or creates the placeholder store by name. A new store is inserted as inactive, and
        /// its id is read back through OUTPUT INSERTED. If several stores share the name, TOP 1
        /// without ORDER BY returns any one of them.
        /// </summary>
        private static int ObtenerTienda(SqlConnection cn, SqlTransaction tx, int ce)
        {
            using (var q = new SqlCommand(
                "SELECT TOP 1 TiendaId FROM dbo.RhTienda WHERE codempresa=@ce AND Nombre=@n", cn, tx))
            {
                q.Parameters.Add("@ce", SqlDbType.Int).Value = ce;
                q.Parameters.Add("@n", SqlDbType.VarChar, 150).Value = TiendaImportacion;
                var v = q.ExecuteScalar();
                if (v != null && v != DBNull.Value) return Convert.ToInt32(v);
            }
            using (var i = new SqlCommand(
                "INSERT INTO dbo.RhTienda(codempresa,Nombre,Activo,CreatedAt) OUTPUT INSERTED.TiendaId VALUES(@ce,@n,0,getdate())",
                cn, tx))
            {
                i.Parameters.Add("@ce", SqlDbType.Int).Value = ce;
                i.Parameters.Add("@n", SqlDbType.VarChar, 150).Value = TiendaImportacion;
                return Convert.ToInt32(i.ExecuteScalar());
            }
        }

        private static int ObtenerDispositivo(SqlConnection cn, SqlTransaction tx, int ce, int tienda)
        {
            // For example, ce=7 yields the serial IMPORT-RELOJ-7, giving one placeholder device
            // per company.
            var serial = "IMPORT-RELOJ-" + ce;
            // An existing device is returned as found, without checking that its TiendaId matches
            // tienda.
            using (var q = new SqlCommand(
                "SELECT TOP 1 DispositivoId FROM dbo.RhDispositivo WHERE codempresa=@ce AND SerialNumber=@s", cn, tx))
            {
                q.Parameters.Add("@ce", SqlDbType.Int).Value = ce;
                q.Parameters.Add("@s", SqlDbType.VarChar, 50).Value = serial;
                var v = q.ExecuteScalar();
                if (v != null && v != DBNull.Value) return Convert.ToInt32(v);
            }
            // A new device is created inactive, with model 'IMPORT', an empty secret key and a
            // link to the placeholder store.
            using (var i = new SqlCommand(
                "INSERT INTO dbo.RhDispositivo(codempresa,TiendaId,SerialNumber,Modelo,SecretKey,Activo,CreatedAt) OUTPUT INSERTED.DispositivoId VALUES(@ce,@t,@s,'IMPORT','',0,getdate())",
                cn, tx))
            {
                i.Parameters.Add("@ce", SqlDbType.Int).Value = ce;
                i.Parameters.Add("@t", SqlDbType.Int).Value = tienda;
                i.Parameters.Add("@s", SqlDbType.VarChar, 50).Value = serial;
                return Convert.ToInt32(i.ExecuteScalar());
            }
        }
    }
}
