/*
 * Saves, for one usuario, a full list of empresas, sucursales, almacenes or tiposAjuste, each
 * posted as one DTO to its own guardar route through EnviarAsync. Null usuario values become empty
 * strings and null lists become empty lists before sending. EnviarAsync sends with
 * HttpFactory.GuardadoInstance, applies IdempotencyKeyHelper to each request, and reports failure
 * as an InvalidOperationException carrying the text ApiErrorHelper reads from the response.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class PermisosPestanas
    {
        /// <summary>
        /// The public methods only shape the DTO and return the task from EnviarAsync unawaited.
        /// </summary>
        public static Task<PermisosPestanaGuardarResultDto> GuardarEmpresasAsync(string usuario, List<int> empresas)
        {
            return EnviarAsync("api/permiso-empresa/guardar-atomico",
                new PermisoEmpresaGuardarAtomicoInputDto
                {
                    usuario = usuario ?? "",
                    empresas = empresas ?? new List<int>()
                });
        }

        public static Task<PermisosPestanaGuardarResultDto> GuardarSucursalesAsync(string usuario, int codempresa, List<string> sucursales)
        {
            return EnviarAsync("api/permiso-empresa/guardar-sucursales-atomico",
                new PermisoSucursalGuardarAtomicoInputDto
                {
                    usuario = usuario ?? "",
                    codempresa = codempresa,
                    sucursales = sucursales ?? new List<string>()
                });
        }

        public static Task<PermisosPestanaGuardarResultDto> GuardarAlmacenesAsync(string usuario, int codempresa, List<PermisosAlmacenGuardarItemDto> almacenes)
        {
            return EnviarAsync("api/permisos-almacen/guardar-atomico",
                new PermisosAlmacenGuardarAtomicoInputDto
                {
                    usuario = usuario ?? "",
                    codempresa = codempresa,
                    almacenes = almacenes ?? new List<PermisosAlmacenGuardarItemDto>()
                });
        }

        public static Task<PermisosPestanaGuardarResultDto> GuardarTiposAjusteAsync(string usuario, int codempresa, List<string> tiposAjuste)
        {
            return EnviarAsync("api/permisos-tipo-ajuste/guardar-atomico",
                new PermisosTipoAjusteGuardarAtomicoInputDto
                {
                    usuario = usuario ?? "",
                    codempresa = codempresa,
                    tiposAjuste = tiposAjuste ?? new List<string>()
                });
        }

        /// <summary>
        /// The request is built as an HttpRequestMessage so IdempotencyKeyHelper.Apply can act on
        /// it before SendAsync.
        /// </summary>
        private static async Task<PermisosPestanaGuardarResultDto> EnviarAsync<T>(string ruta, T input)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, ruta) { Content = JsonContent.Create(input) };
            IdempotencyKeyHelper.Apply(req);
            using (var resp = await HttpFactory.GuardadoInstance.SendAsync(req).ConfigureAwait(false))
            {
                // A non-success status does not raise HttpRequestException. The error text is read
                // from the response first and becomes the InvalidOperationException message.
                if (!resp.IsSuccessStatusCode)
                    throw new InvalidOperationException(await ApiErrorHelper.LeerMensajeTextoAsync(resp).ConfigureAwait(false));

                // A JSON null body is treated as success: the method returns a new result with
                // success = true.
                return await resp.Content.ReadFromJsonAsync<PermisosPestanaGuardarResultDto>().ConfigureAwait(false)
                    ?? new PermisosPestanaGuardarResultDto { success = true };
            }
        }
    }
}
