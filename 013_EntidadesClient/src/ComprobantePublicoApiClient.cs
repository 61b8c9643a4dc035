/*
 * Asks the server for the URL of a document identified by an operation type and a document id, and
 * returns it as a string. ObtenerUrl turns every failure path into an empty string instead of
 * throwing: bad arguments, a non-success status, a null body and any exception. The reply is read
 * as a small JSON object, and only its url field is returned.
 */
using Entidades.Contracts.Services;
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class ComprobantePublicoApiClient : IComprobantePublicoService
    {
        private readonly System.Net.Http.HttpClient _http;

        public ComprobantePublicoApiClient() : this(HttpFactory.Instance) { }

        public ComprobantePublicoApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<string> ObtenerUrl(int tipoOp, long idDoc)
        {
            // Zero or negative values return "" without sending any request, e.g. tipoOp 0 or
            // idDoc -1.
            if (tipoOp <= 0 || idDoc <= 0) return "";
            try
            {
                var path = $"api/fe/comprobante-publico/url?tipoOp={tipoOp}&idDoc={idDoc}";
                using (var resp = await _http.GetAsync(path).ConfigureAwait(false))
                {
                    if (!resp.IsSuccessStatusCode) return "";
                    var data = await resp.Content.ReadFromJsonAsync<RespuestaUrl>().ConfigureAwait(false);
                    return data?.url ?? "";
                }
            }
            catch
            {
                // Network, timeout and JSON errors all end here, so the caller gets "" both for a
                // failure and for an absent URL.
                return "";
            }
        }

        /// <summary>
        /// Shape of the JSON reply. ObtenerUrl reads only url from it.
        /// </summary>
        private sealed class RespuestaUrl
        {
            public string token { get; set; }
            public string url { get; set; }
        }
    }
}
