/*
 * Streams a local file to the hub as a numbered sequence of Base64 chunks over one SignalR
 * connection, and turns the hub's per-chunk acknowledgements, completion and error messages into
 * three .NET events. The constructor wires the callbacks, so handlers can be attached before
 * StartAsync. SendFileAsync needs a connected hub, and because it awaits each invocation the
 * chunks go out strictly in index order. Unlike the other bridges, this one has no retry loop or
 * cancellation source of its own and relies only on the automatic reconnect policy.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;

namespace SignalRBridge
{
    public class FileTransferProgressPayload
    {
        public string FileName { get; set; }
        public int ChunkIndex { get; set; }
        public int TotalChunks { get; set; }
    }

    /// <summary>
    /// The completion event and the error event both use this type; Success and Error carry
    /// whatever the hub sent in its message.
    /// </summary>
    public class FileTransferCompletedPayload
    {
        public string FileName { get; set; }
        public string SavedPath { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
    }

    public sealed class FileTransferHubBridgeClient : IDisposable
    {
        private readonly HubConnection _connection;

        public event Action<FileTransferProgressPayload> ProgresoRecibido;
        public event Action<FileTransferCompletedPayload> TransferenciaCompletada;
        public event Action<FileTransferCompletedPayload> TransferenciaFallida;

        public FileTransferHubBridgeClient(string hubUrl, Func<Task<string>> accessTokenProvider)
        {
            if (string.IsNullOrWhiteSpace(hubUrl))
            {
                throw new ArgumentException("HubUrl inválida", nameof(hubUrl));
            }

            _connection = new HubConnectionBuilder()
                .WithUrl(hubUrl, options =>
                {
                    if (accessTokenProvider != null)
                    {
                        options.AccessTokenProvider = accessTokenProvider;
                    }
                })
                .WithAutomaticReconnect(new ReintentoInfinito())
                .Build();

            _connection.On<FileTransferProgressPayload>("FileChunkAck", payload => ProgresoRecibido?.Invoke(payload));
            _connection.On<FileTransferCompletedPayload>("FileTransferCompleted", payload => TransferenciaCompletada?.Invoke(payload));
            _connection.On<FileTransferCompletedPayload>("FileTransferError", payload => TransferenciaFallida?.Invoke(payload));
        }

        public async Task StartAsync()
        {
            if (_connection.State != HubConnectionState.Disconnected)
            {
                return;
            }

            await _connection.StartAsync().ConfigureAwait(false);
        }

        public async Task StopAsync()
        {
            if (_connection.State == HubConnectionState.Disconnected)
            {
                return;
            }

            await _connection.StopAsync().ConfigureAwait(false);
        }

        public async Task SendFileAsync(string localFilePath, string ruc, int chunkSizeKb = 64)
        {
            var fileName = Path.GetFileName(localFilePath);
            var chunkSize = chunkSizeKb * 1024;
            var fileInfo = new FileInfo(localFilePath);
            // Example: a 150 KB file with the default 64 KB chunks gives 153600 / 65536 ≈ 2.34,
            // rounded up to 3 chunks of 64, 64 and 22 KB. An empty file gives 0, which is raised
            // to 1 below so the hub still receives a count it can complete.
            var total = (int)Math.Ceiling(fileInfo.Length / (double)chunkSize);
            if (total == 0)
            {
                total = 1;
            }

            var buffer = new byte[chunkSize];
            using (var fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var index = 0;
                int read;
                // The buffer is reused across reads. Each chunk is encoded to a new string and its
                // invocation awaited before the next read overwrites the buffer. Any invocation
                // failure ends the loop and propagates, and later chunks are not sent.
                while ((read = await fs.ReadAsync(buffer, 0, chunkSize).ConfigureAwait(false)) > 0)
                {
                    var chunkB64 = Convert.ToBase64String(buffer, 0, read);
                    await _connection.InvokeAsync("SendFileChunk", fileName, index, total, chunkB64, ruc).ConfigureAwait(false);
                    index++;
                }

                // An empty file never enters the loop, so one empty chunk with index 0 of total 1
                // is sent to announce it.
                if (index == 0)
                {
                    await _connection.InvokeAsync("SendFileChunk", fileName, 0, total, string.Empty, ruc).ConfigureAwait(false);
                }
            }
        }

        /// <summary>Sincrónico: ver nota en FacturaHubBridgeClient.</summary>
        public void Dispose()
        {
            try { _connection.DisposeAsync().AsTask().GetAwaiter().GetResult(); } catch { }
        }
    }
}
