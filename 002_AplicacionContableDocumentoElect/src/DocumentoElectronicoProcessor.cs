/*
 * Authorizes one pending electronic document. It writes company and user values into static global
 * members by reflection, then runs the authorization method for the document type on a thread-pool
 * thread and waits up to 90 seconds. The result is that method's string, or a marker for a missing
 * signature file, a timeout or an unsupported type. A static task keeps any authorization
 * abandoned by the timeout. The next call waits for it before overwriting the globals, so the
 * abandoned call is not still reading them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AplicacionContable.FE.Fe;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class DocumentoElectronicoProcessor
    {
        private readonly WorkerFileLogger _logger;

        // Authorization abandoned by a timeout that may still be reading the static globals.
        private static Task _pendingAuthorization = Task.FromResult(0);

        // Inicializa el procesador con el logger compartido del worker.
        public DocumentoElectronicoProcessor(WorkerFileLogger logger)
        {
            _logger = logger;
        }

        // Configura el contexto de globales y ejecuta el proceso de autorizacion para un documento pendiente.
        public async Task<string> ProcessAsync(PendingDocument document, CompanySettings company, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            _logger.Info("PROCESS", "Inicializando contexto para " + document.Key + ", Usuario=" + (document.RequestedByUser ?? string.Empty));
            // The task is copied to a local so the check and the wait use the same task.
            // Task.Delay with an infinite time ends only on cancellation. The wait therefore lasts
            // until the abandoned authorization finishes or the token is cancelled; in the second
            // case the method throws before touching the globals.
            Task pendiente = _pendingAuthorization;
            if (!pendiente.IsCompleted)
            {
                await Task.WhenAny(pendiente, Task.Delay(Timeout.Infinite, cancellationToken)).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
            }
            // The globals are set before the authorizer is created and run, so it starts with this
            // document's company, environment and user in place.
            InitializeGlobals(company, document.RequestedByUser);

            AutorizacionWorkerDoc autorizador = new AutorizacionWorkerDoc();
            autorizador.rutaautorizado = company.RutaAutorizado;
            autorizador.rutalogo = company.RutaLogo;
            autorizador.rutafirma = company.RutaFirma;

            // Invariant culture gives the date as four-digit year, month and day joined by
            // hyphens, and keeps the id free of culture-specific formatting, whatever the machine
            // settings.
            string fechaTexto = document.EmissionDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string idTexto = document.IdDoc.ToString(CultureInfo.InvariantCulture);

            string rutaFirmaLog = company.RutaFirma ?? "(vacía)";
            // A signature path that is null, empty or points to no existing file stops processing
            // before any authorization and returns SIN_FIRMA.
            bool firmaExiste = !string.IsNullOrEmpty(company.RutaFirma) && File.Exists(company.RutaFirma);
            _logger.Info("PROCESS", "RutaFirma=" + rutaFirmaLog + " | Existe=" + firmaExiste);
            _logger.Info("PROCESS", "RutaAutorizado=" + (company.RutaAutorizado ?? "(vacía)"));

            if (!firmaExiste)
            {
                _logger.Warn("PROCESS", "FALLO CRITICO: El archivo de firma digital no existe o la ruta está vacía. Documento " + document.Key + " abortado.");
                return "SIN_FIRMA";
            }

            Task<string> authTask;
            // Each supported type calls its own authorizer method and passes its own type number.
            // Any TypeOp value other than 1, 2, 3, 4 and 6 returns TIPO_NO_SOPORTADO without
            // running anything.
            switch (document.TypeOp)
            {
                case 1:
                    _logger.Info("PROCESS", "[1/3] crearFactura + QueryFirst + procesarComprobante para " + document.DocumentNumber);
                    // Task.Run moves the synchronous call off the caller's thread, so the timeout
                    // below can stop waiting for it.
                    authTask = Task.Run(() => autorizador.AutorizaFacturaPOS(idTexto, 1, company.EnvironmentId, document.IdDoc, document.DocumentNumber, fechaTexto));
                    break;
                case 2:
                    _logger.Info("PROCESS", "[1/3] crearLiquidacion + QueryFirst + procesarComprobante (Liquidacion) para " + document.DocumentNumber);
                    authTask = Task.Run(() => autorizador.AutirizarLiquid(idTexto, 2, company.EnvironmentId, document.IdDoc, document.DocumentNumber, fechaTexto));
                    break;
                case 3:
                    _logger.Info("PROCESS", "[1/3] crearFactura + QueryFirst + procesarComprobante (retencion) para " + document.DocumentNumber);
                    authTask = Task.Run(() => autorizador.AutorizarRetencion(idTexto, 3, company.EnvironmentId, document.IdDoc, document.DocumentNumber, fechaTexto));
                    break;
                case 4:
                    _logger.Info("PROCESS", "Autorizando nota de credito " + document.DocumentNumber + ".");
                    authTask = Task.Run(() => autorizador.AutorizaNC(idTexto, 4, company.EnvironmentId, document.IdDoc, document.DocumentNumber, fechaTexto));
                    break;
                case 6:
                    _logger.Info("PROCESS", "Autorizando guia " + document.DocumentNumber + ".");
                    authTask = Task.Run(() => autorizador.AutirizarGuia(idTexto, 6, company.EnvironmentId, document.IdDoc, document.DocumentNumber, fechaTexto));
                    break;
                default:
                    authTask = Task.FromResult("TIPO_NO_SOPORTADO");
                    break;
            }

            // The timeout delay also carries the cancellation token. On cancellation it completes
            // as cancelled and WhenAny returns it, so the document is reported as TIEMPO_EXCEDIDO
            // and the authorization is kept as pending, rather than an exception being thrown.
            Task timeoutTask = Task.Delay(TimeSpan.FromSeconds(90), cancellationToken);
            Task completedTask = await Task.WhenAny(authTask, timeoutTask).ConfigureAwait(false);

            string respuesta;
            if (completedTask == timeoutTask)
            {
                // On a timeout the authorization task keeps running in the background; its result
                // and any exception are not observed. The next document waits for it before
                // setting the globals.
                _pendingAuthorization = authTask;
                _logger.Warn("PROCESS", "Tiempo excedido (90s) procesando " + document.Key + ". Posible bloqueo infinito de red en DorraVio.");
                respuesta = "TIEMPO_EXCEDIDO";
            }
            else
            {
                // Awaiting the finished task returns its string, or passes any exception from the
                // authorizer on to the caller.
                respuesta = await authTask.ConfigureAwait(false);
            }

            _logger.Info("PROCESS", "Procesado " + document.Key + " => " + (respuesta ?? string.Empty));
            return respuesta;
        }

        /// <summary>
        /// Inicializa AplicacionContable.VariablesGlobales via reflection,
        /// tomando el tipo desde el ensamblado de Bradaren, donde está la clase que lee AutorizacionWorkerDoc.
        /// </summary>
        private static void InitializeGlobals(CompanySettings company, string currentUser)
        {
            // Passing true makes a missing type throw instead of returning null, so no
            // authorization runs with the globals unset.
            Assembly feAssembly = typeof(VariablesGlobales).Assembly;
            Type globalsType = feAssembly.GetType("AplicacionContable.VariablesGlobales", true);

            // SetValue throws if a member's type cannot hold the value given, so a type mismatch
            // stops the document before authorization.
            SetGlobal(globalsType, "CodEmpresa",    company.CompanyId);
            SetGlobal(globalsType, "Ambiente",      company.EnvironmentId);
            SetGlobal(globalsType, "NombreEmpresa", company.CompanyName ?? string.Empty);
            SetGlobal(globalsType, "RUC",           company.Ruc ?? string.Empty);
            SetGlobal(globalsType, "Usuario",       currentUser ?? string.Empty);
        }

        /// <summary>
        /// Asigna un miembro (propiedad o campo) en VariablesGlobales buscando por nombre.
        /// </summary>
        private static void SetGlobal(Type globals, string memberName, object value)
        {
            // Static members of any visibility are searched. A property with the name wins over a
            // field, and a name matching neither is skipped without error.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic;

            PropertyInfo prop = globals.GetProperty(memberName, flags);
            if (prop != null)
            {
                prop.SetValue(null, value, null);
                return;
            }

            FieldInfo field = globals.GetField(memberName, flags);
            if (field != null)
            {
                field.SetValue(null, value);
            }
        }
    }
}
