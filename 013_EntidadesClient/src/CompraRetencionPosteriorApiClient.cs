/*
 * Wraps HTTP endpoints under api/compra-retencion for a WinForms client, and adapts a
 * series-lookup service into DataTables. The API client sends lookups through one HttpClient and
 * sends emission and PDF preview through a second one. Failing lookups throw exceptions, while the
 * POST operations return result objects that carry Code and Error. The emission, supplier-account
 * and permission POSTs stamp a GUID idempotency key onto the caller's input and send it as an
 * X-Idempotency-Key header. CompraSerie forwards to ServiceLocator.CompraSerie, turns the returned
 * lists into fixed-column tables, and offers a blocking twin of each async call.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

/// <summary>
/// Retenciones a posterior en WinForms.
/// </summary>
/// <remarks>
/// El emitir usa el HttpClient de guardado (timeout largo): la emision puede
/// tardar mas que el timeout corto del catalogo. Por eso se toman los dos HttpClient de HttpFactory.
/// </remarks>
public class CompraRetencionPosteriorApiClient : ICompraRetencionPosteriorService
{
    /// <summary>
    /// Client for the quick calls: context, preparation, advance-payment accounts, and the
    /// supplier-account and difference-permission POSTs.
    /// </summary>
    private readonly HttpClient _http;
    /// <summary>
    /// Client for the slow calls, emission and PDF preview. When the object is built with a single
    /// HttpClient, this is the same instance as _http.
    /// </summary>
    private readonly HttpClient _httpGuardado;

    /// <summary>
    /// Uso desde WinForms sin DI.
    /// </summary>
    public CompraRetencionPosteriorApiClient()
        : this(HttpFactory.Instance, HttpFactory.GuardadoRetencionInstance)
    {
    }

    /// <summary>
    /// Constructor con HttpClient inyectado; usa el mismo cliente para emitir.
    /// </summary>
    public CompraRetencionPosteriorApiClient(HttpClient http)
        : this(http, http)
    {
    }

    /// <summary>
    /// Constructor con los dos clientes: catalogo rapido y guardado largo.
    /// </summary>
    public CompraRetencionPosteriorApiClient(HttpClient http, HttpClient httpGuardado)
    {
        // Both clients are required, so a null client fails here at construction rather than at
        // the first request.
        _http = http ?? throw new ArgumentNullException(nameof(http));
        _httpGuardado = httpGuardado ?? throw new ArgumentNullException(nameof(httpGuardado));
    }

    /// <summary>
    /// Every non-success status becomes an InvalidOperationException, so callers must catch it. A
    /// 404 gets its own message because it means the route itself is absent on the server.
    /// </summary>
    public async Task<CompraRetencionContextoDto> ObtenerContextoAsync(int codcompra, int codempresa)
    {
        using var resp = await _http.GetAsync(
            $"api/compra-retencion/contexto?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

        // 404 del endpoint = API sin desplegar esta version.
        if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            throw new InvalidOperationException(
                "El servidor no reconoce /api/compra-retencion/contexto (HTTP 404). Es probable que BradarenApi no tenga " +
                "desplegada esta version.");
        }

        // This runs after the 404 case, so only the other failing statuses reach this branch, with
        // the server's body appended to the message.
        if (!resp.IsSuccessStatusCode)
        {
            // The body text is cut to 400 characters so a long server page cannot flood the
            // message. For example, a 1,000-character body keeps characters 0 to 399.
            var detalle = resp.Content == null ? "" : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (detalle != null && detalle.Length > 400)
            {
                detalle = detalle.Substring(0, 400);
            }

            throw new InvalidOperationException(
                "No se pudo obtener el contexto de la retencion (HTTP " + (int)resp.StatusCode + "). " + detalle);
        }

        // A JSON body of null yields an empty DTO instead of null. A body that is not valid JSON
        // makes ReadFromJsonAsync throw, and nothing here catches that exception.
        return await resp.Content.ReadFromJsonAsync<CompraRetencionContextoDto>().ConfigureAwait(false)
               ?? new CompraRetencionContextoDto();
    }

    /// <summary>
    /// Follows the same flow as ObtenerContextoAsync, but finds the purchase by document type and
    /// number instead of by purchase code.
    /// </summary>
    public async Task<CompraRetencionContextoDto> ObtenerContextoDocumentoAsync(string tipodoc, int numero, int codempresa)
    {
        // A null tipodoc falls back to "FACT". The value is escaped so characters such as & stay
        // inside the tipodoc parameter; for example, "A&B" is sent as "A%26B".
        using var resp = await _http.GetAsync(
            $"api/compra-retencion/contexto-documento?tipodoc={Uri.EscapeDataString(tipodoc ?? "FACT")}&numero={numero}&codempresa={codempresa}")
            .ConfigureAwait(false);

        if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            throw new InvalidOperationException(
                "El servidor no reconoce /api/compra-retencion/contexto-documento (HTTP 404). Es probable que BradarenApi no tenga " +
                "desplegada esta version.");
        }

        // Uses the same 400-character cut as the context lookup; only the message wording differs.
        if (!resp.IsSuccessStatusCode)
        {
            var detalle = resp.Content == null ? "" : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (detalle != null && detalle.Length > 400)
            {
                detalle = detalle.Substring(0, 400);
            }

            throw new InvalidOperationException(
                "No se pudo validar el documento (HTTP " + (int)resp.StatusCode + "). " + detalle);
        }

        // A JSON null result again becomes an empty DTO.
        return await resp.Content.ReadFromJsonAsync<CompraRetencionContextoDto>().ConfigureAwait(false)
               ?? new CompraRetencionContextoDto();
    }

    /// <summary>
    /// An HTTP error status does not throw here. It comes back as a result with Success false, so
    /// callers inspect Success, Code and Error.
    /// </summary>
    public async Task<CompraRetencionEmitirResultDto> EmitirAsync(CompraRetencionEmitirInputDto input)
    {
        // The key is written onto the caller's input object. Resending the same instance after a
        // failure therefore reuses the key instead of creating a new one.
        if (input != null && string.IsNullOrWhiteSpace(input.IdempotencyKey))
        {
            input.IdempotencyKey = Guid.NewGuid().ToString("D");
        }

        using var req = new HttpRequestMessage(HttpMethod.Post, "api/compra-retencion/emitir");
        // When input is null, no key is generated, and the check below adds no header.
        req.Content = JsonContent.Create(input);
        if (input != null && !string.IsNullOrWhiteSpace(input.IdempotencyKey))
        {
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", input.IdempotencyKey);
        }

        // Uses the long-timeout client because emission can take longer than the catalogue timeout
        // allows.
        using var resp = await _httpGuardado.SendAsync(req).ConfigureAwait(false);

        // El resultado viaja con cualquier status HTTP: el cliente lee el cuerpo siempre.
        CompraRetencionEmitirResultDto? result = null;
        // A body that is not JSON is treated the same as no result, and falls through to the
        // transport error below.
        try
        {
            result = await resp.Content.ReadFromJsonAsync<CompraRetencionEmitirResultDto>().ConfigureAwait(false);
        }
        catch (JsonException)
        {
            result = null;
        }

        // A deserialized object counts as a real answer only if it reports success or carries an
        // Error or Code. An empty JSON object {} deserializes to defaults, fails this test and is
        // reported as an invalid response.
        if (result != null && (result.Success || !string.IsNullOrWhiteSpace(result.Error) || !string.IsNullOrWhiteSpace(result.Code)))
        {
            return result;
        }

        // Respuesta invalida: el detalle real queda en el texto del error.
        var traceId = "";
        // Only the first X-Trace-Id value is kept, because the loop exits after one item.
        if (resp.Headers.TryGetValues("X-Trace-Id", out var traceValues))
        {
            foreach (var trace in traceValues)
            {
                traceId = trace;
                break;
            }
        }

        var detalleBody = "";
        // Any failure while reading the body as text is swallowed and leaves the detail empty, so
        // building the fallback result cannot throw at this step.
        try
        {
            detalleBody = resp.Content == null ? "" : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        catch
        {
            detalleBody = "";
        }

        // The body is cut to 300 characters, shorter than the 400 used by the GET lookups.
        if (detalleBody.Length > 300)
        {
            detalleBody = detalleBody.Substring(0, 300);
        }

        // Example: status 502, trace id "t1" and an empty body give "El servidor no devolvio el
        // resultado de la emision (HTTP 502). TraceId: t1."; each optional part is left out when
        // blank. PasoQueFallo marks the failure as transport-level.
        return new CompraRetencionEmitirResultDto
        {
            Success = false,
            Code = "COMPRA_RETENCION_RESPUESTA_INVALIDA",
            Error = "El servidor no devolvio el resultado de la emision (HTTP " + (int)resp.StatusCode + ")." +
                    (string.IsNullOrWhiteSpace(traceId) ? "" : " TraceId: " + traceId + ".") +
                    (string.IsNullOrWhiteSpace(detalleBody) ? "" : " Detalle: " + detalleBody),
            PasoQueFallo = "transporte",
        };
    }

    /// <summary>
    /// Uses the same exception-based flow as the context lookups. codproveedor defaults to empty,
    /// and a null value is also sent as empty after escaping.
    /// </summary>
    public async Task<CompraRetencionPreparacionDto> ObtenerPreparacionAsync(int codempresa, string codproveedor = "")
    {
        using var resp = await _http.GetAsync(
            $"api/compra-retencion/preparacion?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}").ConfigureAwait(false);

        if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            throw new InvalidOperationException(
                "El servidor no reconoce /api/compra-retencion/preparacion (HTTP 404). Es probable que BradarenApi no tenga " +
                "desplegada esta version.");
        }

        if (!resp.IsSuccessStatusCode)
        {
            var detalle = resp.Content == null ? "" : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (detalle != null && detalle.Length > 400)
            {
                detalle = detalle.Substring(0, 400);
            }

            throw new InvalidOperationException(
                "No se pudo preparar la retencion (HTTP " + (int)resp.StatusCode + "). " + detalle);
        }

        return await resp.Content.ReadFromJsonAsync<CompraRetencionPreparacionDto>().ConfigureAwait(false)
               ?? new CompraRetencionPreparacionDto();
    }

    /// <summary>
    /// Unlike the other lookups, this has no special 404 message, and the error reports only the
    /// status code without the body.
    /// </summary>
    public async Task<System.Collections.Generic.List<CompraRetencionCuentaDto>> ObtenerCuentasAnticipoAsync(int codempresa)
    {
        using var resp = await _http.GetAsync(
            $"api/compra-retencion/cuentas-anticipo?codempresa={codempresa}").ConfigureAwait(false);

        if (!resp.IsSuccessStatusCode)
        {
            throw new InvalidOperationException(
                "No se pudieron cargar las cuentas de activo (HTTP " + (int)resp.StatusCode + ").");
        }

        // A JSON null becomes an empty list, so callers can loop over the result without a null
        // check.
        return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<CompraRetencionCuentaDto>>()
               .ConfigureAwait(false)
               ?? new System.Collections.Generic.List<CompraRetencionCuentaDto>();
    }

    /// <summary>
    /// Vista previa PDF de una compra sin retencion.
    /// </summary>
    /// <remarks>
    /// Usa el HttpClient de guardado porque la renderizacion es
    /// mas lenta que un catalogo. Devuelve los bytes crudos validados por la firma %PDF.
    /// </remarks>
    public async Task<CompraRetencionVistaPreviaResultado> VistaPreviaPdfAsync(CompraRetencionVistaPreviaInputDto input)
    {
        // The input is serialized as the JSON body, and the response body is always read as bytes,
        // whatever the status.
        using var resp = await _httpGuardado.PostAsJsonAsync("api/compra-retencion/vista-previa", input).ConfigureAwait(false);

        var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        // Success needs both a success status and the %PDF signature in the first four bytes.
        // Because the test is Length > 4, a body that is exactly "%PDF" with nothing after it is
        // still rejected.
        if (resp.IsSuccessStatusCode && bytes != null && bytes.Length > 4
            && bytes[0] == '%' && bytes[1] == 'P' && bytes[2] == 'D' && bytes[3] == 'F')
        {
            return new CompraRetencionVistaPreviaResultado { Pdf = bytes };
        }

        // El backend devuelve el motivo como JSON {error}: se decodifica para mostrarlo al usuario.
        var motivo = "";
        try
        {
            // Bytes that do not form a JSON document make Parse throw JsonException, which leaves
            // motivo empty.
            using var doc = JsonDocument.Parse(bytes);
            if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("error", out var err))
            {
                // Only a top-level object with an "error" property supplies the message. A JSON
                // null value in that property gives an empty motivo.
                motivo = err.GetString() ?? "";
            }
        }
        catch (JsonException)
        {
            // Sin cuerpo decodificable: se informa el status como motivo.
        }

        // Pdf stays null on this path, so callers can test either Pdf for null or Error for
        // non-empty.
        return new CompraRetencionVistaPreviaResultado
        {
            Error = string.IsNullOrWhiteSpace(motivo)
                ? "No se pudo generar la vista previa (HTTP " + (int)resp.StatusCode + ")."
                : motivo,
        };
    }

    /// <summary>
    /// Idempotent POST on the quick client. Unlike emission, it adds the header whenever input is
    /// present, because a blank key has just been filled in.
    /// </summary>
    public async Task<CompraRetencionCuentaAnticipoResultDto> GuardarCuentaAnticipoProveedorAsync(
        CompraRetencionCuentaAnticipoInputDto input)
    {
        if (input != null && string.IsNullOrWhiteSpace(input.IdempotencyKey))
        {
            input.IdempotencyKey = System.Guid.NewGuid().ToString("D");
        }
        using var req = new System.Net.Http.HttpRequestMessage(
            System.Net.Http.HttpMethod.Post, "api/compra-retencion/cuenta-anticipo-proveedor");
        req.Content = System.Net.Http.Json.JsonContent.Create(input);
        if (input != null)
        {
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", input.IdempotencyKey);
        }

        using var resp = await _http.SendAsync(req).ConfigureAwait(false);
        // 403 is checked before the body is read, so the permission message is returned whatever
        // the server put in the body.
        if (resp.StatusCode == System.Net.HttpStatusCode.Forbidden)
        {
            return new CompraRetencionCuentaAnticipoResultDto
            {
                Code = "FORBIDDEN",
                Error = "Su perfil no tiene permiso de Parametros contables. Pida al usuario SISTEMAS que configure la cuenta de anticipo a proveedores (Documentos > ADEL, Cuenta 3 cxp).",
            };
        }

        CompraRetencionCuentaAnticipoResultDto? result = null;
        try
        {
            // Unlike EmitirAsync, any non-null deserialized object is returned as it is, even one
            // with no Error or Code set.
            result = await resp.Content.ReadFromJsonAsync<CompraRetencionCuentaAnticipoResultDto>().ConfigureAwait(false);
        }
        catch (System.Text.Json.JsonException)
        {
            result = null;
        }

        // This fallback is reached when the body was a JSON null or not JSON at all.
        return result ?? new CompraRetencionCuentaAnticipoResultDto
        {
            Code = "RESPUESTA_INVALIDA",
            Error = "El servidor no devolvio el resultado (HTTP " + (int)resp.StatusCode + ").",
        };
    }

    /// <summary>
    /// Follows the EmitirAsync pattern on the quick client: the key is stamped on the input, the
    /// body is read for any status, and the same Success/Error/Code test decides whether to trust
    /// it.
    /// </summary>
    public async Task<CompraRetencionSolicitudPermisoResultDto> SolicitarPermisoDiferenciaAsync(
        CompraRetencionSolicitudPermisoInputDto input)
    {
        if (input != null && string.IsNullOrWhiteSpace(input.IdempotencyKey))
        {
            input.IdempotencyKey = Guid.NewGuid().ToString("D");
        }

        using var req = new HttpRequestMessage(HttpMethod.Post, "api/compra-retencion/solicitar-permiso-diferencia");
        req.Content = JsonContent.Create(input);
        if (input != null)
        {
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", input.IdempotencyKey);
        }

        using var resp = await _http.SendAsync(req).ConfigureAwait(false);

        CompraRetencionSolicitudPermisoResultDto? result = null;
        try
        {
            result = await resp.Content.ReadFromJsonAsync<CompraRetencionSolicitudPermisoResultDto>().ConfigureAwait(false);
        }
        catch (JsonException)
        {
            result = null;
        }

        if (result != null && (result.Success || !string.IsNullOrWhiteSpace(result.Error) || !string.IsNullOrWhiteSpace(result.Code)))
        {
            return result;
        }

        // The fallback echoes the idempotency key so the caller can retry with the same one. With
        // null input the key is empty.
        return new CompraRetencionSolicitudPermisoResultDto
        {
            Success = false,
            Code = "RESPUESTA_INVALIDA",
            Error = "El servidor no devolvio el resultado de la solicitud (HTTP " + (int)resp.StatusCode + ").",
            IdempotencyKey = input?.IdempotencyKey ?? "",
        };
    }
}

/// <summary>
/// Resultado de la vista previa PDF: los bytes del PDF si se compuso/renderizo bien, o el motivo del fallo.
/// </summary>
public sealed class CompraRetencionVistaPreviaResultado
{
    /// <summary>
    /// Bytes del PDF (null si fallo).
    /// </summary>
    public byte[]? Pdf { get; set; }

    /// <summary>
    /// Motivo del fallo (vacio si Pdf viene informado).
    /// </summary>
    public string Error { get; set; } = "";
}

/// <summary>
/// The instance properties hold one series row for Agregar and ModificarFactura. The listing and
/// existence methods take their own parameters, which shadow the properties of the same name.
/// </summary>
public class CompraSerie
{
    // La estructura de la tabla DEBE mantenerse (mismo orden de columnas).
    // Orden: codarticulo, codcompra, stock, serie, caducidad, modelo, registro y codfactura.
    public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosAsync(string codarticulo, int codempresa, int codcompra)
    {
        // The per-purchase listing includes codempresa, so this table has nine columns while the
        // other two listings have eight.
        return ListaToDt(await ServiceLocator.CompraSerie.ObtenerTodosPorCompra(codarticulo, codempresa, codcompra).ConfigureAwait(false), incluirCodempresa: true);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosAsync(string codarticulo, int codempresa)
    {
        return ListaToDt(await ServiceLocator.CompraSerie.ObtenerTodosLibres(codarticulo, codempresa).ConfigureAwait(false), incluirCodempresa: false);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodos2Async(string codarticulo, int codempresa)
    {
        return ListaToDt(await ServiceLocator.CompraSerie.ObtenerTodos2(codarticulo, codempresa).ConfigureAwait(false), incluirCodempresa: false);
    }

    /// <summary>
    /// The existence and count checks return the service's value unchanged.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> ExisteSerieAsync(string codarticulo, int codempresa, string serie)
    {
        return await ServiceLocator.CompraSerie.ExisteSerie(codarticulo, codempresa, serie).ConfigureAwait(false);
    }
    
    public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string codarticulo, int codempresa, int codcompra)
    {
        return await ServiceLocator.CompraSerie.ExisteReg(codarticulo, codempresa, codcompra).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task<bool> ExisteRegFacturaAsync(string codarticulo, int codempresa, int random)
    {
        return await ServiceLocator.CompraSerie.ExisteRegFactura(codarticulo, codempresa, random).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task<bool> ExisteRegLibreAsync(string codarticulo, int codempresa)
    {
        return await ServiceLocator.CompraSerie.ExisteRegLibre(codarticulo, codempresa).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task<int> CantRegFacturaAsync(string codarticulo, int codempresa, int codfactura)
    {
        return await ServiceLocator.CompraSerie.CantRegFactura(codarticulo, codempresa, codfactura).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the instance properties, so they must be set before the call. caducidad is sent as
    /// eight digits (year, month, day) in invariant culture, which keeps the format independent of
    /// the machine's locale.
    /// </summary>
    public async System.Threading.Tasks.Task AgregarAsync()
    {
        await ServiceLocator.CompraSerie.Agregar(new Entidades.Contracts.Dtos.CompraSerieAgregarInputDto
        {
            codarticulo = codarticulo,
            codcompra = codcompra,
            stock = stock,
            serie = serie,
            caducidad = caducidad.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
            modelo = modelo,
            registro = registro,
            codfactura = codfactura,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends only the identifying fields and codfactura; stock, serie, caducidad and modelo on the
    /// instance are not sent.
    /// </summary>
    public async System.Threading.Tasks.Task ModificarFacturaAsync()
    {
        await ServiceLocator.CompraSerie.ModificarFactura(new Entidades.Contracts.Dtos.CompraSerieModificarFacturaInputDto
        {
            codarticulo = codarticulo,
            registro = registro,
            codempresa = codempresa,
            codcompra = codcompra,
            codfactura = codfactura
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Uses only its arguments, not the instance properties.
    /// </summary>
    public async System.Threading.Tasks.Task ModificarFacturaRandomAsync(int codfactura, int random, int codempresa)
    {
        await ServiceLocator.CompraSerie.ModificarFacturaRandom(new Entidades.Contracts.Dtos.CompraSerieModificarFacturaRandomInputDto
        {
            codfactura = codfactura,
            random = random,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// These are the row fields copied into the DTOs by Agregar and ModificarFactura. caducidad is
    /// a DateTime here, but a string in the tables and in the add request.
    /// </summary>
    public string codarticulo { get; set; } = "";
    public int codcompra { get; set; }
    public double stock { get; set; }
    public string serie { get; set; } = "";
    public DateTime caducidad { get; set; }
    public string modelo { get; set; } = "";
    public int registro { get; set; }
    public int codfactura { get; set; }
    public int codempresa { get; set; }

    public CompraSerie() { }

    // Wrappers sincronicos locales.
    public System.Data.DataTable ObtenerTodos(string codarticulo, int codempresa, int codcompra)
    {
        // Blocking twin of the async listing: GetAwaiter().GetResult() waits for the service call
        // and rethrows its original exception rather than an AggregateException.
        return ListaToDt(ServiceLocator.CompraSerie.ObtenerTodosPorCompra(codarticulo, codempresa, codcompra).GetAwaiter().GetResult(), incluirCodempresa: true);
    }

    public System.Data.DataTable ObtenerTodos(string codarticulo, int codempresa)
    {
        return ListaToDt(ServiceLocator.CompraSerie.ObtenerTodosLibres(codarticulo, codempresa).GetAwaiter().GetResult(), incluirCodempresa: false);
    }

    public System.Data.DataTable ObtenerTodos2(string codarticulo, int codempresa)
    {
        return ListaToDt(ServiceLocator.CompraSerie.ObtenerTodos2(codarticulo, codempresa).GetAwaiter().GetResult(), incluirCodempresa: false);
    }

    public bool ExisteSerie(string codarticulo, int codempresa, string serie)
    {
        return ServiceLocator.CompraSerie.ExisteSerie(codarticulo, codempresa, serie).GetAwaiter().GetResult();
    }

    public bool ExisteReg(string codarticulo, int codempresa, int codcompra)
    {
        return ServiceLocator.CompraSerie.ExisteReg(codarticulo, codempresa, codcompra).GetAwaiter().GetResult();
    }

    public bool ExisteRegFactura(string codarticulo, int codempresa, int random)
    {
        return ServiceLocator.CompraSerie.ExisteRegFactura(codarticulo, codempresa, random).GetAwaiter().GetResult();
    }

    public bool ExisteRegLibre(string codarticulo, int codempresa)
    {
        return ServiceLocator.CompraSerie.ExisteRegLibre(codarticulo, codempresa).GetAwaiter().GetResult();
    }

    public int CantRegFactura(string codarticulo, int codempresa, int codfactura)
    {
        return ServiceLocator.CompraSerie.CantRegFactura(codarticulo, codempresa, codfactura).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Sends the same payload with the same date format as AgregarAsync, but waits for it
    /// synchronously.
    /// </summary>
    public void Agregar()
    {
        ServiceLocator.CompraSerie.Agregar(new Entidades.Contracts.Dtos.CompraSerieAgregarInputDto
        {
            codarticulo = codarticulo,
            codcompra = codcompra,
            stock = stock,
            serie = serie,
            caducidad = caducidad.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
            modelo = modelo,
            registro = registro,
            codfactura = codfactura,
            codempresa = codempresa
        }).GetAwaiter().GetResult();
    }

    public void ModificarFactura()
    {
        ServiceLocator.CompraSerie.ModificarFactura(new Entidades.Contracts.Dtos.CompraSerieModificarFacturaInputDto
        {
            codarticulo = codarticulo,
            registro = registro,
            codempresa = codempresa,
            codcompra = codcompra,
            codfactura = codfactura
        }).GetAwaiter().GetResult();
    }

    public void ModificarFacturaRandom(int codfactura, int random, int codempresa)
    {
        ServiceLocator.CompraSerie.ModificarFacturaRandom(new Entidades.Contracts.Dtos.CompraSerieModificarFacturaRandomInputDto
        {
            codfactura = codfactura,
            random = random,
            codempresa = codempresa
        }).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Columns are added in the fixed order and with the types that the comments require. Rows.Add
    /// fills values by position, so the column order and the argument order in the rows below must
    /// stay in step.
    /// </summary>
    private static System.Data.DataTable ListaToDt(System.Collections.Generic.List<Entidades.Contracts.Dtos.CompraSerieDto> lista, bool incluirCodempresa)
    {
        // IMPORTANTE: el orden y el tipo de las columnas deben mantenerse.
        var dt = new System.Data.DataTable();
        dt.Columns.AddDedup("codarticulo", typeof(string));
        dt.Columns.AddDedup("codcompra", typeof(int));
        dt.Columns.AddDedup("stock", typeof(double));
        dt.Columns.AddDedup("serie", typeof(string));
        dt.Columns.AddDedup("caducidad", typeof(string));
        dt.Columns.AddDedup("modelo", typeof(string));
        dt.Columns.AddDedup("registro", typeof(int));
        dt.Columns.AddDedup("codfactura", typeof(int));
        // codempresa is appended last only when requested. The row branch below must make the same
        // choice, or values would land in the wrong columns.
        if (incluirCodempresa) { dt.Columns.AddDedup("codempresa", typeof(int)); }

        // A null list gives an empty table that still has all its columns.
        if (lista != null)
        {
            foreach (var row in lista)
            {
                if (incluirCodempresa)
                {
                    // Null strings from the DTO become empty strings, so consumers can read the
                    // string cells without a null check.
                    dt.Rows.Add(row.codarticulo ?? "", row.codcompra, row.stock, row.serie ?? "",
                        row.caducidad ?? "", row.modelo ?? "", row.registro, row.codfactura, row.codempresa);
                }
                else
                {
                    dt.Rows.Add(row.codarticulo ?? "", row.codcompra, row.stock, row.serie ?? "",
                        row.caducidad ?? "", row.modelo ?? "", row.registro, row.codfactura);
                }
            }
        }

        return dt;
    }
}
