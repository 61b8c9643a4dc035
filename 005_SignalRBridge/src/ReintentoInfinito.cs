/*
 * Delay ladder for SignalR's automatic reconnect: attempts 0 to 4 wait 0, 2, 5, 10 and 30 seconds,
 * and every later attempt waits 60. It never returns null, so reconnection never gives up.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;

namespace SignalRBridge
{
    internal sealed class ReintentoInfinito : IRetryPolicy
    {
        private static readonly TimeSpan[] Escalera =
        {
            TimeSpan.Zero,
            TimeSpan.FromSeconds(2),
            TimeSpan.FromSeconds(5),
            TimeSpan.FromSeconds(10),
            TimeSpan.FromSeconds(30),
        };

        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            if (retryContext.PreviousRetryCount < Escalera.Length)
            {
                return Escalera[retryContext.PreviousRetryCount];
            }

            return TimeSpan.FromSeconds(60);
        }
    }
}
