/*
 * Calls the mobile-window permissions API under a fixed root path, covering company and user
 * listings, one user's permissions and an atomic save. The GET calls share the GetAsync helper,
 * while the save builds its own request. Both pass the response through EnsureAsync before
 * deserializing, so a failed status raises UsuarioPermisosAdministracionHttpException carrying the
 * server's code and message when the body supplies them.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
namespace Entidades.Client { public sealed class PermisosVentanasMovilApiClient : IPermisosVentanasMovilService {
 private const string Root="api/administracion/permisos-ventanas-movil";
 private readonly HttpClient http;
 public PermisosVentanasMovilApiClient():this(HttpFactory.Instance){}
 public PermisosVentanasMovilApiClient(HttpClient client){http=client??throw new ArgumentNullException(nameof(client));}
 /// <summary>
 /// Shared by the three GET methods; the status check comes before reading, so an error body is
 /// never deserialized as T.
 /// </summary>
 private async Task<T> GetAsync<T>(string path){using var response=await http.GetAsync(path).ConfigureAwait(false);await EnsureAsync(response).ConfigureAwait(false);return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);}
public Task<List<EmpresaVentanasMovilDto>> EmpresasAsync()=>GetAsync<List<EmpresaVentanasMovilDto>>($"{Root}/empresas");
public Task<List<UsuarioVentanasMovilListaDto>> UsuariosAsync(int codempresa)=>GetAsync<List<UsuarioVentanasMovilListaDto>>($"{Root}/usuarios?codempresa={codempresa}");
public Task<PermisosVentanasMovilDto> ObtenerAsync(int usuarioId,int codempresa)=>GetAsync<PermisosVentanasMovilDto>($"{Root}/usuarios/{usuarioId}?codempresa={codempresa}");
/// <summary>
/// Validation runs before any network call: a null input, or an IdempotencyKey that does not parse
/// as a GUID, throws at once. The key is then passed with the request to
/// IdempotencyKeyHelper.ApplyExact before sending.
/// </summary>
public async Task<PermisosVentanasMovilDto> GuardarAsync(GuardarVentanasMovilDto input){if(input==null)throw new ArgumentNullException(nameof(input));if(!Guid.TryParse(input.IdempotencyKey,out _))throw new ArgumentException("Clave de operacion requerida.");using var request=new HttpRequestMessage(HttpMethod.Post,$"{Root}/usuarios/{input.UsuarioId}/guardar-atomico");request.Content=JsonContent.Create(input);IdempotencyKeyHelper.ApplyExact(request,input.IdempotencyKey);using var response=await http.SendAsync(request).ConfigureAwait(false);await EnsureAsync(response).ConfigureAwait(false);return await response.Content.ReadFromJsonAsync<PermisosVentanasMovilDto>().ConfigureAwait(false);}
 /// <summary>
 /// Starts from an empty code and a fixed Spanish message. If the error body is not valid JSON, the
 /// JsonException is swallowed and those defaults are kept, so the exception is still thrown with
 /// the status code.
 /// </summary>
 private static async Task EnsureAsync(HttpResponseMessage response){if(response.IsSuccessStatusCode)return;string code="";string message="El servidor rechazo la solicitud de permisos.";try{using var document=JsonDocument.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));if(document.RootElement.TryGetProperty("message",out var msg))message=msg.GetString();if(document.RootElement.TryGetProperty("code",out var c))code=c.GetString();}catch(JsonException){}throw new UsuarioPermisosAdministracionHttpException(response.StatusCode,code,message);}
} }
