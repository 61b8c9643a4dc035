/*
 * Caches one customer DataTable (Codigo, Nombre, CxC) per company key, filled from the customer
 * catalogue export call, behind a single lazily created shared instance. The sync and async
 * getters first look in the dictionary under a lock. On a miss or a forced refresh they fetch
 * outside the lock, then lock again to store the result. The background preload starts the async
 * path without awaiting it. Clear and ClearTodo drop entries so the next read fetches again.
 */
using Entidades.Client;
using System;
using System.Collections.Generic;
using System.Data;

namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Mantiene en RAM la tabla completa de clientes para facturación, por empresa.
    /// </summary>
    public sealed class CatalogoClientesCache
    {
        /// <summary>
        /// Lazy builds the instance once, on first access to Instancia, using its default
        /// thread-safe mode.
        /// </summary>
        private static readonly Lazy<CatalogoClientesCache> _instancia =
            new Lazy<CatalogoClientesCache>(() => new CatalogoClientesCache());

        public static CatalogoClientesCache Instancia => _instancia.Value;

        /// <summary>
        /// Guards every read and write of the dictionary; it is never held during the remote fetch,
        /// so a slow load does not block other readers.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Keys come from CacheTenant.Clave; a stored null counts as a miss.
        /// </summary>
        private readonly Dictionary<string, DataTable> _cachePorEmpresa = new Dictionary<string, DataTable>();

        private CatalogoClientesCache()
        {
        }

        public DataTable GetClientesFacturaTable(int codEmpresa, bool forzarRefresh)
        {
            return ObtenerOCargar(codEmpresa, forzarRefresh);
        }

        public async System.Threading.Tasks.Task<DataTable> GetClientesFacturaTableAsync(
            int codEmpresa,
            bool forzarRefresh)
        {
            return await ObtenerOCargarAsync(codEmpresa, forzarRefresh).ConfigureAwait(false);
        }

        /// <summary>Precarga sin bloquear la UI (al abrir formularios de factura).</summary>
        public void PrecargarBackground(int codEmpresa)
        {
            string clave = CacheTenant.Clave(codEmpresa);
            lock (_sync)
            {
                // Returns without starting a task if a table is already cached; two preloads
                // racing past this check may both fetch, and the recheck under the lock keeps the
                // first stored table.
                if (_cachePorEmpresa.TryGetValue(clave, out DataTable existente) && existente != null)
                    return;
            }

            // Not awaited; PrecargarCoreAsync catches and logs any failure, so the caller never
            // sees it.
            _ = PrecargarCoreAsync(codEmpresa);
        }

        private async System.Threading.Tasks.Task PrecargarCoreAsync(int codEmpresa)
        {
            try
            {
                await ObtenerOCargarAsync(codEmpresa, false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LogErrores.Log("CATCH_SILENCIADO_SIN_VARIABLE", ex, null, 2, "CATCH_SILENCIADO_SIN_VARIABLE");
            }
        }

        public void Refresh(int codEmpresa)
        {
            // Forces a fetch and overwrites the entry; the returned table is ignored.
            ObtenerOCargar(codEmpresa, true);
        }

        public void Clear(int codEmpresa)
        {
            string clave = CacheTenant.Clave(codEmpresa);
            lock (_sync)
            {
                _cachePorEmpresa.Remove(clave);
            }
        }

        public void ClearTodo()
        {
            lock (_sync)
            {
                _cachePorEmpresa.Clear();
            }
        }

        private DataTable ObtenerOCargar(int codEmpresa, bool forzarRefresh)
        {
            string clave = CacheTenant.Clave(codEmpresa);

            if (!forzarRefresh)
            {
                lock (_sync)
                {
                    if (_cachePorEmpresa.TryGetValue(clave, out DataTable cacheado) && cacheado != null)
                        return cacheado;
                }
            }

            // Blocks the calling thread until the export call finishes; if it throws, nothing is
            // stored and the old entry stays.
            DataTable tabla = ATabla(BusquedaTercerosApiClient.Clientes().CatalogoExportarAsync(codEmpresa).GetAwaiter().GetResult());

            lock (_sync)
            {
                // Another caller may have stored a table during the fetch; a non-forced call
                // returns that one and drops its own, so callers share one table, while a forced
                // call always overwrites.
                if (!forzarRefresh &&
                    _cachePorEmpresa.TryGetValue(clave, out DataTable yaExiste) &&
                    yaExiste != null)
                {
                    return yaExiste;
                }

                _cachePorEmpresa[clave] = tabla;
                return tabla;
            }
        }

        private async System.Threading.Tasks.Task<DataTable> ObtenerOCargarAsync(int codEmpresa, bool forzarRefresh)
        {
            string clave = CacheTenant.Clave(codEmpresa);

            if (!forzarRefresh)
            {
                lock (_sync)
                {
                    if (_cachePorEmpresa.TryGetValue(clave, out DataTable cacheado) && cacheado != null)
                        return cacheado;
                }
            }

            // Same flow as ObtenerOCargar, but awaits the call instead of blocking.
            DataTable tabla = ATabla(await BusquedaTercerosApiClient.Clientes().CatalogoExportarAsync(codEmpresa).ConfigureAwait(false));

            lock (_sync)
            {
                if (!forzarRefresh &&
                    _cachePorEmpresa.TryGetValue(clave, out DataTable yaExiste) &&
                    yaExiste != null)
                {
                    return yaExiste;
                }

                _cachePorEmpresa[clave] = tabla;
                return tabla;
            }
        }

        /// <summary>Misma forma que la tabla de clientes para facturas: Codigo, Nombre, CxC.</summary>
        private static DataTable ATabla(List<Entidades.Contracts.Dtos.ClienteGridDevDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.Add("Codigo", typeof(string));
            dt.Columns.Add("Nombre", typeof(string));
            dt.Columns.Add("CxC", typeof(double));
            foreach (var x in lista)
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "", (double)x.monto);
            return dt;
        }
    }
}
