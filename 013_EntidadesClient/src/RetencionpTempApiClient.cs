/*
 * Implements IRetencionpTempService over HTTP with routes under api/retencionp-temp: fetch one
 * record, add, modify, and get a number for a document type and company.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
  public class RetencionpTempApiClient : IRetencionpTempService
  {
      private readonly HttpClient _http;
      public RetencionpTempApiClient() : this(HttpFactory.Instance) { }
      public RetencionpTempApiClient(HttpClient http)
      {
          _http = http ?? throw new ArgumentNullException(nameof(http));
      }
      
      public async Task<RetencionpTempDto> Top1(int codRetencion, int codempresa)
      {
          using var resp = await _http.GetAsync($"api/retencionp-temp/top1?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
          // A 404 or 400 returns null so callers can treat the record as absent. Any other
          // non-success status throws.
          if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
          resp.EnsureSuccessStatusCode();
          return await resp.Content.ReadFromJsonAsync<RetencionpTempDto>().ConfigureAwait(false);
      }
      
      public async Task Agregar(RetencionpTempDto input)
      {
          // Agregar and Modificar post the whole DTO as JSON and read no body. Success is judged
          // only by the status code.
          using var resp = await _http.PostAsJsonAsync("api/retencionp-temp/agregar", input).ConfigureAwait(false);
          resp.EnsureSuccessStatusCode();
      }
      
      public async Task Modificar(RetencionpTempDto input)
      {
          using var resp = await _http.PostAsJsonAsync("api/retencionp-temp/modificar", input).ConfigureAwait(false);
          resp.EnsureSuccessStatusCode();
      }
      
      public async Task<int> ObtenerNumero(string tipodoc, int codempresa)
      {
          // A null document type is sent as empty, and the response body is read as a bare JSON
          // integer.
          using var resp = await _http.GetAsync($"api/retencionp-temp/obtener-numero?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
          resp.EnsureSuccessStatusCode();
          return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
      }
  }
}
