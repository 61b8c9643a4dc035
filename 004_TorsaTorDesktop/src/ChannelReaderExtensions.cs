using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;

namespace TorsaTor.Desktop;

/// <summary>
/// <c>ChannelReader.ReadAllAsync</c> no está en la versión de System.Threading.Channels
/// para .NET Framework; esta hace lo mismo.
/// </summary>
internal static class ChannelReaderExtensions
{
    public static async IAsyncEnumerable<T> ReadAllAsync<T>(this ChannelReader<T> reader,
        [EnumeratorCancellation] CancellationToken ct = default)
    {
        while (await reader.WaitToReadAsync(ct).ConfigureAwait(false))
            while (reader.TryRead(out var item))
                yield return item;
    }
}
