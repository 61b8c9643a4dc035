/*
 * Wraps a remote service for MovimientoBancoAux records and a separate two-part catalog endpoint.
 * MovimientoBancoAux is a mutable record. Its instance methods send its fields as a DTO to the
 * service returned by ServiceLocator.MovimientoBancoAux, and its listing methods turn the returned
 * DTO lists into DataTables; each operation has an async form and a blocking form.
 * MovimientoBancoAuxApiClient implements that service interface over HTTP against the
 * api/movimiento-banco-aux routes. MovimientoBancoCatalogosApiClient fetches two catalog groups in
 * parallel under one shared deadline and returns them, with timing and retry counts, in
 * MovimientoBancoCatalogosRespuesta. Any failure surfaces as a single exception, usually
 * MovimientoBancoCatalogosException with the failing group, HTTP status and correlation id.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
namespace Entidades.Client
{
    /// <summary>
    /// Field-for-field mirror of MovimientoBancoAuxDto. The loaders in this class coalesce every
    /// incoming DTO string to "", so after construction or loading none of the ten string fields is
    /// null.
    /// </summary>
    public class MovimientoBancoAux
    {
        /// <summary>
        /// Lists every record of one company. Rows come back in the column layout built by
        /// ListToDataTable, without the beneficiario column.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ListToDataTable(await ServiceLocator.MovimientoBancoAux.ObtenerTodos(codempresa).ConfigureAwait(false), includeBeneficiario: false);

        /// <summary>
        /// Same listing, narrowed by the service to one movement of one company through
        /// ObtenerTodosPorMovimiento.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codmovimiento, int codempresa)
            => ListToDataTable(await ServiceLocator.MovimientoBancoAux.ObtenerTodosPorMovimiento(codmovimiento, codempresa).ConfigureAwait(false), includeBeneficiario: false);

        /// <summary>
        /// Sends the current field values as a new record. ToDto copies codmovimiento and
        /// codempresa as they stand, so they travel with the request even while they are still 0.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.MovimientoBancoAux.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Sends the full DTO, key fields included, to the service's Modificar; nothing is compared
        /// locally.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.MovimientoBancoAux.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Uses only the keys passed in; the instance's own codmovimiento and codempresa are not
        /// read.
        /// </summary>
        public async Task EliminarAsync(int codmov, int codemp)
            => await ServiceLocator.MovimientoBancoAux.Eliminar(codmov, codemp).ConfigureAwait(false);

        /// <summary>
        /// The number comes entirely from the service; nothing is computed or cached here.
        /// </summary>
        public async Task<int> ObtenerSiguienteNumeroAsync(int codempresa)
            => await ServiceLocator.MovimientoBancoAux.ObtenerSiguienteNumero(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Loads one record through Top1. When Top1 returns null (the HTTP client maps 404 and 400
        /// to null), the instance is left untouched: keys stay 0 and strings stay "". The keys are
        /// taken from the arguments, not from the DTO.
        /// </summary>
        private async Task InitializeFromApiAsync(int codmovimiento, int codempresa)

        {
            var dto = await ServiceLocator.MovimientoBancoAux.Top1(codmovimiento, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codmovimiento = codmovimiento;
                this.codempresa = codempresa;
                // Null strings from the DTO become "", while numeric fields are copied as they
                // arrive.
                valor = dto.valor; tipo = dto.tipo ?? ""; cuentaComision = dto.cuentaComision ?? ""; cuentaBcoCaja = dto.cuentaBcoCaja ?? ""; comision = dto.comision;
                cuentaDirecta = dto.cuentaDirecta ?? ""; cuentaDirecta2 = dto.cuentaDirecta2 ?? ""; cuentaDirecta3 = dto.cuentaDirecta3 ?? ""; cuentaDirecta4 = dto.cuentaDirecta4 ?? ""; cuentaDirecta5 = dto.cuentaDirecta5 ?? "";
                cajabco = dto.cajabco ?? ""; beneficiario = dto.beneficiario ?? ""; valorD1 = dto.valorD1; valorD2 = dto.valorD2; valorD3 = dto.valorD3; valorD4 = dto.valorD4; valorD5 = dto.valorD5;
                registro = dto.registro; movC = dto.movC; movSG = dto.movSG; invertido = dto.invertido; directa = dto.directa;
            }
        }

        /// <summary>
        /// Async factory, needed because a constructor cannot await. It runs the parameterless
        /// constructor first, so the strings are already "" if Top1 finds nothing.
        /// </summary>
        public static async Task<MovimientoBancoAux> CreateAsync(int codmovimiento, int codempresa)
        {
            var obj = new MovimientoBancoAux();
            await obj.InitializeFromApiAsync(codmovimiento, codempresa).ConfigureAwait(false);
            return obj;
        }

        public int codmovimiento { get; set; }
        public int codempresa { get; set; }
        public double valor { get; set; }
        public string tipo { get; set; }
        public string cuentaComision { get; set; }
        public string cuentaBcoCaja { get; set; }
        public double comision { get; set; }
        public string cuentaDirecta { get; set; }
        public string cuentaDirecta2 { get; set; }
        public string cuentaDirecta3 { get; set; }
        public string cuentaDirecta4 { get; set; }
        public string cuentaDirecta5 { get; set; }
        public string cajabco { get; set; }
        public string beneficiario { get; set; }
        public double valorD1 { get; set; }
        public double valorD2 { get; set; }
        public double valorD3 { get; set; }
        public double valorD4 { get; set; }
        public double valorD5 { get; set; }
        public int registro { get; set; }
        public int movC { get; set; }
        public int movSG { get; set; }
        public int invertido { get; set; }
        public int directa { get; set; }

        public MovimientoBancoAux()
        {
            // Starts every string field at "", so ToDto and any data binding see empty text rather
            // than null before a load.
            tipo = ""; cuentaComision = ""; cuentaBcoCaja = ""; cuentaDirecta = ""; cuentaDirecta2 = ""; cuentaDirecta3 = ""; cuentaDirecta4 = ""; cuentaDirecta5 = ""; cajabco = ""; beneficiario = "";
        }

        /// <summary>
        /// Blocking counterpart of CreateAsync. GetAwaiter().GetResult() waits on Top1 and rethrows
        /// its original exception rather than an AggregateException. The copying body duplicates
        /// InitializeFromApiAsync, so a field added to the DTO must be added in both places.
        /// </summary>
        public MovimientoBancoAux(int codmovimiento, int codempresa)
            : this()
        {
            var dto = ServiceLocator.MovimientoBancoAux.Top1(codmovimiento, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codmovimiento = codmovimiento;
                this.codempresa = codempresa;
                valor = dto.valor; tipo = dto.tipo ?? ""; cuentaComision = dto.cuentaComision ?? ""; cuentaBcoCaja = dto.cuentaBcoCaja ?? ""; comision = dto.comision;
                cuentaDirecta = dto.cuentaDirecta ?? ""; cuentaDirecta2 = dto.cuentaDirecta2 ?? ""; cuentaDirecta3 = dto.cuentaDirecta3 ?? ""; cuentaDirecta4 = dto.cuentaDirecta4 ?? ""; cuentaDirecta5 = dto.cuentaDirecta5 ?? "";
                cajabco = dto.cajabco ?? ""; beneficiario = dto.beneficiario ?? ""; valorD1 = dto.valorD1; valorD2 = dto.valorD2; valorD3 = dto.valorD3; valorD4 = dto.valorD4; valorD5 = dto.valorD5;
                registro = dto.registro; movC = dto.movC; movSG = dto.movSG; invertido = dto.invertido; directa = dto.directa;
            }
        }

        /// <summary>
        /// Blocking forms of the async methods above. Each waits synchronously on the same service
        /// call and converts the result the same way.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => ListToDataTable(ServiceLocator.MovimientoBancoAux.ObtenerTodos(codempresa).GetAwaiter().GetResult(), includeBeneficiario: false);
        public DataTable ObtenerTodos(int codmovimiento, int codempresa)
            => ListToDataTable(ServiceLocator.MovimientoBancoAux.ObtenerTodosPorMovimiento(codmovimiento, codempresa).GetAwaiter().GetResult(), includeBeneficiario: false);
        /// <summary>
        /// Blocking Agregar: waits for the service call, and any failure it raises is rethrown
        /// here.
        /// </summary>
        public void Agregar() => ServiceLocator.MovimientoBancoAux.Agregar(ToDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.MovimientoBancoAux.Modificar(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(int codmov, int codemp) => ServiceLocator.MovimientoBancoAux.Eliminar(codmov, codemp).GetAwaiter().GetResult();
        public int ObtenerSiguienteNumero(int codempresa) => ServiceLocator.MovimientoBancoAux.ObtenerSiguienteNumero(codempresa).GetAwaiter().GetResult();

        // helpers to convert dto list -> DataTable
        private static System.Data.DataTable ListToDataTable(List<MovimientoBancoAuxDto>? list, bool includeBeneficiario)
        {
            // Rows.Add with a value list assigns by position. The column order here must therefore
            // match the value order in both Rows.Add calls below, and a new column needs its value
            // at the same position in each branch.
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codmovimiento", typeof(int));
            dt.Columns.AddDedup("codempresa", typeof(int));
            // Money columns are decimal while the DTO holds double, so each value is cast below.
            // 1234.5 becomes 1234.5m, but NaN, infinity or a double outside decimal range makes
            // the cast throw OverflowException and aborts the whole table.
            dt.Columns.AddDedup("valor", typeof(decimal));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("cuentaComision", typeof(string));
            dt.Columns.AddDedup("cuentaBcoCaja", typeof(string));
            dt.Columns.AddDedup("comision", typeof(decimal));
            dt.Columns.AddDedup("cuentaDirecta", typeof(string));
            dt.Columns.AddDedup("cuentaDirecta2", typeof(string));
            dt.Columns.AddDedup("cuentaDirecta3", typeof(string));
            dt.Columns.AddDedup("cuentaDirecta4", typeof(string));
            dt.Columns.AddDedup("cuentaDirecta5", typeof(string));
            dt.Columns.AddDedup("valorD1", typeof(decimal));
            dt.Columns.AddDedup("valorD2", typeof(decimal));
            dt.Columns.AddDedup("valorD3", typeof(decimal));
            dt.Columns.AddDedup("valorD4", typeof(decimal));
            dt.Columns.AddDedup("valorD5", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("movC", typeof(int));
            dt.Columns.AddDedup("movSG", typeof(int));
            dt.Columns.AddDedup("invertido", typeof(int));
            dt.Columns.AddDedup("directa", typeof(int));
            dt.Columns.AddDedup("cajabco", typeof(string));
            // beneficiario is appended last and only on request; every caller in this class passes
            // false.
            if (includeBeneficiario)
                dt.Columns.AddDedup("beneficiario", typeof(string));

            // With an empty list the table keeps its 23 columns and has no rows.
            foreach (var item in list)
            {
                if (includeBeneficiario)
                {
                    // 24 values, matching the 23 base columns plus beneficiario.
                    dt.Rows.Add(
                        item.codmovimiento,
                        item.codempresa,
                        (decimal)item.valor,
                        item.tipo ?? "",
                        item.cuentaComision ?? "",
                        item.cuentaBcoCaja ?? "",
                        (decimal)item.comision,
                        item.cuentaDirecta ?? "",
                        item.cuentaDirecta2 ?? "",
                        item.cuentaDirecta3 ?? "",
                        item.cuentaDirecta4 ?? "",
                        item.cuentaDirecta5 ?? "",
                        (decimal)item.valorD1,
                        (decimal)item.valorD2,
                        (decimal)item.valorD3,
                        (decimal)item.valorD4,
                        (decimal)item.valorD5,
                        item.registro,
                        item.movC,
                        item.movSG,
                        item.invertido,
                        item.directa,
                        item.cajabco ?? "",
                        item.beneficiario ?? ""
                    );
                }
                else
                {
                    // 23 values in the same order as the columns added above.
                    dt.Rows.Add(
                        item.codmovimiento,
                        item.codempresa,
                        (decimal)item.valor,
                        item.tipo ?? "",
                        item.cuentaComision ?? "",
                        item.cuentaBcoCaja ?? "",
                        (decimal)item.comision,
                        item.cuentaDirecta ?? "",
                        item.cuentaDirecta2 ?? "",
                        item.cuentaDirecta3 ?? "",
                        item.cuentaDirecta4 ?? "",
                        item.cuentaDirecta5 ?? "",
                        (decimal)item.valorD1,
                        (decimal)item.valorD2,
                        (decimal)item.valorD3,
                        (decimal)item.valorD4,
                        (decimal)item.valorD5,
                        item.registro,
                        item.movC,
                        item.movSG,
                        item.invertido,
                        item.directa,
                        item.cajabco ?? ""
                    );
                }
            }

            // Marks every added row as Unchanged, so GetChanges or a data adapter sees no pending
            // inserts in a freshly loaded table.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Coalesces strings again because the public setters may have stored null after the
        /// instance was loaded.
        /// </summary>
        private MovimientoBancoAuxDto ToDto() => new()
        {
            codmovimiento = codmovimiento,
            codempresa = codempresa,
            valor = valor,
            tipo = tipo ?? "",
            cuentaComision = cuentaComision ?? "",
            cuentaBcoCaja = cuentaBcoCaja ?? "",
            comision = comision,
            cuentaDirecta = cuentaDirecta ?? "",
            cuentaDirecta2 = cuentaDirecta2 ?? "",
            cuentaDirecta3 = cuentaDirecta3 ?? "",
            cuentaDirecta4 = cuentaDirecta4 ?? "",
            cuentaDirecta5 = cuentaDirecta5 ?? "",
            cajabco = cajabco ?? "",
            beneficiario = beneficiario ?? "",
            valorD1 = valorD1,
            valorD2 = valorD2,
            valorD3 = valorD3,
            valorD4 = valorD4,
            valorD5 = valorD5,
            registro = registro,
            movC = movC,
            movSG = movSG,
            invertido = invertido,
            directa = directa
        };
    }

    /// <summary>
    /// API client: MovimientoBancoAux. Routes to /api/movimiento-banco-aux.
    /// </summary>
    public class MovimientoBancoAuxApiClient : IMovimientoBancoAuxService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Relative URLs below resolve against the HttpClient's BaseAddress, so the instance
        /// supplied by HttpFactory.Instance must carry one.
        /// </summary>
        public MovimientoBancoAuxApiClient() : this(HttpFactory.Instance) { }
        public MovimientoBancoAuxApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// A 404 or 400 becomes null, so a missing record or rejected parameters read as "no
        /// record" rather than an error. Any other non-success status throws HttpRequestException
        /// through EnsureSuccessStatusCode, and a JSON null body also yields null.
        /// </summary>
        public async Task<MovimientoBancoAuxDto?> Top1(int codmovimiento, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-banco-aux/top1?codmovimiento={codmovimiento}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoBancoAuxDto>().ConfigureAwait(false);
        }

        public async Task<List<MovimientoBancoAuxDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-banco-aux/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers never receive null from this
            // method.
            return await resp.Content.ReadFromJsonAsync<List<MovimientoBancoAuxDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<List<MovimientoBancoAuxDto>> ObtenerTodosPorMovimiento(int codmovimiento, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-banco-aux/obtener-por-mov?codmovimiento={codmovimiento}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<MovimientoBancoAuxDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task Agregar(MovimientoBancoAuxDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco-aux/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(MovimientoBancoAuxDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco-aux/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codmov, int codemp)
        {
            // Delete is a POST with no body; both keys travel in the query string.
            using var resp = await _http.PostAsync($"api/movimiento-banco-aux/eliminar?codmov={codmov}&codemp={codemp}", content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerSiguienteNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-banco-aux/siguiente-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON number; anything else makes ReadFromJsonAsync throw.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Fallo del endpoint GET /api/movimiento-banco/catalogos. Conserva
    /// el grupo, el codigo HTTP y el correlationId de la respuesta.
    /// </summary>
    public sealed class MovimientoBancoCatalogosException : Exception
    {
        /// <summary>
        /// inner defaults to null for failures that have their own cause; a null correlationId is
        /// stored as "".
        /// </summary>
        public MovimientoBancoCatalogosException(
            int grupo, HttpStatusCode? status, string correlationId,
            string message, Exception inner = null)
            : base(message, inner)
        {
            Grupo = grupo;
            Status = status;
            CorrelationId = correlationId ?? "";
        }

        /// <summary>Grupo que fallo primero: 1, 2 o 0 si se agoto el tiempo.</summary>
        public int Grupo { get; }

        /// <summary>Estado HTTP devuelto; null si no hubo respuesta.</summary>
        public HttpStatusCode? Status { get; }

        /// <summary>
        /// First value of the correlation header on the failing response, or "" when there was none
        /// or no response at all.
        /// </summary>
        public string CorrelationId { get; }

        /// <summary>
        /// Set only by the catalog cache, on the exception it raises when a load is discarded
        /// because the session changed.
        /// </summary>
        public bool Invalidada { get; internal set; }
    }

    /// <summary>
    /// Los dos grupos de catalogos con los datos de medicion de su carga.
    /// </summary>
    public sealed class MovimientoBancoCatalogosRespuesta
    {
        /// <summary>
        /// Internal: built only by ObtenerAsync after both groups have arrived and passed
        /// ExigirCompleto.
        /// </summary>
        internal MovimientoBancoCatalogosRespuesta(
            MovimientoBancoCatalogosGrupo1Dto grupo1,
            MovimientoBancoCatalogosGrupo2Dto grupo2,
            double httpMs,
            int peticiones,
            int reintentos,
            string medicionServidor1,
            string medicionServidor2)
        {
            Grupo1 = grupo1;
            Grupo2 = grupo2;
            HttpMs = httpMs;
            Peticiones = peticiones;
            Reintentos = reintentos;
            MedicionServidorGrupo1 = medicionServidor1 ?? "";
            MedicionServidorGrupo2 = medicionServidor2 ?? "";
        }

        public MovimientoBancoCatalogosGrupo1Dto Grupo1 { get; }
        public MovimientoBancoCatalogosGrupo2Dto Grupo2 { get; }

        /// <summary>
        /// Tiempo de pared de las dos llamadas HTTP, en ms.
        /// </summary>
        public double HttpMs { get; }

        /// <summary>Peticiones HTTP emitidas (2 por caso).</summary>
        public int Peticiones { get; }

        /// <summary>Reintentos que realizo el manejador.</summary>
        public int Reintentos { get; }

        /// <summary>Cabecera de medicion del grupo 1 (vacia si no llego).</summary>
        public string MedicionServidorGrupo1 { get; }

        /// <summary>Cabecera de medicion del grupo 2 (vacia si no llego).</summary>
        public string MedicionServidorGrupo2 { get; }
    }

    /// <summary>
    /// Cliente de la fachada de catalogos de la pantalla libro de bancos.
    /// Trae los dos grupos con una sola llamada HTTP por grupo, en paralelo
    /// y con el mismo tiempo maximo para los dos. Lanza excepcion ante
    /// cualquier fallo: nunca entrega un resultado parcial.
    /// </summary>
    public class MovimientoBancoCatalogosApiClient
    {
        /// <summary>
        /// Cabecera de medicion que devuelve el endpoint de catalogos.
        /// </summary>
        public const string CabeceraMedicionServidor = "X-Bradaren-Catalogos-Medicion";

        /// <summary>
        /// Shared client; requests go out with relative URLs, so it needs a BaseAddress.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// One deadline covering both requests together, not a limit per request.
        /// </summary>
        private readonly TimeSpan _tiempoMaximo;

        /// <summary>Segundos maximos, total, para traer los dos grupos.</summary>
        public static TimeSpan TiempoMaximoPorDefecto { get; set; } =
            TimeSpan.FromSeconds(30);

        /// <summary>
        /// Reads TiempoMaximoPorDefecto when constructed, so changing the static later leaves
        /// existing clients on their old deadline.
        /// </summary>
        public MovimientoBancoCatalogosApiClient()
            : this(HttpFactory.LongInstance, TiempoMaximoPorDefecto) { }

        public MovimientoBancoCatalogosApiClient(HttpClient http)
            : this(http, TiempoMaximoPorDefecto) { }

        public MovimientoBancoCatalogosApiClient(HttpClient http, TimeSpan tiempoMaximo)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            // A zero or negative deadline falls back to the default; TimeSpan.Zero becomes 30
            // seconds unless the default was changed.
            _tiempoMaximo = tiempoMaximo > TimeSpan.Zero ? tiempoMaximo : TiempoMaximoPorDefecto;
        }

        /// <summary>
        /// Trae los dos grupos en paralelo.
        /// </summary>
        public async Task<MovimientoBancoCatalogosRespuesta> ObtenerAsync(
            int codempresa, string usuario, CancellationToken cancellationToken)
        {
            string urlGrupo1 = "api/movimiento-banco/catalogos/grupo-1?codempresa=" +
                codempresa + "&incluirProveedores=false";
            // The user is trimmed and escaped: "user 1 " becomes "&usuario=user%201". A null or
            // blank user drops the parameter.
            string urlGrupo2 = "api/movimiento-banco/catalogos/grupo-2?codempresa=" +
                codempresa + "&incluirAuxiliares=false" +
                (string.IsNullOrWhiteSpace(usuario)
                    ? "" : "&usuario=" + Uri.EscapeDataString(usuario.Trim()));

            // The linked source fires on the caller's token or on the deadline, whichever comes
            // first. Both requests share its token, so one Cancel below stops both.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(_tiempoMaximo);

            // Mide el tiempo de pared real de las dos llamadas.
            var reloj = System.Diagnostics.Stopwatch.StartNew();
            // Both tasks start before the first await, so the two requests run at the same time.
            Task<Resultado<MovimientoBancoCatalogosGrupo1Dto>> tarea1 =
                ObtenerGrupoAsync<MovimientoBancoCatalogosGrupo1Dto>(
                    1, urlGrupo1, cts.Token);
            Task<Resultado<MovimientoBancoCatalogosGrupo2Dto>> tarea2 =
                ObtenerGrupoAsync<MovimientoBancoCatalogosGrupo2Dto>(
                    2, urlGrupo2, cts.Token);
            Task[] tareas = new Task[] { tarea1, tarea2 };

            // Al primer fallo se cancela la otra, para no gastar espera en
            // una respuesta que no se va a usar.
            Task finalizada = await Task.WhenAny(tareas).ConfigureAwait(false);
            // Only a failed or cancelled first finisher cancels its sibling. A successful first
            // finisher lets the other run to completion.
            if (finalizada.IsFaulted || finalizada.IsCanceled)
                cts.Cancel();

            try
            {
                // Waits for both tasks to settle so neither is still running when cts is disposed
                // at the end of the method.
                await Task.WhenAll(tareas).ConfigureAwait(false);
            }
            catch
            {
                // La causa concreta se lee de cada tarea (abajo), no de la
                // excepcion agregada.
            }
            reloj.Stop();

            // Any group that did not finish successfully sends the pair to TraducirFallo, which
            // picks the one exception to throw.
            if (tarea1.Status != TaskStatus.RanToCompletion ||
                tarea2.Status != TaskStatus.RanToCompletion)
                throw TraducirFallo(tarea1, tarea2, cancellationToken);

            // Validacion de contrato: un grupo nulo o incompleto aborta la
            // carga. Los metadatos de medicion se toman de cada respuesta.
            MovimientoBancoCatalogosValidacion.ExigirCompleto(tarea1.Result.Dto);
            MovimientoBancoCatalogosValidacion.ExigirCompleto(tarea2.Result.Dto);
            // peticiones is always 2 here, while retries are summed: one retried group and one
            // clean group give reintentos 1.
            return new MovimientoBancoCatalogosRespuesta(
                tarea1.Result.Dto, tarea2.Result.Dto, reloj.Elapsed.TotalMilliseconds,
                peticiones: 2,
                reintentos: tarea1.Result.Reintentos + tarea2.Result.Reintentos,
                medicionServidor1: tarea1.Result.MedicionServidor,
                medicionServidor2: tarea2.Result.MedicionServidor);
        }

        /// <summary>
        /// Pareja dto + reintentos que registro el manejador de esa respuesta.
        /// Solo viaja de la tarea al cierre; no es contrato.
        /// </summary>
        private sealed class Resultado<T>
        {
            /// <summary>
            /// Non-null: ObtenerGrupoAsync throws instead of building a Resultado with a null body.
            /// </summary>
            public T Dto;
            public int Reintentos;
            /// <summary>
            /// Cabecera de medicion del endpoint. Null cuando la respuesta no
            /// la trae.
            /// </summary>
            public string MedicionServidor;
        }

        /// <summary>
        /// Issues one GET for one group. ResponseContentRead buffers the whole body before
        /// SendAsync returns, so the deadline token also covers the download.
        /// </summary>
        private async Task<Resultado<T>> ObtenerGrupoAsync<T>(
            int grupo, string url, CancellationToken ct) where T : class
        {
            // Cuenta la peticion antes de emitirla y el reintento que hace
            // visible el manejador cuando lo hay.
            MovimientoBancoCatalogosTelemetria.RegistrarPeticion();

            using var req = new HttpRequestMessage(HttpMethod.Get, url);
            using var resp = await _http.SendAsync(req,
                HttpCompletionOption.ResponseContentRead, ct).ConfigureAwait(false);

            // Si la respuesta corresponde a otra peticion, la rehizo el manejador.
            int reintentos = resp.RequestMessage == null || ReferenceEquals(resp.RequestMessage, req) ? 0 : 1;
            if (reintentos > 0) MovimientoBancoCatalogosTelemetria.RegistrarReintento();

            // First correlation value or null; the exception constructor turns null into "".
            string correlacion = resp.Headers.TryGetValues(ApiLoggingHandler.CorrelationHeader, out var correlaciones)
                ? correlaciones.FirstOrDefault() : null;

            if (!resp.IsSuccessStatusCode)
            {
                // Reads the error detail before throwing. Group 2 answering 503 gives a message
                // beginning "No se pudieron cargar los catalogos (grupo 2, HTTP 503). " followed
                // by the detail.
                string detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
                throw new MovimientoBancoCatalogosException(
                    grupo, resp.StatusCode, correlacion,
                    "No se pudieron cargar los catalogos (grupo " + grupo + ", HTTP " +
                    (int)resp.StatusCode + "). " + detalle);
            }

            // Malformed JSON throws here as a plain JsonException, which TraducirFallo later wraps
            // with the group number.
            var dto = await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
            // Un cuerpo nulo se detecta aqui, no solo en ExigirCompleto.
            if (dto == null)
                throw new MovimientoBancoCatalogosException(
                    grupo, resp.StatusCode, correlacion,
                    "Respuesta de catalogos vacia (grupo " + grupo + ").");

            // Cabecera de medicion del grupo: se devuelve junto al DTO sin
            // tocarlo.
            string medicion = resp.Headers.TryGetValues(
                CabeceraMedicionServidor, out var mediciones)
                    ? mediciones.FirstOrDefault() : null;
            // The DTO, retry flag and measurement header travel together to ObtenerAsync; nothing
            // in the DTO is altered.
            return new Resultado<T>
            {
                Dto = dto,
                Reintentos = reintentos,
                MedicionServidor = medicion
            };
        }

        /// <summary>
        /// Distingue los dos cancelados: el cancelador del llamador se
        /// devuelve como cancelacion y el tiempo maximo de aqui se traduce a
        /// una excepcion con mensaje.
        /// </summary>
        private static Exception TraducirFallo(Task t1, Task t2, CancellationToken llamador)
        {
            // Reduces each task to one exception, or null if it succeeded.
            Exception e1 = Primero(t1);
            Exception e2 = Primero(t2);
            // A group counts as fallen only with a non-cancellation error. A cancelled group is a
            // side effect of the sibling's failure, the deadline or the caller.
            // TaskCanceledException from HttpClient derives from OperationCanceledException and so
            // counts as cancellation.
            bool cayoGrupo1 = e1 != null && !(e1 is OperationCanceledException);
            bool cayoGrupo2 = e2 != null && !(e2 is OperationCanceledException);

            if (cayoGrupo1 || cayoGrupo2)
            {
                // When both groups fell, group 1 is reported.
                Exception causa = cayoGrupo1 ? e1 : e2;
                int grupo = cayoGrupo1 ? 1 : 2;
                // A MovimientoBancoCatalogosException passes through with its status and
                // correlation id. Anything else, such as a network HttpRequestException or a
                // JsonException, is wrapped with status null and the group number.
                return causa is MovimientoBancoCatalogosException
                    ? causa
                    : new MovimientoBancoCatalogosException(grupo, null, null,
                        "No se pudieron cargar los catalogos: " + causa.Message, causa);
            }

            // Only cancellations happened and the caller asked for it, so the caller gets a plain
            // cancellation tied to its own token.
            if (llamador.IsCancellationRequested)
                return new OperationCanceledException(llamador);

            // Only cancellations happened without the caller asking, so the shared deadline
            // expired; group 0 marks that case.
            return new MovimientoBancoCatalogosException(
                0, null, null, "Tiempo agotado al cargar los catalogos.",
                e1 ?? e2);
        }

        private static Exception Primero(Task t)
        {
            // A faulted task wraps its errors in an AggregateException; only the first inner one
            // is kept.
            if (t.IsFaulted) return t.Exception?.InnerExceptions.FirstOrDefault();
            // A cancelled task holds no exception, so a bare one is made only to mark the
            // cancellation.
            if (t.IsCanceled) return new OperationCanceledException();
            return null;
        }
    }
}
