/*
 * Entry point of a windowless worker. It sets process-wide TLS and connection defaults, parses the
 * arguments, wires the repository, processor, state store and logger into the background service,
 * and creates the update monitor. With --once it checks for updates and then runs one processing
 * pass; otherwise both loops run concurrently until Ctrl+C cancels the shared token. It exits with
 * 0 on normal end or cancellation, and with 1 after logging any other exception.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal static class Program
    {
        [STAThread]
        private static async Task<int> Main(string[] args)
        {
            // These ServicePointManager settings apply to every later web connection in the
            // process, so they are set before any service is created.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 20;
            // Proceso sin ventana: los errores de SQL de DBAccess se registran sin MessageBox.
            DBAccess.UiAmbient.ModoSilencioso = true;

            WorkerOptions options = WorkerOptions.Parse(args);
            WorkerFileLogger logger = new WorkerFileLogger();
            CancellationTokenSource cts = new CancellationTokenSource();

            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs eventArgs)
            {
                // Setting Cancel keeps the process running after Ctrl+C, so the token can unwind
                // both loops and the finally block still runs.
                eventArgs.Cancel = true;
                cts.Cancel();
            };

            try
            {
                DocumentoElectronicoBackgroundService service = new DocumentoElectronicoBackgroundService(
                    options,
                    new PendingDocumentRepository(),
                    new DocumentoElectronicoProcessor(logger),
                    new PendingDocumentStateStore(),
                    logger);

                WorkerAutoUpdateService updateService = new WorkerAutoUpdateService(options, logger);

                logger.Info(
                    "MAIN",
                    "Servicio iniciado. Modo=" + (options.RunOnce ? "once" : "loop") +
                    ", Usuario=" + (options.CurrentUser ?? string.Empty) +
                    ", MainProcessId=" + (options.MainProcessId.HasValue ? options.MainProcessId.Value.ToString() : "N/D"));

                if (options.RunOnce)
                {
                    await updateService.CheckForUpdatesAsync(cts.Token).ConfigureAwait(false);
                    await service.RunOnceAsync(cts.Token).ConfigureAwait(false);
                }
                else
                {
                    Task processingTask = service.RunAsync(cts.Token);
                    Task updateTask = updateService.RunAsync(cts.Token);
                    // WhenAll waits for both loops. After the token is cancelled, a cancelled task
                    // surfaces as an OperationCanceledException and maps to exit code 0 below.
                    await Task.WhenAll(processingTask, updateTask).ConfigureAwait(false);
                }

                logger.Info("MAIN", "Servicio finalizado.");
                return 0;
            }
            catch (OperationCanceledException)
            {
                logger.Info("MAIN", "Servicio cancelado.");
                return 0;
            }
            catch (Exception ex)
            {
                logger.Error("MAIN", ex);
                return 1;
            }
            finally
            {
                cts.Dispose();
            }
        }
    }
}
