/*
 * Implements IPlanContableService by sending each call as an HTTP request to an endpoint under
 * api/plan-contable through one shared HttpClient. Reads are mostly GET requests whose text
 * arguments are URL-escaped, with null sent as an empty value. Writes are POST requests carrying
 * either a JSON body or query parameters with no content. Status handling depends on the method:
 * GetTabla turns 404 and 400 into an empty table, SiguienteCuenta turns 404 into null, and the
 * other calls use EnsureSuccessStatusCode, so any non-2xx status throws HttpRequestException. The
 * two atomic bulk loads send through HttpFactory.GuardadoPara(_http) instead of _http.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client;

/// <summary>
/// Cliente API del plan contable.
///
/// Si la cuenta no existe, Top1 devuelve un dto "vacio" (no null) en lugar de
/// lanzar excepcion. Las consultas de tablas devuelven una tabla vacia cuando el
/// servidor responde 404 o 400.
/// </summary>
public class PlanContableApiClient : IPlanContableService
{
    /// <summary>
    /// Every URL in this class is relative, so this HttpClient needs a BaseAddress or HttpClient
    /// rejects the request before sending it.
    /// </summary>
    private readonly HttpClient _http;

    /// <summary>
    /// Uses the client from HttpFactory.Instance, so every instance built this way sends through
    /// that same HttpClient.
    /// </summary>
    public PlanContableApiClient() : this(HttpFactory.Instance) { }
    public PlanContableApiClient(HttpClient http)
    {
        // Rejects a null client here, so a missing client fails at construction rather than on the
        // first request.
        _http = http ?? throw new ArgumentNullException(nameof(http));
    }

    // ---------------- queries ----------------

    public async Task<PlanContableDto> Top1(string codcuenta, int codempresa)
    {
        // A null codcuenta becomes an empty parameter, and escaping keeps reserved characters
        // inside the value; for example "10 01" is sent as codcuenta=10%2001.
        using var resp = await _http.GetAsync($"api/plan-contable/top1?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        // Unlike the table queries, a 404 here is not treated as empty and throws
        // HttpRequestException.
        resp.EnsureSuccessStatusCode();
        // A JSON null body becomes a dto whose string fields are all "", so a missing account
        // shows up as codcuenta == "" rather than as a null reference.
        return await resp.Content.ReadFromJsonAsync<PlanContableDto>().ConfigureAwait(false)
               ?? new PlanContableDto { codcuenta = "", descripcion = "", monetario = "", tipo_pat = "", centro = "" };
    }

    public async Task<int> CantReg(int codempresa)
    {
        using var resp = await _http.GetAsync($"api/plan-contable/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // There is no fallback here: the body is read straight into an int with no default.
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// These one-line queries all delegate to GetTabla, so a 404 or 400 reaches the caller as an
    /// empty GalvefenTablaDto, not as an exception.
    /// </summary>
    public Task<GalvefenTablaDto> ObtenerTodos(int codempresa) => GetTabla($"api/plan-contable/obtener-todos?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerCuentasApertura(int codempresa) => GetTabla($"api/plan-contable/obtener-cuentas-apertura?codempresa={codempresa}");
    public Task<GalvefenTablaDto> CboObtener(int codempresa) => GetTabla($"api/plan-contable/cbo-obtener?codempresa={codempresa}");

    /// <summary>
    /// Busqueda dinamica del plan. Se manda el input completo por POST.
    /// </summary>
    public async Task<GalvefenTablaDto> Buscar(PlanContableBuscarInputDto input)
    {
        // Sends the whole input object as the JSON body; because this skips GetTabla, a 400 or 404
        // here throws instead of returning an empty table.
        using var resp = await _http.PostAsJsonAsync("api/plan-contable/buscar", input)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
               ?? new GalvefenTablaDto();
    }
    /// <summary>
    /// tipo is escaped like the other text arguments, so a null tipo is sent as an empty tipo=
    /// parameter.
    /// </summary>
    public Task<GalvefenTablaDto> ObtenerCuentaTipo(string tipo, int codempresa) => GetTabla($"api/plan-contable/obtener-cuenta-tipo?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo1(int codempresa) => GetTabla($"api/plan-contable/arbol-titulo-1?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo2(int codempresa) => GetTabla($"api/plan-contable/arbol-titulo-2?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo3(int codempresa) => GetTabla($"api/plan-contable/arbol-titulo-3?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo4(int codempresa) => GetTabla($"api/plan-contable/arbol-titulo-4?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolMov(int codempresa) => GetTabla($"api/plan-contable/arbol-mov?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosPlanCompleto(int codempresa) => GetTabla($"api/plan-contable/plan-completo?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosMovimientos(int codempresa) => GetTabla($"api/plan-contable/movimientos?codempresa={codempresa}");
    public Task<GalvefenTablaDto> Cbo(int codempresa) => GetTabla($"api/plan-contable/cbo?codempresa={codempresa}");
    public Task<GalvefenTablaDto> CboObtenerCuentasMov(int codempresa) => GetTabla($"api/plan-contable/cbo-obtener-cuentas-mov?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosMovimientos2(int codempresa) => GetTabla($"api/plan-contable/movimientos-2?codempresa={codempresa}");

    /// <summary>
    /// ExisteReg, ExisteReg2, ExisteRegCuenta and EsdeMovimiento differ only in their endpoint; the
    /// boolean comes straight from the server and this client adds no logic of its own.
    /// </summary>
    public async Task<bool> ExisteReg(string codcuenta, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/plan-contable/existe?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}")
                                    .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }
    public async Task<bool> ExisteReg2(string codcuenta, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/plan-contable/existe-2?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }
    /// <summary>
    /// This existence check is a POST and returns a table, not a bool; error statuses throw, and a
    /// null body gives an empty table.
    /// </summary>
    public async Task<GalvefenTablaDto> ExisteCuenta4(PlanContableExisteCuenta4InputDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/plan-contable/existe-cuenta-4", input)
                                    .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
               ?? new GalvefenTablaDto();
    }
    public async Task<bool> ExisteRegCuenta(string codcuenta, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/plan-contable/existe-reg-cuenta?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }
    public async Task<bool> EsdeMovimiento(string codcuenta, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/plan-contable/es-de-movimiento?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    // ---------------- mutations ----------------

    public async Task Agregar(PlanContableDto input)
    {
        // No response body is read, so the success status is the only result; a failure surfaces
        // as HttpRequestException.
        using var resp = await _http.PostAsJsonAsync("api/plan-contable/agregar", input).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Importa el plan contable en una sola transaccion (todo o nada).
    /// Esta llamada va por la conexion de guardado (HttpFactory.GuardadoPara).
    /// </summary>
    public async Task<ImportarCatalogoResultDto> ImportarAtomico(List<PlanContableDto> items)
    {
        // Posts through the client returned by HttpFactory.GuardadoPara(_http) instead of _http.
        // The result is returned as deserialized, so a JSON null body comes back as null.
        using var resp = await HttpFactory.GuardadoPara(_http)
            .PostAsJsonAsync("api/plan-contable/importar-atomico", items)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<ImportarCatalogoResultDto>().ConfigureAwait(false);
    }

    public async Task Modificar(PlanContableDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/plan-contable/modificar", input).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task Eliminar(string codcuenta, int codempresa)
    {
        // The key goes in the query string and the POST has no content (null body).
        using var resp = await _http
            .PostAsync($"api/plan-contable/eliminar?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}", null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task EliminarTodo(int codempresa)
    {
        // Sends only codempresa, so the request names the company and no particular account.
        using var resp = await _http.PostAsync($"api/plan-contable/eliminar-todo?codempresa={codempresa}", null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Carga el plan contable de una empresa completo en una sola transaccion.
    /// Se envia por la conexion de guardado (HttpFactory.GuardadoPara).
    /// </summary>
    public async Task<CargaPlanContableAtomicoResultDto> CargarPlanAtomicoAsync(CargaPlanContableAtomicoInputDto input)
    {
        // Uses the same GuardadoPara path as ImportarAtomico, with a single input dto as the body
        // instead of a list.
        using var resp = await HttpFactory.GuardadoPara(_http)
            .PostAsJsonAsync("api/plan-contable/cargar-plan-atomico", input)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();

        var result = await resp.Content.ReadFromJsonAsync<CargaPlanContableAtomicoResultDto>().ConfigureAwait(false);
        // A null body is turned into a failed result with a message, so callers check Success and
        // Error and never get a null reference.
        return result ?? new CargaPlanContableAtomicoResultDto
        {
            Success = false,
            Error = "respuesta vacia del servidor."
        };
    }

    /// <summary>Copia el plan contable de la empresa origen a la empresa destino.</summary>
    public async Task<string> CopiarPlanContable(int codempresaorigen, int codempresadestino)
    {
        // Origin and destination go as query parameters on an empty POST; the server's string
        // reply is returned, with "" when the body is null.
        using var resp = await _http
            .PostAsync($"api/plan-contable/copiar?codempresaorigen={codempresaorigen}&codempresadestino={codempresadestino}", null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
    }

    /// <summary>
    /// Goes through GetTabla, so an unknown codcliente that makes the server answer 404 or 400
    /// gives an empty table.
    /// </summary>
    public Task<GalvefenTablaDto> BuscaCuentaContableAdelantoCliente(string codcliente, int codempresa) => GetTabla($"api/plan-contable/busca-cuenta-adelanto-cliente?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

    public async Task<string> OrganizaCuentaMadre(int codempresa)
    {
        // A POST with no body that returns the server's message string, with "" in place of null.
        using var resp = await _http.PostAsync($"api/plan-contable/organiza-cuenta-madre?codempresa={codempresa}", null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
    }

    /// <summary>
    /// These name, centro and group lookups escape their text argument and share GetTabla's
    /// empty-table handling of 404 and 400.
    /// </summary>
    public Task<GalvefenTablaDto> ObtenerTodosNombre(string nombre, int codempresa) => GetTabla($"api/plan-contable/obtener-todos-nombre?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerCuentasGenerales(int codempresa) => GetTabla($"api/plan-contable/cuentas-generales?codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosNombreDetalle_porCentro(string centro, int codempresa) => GetTabla($"api/plan-contable/nombre-detalle-por-centro?centro={Uri.EscapeDataString(centro ?? "")}&codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerTodosNombreDetalle(string nombre, int codempresa) => GetTabla($"api/plan-contable/nombre-detalle?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");
    public Task<GalvefenTablaDto> ObtenerPorGrupo(string nombre, int codempresa) => GetTabla($"api/plan-contable/por-grupo?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

    public async Task<bool> CuentaGastoCosto(string codcuenta, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/plan-contable/cuenta-gasto-costo?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    /// <summary>
    /// A null tipo or padre is sent as an empty value; a null body becomes an empty proposal dto.
    /// </summary>
    public async Task<PlanContablePropuestaCuentaHijaDto> ProponerCuentaHija(int codempresa, string tipo, string padre)
    {
        using var resp = await _http.GetAsync(
            $"api/plan-contable/propuesta-cuenta-hija?codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}&padre={Uri.EscapeDataString(padre ?? "")}"
        ).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PlanContablePropuestaCuentaHijaDto>().ConfigureAwait(false)
               ?? new PlanContablePropuestaCuentaHijaDto();
    }

    public async Task<PlanContableSiguienteCuentaDto> SiguienteCuenta(int codempresa, string madre)
    {
        using var resp = await _http.GetAsync($"api/plan-contable/siguiente-cuenta?codempresa={codempresa}&madre={Uri.EscapeDataString(madre ?? "")}").ConfigureAwait(false);
        // This check must stay before EnsureSuccessStatusCode; otherwise a 404 would throw instead
        // of returning null to mean no next account.
        if (resp.StatusCode == HttpStatusCode.NotFound) return null;
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PlanContableSiguienteCuentaDto>().ConfigureAwait(false);
    }

    // ---------------- helpers ----------------

    private async Task<GalvefenTablaDto> GetTabla(string url)
    {
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        // 404 and 400 both give an empty table, so the caller cannot tell "no rows" from "request
        // rejected"; other error statuses, such as 500, still throw on the next line.
        if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
        {
            // Sin filas o consulta rechazada por el servidor: se devuelve tabla vacia.
            return new GalvefenTablaDto();
        }
        resp.EnsureSuccessStatusCode();
        // A JSON null body is also mapped to an empty table, so callers of GetTabla never receive
        // null.
        return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
               ?? new GalvefenTablaDto();
    }
}
