/*
 * Links a company's employees to punch-clock PINs stored in RhEmpleado.Id_enReloj. The employee
 * list and the set of PINs already in use come from the database through the shared Tabla helper.
 * The period's PINs come from the clock's HTTP API, which needs a live session in HttpFactoryReloj
 * before ObtenerPinesSinVincular is called. Vincular writes a PIN inside a serializable
 * transaction after checking that no other employee of the same company holds it, and Desvincular
 * blanks it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Entidad para vincular empleados con el reloj por PIN.
    /// Consulta los PIN del periodo en el reloj y permite
    /// asociar cada PIN (Id_enReloj) con un RhEmpleado.
    /// </summary>
    public class RhEmpleadoReloj
    {
        /// <summary>Devuelve la lista de empleados de la empresa indicada.</summary>
        public DataTable ObtenerEmpleados(int codempresa)
        {
            string sql = @"SELECT codempleado,nombres,apellidos,ci,Id_enReloj,status
FROM dbo.RhEmpleado WHERE codempresa=@ce ORDER BY apellidos,nombres";
            return Tabla(sql, new SqlParameter("@ce", SqlDbType.Int) { Value = codempresa });
        }

        /// <summary>Obtiene los PIN del periodo que no corresponden a un empleado vinculado.</summary>
        public DataTable ObtenerPinesSinVincular(int codempresa, int mes, int anio)
        {
            // Fails before any HTTP call when the shared client's token is not current, because
            // this method does not log in by itself.
            if (!HttpFactoryReloj.TokenVigente)
                throw new InvalidOperationException("No hay una sesión vigente con el reloj. Autentíquese antes de consultar los PIN.");

            // The range covers the whole calendar month. For mes=2 and anio=2024 it runs from
            // 2024-02-01 to 2024-02-29, because adding a month and subtracting a day lands on the
            // last day. An out-of-range mes or anio throws from the DateTime constructor.
            DateTime desde = new DateTime(anio, mes, 1);
            DateTime hasta = desde.AddMonths(1).AddDays(-1);
            // Los parámetros de fecha viajan en la URL.
            string path = "api/marcaciones/pines-periodo?fechaIni=" + desde.ToString("yyyy-MM-dd") +
                "&fechaFin=" + hasta.ToString("yyyy-MM-dd");

            List<PinMarcacionPeriodo> origen;
            // Blocks on the async request, and the response is disposed by the using block that
            // follows.
            HttpResponseMessage response = HttpFactoryReloj.Instance.GetAsync(path).GetAwaiter().GetResult();
            using (response)
            {
                // 401 and 403 get their own message pointing at the credentials, while any other
                // non-success code reports its number and reason phrase.
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                    throw new InvalidOperationException("El reloj rechazó la consulta de PIN. Verifique la API-key.");
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException("El endpoint de PIN respondió " + (int)response.StatusCode + " (" + response.ReasonPhrase + ").");

                string json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // Raised to int.MaxValue so that a large month of PINs is not rejected by the
                // serializer's default length limit.
                ser.MaxJsonLength = int.MaxValue;
                // A JSON null body becomes an empty list, so the loop below adds no rows instead
                // of failing.
                origen = ser.Deserialize<List<PinMarcacionPeriodo>>(json) ?? new List<PinMarcacionPeriodo>();
            }

            // Only non-blank PINs count as used, so the empty strings written by Desvincular are
            // filtered out in SQL.
            DataTable ids = Tabla(@"SELECT Id_enReloj FROM dbo.RhEmpleado WHERE codempresa=@ce AND NULLIF(LTRIM(RTRIM(Id_enReloj)),'') IS NOT NULL",
                new SqlParameter("@ce", SqlDbType.Int) { Value = codempresa });
            // Values are trimmed and compared case-insensitively, so "ab1 " in the database hides
            // "AB1" coming from the clock.
            HashSet<string> usados = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow fila in ids.Rows)
                usados.Add(fila["Id_enReloj"].ToString().Trim());

            DataTable dt = new DataTable();
            dt.Columns.Add("PinEnReloj", typeof(string));
            dt.Columns.Add("PrimeraMarcacion", typeof(DateTime));
            dt.Columns.Add("UltimaMarcacion", typeof(DateTime));
            dt.Columns.Add("Marcaciones", typeof(int));
            dt.Columns.Add("DiasMarcados", typeof(int));
            dt.Columns.Add("Estado", typeof(string));

            // Null entries, blank PINs and used PINs are skipped, and every remaining entry
            // becomes a row marked "Sin empleado". A PIN repeated by the API produces one row per
            // repetition.
            foreach (PinMarcacionPeriodo p in origen)
            {
                if (p == null || string.IsNullOrWhiteSpace(p.PinEnReloj)) { continue; }
                string pin = p.PinEnReloj.Trim();
                if (usados.Contains(pin)) { continue; }
                dt.Rows.Add(pin, p.PrimeraMarcacion, p.UltimaMarcacion, p.Marcaciones, p.DiasMarcados, "Sin empleado");
            }
            return dt;
        }

        public void Vincular(int codempresa, string codempleado, string pin)
        {
            pin = (pin ?? "").Trim();
            if (string.IsNullOrWhiteSpace(codempleado) || string.IsNullOrWhiteSpace(pin))
                throw new InvalidOperationException("Seleccione un empleado y un PIN.");
            // The limit matches the VarChar size of 10 that Parametros gives @pin.
            if (pin.Length > 10)
                throw new InvalidOperationException("El PIN supera la longitud permitida de 10 caracteres por RhEmpleado.Id_enReloj.");

            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            {
                conn.Open();
                // Serializable isolation plus UPDLOCK,HOLDLOCK on the count keep the checked rows
                // locked until commit. Because of this, two concurrent calls cannot both see the
                // PIN as free and assign it to different employees.
                using (SqlTransaction tx = conn.BeginTransaction(IsolationLevel.Serializable))
                {
                    try
                    {
                        // The employee's own row is excluded, so re-linking the PIN that employee
                        // already holds succeeds.
                        using (SqlCommand check = new SqlCommand(@"SELECT COUNT(*) FROM dbo.RhEmpleado WITH (UPDLOCK,HOLDLOCK)
WHERE codempresa=@ce AND Id_enReloj=@pin AND codempleado<>@emp", conn, tx))
                        {
                            Parametros(check, codempresa, codempleado, pin);
                            int usados = Convert.ToInt32(check.ExecuteScalar());
                            if (usados > 0) { throw new InvalidOperationException("El PIN ya está vinculado a otro empleado."); }
                        }

                        using (SqlCommand cmd = new SqlCommand(@"UPDATE dbo.RhEmpleado SET Id_enReloj=@pin
WHERE codempresa=@ce AND codempleado=@emp", conn, tx))
                        {
                            Parametros(cmd, codempresa, codempleado, pin);
                            // Exactly one row must change. Zero means the employee code does not
                            // exist in this company, and the throw rolls back the whole
                            // transaction.
                            if (cmd.ExecuteNonQuery() != 1) { throw new InvalidOperationException("No se encontró el empleado seleccionado."); }
                        }
                        tx.Commit();
                    }
                    catch
                    {
                        // Rollback errors are swallowed so that the original exception is the one
                        // rethrown.
                        try { tx.Rollback(); } catch { }
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes an empty string rather than NULL, and raises no error when no row matches.
        /// </summary>
        public void Desvincular(int codempresa, string codempleado)
        {
            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("UPDATE dbo.RhEmpleado SET Id_enReloj='' WHERE codempresa=@ce AND codempleado=@emp", conn))
            {
                cmd.Parameters.Add("@ce", SqlDbType.Int).Value = codempresa;
                // A null employee code becomes "", which matches no employee.
                cmd.Parameters.Add("@emp", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens its own connection for each call and fills a new table, with the given parameters
        /// attached to this single command.
        /// </summary>
        private static DataTable Tabla(string sql, params SqlParameter[] ps)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.Parameters.AddRange(ps);
                conn.Open();
                da.Fill(dt);
            }
            return dt;
        }

        private static void Parametros(SqlCommand c, int ce, string emp, string pin)
        {
            c.Parameters.Add("@ce", SqlDbType.Int).Value = ce;
            c.Parameters.Add("@emp", SqlDbType.VarChar, 5).Value = emp;
            c.Parameters.Add("@pin", SqlDbType.VarChar, 10).Value = pin;
        }
    }

    /// <summary>
    /// Element shape of the clock's JSON array, filled by property name during deserialization. A
    /// date missing from the JSON stays DateTime.MinValue.
    /// </summary>
    internal class PinMarcacionPeriodo
    {
        public string PinEnReloj { get; set; }
        public DateTime PrimeraMarcacion { get; set; }
        public DateTime UltimaMarcacion { get; set; }
        public int Marcaciones { get; set; }
        public int DiasMarcados { get; set; }
    }
}
