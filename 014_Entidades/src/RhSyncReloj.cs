/*
 * Pushes employee, shift-rule and employee-shift data to the clock's sync API, each as a
 * single-element JSON array. Every public method fills a dictionary with defaults for null inputs
 * and hands it to Post. Post returns false instead of throwing when the configuration has no
 * clientId, the request fails or the server answers with a non-success status. Post does not log
 * in itself and sends through the shared HttpFactoryReloj client as it is currently configured.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;
using System.Web.Script.Serialization;
using DBAccess;

namespace Entidades
{
    public class RhSyncReloj
    {
        public static bool SyncEmpleado(string codempleado, string apellidos, string nombres,
            string ci, string area, string status)
        {
            var data = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> {
                    { "codempleado", codempleado ?? "" },
                    { "apellidos", apellidos ?? "" },
                    { "nombres", nombres ?? "" },
                    { "ci", ci ?? "" },
                    { "area", area ?? "" },
                    { "status", string.IsNullOrEmpty(status) ? "A" : status }
                }
            };
            return Post("api/sync/empleados", data);
        }

        /// <summary>
        /// Sincroniza una regla de turno hacia el reloj (codArea + codTurno).
        /// Endpoint /api/sync/reglas-turno.
        /// </summary>
        public static bool SyncReglaTurno(string codArea, string codTurno, string horaEntrada,
            string horaSalida, string diasSemana, int minutosAlmuerzo, int minutosMerienda,
            int minutosBreak, int toleranciaAtrasoMin)
        {
            var data = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> {
                    { "codArea", codArea ?? "" },
                    { "codTurno", codTurno ?? "" },
                    { "horaEntrada", horaEntrada ?? "08:00:00" },
                    { "horaSalida", horaSalida ?? "17:00:00" },
                    { "diasSemana", string.IsNullOrEmpty(diasSemana) ? "1111100" : diasSemana },
                    { "minutosAlmuerzo", minutosAlmuerzo },
                    { "minutosMerienda", minutosMerienda },
                    { "minutosBreak", minutosBreak },
                    { "toleranciaAtrasoMin", toleranciaAtrasoMin }
                }
            };
            return Post("api/sync/reglas-turno", data);
        }

        /// <summary>
        /// Sincroniza la asignación empleado↔turno con su ventana de vigencia.
        /// Endpoint /api/sync/empleado-turno.
        /// </summary>
        public static bool SyncEmpleadoTurno(string codempleado, string codArea, string codTurno,
            DateTime fechaDesde, DateTime? fechaHasta, bool activo)
        {
            var data = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> {
                    { "codempleado", codempleado ?? "" },
                    { "codArea", codArea ?? "" },
                    { "codTurno", codTurno ?? "" },
                    { "fechaDesde", fechaDesde.ToString("yyyy-MM-dd") },
                    { "fechaHasta", fechaHasta.HasValue ? (object)fechaHasta.Value.ToString("yyyy-MM-dd") : null },
                    { "activo", activo }
                }
            };
            return Post("api/sync/empleado-turno", data);
        }

        /// <summary>
        /// Builds the same payload as SyncEmpleado plus sueldo and idEnReloj, and posts to the same
        /// endpoint.
        /// </summary>
        public static bool SyncEmpleado2(int codempresa, string codempleado, string apellidos, string nombres,
            string ci, string area, string status, double sueldo)
        {
            // idEnReloj: el PIN ya vinculado localmente (RhEmpleado.Id_enReloj), vacio si no hay.
            string idEnReloj = LeerIdEnRelojLocal(codempresa, codempleado);
            var data = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> {
                    { "codempleado", codempleado ?? "" },
                    { "apellidos", apellidos ?? "" },
                    { "nombres", nombres ?? "" },
                    { "ci", ci ?? "" },
                    { "area", area ?? "" },
                    { "status", string.IsNullOrEmpty(status) ? "A" : status },
                    { "sueldo", sueldo },
                    { "idEnReloj", idEnReloj ?? "" }
                }
            };
            return Post("api/sync/empleados", data);
        }

        private static string LeerIdEnRelojLocal(int codempresa, string codempleado)
        {
            try
            {
                DBDatos d = new DBDatos();
                // The IF skips the SELECT when RhEmpleado has no Id_enReloj column. A null row,
                // like any exception, makes the method return an empty string.
                string sql = "IF COL_LENGTH('RhEmpleado','Id_enReloj') IS NOT NULL " +
                             "SELECT TOP 1 ISNULL(Id_enReloj,'') AS v FROM RhEmpleado " +
                             "WHERE codempresa=" + codempresa + " AND codempleado='" + (codempleado ?? "").Replace("'", "''") + "'";
                DataRow r = d.RegistroTabla(sql);
                // A NULL PIN has already been turned into '' by ISNULL in the query.
                return r == null ? "" : r["v"].ToString();
            }
            catch { return ""; }
        }

        private static bool Post(string urlRelativa, object payload)
        {
            // Called without a company code, unlike the lookup in RhProcesoHorasExtras.
            ConfigApiReloj cfg = ConfigApiReloj.Obtener();
            if (cfg == null || string.IsNullOrEmpty(cfg.clientId)) return false;

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                ser.MaxJsonLength = int.MaxValue;
                string json = ser.Serialize(payload);
                using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage resp = HttpFactoryReloj.Instance.PostAsync(urlRelativa, content).GetAwaiter().GetResult())
                {
                    // Only the status code decides the result, and the response body is never
                    // read.
                    return resp.IsSuccessStatusCode;
                }
            }
            catch
            {
                // Every exception becomes false, so callers cannot tell a network error apart from
                // a rejected request.
                return false;
            }
        }
    }
}
