/*
 * Produces report data from two sources: SQL run through DBDatos (a SELECT over dbo.RhEmpleado or
 * an EXEC of a stored procedure) and GET requests to the Reloj HTTP API. All API calls share the
 * single HttpClient in HttpFactoryReloj, whose base address is read from BaseUrl once, when the
 * client is first built, so BaseUrl must be set before any request or login. Login or
 * LoginConApiKey places a Bearer token in that client's default headers, and later requests carry
 * it until Logout clears it. Tabular answers become DataTables through GalvefenJsonToDataTable,
 * while the methods ending in Json return the body as text. Every call blocks on its async work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Web.Script.Serialization;
using DBAccess;

namespace Entidades
{
    public class RhReportes
    {
        /// <summary>
        /// Each filter is applied only when non-empty after null becomes "", so passing null or ""
        /// leaves that field unfiltered.
        /// </summary>
        public DataTable ListaEmpleados(int codempresa, string status, string area, string cargo)
        {
            var db = new DBDatos();
            string s = (status ?? "").Replace("'", "''");
            string a = (area   ?? "").Replace("'", "''");
            string c = (cargo  ?? "").Replace("'", "''");

            string where = " WHERE codempresa=" + codempresa;
            if (!string.IsNullOrEmpty(s)) where += " AND [status]='" + s + "'";
            if (!string.IsNullOrEmpty(a)) where += " AND area='" + a + "'";
            if (!string.IsNullOrEmpty(c)) where += " AND cargo='" + c + "'";

            // Edad and Antiguedad use DATEDIFF(year), which counts year boundaries crossed, not
            // whole years: someone born on a December 31 counts 1 the next day. A null date or a
            // year before 1950 gives 0. NumCargas counts only RhCargasFamiliares rows with
            // activo=1 for the same company and employee. Names are trimmed and a null sueldo
            // comes back as 0.
            string sql =
                "SELECT codempleado AS Codigo, " +
                "       LTRIM(RTRIM(ISNULL(apellidos,''))) AS Apellidos, " +
                "       LTRIM(RTRIM(ISNULL(nombres,'')))   AS Nombres, " +
                "       ci AS CI, sexo AS Sexo, estadoCivil AS EstadoCivil, " +
                "       fechaNacimiento AS FechaNacimiento, " +
                "       CASE WHEN fechaNacimiento IS NULL OR YEAR(fechaNacimiento)<1950 THEN 0 " +
                "            ELSE DATEDIFF(year, fechaNacimiento, getdate()) END AS Edad, " +
                "       fechaEntrada AS FechaIngreso, " +
                "       CASE WHEN fechaEntrada IS NULL OR YEAR(fechaEntrada)<1950 THEN 0 " +
                "            ELSE DATEDIFF(year, fechaEntrada, getdate()) END AS Antiguedad, " +
                "       cargo AS Cargo, area AS Area, ISNULL(sueldo,0) AS Sueldo, [status] AS Estado, " +
                "       fechaSalida AS FechaSalida, telefono AS Telefono, correoelectronico AS Email, " +
                "       direccion AS Direccion, codBanco AS Banco, CtaBco AS CuentaBco, " +
                "       discapacidad AS Discapacidad, porcDiscapacidad AS PorcDiscap, " +
                "       (SELECT ISNULL(COUNT(*),0) FROM dbo.RhCargasFamiliares cf " +
                "         WHERE cf.codempresa=e.codempresa AND cf.codempleado=e.codempleado AND cf.activo=1) AS NumCargas " +
                "  FROM dbo.RhEmpleado e" + where + " ORDER BY apellidos, nombres";

            return db.DatosTabla(sql);
        }

        /// <summary>
        /// Distinct area values with null and empty excluded, the same column ListaEmpleados
        /// filters on.
        /// </summary>
        public DataTable AreasDisponibles(int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT DISTINCT area FROM dbo.RhEmpleado " +
                "WHERE codempresa=" + codempresa + " AND ISNULL(area,'')<>'' ORDER BY area";
            return db.DatosTabla(sql);
        }

        public DataTable CargosDisponibles(int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT DISTINCT cargo FROM dbo.RhEmpleado " +
                "WHERE codempresa=" + codempresa + " AND ISNULL(cargo,'')<>'' ORDER BY cargo";
            return db.DatosTabla(sql);
        }

        public DataTable ListadoMarcaciones(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            // Only the date part of each bound is sent, as yyyy-MM-dd; the relative URL resolves
            // against the client's BaseAddress.
            string url = "api/reportes/horas/listadoMarcaciones?codempresa=" + codempresa +
                         "&fechaIni=" + fechaIni.ToString("yyyy-MM-dd") +
                         "&fechaFin=" + fechaFin.ToString("yyyy-MM-dd");
            return GetDataTableFromReloj(url);
        }

        public DataTable HorasExtrasReloj(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            // Same request shape as ListadoMarcaciones, to a different endpoint.
            string url = "api/reportes/horas/horasExtrasReloj?codempresa=" + codempresa +
                         "&fechaIni=" + fechaIni.ToString("yyyy-MM-dd") +
                         "&fechaFin=" + fechaFin.ToString("yyyy-MM-dd");
            return GetDataTableFromReloj(url);
        }

        public DataTable ListadoMarcaciones3(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            string url = "api/reportes/horas/listadoMarcaciones3?codempresa=" + codempresa +
                         "&fechaIni=" + fechaIni.ToString("yyyy-MM-dd") +
                         "&fechaFin=" + fechaFin.ToString("yyyy-MM-dd");
            return GetDataTableFromReloj(url);
        }

        public string DashboardAsistenciaJson(int codempresa, DateTime fecha1, DateTime fecha2)
        {
            string url = "api/dashboard/asistencia?codempresa=" + codempresa +
                         "&fecha1=" + fecha1.ToString("yyyy-MM-dd") +
                         "&fecha2=" + fecha2.ToString("yyyy-MM-dd");

            // Returns the raw JSON body. EnsureSuccessStatusCode throws on a non-2xx status
            // without including the body; the response is disposed either way.
            using (HttpResponseMessage resp = HttpFactoryReloj.Instance.GetAsync(url).GetAwaiter().GetResult())
            {
                resp.EnsureSuccessStatusCode();
                return resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        public string MarcacionesConHorarioJson(int codempresa, DateTime fecha1, DateTime fecha2)
        {
            string url = "api/marcaciones/conhorario?codempresa=" + codempresa +
                         "&fecha1=" + fecha1.ToString("yyyy-MM-dd") +
                         "&fecha2=" + fecha2.ToString("yyyy-MM-dd");
            using (HttpResponseMessage resp = HttpFactoryReloj.Instance.GetAsync(url).GetAwaiter().GetResult())
            {
                resp.EnsureSuccessStatusCode();
                return resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        public string MarcacionesConHorario2Json(int codempresa, DateTime fecha1, DateTime fecha2)
        {
            string url = "api/marcaciones/conhorario2?codempresa=" + codempresa +
                         "&fecha1=" + fecha1.ToString("yyyy-MM-dd") +
                         "&fecha2=" + fecha2.ToString("yyyy-MM-dd");
            using (HttpResponseMessage resp = HttpFactoryReloj.Instance.GetAsync(url).GetAwaiter().GetResult())
            {
                // The body is read before the status check so the error message can carry the
                // server's own text; failure surfaces as InvalidOperationException rather than
                // HttpRequestException.
                string body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!resp.IsSuccessStatusCode)
                    throw new InvalidOperationException(
                        "API Reloj respondió HTTP " + (int)resp.StatusCode + " (" + resp.ReasonPhrase + "). Detalle del servidor: " + body);
                return body;
            }
        }

        /// <summary>
        /// Shared path for the tabular endpoints: throws on a non-2xx status, otherwise converts
        /// the Columnas/Filas body into a DataTable.
        /// </summary>
        private static DataTable GetDataTableFromReloj(string urlRelativa)
        {
            using (HttpResponseMessage resp = HttpFactoryReloj.Instance.GetAsync(urlRelativa).GetAwaiter().GetResult())
            {
                resp.EnsureSuccessStatusCode();
                string json = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return GalvefenJsonToDataTable(json);
            }
        }

        /// <summary>
        /// Expects an object with "Columnas" (array of names) and "Filas" (array of arrays). All
        /// columns are typed object. Values past the last column are dropped, and short rows leave
        /// DBNull in the rest. A string that is an ISO 8601 date becomes a DateTime; any other
        /// string stays text. A repeated column name
        /// makes Columns.Add throw.
        /// </summary>
        private static DataTable GalvefenJsonToDataTable(string json)
        {
            // The serializer's default length limit would reject large answers; int.MaxValue lifts
            // it.
            var ser = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            var dic = ser.Deserialize<Dictionary<string, object>>(json);
            DataTable dt = new DataTable();
            // A JSON null body gives an empty table with no columns.
            if (dic == null) return dt;

            if (dic.ContainsKey("Columnas"))
            {
                // When Columnas is missing or not an object array, the table has no columns; rows
                // are still added but hold no values.
                object[] cols = dic["Columnas"] as object[];
                if (cols != null)
                    foreach (object c in cols)
                        dt.Columns.Add(c == null ? "" : c.ToString(), typeof(object));
            }
            if (dic.ContainsKey("Filas"))
            {
                object[] rows = dic["Filas"] as object[];
                if (rows != null)
                    foreach (object r in rows)
                    {
                        object[] fila = r as object[];
                        // Entries of Filas that are not arrays are skipped rather than added as
                        // empty rows.
                        if (fila == null) continue;
                        DataRow dr = dt.NewRow();
                        for (int i = 0; i < fila.Length && i < dt.Columns.Count; i++)
                        {
                            object v = fila[i];
                            string s = v as string;
                            DateTime dtv;
                            // Only strings are tried; numbers and booleans keep the type the
                            // serializer gave them.
                            if (s != null && DateTime.TryParseExact(s, new[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtv))
                                v = dtv;
                            dr[i] = v ?? DBNull.Value;
                        }
                        dt.Rows.Add(dr);
                    }
            }
            return dt;
        }

        public DataTable SueldoMatriz(int codempresa, int anio)
        {
            var db = new DBDatos();
            // Both arguments are integers, so they go into the EXEC text without quoting.
            string sql = "EXEC dbo.spRhReporteSueldoMatriz @codempresa=" + codempresa + ", @anio=" + anio;
            return db.DatosTabla(sql);
        }

        public DataTable BeneficiosLey(int codempresa, int anio, string codempleado)
        {
            var db = new DBDatos();
            string c = (codempleado ?? "").Replace("'", "''");
            // An empty or null codempleado is sent as SQL NULL rather than '', leaving its meaning
            // to the procedure.
            string cparam = string.IsNullOrEmpty(c) ? "NULL" : "'" + c + "'";
            string sql = "EXEC dbo.spRhReporteBeneficiosLey @codempresa=" + codempresa + ", @anio=" + anio + ", @codempleado=" + cparam;
            return db.DatosTabla(sql);
        }

        public DataTable SalarioDigno(int codempresa, int anio)
        {
            var db = new DBDatos();
            string sql = "EXEC dbo.spRhReporteSalarioDigno @codempresa=" + codempresa + ", @anio=" + anio;
            return db.DatosTabla(sql);
        }

        public DataTable ConsultaPrestamos(int codempresa, string codempleado, string estado)
        {
            var db = new DBDatos();
            string c = (codempleado ?? "").Replace("'", "''");
            string e = (estado ?? "").Replace("'", "''");
            // Each empty filter becomes NULL on its own, so either one can be left out.
            string cp = string.IsNullOrEmpty(c) ? "NULL" : "'" + c + "'";
            string ep = string.IsNullOrEmpty(e) ? "NULL" : "'" + e + "'";
            string sql = "EXEC dbo.spRhConsultaPrestamos @codempresa=" + codempresa + ", @codempleado=" + cp + ", @estado=" + ep;
            return db.DatosTabla(sql);
        }

        public DataTable ConsultaAdelantos(int codempresa, DateTime fechaini, DateTime fechafin, string estado)
        {
            var db = new DBDatos();
            string e = (estado ?? "").Replace("'", "''");
            string ep = string.IsNullOrEmpty(e) ? "NULL" : "'" + e + "'";
            // yyyyMMdd is the unseparated form SQL Server reads the same under any language or
            // DATEFORMAT setting; FaltasMultas sends yyyy-MM-dd instead.
            string sql = "EXEC dbo.spRhConsultaAdelantos @codempresa=" + codempresa +
                         ", @fechaini='" + fechaini.ToString("yyyyMMdd") +
                         "', @fechafin='" + fechafin.ToString("yyyyMMdd") + "', @estado=" + ep;
            return db.DatosTabla(sql);
        }

        public DataTable ConsultaCuotasPrestamo(int codempresa, int codigoPrestamo)
        {
            var db = new DBDatos();
            string sql = "EXEC dbo.spRhConsultaCuotasPrestamo @codempresa=" + codempresa + ", @codigoPrestamo=" + codigoPrestamo;
            return db.DatosTabla(sql);
        }

        public DataTable MovimientoOriginalPrestamo(int codempresa, int codigoPrestamo)
        {
            var db = new DBDatos();
            string sql = "EXEC dbo.spRhConsultaMovimientoOriginalPrestamo @codempresa=" + codempresa + ", @codigoPrestamo=" + codigoPrestamo;
            return db.DatosTabla(sql);
        }

        public DataTable FaltasMultas(int codempresa, DateTime desde, DateTime hasta, string codempleado)
        {
            var db = new DBDatos();
            string c = (codempleado ?? "").Replace("'", "''");
            string cp = string.IsNullOrEmpty(c) ? "NULL" : "'" + c + "'";
            string sql = "EXEC dbo.spRhReporteFaltasMultas @codempresa=" + codempresa +
                         ", @desde='" + desde.ToString("yyyy-MM-dd") +
                         "', @hasta='" + hasta.ToString("yyyy-MM-dd") +
                         "', @codempleado=" + cp;
            return db.DatosTabla(sql);
        }
    }

    /// <summary>
    /// All members are static, so the client and login state are shared process-wide: a login by
    /// one caller applies to every later request made through Instance.
    /// </summary>
    public static class HttpFactoryReloj
    {
        /// <summary>
        /// Lazy defers Build until Instance is first read and, by default, builds only once even
        /// under concurrent first access.
        /// </summary>
        private static readonly Lazy<HttpClient> _instance = new Lazy<HttpClient>(Build);
        public static HttpClient Instance { get { return _instance.Value; } }

        /// <summary>
        /// Read only inside Build; a change after Instance has first been used does not reach the
        /// client.
        /// </summary>
        public static string BaseUrl { get; set; } = "http://localhost:4370/";
        public static string Token { get; private set; } = "";
        /// <summary>
        /// Starts at MinValue and keeps its previous value when a login reply has no parsable
        /// expiresAt.
        /// </summary>
        public static DateTime TokenExpiresAtUtc { get; private set; } = DateTime.MinValue;
        /// <summary>
        /// True only when a token is present and the current UTC time is before the stored expiry.
        /// </summary>
        public static bool TokenVigente { get { return !string.IsNullOrEmpty(Token) && DateTime.UtcNow < TokenExpiresAtUtc; } }

        private static HttpClient Build()
        {
            // The 30-second timeout applies to every request, logins included; a timeout surfaces
            // as an exception from the blocking call.
            HttpClient c = new HttpClient
            {
                BaseAddress = new Uri(BaseUrl),
                Timeout     = TimeSpan.FromSeconds(30)
            };
            // Accept is reset so that every request asks for application/json only.
            c.DefaultRequestHeaders.Accept.Clear();
            c.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            return c;
        }

        /// <summary>
        /// Returns false rather than throwing. A non-success status or any exception logs out:
        /// Token, expiry and the Authorization header are cleared.
        /// </summary>
        public static bool Login(string usuario, string claveHash)
        {
            try
            {
                var ser = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                string json = ser.Serialize(new Dictionary<string, string>
                {
                    { "usuario", usuario ?? "" },
                    { "claveHash", claveHash ?? "" }
                });
                using (var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json"))
                using (HttpResponseMessage resp = Instance.PostAsync("api/auth/login", content).GetAwaiter().GetResult())
                {
                    if (!resp.IsSuccessStatusCode)
                    {
                        Logout();
                        return false;
                    }
                    string body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    var dic = ser.Deserialize<Dictionary<string, object>>(body);
                    // A success reply without a token field still returns true and installs a
                    // Bearer header with an empty token; TokenVigente then reads false.
                    Token = dic != null && dic.ContainsKey("token") ? (dic["token"] ?? "").ToString() : "";
                    DateTime exp;
                    // TryParse uses the current culture, and a value without a zone is taken as
                    // local time before ToUniversalTime converts it.
                    if (dic != null && dic.ContainsKey("expiresAt") &&
                        DateTime.TryParse(dic["expiresAt"].ToString(), out exp))
                        TokenExpiresAtUtc = exp.ToUniversalTime();
                    // Changing DefaultRequestHeaders on the shared client affects every later
                    // request from any caller.
                    Instance.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Token);
                    return true;
                }
            }
            catch
            {
                Logout();
                return false;
            }
        }

        /// <summary>
        /// Same flow as Login, posting clientId and secret to api/auth/token instead of user
        /// credentials to api/auth/login.
        /// </summary>
        public static bool LoginConApiKey(string clientId, string secret)
        {
            try
            {
                var ser = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                string json = ser.Serialize(new Dictionary<string, string>
                {
                    { "clientId", clientId ?? "" },
                    { "secret",   secret   ?? "" }
                });
                using (var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json"))
                using (HttpResponseMessage resp = Instance.PostAsync("api/auth/token", content).GetAwaiter().GetResult())
                {
                    if (!resp.IsSuccessStatusCode)
                    {
                        Logout();
                        return false;
                    }
                    string body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    var dic = ser.Deserialize<Dictionary<string, object>>(body);
                    Token = dic != null && dic.ContainsKey("token") ? (dic["token"] ?? "").ToString() : "";
                    DateTime exp;
                    if (dic != null && dic.ContainsKey("expiresAt") &&
                        DateTime.TryParse(dic["expiresAt"].ToString(), out exp))
                        TokenExpiresAtUtc = exp.ToUniversalTime();
                    Instance.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Token);
                    return true;
                }
            }
            catch
            {
                Logout();
                return false;
            }
        }

        public static void Logout()
        {
            Token = "";
            TokenExpiresAtUtc = DateTime.MinValue;
            // Reading Instance here builds the client if it does not exist yet, so BaseUrl must
            // already be set.
            Instance.DefaultRequestHeaders.Authorization = null;
        }
    }
}
