using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente del catálogo de Proveedores: representa <c>App.ApiProveedor.Proveedor</c>.
    /// La lógica SQL (incl. GuardarAtomico, datos laborales, unicidad de RUC y auditoría del aviso)
    /// vive centralizada en la API; aquí solo conversión DTO ⇄ DataTable y delegación.
    /// Tipado API: las coerciones ToType* desaparecieron; los contadores y flags llegan
    /// con el tipo C# real (int/decimal/bool) y se usan directamente.
    /// Accesibilidad: el original fue <c>Public Class Proveedor</c> (pública).
    /// La API completa se conserva; los métodos que retornaban DataTable (lista/cbo) quedan
    /// marcados <see cref="ObsoleteAttribute"/> como error: la capa de datos VB agregaba un
    /// ORDER BY de nombre sobre toda la tabla en cada llamada. El buscador de terceros
    /// (AplicacionContable.Utilidades.BuscadorTercero) ya no los usa — busca en el servidor.
    /// </summary>
    public class Proveedor
    {
        #region API completa (conservada)

        /// <summary>
        /// Convierte un <see cref="ProveedorTablaDto"/> en un <see cref="DataTable"/> para las UIs legacy.
        /// </summary>
        /// <param name="tabla">Tabla tipada desde la API (puede ser null).</param>
        internal static System.Data.DataTable MovBancoCatalogo_ToDataTable(Entidades.Contracts.Dtos.ProveedorTablaDto tabla) =>
            ToDt(tabla);

        /// <summary>
        /// Cantidad de registros de la empresa (COUNT(*) en el servidor).
        /// Nombre dual sync/async:
        /// CantRegAsync es el método real y CantReg un puente sync .GetAwaiter().GetResult()
        /// para los call sites legacy (p. ej. ComprasNvo.Paginador).
        /// Origen VB: Proveedores.CantReg.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Cantidad de registros.</returns>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Proveedor.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Obtiene todos los proveedores de la empresa como <see cref="DataTable"/> (campos base del servicio).
        /// Nombre dual sync/async:
        /// ObtenerTodosAsync es el método real y ObtenerTodos un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (p. ej.
        /// ComprasNvo.Paginador).
        /// Origen VB: Proveedores.ObtenerTodos.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores tipada (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Proveedor.ObtenerTodos(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Obtiene los proveedores con sus banderas de grilla (codigo, nombre, razonsocial, ruc, tlfn, tipo_Desc,
        /// cuentaContable, cuentaPasivo [atómica 20260619], correo, Tipo_Proveedor, RetenerSujeto,
        /// Credito, condicion, FechaPago).
        /// Nombre dual sync/async:
        /// ObtenerTodosGridControlAsync es el método real y ObtenerTodosGridControl un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (p. ej.
        /// MaestroProveedores, Compras_frm.FrmNuevoNuevo).
        /// Origen VB: Proveedores.ObtenerTodosGridControl.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores tipada para la grilla de mantenimiento (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> ObtenerTodosGridControlAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Proveedor.ObtenerTodosGridControl(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Grilla de proveedores para el contable con columnas reales de proveedores (reducción
        /// de datos): el WCF antes reusaba la tabla de TERCEROS, por lo que el campo
        /// Cat_Nro_3 salía como "Localidad" y vaciaba la columna "Fecha de Pago" de la grilla de compras.
        /// Columnas: codproveedor, nombre, razonsocial, ruc, tlfn [atómica 20260619: tel1+tel2],
        /// tipo_Desc, cuentaContable, cuentaPasivo, correo_Electronico,
        /// credito, condicion, [atómica 20260619: Tipo_Proveedor, RetenerSujeto],
        /// Cat_Nro_3 (Fecha de Pago).
        /// Nombre dual sync/async:
        /// ObtenerTodosGridControl2Async es el método real y ObtenerTodosGridControl2 un puente
        /// sync .GetAwaiter().GetResult() para los call sites legacy (p. ej.
        /// Contabilidad.Compras_frm.FrmNuevoNuevo).
        /// Origen VB: Proveedores.ObtenerTodosGridControl2.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores tipada para la grilla del contable (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> ObtenerTodosGridControl2Async(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Proveedor.ObtenerTodosGridControl2(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Grilla paginada de proveedores del maestro:
        /// delega al procedimiento Obtener_GridProveedores (búsqueda en BD). Retorna un DataSet
        /// con la misma estructura que consume el VB: tabla <c>Datos</c> (columnas
        /// codproveedor, nombre, razonsocial, ruc, tlfn, tipo_Desc, correo_Electronico, credito,
        /// aux, direccion, contacto, exterior, tipo — se retiró
        /// `bloqueo` y la tabla incluye `cat_nro_3` = Fecha de Pago)
        /// y tabla <c>Metadatos</c>
        /// (TotalRegistros, TotalPaginas, PaginaActual, TamanoPagina) — ambas en orden inicial.
        /// Nombre dual sync/async:
        /// ObtenerPaginadoAsync es el método real y ObtenerPaginado un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (Compras/Proveedor_frm,
        /// MaestroProveedores).
        /// </summary>
        /// <param name="filtro">Filtro de búsqueda y criterio de orden (null = página 1, DESC).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>DataSet con <c>Datos</c> y <c>Metadatos</c>; nunca null.</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataSet> ObtenerPaginadoAsync(ProveedorPaginadoFiltroDto filtro, int codempresa)
        {
            ProveedorPaginadoResultDto result = await ServiceLocator.Proveedor.ObtenerGridPaginadoAsync(
                new ProveedorPaginadoInputDto
                {
                    Filtro = filtro ?? new ProveedorPaginadoFiltroDto(),
                    Codempresa = codempresa
                }).ConfigureAwait(false) ?? new ProveedorPaginadoResultDto();

            return PaginadoToDs(result);
        }

        /// <summary>
        /// Proveedores para combo, columnas codproveedor y nombre (reducción de datos):
        /// reemplaza al legacy 'ObtenerTodosNuevo' (cbomCompras_1). Equivale a
        /// Obtener_CboProveedor.
        /// Nombre dual sync/async:
        /// CboProveedorLegacyAsync es el método real y CboProveedorLegacy un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.CboProveedor.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorLegacyAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedor(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores para combo por criterio de materia prima (filtro por nombre).
        /// Nombre dual sync/async:
        /// CboProveedorMPAsync es el método real y CboProveedorMP un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.CboProveedorMP.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorMPAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorMP(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores por categoría para combo.
        /// Nombre dual sync/async:
        /// CboProveedorAsync es el método real y CboProveedor un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (p. ej. cts_frm.PagaCheques_frm).
        /// Origen VB: Proveedores.CboProveedor(cat).
        /// </summary>
        /// <param name="categoria">Categoría (cat1/cat2/cat3/cat4/cat5).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores de la categoría (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorAsync(string categoria, int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorPorCategoria(categoria ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores nacionales (excluye cat3 = 'L') para combo.
        /// Nombre dual sync/async:
        /// CboProveedorNacionalLegacyAsync es el método real y CboProveedorNacionalLegacy un
        /// puente sync .GetAwaiter().GetResult() para los call sites legacy (p. ej.
        /// Filtros.DatosBancoProveedoresProvi).
        /// Origen VB: Proveedores.CboProveedorNacional.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores nacionales (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacionalLegacyAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacional(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores empresa '01' sin cuentas por pagar asociadas (con RIF).
        /// Nombre dual sync/async:
        /// CboProveedorNacional_sinCxPAsync es el método real y
        /// CboProveedorNacional_sinCxP un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy (p. ej. cts_frm.Rebajar_Cheque_frm). Origen VB: Proveedores.CboProveedorNacional_sinCxP.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacional_sinCxPAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacional_sinCxP(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores marcados como caja chica.
        /// Nombre dual sync/async:
        /// CboObtenerCajaChicaAsync es el método real y CboObtenerCajaChica un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.CboObtenerCajaChica.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores caja chica (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboObtenerCajaChicaAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboObtenerCajaChica(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores empresa '01' + categoría, sin CxP asociada.
        /// Nombre dual sync/async:
        /// CboProveedorNacional_sinCxPCategoriaAsync es el método real y
        /// CboProveedorNacional_sinCxPCategoria un puente sync .GetAwaiter().GetResult() para
        /// los call sites legacy (p. ej. cts_frm.Rebajar_Cheque_frm). Origen VB:
        /// Proveedores.CboProveedorNacional_sinCxP(cat).
        /// </summary>
        /// <param name="categoria">Categoría (cat1/cat2/cat3/cat4/cat5).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacional_sinCxPCategoriaAsync(string categoria, int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacional_sinCxPCategoria(categoria ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores nacionales por categoría.
        /// Nombre dual sync/async:
        /// CboProveedorNacionalAsync es el método real y CboProveedorNacional un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (p. ej. cts_frm.PagaCheques_frm).
        /// Origen VB: Proveedores.CboProveedorNacional(cat).
        /// </summary>
        /// <param name="categoria">Categoría (cat1..cat5).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacionalAsync(string categoria, int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacionalPorCategoria(categoria ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores nacionales filtrados por dos categorías.
        /// Nombre dual sync/async:
        /// CboProveedorNacional_Cat2Async es el método real y
        /// CboProveedorNacional_Cat2 un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy (p. ej. Rebajar_Cheque_frm). Origen VB:
        /// Proveedores.CboProveedorNacional_Cat2.
        /// </summary>
        /// <param name="categoria">Primera categoría.</param>
        /// <param name="categoria2">Segunda categoría.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacional_Cat2Async(string categoria, string categoria2, int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacional_Cat2(categoria ?? "", categoria2 ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores nacionales para pronósticos (columnas codproveedor, nombre, ruc, entrada).
        /// Nombre dual sync/async:
        /// CboProveedorNacional_PronosticosAsync es el método real y
        /// CboProveedorNacional_Pronosticos un puente sync .GetAwaiter().GetResult() para los
        /// call sites legacy. Origen VB: Proveedores.CboProveedorNacional_Pronosticos.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacional_PronosticosAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacional_Pronosticos(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores nacionales para caja (columnas codproveedor, nombre).
        /// Nombre dual sync/async:
        /// CboProveedorNacionalCajaAsync es el método real y
        /// CboProveedorNacionalCaja un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy (p. ej. cbomProCaja_5/9/10 Compras). Origen VB:
        /// Proveedores.CboProveedorNacionalCaja.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacionalCajaAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacionalCaja(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores nacionales caja (filtros Cat1..Cat5 = 'A') para el combo del
        /// recibo de adelanto: clon de CboProveedorNacionalCaja + EXISTS de
        /// códigos en Origen_Codigos con Cat1..Cat5 incondicional 'A'; sin filtro de adelanto (el
        /// combo muestra todos los adelantados).
        /// Nombre dual sync/async:
        /// CboProveedorNacionalCaja_AdelantoOnlyAsync es el método real y
        /// CboProveedorNacionalCaja_AdelantoOnly un puente sync .GetAwaiter().GetResult() para
        /// los call sites legacy (p. ej. Frm_Recibos_Adelantos). Origen VB:
        /// Proveedores.CboProveedorNacionalCaja_AdelantoOnly.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores adelanto-only (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacionalCaja_AdelantoOnlyAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacionalCaja_AdelantoOnly(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Criterio de categoría sobre el mismo shape que
        /// CboProveedorNacionalCaja_AdelantoOnlyAsync. Nombre dual sync/async; el puente sync es para los
        /// call sites legacy (p. ej. Frm_Pagar_Retenciones).
        /// </summary>
        /// <param name="cat">Categoría a filtrar.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores adelanto-only (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacionalCaja_AdelantoOnlyAsync(string cat, int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacionalCaja_AdelantoOnlyPorCategoria(cat ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores importa 1 (excluye el propio codproveedor).
        /// Nombre dual sync/async:
        /// CboProveedorImportaAsync es el método real y CboProveedorImporta un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (p. ej. Proveedor_frm.). Origen VB:
        /// Proveedores.CboProveedorImporta.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorImportaAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorImporta(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Top 1 de cuentas para un proveedor por nombre o RIF (fila completa con cuenta_Nombre, Cuenta_nombre2 y banderas).
        /// Nombre dual sync/async:
        /// ObtenerCuentasProveedorAsync es el método real y
        /// ObtenerCuentasProveedor un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy. Incluye cuentaPasivo (atómica 20260619).
        /// Origen VB: Proveedores.ObtenerCuentasProveedor.
        /// </summary>
        /// <param name="codproveedor">Código/nombre o RIF del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla con la fila de cuentas (vacía si no hay ninguna fila).</returns>
        public async Task<DataTable> ObtenerCuentasProveedorAsync(string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.ObtenerCuentasProveedor(codproveedor ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Top 1 simple (Campo1, Campo2, Cuenta_nombre2) sobre el nombre del proveedor.
        /// Retorna una única fila DataRow o null si no hay filas.
        /// Nombre dual sync/async:
        /// ObtenerCuentasProvSimpleAsync es el método real y
        /// ObtenerCuentasProvSimple un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy (p. ej. cts_frm.FrmPagaCheques1). Origen VB:
        /// Proveedores.ObtenerCuentasProvSimple.
        /// </summary>
        /// <param name="codproveedor">Código/nombre o RIF del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>DataRow con la fila o null si no hay registros.</returns>
        public async Task<DataRow?> ObtenerCuentasProvSimpleAsync(string codproveedor, int codempresa)
        {
            DataTable tabla = ToDt(await ServiceLocator.Proveedor.ObtenerCuentasProvSimple(codproveedor ?? "", codempresa).ConfigureAwait(false));
            return tabla.Rows.Count > 0 ? tabla.Rows[0] : null;
        }

        /// <summary>
        /// Obtiene la cuenta contable de cuentas por pagar (OtrasVariables).
        /// Nombre dual sync/async:
        /// ObtenerCuentaCxPAsync es el método real y
        /// ObtenerCuentaCxP un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy. Origen VB: Proveedores.ObtenerCuentaCxP.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Cuenta contable de cuentas por pagar.</returns>
        public async Task<string> ObtenerCuentaCxPLegacyAsync(int codempresa)
        {
            return await ServiceLocator.Proveedor.ObtenerCuentaCxP(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Última serie del comprobante 'Proviciones Autorizadas' para un proveedor.
        /// Nombre dual sync/async:
        /// ObtenerUltimaSerieProviAsync es el método real y
        /// ObtenerUltimaSerieProvi un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy. Origen VB: Proveedores.ObtenerUltimaSerieProvi.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <returns>Última serie (null si no hay registros, como en VB).</returns>
        public async Task<string?> ObtenerUltimaSerieProviLegacyAsync(int codempresa, string codproveedor)
        {
            return await ServiceLocator.Proveedor.ObtenerUltimaSerieProvi(codempresa, codproveedor ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// Última serie (com_prov_nro) de provisiones sin facturar para un proveedor.
        /// Nombre dual sync/async:
        /// ObtenerUltimaSerieProvi_SinterminarAsync es el método real y
        /// ObtenerUltimaSerieProvi_Sinterminar un puente sync .GetAwaiter().GetResult() para
        /// los call sites legacy (p. ej. cts_frm.Provisiones_frm). Origen
        /// VB: Proveedores.ObtenerUltimaSerieProvi_Sinterminar.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <returns>Última serie (null si no hay registros, como en VB).</returns>
        public async Task<string?> ObtenerUltimaSerieProvi_SinterminarAsync(int codempresa, string codproveedor)
        {
            return await ServiceLocator.Proveedor.ObtenerUltimaSerieProvi_Sinterminar(codempresa, codproveedor ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// Última serie de comprobantes de compra para un proveedor.
        /// Nombre dual sync/async:
        /// ObtenerUltimaSerieComprAsync es el método real y
        /// ObtenerUltimaSerieCompr un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy. Origen VB: Proveedores.ObtenerUltimaSerieCompr.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <returns>Última serie (null si no hay registros, como en VB).</returns>
        public async Task<string?> ObtenerUltimaSerieComprAsync(int codempresa, string codproveedor)
        {
            return await ServiceLocator.Proveedor.ObtenerUltimaSerieCompr(codempresa, codproveedor ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// Verifica la existencia de un codigo de proveedor (o RIF) en la empresa.
        /// Nombre dual sync/async:
        /// ExisteRegAsync es el método real y ExisteReg un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy. Origen VB: Proveedores.ExisteReg
        /// El RIF se consulta por tlf (quirk conservado).
        /// </summary>
        /// <param name="codproveedor">Codigo del proveedor (o su RIF).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>true si existe.</returns>
        public async Task<bool> ExisteRegAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.Proveedor.ExisteReg(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Verifica si el proveedor tiene movimientos.
        /// Nombre dual sync/async:
        /// ExistenMovimientosAsync es el método real y ExistenMovimientos un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.ExistenMovimientos.
        /// </summary>
        /// <param name="codproveedor">Proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>true si existen movimientos.</returns>
        public async Task<bool> ExistenMovimientosAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.Proveedor.ExistenMovimientos(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Verifica si el proveedor tiene provisiones.
        /// Nombre dual sync/async:
        /// ExistenProvisionesAsync es el método real y ExistenProvisiones un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.ExistenProvisiones.
        /// </summary>
        public async Task<bool> ExistenProvisionesAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.Proveedor.ExistenProvisiones(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Verifica si existen movimientos de importacion para el proveedor.
        /// Nombre dual sync/async:
        /// ExistenMovimientosImportacionAsync es el método real y
        /// ExistenMovimientosImportacion un puente sync .GetAwaiter().GetResult() para los
        /// call sites legacy. Origen VB: Proveedores.ExistenMovimientosImportacion.
        /// </summary>
        public async Task<bool> ExistenMovimientosImportacionAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.Proveedor.ExistenMovimientosImportacion(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Verifica unicidad de RUC (solo proveedores activos).
        /// Nombre dual sync/async:
        /// ExisteRucAsync es el método real y ExisteRuc un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy. Origen VB: Proveedores.ExisteRuc.
        /// </summary>
        public async Task<bool> ExisteRucAsync(string ruc, int codempresa)
        {
            return await ServiceLocator.Proveedor.ExisteRuc(ruc ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Verifica si existen movimientos en la tabla-reglas 'facturas_Compr' para el
        /// proveedor, empresa '01' + rif. La regla
        /// antes era inline en Contabilidad\Compras_frm.FrmNuevoNuevo.valida_no_prov_id, con el
        /// RIF nube de la UI ('cod_nube'); ahora vive en el servidor.
        /// Nombre dual sync/async:
        /// ExistenFacturasAsync es el método real y ExistenFacturas un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (Compras_frm.FrmNuevoNuevo).
        /// Origen VB: ST_TablasReglas Case Id (suite Valida_Dato).
        /// </summary>
        public async Task<bool> ExistenFacturasAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.Proveedor.ExistenFacturas(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Agrega el registro en la BD usando el helper ST_GrabarDatosV2 (SaveActions).
        /// Corrige que la ruta WCF 'proveedoresAgregar' no grababa (o desatómica
        /// usaba solo codigoactivo); ST_GrabarDatosV2 invoca Guardar_Proveedor con la cuenta
        /// del formulario. Controller en API.
        /// Nombre dual sync/async:
        /// AgregarAsync es el método real y Agregar un puente sync .GetAwaiter().GetResult() para
        /// los call sites legacy.
        /// Origen VB: Proveedores.Guardar(codigoactivo) + Proveedores.Agregar.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.Proveedor.Agregar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Modifica el registro en la BD (solo si ExisteReg(codproveedor, codempresa) retorna True).
        /// Nombre dual sync/async:
        /// ModificarAsync es el método real y Modificar un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy. Origen VB: Proveedores.Modificar.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Proveedor.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Guarda el registro y actualiza la cuenta anterior en la tabla equivalente si se cambia (Proveedor_frm, tipado API:
        /// <c>cuentaAnterior</c> viene calculada por el servidor dentro de la transacción).
        /// Retorna el codproveedor del registro guardado.
        /// Nombre dual sync/async:
        /// GuardarAtomicoAsync es el método real y GuardarAtomico un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy. Origen VB: Proveedores.GuardarAtomico.
        /// </summary>
        /// <returns>Codproveedor del registro guardado.</returns>
        public async Task<string> GuardarAtomicoAsync(bool esNuevo)
        {
            ProveedorGuardarAtomicoResultDto res = await ServiceLocator.Proveedor.GuardarAtomico(new ProveedorGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                Proveedor = ToDto(),
                // Flujo legacy by-name: cuentas vacías → el servidor no toca la tabla de cuentas
                // (compat Cheques/Balance). Las UIs nuevas usan GuardarAtomicoCuentasV2Async.
                CuentaActivo = "",
                CuentaCxP = ""
            }).ConfigureAwait(false);

            if (res == null || !res.Success)
            {
                throw ErrorGuardado(res);
            }

            MaestroTerceroAviso.Notificar(res.Aviso);
            return res.Codproveedor;
        }

        /// <summary>
        /// Importación atómica de maestros de proveedores (todo-o-nada) en el servidor.
        /// <para>Soporta nuevos (Guardar) y existentes (Modificar). Transacción única con rollback completo.</para>
        /// Nombre dual sync/async:
        /// ImportarAtomicoAsync es el método real y ImportarAtomico un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy (p. ej.
        /// Catalogo_Proveedor.vb).
        /// </summary>
        /// <param name="items">Lista de proveedores a procesar.</param>
        /// <returns>Resultado con cantidad insertada (0 si hubo fallo).</returns>
        public async Task<ImportarCatalogoResultDto> ImportarAtomicoAsync(List<ProveedorDto> items)
        {
            return await ServiceLocator.Proveedor.ImportarAtomico(items ?? new List<ProveedorDto>()).ConfigureAwait(false);
        }

        /// <summary>
        /// Modifica el correo y/o la dirección en la tabla de terceros.
        /// Nombre dual sync/async:
        /// ModificarCorreoAsync es el método real y ModificarCorreo un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.ModificarCorreo.
        /// </summary>
        /// <param name="correo">Correo electrónico (vacío = no modificar).</param>
        /// <param name="direccion">Dirección (vacío = no modificar).</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="accion">1 = correo, cualquier otro = dirección.</param>
        public async Task ModificarCorreoAsync(string correo, string direccion, string codproveedor, int codempresa, int accion)
        {
            await ServiceLocator.Proveedor.ModificarCorreo(new ProveedorModificarCorreoInputDto
            {
                correo = correo ?? "", direccion = direccion ?? "", codproveedor = codproveedor ?? "",
                codempresa = codempresa, accion = accion
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Elimina el registro en la BD (solo si ExisteReg(codproveedor, codempresa) retorna True).
        /// Nombre dual sync/async:
        /// EliminarAsync es el método real y Eliminar un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy. Origen VB: Proveedores.Eliminar.
        /// </summary>
        /// <param name="codproveedor">Proveedor a eliminar.</param>
        /// <param name="codempresa">Empresa.</param>
        public async Task EliminarAsync(string codproveedor, int codempresa)
        {
            await ServiceLocator.Proveedor.Eliminar(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Elimina los registros de cuentas del proveedor en la BD.
        /// Nombre dual sync/async:
        /// EliminarCuentaAsync es el método real y EliminarCuenta un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.EliminarCuenta.
        /// </summary>
        public async Task EliminarCuentaAsync(string codproveedor, int codempresa)
        {
            await ServiceLocator.Proveedor.EliminarCuenta(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Borrado físico atómico de un proveedor COMPLETO (todo-o-nada).
        /// Lanza excepción con el mensaje del servidor si hay movimientos o si falla.
        /// Nombre dual sync/async:
        /// EliminarAtomicoAsync es el método real y EliminarAtomico un puente sync
        /// .GetAwaiter().GetResult() (cts_frm.Maestro_Proveedores).
        /// </summary>
        public async Task EliminarAtomicoAsync(string codproveedor, int codempresa)
        {
            ProveedorEliminarAtomicoResultDto res = await ServiceLocator.Proveedor.EliminarAtomico(codproveedor ?? "", codempresa).ConfigureAwait(false);
            if (res == null || !res.Success)
            {
                throw new Exception(res?.Error ?? "No se pudo eliminar el proveedor.");
            }
        }

        /// <summary>
        /// Datos del proveedor por código o por nombre (tabla equivalente).
        /// Nombre dual sync/async:
        /// ObtenerTodosNombreAsync es el método real y
        /// ObtenerTodosNombre un puente sync .GetAwaiter().GetResult() para los call sites
        /// legacy. Origen VB: Proveedores.ObtenerTodosNombre.
        /// </summary>
        /// <param name="nombre">Código o nombre del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla tipada con los datos del proveedor (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> ObtenerTodosNombreAsync(string nombre, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Proveedor.ObtenerTodosNombre(nombre ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Agrega las cuentas del proveedor en la tabla equivalente.
        /// Nombre dual sync/async:
        /// AgregarCuentaAsync es el método real y AgregarCuenta un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.AgregarCuenta.
        /// </summary>
        public async Task AgregarCuentaAsync(string codproveedor, string cuenta, string cuentaP, int codempresa)
        {
            await ServiceLocator.Proveedor.AgregarCuenta(new ProveedorAgregarCuentaInputDto
            {
                codproveedor = codproveedor ?? "", cuenta = cuenta ?? "", cuentaP = cuentaP ?? "", codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Aumenta en 1 el contador de proveedores de la empresa y retorna el número.
        /// Nombre dual sync/async:
        /// ObtenerUltnumAsync es el método real y ObtenerUltnum un puente sync
        /// .GetAwaiter().GetResult() para los call sites legacy.
        /// Origen VB: Proveedores.ObtenerUltnum (Aumentarcontador de la tabla de contadores).
        /// </summary>
        public async Task<int> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.Proveedor.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Saldo potencial del anticipo: disponible + provisiones por aprobar.
        /// Clon del VB Mostrarsaldoanticipo.
        /// </summary>
        /// <param name="codproveedor">Código o RIF del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Saldo potencial sugerido para el anticipo.</returns>
        public async Task<double> SaldoAnticipoLegacyAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.Proveedor.SaldoAnticipo(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Disponible del anticipo del proveedor (clon de <see cref="SaldoAnticipoLegacyAsync"/>).
        /// </summary>
        public async Task<int> ObtenerSaldoAdelantoAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.Proveedor.ObtenerSaldoAdelanto(codproveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Busca proveedores por nombre o RIF en la empresa.
        /// Nombre dual sync/async:
        /// BuscarAsync es el método real y Buscar un puente sync .GetAwaiter().GetResult() para
        /// los call sites legacy. Origen VB: Proveedores.Buscar.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="termino">Texto de búsqueda.</param>
        /// <returns>Tabla tipada con los resultados.</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            List<ProveedorBuscarDto> lista = await ServiceLocator.Proveedor.Buscar(new ProveedorBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).ConfigureAwait(false);

            DataTable dt = new DataTable();
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("razonsocial", typeof(string));
            dt.Columns.AddDedup("direccion", typeof(string));
            dt.Columns.AddDedup("tlf", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("tipoproveedor", typeof(string));
            dt.Columns.AddDedup("sujeto", typeof(int));
            dt.Columns.AddDedup("porcreten", typeof(double));
            dt.Columns.AddDedup("descripcionproveedor", typeof(string));
            dt.Columns.AddDedup("codtabuladorislr", typeof(string));
            dt.Columns.AddDedup("correoelectronico", typeof(string));
            dt.Columns.AddDedup("codtabuladorimun", typeof(string));
            dt.Columns.AddDedup("credito", typeof(int));
            dt.Columns.AddDedup("ir", typeof(string));
            dt.Columns.AddDedup("iva", typeof(string));
            dt.Columns.AddDedup("contacto", typeof(string));
            dt.Columns.AddDedup("exterior", typeof(int));

            foreach (ProveedorBuscarDto it in lista)
            {
                dt.Rows.Add(
                    it.codproveedor ?? "",
                    it.nombre ?? "",
                    it.razonsocial ?? "",
                    it.direccion ?? "",
                    it.tlf ?? "",
                    it.ruc ?? "",
                    it.aux ?? "",
                    it.tipoproveedor ?? "",
                    it.sujeto,
                    it.porcreten,
                    it.descripcionproveedor ?? "",
                    it.codtabuladorislr ?? "",
                    it.correoelectronico ?? "",
                    it.codtabuladorimun ?? "",
                    it.credito,
                    it.ir ?? "",
                    it.iva ?? "",
                    it.contacto ?? "",
                    it.exterior
                );
            }

            dt.AcceptChanges();
            return dt;
        }

        #endregion API completa (conservada)

        #region Constructores / propiedades

        // Patrón canónico C1 (CreateAsync): las fábricas asíncronas consultan el servicio con await;
        // los constructores con parámetros quedan como API pública de compatibilidad sync.

        /// <summary>
        /// Puebla la instancia con el registro del codigo activo dado (llena los campos del
        /// registro encontrado si la búsqueda regresó filas).
        /// </summary>
        /// <param name="sinvalor">parámetro legacy no usado (se conserva por posición).</param>
        /// <param name="sinvalor2">parámetro legacy no usado (se conserva por posición).</param>
        /// <param name="codproveedor">Código activo del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        private async Task InitializeFromApiAsync(string sinvalor, string sinvalor2, string codproveedor, int codempresa)
        {
            this.codempresa = codempresa;

            ProveedorDto? hit = await ServiceLocator.Proveedor.Top1ByCodigoConAux(codproveedor ?? "", codempresa).ConfigureAwait(false);
            if (hit != null)
            {
                Fill(hit);
            }
        }

        /// <summary>
        /// Crea el maestro (async): llama al servicio Top1ByCodigoConAux
        /// y, si el registro existe, puebla las propiedades. Nunca bloquea.
        /// </summary>
        /// <param name="sinvalor">parámetro legacy no usado (se conserva por posición).</param>
        /// <param name="sinvalor2">parámetro legacy no usado (se conserva por posición).</param>
        /// <param name="codproveedor">Código activo del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Instancia del maestro con los campos del registro poblados.</returns>
        public static async Task<Proveedor> CreateAsync(string sinvalor, string sinvalor2, string codproveedor, int codempresa)
        {
            Proveedor instance = new Proveedor();
            await instance.InitializeFromApiAsync(sinvalor, sinvalor2, codproveedor, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Puebla la instancia con el registro que tiene el codigo activo dado.
        /// </summary>
        /// <param name="codproveedor">Código activo del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        private async Task InitializeFromApiAsync(string codproveedor, int codempresa)
        {
            this.codempresa = codempresa;

            ProveedorDto? hit = await ServiceLocator.Proveedor.Top1ByCodigo(codproveedor ?? "", codempresa).ConfigureAwait(false);
            if (hit != null)
            {
                Fill(hit);
            }
        }

        /// <summary>
        /// Crea el maestro (async): llama al servicio Top1ByCodigo
        /// y, si el registro existe, puebla las propiedades. Nunca bloquea.
        /// </summary>
        /// <param name="codproveedor">Código activo del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Instancia del maestro con los campos del registro poblados.</returns>
        public static async Task<Proveedor> CreateAsync(string codproveedor, int codempresa)
        {
            Proveedor instance = new Proveedor();
            await instance.InitializeFromApiAsync(codproveedor, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Puebla la instancia con el registro que tiene el RIF (tlf) dado.
        /// </summary>
        /// <param name="NoAsignarNada">parámetro legacy no usado (se conserva por posición).</param>
        /// <param name="ruc">RIF (tlf) del proveedor a buscar.</param>
        /// <param name="codempresa">Empresa.</param>
        private async Task InitializeFromApiAsync(string NoAsignarNada, string ruc, int codempresa)
        {
            this.codempresa = codempresa;

            ProveedorDto? hit = await ServiceLocator.Proveedor.Top1ByRuc(ruc ?? "", codempresa).ConfigureAwait(false);
            if (hit != null)
            {
                Fill(hit);
            }
        }

        /// <summary>
        /// Crea el maestro (async): llama al servicio Top1ByRuc
        /// y, si el registro existe, puebla las propiedades. Nunca bloquea.
        /// </summary>
        /// <param name="NoAsignarNada">parámetro legacy no usado (se conserva por posición).</param>
        /// <param name="ruc">RIF (tlf) del proveedor a buscar.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Instancia del maestro con los campos del registro poblados.</returns>
        public static async Task<Proveedor> CreateAsync(string NoAsignarNada, string ruc, int codempresa)
        {
            Proveedor instance = new Proveedor();
            await instance.InitializeFromApiAsync(NoAsignarNada, ruc, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// sujeto legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).
        /// </summary>
        public int sujeto { get; set; }

        /// <summary>
        /// porcreten legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).
        /// </summary>
        public double porcreten { get; set; }

        /// <summary>
        /// codempresa legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).
        /// </summary>
        public int codempresa { get; set; }

        /// <summary>
        /// credito legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).
        /// </summary>
        public int credito { get; set; }

        /// <summary>
        /// saldo legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).
        /// </summary>
        public decimal saldo { get; set; }

        /// <summary>
        /// exterior legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).
        /// </summary>
        public int exterior { get; set; }

        /// <summary>
        /// bloqueo legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).
        /// </summary>
        public int bloqueo { get; set; }

        /// <summary>eliminadoLogico (pre-API).</summary>
        public bool eliminadoLogico { get; set; }

        /// <summary>codproveedor legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string codproveedor { get; set; } = "";

        /// <summary>nombre legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string nombre { get; set; } = "";

        /// <summary>razonsocial legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string razonsocial { get; set; } = "";

        /// <summary>direccion legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string direccion { get; set; } = "";

        /// <summary>
        /// Dirección fiscal (Tercero.direccion2 ↔ proveedor.direccion2).
        /// </summary>
        public string direccion2 { get; set; } = "";

        /// <summary>tlf legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string tlf { get; set; } = "";

        /// <summary>ruc legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string ruc { get; set; } = "";

        /// <summary>aux legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string aux { get; set; } = "";

        /// <summary>tipoproveedor legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string tipoproveedor { get; set; } = "";

        /// <summary>codtabuladorislr legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string codtabuladorislr { get; set; } = "";

        /// <summary>correoelectronico legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string correoelectronico { get; set; } = "";

        /// <summary>codtabuladorimun legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string codtabuladorimun { get; set; } = "";

        /// <summary>ir legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string ir { get; set; } = "";

        /// <summary>iva legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string iva { get; set; } = "";

        /// <summary>contacto legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string contacto { get; set; } = "";

        /// <summary>fechaPago legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string fechaPago { get; set; } = "";

        /// <summary>cat1 legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string cat1 { get; set; } = "";

        /// <summary>AcuertoM legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string AcuertoM { get; set; } = "";

        /// <summary>SCI legacy (miembro plano VB original; se conserva para los llamadores anteriores a la API).</summary>
        public string SCI { get; set; } = "";

        #endregion Constructores / propiedades

        /// <summary>
        /// Constructor vacío (instancia sin poblar).
        /// </summary>
        public Proveedor()
        {
        }

        /// <summary>
        /// Constructor equivalente a <c>Proveedores.Inicializar(..., codigoactivo)</c> +
        /// <c>Llenar_Proveedor()</c>: puebla los campos del
        /// registro que tiene el codigo activo dado. Llamado por
        /// Cheques_frm/Balance_frm/Compras_frm/Personal_frm como
        /// <c>New Proveedor("", "", codigoactivo, codempresa)</c>. Puente sync
        /// (<c>.GetAwaiter().GetResult()</c>) sobre el servicio asíncrono.
        /// </summary>
        /// <param name="sinvalor">parámetro legacy no usado.</param>
        /// <param name="sinvalor2">parámetro legacy no usado.</param>
        /// <param name="codproveedor">Código activo del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        public Proveedor(string sinvalor, string sinvalor2, string codproveedor, int codempresa)
        {
            this.codempresa = codempresa;

            ProveedorDto? hit = ServiceLocator.Proveedor.Top1ByCodigoConAux(codproveedor ?? "", codempresa)
                .GetAwaiter().GetResult();
            if (hit != null)
            {
                Fill(hit);
            }
        }

        /// <summary>
        /// Constructor equivalente a <c>Proveedores.Inicializar(..., codproveedor)</c> + <c>Llenar_Proveedor()</c>.
        /// </summary>
        public Proveedor(string codproveedor, int codempresa)
        {
            this.codempresa = codempresa;

            ProveedorDto? hit = ServiceLocator.Proveedor.Top1ByCodigo(codproveedor ?? "", codempresa)
                .GetAwaiter().GetResult();
            if (hit != null)
            {
                Fill(hit);
            }
        }

        /// <summary>
        /// Consulta por codproveedor y devuelve un Proveedor poblado
        /// (sin poblar si no se encuentra).
        /// </summary>
        public static async Task<Proveedor> ObtenerAsync(string codproveedor, int codempresa)
        {
            Proveedor resultado = new Proveedor { codempresa = codempresa };
            ProveedorDto? hit = await ServiceLocator.Proveedor.Top1ByCodigo(codproveedor ?? "", codempresa).ConfigureAwait(false);
            if (hit != null) resultado.Fill(hit);
            return resultado;
        }

        /// <summary>
        /// Consulta por RIF y devuelve un Proveedor poblado
        /// (sin poblar si no se encuentra).
        /// </summary>
        public static async Task<Proveedor> ObtenerPorRucAsync(string ruc, int codempresa)
        {
            Proveedor resultado = new Proveedor { codempresa = codempresa };
            ProveedorDto? hit = await ServiceLocator.Proveedor.Top1ByRuc(ruc ?? "", codempresa).ConfigureAwait(false);
            if (hit != null) resultado.Fill(hit);
            return resultado;
        }

        /// <summary>
        /// Constructor equivalente a <c>Proveedores.Inicializar(..., ruc)</c> + <c>Llenar_Proveedor()</c>:
        /// puebla los campos del registro que tiene el RIF
        /// (tlf) dado. Llamado como <c>New Proveedor(, ruc, emp_codigo)</c>. Puente sync
        /// (<c>.GetAwaiter().GetResult()</c>) sobre el servicio asíncrono.
        /// </summary>
        /// <param name="NoAsignarNada">parámetro legacy no usado.</param>
        /// <param name="ruc">RIF (tlf) del proveedor a buscar.</param>
        /// <param name="codempresa">Empresa.</param>
        public Proveedor(string NoAsignarNada, string ruc, int codempresa)
        {
            this.codempresa = codempresa;

            ProveedorDto? hit = ServiceLocator.Proveedor.Top1ByRuc(ruc ?? "", codempresa)
                .GetAwaiter().GetResult();
            if (hit != null)
            {
                Fill(hit);
            }
        }

        /// <summary>Rellena las propiedades desde un DTO (filas del servicio o el Guardar).
        /// codempresa se actualiza solo si el DTO trae un valor distinto de 0.</summary>
        private void Fill(ProveedorDto d)
        {
            codproveedor = d.codproveedor ?? "";
            nombre = d.nombre ?? "";
            razonsocial = d.razonsocial ?? "";
            direccion = d.direccion ?? "";
            direccion2 = d.direccion2 ?? "";
            tlf = d.tlf ?? "";
            ruc = d.ruc ?? "";
            aux = d.aux ?? "";
            tipoproveedor = d.tipoproveedor ?? "";
            sujeto = d.sujeto;
            porcreten = d.porcreten;
            codempresa = d.codempresa != 0 ? d.codempresa : codempresa;
            codtabuladorislr = d.codtabuladorislr ?? "";
            correoelectronico = d.correoelectronico ?? "";
            codtabuladorimun = d.codtabuladorimun ?? "";
            credito = d.credito;
            saldo = d.saldo;
            ir = d.ir ?? "";
            iva = d.iva ?? "";
            contacto = d.contacto ?? "";
            exterior = d.exterior;
            fechaPago = d.fechaPago ?? "";
            cat1 = d.cat1 ?? "";
            AcuertoM = d.AcuertoM ?? "";
            SCI = d.SCI ?? "";
            bloqueo = d.bloqueo;
            eliminadoLogico = d.eliminadoLogico;
        }

        private ProveedorDto ToDto()
        {
            return new ProveedorDto
            {
                codproveedor = codproveedor ?? "",
                nombre = nombre ?? "",
                razonsocial = razonsocial ?? "",
                direccion = direccion ?? "",
                direccion2 = direccion2 ?? "",
                tlf = tlf ?? "",
                ruc = ruc ?? "",
                aux = aux ?? "",
                tipoproveedor = tipoproveedor ?? "",
                sujeto = sujeto,
                porcreten = porcreten,
                codempresa = codempresa,
                codtabuladorislr = codtabuladorislr ?? "",
                correoelectronico = correoelectronico ?? "",
                codtabuladorimun = codtabuladorimun ?? "",
                credito = credito,
                saldo = saldo,
                ir = ir ?? "",
                iva = iva ?? "",
                contacto = contacto ?? "",
                exterior = exterior,
                fechaPago = fechaPago ?? "",
                cat1 = cat1 ?? "",
                AcuertoM = AcuertoM ?? "",
                SCI = SCI ?? "",
                bloqueo = bloqueo,
                eliminadoLogico = eliminadoLogico,
            };
        }

        /// <summary>
        /// Construye la excepción a propagar al <c>catch (Exception ex)</c>
        /// del call site por un resultado <c>Success=false</c>. El RUC duplicado
        /// (código RUC_DUPLICADO_ACTIVO, 409) se lanza tipado como
        /// <see cref="MaestroTerceroRechazoException"/> con el código existente recibido, para que Compras y MaestroProveedores
        /// ofrezcan el reintento guiado.
        /// </summary>
        internal static Exception ErrorGuardado(ProveedorGuardarAtomicoResultDto? res)
        {
            if (res != null && string.Equals(res.Code, "RUC_DUPLICADO_ACTIVO", StringComparison.Ordinal))
            {
                return new MaestroTerceroRechazoException(
                    409,
                    res.Code,
                    res.Error,
                    res.CodigoExistente);
            }

            return new Exception(res?.Error ?? "No se pudo guardar el proveedor.");
        }

        /// <summary>
        /// Cliente HTTP concreto para los estados lógicos: el registrado en el localizador
        /// o, si no es de ese tipo, uno nuevo.
        /// </summary>
        private static ProveedorApiClient ApiEstado()
        {
            return ServiceLocator.Proveedor as ProveedorApiClient ?? new ProveedorApiClient();
        }

        /// <summary>
        /// Elimina lógicamente el proveedor y retorna el mensaje del servidor.
        /// </summary>
        /// <param name="codproveedor">Código interno del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Mensaje del servidor.</returns>
        public static Task<string> EliminarLogicoAsync(string codproveedor, int codempresa)
        {
            return ApiEstado().EliminarLogico(codproveedor ?? "", codempresa);
        }

        /// <summary>
        /// Reactiva lógicamente el proveedor y retorna el mensaje del servidor.
        /// </summary>
        /// <param name="codproveedor">Código interno del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Mensaje del servidor.</returns>
        public static Task<string> ReactivarAsync(string codproveedor, int codempresa)
        {
            return ApiEstado().Reactivar(codproveedor ?? "", codempresa);
        }

        /// <summary>
        /// Cantidad de registros de la empresa (COUNT(*) en el servidor).
        /// Origen VB: Proveedores.CantReg.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Cantidad de registros.</returns>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.Proveedor.CantReg(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Obtiene todos los proveedores de la empresa como <see cref="DataTable"/> (campos base del servicio).
        /// Origen VB: Proveedores.ObtenerTodos.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores tipada (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Proveedor.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Obtiene los proveedores con sus banderas de grilla (codigo, nombre, razonsocial, ruc, tlfn, tipo_Desc,
        /// cuentaContable, cuentaPasivo [atómica 20260619], correo, Tipo_Proveedor, RetenerSujeto,
        /// Credito, condicion, FechaPago).
        /// Origen VB: Proveedores.ObtenerTodosGridControl.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores tipada para la grilla de mantenimiento (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable ObtenerTodosGridControl(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Proveedor.ObtenerTodosGridControl(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Grilla de proveedores para el contable con columnas reales de proveedores (reducción
        /// de datos): el WCF antes reusaba la tabla de TERCEROS, por lo que el campo
        /// Cat_Nro_3 salía como "Localidad" y vaciaba la columna "Fecha de Pago" de la grilla de compras.
        /// Columnas: codproveedor, nombre, razonsocial, ruc, tlfn [atómica 20260619: tel1+tel2],
        /// tipo_Desc, cuentaContable, cuentaPasivo, correo_Electronico,
        /// credito, condicion, [atómica 20260619: Tipo_Proveedor, RetenerSujeto],
        /// Cat_Nro_3 (Fecha de Pago).
        /// Origen VB: Proveedores.ObtenerTodosGridControl2.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores tipada para la grilla del contable (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable ObtenerTodosGridControl2(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Proveedor.ObtenerTodosGridControl2(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Grilla paginada de proveedores del maestro:
        /// delega al procedimiento Obtener_GridProveedores (búsqueda en BD). Retorna un DataSet
        /// con la misma estructura que consume el VB: tabla <c>Datos</c> (columnas
        /// codproveedor, nombre, razonsocial, ruc, tlfn, tipo_Desc, correo_Electronico, credito,
        /// aux, direccion, contacto, exterior, tipo — se retiró
        /// `bloqueo` y la tabla incluye `cat_nro_3` = Fecha de Pago)
        /// y tabla <c>Metadatos</c>
        /// (TotalRegistros, TotalPaginas, PaginaActual, TamanoPagina) — ambas en orden inicial.
        /// </summary>
        /// <param name="filtro">Filtro de búsqueda y criterio de orden (null = página 1, DESC).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>DataSet con <c>Datos</c> y <c>Metadatos</c>; nunca null.</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataSet ObtenerPaginado(ProveedorPaginadoFiltroDto filtro, int codempresa)
        {
            ProveedorPaginadoResultDto result =
                ServiceLocator.Proveedor.ObtenerGridPaginadoAsync(
                    new ProveedorPaginadoInputDto
                    {
                        Filtro = filtro ?? new ProveedorPaginadoFiltroDto(),
                        Codempresa = codempresa
                    })
                .GetAwaiter().GetResult() ?? new ProveedorPaginadoResultDto();

            return PaginadoToDs(result);
        }

        /// <summary>
        /// Convierte la página tipada en el DataSet de dos tablas que consume el VB legacy:
        /// <c>Datos</c> con las columnas servidas por el procedimiento y <c>Metadatos</c>
        /// (TotalRegistros, TotalPaginas, PaginaActual, TamanoPagina).
        /// </summary>
        private static DataSet PaginadoToDs(ProveedorPaginadoResultDto result)
        {
            var ds = new DataSet();

            DataTable dtDatos = TypedTableMaterializer.Build(
                result?.Datos?.Columnas,
                result?.Datos?.Filas,
                TipoColumnaProveedorGrid,
                "Datos");
            ds.Tables.Add(dtDatos);

            var dtMeta = new DataTable("Metadatos");
            dtMeta.Columns.AddDedup("TotalRegistros", typeof(int));
            dtMeta.Columns.AddDedup("TotalPaginas", typeof(int));
            dtMeta.Columns.AddDedup("PaginaActual", typeof(int));
            dtMeta.Columns.AddDedup("TamanoPagina", typeof(int));
            dtMeta.Rows.Add(
                result?.TotalRegistros ?? 0,
                result?.TotalPaginas ?? 0,
                result?.PaginaActual ?? 0,
                result?.TamanoPagina ?? 0);
            ds.Tables.Add(dtMeta);

            return ds;
        }

        /// <summary>
        /// Tipado por nombre de las columnas de la grilla de proveedores que no vienen tipadas.
        /// </summary>
        /// <param name="nombre">Nombre o alias de la columna.</param>
        /// <returns>Tipo CLR, o null si se decide por muestreo de datos.</returns>
        private static Type? TipoColumnaProveedorGrid(string nombre)
        {
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "CREDITO":
                    return typeof(int);
                case "FECHA DE PAGO":
                    return typeof(string);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Proveedores para combo, columnas codproveedor y nombre (reducción de datos):
        /// reemplaza al legacy 'ObtenerTodosNuevo' (cbomCompras_1). Equivale a
        /// Obtener_CboProveedor.
        /// Origen VB: Proveedores.CboProveedor.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedor(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedor(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Versión async de <see cref="CboProveedor(int)"/>.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedor(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores para combo por criterio de materia prima (filtro por nombre).
        /// Origen VB: Proveedores.CboProveedorMP.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorMP(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorMP(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores por categoría para combo (reducción de datos): reemplaza al legacy
        /// 'ObtenerTodosCatNuevo' (cbomCategoria); ahora filtra en SQL.
        /// Origen VB: Proveedores.CboProveedor(cat).
        /// </summary>
        /// <param name="categoria">Categoría (cat1/cat2/cat3/cat4/cat5).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores de la categoría (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedor(string categoria, int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorPorCategoria(categoria ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores nacionales (excluye cat3 = 'L') para combo.
        /// Origen VB: Proveedores.CboProveedorNacional.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores nacionales (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacional(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacional(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Versión async de <see cref="CboProveedorNacional(int)"/>.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores nacionales (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacionalAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacional(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores empresa '01' sin cuentas por pagar asociadas (con RIF).
        /// Origen VB: Proveedores.CboProveedorNacional_sinCxP.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacional_sinCxP(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacional_sinCxP(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores marcados como caja chica.
        /// Origen VB: Proveedores.CboObtenerCajaChica.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores caja chica (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboObtenerCajaChica(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboObtenerCajaChica(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores empresa '01' + categoría, sin CxP asociada.
        /// Origen VB: Proveedores.CboProveedorNacional_sinCxP(cat).
        /// </summary>
        /// <param name="categoria">Categoría (cat1/cat2/cat3/cat4/cat5).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacional_sinCxPCategoria(string categoria, int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacional_sinCxPCategoria(categoria ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores nacionales por categoría.
        /// Origen VB: Proveedores.CboProveedorNacional(cat).
        /// </summary>
        /// <param name="categoria">Categoría (cat1..cat5).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacional(string categoria, int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacionalPorCategoria(categoria ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores nacionales filtrados por dos categorías.
        /// Origen VB: Proveedores.CboProveedorNacional_Cat2.
        /// </summary>
        /// <param name="categoria">Primera categoría.</param>
        /// <param name="categoria2">Segunda categoría.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacional_Cat2(string categoria, string categoria2, int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacional_Cat2(categoria ?? "", categoria2 ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores nacionales para pronósticos (columnas codproveedor, nombre, ruc, entrada).
        /// Origen VB: Proveedores.CboProveedorNacional_Pronosticos.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacional_Pronosticos(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacional_Pronosticos(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Versión async de <see cref="CboProveedorNacional_Pronosticos(int)"/>.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> CboProveedorNacionalPronosticosAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Proveedor.CboProveedorNacional_Pronosticos(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Proveedores nacionales para caja (columnas codproveedor, nombre).
        /// Origen VB: Proveedores.CboProveedorNacionalCaja.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacionalCaja(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacionalCaja(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores nacionales caja (filtros Cat1..Cat5 = 'A') para el combo del
        /// recibo de adelanto: clon de CboProveedorNacionalCaja + EXISTS de
        /// códigos en Origen_Codigos con Cat1..Cat5 incondicional 'A'; sin filtro de adelanto (el
        /// combo muestra todos los adelantados).
        /// Origen VB:
        /// Proveedores.CboProveedorNacionalCaja_AdelantoOnly.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores adelanto-only (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacionalCaja_AdelantoOnly(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacionalCaja_AdelantoOnly(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Sobrecarga por categoría de <see cref="CboProveedorNacionalCaja_AdelantoOnly(int)"/>.
        /// </summary>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorNacionalCaja_AdelantoOnly(string cat, int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorNacionalCaja_AdelantoOnlyPorCategoria(cat ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Proveedores importa 1 (excluye el propio codproveedor).
        /// Origen VB: Proveedores.CboProveedorImporta.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla de proveedores (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable CboProveedorImporta(int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.CboProveedorImporta(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Top 1 de cuentas para un proveedor por nombre o RIF (fila completa con cuenta_Nombre, Cuenta_nombre2 y banderas).
        /// Incluye cuentaPasivo (atómica 20260619).
        /// Origen VB: Proveedores.ObtenerCuentasProveedor.
        /// </summary>
        /// <param name="codproveedor">Código/nombre o RIF del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla con la fila de cuentas (vacía si no hay ninguna fila).</returns>
        public DataTable ObtenerCuentasProveedor(string codproveedor, int codempresa)
        {
            return ToDt(ServiceLocator.Proveedor.ObtenerCuentasProveedor(codproveedor ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Top 1 simple (Campo1, Campo2, Cuenta_nombre2) sobre el nombre del proveedor.
        /// Retorna una única fila DataRow o null si no hay filas.
        /// Origen VB: Proveedores.ObtenerCuentasProvSimple.
        /// </summary>
        /// <param name="codproveedor">Código/nombre o RIF del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>DataRow con la fila o null si no hay registros.</returns>
        public DataRow? ObtenerCuentasProvSimple(string codproveedor, int codempresa)
        {
            DataTable tabla = ToDt(ServiceLocator.Proveedor.ObtenerCuentasProvSimple(codproveedor ?? "", codempresa).GetAwaiter().GetResult());
            return tabla.Rows.Count > 0 ? tabla.Rows[0] : null;
        }

        /// <summary>
        /// Obtiene la cuenta contable de cuentas por pagar (OtrasVariables).
        /// Origen VB: Proveedores.ObtenerCuentaCxP.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Cuenta contable de cuentas por pagar.</returns>
        public string ObtenerCuentaCxP(int codempresa)
        {
            return ServiceLocator.Proveedor.ObtenerCuentaCxP(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Última serie del comprobante 'Proviciones Autorizadas' para un proveedor.
        /// Origen VB: Proveedores.ObtenerUltimaSerieProvi.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <returns>Última serie, o null si no hay registros.</returns>
        public string ObtenerUltimaSerieProvi(int codempresa, string codproveedor)
        {
            return ServiceLocator.Proveedor.ObtenerUltimaSerieProvi(codempresa, codproveedor ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Última serie (com_prov_nro) de provisiones sin facturar para un proveedor.
        /// Origen VB: Proveedores.ObtenerUltimaSerieProvi_Sinterminar.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <returns>Última serie, o null si no hay registros.</returns>
        public string ObtenerUltimaSerieProvi_Sinterminar(int codempresa, string codproveedor)
        {
            return ServiceLocator.Proveedor.ObtenerUltimaSerieProvi_Sinterminar(codempresa, codproveedor ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Cuenta contable de cuentas por pagar (versión async).
        /// </summary>
        public Task<string> ObtenerCuentaCxPAsync(int codempresa)
        {
            return ServiceLocator.Proveedor.ObtenerCuentaCxP(codempresa);
        }

        /// <summary>
        /// Última serie del comprobante 'Proviciones Autorizadas' para un proveedor (versión async).
        /// </summary>
        public Task<string> ObtenerUltimaSerieProviAsync(int codempresa, string codproveedor)
        {
            return ServiceLocator.Proveedor.ObtenerUltimaSerieProvi(codempresa, codproveedor ?? "");
        }

        /// <summary>
        /// Última serie de comprobantes de compra para un proveedor.
        /// Origen VB: Proveedores.ObtenerUltimaSerieCompr.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <returns>Última serie, o null si no hay registros.</returns>
        public string ObtenerUltimaSerieCompr(int codempresa, string codproveedor)
        {
            return ServiceLocator.Proveedor.ObtenerUltimaSerieCompr(codempresa, codproveedor ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Verifica la existencia de un codigo de proveedor (o RIF) en la empresa.
        /// Origen VB: Proveedores.ExisteReg. Con el RIF se consulta por tlf (quirk conservado).
        /// </summary>
        /// <param name="codproveedor">Codigo del proveedor (o su RIF).</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>true si existe.</returns>
        public bool ExisteReg(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.ExisteReg(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Verifica si el proveedor tiene movimientos.
        /// Origen VB: Proveedores.ExistenMovimientos.
        /// </summary>
        /// <param name="codproveedor">Proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>true si existen movimientos.</returns>
        public bool ExistenMovimientos(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.ExistenMovimientos(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Verifica si el proveedor tiene provisiones.
        /// Origen VB: Proveedores.ExistenProvisiones.
        /// </summary>
        public bool ExistenProvisiones(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.ExistenProvisiones(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Verifica si existen movimientos de importacion para el proveedor.
        /// Origen VB: Proveedores.ExistenMovimientosImportacion.
        /// </summary>
        public bool ExistenMovimientosImportacion(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.ExistenMovimientosImportacion(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Verifica unicidad de RUC (solo proveedores activos).
        /// Origen VB: Proveedores.ExisteRuc.
        /// </summary>
        public bool ExisteRuc(string ruc, int codempresa)
        {
            return ServiceLocator.Proveedor.ExisteRuc(ruc ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Verifica si existen movimientos en la tabla-reglas 'facturas_Compr' para el
        /// proveedor, empresa '01' + rif. La regla
        /// antes era inline en Contabilidad\Compras_frm.FrmNuevoNuevo.valida_no_prov_id, con el
        /// RIF nube de la UI ('cod_nube'); ahora vive en el servidor.
        /// Origen VB: ST_TablasReglas Case Id (suite Valida_Dato).
        /// </summary>
        public bool ExistenFacturas(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.ExistenFacturas(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Agrega el registro en la BD usando el helper ST_GrabarDatosV2 (SaveActions).
        /// Corrige que la ruta WCF 'proveedoresAgregar' no grababa (o desatómica
        /// usaba solo codigoactivo); ST_GrabarDatosV2 invoca Guardar_Proveedor con la cuenta
        /// del formulario. Controller en API.
        /// Origen VB: Proveedores.Guardar(codigoactivo) + Proveedores.Agregar.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Proveedor.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Modifica el registro en la BD (solo si ExisteReg(codproveedor, codempresa) retorna True).
        /// Origen VB: Proveedores.Modificar.
        /// </summary>
        public void Modificar()
        {
            ServiceLocator.Proveedor.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Guarda el registro y actualiza la cuenta anterior en la tabla equivalente si se cambia (Proveedor_frm, tipado API:
        /// <c>cuentaAnterior</c> viene calculada por el servidor dentro de la transacción).
        /// Retorna el codproveedor del registro guardado.
        /// Origen VB: Proveedores.GuardarAtomico.
        /// </summary>
        /// <returns>Codproveedor del registro guardado.</returns>
        public string GuardarAtomico(bool esNuevo)
        {
            ProveedorGuardarAtomicoResultDto res = ServiceLocator.Proveedor.GuardarAtomico(new ProveedorGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                Proveedor = ToDto(),
                // Flujo legacy by-name: cuentas vacías → el servidor no toca la tabla de cuentas
                // (compat Cheques/Balance). Las UIs nuevas usan GuardarAtomicoCuentasV2Async.
                CuentaActivo = "",
                CuentaCxP = ""
            }).GetAwaiter().GetResult();

            if (res == null || !res.Success)
            {
                throw ErrorGuardado(res);
            }

            MaestroTerceroAviso.Notificar(res.Aviso);
            return res.Codproveedor;
        }

        /// <summary>
        /// Guarda el proveedor ejecutando la regla Cuentas v2 en la misma operación que el Proveedor.
        /// En un alta la UI toma el código retornado
        /// (<c>Proveedor.codproveedor = r.Codproveedor</c>).
        /// </summary>
        /// <param name="esNuevo">true = alta (INSERT), false = edición (UPDATE).</param>
        /// <param name="cambio">Cambio de cuenta elegido en el diálogo (null = sin cambio).</param>
        /// <returns>Resultado del guardado (Codproveedor para la UI).</returns>
        public async Task<ProveedorGuardarAtomicoResultDto> GuardarAtomicoCuentasV2Async(
            bool esNuevo, ProveedorCuentaCambioInputDto? cambio)
        {
            cambio = cambio ?? new ProveedorCuentaCambioInputDto();
            ProveedorGuardarAtomicoResultDto res = await ServiceLocator.Proveedor.GuardarAtomico(
                new ProveedorGuardarAtomicoInputDto
                {
                    EsNuevo = esNuevo,
                    Proveedor = ToDto(),
            CuentaActivo = cambio.CuentaActivoNueva ?? "",
                    CuentaCxP = cambio.CuentaPasivoNueva ?? "",
                    GestionarCuentasV2 = true,
                    CuentaCxPAnteriorEsperada = cambio.CuentaPasivoAnteriorEsperada ?? "",
                    AnioActual = cambio.AnioActual,
                    IncluirAnioAnterior = cambio.IncluirAnioAnterior,
                    AplicarRetroactivo = cambio.AplicarRetroactivo,
                    Usuario = cambio.Usuario ?? ""
                }).ConfigureAwait(false);

            if (res == null || !res.Success)
            {
                throw ErrorGuardado(res);
            }

            MaestroTerceroAviso.Notificar(res.Aviso);
            return res;
        }

        /// <summary>
        /// Diálogo de cuentas: el año anterior y su cuenta para el catálogo de proveedores
        /// </summary>
        public Task<ProveedorCuentaAnioAnteriorDto?> ObtenerAnioAnteriorCuentaAsync(int codempresa, int anioActual)
        {
            return ServiceLocator.Proveedor.ObtenerAnioAnteriorCuenta(codempresa, anioActual);
        }

        /// <summary>
        /// Simula el cambio de cuenta (dry-run, sin escritura) para la vista previa de Proveedor_frm.
        /// </summary>
        public Task<ProveedorCuentaCambioResultDto?> SimularCambioCuentaAsync(
            ProveedorCuentaCambioInputDto input)
        {
            return ServiceLocator.Proveedor.SimularCambioCuenta(input);
        }

        /// <summary>
        /// Revierte el último cambio de cuenta. Diálogo simétrico al de cuentas.
        /// </summary>
        public Task<ProveedorCuentaRevertirResultDto?> RevertirCambioCuentaAsync(
            ProveedorCuentaRevertirInputDto input)
        {
            return ServiceLocator.Proveedor.RevertirCambioCuenta(input);
        }

        /// <summary>
        /// Importación atómica de maestros de proveedores (todo-o-nada) en el servidor.
        /// <para>Soporta nuevos (Guardar) y existentes (Modificar). Transacción única con rollback completo.</para>
        /// </summary>
        /// <param name="items">Lista de proveedores a procesar.</param>
        /// <returns>Resultado con cantidad insertada (0 si hubo fallo).</returns>
        public ImportarCatalogoResultDto ImportarAtomico(List<ProveedorDto> items)
        {
            return ServiceLocator.Proveedor.ImportarAtomico(items ?? new List<ProveedorDto>())
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Modifica el correo y/o la dirección en la tabla de terceros.
        /// Origen VB: Proveedores.ModificarCorreo.
        /// </summary>
        /// <param name="correo">Correo electrónico (vacío = no modificar).</param>
        /// <param name="direccion">Dirección (vacío = no modificar).</param>
        /// <param name="codproveedor">Proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="accion">1 = correo, cualquier otro = dirección.</param>
        public void ModificarCorreo(string correo, string direccion, string codproveedor, int codempresa, int accion)
        {
            ServiceLocator.Proveedor.ModificarCorreo(new ProveedorModificarCorreoInputDto
            {
                correo = correo ?? "", direccion = direccion ?? "", codproveedor = codproveedor ?? "",
                codempresa = codempresa, accion = accion
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Elimina el registro en la BD (solo si ExisteReg(codproveedor, codempresa) retorna True).
        /// Origen VB: Proveedores.Eliminar.
        /// </summary>
        /// <param name="codproveedor">Proveedor a eliminar.</param>
        /// <param name="codempresa">Empresa.</param>
        public void Eliminar(string codproveedor, int codempresa)
        {
            ServiceLocator.Proveedor.Eliminar(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Elimina los registros de cuentas del proveedor en la BD.
        /// Origen VB: Proveedores.EliminarCuenta.
        /// </summary>
        public void EliminarCuenta(string codproveedor, int codempresa)
        {
            ServiceLocator.Proveedor.EliminarCuenta(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Borrado físico atómico de un proveedor COMPLETO (puente sync de <see cref="EliminarAtomicoAsync"/>).
        /// Lanza excepción con el mensaje del servidor si hay movimientos o si falla.
        /// </summary>
        public void EliminarAtomico(string codproveedor, int codempresa)
        {
            ProveedorEliminarAtomicoResultDto res = ServiceLocator.Proveedor.EliminarAtomico(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
            if (res == null || !res.Success)
            {
                throw new Exception(res?.Error ?? "No se pudo eliminar el proveedor.");
            }
        }

        /// <summary>
        /// Datos del proveedor por código o por nombre (tabla equivalente).
        /// Origen VB: Proveedores.ObtenerTodosNombre.
        /// </summary>
        /// <param name="nombre">Código o nombre del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Tabla tipada con los datos del proveedor (vacía si la API no responde).</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable ObtenerTodosNombre(string nombre, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Proveedor.ObtenerTodosNombre(nombre ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Agrega las cuentas del proveedor en la tabla equivalente.
        /// Origen VB: Proveedores.AgregarCuenta.
        /// </summary>
        public void AgregarCuenta(string codproveedor, string cuenta, string cuentaP, int codempresa)
        {
            ServiceLocator.Proveedor.AgregarCuenta(new ProveedorAgregarCuentaInputDto
            {
                codproveedor = codproveedor ?? "", cuenta = cuenta ?? "", cuentaP = cuentaP ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Aumenta en 1 el contador de proveedores de la empresa y retorna el número.
        /// Origen VB: Proveedores.ObtenerUltnum (Aumentarcontador de la tabla de contadores).
        /// </summary>
        public int ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.Proveedor.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Saldo potencial del anticipo: disponible + provisiones por aprobar.
        /// Clon del VB Mostrarsaldoanticipo.
        /// </summary>
        /// <param name="codproveedor">Código o RIF del proveedor.</param>
        /// <param name="codempresa">Empresa.</param>
        /// <returns>Saldo potencial sugerido para el anticipo.</returns>
        public double SaldoAnticipo(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.SaldoAnticipo(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Versión async de <see cref="SaldoAnticipo(string, int)"/>.
        /// </summary>
        public Task<double> SaldoAnticipoAsync(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.SaldoAnticipo(codproveedor ?? "", codempresa);
        }

        /// <summary>
        /// Disponible del anticipo del proveedor (clon de <see cref="SaldoAnticipo(string, int)"/>).
        /// </summary>
        public int ObtenerSaldoAdelanto(string codproveedor, int codempresa)
        {
            return ServiceLocator.Proveedor.ObtenerSaldoAdelanto(codproveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Busca proveedores por nombre o RIF en la empresa.
        /// Origen VB: Proveedores.Buscar.
        /// </summary>
        /// <param name="codempresa">Empresa.</param>
        /// <param name="termino">Texto de búsqueda.</param>
        /// <returns>Tabla tipada con los resultados.</returns>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero.Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable Buscar(int codempresa, string termino)
        {
            List<ProveedorBuscarDto> lista = ServiceLocator.Proveedor.Buscar(new ProveedorBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("razonsocial", typeof(string));
            dt.Columns.AddDedup("direccion", typeof(string));
            dt.Columns.AddDedup("tlf", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("tipoproveedor", typeof(string));
            dt.Columns.AddDedup("sujeto", typeof(int));
            dt.Columns.AddDedup("porcreten", typeof(double));
            dt.Columns.AddDedup("descripcionproveedor", typeof(string));
            dt.Columns.AddDedup("codtabuladorislr", typeof(string));
            dt.Columns.AddDedup("correoelectronico", typeof(string));
            dt.Columns.AddDedup("codtabuladorimun", typeof(string));
            dt.Columns.AddDedup("credito", typeof(int));
            dt.Columns.AddDedup("ir", typeof(string));
            dt.Columns.AddDedup("iva", typeof(string));
            dt.Columns.AddDedup("contacto", typeof(string));
            dt.Columns.AddDedup("exterior", typeof(int));

            foreach (ProveedorBuscarDto it in lista)
            {
                dt.Rows.Add(
                    it.codproveedor ?? "",
                    it.nombre ?? "",
                    it.razonsocial ?? "",
                    it.direccion ?? "",
                    it.tlf ?? "",
                    it.ruc ?? "",
                    it.aux ?? "",
                    it.tipoproveedor ?? "",
                    it.sujeto,
                    it.porcreten,
                    it.descripcionproveedor ?? "",
                    it.codtabuladorislr ?? "",
                    it.correoelectronico ?? "",
                    it.codtabuladorimun ?? "",
                    it.credito,
                    it.ir ?? "",
                    it.iva ?? "",
                    it.contacto ?? "",
                    it.exterior
                );
            }

            dt.AcceptChanges();
            return dt;
        }

        // ── Helpers

        private static DataTable ToDt(ProveedorTablaDto? src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            foreach (string c in src.Columnas)
            {
                dt.Columns.AddDedup(c, typeof(object));
            }

            foreach (List<object?> fila in src.Filas)
            {
                var nr = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                {
                    nr[i] = Unwrap(fila[i]) ?? DBNull.Value;
                }

                dt.Rows.Add(nr);
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// ToDt con inferencia de tipo por muestreo: la columna es string si el primer valor
        /// no nulo es string o si todos son nulos; en otro caso, object.
        /// </summary>
        private static DataTable ToDtTipado(ProveedorTablaDto? src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            int nCols = src.Columnas.Count;
            var filas = new List<object?[]>();
            foreach (List<object?> fila in src.Filas)
            {
                var arr = new object?[nCols];
                for (int i = 0; i < nCols && i < fila.Count; i++)
                {
                    arr[i] = Unwrap(fila[i]);
                }

                filas.Add(arr);
            }

            for (int i = 0; i < nCols; i++)
            {
                bool primero = false;
                bool esString = false;
                foreach (object?[] arr in filas)
                {
                    if (arr[i] != null)
                    {
                        primero = true;
                        esString = arr[i] is string;
                        break;
                    }
                }

                dt.Columns.AddDedup(src.Columnas[i], (esString || !primero) ? typeof(string) : typeof(object));
            }

            foreach (object?[] arr in filas)
            {
                DataRow nr = dt.NewRow();
                for (int i = 0; i < nCols; i++)
                {
                    nr[i] = arr[i] ?? DBNull.Value;
                }

                dt.Rows.Add(nr);
            }

            dt.AcceptChanges();
            return dt;
        }

        private static object? Unwrap(object? v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        if (je.TryGetDateTime(out DateTime d)) return d;
                        return je.GetString();
                    case JsonValueKind.Number:
                        if (je.TryGetInt32(out int i)) return i;
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDecimal(out decimal dec)) return dec;
                        return je.GetDouble();
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        return je.GetBoolean();
                    case JsonValueKind.Null:
                        return null;
                    default:
                        return je.ToString();
                }
            }
            return v;
        }
    }
}
