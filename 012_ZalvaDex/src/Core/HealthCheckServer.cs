using System.IO.Pipes;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace ZalvaDex.Core;

/// <summary>
/// Escucha reportes de salud de la aplicación en el pipe de la operación y decide si el cambio se
/// confirma. Servidor estrictamente efímero: se crea para esperar y se cierra al terminar; sólo
/// usuarios autenticados y SYSTEM pueden acceder a él.
/// </summary>
public sealed class HealthCheckServer
{
    private readonly Microsoft.Extensions.Logging.ILogger _log;
    public HealthCheckServer(Microsoft.Extensions.Logging.ILogger log) => _log = log;

    /// <summary>Token aleatorio de 256 bits para una operación.</summary>
    public static string NuevoToken()
        => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

    /// <summary>Sobrecarga de compatibilidad con el llamador pre-funcional.</summary>
    public Task<HealthCheckResult> EsperarConfirmacionAsync(
        string idOperacion, string token, string? versionEsperada,
        TimeSpan timeout, Func<string, Task<bool>>? arrancar, CancellationToken ct)
        => EsperarConfirmacionAsync(new HealthCheckExpectativa
        {
            IdOperacion = idOperacion, Token = token,
            VersionEsperada = versionEsperada, ExigeFuncional = false,
        }, timeout, arrancar, ct);

