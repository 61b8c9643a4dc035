using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;

namespace Entidades.Client
{
    /// <summary>
    /// Consulta compartida del reenvío durable: solo una operación pendiente consulta
    /// su estado en el servidor antes de decidir el reenvío. Si la consulta falla,
    /// se devuelve true.
    /// </summary>
    internal static class DurableReenvioConsulta
    {
        internal const string SinConfirmar = "Sin confirmar: revise el historial antes de volver a registrar";

        internal static async Task<bool> NoReenviarAsync(DurableHttpOperation operation)
        {
            if (operation == null)
                return true;
            // Solo las operaciones pendientes requieren la consulta de estado.
            if (operation.State != DurableHttpOperationStates.Pending)
                return false;
            try
            {
                var client = new FacturaApiClient();
                var outcome = await client.ConsultarEstadoOperacionAsync(operation.OperationId)
                    .ConfigureAwait(false);
                return !FacturaApiClient.EstadoOperacionGrabada(outcome);
            }
            catch
            {
                return true;
            }
        }
    }
}
