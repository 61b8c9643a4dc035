/*
 * Wraps a shared HttpClient for calls to an agency and air waybill REST API. JSON responses become
 * model objects through Newtonsoft.Json, and Excel downloads become DataTables through ClosedXML.
 * Every API method refreshes the client's bearer header from AutenticacionLogin just before its
 * request, so that header is state kept on the shared client and overwritten by each call. Most
 * methods let HTTP and parse errors propagate through EnsureSuccessStatusCode. ObtenerGuiaHouse1,
 * ObtenerGuiaHouseFact and DescargarComoDataTable instead catch failures and return null; the last
 * two also log through LogFatal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AplicacionContable.Exportacion.Modelos;
using AplicacionContable.Exportacion.Modelos.Body;
using AplicacionContable.Exportacion.modelos;
using ClosedXML.Excel;
using Newtonsoft.Json;


namespace AplicacionContable.Exportacion.Servicios
{
    internal class ApiService
    {
        private readonly HttpClient _httpClient;
        private readonly AutenticacionLogin _autenticacionLogin;
        /// <summary>
        /// The endpoints are relative paths, so the supplied client needs a BaseAddress for the GET
        /// calls to resolve.
        /// </summary>
        public ApiService(HttpClient httpClient, AutenticacionLogin autenticacionLogin)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _autenticacionLogin = autenticacionLogin;
        }

        // Método para actualizar el token en los headers
        private void SetAutorizacionHeader()
        {
            // A null or empty token clears the header, so a token set by an earlier call is not
            // sent again.
            var token = _autenticacionLogin.GetAccessToken();
            if (!string.IsNullOrEmpty(token))
            {
                _httpClient.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

            }
            else
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
               
            }
        }

        /// <summary>
        /// EnsureSuccessStatusCode turns any non-2xx status into an HttpRequestException for the
        /// caller.
        /// </summary>
        public async Task<List<Agencia>> ObtenerAgencias()
        {
            SetAutorizacionHeader();

            var response = await _httpClient.GetAsync("api/getArthBasicAgencys/");
            response.EnsureSuccessStatusCode();

            var json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<Agencia>>(json);
        }
        public async Task<Agencia> ObtenerAgenciaEspecifica(string idAgencia)
        {
            SetAutorizacionHeader();

            // The identifier is inserted into the query string exactly as given.
            string endpoint = $"api/getArthBasicAgency?idA={idAgencia}";


            var response = await _httpClient.GetAsync(endpoint);
            response.EnsureSuccessStatusCode();

            var json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<Agencia>(json);
        }
        /// <summary>
        /// Returns the basic master guide record for the given identifier; HTTP errors propagate to
        /// the caller.
        /// </summary>
        public async Task<GuiaMasterAwb> ObtenerGuiaMasters(string idAwb)
        {

            SetAutorizacionHeader();
            string endpoint = $"api/getArthAwbBasic?idAwb={idAwb}";
            var response2 = await _httpClient.GetAsync(endpoint);
            response2.EnsureSuccessStatusCode();

            var json = await response2.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<GuiaMasterAwb>(json);
        }
        /// <summary>
        /// The response body is a bare JSON array of integers, which is wrapped in
        /// MasterxAgente.Masters. The argument is sent as idAgent.
        /// </summary>
        public async Task<MasterxAgente> ObtenerMastersxAgencia(string idAwb)
        {
            SetAutorizacionHeader();
            // With a leading slash, the path resolves from the host root of BaseAddress rather
            // than under any path that BaseAddress carries.
            string endpoint = $"/api/getArthAwbsByAgent?idAgent={idAwb}";
            var response2 = await _httpClient.GetAsync(endpoint);
            response2.EnsureSuccessStatusCode();
            var json = await response2.Content.ReadAsStringAsync();
            var masters = JsonConvert.DeserializeObject<List<int>>(json);
            return new MasterxAgente { Masters = masters };


        }
        /// <summary>
        /// Sends both the master identifier and the agent identifier as query parameters and maps
        /// the reply to AwbFullByAgent.
        /// </summary>
        public async Task<AwbFullByAgent> ObtenerAwbPesoxGuiaMyAgente(string idMaster, string idAgent)
        {
            SetAutorizacionHeader();
            string endpoint = $"/api/getArthAwbFullByAgent?idAwb={idMaster}&idAgent={idAgent}";
            var response2 = await _httpClient.GetAsync(endpoint);
            response2.EnsureSuccessStatusCode();
            var json = await response2.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<AwbFullByAgent>(json);


        }

        /// <summary>
        /// Same call pattern as ObtenerGuiaMasters, but against the basic-info endpoint, whose
        /// reply maps to GuiaMasterHousesInfo.
        /// </summary>
        public async Task<GuiaMasterHousesInfo> ObtenerGuiaMasterConHouse(string idAwb)
        {
            SetAutorizacionHeader();
            string endpoint = $"api/getArthAwbBasicInfo?idAwb={idAwb}";
            var response2 = await _httpClient.GetAsync(endpoint);
            response2.EnsureSuccessStatusCode();

            var json = await response2.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<GuiaMasterHousesInfo>(json);
        }

        /// <summary>
        /// The same endpoint may answer with either a single object or an array. Both shapes are
        /// accepted and reduced to one Houses2.
        /// </summary>
        public async Task<Houses2> ObtenerGuiaHouse(string idAwb)
        {
            SetAutorizacionHeader();
            string endpoint = $"api/getArthHouse?c={idAwb}";
            var response2 = await _httpClient.GetAsync(endpoint);
            response2.EnsureSuccessStatusCode();

            var json = await response2.Content.ReadAsStringAsync();

            // Intentar deserializar como lista primero
            var jsonSettings = new Newtonsoft.Json.JsonSerializerSettings
            {
                MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Include
            };

            // Trimming first keeps leading whitespace from hiding the opening bracket; an empty
            // array yields null.
            json = json?.Trim();
            if (!string.IsNullOrEmpty(json) && json.StartsWith("["))
            {
                // Es una lista
                var resultado = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Houses2>>(json, jsonSettings);
                return resultado != null && resultado.Count > 0 ? resultado[0] : null;
            }
            else
            {
                // Es un objeto individual
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Houses2>(json, jsonSettings);
            }

        }
        /// <summary>
        /// Same request and parsing as ObtenerGuiaHouse, mapped to Houses, except that any
        /// exception, including an HTTP error status, returns null. A failure therefore looks the
        /// same as no result.
        /// </summary>
        public async Task<Houses> ObtenerGuiaHouse1(string idAwb)
        {
            try
            {
                SetAutorizacionHeader();
                string endpoint = $"api/getArthHouse?c={idAwb}";
                var response2 = await _httpClient.GetAsync(endpoint);
                response2.EnsureSuccessStatusCode();

                var json = await response2.Content.ReadAsStringAsync();

                // Intentar deserializar como lista primero
                var jsonSettings = new Newtonsoft.Json.JsonSerializerSettings
                {
                    MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore,
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Include
                };

                json = json?.Trim();
                if (!string.IsNullOrEmpty(json) && json.StartsWith("["))
                {
                    // Es una lista
                    var resultado = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Houses>>(json, jsonSettings);
                    return resultado != null && resultado.Count > 0 ? resultado[0] : null;
                }
                else
                {
                    // Es un objeto individual
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<Houses>(json, jsonSettings);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike most methods here, failures do not throw. Every error path logs the full URL and
        /// returns null.
        /// </summary>
        public async Task<GuiaHouseDto> ObtenerGuiaHouseFact(string idAgency, DateTime starDate, DateTime endDate,
                                                            string idCountryDestiny, bool byDateClose, bool report)
        {
            // The API expects ISO dates and lowercase booleans; bool.ToString gives True, which
            // becomes true.
            string fechaInicio = starDate.ToString("yyyy-MM-dd");
            string fechaFin = endDate.ToString("yyyy-MM-dd");
            string cierre = byDateClose.ToString().ToLower();
            string reporte = report.ToString().ToLower();
            string endpoint = $"api/DoManifestBillingByAgencyAndDate2?idAgency={idAgency}&starDate={fechaInicio}&endDate={fechaFin}&idCountryDestiny={idCountryDestiny}&byDateClose={cierre}&report={reporte}";
            // Only filled when the server answers with an error status; it stays null in the
            // exception handlers.
            string cuerpoError = null;

            try
            {
                SetAutorizacionHeader();
                var respuesta = await _httpClient.GetAsync(endpoint);
                // A non-success status is logged with its code, reason phrase and response body,
                // then returns null instead of throwing.
                if (!respuesta.IsSuccessStatusCode)
                {
                    cuerpoError = await respuesta.Content.ReadAsStringAsync();
                    LogFatal.LogApiError(
                        "ApiService.ObtenerGuiaHouseFact",
                        _httpClient.BaseAddress?.ToString() + endpoint,
                        new HttpRequestException($"HTTP {(int)respuesta.StatusCode} {respuesta.ReasonPhrase}"),
                        cuerpoError);
                    return null;
                }

                string json = await respuesta.Content.ReadAsStringAsync();

                var jsonSettings = new Newtonsoft.Json.JsonSerializerSettings
                {
                    MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore,
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Include
                };

                json = json?.Trim();

                // A reply that is a JSON string literal is taken as a download URL and returned in
                // UrlDescarga. An array yields its first element, or null when empty, and anything
                // else is read as a single object.
                if (!string.IsNullOrEmpty(json) && json.StartsWith("\""))
                {
                    string url = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(json);
                    return new GuiaHouseDto { UrlDescarga = url };
                }
                else if (!string.IsNullOrEmpty(json) && json.StartsWith("["))
                {
                    var resultado = Newtonsoft.Json.JsonConvert.DeserializeObject<List<GuiaHouseDto>>(json, jsonSettings);
                    return resultado != null && resultado.Count > 0 ? resultado[0] : null;
                }
                else
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<GuiaHouseDto>(json, jsonSettings);
                }
            }
            catch (TaskCanceledException ex)
            {
                LogFatal.LogApiError(
                    "ApiService.ObtenerGuiaHouseFact",
                    _httpClient.BaseAddress?.ToString() + endpoint,
                    new TimeoutException("La llamada a la API de Galbeza superó el tiempo de espera.", ex),
                    cuerpoError);
                return null;
            }
            catch (HttpRequestException ex)
            {
                LogFatal.LogApiError(
                    "ApiService.ObtenerGuiaHouseFact",
                    _httpClient.BaseAddress?.ToString() + endpoint,
                    ex,
                    cuerpoError);
                return null;
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                LogFatal.LogApiError(
                    "ApiService.ObtenerGuiaHouseFact",
                    _httpClient.BaseAddress?.ToString() + endpoint,
                    ex,
                    cuerpoError);
                return null;
            }
            catch (Exception ex)
            {
                LogFatal.LogApiError(
                    "ApiService.ObtenerGuiaHouseFact",
                    _httpClient.BaseAddress?.ToString() + endpoint,
                    ex,
                    cuerpoError);
                return null;
            }
        }
        /// <summary>
        /// The filter is sent as a path segment, for example api/paises/true.
        /// </summary>
        public async Task<List<Pais>> ObtenerPaises(bool soloActivos = true)
        {
            SetAutorizacionHeader();

            string endpoint = $"api/paises/{soloActivos.ToString().ToLower()}";

            var response = await _httpClient.GetAsync(endpoint);
            response.EnsureSuccessStatusCode();

            var json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<Pais>>(json);
        }
        /// <summary>
        /// Downloads an .xlsx file and loads its first worksheet into a table of strings. The first
        /// used row supplies the column names. Returns an empty table when the sheet has no used
        /// rows, and null after logging on any failure.
        /// </summary>
        public async Task<DataTable> DescargarComoDataTable(string url)
        {
            try
            {
                // A relative url resolves against BaseAddress. Without a BaseAddress, the url must
                // be absolute.
                Uri destino = _httpClient.BaseAddress != null ? new Uri(_httpClient.BaseAddress, url) : new Uri(url);
                byte[] contenido;
                // The shared client, with its bearer header, is used only when scheme, host and
                // port match BaseAddress. Any other server is reached through a short-lived client
                // with the same timeout and no Authorization header.
                if (_httpClient.BaseAddress != null && Uri.Compare(destino, _httpClient.BaseAddress, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
                    contenido = await _httpClient.GetByteArrayAsync(destino);
                else
                    using (var clienteDescarga = new HttpClient { Timeout = _httpClient.Timeout })
                        contenido = await clienteDescarga.GetByteArrayAsync(destino);

                using (var stream = new MemoryStream(contenido))
                using (var wb = new XLWorkbook(stream))
                {
                    var ws = wb.Worksheets.First();
                    var dt = new DataTable();

                    var headerRow = ws.FirstRowUsed();
                    if (headerRow == null) return dt;

                    var columnas = new List<int>();
                    foreach (var cell in headerRow.CellsUsed())
                    {
                        // Each used header cell becomes a column named by its trimmed text, and
                        // its sheet column number is kept. A duplicate name makes Columns.Add
                        // throw, which ends in the catch and returns null.
                        dt.Columns.Add(cell.GetValue<string>()?.Trim());
                        columnas.Add(cell.Address.ColumnNumber);
                    }

                    // Skips the first used row because it was read as the header.
                    foreach (var row in ws.RowsUsed(XLCellsUsedOptions.AllContents).Skip(1))
                    {
                        var dr = dt.NewRow();
                        int i = 0;
                        // Only the cells in columns that have a header are read.
                        foreach (var col in columnas)
                        {
                            var cell = row.Cell(col);
                            // Cells are read by their sheet column, so gaps between headers are
                            // handled. Values are stored as strings and empty cells become DBNull.
                            dr[i] = !cell.IsEmpty() ? (object)cell.GetValue<string>() : DBNull.Value;
                            i++;
                        }
                        dt.Rows.Add(dr);
                    }
                    return dt;
                }
            }
            catch (Exception ex)
            {
                // The requested url is logged rather than the resolved address.
                LogFatal.LogApiError(
                    "ApiService.DescargarComoDataTable",
                    url,
                    ex,
                    null);
                return null;
            }
        }

    }



}