    /// <summary>
    /// Espera la confirmación de salud de una operación y decide el veredicto.
    ///
    /// <para>El arranque del proceso ocurre <em>después</em> de que el pipe ya está escuchando y la
    /// decisión no se da por tomada en el primer mensaje: <see cref="HealthCheckOutcome.Fallida"/>,
    /// <see cref="HealthCheckOutcome.Degradada"/> y <see cref="HealthCheckOutcome.ConfirmadaFuncional"/>
    /// son terminales, pero cualquier progreso intermedio deja al servidor recibiendo.</para>
    ///
    /// <para>Con <c>healthCheckMode=funcional</c> el reporte que confirma debe declarar producto y el
    /// SHA-256 del ejecutable que arrancó.</para>
    /// </summary>
    public async Task<HealthCheckResult> EsperarConfirmacionAsync(
        HealthCheckExpectativa expectativa, TimeSpan timeout,
        Func<string, Task<bool>>? arrancar, CancellationToken ct)
    {
        if (expectativa == null) throw new ArgumentNullException(nameof(expectativa));

        var pipe = HealthCheckProtocol.NombrePipe(expectativa.IdOperacion);
        // The linked source cancels on either service stop or the timeout; the catch below tells
        // them apart by checking ct itself.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(timeout);

        NamedPipeServerStream server;
        try { server = CrearServidor(pipe); }
        catch (Exception ex)
        {
            _log.LogError(ex, "No se pudo abrir el pipe de salud {Pipe}.", pipe);
            return HealthCheckResult.De(HealthCheckOutcome.SoloEstructural,
                "No se pudo abrir el canal de salud local: " + ex.Message);
        }

        using (server)
        {
            // The wait starts before the process is launched so a client that connects immediately
            // finds the pipe listening.
            var espera = server.WaitForConnectionAsync(cts.Token);

            bool arrancado;
            // A null launcher counts as started: the caller expects the client to connect on its
            // own.
            try { arrancado = arrancar == null || await arrancar(pipe); }
            catch (Exception ex)
            {
                _log.LogError(ex, "Fallo al lanzar el proceso de validacion de salud.");
                return HealthCheckResult.De(HealthCheckOutcome.Fallida,
                    "No se pudo lanzar el proceso de validacion: " + ex.Message);
            }
            // Pending rather than failed: nothing ran, so nothing can be judged against the
            // change.
            if (!arrancado)
                return HealthCheckResult.De(HealthCheckOutcome.Pendiente,
                    "No habia forma de ejecutar la validacion funcional en este contexto.");

            int recibidos = 0;
            string? ultimaEtapa = null;
            string? ultimaVersion = null;

            while (true)
            {
                try
                {
                    if (espera != null)
                    {
                        await espera;
                        espera = null;
                    }
                    else
                    {
                        // Reconexión tras un reporte intermedio ya acusado y desconectado.
                        await server.WaitForConnectionAsync(cts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // El servicio se está deteniendo (no es un fallo del cambio): la operación
                    // queda pendiente.
                    if (ct.IsCancellationRequested)
                        return HealthCheckResult.De(HealthCheckOutcome.Pendiente,
                            "El servicio se detuvo durante la validacion.", ultimaEtapa, ultimaVersion,
                            recibidos: recibidos);

                    // With no reports at all the message blames startup; otherwise it names the
                    // last stage reached before time ran out.
                    var sinRespuesta = recibidos == 0
                        ? $"La aplicacion no confirmo su arranque en {timeout.TotalSeconds:0} s."
                        : $"La aplicacion llego a {ultimaEtapa ?? "(sin etapa)"} pero no confirmo " +
                          $"Healthy en {timeout.TotalSeconds:0} s.";
                    return HealthCheckResult.De(HealthCheckOutcome.Fallida, sinRespuesta,
                        ultimaEtapa, ultimaVersion, recibidos: recibidos);
                }

                string? linea;
                try
                {
                    // leaveOpen keeps the pipe usable for the acknowledgement and for later
                    // reconnections after this reader is disposed.
                    using var reader = new StreamReader(server, Encoding.UTF8, false, 4096, leaveOpen: true);
                    linea = await reader.ReadLineAsync(cts.Token);
                }
                catch (OperationCanceledException)
                {
                    // El servicio se está deteniendo (no es un fallo del cambio): la operación
                    // queda pendiente.
                    if (ct.IsCancellationRequested)
                        return HealthCheckResult.De(HealthCheckOutcome.Pendiente,
                            "El servicio se detuvo durante la validacion.", ultimaEtapa, ultimaVersion,
                            recibidos: recibidos);
                    return HealthCheckResult.De(HealthCheckOutcome.Fallida,
                        "Se agoto el plazo leyendo el reporte de salud.", ultimaEtapa, ultimaVersion,
                        recibidos: recibidos);
                }
                catch (Exception ex)
                {
                    return HealthCheckResult.De(HealthCheckOutcome.Fallida,
                        "Error leyendo el reporte de salud: " + ex.Message, ultimaEtapa, ultimaVersion,
                        recibidos: recibidos);
                }

                // Counted before parsing, so blank lines and intermediate reports both use up the
                // limit of 12.
                recibidos++;
                if (recibidos > HealthCheckProtocol.MaximoReportes)
                    return HealthCheckResult.De(HealthCheckOutcome.Fallida,
                        $"La aplicacion envio mas de {HealthCheckProtocol.MaximoReportes} reportes " +
                        "sin alcanzar un estado terminal.",
                        ultimaEtapa, ultimaVersion, recibidos: recibidos);

                if (string.IsNullOrWhiteSpace(linea))
                {
                    // Sin JSON: en el primer mensaje es un fallo; después se espera la siguiente conexión.
                    if (recibidos == 1)
                        return HealthCheckResult.De(HealthCheckOutcome.Fallida,
                            "La aplicacion conecto pero no reporto nada.", recibidos: recibidos);
                    // A blank line after the first report does not end the wait; the pipe is freed
                    // for the client's next connection.
                    Desconectar(server);
                    continue;
                }

                HealthCheckReport? reporte;
                try { reporte = JsonSerializer.Deserialize<HealthCheckReport>(linea, HealthCheckProtocol.Json); }
                catch (Exception ex)
                {
                    return HealthCheckResult.De(HealthCheckOutcome.Fallida,
                        "Reporte de salud ilegible: " + ex.Message,
                        ultimaEtapa, ultimaVersion, recibidos: recibidos);
                }
                if (reporte == null)
                    return HealthCheckResult.De(HealthCheckOutcome.Fallida,
                        "Reporte de salud vacio.", ultimaEtapa, ultimaVersion, recibidos: recibidos);

                // Null fields keep the previous values, so a terminal report without a stage still
                // carries the last known one.
                ultimaEtapa = reporte.Etapa ?? ultimaEtapa;
                ultimaVersion = reporte.Version ?? ultimaVersion;

                var veredicto = Evaluar(reporte, expectativa, recibidos);
                if (veredicto != null)
                {
                    // Terminal verdicts are acknowledged before returning so the client is not
                    // left waiting for a reply.
                    await AcusarAsync(server);
                    return veredicto;
                }

                _log.LogInformation("Health check {IdOperacion}: progreso en etapa {Etapa} ({Recibidos}/{Maximo}).",
                    expectativa.IdOperacion, reporte.Etapa, recibidos, HealthCheckProtocol.MaximoReportes);

                await AcusarAsync(server);
                // Progress is acknowledged and the connection dropped, because the single server
                // instance must be free for the next report.
                Desconectar(server);
            }
        }
    }

    /// <summary>
    /// Evalúa un reporte bien formado. Devuelve el veredicto terminal o <c>null</c> cuando la etapa
    /// es de progreso sin confirmación.
    /// </summary>
    private static HealthCheckResult? Evaluar(HealthCheckReport reporte, HealthCheckExpectativa exp, int recibidos)
    {
        HealthCheckResult Fallo(string motivo)
            => HealthCheckResult.De(HealthCheckOutcome.Fallida, motivo,
                reporte.Etapa, reporte.Version, recibidos: recibidos);

        // The operation id is checked before the token, so a report for another operation fails
        // with its own reason.
        if (!string.Equals(reporte.IdOperacion?.Trim(), exp.IdOperacion, StringComparison.OrdinalIgnoreCase))
            return Fallo("El reporte pertenece a otra operacion.");

        // Both sides are trimmed before comparing; a missing token on either side always fails.
        if (!ComparacionSegura(reporte.Token, exp.Token))
            return Fallo("El token del reporte de salud no coincide.");

        if (!string.IsNullOrWhiteSpace(exp.VersionEsperada)
            && !string.Equals(reporte.Version?.Trim(), exp.VersionEsperada.Trim(), StringComparison.OrdinalIgnoreCase))
            return Fallo($"La aplicacion reporta version {reporte.Version} y se esperaba {exp.VersionEsperada}.");

        // Product is compared only when both sides have it; functional mode enforces its presence
        // later.
        if (!string.IsNullOrWhiteSpace(reporte.Producto)
            && !string.IsNullOrWhiteSpace(exp.ProductoEsperado)
            && !string.Equals(reporte.Producto.Trim(), exp.ProductoEsperado.Trim(), StringComparison.OrdinalIgnoreCase))
            return Fallo($"El reporte dice producto '{reporte.Producto}' y esta operacion es de " +
                         $"'{exp.ProductoEsperado}'.");

        // Confirma que el ejecutable que respondió es el del paquete recién instalado: sólo se compara
        // cuando llegan ambos valores, pero si no coinciden el reporte es inválido.
        if (!string.IsNullOrWhiteSpace(reporte.ExecutableSha256) &&
            !string.IsNullOrWhiteSpace(exp.ShaEjecutableEsperado) &&
            !Hashing.Coincide(reporte.ExecutableSha256, exp.ShaEjecutableEsperado))
            return Fallo("El SHA-256 del ejecutable que respondio no es el del binario instalado " +
                         "por esta actualizacion.");

        // Un error es siempre un fallo; un estado degradado sólo se admite desde una etapa que lo permita.
        var estado = reporte.Estado?.Trim() ?? "";

        if (string.Equals(estado, HealthCheckProtocol.EstadoError, StringComparison.OrdinalIgnoreCase))
            return Fallo("La aplicacion reporto un fallo de arranque: " + (reporte.Detalle ?? "(sin detalle)"));

        if (string.Equals(estado, HealthCheckProtocol.EstadoDegradado, StringComparison.OrdinalIgnoreCase))
        {
            // Degraded is a failure unless the stage allows degradation, since local checks had
            // not yet passed.
            if (!HealthCheckProtocol.Etapas.AdmiteDegradacion(reporte.Etapa))
                return Fallo(
                    "Estado degradado en la etapa " + (reporte.Etapa ?? "(sin etapa)") + ": todavia no se " +
                    "habian superado las validaciones locales, asi que es un fallo de la actualizacion.");

            // The operation's expected product takes precedence over what the report claims when
            // judging the dependency.
            var productoDeg = !string.IsNullOrWhiteSpace(exp.ProductoEsperado)
                                  ? exp.ProductoEsperado
                                  : reporte.Producto;
            if (!HealthCheckProtocol.EsProductoConocido(productoDeg))
                return Fallo(
                    "Estado degradado sin un producto conocido con el que contrastar la dependencia '" +
                    (reporte.Dependencia ?? "(ninguna)") + "'.");

            // Only one dependency per product may be degraded; any other, or none, is a failure.
            var esperada = HealthCheckProtocol.DependenciaEsperada(productoDeg!);
            if (!string.Equals(reporte.Dependencia?.Trim(), esperada, StringComparison.OrdinalIgnoreCase))
                return Fallo($"Dependencia degradada '{reporte.Dependencia ?? "(ninguna)"}' incompatible con el " +
                             $"producto '{productoDeg}' (unica admitida: '{esperada}').");

            // Degradar no sirve para sortear exigencias declaradas: también rige el manifiesto.
            var errorFuncDeg = ValidarExigenciasFuncionales(reporte, exp);
            if (errorFuncDeg != null) return Fallo(errorFuncDeg);
            return HealthCheckResult.De(HealthCheckOutcome.Degradada,
                reporte.Detalle ?? "Dependencia externa no disponible.",
                reporte.Etapa, reporte.Version, reporte.Dependencia, recibidos);
        }

        if (!string.Equals(estado, HealthCheckProtocol.EstadoOk, StringComparison.OrdinalIgnoreCase))
            return Fallo("Estado de salud desconocido: '" + estado + "'.");

        // De aquí en adelante es un estado Ok: la etapa decide si confirma o si todavía hay que esperar.
        if (HealthCheckProtocol.Etapas.EsProgreso(reporte.Etapa))
            return null; // intermedio legítimo: hay un reporte posterior en camino

        // An Ok report from a stage that is neither progress nor terminal is accepted only outside
        // functional mode.
        if (!HealthCheckProtocol.Etapas.EsTerminal(reporte.Etapa))
        {
            if (exp.ExigeFuncional)
                return Fallo("Etapa '" + (reporte.Etapa ?? "(ninguna)") + "' fuera del contrato y el manifiesto exige " +
                             "healthCheckMode=funcional: solo la etapa Healthy confirma esta version.");

            // Compatibilidad: etapa desconocida sin exigencia funcional; se acepta como confirmación.
            return HealthCheckResult.De(HealthCheckOutcome.ConfirmadaFuncional,
                reporte.Detalle ?? "Confirmacion recibida de un cliente con el protocolo antiguo.",
                reporte.Etapa, reporte.Version, recibidos: recibidos);
        }

        // Terminal Ok reports still have to meet the functional requirements before they confirm.
        var errorFunc = ValidarExigenciasFuncionales(reporte, exp);
        if (errorFunc != null) return Fallo(errorFunc);

        return HealthCheckResult.De(HealthCheckOutcome.ConfirmadaFuncional,
            reporte.Detalle ?? "Confirmacion funcional recibida.",
            reporte.Etapa, reporte.Version, recibidos: recibidos);
    }

    /// <summary>
    /// Con <c>healthCheckMode=funcional</c> se exige producto en el reporte y en la expectativa, y que
    /// el SHA-256 del ejecutable esté tanto en el reporte como en lo esperado.
    /// </summary>
    private static string? ValidarExigenciasFuncionales(HealthCheckReport reporte, HealthCheckExpectativa exp)
    {
        // Outside functional mode none of these fields is required.
        if (!exp.ExigeFuncional)
            return null;

        if (string.IsNullOrWhiteSpace(reporte.Producto))
            return "El manifiesto exige healthCheckMode=funcional y el reporte no declara producto.";

        if (string.IsNullOrWhiteSpace(exp.ProductoEsperado))
            return "El manifiesto exige healthCheckMode=funcional y la operacion no tiene producto.";

        // En modo funcional la identidad del binario no es opcional: el cliente tiene que haberlo
        // hasheado y el valor esperado debe existir; en otro modo sólo se comparan si llegan ambos.
        if (string.IsNullOrWhiteSpace(reporte.ExecutableSha256))
            return "El manifiesto exige healthCheckMode=funcional y el reporte no declara el SHA-256 del " +
                   "ejecutable que arranco.";
        if (string.IsNullOrWhiteSpace(exp.ShaEjecutableEsperado))
            return "El manifiesto exige healthCheckMode=funcional y no se pudo calcular el SHA-256 esperado " +
                   "del ejecutable de entrada.";

        return null;
    }

    /// <summary>Respuesta al reporte. Sin ella el cliente queda esperando a ciegas.</summary>
    private static async Task AcusarAsync(NamedPipeServerStream server)
    {
        try
        {
            // UTF-8 without BOM, so the client reads exactly "OK" with no leading marker bytes.
            var acuse = new StreamWriter(server, new UTF8Encoding(false), 1024, leaveOpen: true)
            { AutoFlush = true };
            await acuse.WriteLineAsync("OK");
            await acuse.FlushAsync();
        }
        catch
        {
            // Best-effort: un cliente del protocolo antiguo cierra sin leer respuesta.
        }
    }

    private static void Desconectar(NamedPipeServerStream server)
    {
        try { if (server.IsConnected) server.Disconnect(); }
        catch { /* el cliente ya se fue */ }
    }

    private static NamedPipeServerStream CrearServidor(string nombre)
    {
        var security = new PipeSecurity();
        // Authenticated users may only read and write; only SYSTEM gets full control of the pipe.
        security.AddAccessRule(new PipeAccessRule(
            new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
            PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
        security.AddAccessRule(new PipeAccessRule(
            new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
            PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

        // One instance only: a second server with the same name cannot be created while this one
        // exists.
        return NamedPipeServerStreamAcl.Create(
            nombre,
            PipeDirection.InOut,
            maxNumberOfServerInstances: 1,
            PipeTransmissionMode.Byte,
            PipeOptions.Asynchronous,
            inBufferSize: 0,
            outBufferSize: 0,
            security);
    }

    private static bool ComparacionSegura(string? a, string? b)
    {
        if (a == null || b == null) return false;
        var aBytes = Encoding.UTF8.GetBytes(a.Trim());
        var bBytes = Encoding.UTF8.GetBytes(b.Trim());
        // The length check runs first because FixedTimeEquals returns false for spans of different
        // lengths.
        return aBytes.Length == bBytes.Length && CryptographicOperations.FixedTimeEquals(aBytes, bBytes);
    }
}
