/*
 * Registers a clock device or a store with the central API, then copies the API's canonical ids
 * into the local database through stored procedures. PrepararAuth must run first: it loads the
 * company's configuration, may change the shared HttpFactoryReloj.BaseUrl, and logs in. Each JSON
 * response is read into a dictionary through GetStr and GetInt, which fall back to "" and 0. The
 * result objects keep the API outcome and the local outcome apart, and Exito needs both. Listing
 * methods return local devices and stores together with their central mapping, when the mapping
 * tables exist.
 */
using Entidades;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Net.Http;
using System.Web.Script.Serialization;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Respuesta combinada del servidor central + guardado local del dispositivo.
    /// </summary>
    public class ResultadoRegistroReloj
    {
        // Bloque API central
        public string EstadoApi    { get; set; }   // CREADO / EXISTENTE / ERROR
        public string MensajeApi   { get; set; }
        public int    HttpStatus   { get; set; }
        public bool   ApiOk        { get; set; }

        // Bloque local
        public string EstadoLocal  { get; set; }   // CREADO / EXISTENTE / ERROR
        public string MensajeLocal { get; set; }
        public bool   LocalOk      { get; set; }

        // Datos canónicos de la API para apoyar el guardado local
        public int    DispositivoId       { get; set; }
        public int    CodempresaDispositivo { get; set; }
        public int    CodempresaLocal     { get; set; }
        public int    TiendaIdCentral     { get; set; }
        public int    TiendaIdLocal       { get; set; }
        public string SerialNumber        { get; set; }
        public string Modelo              { get; set; }

        /// <summary>
        /// Goes false whenever the API step fails, because that path returns before the local step
        /// runs and LocalOk stays false.
        /// </summary>
        public bool Exito
        {
            get { return ApiOk && LocalOk; }
        }

        public ResultadoRegistroReloj()
        {
            EstadoApi   = "";
            MensajeApi  = "";
            EstadoLocal = "";
            MensajeLocal = "";
            SerialNumber = "";
            Modelo = "";
        }
    }

    /// <summary>
    /// Respuesta combinada del servidor central + guardado local de una tienda.
    /// </summary>
    public class ResultadoRegistroTienda
    {
        public string EstadoApi   { get; set; }
        public string MensajeApi  { get; set; }
        public string EstadoLocal { get; set; }
        public string MensajeLocal{ get; set; }
        public bool ApiOk         { get; set; }
        public bool LocalOk       { get; set; }
        public int CodempresaCentral { get; set; }
        public int TiendaIdCentral { get; set; }
        public int CodempresaLocal { get; set; }
        public int TiendaIdLocal { get; set; }
        public string Nombre      { get; set; }
        public string Ciudad      { get; set; }
        public string Direccion   { get; set; }

        /// <summary>
        /// Same rule as for devices: both the API step and the local step must report CREADO or
        /// EXISTENTE.
        /// </summary>
        public bool Exito { get { return ApiOk && LocalOk; } }

        public ResultadoRegistroTienda()
        {
            EstadoApi = ""; MensajeApi = ""; EstadoLocal = ""; MensajeLocal = "";
            Nombre = ""; Ciudad = ""; Direccion = "";
        }
    }

    /// <summary>
    /// Both registration flows call the API synchronously and block the calling thread until the
    /// response arrives.
    /// </summary>
    public class RhDispositivoRegistro
    {
        /// <summary>Configura HttpFactoryReloj para la empresa actual y hace login. Lanza excepcion si falla.</summary>
        public ConfigApiReloj PrepararAuth(int codempresaLocal)
        {
            // The checks run in a fixed order: credentials are checked first, then the base URL is
            // set, then login, then codempresaCentral. A company with no central code still
            // performs a login before it is rejected.
            ConfigApiReloj cfg = ConfigApiReloj.Obtener(codempresaLocal);
            if (cfg == null || string.IsNullOrEmpty(cfg.clientId) || string.IsNullOrEmpty(cfg.secret))
                throw new System.InvalidOperationException("Esta empresa no tiene clientId/secret configurados en ConfigApiReloj.");
            // A blank baseUrl keeps whatever HttpFactoryReloj.BaseUrl already held, which may be
            // another company's value from an earlier call.
            if (!string.IsNullOrWhiteSpace(cfg.baseUrl))
                HttpFactoryReloj.BaseUrl = cfg.baseUrl;
            if (!HttpFactoryReloj.LoginConApiKey(cfg.clientId, cfg.secret))
                throw new System.InvalidOperationException("No se pudo autenticar con el reloj. Verifique las credenciales y la conexion.");
            if (cfg.codempresaCentral <= 0)
                throw new System.InvalidOperationException("Esta empresa no tiene codempresaCentral configurado en ConfigApiReloj.");
            return cfg;
        }

        /// <summary>
        /// Registro en un solo paso para la central:
        ///   1. Registra SerialNumber en el host central (codempresaDispositivo toma el del clientId)
        ///   2. Usa POST api/dispositivos/registrar con tiendaId central elegido
        ///   3. Si la API responde EXISTENTE/CREADO, ejecuta spRhSincronizarDispositivoCanonicoLocal
        ///      para mantener sincronía con la BD de la empresa actual.
        /// </summary>
        public ResultadoRegistroReloj RegistrarYSincronizar(
            int codempresaLocal,
            string serialNumber,
            string modelo,
            int tiendaIdCentral,
            int tiendaIdLocal,
            string usuario)
        {
            ResultadoRegistroReloj r = new ResultadoRegistroReloj();

            // Paso 0: Re-autenticar con la clave de la empresa local actual
            PrepararAuth(codempresaLocal);

            // Paso 1: POST a la API central
            JavaScriptSerializer js = new JavaScriptSerializer();
            // Lifts the serializer's default length cap so that a large response body does not
            // throw during Deserialize.
            js.MaxJsonLength = int.MaxValue;
            Dictionary<string, object> dict;

            // The serial number is trimmed but the model is sent as given. tiendaId is the central
            // store id, not the local one.
            Dictionary<string, object> payload = new Dictionary<string, object>
            {
                {"serialNumber", (serialNumber ?? "").Trim()},
                {"modelo", modelo ?? ""},
                {"tiendaId", tiendaIdCentral}
            };
            using (System.Net.Http.StringContent content = new System.Net.Http.StringContent(
                js.Serialize(payload), System.Text.Encoding.UTF8, "application/json"))
            using (System.Net.Http.HttpResponseMessage httpRes =
                   HttpFactoryReloj.Instance.PostAsync("api/dispositivos/registrar", content).GetAwaiter().GetResult())
            {
                // The HTTP status is only recorded here. A non-2xx reply is judged solely by the
                // "estado" field in the body.
                r.HttpStatus = (int)httpRes.StatusCode;
                string respStr = httpRes.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                // A body that is empty or not valid JSON becomes an empty dictionary, which leads
                // to the ERROR branch below.
                try { dict = js.Deserialize<Dictionary<string, object>>(respStr) ?? new Dictionary<string, object>(); }
                catch { dict = new Dictionary<string, object>(); }
            }

            r.EstadoApi  = GetStr(dict, "estado");
            r.MensajeApi = GetStr(dict, "mensaje");
            // Example: an HTTP 400 body {"error":"duplicado"} gives ERROR with message
            // "duplicado". An empty body with HTTP 500 gives "Respuesta no reconocida de la API
            // (HTTP 500).".
            if (string.IsNullOrEmpty(r.EstadoApi))
            {
                r.EstadoApi = "ERROR";
                if (dict.ContainsKey("error")) r.MensajeApi = GetStr(dict, "error");
                if (string.IsNullOrEmpty(r.MensajeApi)) r.MensajeApi = "Respuesta no reconocida de la API (HTTP " + r.HttpStatus + ").";
            }
            // The comparison is exact and case-sensitive: "creado" would count as a failure.
            r.ApiOk = r.EstadoApi == "CREADO" || r.EstadoApi == "EXISTENTE";
            // Returning early leaves EstadoLocal as "" and skips the local stored procedure.
            if (!r.ApiOk) return r;

            // Ids come from the response. A missing or non-numeric key becomes 0 and is passed to
            // the stored procedure as 0.
            r.DispositivoId        = GetInt(dict, "dispositivoId");
            r.CodempresaDispositivo= GetInt(dict, "codempresaDispositivo");
            r.CodempresaLocal      = codempresaLocal;
            r.TiendaIdCentral      = GetInt(dict, "tiendaId");
            // The local store id comes from the caller, because the API only knows the central id.
            r.TiendaIdLocal = tiendaIdLocal;
            // The serial and model are taken from the API's echo, not from the arguments, so an
            // omitted key sends "" to the stored procedure.
            r.SerialNumber         = GetStr(dict, "serialNumber");
            r.Modelo               = GetStr(dict, "modelo");

            // Fills EstadoLocal, MensajeLocal and LocalOk on r itself. SQL exceptions are not
            // caught and reach the caller.
            SincronizarLocal(r, usuario);
            return r;
        }

        /// <summary>
        /// Follows the same flow as device registration, but posts to api/tiendas/registrar and
        /// runs the store stored procedure inline.
        /// </summary>
        public ResultadoRegistroTienda RegistrarYSincronizarTienda(
            int codempresaLocal,
            string nombre,
            string ciudad,
            string direccion,
            string usuario)
        {
            ResultadoRegistroTienda r = new ResultadoRegistroTienda();
            PrepararAuth(codempresaLocal);

            JavaScriptSerializer js = new JavaScriptSerializer();
            js.MaxJsonLength = int.MaxValue;
            Dictionary<string, object> dict;
            int http;
            Dictionary<string, object> payload = new Dictionary<string, object>
            {
                {"nombre", (nombre ?? "").Trim()},
                {"ciudad", (ciudad ?? "").Trim()},
                {"direccion", (direccion ?? "").Trim()}
            };
            using (System.Net.Http.StringContent content = new System.Net.Http.StringContent(
                js.Serialize(payload), System.Text.Encoding.UTF8, "application/json"))
            using (System.Net.Http.HttpResponseMessage httpRes =
                   HttpFactoryReloj.Instance.PostAsync("api/tiendas/registrar", content).GetAwaiter().GetResult())
            {
                http = (int)httpRes.StatusCode;
                string respStr = httpRes.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                try { dict = js.Deserialize<Dictionary<string, object>>(respStr) ?? new Dictionary<string, object>(); }
                catch { dict = new Dictionary<string, object>(); }
            }
            r.EstadoApi  = GetStr(dict, "estado");
            r.MensajeApi = GetStr(dict, "mensaje");
            if (string.IsNullOrEmpty(r.EstadoApi))
            {
                r.EstadoApi = "ERROR";
                // GetStr returns "" when "error" is absent, so the generic HTTP message is used in
                // that case.
                r.MensajeApi = GetStr(dict, "error");
                if (string.IsNullOrEmpty(r.MensajeApi)) r.MensajeApi = "Respuesta no reconocida de la API (HTTP " + http + ").";
            }
            r.ApiOk = r.EstadoApi == "CREADO" || r.EstadoApi == "EXISTENTE";
            if (!r.ApiOk) return r;

            r.CodempresaCentral = GetInt(dict, "codempresaCentral");
            // The response key here is "tiendaIdCentral", while the device response uses
            // "tiendaId".
            r.TiendaIdCentral = GetInt(dict, "tiendaIdCentral");
            r.CodempresaLocal = codempresaLocal;
            r.Nombre = GetStr(dict, "nombre");
            r.Ciudad = GetStr(dict, "ciudad");
            r.Direccion = GetStr(dict, "direccion");

            // Only runs after the API accepted the store, so the local row always refers to the
            // central ids returned above.
            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhSincronizarTiendaCanonicaLocal", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TiendaIdCentral", SqlDbType.Int).Value = r.TiendaIdCentral;
                cmd.Parameters.Add("@codempresaCentral", SqlDbType.Int).Value = r.CodempresaCentral;
                cmd.Parameters.Add("@codempresaLocal", SqlDbType.Int).Value = r.CodempresaLocal;
                cmd.Parameters.Add("@Nombre", SqlDbType.VarChar, 150).Value = r.Nombre ?? "";
                cmd.Parameters.Add("@Ciudad", SqlDbType.VarChar, 120).Value = r.Ciudad ?? "";
                cmd.Parameters.Add("@Direccion", SqlDbType.VarChar, 250).Value = r.Direccion ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 50).Value = usuario ?? "";
                conn.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        r.EstadoLocal = dr["estado"] == DBNull.Value ? "" : dr["estado"].ToString();
                        r.MensajeLocal = dr["mensaje"] == DBNull.Value ? "" : dr["mensaje"].ToString();
                        // The local store id is known only after the stored procedure runs. It
                        // stays 0 when the procedure returns NULL or no row.
                        if (dr["TiendaIdLocal"] != DBNull.Value) r.TiendaIdLocal = Convert.ToInt32(dr["TiendaIdLocal"]);
                    }
                    else
                    {
                        r.EstadoLocal = "ERROR";
                        r.MensajeLocal = "El SP local de tienda no devolvio resultado.";
                    }
                }
            }
            // With no result row, EstadoLocal is "ERROR", so LocalOk is false.
            r.LocalOk = r.EstadoLocal == "CREADO" || r.EstadoLocal == "EXISTENTE";
            return r;
        }

        private void SincronizarLocal(ResultadoRegistroReloj r, string usuario)
        {
            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhSincronizarDispositivoCanonicoLocal", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@DispositivoIdCentral", SqlDbType.Int).Value = r.DispositivoId;
                cmd.Parameters.Add("@codempresaCentral", SqlDbType.Int).Value = r.CodempresaDispositivo;
                cmd.Parameters.Add("@TiendaIdCentral", SqlDbType.Int).Value = r.TiendaIdCentral;
                cmd.Parameters.Add("@codempresaLocal", SqlDbType.Int).Value = r.CodempresaLocal;
                cmd.Parameters.Add("@TiendaIdLocal", SqlDbType.Int).Value = r.TiendaIdLocal;
                cmd.Parameters.Add("@SerialNumber", SqlDbType.VarChar, 50).Value = r.SerialNumber ?? "";
                cmd.Parameters.Add("@Modelo", SqlDbType.VarChar, 80).Value = r.Modelo ?? "";
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 50).Value = usuario ?? "";

                conn.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    // Only the first result row is read. Any further rows or result sets are
                    // ignored.
                    if (dr.Read())
                    {
                        r.EstadoLocal  = dr["estado"]  == DBNull.Value ? "" : dr["estado"].ToString();
                        r.MensajeLocal = dr["mensaje"] == DBNull.Value ? "" : dr["mensaje"].ToString();
                    }
                    else
                    {
                        r.EstadoLocal  = "ERROR";
                        r.MensajeLocal = "El SP local no devolvio resultado.";
                    }
                }
            }
            r.LocalOk = r.EstadoLocal == "CREADO" || r.EstadoLocal == "EXISTENTE";
        }

        /// <summary>
        /// Lists the devices of every company. Both SQL branches return the same columns, so
        /// callers get one shape whether or not the map table exists. The central columns are NULL
        /// when there is no map table or no matching map row.
        /// </summary>
        public DataTable ObtenerDispositivosLocales()
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (SqlDataAdapter da = new SqlDataAdapter(
                "IF OBJECT_ID('dbo.RhDispositivoCanonicoMap','U') IS NULL " +
                "SELECT DispositivoId, codempresa AS CodempresaLocal, TiendaId AS TiendaIdLocal, " +
                "       CAST(NULL AS int) AS CodempresaCentral, CAST(NULL AS int) AS TiendaIdCentral, " +
                "       SerialNumber, ISNULL(Modelo,'') AS Modelo, Activo, CreatedAt " +
                "FROM dbo.RhDispositivo ORDER BY codempresa, DispositivoId " +
                "ELSE " +
                "SELECT d.DispositivoId, d.codempresa AS CodempresaLocal, d.TiendaId AS TiendaIdLocal, " +
                "       m.codempresaCentral AS CodempresaCentral, m.TiendaIdCentral AS TiendaIdCentral, " +
                "       d.SerialNumber, ISNULL(d.Modelo,'') AS Modelo, d.Activo, d.CreatedAt " +
                "FROM dbo.RhDispositivo d " +
                "LEFT JOIN dbo.RhDispositivoCanonicoMap m " +
                "       ON m.DispositivoIdCentral=d.DispositivoId AND m.SerialNumber=d.SerialNumber " +
                "ORDER BY d.codempresa, d.DispositivoId", conn))
                da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Example Descripcion: a store named "Centro" with TiendaId 12 shows as "Centro (12)".
        /// Only active stores and active map rows are included.
        /// </summary>
        public DataTable ObtenerTiendasLocales(int codempresaLocal)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (SqlDataAdapter da =
                   new SqlDataAdapter("IF OBJECT_ID('dbo.RhTiendaCanonicaMap','U') IS NULL " +
                                      "SELECT TiendaId, Nombre + ' (' + CAST(TiendaId AS varchar(12)) + ')' AS Descripcion, " +
                                      "       CAST(NULL AS int) AS TiendaIdCentral, CAST(NULL AS int) AS CodempresaCentral " +
                                      "FROM dbo.RhTienda WHERE codempresa=@ce AND Activo=1 " +
                                      "ORDER BY Nombre, TiendaId " +
                                      "ELSE " +
                                      "SELECT t.TiendaId, t.Nombre + ' (' + CAST(t.TiendaId AS varchar(12)) + ')' AS Descripcion, " +
                                      "       m.TiendaIdCentral, m.codempresaCentral AS CodempresaCentral " +
                                      "FROM dbo.RhTienda t " +
                                      "LEFT JOIN dbo.RhTiendaCanonicaMap m ON m.TiendaIdLocal=t.TiendaId AND m.codempresaLocal=t.codempresa AND m.activo=1 " +
                                      "WHERE t.codempresa=@ce AND t.Activo=1 ORDER BY t.Nombre, t.TiendaId", conn))
            {
                // The company code goes in as a typed parameter that both branches of the batch
                // share.
                da.SelectCommand.Parameters.Add("@ce", SqlDbType.Int).Value = codempresaLocal;
                da.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// Returns "" for a null dictionary, a missing key or a null value, so callers never
        /// receive null.
        /// </summary>
        private static string GetStr(Dictionary<string, object> d, string key)
        {
            object o;
            return (d != null && d.TryGetValue(key, out o) && o != null) ? o.ToString() : "";
        }
        /// <summary>
        /// Parses the value's text. Example: 15 or "15" gives 15, while "15.5", "abc" or a missing
        /// key gives 0.
        /// </summary>
        private static int GetInt(Dictionary<string, object> d, string key)
        {
            object o;
            int v;
            return (d != null && d.TryGetValue(key, out o) && o != null && int.TryParse(o.ToString(), out v)) ? v : 0;
        }
    }

    /// <summary>
    /// Counters for a punch import: how many were received, inserted, detected as duplicates and
    /// skipped.
    /// </summary>
    public class RhMarcacionImportResult
    {
        public int recibidas { get; set; }
        public int insertadas { get; set; }
        public int duplicadas { get; set; }
        public int omitidas { get; set; }
    }

    /// <summary>
    /// One clock punch. The nullable codes allow a line that lacks them, and RawLine keeps the
    /// source text next to HashDedupe.
    /// </summary>
    internal class RhMarcacionImportItem
    {
        public string PinEnReloj { get; set; }
        public DateTime FechaHora { get; set; }
        public int? VerifyType { get; set; }
        public int? StatusCode { get; set; }
        public int? WorkCode { get; set; }
        public string RawLine { get; set; }
        public string HashDedupe { get; set; }
    }
}
