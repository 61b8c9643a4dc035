/*
 * Decides whether the machine can reach the Internet, first through a network-availability
 * callback and then through HTTPS GET probes sent one at a time, each with its own timeout. The
 * first probe that returns any HTTP response ends the check as Available, while a probe that times
 * out or fails in transport passes control to the next. When no probe answers, the result is
 * Indeterminate if any failure involved TLS, authentication or an unclassified exception, and
 * NoInternet otherwise. Instances built with the short constructor share one static HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public sealed class InternetConnectivityResult
    {
        public InternetConnectivityResult(InternetConnectivityStatus status, string diagnosticCode)
        {
            Status = status;
            // A null code becomes "unknown", so consumers can always read a non-null string.
            DiagnosticCode = diagnosticCode ?? "unknown";
        }

        public InternetConnectivityStatus Status { get; }

        public string DiagnosticCode { get; }
    }

    public sealed class InternetConnectivityService
    {
        private static readonly HttpClient SharedClient = CreateSharedClient();

        private readonly HttpClient _http;
        private readonly IReadOnlyList<Uri> _probeUris;
        private readonly TimeSpan _perProbeTimeout;
        private readonly Func<bool> _networkAvailable;

        public InternetConnectivityService(IEnumerable<Uri> probeUris, TimeSpan perProbeTimeout)
            : this(SharedClient, probeUris, perProbeTimeout, NetworkInterface.GetIsNetworkAvailable)
        { }

        public InternetConnectivityService(
            HttpClient http,
            IEnumerable<Uri> probeUris,
            TimeSpan perProbeTimeout,
            Func<bool> networkAvailable)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            // Only absolute https addresses are kept, duplicates are removed and the given order
            // is preserved, which is the order VerifyAsync tries them in. Relative or http entries
            // are dropped silently rather than rejected.
            _probeUris = (probeUris ?? Enumerable.Empty<Uri>())
                .Where(uri => uri != null && uri.IsAbsoluteUri && string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                .Distinct()
                .ToArray();
            if (_probeUris.Count == 0) throw new ArgumentException("Se requiere al menos un destino HTTPS para comprobar Internet.", nameof(probeUris));
            if (perProbeTimeout <= TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(perProbeTimeout));
            _perProbeTimeout = perProbeTimeout;
            // A null callback falls back to the system check instead of throwing.
            _networkAvailable = networkAvailable ?? NetworkInterface.GetIsNetworkAvailable;
        }

        public async Task<InternetConnectivityResult> VerifyAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // Only a definite false short-circuits; true still goes on to the probes.
                if (!_networkAvailable()) return new InternetConnectivityResult(InternetConnectivityStatus.NoInternet, "network_interface_unavailable");
            }
            catch { /* Windows can deny interface enumeration; the external probes remain authoritative. */ }

            bool ambiguousFailure = false;
            foreach (var uri in _probeUris)
            {
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                {
                    // The linked source lets one probe expire after _perProbeTimeout without
                    // cancelling the caller's token, and the catch filters below tell the two
                    // apart.
                    timeout.CancelAfter(_perProbeTimeout);
                    try
                    {
                        // Any status counts, including 4xx and 5xx, because headers coming back
                        // already show that a remote host answered; ResponseHeadersRead avoids
                        // downloading the body.
                        using (await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timeout.Token).ConfigureAwait(false))
                            return new InternetConnectivityResult(InternetConnectivityStatus.Available, "external_http_response");
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) { throw; }
                    catch (OperationCanceledException) { continue; } // Only this independent probe exceeded its quota.
                    catch (Exception ex) when (IsTransportFailure(ex))
                    {
                        if (IsAmbiguousTransportFailure(ex)) ambiguousFailure = true;
                        continue;
                    }
                    catch
                    {
                        // HttpClient can wrap WinHTTP/TLS/proxy failures outside the narrow transport exception family.
                        ambiguousFailure = true;
                        continue;
                    }
                }
            }
            // With two probes, a timeout on the first and a certificate failure on the second give
            // Indeterminate, while two timeouts give NoInternet.
            return ambiguousFailure
                ? new InternetConnectivityResult(InternetConnectivityStatus.Indeterminate, "external_probe_ambiguous")
                : new InternetConnectivityResult(InternetConnectivityStatus.NoInternet, "external_probes_unreachable");
        }

        private static HttpClient CreateSharedClient()
        {
            // Redirects are not followed, so a 3xx from a probe already counts as a response and
            // never leads to another host.
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }, disposeHandler: true);
            client.Timeout = Timeout.InfiniteTimeSpan; // Each request uses its own linked timeout.
            return client;
        }

        private static bool IsTransportFailure(Exception exception)
        {
            // Walks the whole inner-exception chain, so any of these types at any depth classifies
            // the failure as transport.
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is HttpRequestException || current is WebException || current is SocketException || current is IOException || current is AuthenticationException)
                    return true;
            }
            return false;
        }

        private static bool IsAmbiguousTransportFailure(Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                // A failed certificate/TLS handshake proves the endpoint was reached but not that Internet is absent.
                if (current is AuthenticationException) return true;
                if (current is WebException web && (web.Status == WebExceptionStatus.TrustFailure || web.Status == WebExceptionStatus.SecureChannelFailure))
                    return true;
            }
            return false;
        }
    }
}
