/*
 * Pushes employee, shift-rule and employee-shift records to a remote time-clock API as JSON arrays
 * of dictionaries, using the static HttpFactoryReloj client. The bulk path reads one company's
 * employees through ServiceLocator.RhEmpleado, cuts them into batches of 200 and sends each batch
 * through PostMasivo, which adds the server's counts and error entries into a single
 * SyncMasivoResultado shared across batches. The single-item methods wrap one dictionary in a list
 * and go through Post, which only reports success or failure. Before posting, both paths copy the
 * configured base URL into HttpFactoryReloj and log in with the client id and secret when the
 * token is not current.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// All members are static and keep no fields of their own; the base URL and token they depend
    /// on are static members of HttpFactoryReloj.
    /// </summary>
    public class RhSyncReloj
    {
        #region Sincronización masiva (todos los empleados activos)

        /// <summary>
        /// Lee los empleados del tenant (codempresaLocal) y los envía al reloj remoto
        /// en lotes de 200. Cada item incluye idEnReloj (o la cédula si no viene).
        /// Retorna el total insertado/actualizado/errores.
        /// </summary>
        public static async Task<SyncMasivoResultado> SincronizarTodosAsync(int codempresaLocal)
        {
            // The result starts with zero counts and both flags false, and is returned as is on
            // every exit path.
            var res = new SyncMasivoResultado();
            var cfg = ConfigApiReloj.Obtener(codempresaLocal);
            // A missing configuration or empty clientId sets SinCredencial and returns before any
            // network call.
            if (cfg == null || string.IsNullOrEmpty(cfg.clientId))
            {
                res.SinCredencial = true;
                return res;
            }
            // A blank baseUrl leaves whatever BaseUrl the factory already holds.
            if (!string.IsNullOrWhiteSpace(cfg.baseUrl))
                HttpFactoryReloj.BaseUrl = cfg.baseUrl;
            if (!HttpFactoryReloj.TokenVigente)
            {
                // Login runs only when the token is not current; if it fails, SinConexion is set
                // and the employees are never read.
                if (!HttpFactoryReloj.LoginConApiKey(cfg.clientId, cfg.secret))
                {
                    res.SinConexion = true;
                    return res;
                }
            }

            List<RhEmpleadoSyncRelojDto> todos;
            try
            {
                // A null list from the service is treated as empty. ConfigureAwait(false) keeps
                // the continuation off the caller's context, which matters because
                // SincronizarTodos blocks on this task.
                todos = await ServiceLocator.RhEmpleado.ObtenerParaSyncRelojAsync(codempresaLocal).ConfigureAwait(false) ?? 
                        new List<RhEmpleadoSyncRelojDto>();
            }
            catch (Exception ex)
            {
                // A read failure is reported through the same SinConexion flag as a login failure,
                // with the message prefixed so the two can be told apart.
                res.SinConexion = true;
                res.DetalleErrores.Add("Lectura empleados: " + ex.Message);
                return res;
            }

            // With no employees the result comes back with zero counts and both flags false, the
            // same as a run with nothing to report.
            if (todos.Count == 0)
                return res;

            // particionar en lotes de 200
            const int TAM_LOTE = 200;
            // The last batch takes only what is left: for 450 employees, i = 0 and i = 200 take
            // 200 each, and i = 400 takes Math.Min(200, 50) = 50.
            for (int i = 0; i < todos.Count; i += TAM_LOTE)
            {
                var chunk = todos.GetRange(i, Math.Min(TAM_LOTE, todos.Count - i));
                var items = new List<Dictionary<string, object>>(chunk.Count);
                foreach (var e in chunk)
                {
                    // The clock id falls back to the cédula and then to an empty string, so the
                    // key is always present.
                    var idEnReloj = !string.IsNullOrWhiteSpace(e.idEnReloj) ? e.idEnReloj : (e.ci ?? "");
                    // Keys must match the names the endpoint reads; null text becomes "" and an
                    // empty status becomes "A", while sueldo is sent unchanged.
                    items.Add(new Dictionary<string, object>
                    {
                        ["codempleado"] = e.codempleado ?? "",
                        ["apellidos"] = e.apellidos ?? "",
                        ["nombres"] = e.nombres ?? "",
                        ["ci"] = e.ci ?? "",
                        ["area"] = e.area ?? "",
                        ["status"] = string.IsNullOrEmpty(e.status) ? "A" : e.status,
                        ["sueldo"] = e.sueldo,
                        ["idEnReloj"] = idEnReloj
                    });
                }
                // Batches already sent stay applied and counted in res, so a stopped run returns
                // partial totals with SinConexion set.
                if (!PostMasivo(items, res))
                    return res; // si falla un lote, paramos y reportamos
            }
            return res;
        }
        #endregion

        /// <summary>
        /// Replica un empleado al reloj remoto vía POST /api/sync/empleados (un solo item).
        /// Devuelve TRUE si la API contestó 2xx. Usa el factory dedicado del reloj (HttpFactoryReloj).
        /// </summary>
        public static bool SyncEmpleado(string codempleado, string apellidos, string nombres,
                                        string ci, string area, string status)
        {
            // This variant sends no sueldo or idEnReloj keys; SyncEmpleado2 sends the full item
            // shape used by the bulk path.
            var payload = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object>
                {
                    ["codempleado"] = codempleado ?? "",
                    ["apellidos"]   = apellidos   ?? "",
                    ["nombres"]     = nombres     ?? "",
                    ["ci"]          = ci          ?? "",
                    ["area"]        = area        ?? "",
                    ["status"]      = string.IsNullOrEmpty(status) ? "A" : status
                }
            };
            // False covers missing credentials, a non-2xx reply and any exception alike.
            return Post("api/sync/empleados", payload);
        }

        /// <summary>
        /// Versión completa con sueldo e idEnReloj.
        /// </summary>
        public static bool SyncEmpleado2(string codempleado, string apellidos, string nombres,
                                         string ci, string area, string status,
                                         double sueldo, string idEnReloj)
        {
            // Si viene idEnReloj lo mandamos; sino, se usa la cedula actual.
            var idReloj = !string.IsNullOrWhiteSpace(idEnReloj) ? idEnReloj : (ci ?? "");
            // Same item shape and null defaults as the bulk path, so single and bulk updates send
            // identical fields.
            var payload = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object>
                {
                    ["codempleado"] = codempleado ?? "",
                    ["apellidos"]   = apellidos   ?? "",
                    ["nombres"]     = nombres     ?? "",
                    ["ci"]          = ci          ?? "",
                    ["area"]        = area        ?? "",
                    ["status"]      = string.IsNullOrEmpty(status) ? "A" : status,
                    ["sueldo"]      = sueldo,
                    ["idEnReloj"]   = idReloj
                }
            };
            return Post("api/sync/empleados", payload);
        }

        /// <summary>
        /// Replica una regla de turno al reloj remoto vía POST /api/sync/reglas-turno.
        /// </summary>
        public static bool SyncReglaTurno(string codArea, string codTurno,
                                          string horaEntrada, string horaSalida,
                                          string diasSemana,
                                          int minutosAlmuerzo, int minutosMerienda,
                                          int minutosBreak, int toleranciaAtrasoMin)
        {
            // The hour defaults apply only to null because they use ??, so an empty string is sent
            // as is; diasSemana uses IsNullOrEmpty, so both null and "" get the default.
            var payload = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object>
                {
                    ["codArea"]             = codArea   ?? "",
                    ["codTurno"]            = codTurno  ?? "",
                    ["horaEntrada"]         = horaEntrada ?? "08:00:00",
                    ["horaSalida"]          = horaSalida  ?? "17:00:00",
                    ["diasSemana"]          = string.IsNullOrEmpty(diasSemana) ? "1111100" : diasSemana,
                    ["minutosAlmuerzo"]     = minutosAlmuerzo,
                    ["minutosMerienda"]     = minutosMerienda,
                    ["minutosBreak"]        = minutosBreak,
                    ["toleranciaAtrasoMin"] = toleranciaAtrasoMin
                }
            };
            return Post("api/sync/reglas-turno", payload);
        }

        /// <summary>
        /// Replica una asignación empleado-turno al reloj remoto vía POST /api/sync/empleado-turno.
        /// </summary>
        public static bool SyncEmpleadoTurno(string codempleado, string codArea, string codTurno,
                                             DateTime fechaDesde, DateTime? fechaHasta, bool activo)
        {
            // Dates are formatted as yyyy-MM-dd with the invariant culture so the text does not
            // depend on the machine's locale; a missing fechaHasta is serialized as JSON null.
            var payload = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object>
                {
                    ["codempleado"] = codempleado ?? "",
                    ["codArea"]     = codArea     ?? "",
                    ["codTurno"]    = codTurno    ?? "",
                    ["fechaDesde"]  = fechaDesde.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                    ["fechaHasta"]  = fechaHasta.HasValue ? fechaHasta.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : null,
                    ["activo"]      = activo
                }
            };
            return Post("api/sync/empleado-turno", payload);
        }

        // Resultado de un sync masivo (insertados / actualizados / errores)
        public class SyncMasivoResultado
        {
            /// <summary>
            /// Insertados and Actualizados are summed over all batches from the server's per-batch
            /// counts.
            /// </summary>
            public int Insertados = 0;
            public int Actualizados = 0;
            /// <summary>
            /// Incremented once per element of each batch's errores array.
            /// </summary>
            public int Errores = 0;
            /// <summary>
            /// Set only when the configuration or clientId is missing.
            /// </summary>
            public bool SinCredencial = false;
            /// <summary>
            /// Set on login failure, employee read failure, a non-2xx batch reply or any exception
            /// while posting.
            /// </summary>
            public bool SinConexion = false;
            /// <summary>
            /// Entries are "codempleado: error" from the server, or the bare error text when no
            /// code came back, plus "Lectura empleados: " and "POST: " messages for local failures.
            /// </summary>
            public List<string> DetalleErrores = new List<string>();
        }

        /// <summary>Versión sincrónica de SincronizarTodosAsync para uso desde legacy code.</summary>
        public static SyncMasivoResultado SincronizarTodos(int codempresaLocal)
            => SincronizarTodosAsync(codempresaLocal).GetAwaiter().GetResult();

        /// <summary>
        /// Envía el lote al endpoint masivo y acumula el resultado. Devuelve false si la respuesta no
        /// fue exitosa o hubo error de comunicación (se cierra el ciclo para no martillar el servidor).
        /// </summary>
        private static bool PostMasivo(object payload, SyncMasivoResultado res)
        {
            try
            {
                // The payload is a list of dictionaries, so the JSON is an array of objects whose
                // keys are the dictionary keys.
                var json = JsonSerializer.Serialize(payload);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");
                // Always posts to the employees endpoint and blocks on the result, so
                // SincronizarTodosAsync does not yield while a batch is in flight.
                using var resp = HttpFactoryReloj.Instance.PostAsync("api/sync/empleados", content).GetAwaiter().GetResult();
                // A non-2xx reply sets only the flag and adds no DetalleErrores entry.
                if (!resp.IsSuccessStatusCode) { res.SinConexion = true; return false; }

                // Leer resumen del JSON: {"insertados":X,"actualizados":Y,"errores":[{...}]}
                var txt = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                // A body that is not JSON throws here and ends in the catch, which marks the run
                // as SinConexion.
                using var doc = JsonDocument.Parse(txt);
                var root = doc.RootElement;
                // Missing keys add nothing; a non-integer value makes GetInt32 throw and lands in
                // the catch.
                if (root.TryGetProperty("insertados", out var ins)) res.Insertados += ins.GetInt32();
                if (root.TryGetProperty("actualizados", out var act)) res.Actualizados += act.GetInt32();
                // Example: [{"codempleado":"E1","error":"x"},{"error":"y"}] adds 2 to Errores and
                // the entries "E1: x" and "y".
                if (root.TryGetProperty("errores", out var errs) && errs.ValueKind == JsonValueKind.Array)
                {
                    foreach (var e in errs.EnumerateArray())
                    {
                        res.Errores++;
                        var cod = e.TryGetProperty("codempleado", out var c) ? c.GetString() ?? "" : "";
                        var msg = e.TryGetProperty("error", out var m) ? m.GetString() ?? "" : "";
                        res.DetalleErrores.Add((cod.Length > 0 ? cod + ": " : "") + msg);
                    }
                }
                // Per-employee errors still return true, so the loop moves on to the next batch.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception stops the loop and records the message after the "POST: " prefix.
                res.SinConexion = true;
                res.DetalleErrores.Add("POST: " + ex.Message);
                return false;
            }
        }

        private static bool Post(string urlRelativa, object payload)
        {
            // Unlike the bulk path, the configuration is read without a company code.
            var cfg = ConfigApiReloj.Obtener();
            if (cfg == null || string.IsNullOrEmpty(cfg.clientId)) return false;
            if (!string.IsNullOrWhiteSpace(cfg.baseUrl))
                HttpFactoryReloj.BaseUrl = cfg.baseUrl;

            // The login result is ignored; if it fails, the post still goes out and the server's
            // reply decides the outcome.
            if (HttpFactoryReloj.TokenVigente == false)
                HttpFactoryReloj.LoginConApiKey(cfg.clientId, cfg.secret);

            try
            {
                var json = JsonSerializer.Serialize(payload);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");
                using var resp = HttpFactoryReloj.Instance.PostAsync(urlRelativa, content).GetAwaiter().GetResult();
                // The response body is not read; only the status code counts.
                return resp.IsSuccessStatusCode;
            }
            catch { return false; }
        }
    }
}
