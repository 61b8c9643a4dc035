using System;
using System.Threading;
using System.Threading.Tasks;

namespace AplicacionContable
{
    /// <summary>
    /// Ejecuta fuera del hilo de la pantalla una lectura de disco o de red y devuelve su resultado.
    /// </summary>
    public static class UiAsyncOperations
    {
        public static Task<T> RunIoAsync<T>(Func<T> operacion, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(operacion, cancellationToken);
        }
    }
}
