/*
 * Serie is a client facade over ServiceLocator.Serie: each method forwards its arguments to the
 * matching remote call and, for queries, turns the returned DTOs into DataTables for WinForms
 * forms. Most operations come twice, an async form that awaits with ConfigureAwait(false) and a
 * blocking form that waits through GetAwaiter().GetResult(), and both forms share the private
 * converters ToDtLista, ToDtCbo and ToDtBusqueda. An instance also holds one series record in its
 * public properties: ObtenerAsync, CreateAsync or the two-argument constructor fill them through
 * CopyFrom, and Agregar, Modificar and ModificarImpresoras read them back into input DTOs, so a
 * write sends only what was loaded or set beforehand.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Serie / Establecimiento. Todos los métodos van vía Clients (API HTTP); no usa ADO.NET.
    /// </summary>
    public class Serie
    {
        #region Lista y consulta

        /// <summary>
        /// The async wrappers here add only ConfigureAwait(false), so work after the await does not
        /// resume on the caller's UI context; the caller's own await still returns to its context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Serie.CantReg(codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // The full list for the company goes through ToDtLista, so this table has the same
            // columns and column types as ObtenerTop1Async and the blocking ObtenerTodos.
            var list = await ServiceLocator.Serie.ObtenerTodos(codempresa).ConfigureAwait(false);
            // ToDtLista loops over the list without a null check, so the service call must return
            // a list; an empty list gives a table with all 21 columns and no rows.
            return ToDtLista(list);
        }

        public async Task<DataTable> ObtenerTop1Async(string codserie, int codempresa)
        {
            // Uses the list-shaped call and the same converter as ObtenerTodosAsync, so the caller
            // reads the record as Rows[0] and should check Rows.Count first, because the table
            // holds exactly as many rows as the service returned.
            var list = await ServiceLocator.Serie.ObtenerTop1(codserie, codempresa).ConfigureAwait(false);
            return ToDtLista(list);
        }

        public async Task<DataTable> ObtenerLIQ_confirmacionAsync(string serie, string numero_formateado, int codempresa)
        {
            // Each returned string becomes one row of the single nrodoc column, with null entries
            // stored as empty strings; an empty list leaves the column with no rows, so Rows.Count
            // tells the caller whether anything came back.
            var list = await ServiceLocator.Serie.ObtenerLIQ_confirmacion(serie, numero_formateado, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("nrodoc", typeof(string));
            foreach (var s in list)
                dt.Rows.Add(s ?? "");
            // AcceptChanges marks every added row as Unchanged, so the new table reports no
            // pending changes to GetChanges or to change-tracking bindings.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerRETEN_confirmacionAsync(string serie, string numero_formateado, int codempresa)
        {
            // Same shape as ObtenerLIQ_confirmacionAsync, except that the single column is named
            // nroretencion.
            var list = await ServiceLocator.Serie.ObtenerRETEN_confirmacion(serie, numero_formateado, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("nroretencion", typeof(string));
            foreach (var s in list)
                dt.Rows.Add(s ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerImpresoraAsync(string serie, int codempresa)
        {
            // The result has at most one row: when the service returns null the table still
            // carries the ladoder, chat and impresora columns but has zero rows, so callers must
            // test Rows.Count before reading Rows[0].
            var dto = await ServiceLocator.Serie.ObtenerImpresora(serie, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("ladoder", typeof(string));
            dt.Columns.AddDedup("chat", typeof(string));
            dt.Columns.AddDedup("impresora", typeof(string));
            if (dto != null)
                dt.Rows.Add(dto.ladoder ?? "", dto.chat ?? "", dto.impresora ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Combo de establecimientos (Establecimientos, sin Retenciones).</summary>
        public async Task<DataTable> ObtenerTodosCboAsync(int codempresa)
        {
            // ToDtCbo adds the derived Titulo column on top of the fields the service returns, so
            // every combo method yields the same six columns.
            var list = await ServiceLocator.Serie.ObtenerTodosCbo(codempresa).ConfigureAwait(false);
            return ToDtCbo(list);
        }

        /// <summary>Combo de retenciones filtrado.</summary>
        public async Task<DataTable> ObtenerTodosCboRetencionLegacyAsync(int codempresa)
        {
            // Calls the same service method as ObtenerTodosCboRetencionAsync and the blocking
            // ObtenerTodosCboRetencion, so all three return identical tables.
            var list = await ServiceLocator.Serie.ObtenerTodosCboRetencion(codempresa).ConfigureAwait(false);
            return ToDtCbo(list);
        }

        /// <summary>Combo de facturas filtrado.</summary>
        public async Task<DataTable> ObtenerTodosCboFacturaLegacyAsync(int codempresa)
        {
            // Calls the same service method as ObtenerTodosCboFacturaAsync and the blocking
            // ObtenerTodosCboFactura, so all three return identical tables.
            var list = await ServiceLocator.Serie.ObtenerTodosCboFactura(codempresa).ConfigureAwait(false);
            return ToDtCbo(list);
        }

        /// <summary>Combo de establecimientos por sucursal.</summary>
        public async Task<DataTable> ObtenerCboSucursalAsync(int codempresa, string sucursal)
        {
            // The sucursal filter is passed to the service as a string, unchanged, even though the
            // sucursal property of this class is an int.
            var list = await ServiceLocator.Serie.ObtenerCboSucursal(codempresa, sucursal).ConfigureAwait(false);
            return ToDtCbo(list);
        }

        /// <summary>Combo de retenciones por sucursal.</summary>
        public async Task<DataTable> ObtenerCboSucursalRetencionAsync(int codempresa, string sucursal)
        {
            var list = await ServiceLocator.Serie.ObtenerCboSucursalRetencion(codempresa, sucursal).ConfigureAwait(false);
            return ToDtCbo(list);
        }

        /// <summary>
        /// Only the service's boolean is returned; no instance property is read or changed.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codSerie, int codempresa)
            => await ServiceLocator.Serie.ExisteReg(codSerie, codempresa).ConfigureAwait(false);

        // Estado de serie en uso (mantener API async; usado desde SerieABM)
        public async Task<bool> SerieEnUsoFacturaAsync(string codSerie, int codempresa)
            => await ServiceLocator.Serie.SerieEnUsoFactura(codSerie, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Like SerieEnUsoFacturaAsync, the answer comes entirely from the service for the given
        /// code and company, and the instance state plays no part.
        /// </summary>
        public async Task<bool> SerieEnUsoNcreditoAsync(string codSerie, int codempresa)
            => await ServiceLocator.Serie.SerieEnUsoNcredito(codSerie, codempresa).ConfigureAwait(false);

        public async Task<bool> SerieEnUsoRetencionAsync(string codSerie, int codempresa)
            => await ServiceLocator.Serie.SerieEnUsoRetencion(codSerie, codempresa).ConfigureAwait(false);

        #endregion

        #region Agregar, Modificar, Eliminar

        /// <summary>
        /// BuildAgregarInput reads the properties at the moment of the call, so they must be loaded
        /// or set beforehand, and changes made while the await is pending are not sent.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Serie.Agregar(BuildAgregarInput()).ConfigureAwait(false);

        /// <summary>
        /// Sends the same input DTO as AgregarAsync, built by BuildAgregarInput; only the remote
        /// operation differs.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.Serie.Modificar(BuildAgregarInput()).ConfigureAwait(false);

        /// <summary>
        /// Only the series key, the company, the six modulo fields, direstablecimiento and codigo
        /// are sent, with each null string replaced by an empty one; descripcion, the counters and
        /// the other properties are left out of this update.
        /// </summary>
        public async Task ModificarImpresorasAsync()
            => await ServiceLocator.Serie.ModificarImpresoras(new SerieModificarImpresorasInputDto
            {
                codSerie = codSerie ?? "",
                codempresa = codempresa,
                modulo = modulo ?? "", modulo2 = modulo2 ?? "", modulo3 = modulo3 ?? "",
                modulo4 = modulo4 ?? "", modulo5 = modulo5 ?? "", modulo6 = modulo6 ?? "",
                direstablecimiento = direstablecimiento ?? "", codigo = codigo ?? ""
            }).ConfigureAwait(false);

        /// <summary>Asigna este establecimiento a una sucursal.</summary>
        public async Task ModificarSerieAsync(string codsucursal, string serie, int codempresa)
            => await ServiceLocator.Serie.ModificarSerie(codsucursal, serie, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Eliminar and the Actualiza methods take the series and company as parameters and ignore
        /// the instance's codSerie and codempresa properties.
        /// </summary>
        public async Task EliminarAsync(string codSerie, int codempresa)
            => await ServiceLocator.Serie.Eliminar(codSerie, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The numero parameter is an int here, while the numero property of this class is a long.
        /// </summary>
        public async Task ActualizaFijoAsync(int numero, string codSerie, int codempresa)
            => await ServiceLocator.Serie.ActualizaFijo(numero, codSerie, codempresa).ConfigureAwait(false);

        #endregion

        #region Obtener, números

        public async Task<DataTable> ObtenerTipoFacturacionAsync(string serie, int codempresa)
        {
            // The result has at most one row, with tipofacturacion and modulo4; a null DTO leaves
            // a zero-row table, and null fields become empty strings.
            var dto = await ServiceLocator.Serie.ObtenerTipoFacturacion(serie, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("tipofacturacion", typeof(string));
            dt.Columns.AddDedup("modulo4", typeof(string));
            if (dto != null)
                dt.Rows.Add(dto.tipofacturacion ?? "", dto.modulo4 ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same service call as ObtenerSerieAsync; this method awaits the call, while
        /// ObtenerSerieAsync returns the service task directly.
        /// </summary>
        public async Task<string> ObtenerSerieLegacyAsync(int codempresa)
            => await ServiceLocator.Serie.ObtenerSerie(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Each ObtenerX below returns the integer that the service reports for the given series;
        /// none of them updates numero, numeroret or the other counter properties of the instance.
        /// </summary>
        public async Task<int> ObtenerFacturaAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerFactura(serie, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerGuiaAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerGuia(serie, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerNcreAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerNcre(serie, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerNdebAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerNdeb(serie, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerLqAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerLq(serie, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerRetenAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerReten(serie, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Reten_n calls a separate service method from ObtenerRetenAsync, so the two can return
        /// different values for the same series.
        /// </summary>
        public async Task<int> ObtenerReten_nAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerReten_n(serie, codempresa).ConfigureAwait(false);
        /// <summary>Obtiene el siguiente número de retención de forma atómica.</summary>
        public async Task<int> ObtenerRetenAtomicoAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerRetenAtomico(serie, codempresa).ConfigureAwait(false);

        /// <summary>Obtiene el siguiente número de Nota de Crédito de forma atómica.</summary>
        public async Task<int> ObtenerNcreAtomicoAsync(string serie, int codempresa)
            => await ServiceLocator.Serie.ObtenerNcreAtomico(serie, codempresa).ConfigureAwait(false);
        public async Task ActualizaRetAsync(int numero, string codSerie, int codempresa)
            => await ServiceLocator.Serie.ActualizaRet(numero, codSerie, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Unlike ActualizaRetAsync and ActualizaGuiaAsync, this call passes no number, only the
        /// series and company.
        /// </summary>
        public async Task ActualizaLiqAsync(string codSerie, int codempresa)
            => await ServiceLocator.Serie.ActualizaLiq(codSerie, codempresa).ConfigureAwait(false);

        public async Task ActualizaGuiaAsync(int numero, string codSerie, int codempresa)
            => await ServiceLocator.Serie.ActualizaGuia(numero, codSerie, codempresa).ConfigureAwait(false);

        /// <summary>Búsqueda en establecimientos (cmbCampoBusqueda_SelectedIndexChanged).</summary>
        public async Task<DataTable> ObtenerTodosBusquedaAsync(string SqlQuery, int codempresa)
        {
            // A null query text is sent as an empty string; otherwise the text goes to the service
            // unchanged, together with the company, inside SerieBusquedaInputDto.
            var list = await ServiceLocator.Serie.ObtenerTodosBusqueda(new SerieBusquedaInputDto
            {
                SqlQuery = SqlQuery ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
            // ToDtBusqueda accepts a null list and then returns the typed table with no rows.
            return ToDtBusqueda(list);
        }

        #endregion

        #region Propiedades (usadas por ABM y códigos existentes)

        /// <summary>
        /// These public properties hold the state for one series record: CopyFrom writes them,
        /// while BuildAgregarInput and ModificarImpresoras read them.
        /// </summary>
        public string codSerie { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// numero is a long, matching the long numero column in ToDtLista and ToDtBusqueda; the
        /// other counters are ints.
        /// </summary>
        public long numero { get; set; }
        public int numeroret { get; set; }
        public int numeronc { get; set; }
        public int numerond { get; set; }
        public int numeroguia { get; set; }
        public int numerolq { get; set; }
        /// <summary>
        /// sucursal is an int here, while ObtenerCboSucursal takes its sucursal filter as a string.
        /// </summary>
        public int sucursal { get; set; }
        public string codalmacen { get; set; }
        public string modulo { get; set; }
        public string modulo2 { get; set; }
        public string modulo3 { get; set; }
        public string modulo4 { get; set; }
        public string modulo5 { get; set; }
        public string modulo6 { get; set; }
        public string direstablecimiento { get; set; }
        /// <summary>
        /// Every write built from this instance sends this value, and CopyFrom sets it to 0 when
        /// the service returns no record, so it must be set again before a write in that case.
        /// </summary>
        public int codempresa { get; set; }
        public string tipofacturacion { get; set; }
        public int fijo { get; set; }
        public string codigo { get; set; }
        /// <summary>
        /// logo, tieneLogo and logoEstado are filled by CopyFrom, but BuildAgregarInput does not
        /// map them, so Agregar and Modificar do not send them.
        /// </summary>
        public string logo { get; set; }
        public string NombreComercial { get; set; }
        public bool tieneLogo { get; set; }
        public string logoEstado { get; set; }
        /// <summary>
        /// documentoManual, inhabilitada, emiteRet and ventaCredito are ints that are copied in and
        /// sent out unchanged; this class gives their values no meaning.
        /// </summary>
        public int documentoManual { get; set; }
        public int inhabilitada { get; set; }
        public int emiteRet { get; set; }
        public int ventaCredito { get; set; }

        /// <summary>Constructor vacío: el llamador debe poblar con ObtenerAsync(codSerie, codempresa) o con set de propiedades.</summary>
        public Serie()
        {
        }

        /// <summary>Constructor síncrono (compat): carga vía Top1 en el constructor.</summary>
        public Serie(string codSerie, int codempresa)
        {
            // Blocks the constructing thread until the remote Top1 call finishes;
            // GetAwaiter().GetResult() rethrows the task's own exception rather than an
            // AggregateException, so a failed call makes the constructor throw.
            var dto = ServiceLocator.Serie.Top1(codSerie, codempresa).GetAwaiter().GetResult();
            CopyFrom(dto);
        }

        /// <summary>Crea una instancia y carga vía API. codSerie vacío = siguiente código.</summary>
        public static async Task<Serie> ObtenerAsync(string codSerie, int codempresa)
        {
            var s = new Serie();
            // Top1 returns a single SerieDto, unlike ObtenerTop1, which returns a list for the
            // DataTable path.
            var dto = await ServiceLocator.Serie.Top1(codSerie, codempresa).ConfigureAwait(false);
            s.CopyFrom(dto);
            return s;
        }

        private async Task InitializeFromApiAsync(string codSerie, int codempresa)
        {
            // Reached only through CreateAsync, and it has the same effect as ObtenerAsync: one
            // Top1 call followed by CopyFrom on a fresh instance.
            var dto = await ServiceLocator.Serie.Top1(codSerie, codempresa).ConfigureAwait(false);
            CopyFrom(dto);
        }

        /// <summary>Crea una instancia y la inicializa vía API.</summary>
        public static async Task<Serie> CreateAsync(string codSerie, int codempresa)
        {
            var instance = new Serie();
            // The instance is returned only after initialization completes, so callers never see a
            // half-filled object; an exception from Top1 propagates out of CreateAsync.
            await instance.InitializeFromApiAsync(codSerie, codempresa).ConfigureAwait(false);
            return instance;
        }

        private void CopyFrom(SerieDto dto)
        {
            // A null DTO resets the stored fields to empty strings or zero, codempresa included,
            // so a failed lookup does not leave values from an earlier load in place.
            if (dto == null)
            {
                codSerie = ""; descripcion = ""; numero = 0; numeroret = 0; numeronc = 0;
                numerond = 0; numeroguia = 0; numerolq = 0; sucursal = 0; codalmacen = "";
                modulo = ""; modulo2 = ""; modulo3 = ""; modulo4 = ""; modulo5 = ""; modulo6 = "";
                direstablecimiento = ""; codempresa = 0; tipofacturacion = "";
                logo = ""; NombreComercial = ""; documentoManual = 0; fijo = 0;
                inhabilitada = 0; emiteRet = 0; ventaCredito = 0; codigo = "";
                return;
            }
            // Strings are coalesced to empty so that callers and BuildAgregarInput can use them
            // without null checks; numeric fields are copied as they arrive.
            codSerie = dto.codSerie ?? "";
            descripcion = dto.descripcion ?? "";
            numero = dto.numero;
            numeroret = dto.numeroret;
            numeronc = dto.numeronc;
            numeroguia = dto.numeroguia;
            numerond = dto.numerond;
            numerolq = dto.numerolq;
            sucursal = dto.sucursal;
            codalmacen = dto.codalmacen ?? "";
            modulo = dto.modulo ?? "";
            modulo2 = dto.modulo2 ?? "";
            modulo3 = dto.modulo3 ?? "";
            modulo4 = dto.modulo4 ?? "";
            modulo5 = dto.modulo5 ?? "";
            modulo6 = dto.modulo6 ?? "";
            direstablecimiento = dto.direstablecimiento ?? "";
            codempresa = dto.codempresa;
            tipofacturacion = dto.tipofacturacion ?? "";
            fijo = dto.fijo;
            codigo = dto.codigo ?? "";
            logo = dto.logo ?? "";
            NombreComercial = dto.NombreComercial ?? "";
            tieneLogo = dto.tieneLogo;
            logoEstado = dto.logoEstado ?? "";
            documentoManual = dto.documentoManual;
            inhabilitada = dto.inhabilitada;
            emiteRet = dto.emiteRet;
            ventaCredito = dto.ventaCredito;
        }

        #endregion

        #region Métodos síncronos (compat, usan .GetAwaiter().GetResult() sobre API)

        /// <summary>
        /// The blocking counterparts wait on the same service task that their async siblings await,
        /// holding the calling thread until the HTTP call ends, and they build identical tables
        /// with the same converters.
        /// </summary>
        public int CantReg(int codempresa) => ServiceLocator.Serie.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
        {
            var list = ServiceLocator.Serie.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return ToDtLista(list);
        }

        public DataTable ObtenerTop1(string codserie, int codempresa)
        {
            var list = ServiceLocator.Serie.ObtenerTop1(codserie, codempresa).GetAwaiter().GetResult();
            return ToDtLista(list);
        }

        public DataTable ObtenerLIQ_confirmacion(string serie, string numero_formateado, int codempresa)
        {
            // Kept in step with ObtenerLIQ_confirmacionAsync: same nrodoc column and same
            // null-to-empty rule, so a change to one should be mirrored in the other.
            var list = ServiceLocator.Serie.ObtenerLIQ_confirmacion(serie, numero_formateado, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("nrodoc", typeof(string));
            foreach (var s in list)
                dt.Rows.Add(s ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerRETEN_confirmacion(string serie, string numero_formateado, int codempresa)
        {
            var list = ServiceLocator.Serie.ObtenerRETEN_confirmacion(serie, numero_formateado, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("nroretencion", typeof(string));
            foreach (var s in list)
                dt.Rows.Add(s ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerImpresora(string serie, int codempresa)
        {
            // The same zero-row result on a null DTO applies here as in ObtenerImpresoraAsync.
            var dto = ServiceLocator.Serie.ObtenerImpresora(serie, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("ladoder", typeof(string));
            dt.Columns.AddDedup("chat", typeof(string));
            dt.Columns.AddDedup("impresora", typeof(string));
            if (dto != null)
                dt.Rows.Add(dto.ladoder ?? "", dto.chat ?? "", dto.impresora ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosCbo(int codempresa)
        {
            var list = ServiceLocator.Serie.ObtenerTodosCbo(codempresa).GetAwaiter().GetResult();
            return ToDtCbo(list);
        }

        public DataTable ObtenerTodosCboRetencion(int codempresa)
        {
            var list = ServiceLocator.Serie.ObtenerTodosCboRetencion(codempresa).GetAwaiter().GetResult();
            return ToDtCbo(list);
        }

        public DataTable ObtenerTodosCboFactura(int codempresa)
        {
            var list = ServiceLocator.Serie.ObtenerTodosCboFactura(codempresa).GetAwaiter().GetResult();
            return ToDtCbo(list);
        }

        /// <summary>Versiones async para uso en formularios (evitan freeze).</summary>
        public async Task<DataTable> ObtenerTodosCboRetencionAsync(int codempresa)
        {
            // Same service call and converter as ObtenerTodosCboRetencionLegacyAsync; the two
            // methods return identical tables.
            var list = await ServiceLocator.Serie.ObtenerTodosCboRetencion(codempresa).ConfigureAwait(false);
            return ToDtCbo(list);
        }

        public async Task<DataTable> ObtenerTodosCboFacturaAsync(int codempresa)
        {
            // Same service call and converter as ObtenerTodosCboFacturaLegacyAsync; the two
            // methods return identical tables.
            var list = await ServiceLocator.Serie.ObtenerTodosCboFactura(codempresa).ConfigureAwait(false);
            return ToDtCbo(list);
        }

        public DataTable ObtenerCboSucursal(int codempresa, string sucursal)
        {
            var list = ServiceLocator.Serie.ObtenerCboSucursal(codempresa, sucursal).GetAwaiter().GetResult();
            return ToDtCbo(list);
        }

        public DataTable ObtenerCboSucursalRetencion(int codempresa, string sucursal)
        {
            var list = ServiceLocator.Serie.ObtenerCboSucursalRetencion(codempresa, sucursal).GetAwaiter().GetResult();
            return ToDtCbo(list);
        }

        public bool ExisteReg(string codSerie, int codempresa) => ServiceLocator.Serie.ExisteReg(codSerie, codempresa).GetAwaiter().GetResult();

        public bool SerieEnUsoFactura(string codSerie, int codempresa)
            => ServiceLocator.Serie.SerieEnUsoFactura(codSerie, codempresa).GetAwaiter().GetResult();
        public bool SerieEnUsoNcredito(string codSerie, int codempresa)
            => ServiceLocator.Serie.SerieEnUsoNcredito(codSerie, codempresa).GetAwaiter().GetResult();
        public bool SerieEnUsoRetencion(string codSerie, int codempresa)
            => ServiceLocator.Serie.SerieEnUsoRetencion(codSerie, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of AgregarAsync; it uses the same BuildAgregarInput snapshot of the
        /// properties.
        /// </summary>
        public void Agregar()
            => ServiceLocator.Serie.Agregar(BuildAgregarInput()).GetAwaiter().GetResult();
        public void Modificar()
            => ServiceLocator.Serie.Modificar(BuildAgregarInput()).GetAwaiter().GetResult();

        /// <summary>
        /// Maps the instance properties one by one; null strings become empty, except
        /// NombreComercial, which is passed as it is and so may arrive null. logo, tieneLogo and
        /// logoEstado are not mapped.
        /// </summary>
        private SerieAgregarInputDto BuildAgregarInput() => new SerieAgregarInputDto
        {
            codSerie = codSerie ?? "",
            descripcion = descripcion ?? "",
            numero = numero,
            numeroret = numeroret,
            numeronc = numeronc,
            numeroguia = numeroguia,
            numerond = numerond,
            numerolq = numerolq,
            sucursal = sucursal,
            codalmacen = codalmacen ?? "",
            modulo = modulo ?? "", modulo2 = modulo2 ?? "", modulo3 = modulo3 ?? "",
            modulo4 = modulo4 ?? "", modulo5 = modulo5 ?? "", modulo6 = modulo6 ?? "",
            direstablecimiento = direstablecimiento ?? "",
            codigo = codigo ?? "",
            codempresa = codempresa,
            tipofacturacion = tipofacturacion ?? "",
            fijo = fijo,
            documentoManual = documentoManual,
            inhabilitada = inhabilitada,
            emiteRet = emiteRet,
            ventaCredito = ventaCredito,
            NombreComercial = NombreComercial
        };

        /// <summary>
        /// Builds the same reduced DTO as ModificarImpresorasAsync, so a field added to one
        /// initializer must be added to the other as well.
        /// </summary>
        public void ModificarImpresoras()
            => ServiceLocator.Serie.ModificarImpresoras(new SerieModificarImpresorasInputDto
            {
                codSerie = codSerie ?? "",
                codempresa = codempresa,
                modulo = modulo ?? "", modulo2 = modulo2 ?? "", modulo3 = modulo3 ?? "",
                modulo4 = modulo4 ?? "", modulo5 = modulo5 ?? "", modulo6 = modulo6 ?? "",
                direstablecimiento = direstablecimiento ?? "", codigo = codigo ?? ""
            }).GetAwaiter().GetResult();

        public void ModificarSerie(string codsucursal, string serie, int codempresa)
            => ServiceLocator.Serie.ModificarSerie(codsucursal, serie, codempresa).GetAwaiter().GetResult();

        public void Eliminar(string codSerie, int codempresa) => ServiceLocator.Serie.Eliminar(codSerie, codempresa).GetAwaiter().GetResult();

        public void ActualizaFijo(int numero, string codSerie, int codempresa) => ServiceLocator.Serie.ActualizaFijo(numero, codSerie, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTipoFacturacion(string serie, int codempresa)
        {
            // Same at-most-one-row table as ObtenerTipoFacturacionAsync, with a zero-row table
            // when the DTO is null.
            var dto = ServiceLocator.Serie.ObtenerTipoFacturacion(serie, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("tipofacturacion", typeof(string));
            dt.Columns.AddDedup("modulo4", typeof(string));
            if (dto != null)
                dt.Rows.Add(dto.tipofacturacion ?? "", dto.modulo4 ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public string ObtenerSerie(int codempresa) => ServiceLocator.Serie.ObtenerSerie(codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// ObtenerSerieAsync and ObtenerRetenNAsync return the service task without awaiting, so
        /// exceptions and the continuation context are left to the caller's own await.
        /// </summary>
        public Task<string> ObtenerSerieAsync(int codempresa) => ServiceLocator.Serie.ObtenerSerie(codempresa);
        public int ObtenerFactura(string serie, int codempresa) => ServiceLocator.Serie.ObtenerFactura(serie, codempresa).GetAwaiter().GetResult();
        public int ObtenerGuia(string serie, int codempresa) => ServiceLocator.Serie.ObtenerGuia(serie, codempresa).GetAwaiter().GetResult();
        public int ObtenerNcre(string serie, int codempresa) => ServiceLocator.Serie.ObtenerNcre(serie, codempresa).GetAwaiter().GetResult();
        public int ObtenerNdeb(string serie, int codempresa) => ServiceLocator.Serie.ObtenerNdeb(serie, codempresa).GetAwaiter().GetResult();
        public int ObtenerLq(string serie, int codempresa) => ServiceLocator.Serie.ObtenerLq(serie, codempresa).GetAwaiter().GetResult();
        public int ObtenerReten(string serie, int codempresa) => ServiceLocator.Serie.ObtenerReten(serie, codempresa).GetAwaiter().GetResult();
        public int ObtenerReten_n(string serie, int codempresa) => ServiceLocator.Serie.ObtenerReten_n(serie, codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Async counterpart of ObtenerReten_n; it calls the same service method as
        /// ObtenerReten_nAsync under a different name.
        /// </summary>
        public Task<int> ObtenerRetenNAsync(string serie, int codempresa) => ServiceLocator.Serie.ObtenerReten_n(serie, codempresa);
        /// <summary>
        /// Blocking wrappers for the atomic calls described on ObtenerRetenAtomicoAsync and
        /// ObtenerNcreAtomicoAsync.
        /// </summary>
        public int ObtenerRetenAtomico(string serie, int codempresa) => ServiceLocator.Serie.ObtenerRetenAtomico(serie, codempresa).GetAwaiter().GetResult();
        public int ObtenerNcreAtomico(string serie, int codempresa) => ServiceLocator.Serie.ObtenerNcreAtomico(serie, codempresa).GetAwaiter().GetResult();
        public void ActualizaRet(int numero, string codSerie, int codempresa) => ServiceLocator.Serie.ActualizaRet(numero, codSerie, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of ActualizaLiqAsync; like it, this call sends no number.
        /// </summary>
        public void ActualizaLiq(string codSerie, int codempresa) => ServiceLocator.Serie.ActualizaLiq(codSerie, codempresa).GetAwaiter().GetResult();

        public void ActualizaGuia(int numero, string codSerie, int codempresa) => ServiceLocator.Serie.ActualizaGuia(numero, codSerie, codempresa).GetAwaiter().GetResult();

        #endregion

        #region DTO -> DataTable (para formularios WinForms)

        /// <summary>
        /// DataRowCollection.Add with an object array fills columns by position, so the value order
        /// in the Rows.Add call below must match these 21 columns exactly; numero goes into a long
        /// column and the counters into int columns.
        /// </summary>
        private static DataTable ToDtLista(List<SerieListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codSerie", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("numero", typeof(long));
            dt.Columns.AddDedup("numeroret", typeof(int));
            dt.Columns.AddDedup("numeronc", typeof(int));
            dt.Columns.AddDedup("numeroguia", typeof(int));
            dt.Columns.AddDedup("numerond", typeof(int));
            dt.Columns.AddDedup("numerolq", typeof(int));
            dt.Columns.AddDedup("sucursal", typeof(int));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("modulo", typeof(string));
            dt.Columns.AddDedup("tipofacturacion", typeof(string));
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("fijo", typeof(int));
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("logo", typeof(string));
            dt.Columns.AddDedup("NombreComercial", typeof(string));
            dt.Columns.AddDedup("documentoManual", typeof(int));
            dt.Columns.AddDedup("inhabilitada", typeof(int));
            dt.Columns.AddDedup("emiteRet", typeof(int));
            dt.Columns.AddDedup("ventaCredito", typeof(int));
            // The list must not be null here; each DTO becomes one row, with null strings turned
            // into empty ones.
            foreach (var s in list)
                dt.Rows.Add(s.codSerie ?? "", s.descripcion ?? "", s.numero, s.numeroret, s.numeronc, s.numeroguia, s.numerond, s.numerolq, s.sucursal, s.codalmacen ?? "", s.modulo ?? "", s.tipofacturacion ?? "", s.Tipo ?? "", s.fijo, s.codigo ?? "", s.logo ?? "", s.NombreComercial ?? "", s.documentoManual, s.inhabilitada, s.emiteRet, s.ventaCredito);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Produces the six combo columns; the space in the "GALVEFEN Vtas" column name differs
        /// from the DTO property GALVEFENVtas, so consumers must use the column name as written.
        /// </summary>
        private static DataTable ToDtCbo(List<SerieCboDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("GALVEFEN Vtas", typeof(string));
            dt.Columns.AddDedup("Doc", typeof(int));
            dt.Columns.AddDedup("Descripcion", typeof(string));
            dt.Columns.AddDedup("Titulo", typeof(string));
            foreach (var s in list)
            {
                var cod = s.Codigo ?? "";
                // Only the description is trimmed; the code is kept as it is.
                var desc = (s.Descripcion ?? "").Trim();
                // Example: Codigo "001" with Descripcion " Matriz " gives desc "Matriz" and Titulo
                // "001 - Matriz"; a blank or null description gives Titulo "001".
                var titulo = desc.Length > 0 ? cod + " - " + desc : cod;
                // When the boxed Doc is null, DBNull.Value is stored in the int column, which is
                // how a DataTable represents a missing value.
                dt.Rows.Add(cod, s.Tipo ?? "", s.GALVEFENVtas ?? "", (object)s.Doc ?? DBNull.Value, desc, titulo);
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            // Blocking form of ObtenerTodosBusquedaAsync, with the same null-to-empty rule for the
            // query text.
            var list = ServiceLocator.Serie.ObtenerTodosBusqueda(new SerieBusquedaInputDto { SqlQuery = SqlQuery ?? "", codempresa = codempresa }).GetAwaiter().GetResult();
            return ToDtBusqueda(list);
        }

        /// <summary>
        /// Builds 14 columns. The first twelve match ToDtLista's first twelve, then
        /// descripcioncorrelativo takes the place of Tipo, followed by fijo, so forms should read
        /// these tables by column name, not by position.
        /// </summary>
        private static DataTable ToDtBusqueda(List<SerieBusquedaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codSerie", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("numero", typeof(long));
            dt.Columns.AddDedup("numeroret", typeof(int));
            dt.Columns.AddDedup("numeronc", typeof(int));
            dt.Columns.AddDedup("numeroguia", typeof(int));
            dt.Columns.AddDedup("numerond", typeof(int));
            dt.Columns.AddDedup("numerolq", typeof(int));
            dt.Columns.AddDedup("sucursal", typeof(int));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("modulo", typeof(string));
            dt.Columns.AddDedup("tipofacturacion", typeof(string));
            dt.Columns.AddDedup("descripcioncorrelativo", typeof(string));
            dt.Columns.AddDedup("fijo", typeof(int));
            // Unlike ToDtLista and ToDtCbo, this converter checks for null, and a null list yields
            // the typed columns with no rows.
            if (list != null)
                foreach (var s in list)
                    dt.Rows.Add(s.codSerie ?? "", s.descripcion ?? "", s.numero, s.numeroret, s.numeronc, s.numeroguia, s.numerond, s.numerolq, s.sucursal, s.codalmacen ?? "", s.modulo ?? "", s.tipofacturacion ?? "", s.descripcioncorrelativo ?? "", s.fijo);
            dt.AcceptChanges();
            return dt;
        }

        #endregion
    }
}
