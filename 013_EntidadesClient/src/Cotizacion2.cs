/*
 * Holds one quotation record and sends every data operation to ServiceLocator.Cotizacion2,
 * converting between this object's double amounts and the DTO's decimal ones. Most operations come
 * in pairs: an Async method that awaits with ConfigureAwait(false), and a synchronous twin that
 * blocks on the same service task with GetAwaiter().GetResult(). Tabular results arrive as
 * Cotizacion2TablaDto and pass through ToDt, which turns System.Text.Json values into plain CLR
 * values; WrapDataSet packs the paged results. A record is loaded by Top1 into Cargar and saved by
 * ToDto into Agregar or Modificar, and both copy the same set of properties.
 */
using System;
using System.Data;

namespace Entidades.Client
{
    public class Cotizacion2
    {
        /// <summary>
        /// Fetches the record as a table rather than as a DTO. An empty table with no columns comes
        /// back when the service returns nothing.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> Top1Async(int codcotizacion, int codempresa) =>
            ToDt(await ServiceLocator.Cotizacion2.Top1Tabla(codcotizacion, codempresa).ConfigureAwait(false));

        /// <summary>
        /// The bool, int and string queries from here on return the service value unchanged. Only
        /// DataTable and DataSet results are converted.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa) =>
            await ServiceLocator.Cotizacion2.CantReg(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa) =>
            ToDt(await ServiceLocator.Cotizacion2.ObtenerTodos(codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodoGridControlAsync(int codempresa) =>
            ToDt(await ServiceLocator.Cotizacion2.ObtenerTodoGridControl(codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodoGridControlAsync(string vSucursal, int codempresa) =>
            ToDt(await ServiceLocator.Cotizacion2.ObtenerTodoGridControlPorSucursal(vSucursal, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> IniciaCotizaAsync(int codempresa) =>
            ToDt(await ServiceLocator.Cotizacion2.IniciaCotiza(codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa) =>
            ToDt(await ServiceLocator.Cotizacion2.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Passes a null sucursal through ToFiltroDto, which the overload below replaces with the
        /// branch. The result is a DataSet with a "Documentos" table and an empty "Metadatos"
        /// table.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> ObtenerTodoGridControlPaginadoAsync(FiltroFacturaPaginado filtro, int codempresa) =>
            WrapDataSet(await ServiceLocator.Cotizacion2.ObtenerTodoGridControlPaginado(ToFiltroDto(filtro, null), codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataSet> ObtenerTodoGridControlPaginadoAsync(FiltroFacturaPaginado filtro, string vSucursal, int codempresa) =>
            WrapDataSet(await ServiceLocator.Cotizacion2.ObtenerTodoGridControlPaginado(ToFiltroDto(filtro, vSucursal), codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int codcotizacion, int codempresa) =>
            await ServiceLocator.Cotizacion2.ExisteReg(codcotizacion, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExisteRegSerAsync(string serie, int codempresa) =>
            await ServiceLocator.Cotizacion2.ExisteRegSer(serie, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExisteRegFacturaAsync(string numeroplanillaexp, int codempresa) =>
            await ServiceLocator.Cotizacion2.ExisteRegFactura(numeroplanillaexp, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExisteRegFacturaExceptoAsync(string numeroplanillaexp, int codempresa, int vfactura) =>
            await ServiceLocator.Cotizacion2.ExisteRegFacturaExcepto(numeroplanillaexp, codempresa, vfactura).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExistePedidoRelacionadoAsync(int codpedido, int codempresa) =>
            await ServiceLocator.Cotizacion2.ExistePedidoRelacionado(codpedido, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExisteEntregaRelacionadaAsync(int codentrega, int codempresa) =>
            await ServiceLocator.Cotizacion2.ExisteEntregaRelacionada(codentrega, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExisteCotizacionRelacionadoAsync(int codcotizacion, int codempresa) =>
            await ServiceLocator.Cotizacion2.ExisteCotizacionRelacionado(codcotizacion, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExisteDespachoRelacionadoAsync(int codcotizacion, int codempresa) =>
            await ServiceLocator.Cotizacion2.ExisteDespachoRelacionado(codcotizacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends the whole current state through ToDto. Every property must be set as it should be
        /// stored, because empty strings and zeros are sent as they are.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync() =>
            await ServiceLocator.Cotizacion2.Agregar(ToDto()).ConfigureAwait(false);

        public async System.Threading.Tasks.Task ModificarAsync() =>
            await ServiceLocator.Cotizacion2.Modificar(ToDto()).ConfigureAwait(false);

        public async System.Threading.Tasks.Task EliminarAsync(int codcotizacion, int codempresa) =>
            await ServiceLocator.Cotizacion2.Eliminar(codcotizacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Checks that the record exists before writing the balance. If no record matches numero,
        /// nothing is written and no exception is raised.
        /// </summary>
        public async System.Threading.Tasks.Task ActualizarSaldoAsync(double saldo, int numero, int codempresa)
        {
            if (await ExisteRegAsync(numero, codempresa).ConfigureAwait(false))
                await ServiceLocator.Cotizacion2.ActualizarSaldo(saldo, numero, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task ActualizaStatusAsync(string nstatus, int codcotizacion, int codempresa) =>
            await ServiceLocator.Cotizacion2.ActualizaStatus(nstatus, codcotizacion, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task ActualizarArqueoAsync(int codarqueo, int Cotizacion2, int codempresa) =>
            await ServiceLocator.Cotizacion2.ActualizarArqueo(codarqueo, Cotizacion2, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task ActualizarFormadepagoAsync(string formadepago, int Cotizacion2, int codempresa) =>
            await ServiceLocator.Cotizacion2.ActualizarFormadepago(formadepago, Cotizacion2, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task ActualizarFacturaAsync(int codcotizacion, int codempresa, string nroautorizacion) =>
            await ServiceLocator.Cotizacion2.ActualizarFactura(codcotizacion, codempresa, nroautorizacion).ConfigureAwait(false);

        public async System.Threading.Tasks.Task ActualizarStatusSRIAsync(string status, int codcotizacion, int codempresa) =>
            await ServiceLocator.Cotizacion2.ActualizarStatusSRI(status, codcotizacion, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task ActualizarGuiaAsync(string ordencompra, string documento, int codempresa) =>
            await ServiceLocator.Cotizacion2.ActualizarGuia(ordencompra, documento, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa) =>
            await ServiceLocator.Cotizacion2.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<string> ObtenerultimonumeroAsync(int codempresa) =>
            await ServiceLocator.Cotizacion2.Obtenerultimonumero(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<string> ObtenernombreAsync(int codempresa) =>
            await ServiceLocator.Cotizacion2.Obtenerultimonumero(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<string> ObtenerTipoCajaCorrelativoAsync(string tipodoc, string codcaja, int codempresa) =>
            await ServiceLocator.Cotizacion2.ObtenerTipoCajaCorrelativo(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<string> ObtenerCorreoClienteAsync(int codcotizacion, int codempresa) =>
            await ServiceLocator.Cotizacion2.ObtenerCorreoCliente(codcotizacion, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<DataTable> VentasPorClienteAsync(int codempresa, string codcliente) =>
            ToDt(await ServiceLocator.Cotizacion2.VentasPorCliente(codempresa, codcliente).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ICEporFacturaAsync(int codcotizacion, int codempresa) =>
            ToDt(await ServiceLocator.Cotizacion2.ICEporFactura(codcotizacion, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Fills this instance from the DTO. CreateAsync is the only caller shown.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int codcotizacion, int codempresa)
        {
            Cargar(await ServiceLocator.Cotizacion2.Top1(codcotizacion, codempresa).ConfigureAwait(false));
        }

        /// <summary>Copia a la cotización la fila leída de la API, si la hay.</summary>
        private void Cargar(Entidades.Contracts.Dtos.Cotizacion2Dto dto)
        {
            // A null DTO, for example when no quotation matches, leaves the values the constructor
            // set: empty strings, zeros and the 1901-01-01 dates.
            if (dto != null)
            {
                // Null strings from the DTO become "", which keeps the rule from the parameterless
                // constructor that string properties are never null after loading.
                this.ruccliente = dto.ruccliente ?? "";
                // Each decimal amount is narrowed to double here. ToDto widens it back, so a value
                // can come back slightly different after a load and save.
                this.exento = (double)dto.exento;
                this.tarifaiva = (double)dto.tarifaiva;
                this.ice = (double)dto.ice;
                this.irbp = (double)dto.irbp;
                this.codcorrelativo = dto.codcorrelativo ?? "";
                this.SubtotalSinDesc = (double)dto.SubtotalSinDesc;
                this.Efectivo = (double)dto.Efectivo;
                this.Cambio = (double)dto.Cambio;
                this.codcotizacion = dto.codcotizacion;
                this.codcliente = dto.codcliente ?? "";
                this.codvendedor = dto.codvendedor ?? "";
                this.fecemis = dto.fecemis;
                this.fecvenc = dto.fecvenc;
                this.condpago = dto.condpago;
                this.nrocontrol = dto.nrocontrol ?? "";
                this.descripcion = dto.descripcion ?? "";
                this.porcdescuento = (double)dto.porcdescuento;
                this.descuento = (double)dto.descuento;
                this.descuentoAj = (double)dto.descuentoAj;
                this.subtotal = (double)dto.subtotal;
                this.impuesto = (double)dto.impuesto;
                this.otro = (double)dto.otro;
                this.total = (double)dto.total;
                this.saldo = (double)dto.saldo;
                this.impuestostring = dto.impuestostring ?? "";
                this.ordencompra = dto.ordencompra ?? "";
                this.codempresa = dto.codempresa;
                this.status = dto.status ?? "";
                this.numeroplanillaexp = dto.numeroplanillaexp ?? "";
                this.codlista = dto.codlista ?? "";
                this.autorizado = dto.autorizado ?? "";
                this.montocredito = (double)dto.montocredito;
                this.nroautorizacion = dto.nroautorizacion ?? "";
                this.formadepago = dto.formadepago ?? "";
                this.costo = (double)dto.costo;
                this.codarqueo = dto.codarqueo;
            }
        }

        /// <summary>
        /// Asynchronous way to build a loaded instance, in place of the blocking (codcotizacion,
        /// codempresa) constructor. It gives the same result: a blank instance when the record is
        /// not found.
        /// </summary>
        public static async System.Threading.Tasks.Task<Cotizacion2> CreateAsync(int codcotizacion, int codempresa)
        {
            var instance = new Cotizacion2();
            await instance.InitializeFromApiAsync1(codcotizacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codcotizacion { get; set; }
        public string codcliente { get; set; }
        public string ruccliente { get; set; }
        public string codvendedor { get; set; }
        /// <summary>
        /// 1901-01-01 is the date kept when nothing has been loaded, instead of DateTime.MinValue.
        /// It is sent as it is if the instance is saved without a date.
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 1, 1);
        public DateTime fecvenc { get; set; } = new DateTime(1901, 1, 1);
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double descuentoAj { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaexp { get; set; }
        public string codlista { get; set; }
        public double montocredito { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }
        public string formadepago { get; set; }
        public string autorizado { get; set; }
        public double costo { get; set; }
        public int codarqueo { get; set; }
        public double SubtotalSinDesc { get; set; }
        public double Efectivo { get; set; }
        public double Cambio { get; set; }

        /// <summary>
        /// Sets every string property to "", so the ToDto fallbacks only matter if a caller later
        /// assigns null.
        /// </summary>
        public Cotizacion2()
        {
            codcliente = "";
            ruccliente = "";
            codvendedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            ordencompra = "";
            status = "";
            numeroplanillaexp = "";
            codlista = "";
            nroautorizacion = "";
            codcorrelativo = "";
            formadepago = "";
            autorizado = "";
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the defaults are in place before Cargar
        /// overwrites them. The constructor blocks the calling thread until Top1 completes.
        /// </summary>
        public Cotizacion2(int codcotizacion, int codempresa) : this()
        {
            Cargar(ServiceLocator.Cotizacion2.Top1(codcotizacion, codempresa).GetAwaiter().GetResult());
        }

        public DataTable Top1(int codcotizacion, int codempresa) =>
            ToDt(ServiceLocator.Cotizacion2.Top1Tabla(codcotizacion, codempresa).GetAwaiter().GetResult());

        public int CantReg(int codempresa) =>
            ServiceLocator.Cotizacion2.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa) =>
            ToDt(ServiceLocator.Cotizacion2.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodoGridControl(int codempresa) =>
            ToDt(ServiceLocator.Cotizacion2.ObtenerTodoGridControl(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodoGridControl(string vSucursal, int codempresa) =>
            ToDt(ServiceLocator.Cotizacion2.ObtenerTodoGridControlPorSucursal(vSucursal, codempresa).GetAwaiter().GetResult());

        public DataTable IniciaCotiza(int codempresa) =>
            ToDt(ServiceLocator.Cotizacion2.IniciaCotiza(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) =>
            ToDt(ServiceLocator.Cotizacion2.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Makes two service calls in order. The page count for registrospagina rows per page comes
        /// back through totalpaginas, then the requested page of rows is fetched. The page count
        /// and the page are read separately.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = ServiceLocator.Cotizacion2.ObtenerTotalPaginas(codempresa, registrospagina).GetAwaiter().GetResult();
            return ToDt(ServiceLocator.Cotizacion2.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina, inicio).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Same two-call sequence as ObtenerTodosPaginado, with both calls limited to the given
        /// sucursal.
        /// </summary>
        public DataTable ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = ServiceLocator.Cotizacion2.ObtenerTotalPaginasSucursal(sucursal, codempresa, registrospagina).GetAwaiter().GetResult();
            return ToDt(ServiceLocator.Cotizacion2.ObtenerTodosPaginadoSucursal(sucursal, codempresa, paginasolicitada, registrospagina, inicio).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Looks up where codcotizacion falls when the list is cut into pages of registrospagina
        /// rows. Column 0 of the first row is the page and column 1 is the row.
        /// </summary>
        public void ObtenerPosicion(int codcotizacion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var dt = ToDt(ServiceLocator.Cotizacion2.ObtenerPosicion(codcotizacion, codempresa, registrospagina).GetAwaiter().GetResult());
            if (dt.Rows.Count > 0)
            {
                // ToDt has already unwrapped numbers, so these cells normally hold a long, for
                // example 3L, and the non-JsonElement branch converts it to 3.
                pagina = Convert.ToInt32(dt.Rows[0][0] is System.Text.Json.JsonElement d1 ? d1.GetInt32() : Convert.ToInt32(dt.Rows[0][0]));
                fila = Convert.ToInt32(dt.Rows[0][1] is System.Text.Json.JsonElement d2 ? d2.GetInt32() : Convert.ToInt32(dt.Rows[0][1]));
            }
            else
            {
                // With no row returned, both outputs are 0, which callers can treat as "not
                // found".
                pagina = 0;
                fila = 0;
            }
        }

        public DataSet ObtenerTodoGridControlPaginado(FiltroFacturaPaginado filtro, int codempresa) =>
            WrapDataSet(ServiceLocator.Cotizacion2.ObtenerTodoGridControlPaginado(ToFiltroDto(filtro, null), codempresa).GetAwaiter().GetResult());

        public DataSet ObtenerTodoGridControlPaginado(FiltroFacturaPaginado filtro, string vSucursal, int codempresa) =>
            WrapDataSet(ServiceLocator.Cotizacion2.ObtenerTodoGridControlPaginado(ToFiltroDto(filtro, vSucursal), codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(int codcotizacion, int codempresa) =>
            ServiceLocator.Cotizacion2.ExisteReg(codcotizacion, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegSer(string serie, int codempresa) =>
            ServiceLocator.Cotizacion2.ExisteRegSer(serie, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegFactura(string numeroplanillaexp, int codempresa) =>
            ServiceLocator.Cotizacion2.ExisteRegFactura(numeroplanillaexp, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegFacturaExcepto(string numeroplanillaexp, int codempresa, int vfactura) =>
            ServiceLocator.Cotizacion2.ExisteRegFacturaExcepto(numeroplanillaexp, codempresa, vfactura).GetAwaiter().GetResult();

        public bool ExistePedidoRelacionado(int codpedido, int codempresa) =>
            ServiceLocator.Cotizacion2.ExistePedidoRelacionado(codpedido, codempresa).GetAwaiter().GetResult();

        public bool ExisteEntregaRelacionada(int codentrega, int codempresa) =>
            ServiceLocator.Cotizacion2.ExisteEntregaRelacionada(codentrega, codempresa).GetAwaiter().GetResult();

        public bool ExisteCotizacionRelacionado(int codcotizacion, int codempresa) =>
            ServiceLocator.Cotizacion2.ExisteCotizacionRelacionado(codcotizacion, codempresa).GetAwaiter().GetResult();

        public bool ExisteDespachoRelacionado(int codcotizacion, int codempresa) =>
            ServiceLocator.Cotizacion2.ExisteDespachoRelacionado(codcotizacion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking counterpart of AgregarAsync. It sends the same DTO built by ToDto.
        /// </summary>
        public void Agregar() =>
            ServiceLocator.Cotizacion2.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar() =>
            ServiceLocator.Cotizacion2.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codcotizacion, int codempresa) =>
            ServiceLocator.Cotizacion2.Eliminar(codcotizacion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Both transaction variants call the plain Agregar and Modificar, so they send the same
        /// single service call.
        /// </summary>
        public void AgregarConTransaccion() => Agregar();
        public void ModificarConTransaccion() => Modificar();

        /// <summary>
        /// Same existence check as ActualizarSaldoAsync, made with a separate blocking ExisteReg
        /// call before the update.
        /// </summary>
        public void ActualizarSaldo(double saldo, int numero, int codempresa)
        {
            if (ExisteReg(numero, codempresa))
            {
                ServiceLocator.Cotizacion2.ActualizarSaldo(saldo, numero, codempresa).GetAwaiter().GetResult();
            }
        }

        public void ActualizaStatus(string nstatus, int codcotizacion, int codempresa) =>
            ServiceLocator.Cotizacion2.ActualizaStatus(nstatus, codcotizacion, codempresa).GetAwaiter().GetResult();

        public void ActualizarArqueo(int codarqueo, int Cotizacion2, int codempresa) =>
            ServiceLocator.Cotizacion2.ActualizarArqueo(codarqueo, Cotizacion2, codempresa).GetAwaiter().GetResult();

        public void ActualizarFormadepago(string formadepago, int Cotizacion2, int codempresa) =>
            ServiceLocator.Cotizacion2.ActualizarFormadepago(formadepago, Cotizacion2, codempresa).GetAwaiter().GetResult();

        public void ActualizarFactura(int codcotizacion, int codempresa, string nroautorizacion) =>
            ServiceLocator.Cotizacion2.ActualizarFactura(codcotizacion, codempresa, nroautorizacion).GetAwaiter().GetResult();

        public void ActualizarStatusSRI(string status, int codcotizacion, int codempresa) =>
            ServiceLocator.Cotizacion2.ActualizarStatusSRI(status, codcotizacion, codempresa).GetAwaiter().GetResult();

        public void ActualizarGuia(string ordencompra, string documento, int codempresa) =>
            ServiceLocator.Cotizacion2.ActualizarGuia(ordencompra, documento, codempresa).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa) =>
            ServiceLocator.Cotizacion2.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        public string Obtenerultimonumero(int codempresa) =>
            ServiceLocator.Cotizacion2.Obtenerultimonumero(codempresa).GetAwaiter().GetResult();

        public string Obtenernombre(int codempresa) =>
            ServiceLocator.Cotizacion2.Obtenerultimonumero(codempresa).GetAwaiter().GetResult();

        public string ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa) =>
            ServiceLocator.Cotizacion2.ObtenerTipoCajaCorrelativo(codempresa).GetAwaiter().GetResult();

        public string ObtenerCorreoCliente(int codcotizacion, int codempresa) =>
            ServiceLocator.Cotizacion2.ObtenerCorreoCliente(codcotizacion, codempresa).GetAwaiter().GetResult();

        public DataTable VentasPorCliente(int codempresa, string codcliente) =>
            ToDt(ServiceLocator.Cotizacion2.VentasPorCliente(codempresa, codcliente).GetAwaiter().GetResult());

        public DataTable ICEporFactura(int codcotizacion, int codempresa) =>
            ToDt(ServiceLocator.Cotizacion2.ICEporFactura(codcotizacion, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Ignores this instance's own properties. It loads a fresh copy of the record, changes
        /// only the two dates, the document and the key, and saves every other field as it was
        /// read.
        /// </summary>
        public void ActualizarTipoFactura(DateTime fecemis, DateTime fecvenc, string documento, string clave, int codcotizacion, int codempresa)
        {
            // Uses the blocking constructor, so this method blocks the calling thread for both the
            // load and the save.
            var cV = new Cotizacion2(codcotizacion, codempresa);
            // A code of 0 means Cargar received no DTO and the defaults remained, so the method
            // returns without saving a blank record.
            if (cV.codcotizacion == 0) return;
            cV.fecemis = fecemis;
            cV.fecvenc = fecvenc;
            // A null documento or clave is stored as "" instead of null.
            cV.numeroplanillaexp = documento ?? "";
            cV.nroautorizacion = clave ?? "";
            // Modificar sends the full DTO, so the fields that were not changed keep the values
            // just read.
            cV.Modificar();
        }

        /// <summary>
        /// Builds the service DTO from the current properties. Each double is widened to decimal
        /// with an explicit cast, which throws OverflowException for NaN, infinity or values
        /// outside the decimal range.
        /// </summary>
        private Entidades.Contracts.Dtos.Cotizacion2Dto ToDto() => new Entidades.Contracts.Dtos.Cotizacion2Dto
        {
            codcotizacion = this.codcotizacion,
            codcliente = this.codcliente ?? "",
            ruccliente = this.ruccliente ?? "",
            codvendedor = this.codvendedor ?? "",
            fecemis = this.fecemis,
            fecvenc = this.fecvenc,
            condpago = this.condpago,
            nrocontrol = this.nrocontrol ?? "",
            descripcion = this.descripcion ?? "",
            porcdescuento = (decimal)this.porcdescuento,
            descuento = (decimal)this.descuento,
            descuentoAj = (decimal)this.descuentoAj,
            subtotal = (decimal)this.subtotal,
            impuesto = (decimal)this.impuesto,
            otro = (decimal)this.otro,
            total = (decimal)this.total,
            saldo = (decimal)this.saldo,
            impuestostring = this.impuestostring ?? "",
            ordencompra = this.ordencompra ?? "",
            codempresa = this.codempresa,
            status = this.status ?? "",
            exento = (decimal)this.exento,
            tarifaiva = (decimal)this.tarifaiva,
            ice = (decimal)this.ice,
            irbp = (decimal)this.irbp,
            numeroplanillaexp = this.numeroplanillaexp ?? "",
            codlista = this.codlista ?? "",
            montocredito = (decimal)this.montocredito,
            nroautorizacion = this.nroautorizacion ?? "",
            codcorrelativo = this.codcorrelativo ?? "",
            formadepago = this.formadepago ?? "",
            autorizado = this.autorizado ?? "",
            costo = (decimal)this.costo,
            codarqueo = this.codarqueo,
            SubtotalSinDesc = (decimal)this.SubtotalSinDesc,
            Efectivo = (decimal)this.Efectivo,
            Cambio = (decimal)this.Cambio
        };

        /// <summary>
        /// A null filter becomes a new FiltroFacturaPaginado, so the service always receives a
        /// filter object, with whatever defaults that class sets.
        /// </summary>
        private static Entidades.Contracts.Dtos.Cotizacion2PaginadoFiltroDto ToFiltroDto(FiltroFacturaPaginado f, string sucursal)
        {
            if (f == null) f = new FiltroFacturaPaginado();
            return new Entidades.Contracts.Dtos.Cotizacion2PaginadoFiltroDto
            {
                Pagina = f.Pagina,
                TamanoPagina = f.TamanoPagina,
                OrdenCampo = f.OrdenCampo,
                OrdenDireccion = f.OrdenDireccion,
                FiltroCodigo = f.FiltroCodigo,
                FiltroCliente = f.FiltroCliente,
                FiltroDocumento = f.FiltroDocumento,
                FiltroEstado = f.FiltroEstado,
                FiltroFechaDesde = f.FiltroFechaDesde,
                FiltroFechaHasta = f.FiltroFechaHasta,
                FiltroPlazo = f.FiltroPlazo,
                FiltroGlobal = f.FiltroGlobal,
                Sucursal = sucursal
            };
        }

        /// <summary>
        /// Packs the converted rows as table "Documentos" and adds "Metadatos" as a table with no
        /// columns or rows. Callers that look up either table by name will find it.
        /// </summary>
        private static DataSet WrapDataSet(Entidades.Contracts.Dtos.Cotizacion2TablaDto src)
        {
            var ds = new DataSet();
            var dt = ToDt(src);
            dt.TableName = "Documentos";
            ds.Tables.Add(dt);
            var meta = new DataTable("Metadatos");
            ds.Tables.Add(meta);
            return ds;
        }

        /// <summary>
        /// Converts the service's column list and row lists into a DataTable whose columns all have
        /// type object.
        /// </summary>
        private static DataTable ToDt(Entidades.Contracts.Dtos.Cotizacion2TablaDto src)
        {
            var dt = new DataTable();
            // A missing DTO or column list gives an empty table with no columns, not null, so
            // callers can read Rows.Count safely.
            if (src == null || src.Columnas == null) return dt;
            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            // With columns but no row list, the result is an empty table that keeps its columns.
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var r in src.Filas)
            {
                // The value array is sized to the table's columns. If a row is shorter, the
                // missing slots stay null and DataTable uses the column default for them. Values
                // beyond the last column are dropped.
                var vals = new object[dt.Columns.Count];
                // Both bounds are checked: a two-value row in a three-column table fills columns 0
                // and 1 only.
                for (int i = 0; i < dt.Columns.Count && i < r.Count; i++)
                    vals[i] = Unwrap(r[i]);
                dt.Rows.Add(vals);
            }
            // Marks every added row as Unchanged, so GetChanges on the returned table reports
            // nothing.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns a deserialized cell into a value a DataTable can hold. JSON elements become CLR
        /// primitives and null becomes DBNull.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                // JSON strings become string, and a null from GetString falls back to "".
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String: return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers are tried as long first, so 42 becomes 42L. A fractional value
                        // such as 4.5 fails that test and becomes the double 4.5.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        // A number that fits neither long nor double is returned as its raw JSON
                        // text.
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    // Objects, arrays and other kinds are stored as their raw JSON text, not
                    // parsed.
                    default: return je.GetRawText();
                }
            }
            // Values that are already CLR objects, not JsonElement, are passed through unchanged.
            return v;
        }
    }
}
