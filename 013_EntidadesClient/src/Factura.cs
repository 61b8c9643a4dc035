/*
 * Client-side model for one factura record: its public properties hold the record's fields, and
 * nearly every method forwards to ServiceLocator.Factura and reshapes the reply. Loading goes
 * through PopulateFrom, which copies a FacturaRowDto into the properties. Saving goes the other
 * way, through ToInputDto and BuildGuardarDto into GuardarFactura. Tabular replies arrive as
 * FacturaTablaDto and become DataTable or DataSet objects through ToDt (every column object),
 * ToDtTipado (per-column CLR types), BuildTablaForm or WrapDataSet, with JSON cells unwrapped
 * first. Most operations come in pairs: the synchronous one blocks on the service task with
 * GetAwaiter().GetResult(), and the Async one awaits it with ConfigureAwait(false).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Instances are plain mutable state with no validation. A new Factura() has zero numbers,
    /// empty strings and default dates, which is also what callers get back when a lookup is
    /// skipped or the service yields null. Queries act on their own arguments, and only the save
    /// methods read the properties.
    /// </summary>
    public class Factura
    {
        #region Campos

        /// <summary>
        /// Propiedad codfactura.
        /// </summary>
        public int codfactura
        {
            // PopulateFrom sets this from Codfactura. BuildGuardarDto sends it as the wrapper's
            // Codfactura, next to codempresa, not inside the ToInputDto payload.
            get;
            set;
        }



        /// <summary>
        /// Propiedad fecemis.
        /// </summary>
        public System.DateTime fecemis
        {
            // Stays DateTime.MinValue until PopulateFrom runs or a caller sets it. ToInputDto
            // sends it unchanged, so an instance saved without a load or assignment carries that
            // minimum value.
            get;
            set;
        }



        /// <summary>
        /// Propiedad fecvenc.
        /// </summary>
        public System.DateTime fecvenc
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad codcliente.
        /// </summary>
        public string codcliente
        {
            // String properties start as empty strings, but PopulateFrom assigns the DTO values
            // directly. After a load they hold whatever the DTO carried, null included.
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad ruccliente.
        /// </summary>
        public string ruccliente
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad condpago.
        /// </summary>
        public int condpago
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad codvendedor.
        /// </summary>
        public string codvendedor
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad nrocontrol.
        /// </summary>
        public string nrocontrol
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad descripcion.
        /// </summary>
        public string descripcion
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad porcdescuento.
        /// </summary>
        public double porcdescuento
        {
            // Amounts and percentages are double here but leave as decimal in ToInputDto. A NaN,
            // infinite or out-of-range double makes that cast throw OverflowException when Agregar
            // or Modificar builds the payload.
            get;
            set;
        }



        /// <summary>
        /// Propiedad descuento.
        /// </summary>
        public double descuento
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad descuentoAj.
        /// </summary>
        public double descuentoAj
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad impuestostring.
        /// </summary>
        public string impuestostring
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad subtotal.
        /// </summary>
        public double subtotal
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad impuesto.
        /// </summary>
        public double impuesto
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad otro.
        /// </summary>
        public double otro
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad total.
        /// </summary>
        public double total
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad saldo.
        /// </summary>
        public double saldo
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad codempresa.
        /// </summary>
        public int codempresa
        {
            // Loaded by PopulateFrom and sent by BuildGuardarDto on the wrapper, not in the inner
            // payload. The query methods take their own codempresa argument and do not read this
            // one.
            get;
            set;
        }



        /// <summary>
        /// Propiedad ordencompra.
        /// </summary>
        public string ordencompra
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad status.
        /// </summary>
        public string status
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad montocredito.
        /// </summary>
        public double montocredito
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad costo.
        /// </summary>
        public double costo
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad numeroplanillaexp.
        /// </summary>
        public string numeroplanillaexp
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad codlista.
        /// </summary>
        public string codlista
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad nroautorizacion.
        /// </summary>
        public string nroautorizacion
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad formadepago.
        /// </summary>
        public string formadepago
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad codarqueo.
        /// </summary>
        public int codarqueo
        {
            // PopulateFrom fills this, but ToInputDto does not send it. ActualizarArqueo changes
            // it on the service from its own arguments.
            get;
            set;
        }



        /// <summary>
        /// Propiedad impuesto5.
        /// </summary>
        public double impuesto5
        {
            // PopulateFrom does not copy impuesto5, exento, tarifaiva, tarifaiva5, ice or irbp, so
            // after a load they stay zero unless set by hand. ToInputDto still sends all of them.
            get;
            set;
        }



        /// <summary>
        /// Propiedad exento.
        /// </summary>
        public double exento
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad tarifaiva.
        /// </summary>
        public double tarifaiva
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad tarifaiva5.
        /// </summary>
        public double tarifaiva5
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad ice.
        /// </summary>
        public double ice
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad irbp.
        /// </summary>
        public double irbp
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad codcorrelativo.
        /// </summary>
        public string codcorrelativo
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad SubtotalSinDesc.
        /// </summary>
        public double SubtotalSinDesc
        {
            // SubtotalSinDesc, Efectivo and Cambio are written only by callers and read only by
            // ToInputDto. No load path in the class fills them.
            get;
            set;
        }



        /// <summary>
        /// Propiedad Efectivo.
        /// </summary>
        public double Efectivo
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad Cambio.
        /// </summary>
        public double Cambio
        {
            get;
            set;
        }



        /// <summary>
        /// Propiedad autorizado.
        /// </summary>
        public string autorizado
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad usuario.
        /// </summary>
        public string usuario
        {
            get;
            set;
        } = "";



        /// <summary>
        /// Propiedad aux.
        /// </summary>
        public string aux
        {
            get;
            set;
        } = "";

        #endregion

        #region Constructores

        /// <summary>
        /// Constructor sin parámetros.
        /// </summary>
        public Factura()
        {
        }



        /// <summary>
        /// Constructor codfactura.
        /// </summary>
        public Factura(int codfactura, int codempresa)
        {
            // Blocks the calling thread until CargarPorId completes. GetAwaiter().GetResult()
            // rethrows the service's own exception rather than an AggregateException, so a failed
            // load makes the constructor throw.
            var dto = ServiceLocator.Factura.CargarPorId(codfactura, codempresa).GetAwaiter().GetResult();
            // A null reply makes PopulateFrom return early, so a missing record yields an object
            // with default values instead of an exception.
            PopulateFrom(dto);
        }



        /// <summary>
        /// Constructor documento.
        /// </summary>
        public Factura(int vacio, string documento, int codempresa)
        {
            // A null documento is sent as an empty string, so the service call still happens
            // instead of failing here.
            var dto = ServiceLocator.Factura.CargarPorDocumento(documento ?? "", codempresa).GetAwaiter().GetResult();
            PopulateFrom(dto);
        }



        /// <summary>
        /// Awaitable counterpart of the id constructor, used by CreateAsync. It exists because a
        /// constructor cannot await.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codfactura, int codempresa)
        {
            // With ConfigureAwait(false), PopulateFrom may run on a thread-pool thread. That is
            // harmless here because the instance has not yet been returned to any caller.
            var dto = await ServiceLocator.Factura.CargarPorId(codfactura, codempresa).ConfigureAwait(false);
            PopulateFrom(dto);
        }



        /// <summary>
        /// Creación asíncrona por codfactura.
        /// </summary>
        public static async Task<Factura> CreateAsync(int codfactura, int codempresa)
        {
            // The object is created with the parameterless constructor first, then filled, so the
            // network call can be awaited rather than blocked on.
            var instance = new Factura();
            await instance.InitializeFromApiAsync1(codfactura, codempresa).ConfigureAwait(false);
            return instance;
        }



        /// <summary>
        /// Awaitable counterpart of the documento constructor. The documento null-to-empty rule is
        /// the same as in the synchronous path.
        /// </summary>
        private async Task InitializeFromApiAsync2(int vacio, string documento, int codempresa)
        {
            var dto = await ServiceLocator.Factura.CargarPorDocumento(documento ?? "", codempresa).ConfigureAwait(false);
            PopulateFrom(dto);
        }



        /// <summary>
        /// Creación asíncrona por documento.
        /// </summary>
        public static async Task<Factura> CreateAsync(int vacio, string documento, int codempresa)
        {
            // Overloads are told apart by signature: CreateAsync(5, 1) loads by id, and
            // CreateAsync(0, doc, 1) loads by documento.
            var instance = new Factura();
            await instance.InitializeFromApiAsync2(vacio, documento, codempresa).ConfigureAwait(false);
            return instance;
        }



        /// <summary>
        /// CargarPorNroControl — clone síncrono en ServiceLocator.Factura.CargarPorNroControl.
        /// </summary>
        public static Factura PorNroControl(
            string nrocontrol,
            int codempresa)
        {
            // A null, empty or whitespace nrocontrol returns an empty Factura at once, without a
            // service call. For example, three spaces give default values immediately.
            if (string.IsNullOrWhiteSpace(nrocontrol))
            {
                return new Factura();
            }

            var factura = new Factura();
            // A null reply leaves the new instance empty, the same result as the whitespace guard,
            // so the result alone does not tell the two cases apart.
            var dto = ServiceLocator.Factura.CargarPorNroControl(nrocontrol, codempresa).GetAwaiter().GetResult();
            factura.PopulateFrom(dto);
            return factura;
        }



        /// <summary>
        /// CargarPorDocumentoCliente — clone síncrono en ServiceLocator.Factura.CargarPorDocumentoCliente.
        /// </summary>
        public static Factura PorDocumentoCliente(
            string documento,
            string codcliente,
            int codempresa)
        {
            // Only documento is checked. A null codcliente is sent as an empty string, so a lookup
            // that has a documento but no client still reaches the service.
            if (string.IsNullOrWhiteSpace(documento))
            {
                return new Factura();
            }

            var factura = new Factura();
            // Blocks until CargarPorDocumentoCliente returns, then copies the row. A null reply
            // leaves defaults.
            var dto = ServiceLocator.Factura.CargarPorDocumentoCliente(documento, codcliente ?? "", codempresa).GetAwaiter().GetResult();
            factura.PopulateFrom(dto);
            return factura;
        }



        /// <summary>
        /// CargarPorDocumentoCliente — versión asíncrona.
        /// </summary>
        public static async Task<Factura> PorDocumentoClienteAsync(
            string documento,
            string codcliente,
            int codempresa)
        {
            // Same guard as the synchronous PorDocumentoCliente: a blank documento returns an
            // empty object without calling the service.
            if (string.IsNullOrWhiteSpace(documento))
            {
                return new Factura();
            }

            var factura = new Factura();
            // Awaited with ConfigureAwait(false). The null-to-empty handling of codcliente matches
            // the synchronous version.
            var dto = await ServiceLocator.Factura.CargarPorDocumentoCliente(documento, codcliente ?? "", codempresa).ConfigureAwait(false);
            factura.PopulateFrom(dto);
            return factura;
        }



        /// <summary>
        /// CargarPorNroControl — versión asíncrona.
        /// </summary>
        public static async Task<Factura> PorNroControlAsync(
            string nrocontrol,
            int codempresa)
        {
            // A blank nrocontrol returns early, as in PorNroControl. The awaited path is otherwise
            // the same lookup.
            if (string.IsNullOrWhiteSpace(nrocontrol))
            {
                return new Factura();
            }

            var factura = new Factura();
            var dto = await ServiceLocator.Factura.CargarPorNroControl(nrocontrol, codempresa).ConfigureAwait(false);
            factura.PopulateFrom(dto);
            return factura;
        }

        #endregion

        #region Consultas

        /// <summary>
        /// Clone de Factura.ExisteRegFactura (cliente → client → server).
        /// </summary>
        public bool ExisteRegFactura(
            string factura,
            int codempresa)
        {
            // factura is forwarded as given, null included, while most string arguments in this
            // class are turned into empty strings. A failed call throws instead of returning
            // false.
            return ServiceLocator.Factura.ExisteRegFactura(
                factura,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ExisteRegFacturaAsync — async nativo.
        /// </summary>
        public async Task<bool> ExisteRegFacturaAsync(
            string factura,
            int codempresa)
        {
            // Awaitable form of ExisteRegFactura, with the same argument handling.
            return await ServiceLocator.Factura.ExisteRegFactura(
                factura,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodosCriterio2 (cliente → client → server).
        /// </summary>
        public DataTable ObtenerTodosCriterio2(
            string criterio,
            int codempresa)
        {
            // A null criterio becomes an empty string. The reply goes through ToDtTipado, so
            // columns such as TOTAL come back as decimal and FECHA as DateTime instead of object.
            return ToDtTipado(
                ServiceLocator.Factura.ObtenerTodosCriterio2(
                    criterio ?? "",
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodosCriterio2Async — async nativo.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterio2Async(
            string criterio,
            int codempresa)
        {
            // Same typing as the synchronous version. Only the wait differs.
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodosCriterio2(
                criterio ?? "",
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodosCriterio2PorSucursal (cliente → client → server).
        /// </summary>
        public DataTable ObtenerTodosCriterio2PorSucursal(
            string criterio,
            string sucursal,
            int codempresa)
        {
            // Both strings are turned from null into empty before the call. The resulting table is
            // typed by TipoColumnaFacturaGrid.
            return ToDtTipado(
                ServiceLocator.Factura.ObtenerTodosCriterio2PorSucursal(
                    criterio ?? "",
                    sucursal ?? "",
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodosCriterio2PorSucursalAsync — async nativo.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterio2PorSucursalAsync(
            string criterio,
            string sucursal,
            int codempresa)
        {
            // Awaitable form of the sucursal-filtered criterio query, with the same coalescing and
            // typing.
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodosCriterio2PorSucursal(
                criterio ?? "",
                sucursal ?? "",
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.IniciaFactura (cliente → client → server).
        /// </summary>
        public DataTable IniciaFactura(
            int codempresa)
        {
            // This overload sends null as the sucursal, while the string overload turns a null
            // vSucursal into an empty string. So IniciaFactura(x) and IniciaFactura(null, x) send
            // different values. The result uses ToDt, so every column is object.
            return ToDt(
                ServiceLocator.Factura.IniciaFactura(
                    null,
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// IniciaFacturaAsync — async nativo.
        /// </summary>
        public async Task<DataTable> IniciaFacturaAsync(
            int codempresa)
        {
            // Sends null as the sucursal, like the synchronous no-sucursal overload.
            return ToDt(await ServiceLocator.Factura.IniciaFactura(
                null,
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.IniciaFactura (cliente → client → server).
        /// </summary>
        public DataTable IniciaFactura(
            string vSucursal,
            int codempresa)
        {
            // A null vSucursal is sent as an empty string. The reply stays untyped through ToDt.
            return ToDt(
                ServiceLocator.Factura.IniciaFactura(
                    vSucursal ?? "",
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// IniciaFacturaAsync — async nativo.
        /// </summary>
        public async Task<DataTable> IniciaFacturaAsync(
            string vSucursal,
            int codempresa)
        {
            // Awaitable string-sucursal overload, with the same null-to-empty rule.
            return ToDt(await ServiceLocator.Factura.IniciaFactura(
                vSucursal ?? "",
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.IniciaFacturaTodas (cliente → client → server).
        /// </summary>
        public DataTable IniciaFacturaTodas(
            int codempresa)
        {
            // No sucursal is sent at all, only codempresa. The table stays untyped like the other
            // IniciaFactura variants.
            return ToDt(
                ServiceLocator.Factura.IniciaFacturaTodas(
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// IniciaFacturaTodasAsync — async nativo.
        /// </summary>
        public async Task<DataTable> IniciaFacturaTodasAsync(
            int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.IniciaFacturaTodas(
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ExisteReg (cliente → client → server).
        /// </summary>
        public bool ExisteReg(
            int codfactura,
            int codempresa)
        {
            // The bool from the service is returned unchanged. A failed call throws rather than
            // yielding false.
            return ServiceLocator.Factura.ExisteReg(
                codfactura,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ExisteRegAsync — async nativo.
        /// </summary>
        public async Task<bool> ExisteRegAsync(
            int codfactura,
            int codempresa)
        {
            return await ServiceLocator.Factura.ExisteReg(
                codfactura,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ExisteRegSer (cliente → client → server).
        /// </summary>
        public bool ExisteRegSer(
            string serie,
            int codempresa)
        {
            // A null serie is sent as an empty string before the existence check.
            return ServiceLocator.Factura.ExisteRegSer(
                serie ?? "",
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ExisteRegSerAsync — async nativo.
        /// </summary>
        public async Task<bool> ExisteRegSerAsync(
            string serie,
            int codempresa)
        {
            return await ServiceLocator.Factura.ExisteRegSer(
                serie ?? "",
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ExistePedidoRelacionado (cliente → client → server).
        /// </summary>
        public bool ExistePedidoRelacionado(
            int codpedido,
            int codempresa)
        {
            // ExistePedidoRelacionado, ExisteEntregaRelacionada and ExisteCotizacionRelacionado
            // share one shape: an int key plus codempresa go out unchanged, and the bool comes
            // back unchanged.
            return ServiceLocator.Factura.ExistePedidoRelacionado(
                codpedido,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ExistePedidoRelacionadoAsync — async nativo.
        /// </summary>
        public async Task<bool> ExistePedidoRelacionadoAsync(
            int codpedido,
            int codempresa)
        {
            return await ServiceLocator.Factura.ExistePedidoRelacionado(
                codpedido,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ExisteEntregaRelacionada (cliente → client → server).
        /// </summary>
        public bool ExisteEntregaRelacionada(
            int codentrega,
            int codempresa)
        {
            // The entrega key is forwarded as is. No range check happens on this side, so zero or
            // negative keys still reach the service.
            return ServiceLocator.Factura.ExisteEntregaRelacionada(
                codentrega,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ExisteEntregaRelacionadaAsync — async nativo.
        /// </summary>
        public async Task<bool> ExisteEntregaRelacionadaAsync(
            int codentrega,
            int codempresa)
        {
            return await ServiceLocator.Factura.ExisteEntregaRelacionada(
                codentrega,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ExisteCotizacionRelacionado (cliente → client → server).
        /// </summary>
        public bool ExisteCotizacionRelacionado(
            int codcotizacion,
            int codempresa)
        {
            // The cotización check follows the same pass-through pattern as the pedido and entrega
            // checks.
            return ServiceLocator.Factura.ExisteCotizacionRelacionado(
                codcotizacion,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ExisteCotizacionRelacionadoAsync — async nativo.
        /// </summary>
        public async Task<bool> ExisteCotizacionRelacionadoAsync(
            int codcotizacion,
            int codempresa)
        {
            return await ServiceLocator.Factura.ExisteCotizacionRelacionado(
                codcotizacion,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ObtenerTipoCajaCorrelativo (cliente → client → server).
        /// </summary>
        public string ObtenerTipoCajaCorrelativo(
            string tipodoc,
            string codcaja,
            int codempresa)
        {
            // Both text keys are turned from null into empty strings. The string answer is
            // returned exactly as the service gives it.
            return ServiceLocator.Factura.ObtenerTipoCajaCorrelativo(
                tipodoc ?? "",
                codcaja ?? "",
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ObtenerTipoCajaCorrelativoAsync — async nativo.
        /// </summary>
        public async Task<string> ObtenerTipoCajaCorrelativoAsync(
            string tipodoc,
            string codcaja,
            int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerTipoCajaCorrelativo(
                tipodoc ?? "",
                codcaja ?? "",
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.Top1 (cliente → client → server).
        /// </summary>
        public DataTable Top1(
            int codfactura,
            int codempresa)
        {
            // Untyped conversion through ToDt: each column is object, and cells are unwrapped from
            // JSON by Unwrap.
            return ToDt(
                ServiceLocator.Factura.Top1(
                    codfactura,
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// Top1Async — async nativo.
        /// </summary>
        public async Task<DataTable> Top1Async(
            int codfactura,
            int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.Top1(
                codfactura,
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.CargarParaForm (cliente → client → server).
        /// </summary>
        public static DataSet CargarParaForm(
            int codfactura,
            int codempresa)
        {
            // A null reply is replaced by an empty FacturaCargaFormDto, so the four tables below
            // are still created, each with no columns. Callers can therefore look up Cabecera,
            // Detalle, InfoAdicional and InfoAdicional2 by name without a null check.
            var dto = ServiceLocator.Factura.CargarParaForm(
                codfactura,
                codempresa).GetAwaiter().GetResult() ?? new FacturaCargaFormDto();
            var ds = new DataSet();
            // Only Cabecera gets date typing, with fecemis and fecvenc as DateTime columns. Every
            // other column in the four tables stays object.
            ds.Tables.Add(BuildTablaForm(dto.Cabecera, "Cabecera", "fecemis", "fecvenc"));
            ds.Tables.Add(BuildTablaForm(dto.Detalle, "Detalle"));
            ds.Tables.Add(BuildTablaForm(dto.InfoAdicional, "InfoAdicional"));
            ds.Tables.Add(BuildTablaForm(dto.InfoAdicional2, "InfoAdicional2"));
            return ds;
        }



        /// <summary>
        /// Builds a named DataTable from a column list and positional rows, typing the named date
        /// columns as DateTime. CargarParaForm and CargarParaFormAsync call it once per table.
        /// </summary>
        private static DataTable BuildTablaForm(
            FacturaTablaDto src,
            string nombre,
            params string[] columnasFecha)
        {
            var dt = new DataTable(nombre);
            // Without a column list there is no shape to build. The table comes back with its name
            // but no columns or rows, even if Filas holds data.
            if (src == null || src.Columnas == null)
            {
                dt.AcceptChanges();
                return dt;
            }

            // fechas stays null when no date names are passed, and the column loop treats that as
            // having no date columns.
            HashSet<string> fechas = null;
            if (columnasFecha != null && columnasFecha.Length > 0)
            {
                // Matching ignores case, so a service column spelled FECEMIS or Fecemis still
                // matches the fecemis argument.
                fechas = new HashSet<string>(columnasFecha, StringComparer.OrdinalIgnoreCase);
            }

            foreach (string col in src.Columnas)
            {
                // Columns are added in service order, and cells are later matched to them by
                // position. The order of Columnas is therefore what ties each cell to its column.
                dt.Columns.AddDedup(col, fechas != null && fechas.Contains(col) ? typeof(DateTime) : typeof(object));
            }

            if (src.Filas != null)
            {
                foreach (List<object> fila in src.Filas)
                {
                    // The array is sized to the table, not the row. With 3 columns, a 2-cell row
                    // leaves the third slot null, and a 5-cell row loses its last 2 cells at the
                    // loop bound.
                    object[] vals = new object[dt.Columns.Count];
                    for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    {
                        // After deserialization, cells can be JsonElement values. UnwrapCelda
                        // turns them into CLR values before any date conversion.
                        object desenv = UnwrapCelda(fila[i]);
                        if (dt.Columns[i].DataType == typeof(DateTime))
                        {
                            // DBNull passes through, and anything else goes to Convert.ToDateTime
                            // with the invariant culture. Text in a culture-specific format can
                            // throw FormatException, and a cell that unwrapped to a number or bool
                            // throws InvalidCastException.
                            desenv = desenv is DBNull
                                ? DBNull.Value
                                : (object)Convert.ToDateTime(desenv, System.Globalization.CultureInfo.InvariantCulture);
                        }

                        vals[i] = desenv;
                    }

                    // Null slots left by short rows are stored as DBNull by the DataTable.
                    dt.Rows.Add(vals);
                }
            }

            // AcceptChanges marks the loaded rows Unchanged, so the row state reflects only edits
            // made after loading.
            dt.AcceptChanges();
            return dt;
        }



        /// <summary>
        /// Converts one deserialized cell for BuildTablaForm. Null and JSON null become DBNull,
        /// strings and booleans become their CLR values, numbers go through the chain below, and
        /// arrays and objects become raw JSON text.
        /// </summary>
        private static object UnwrapCelda(object v)
        {
            if (v == null)
            {
                return DBNull.Value;
            }

            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String:
                        // JSON strings become .NET strings. The empty-string fallback only guards
                        // GetString's nullable return.
                        return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Numbers try long first, then decimal, then double. For example, 42
                        // becomes long 42, and 12.50 becomes decimal 12.50 with its scale kept.
                        // Only a value outside decimal's range reaches the double step.
                        if (je.TryGetInt64(out long l))
                        {
                            return l;
                        }

                        if (je.TryGetDecimal(out decimal dec))
                        {
                            return dec;
                        }

                        if (je.TryGetDouble(out double dbl))
                        {
                            return dbl;
                        }

                        // Reached only when no numeric type accepts the number. Its JSON text is
                        // kept instead of failing the row.
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    default:
                        // Arrays and objects are kept as their raw JSON text.
                        return je.GetRawText();
                }
            }

            // Values that are not JsonElement are already CLR values and pass through unchanged.
            return v;
        }



        /// <summary>
        /// CargarParaFormAsync — async nativo.
        /// Misma reconstrucción de tipos que el sync (fecemis/fecvenc → DateTime).
        /// </summary>
        public static async Task<DataSet> CargarParaFormAsync(
            int codfactura,
            int codempresa)
        {
            // Same null replacement as the synchronous version, so the four named tables are still
            // produced when the service yields nothing.
            var dto = await ServiceLocator.Factura.CargarParaForm(
                codfactura,
                codempresa).ConfigureAwait(false) ?? new FacturaCargaFormDto();
            var ds = new DataSet();
            // Same per-table build order and date typing as CargarParaForm, so callers indexing
            // tables by position see the same layout.
            ds.Tables.Add(BuildTablaForm(dto.Cabecera, "Cabecera", "fecemis", "fecvenc"));
            ds.Tables.Add(BuildTablaForm(dto.Detalle, "Detalle"));
            ds.Tables.Add(BuildTablaForm(dto.InfoAdicional, "InfoAdicional"));
            ds.Tables.Add(BuildTablaForm(dto.InfoAdicional2, "InfoAdicional2"));
            return ds;
        }

        #endregion

        #region InfoAdicional y operaciones de control

        /// <summary>
        /// Clone de Factura.EliminarInfoAdicional (cliente → client → server) (no-op; la inserción vía GuardarInfoAdicionalFactura elimina e inserta).
        /// </summary>
        public static void EliminarInfoAdicional(
            int codfactura,
            int codempresa)
        {
        }



        /// <summary>
        /// Clone de Factura.EliminarInfoAdicional2 (cliente → client → server) (no-op; la inserción vía GuardarInfoAdicionalFactura2 elimina e inserta).
        /// </summary>
        public static void EliminarInfoAdicional2(
            int codfactura,
            int codempresa)
        {
        }



        /// <summary>Lanza si la API no confirmó el guardado de la información adicional.</summary>
        private static void ConfirmarInfoAdicional(InfoAdicionalFacturaResultDto res)
        {
            // Error takes precedence over PasoQueFallo, which takes precedence over a generic
            // text. A failed result with Error null and PasoQueFallo set throws with the
            // PasoQueFallo text, and a null result throws with its own message. Every
            // GuardarInfoAdicionalFactura caller therefore either sees Success or gets an
            // InvalidOperationException.
            if (res == null || !res.Success)
                throw new InvalidOperationException(
                    res != null
                        ? (res.Error ?? res.PasoQueFallo ?? "La operación no fue confirmada.")
                        : "La API no devolvió un resultado.");
        }

        /// <summary>
        /// Clone de Factura.AgregarInfoAdicional (cliente → client → server).
        /// </summary>
        public static void AgregarInfoAdicional(
            int codfactura,
            int codempresa,
            string info_fecha,
            string info_pago,
            string info_vehiculo,
            string info_correo,
            string info_aux1,
            string info_aux2,
            string info_aux3,
            string info_aux4)
        {
            // Marks only the first group as present, with TieneInfoAdicional1 true and
            // TieneInfoAdicional2 false. Each text field that is null is sent as an empty string,
            // so the payload carries no null texts.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TieneInfoAdicional1 = true,
                info_fecha = info_fecha ?? "",
                info_pago = info_pago ?? "",
                info_vehiculo = info_vehiculo ?? "",
                info_correo = info_correo ?? "",
                info_aux1 = info_aux1 ?? "",
                info_aux2 = info_aux2 ?? "",
                info_aux3 = info_aux3 ?? "",
                info_aux4 = info_aux4 ?? "",
                TieneInfoAdicional2 = false
            };
            // The result is checked before returning, so a save the service did not confirm
            // surfaces as InvalidOperationException from ConfirmarInfoAdicional.
            ConfirmarInfoAdicional(ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).GetAwaiter().GetResult());
        }



        /// <summary>
        /// AgregarInfoAdicionalAsync — async nativo.
        /// </summary>
        public static async Task AgregarInfoAdicionalAsync(
            int codfactura,
            int codempresa,
            string info_fecha,
            string info_pago,
            string info_vehiculo,
            string info_correo,
            string info_aux1,
            string info_aux2,
            string info_aux3,
            string info_aux4)
        {
            // Same payload as AgregarInfoAdicional, built again here rather than shared, so the
            // two must be changed together.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TieneInfoAdicional1 = true,
                info_fecha = info_fecha ?? "",
                info_pago = info_pago ?? "",
                info_vehiculo = info_vehiculo ?? "",
                info_correo = info_correo ?? "",
                info_aux1 = info_aux1 ?? "",
                info_aux2 = info_aux2 ?? "",
                info_aux3 = info_aux3 ?? "",
                info_aux4 = info_aux4 ?? "",
                TieneInfoAdicional2 = false
            };
            // The confirmation check runs after the await, so a rejected save faults the returned
            // task.
            ConfirmarInfoAdicional(await ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.AgregarInfoAdicional2 (cliente → client → server).
        /// </summary>
        public static void AgregarInfoAdicional2(
            int codfactura,
            int codempresa,
            string infoadicional1,
            string titulo1,
            string infoadicional2,
            string titulo2,
            string infoadicional3,
            string titulo3,
            string infoadicional4,
            string titulo4)
        {
            // Mirror of AgregarInfoAdicional: the second group is flagged and the first is not,
            // and the four value and title pairs are turned from null into empty strings.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TieneInfoAdicional1 = false,
                TieneInfoAdicional2 = true,
                infoadicional1 = infoadicional1 ?? "",
                titulo1 = titulo1 ?? "",
                infoadicional2 = infoadicional2 ?? "",
                titulo2 = titulo2 ?? "",
                infoadicional3 = infoadicional3 ?? "",
                titulo3 = titulo3 ?? "",
                infoadicional4 = infoadicional4 ?? "",
                titulo4 = titulo4 ?? ""
            };
            // Uses the same GuardarInfoAdicionalFactura endpoint as the first group. Only the
            // flags and filled fields differ.
            ConfirmarInfoAdicional(ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).GetAwaiter().GetResult());
        }



        /// <summary>
        /// AgregarInfoAdicional2Async — async nativo.
        /// </summary>
        public static async Task AgregarInfoAdicional2Async(
            int codfactura,
            int codempresa,
            string infoadicional1,
            string titulo1,
            string infoadicional2,
            string titulo2,
            string infoadicional3,
            string titulo3,
            string infoadicional4,
            string titulo4)
        {
            // Async copy of the second-group payload. Keep it in step with AgregarInfoAdicional2.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TieneInfoAdicional1 = false,
                TieneInfoAdicional2 = true,
                infoadicional1 = infoadicional1 ?? "",
                titulo1 = titulo1 ?? "",
                infoadicional2 = infoadicional2 ?? "",
                titulo2 = titulo2 ?? "",
                infoadicional3 = infoadicional3 ?? "",
                titulo3 = titulo3 ?? "",
                infoadicional4 = infoadicional4 ?? "",
                titulo4 = titulo4 ?? ""
            };
            ConfirmarInfoAdicional(await ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.GuardarPlacaInfoAdicional (cliente → client → server).
        /// </summary>
        public void GuardarPlacaInfoAdicional(
            int codfactura,
            int codempresa,
            string placa)
        {
            // Of the flags, this initializer sets only TienePlaca, so the request carries just the
            // placa. A null placa is sent as an empty string, and it is not trimmed here.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TienePlaca = true,
                placa = placa ?? ""
            };
            // Confirmation works as for the other info saves: an unconfirmed result throws.
            ConfirmarInfoAdicional(ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).GetAwaiter().GetResult());
        }



        /// <summary>
        /// GuardarPlacaInfoAdicionalAsync — async nativo.
        /// </summary>
        public async Task GuardarPlacaInfoAdicionalAsync(
            int codfactura,
            int codempresa,
            string placa)
        {
            // Same placa-only payload as the synchronous method. Unlike
            // GuardarDatosTransporteInfoAdicionalAsync, there is no length or empty check.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TienePlaca = true,
                placa = placa ?? ""
            };
            ConfirmarInfoAdicional(await ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerPlacaInfoAdicional (cliente → client → server).
        /// </summary>
        public string ObtenerPlacaInfoAdicional(
            int codfactura,
            int codempresa)
        {
            // Reads the same untyped InfoAdicional table as the InfoAdicional method and uses row
            // zero only. No rows or no placa column gives an empty string, and a DBNull cell also
            // gives an empty string through ToString.
            var dt = ToDt(ServiceLocator.Factura.InfoAdicional(
                codfactura,
                codempresa).GetAwaiter().GetResult());
            if (dt.Rows.Count == 0 || !dt.Columns.Contains("placa"))
            {
                return "";
            }

            // If several rows come back, only the first one is read.
            return dt.Rows[0]["placa"].ToString();
        }



        /// <summary>
        /// ObtenerPlacaInfoAdicionalAsync — async nativo.
        /// </summary>
        public async Task<string> ObtenerPlacaInfoAdicionalAsync(
            int codfactura,
            int codempresa)
        {
            // Awaitable placa read, with the same first-row and missing-column rules.
            var dt = ToDt(await ServiceLocator.Factura.InfoAdicional(
                codfactura,
                codempresa).ConfigureAwait(false));
            if (dt.Rows.Count == 0 || !dt.Columns.Contains("placa"))
            {
                return "";
            }

            return dt.Rows[0]["placa"].ToString();
        }



        /// <summary>
        /// Clone de Factura.GuardarCodigoAuxiliarTransporteInfoAdicional (cliente → client → server).
        /// </summary>
        public void GuardarCodigoAuxiliarTransporteInfoAdicional(
            int codfactura,
            int codempresa,
            int valor)
        {
            // valor is reduced to 1 or 0: 1 stays 1, while 2, 0 and -1 all send 0.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TieneCodigoAuxiliarTransporte = true,
                codauxiliarTransporte = valor == 1 ? 1 : 0
            };
            ConfirmarInfoAdicional(ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).GetAwaiter().GetResult());
        }



        /// <summary>
        /// GuardarCodigoAuxiliarTransporteInfoAdicionalAsync — async nativo.
        /// </summary>
        public async Task GuardarCodigoAuxiliarTransporteInfoAdicionalAsync(
            int codfactura,
            int codempresa,
            int valor)
        {
            // Same 1-or-0 reduction as the synchronous method before the confirmed save.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TieneCodigoAuxiliarTransporte = true,
                codauxiliarTransporte = valor == 1 ? 1 : 0
            };
            ConfirmarInfoAdicional(await ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).ConfigureAwait(false));
        }


        /// <summary>
        /// Saves the placa and the auxiliary transport data in one request, after validating the
        /// placa on this side.
        /// </summary>
        public async Task GuardarDatosTransporteInfoAdicionalAsync(
            int codfactura,
            int codempresa,
            string placa,
            int codauxiliarTransporte,
            string codigoAuxiliarTransporte = "")
        {
            // These checks run before any service call. In an async method their exceptions are
            // stored on the returned task, so they surface when the caller awaits it.
            if (codfactura <= 0) throw new ArgumentOutOfRangeException(nameof(codfactura));
            if (codempresa <= 0) throw new ArgumentOutOfRangeException(nameof(codempresa));

            // The placa is trimmed before both checks. A placa of two spaces around AB-12 is saved
            // as AB-12, and a placa of only spaces counts as missing.
            var placaNormalizada = (placa ?? "").Trim();
            if (placaNormalizada.Length == 0)
                throw new InvalidOperationException("Seleccione una placa.");
            // The 10-character limit applies after trimming: ten letters with surrounding spaces
            // pass, and eleven letters do not.
            if (placaNormalizada.Length > 10)
                throw new InvalidOperationException("La placa no puede tener más de 10 caracteres.");

            // The placa and the transport fields travel together, so one ConfirmarInfoAdicional
            // check covers both. The text code is sent trimmed only when the flag is 1, and any
            // other flag value blanks it, so flag 0 with text supplied sends an empty code.
            var input = new InfoAdicionalFacturaInputDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                TienePlaca = true,
                placa = placaNormalizada,
                TieneCodigoAuxiliarTransporte = true,
                codauxiliarTransporte = codauxiliarTransporte == 1 ? 1 : 0,
                codigoAuxiliarTransporte = codauxiliarTransporte == 1 ? (codigoAuxiliarTransporte ?? "").Trim() : ""
            };

            ConfirmarInfoAdicional(await ServiceLocator.Factura.GuardarInfoAdicionalFactura(input).ConfigureAwait(false));
        }


        /// <summary>
        /// Clone de Factura.ObtenerCodigoAuxiliarTransporteInfoAdicional (cliente → client → server).
        /// </summary>
        public int ObtenerCodigoAuxiliarTransporteInfoAdicional(
            int codfactura,
            int codempresa)
        {
            // Returns 1 only when the first row's cell prints exactly as 1. A long 1 or the text 1
            // gives 1, while text with a leading space, True, DBNull or a missing column give 0.
            var dt = ToDt(ServiceLocator.Factura.InfoAdicional(
                codfactura,
                codempresa).GetAwaiter().GetResult());
            if (dt.Rows.Count == 0 || !dt.Columns.Contains("codauxiliarTransporte"))
            {
                return 0;
            }

            return dt.Rows[0]["codauxiliarTransporte"].ToString() == "1" ? 1 : 0;
        }



        /// <summary>
        /// ObtenerCodigoAuxiliarTransporteInfoAdicionalAsync — async nativo.
        /// </summary>
        public async Task<int> ObtenerCodigoAuxiliarTransporteInfoAdicionalAsync(
            int codfactura,
            int codempresa)
        {
            // Awaitable read with the same exact-text comparison against 1.
            var dt = ToDt(await ServiceLocator.Factura.InfoAdicional(
                codfactura,
                codempresa).ConfigureAwait(false));
            if (dt.Rows.Count == 0 || !dt.Columns.Contains("codauxiliarTransporte"))
            {
                return 0;
            }

            return dt.Rows[0]["codauxiliarTransporte"].ToString() == "1" ? 1 : 0;
        }



        /// <summary>
        /// Clone de Factura.ObtenerCodigoAuxiliarTransporteTextoInfoAdicional (cliente → client → server).
        /// </summary>
        public string ObtenerCodigoAuxiliarTransporteTextoInfoAdicional(
            int codfactura,
            int codempresa)
        {
            // Returns the first row's text code trimmed. A DBNull cell or a missing column gives
            // an empty string.
            var dt = ToDt(ServiceLocator.Factura.InfoAdicional(
                codfactura,
                codempresa).GetAwaiter().GetResult());
            if (dt.Rows.Count == 0 || !dt.Columns.Contains("codigoAuxiliarTransporte"))
            {
                return "";
            }

            return dt.Rows[0]["codigoAuxiliarTransporte"].ToString().Trim();
        }



        /// <summary>
        /// ObtenerCodigoAuxiliarTransporteTextoInfoAdicionalAsync — async nativo.
        /// </summary>
        public async Task<string> ObtenerCodigoAuxiliarTransporteTextoInfoAdicionalAsync(
            int codfactura,
            int codempresa)
        {
            // Same trim and fallback as the synchronous text getter.
            var dt = ToDt(await ServiceLocator.Factura.InfoAdicional(
                codfactura,
                codempresa).ConfigureAwait(false));
            if (dt.Rows.Count == 0 || !dt.Columns.Contains("codigoAuxiliarTransporte"))
            {
                return "";
            }

            return dt.Rows[0]["codigoAuxiliarTransporte"].ToString().Trim();
        }



        /// <summary>
        /// Clone de Factura.ActualizarNroAutorizacion (cliente → client → server).
        /// </summary>
        public void ActualizarNroAutorizacion(
            int codfactura,
            string nroautorizacion,
            int codempresa)
        {
            // nroautorizacion is forwarded without turning null into empty, unlike most string
            // arguments here.
            ServiceLocator.Factura.ActualizarNroAutorizacion(
                codfactura,
                nroautorizacion,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ActualizarNroAutorizacionAsync — async nativo.
        /// </summary>
        public async Task ActualizarNroAutorizacionAsync(
            int codfactura,
            string nroautorizacion,
            int codempresa)
        {
            // Awaitable form. The argument order matches the service call: codfactura, then
            // nroautorizacion, then codempresa.
            await ServiceLocator.Factura.ActualizarNroAutorizacion(
                codfactura,
                nroautorizacion,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ActualizarStatusSRI (cliente → client → server).
        /// </summary>
        public void ActualizarStatusSRI(
            string status,
            int codfactura,
            int codempresa)
        {
            // status goes first, matching the service signature, and is forwarded as given, null
            // included.
            ServiceLocator.Factura.ActualizarStatusSRI(
                status,
                codfactura,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ActualizarStatusSRIAsync — async nativo.
        /// </summary>
        public async Task ActualizarStatusSRIAsync(
            string status,
            int codfactura,
            int codempresa)
        {
            // Awaits the status update. No result is returned to the caller.
            await ServiceLocator.Factura.ActualizarStatusSRI(
                status,
                codfactura,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ActualizarStatusSRI_ALL (cliente → client → server).
        /// </summary>
        public void ActualizarStatusSRI_ALL(
            int codempresa,
            DateTime fecha)
        {
            // No single record key is passed. Only codempresa and the DateTime reach the service.
            ServiceLocator.Factura.ActualizarStatusSRI_ALL(
                codempresa,
                fecha).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ActualizarStatusSRI_ALLAsync — async nativo.
        /// </summary>
        public async Task ActualizarStatusSRI_ALLAsync(
            int codempresa,
            DateTime fecha)
        {
            await ServiceLocator.Factura.ActualizarStatusSRI_ALL(
                codempresa,
                fecha).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ObtenerCorreoCliente (cliente → client → server).
        /// </summary>
        public string ObtenerCorreoCliente(
            int codfactura,
            int codempresa)
        {
            // Blocks until the service returns the mail text and hands it back unchanged.
            return ServiceLocator.Factura.ObtenerCorreoCliente(
                codfactura,
                codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// ObtenerCorreoClienteAsync — devuelve directamente la tarea del servicio.
        /// </summary>
        public System.Threading.Tasks.Task<string> ObtenerCorreoClienteAsync(
            int codfactura,
            int codempresa)
        {
            // Returns the service task itself without awaiting. No async state machine is added,
            // any fault appears when the caller awaits, and context capture is left to the caller.
            return ServiceLocator.Factura.ObtenerCorreoCliente(
                codfactura,
                codempresa);
        }



        /// <summary>
        /// Clone de Factura.ObtenerCorreoClienteLegacyAsync (cliente → client → server).
        /// </summary>
        public async Task<string> ObtenerCorreoClienteLegacyAsync(
            int codfactura,
            int codempresa)
        {
            // Awaits the same call with ConfigureAwait(false). The value matches
            // ObtenerCorreoClienteAsync, and the difference is only that exceptions pass through
            // this method's own task.
            return await ServiceLocator.Factura.ObtenerCorreoCliente(
                codfactura,
                codempresa).ConfigureAwait(false);
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlSoloFacturasPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlSoloFacturasPaginado(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // This overload has no sucursal, so ToFiltroDto gets null and the filter DTO carries
            // Sucursal null. WrapDataSet returns a DataSet holding the Documentos and Metadatos
            // tables.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturasPaginado(
                    ToFiltroDto(filtro, null),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlSoloFacturasPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlSoloFacturasPaginadoAsync(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Same null-sucursal filter as the synchronous overload, awaited.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturasPaginado(
                ToFiltroDto(filtro, null),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlSoloFacturasPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlSoloFacturasPaginado(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // vSucursal goes into the filter DTO unchanged, null included, rather than being
            // turned into an empty string as in the non-paged queries.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturasPaginado(
                    ToFiltroDto(filtro, vSucursal),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlSoloFacturasPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlSoloFacturasPaginadoAsync(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Awaitable sucursal overload. The filter is mapped before the call, so a null filtro
            // still sends defaults.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturasPaginado(
                ToFiltroDto(filtro, vSucursal),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlSoloFacturas_olapPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlSoloFacturas_olapPaginado(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Olap variant of the invoices-only page. The mapping and wrapping are identical, and
            // only the service endpoint changes.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas_olapPaginado(
                    ToFiltroDto(filtro, vSucursal),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlSoloFacturas_olapPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlSoloFacturas_olapPaginadoAsync(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Awaitable olap page, with vSucursal passed through unchanged.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas_olapPaginado(
                ToFiltroDto(filtro, vSucursal),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlSoloFacturas_olap_2Paginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlSoloFacturas_olap_2Paginado(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // The olap_2 endpoint has no sucursal overload here, so Sucursal is always null in its
            // filter.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas_olap_2Paginado(
                    ToFiltroDto(filtro, null),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlSoloFacturas_olap_2PaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlSoloFacturas_olap_2PaginadoAsync(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Async form of the olap_2 page, with the same null sucursal.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas_olap_2Paginado(
                ToFiltroDto(filtro, null),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlConNotasPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlConNotasPaginado(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Variant of the paged grid that includes notas. The mapping and wrapping are the same
            // as for the invoices-only page.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlConNotasPaginado(
                    ToFiltroDto(filtro, null),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlConNotasPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlConNotasPaginadoAsync(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Awaitable notas page without sucursal.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlConNotasPaginado(
                ToFiltroDto(filtro, null),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlConNotasPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlConNotasPaginado(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Notas page with the sucursal placed in the filter DTO as given.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlConNotasPaginado(
                    ToFiltroDto(filtro, vSucursal),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlConNotasPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlConNotasPaginadoAsync(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Awaitable notas page with sucursal.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlConNotasPaginado(
                ToFiltroDto(filtro, vSucursal),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlConNotas_olapPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlConNotas_olapPaginado(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Olap notas variant. The sucursal is required by the signature but may still be null.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlConNotas_olapPaginado(
                    ToFiltroDto(filtro, vSucursal),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlConNotas_olapPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlConNotas_olapPaginadoAsync(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Awaitable olap notas page.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlConNotas_olapPaginado(
                ToFiltroDto(filtro, vSucursal),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlConNotas_olap_2Paginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlConNotas_olap_2Paginado(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Every paged grid query shares this shape: the filter is mapped by ToFiltroDto and
            // the reply is wrapped by WrapDataSet. Only the service endpoint differs.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlConNotas_olap_2Paginado(
                    ToFiltroDto(filtro, null),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlConNotas_olap_2PaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlConNotas_olap_2PaginadoAsync(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Awaitable olap_2 notas page, with Sucursal null.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlConNotas_olap_2Paginado(
                ToFiltroDto(filtro, null),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControl_TransportePaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControl_TransportePaginado(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Transporte page without sucursal. The Documentos columns are typed by the shared
            // TipoColumnaFacturaGrid mapping.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControl_TransportePaginado(
                    ToFiltroDto(filtro, null),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControl_TransportePaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControl_TransportePaginadoAsync(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Awaitable transporte page without sucursal.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControl_TransportePaginado(
                ToFiltroDto(filtro, null),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControl_TransportePaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControl_TransportePaginado(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Transporte page with vSucursal copied into the filter DTO.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControl_TransportePaginado(
                    ToFiltroDto(filtro, vSucursal),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControl_TransportePaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControl_TransportePaginadoAsync(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Awaitable transporte page with sucursal.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControl_TransportePaginado(
                ToFiltroDto(filtro, vSucursal),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlPaginado(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // General paged grid without sucursal, with the same two-table result as the other
            // paged queries.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlPaginado(
                    ToFiltroDto(filtro, null),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlPaginadoAsync(
            FiltroFacturaPaginado filtro,
            int codempresa)
        {
            // Awaitable general page without sucursal.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlPaginado(
                ToFiltroDto(filtro, null),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlPaginado (cliente → client → server).
        /// </summary>
        public DataSet ObtenerTodoGridControlPaginado(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // General paged grid with sucursal. A null filtro is replaced by defaults inside
            // ToFiltroDto.
            return WrapDataSet(
                ServiceLocator.Factura.ObtenerTodoGridControlPaginado(
                    ToFiltroDto(filtro, vSucursal),
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlPaginadoAsync — async nativo.
        /// </summary>
        public async Task<DataSet> ObtenerTodoGridControlPaginadoAsync(
            FiltroFacturaPaginado filtro,
            string vSucursal,
            int codempresa)
        {
            // Awaitable general page with sucursal.
            return WrapDataSet(await ServiceLocator.Factura.ObtenerTodoGridControlPaginado(
                ToFiltroDto(filtro, vSucursal),
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodoGridControlSoloFacturas_olap (cliente → client → server).
        /// </summary>
        public DataTable ObtenerTodoGridControlSoloFacturas_olap(
            string vSucursal,
            int codempresa)
        {
            // Non-paged olap query: it returns one typed DataTable instead of the Documentos and
            // Metadatos pair, and a null vSucursal is sent as an empty string.
            return ToDtTipado(
                ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas_olap(
                    vSucursal ?? "",
                    codempresa).GetAwaiter().GetResult());
        }



        /// <summary>
        /// ObtenerTodoGridControlSoloFacturas_olapAsync — async nativo.
        /// </summary>
        public async Task<DataTable> ObtenerTodoGridControlSoloFacturas_olapAsync(
            string vSucursal,
            int codempresa)
        {
            // Awaitable non-paged olap query, with the same typing.
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas_olap(
                vSucursal ?? "",
                codempresa).ConfigureAwait(false));
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodosPaginado (cliente → client → server).
        /// </summary>
        public DataTable ObtenerTodosPaginado(
            int codempresa,
            int paginasolicitada,
            int registrospagina,
            int inicio,
            out int totalpaginas)
        {
            // A null reply becomes an empty result object, so totalpaginas takes that object's
            // default and ToDtTipado receives a null Tabla.
            var result = ServiceLocator.Factura.ObtenerTodosPaginado(
                codempresa,
                paginasolicitada,
                registrospagina,
                inicio).GetAwaiter().GetResult() ?? new FacturaTodosPaginadoResultDto();
            // The out value and the table come from the same reply, so the page count always
            // matches the returned rows.
            totalpaginas = result.TotalPaginas;
            return ToDtTipado(result.Tabla);
        }



        /// <summary>
        /// Clone de Factura.ObtenerTodosPaginado (cliente → client → server).
        /// </summary>
        public DataTable ObtenerTodosPaginado(
            string strsql,
            string strsql2,
            string strsql3,
            int codempresa,
            int paginasolicitada,
            int registrospagina,
            out int totalpaginas)
        {
            // This overload sends the three text arguments, null as empty, in a
            // FacturaTodosPaginadoBusquedaInputDto to a different endpoint,
            // ObtenerTodosPaginadoBusqueda. It has no inicio argument.
            var result = ServiceLocator.Factura.ObtenerTodosPaginadoBusqueda(
                new FacturaTodosPaginadoBusquedaInputDto
                {
                    Strsql = strsql ?? "",
                    Strsql2 = strsql2 ?? "",
                    Strsql3 = strsql3 ?? "",
                    Codempresa = codempresa,
                    Paginasolicitada = paginasolicitada,
                    Registrospagina = registrospagina
                }).GetAwaiter().GetResult() ?? new FacturaTodosPaginadoResultDto();
            // Same null replacement and out assignment as the other ObtenerTodosPaginado overload.
            totalpaginas = result.TotalPaginas;
            return ToDtTipado(result.Tabla);
        }

        #endregion

        #region Preparación

        /// <summary>
        /// Construye una Factura a partir de una fila del servicio.
        /// </summary>
        public static Factura DesdePreparacion(FacturaRowDto dto)
        {
            // A null row gives an empty Factura instead of throwing, so callers mapping service
            // rows need no null check.
            var f = new Factura();
            if (dto != null)
            {
                f.PopulateFrom(dto);
            }

            return f;
        }



        /// <summary>
        /// Devuelve las filas de la tabla del servicio como DataTable.
        /// </summary>
        internal static DataTable TablaPreparacion(FacturaTablaDto dto)
        {
            // Untyped conversion, every column object, unlike the ToDtTipado queries.
            return ToDt(dto);
        }

        #endregion

        #region Privados

        /// <summary>
        /// Copies a service row into the properties. The DTO's PascalCase names map one to one onto
        /// the lower-case properties.
        /// </summary>
        private void PopulateFrom(FacturaRowDto d)
        {
            // Null means there is nothing to copy, and the instance keeps its current values. For
            // the constructors and factories those are the defaults.
            if (d == null)
            {
                return;
            }

            // Only the fields assigned below are copied. impuesto5, exento, tarifaiva, tarifaiva5,
            // ice, irbp, SubtotalSinDesc, Efectivo, Cambio and aux keep the values they had.
            this.codfactura = d.Codfactura;
            this.codcliente = d.Codcliente;
            this.codvendedor = d.Codvendedor;
            this.fecemis = d.Fecemis;
            this.fecvenc = d.Fecvenc;
            this.condpago = d.Condpago;
            this.nrocontrol = d.Nrocontrol;
            this.descripcion = d.Descripcion;
            // Amounts are converted with explicit casts to double, and ToInputDto casts them back
            // to decimal when saving.
            this.porcdescuento = (double)d.Porcdescuento;
            this.descuento = (double)d.Descuento;
            this.descuentoAj = (double)d.DescuentoAj;
            this.subtotal = (double)d.Subtotal;
            this.impuesto = (double)d.Impuesto;
            this.otro = (double)d.Otro;
            this.total = (double)d.Total;
            this.saldo = (double)d.Saldo;
            this.impuestostring = d.Impuestostring;
            this.codempresa = d.Codempresa;
            this.ordencompra = d.Ordencompra;
            this.status = d.Status;
            this.numeroplanillaexp = d.Numeroplanillaexp;
            this.codlista = d.Codlista;
            this.montocredito = (double)d.Montocredito;
            this.nroautorizacion = d.Nroautorizacion;
            this.formadepago = d.Formadepago;
            this.costo = (double)d.Costo;
            this.codarqueo = d.Codarqueo;
            this.autorizado = d.Autorizado;
            this.codcorrelativo = d.Codcorrelativo;
            this.ruccliente = d.Ruccliente;
            this.usuario = d.Usuario;
        }



        /// <summary>
        /// Maps the caller's filter onto the service DTO field by field and adds the sucursal,
        /// which FiltroFacturaPaginado does not carry.
        /// </summary>
        private static FacturaPaginadoFiltroDto ToFiltroDto(FiltroFacturaPaginado f, string sucursal)
        {
            // A null filter becomes a new FiltroFacturaPaginado, so paging and filters take that
            // class's defaults instead of throwing.
            if (f == null)
            {
                f = new FiltroFacturaPaginado();
            }

            // Values are copied as is, null strings included. Only Sucursal comes from the
            // separate argument.
            return new FacturaPaginadoFiltroDto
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
                FiltroReferencia = f.FiltroReferencia,
                FiltroAutorizacion = f.FiltroAutorizacion,
                FiltroUsuario = f.FiltroUsuario,
                FiltroDescripcion = f.FiltroDescripcion,
                FiltroSucursalCol = f.FiltroSucursalCol,
                FiltroGuia = f.FiltroGuia,
                FiltroGuiasDetalle = f.FiltroGuiasDetalle,
                FiltroGlobal = f.FiltroGlobal,
                Sucursal = sucursal
            };
        }



        /// <summary>
        /// Untyped conversion for tabular replies: every column is object, and cells are unwrapped
        /// by Unwrap. The table has no name.
        /// </summary>
        private static DataTable ToDt(FacturaTablaDto src)
        {
            var dt = new DataTable();
            // Without columns, an empty, nameless table comes back even if rows were sent.
            if (src == null || src.Columnas == null)
            {
                return dt;
            }

            foreach (string c in src.Columnas)
            {
                dt.Columns.AddDedup(c, typeof(object));
            }

            // Columns but no rows keeps the shape with an empty table.
            if (src.Filas == null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (List<object> fila in src.Filas)
            {
                object[] vals = new object[dt.Columns.Count];
                // Same positional matching as BuildTablaForm: short rows leave trailing DBNull,
                // and long rows lose their extra cells.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                {
                    vals[i] = Unwrap(fila[i]);
                }

                dt.Rows.Add(vals);
            }

            // Rows are accepted so their state starts as Unchanged.
            dt.AcceptChanges();
            return dt;
        }



        /// <summary>
        /// ToDtTipado — materialización tipada: cada columna toma el tipo .NET que le asigna
        /// TipoColumnaFacturaGrid.
        /// </summary>
        private static DataTable ToDtTipado(FacturaTablaDto src)
        {
            // A null src passes null columns and rows through the ?. operators, and
            // TypedTableMaterializer.Build handles that case. No table name is given here, and
            // WrapDataSet sets Documentos afterwards.
            return TypedTableMaterializer.Build(src?.Columnas, src?.Filas, TipoColumnaFacturaGrid, null);
        }


        /// <summary>
        /// Same as ToDtTipado, except that a column normalizing to FECEMIS is typed string, keeping
        /// the text the service sent. The Nota and Coti queries use it, and every other name still
        /// goes to TipoColumnaFacturaGrid.
        /// </summary>
        private static DataTable ToDtTipadoFecemisTexto(FacturaTablaDto src)
        {
            return TypedTableMaterializer.Build(
                src?.Columnas,
                src?.Filas,
                nombre => TypedTableMaterializer.Normalize(nombre) == "FECEMIS" ? typeof(string) : TipoColumnaFacturaGrid(nombre),
                null);
        }


        /// <summary>
        /// TipoColumnaFacturaGrid — tipo CLR por columna de grilla; las columnas no listadas
        /// quedan como object.
        /// </summary>
        private static Type TipoColumnaFacturaGrid(string nombre)
        {
            // Names are normalized first, then matched against upper-case keys. For example, PLAZO
            // maps to int, EMISION to DateTime and RETENIDO to decimal, while an unlisted name
            // such as cliente returns null.
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "CODIGO":
                case "SEMANA":
                case "CODFACTURA":
                case "PLAZO":
                    return typeof(int);
                case "FECHA":
                case "EMISION":
                case "FECEMIS":
                    return typeof(DateTime);
                case "TOTAL":
                case "SALDO":
                case "IMPUESTO":
                case "SUBTOTAL":
                case "RETENIDO":
                case "DESCUENTO":
                case "OTRO":
                    return typeof(decimal);
                default:
                    return null;
            }
        }



        /// <summary>
        /// WrapDataSet — forma histórica (Documentos + Metadatos). Metadatos tipado con enteros reales
        /// vía TypedTableMaterializer.
        /// </summary>
        private static DataSet WrapDataSet(FacturaTablaDto src)
        {
            // Two tables are added in order, Documentos then Metadatos, even when src or its
            // Metadatos is null. The Metadatos columns are typed by PaginationMetadataType and
            // named through Build's last argument.
            var ds = new DataSet();
            var docs = ToDtTipado(src);
            // The name is set after building because ToDtTipado does not name its table.
            docs.TableName = "Documentos";
            ds.Tables.Add(docs);
            var meta = TypedTableMaterializer.Build(
                src?.Metadatos?.Columnas,
                src?.Metadatos?.Filas,
                TypedTableMaterializer.PaginationMetadataType,
                "Metadatos");
            ds.Tables.Add(meta);
            return ds;
        }



        /// <summary>
        /// Cell unwrapping for ToDt. It works like UnwrapCelda but without the decimal step, so
        /// JSON 12.50 becomes double 12.5 here and decimal 12.50 in BuildTablaForm. Integers that
        /// fit in long stay long in both.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null)
            {
                return DBNull.Value;
            }

            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String:
                        // JSON text becomes a .NET string, with an empty string as fallback for
                        // GetString's nullable return.
                        return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Whole numbers within long range come back as long, so a JSON 7 is a long
                        // 7, not an int.
                        if (je.TryGetInt64(out long l))
                        {
                            return l;
                        }

                        if (je.TryGetDouble(out double dbl))
                        {
                            return dbl;
                        }

                        // Only a number that neither long nor double accepts ends here, kept as
                        // its JSON text.
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    default:
                        // Arrays and objects come back as raw JSON text.
                        return je.GetRawText();
                }
            }

            // Values that are not JsonElement are returned unchanged.
            return v;
        }



        /// <summary>
        /// Builds the save payload from the current properties, casting each double amount to
        /// decimal. A NaN, infinite or out-of-range double throws OverflowException here, before
        /// any request is sent. codfactura, codempresa and codarqueo are not in this payload.
        /// </summary>
        private FacturaInputDto ToInputDto()
        {
            return new FacturaInputDto
            {
                codcliente = this.codcliente,
                ruccliente = this.ruccliente,
                codvendedor = this.codvendedor,
                fecemis = this.fecemis,
                fecvenc = this.fecvenc,
                condpago = this.condpago,
                nrocontrol = this.nrocontrol,
                descripcion = this.descripcion,
                porcdescuento = (decimal)this.porcdescuento,
                descuento = (decimal)this.descuento,
                descuentoAj = (decimal)this.descuentoAj,
                subtotal = (decimal)this.subtotal,
                impuesto = (decimal)this.impuesto,
                impuesto5 = (decimal)this.impuesto5,
                otro = (decimal)this.otro,
                total = (decimal)this.total,
                saldo = (decimal)this.saldo,
                impuestostring = this.impuestostring,
                ordencompra = this.ordencompra,
                status = this.status,
                exento = (decimal)this.exento,
                tarifaiva = (decimal)this.tarifaiva,
                tarifaiva5 = (decimal)this.tarifaiva5,
                numeroplanillaexp = this.numeroplanillaexp,
                codlista = this.codlista,
                montocredito = (decimal)this.montocredito,
                nroautorizacion = this.nroautorizacion,
                formadepago = this.formadepago,
                codcorrelativo = this.codcorrelativo,
                costo = (decimal)this.costo,
                ice = (decimal)this.ice,
                irbp = (decimal)this.irbp,
                SubtotalSinDesc = (decimal)this.SubtotalSinDesc,
                Efectivo = (decimal)this.Efectivo,
                Cambio = (decimal)this.Cambio,
                autorizado = this.autorizado,
                usuario = this.usuario
            };
        }



        /// <summary>
        /// Wraps the payload with the two keys and the EsModificacion flag. Agregar variants pass
        /// false and Modificar variants pass true, which is the only difference between the two
        /// kinds of save.
        /// </summary>
        private FacturaGuardarInputDto BuildGuardarDto(bool esModificacion)
        {
            return new FacturaGuardarInputDto
            {
                Codfactura = this.codfactura,
                Codempresa = this.codempresa,
                EsModificacion = esModificacion,
                Factura = ToInputDto()
            };
        }

        #endregion

        #region Cobro atómico

        /// <summary>
        /// Passes input straight through and returns the service task unawaited. No validation or
        /// null handling happens on this side.
        /// </summary>
        public static Task<CobroAtomicoResultDto> AgregarCobroAtomico(CobroAtomicoInputDto input)
        {
            return ServiceLocator.Factura.AgregarCobroAtomico(input);
        }

        /// <summary>
        /// Same pass-through as AgregarCobroAtomico, sent to the pronóstico endpoint with the same
        /// input and result types.
        /// </summary>
        public static Task<CobroAtomicoResultDto> AgregarPronosticoAtomico(CobroAtomicoInputDto input)
        {
            return ServiceLocator.Factura.AgregarPronosticoAtomico(input);
        }

        #endregion

        #region Operaciones cliente→server

        /// <summary>
        /// ObtenerTodosCriterio.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // A null criterio is sent as an empty string. The reply is typed by
            // TipoColumnaFacturaGrid.
            return ToDtTipado(ServiceLocator.Factura.ObtenerTodosCriterio(criterio ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ObtenerTodosCriterioAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            // Awaitable criterio query, with the same typing as the synchronous version.
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodosCriterio(criterio ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerTodosCriterioxCliente.
        /// </summary>
        public DataTable ObtenerTodosCriterioxCliente(string criterio, string codcliente, int codempresa)
        {
            // Both criterio and codcliente are turned from null into empty strings before the
            // client-scoped search.
            return ToDtTipado(ServiceLocator.Factura.ObtenerTodosCriterioxCliente(criterio ?? "", codcliente ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ObtenerTodosCriterioxClienteAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioxClienteAsync(string criterio, string codcliente, int codempresa)
        {
            // Awaitable client-scoped search.
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodosCriterioxCliente(criterio ?? "", codcliente ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerTodosCriterioM.
        /// </summary>
        public DataTable ObtenerTodosCriterioM(string criterio, int codempresa)
        {
            // Criterio variant M, with the same coalescing and typing as ObtenerTodosCriterio.
            return ToDtTipado(ServiceLocator.Factura.ObtenerTodosCriterioM(criterio ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ObtenerTodosCriterioMAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioMAsync(string criterio, int codempresa)
        {
            // Awaitable criterio variant M.
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodosCriterioM(criterio ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerTodosCriterioNota.
        /// </summary>
        public DataTable ObtenerTodosCriterioNota(string sqlcriterio, string criterio, int codempresa)
        {
            // Uses ToDtTipadoFecemisTexto, so fecemis stays text, while FECHA, TOTAL and the other
            // listed grid columns are typed as in ToDtTipado.
            return ToDtTipadoFecemisTexto(ServiceLocator.Factura.ObtenerTodosCriterioNota(sqlcriterio ?? "", criterio ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ObtenerTodosCriterioNotaAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioNotaAsync(string sqlcriterio, string criterio, int codempresa)
        {
            // Awaitable notas search, with fecemis kept as text.
            return ToDtTipadoFecemisTexto(await ServiceLocator.Factura.ObtenerTodosCriterioNota(sqlcriterio ?? "", criterio ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerTodosCriterioCoti.
        /// </summary>
        public DataTable ObtenerTodosCriterioCoti(string sqlcriterio, string criterio, int codempresa)
        {
            // Cotización search with the same fecemis-as-text typing as the notas search. Both
            // strings are turned from null into empty.
            return ToDtTipadoFecemisTexto(ServiceLocator.Factura.ObtenerTodosCriterioCoti(sqlcriterio ?? "", criterio ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ObtenerTodosCriterioCotiAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioCotiAsync(string sqlcriterio, string criterio, int codempresa)
        {
            // Awaitable cotización search.
            return ToDtTipadoFecemisTexto(await ServiceLocator.Factura.ObtenerTodosCriterioCoti(sqlcriterio ?? "", criterio ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerTodoGridControl.
        /// </summary>
        public DataTable ObtenerTodoGridControl(int codempresa)
        {
            // Sends a null sucursal. The string overload sends an empty string for a null
            // vSucursal, so the two overloads are not interchangeable in that case.
            return ToDtTipado(ServiceLocator.Factura.ObtenerTodoGridControl(null, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ObtenerTodoGridControlAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> ObtenerTodoGridControlAsync(int codempresa)
        {
            // Awaitable grid query with a null sucursal.
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodoGridControl(null, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerTodoGridControl por sucursal.
        /// </summary>
        public DataTable ObtenerTodoGridControl(string vSucursal, int codempresa)
        {
            // A null vSucursal is sent as an empty string, unlike the int-only overload.
            return ToDtTipado(ServiceLocator.Factura.ObtenerTodoGridControl(vSucursal ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ObtenerTodoGridControlAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> ObtenerTodoGridControlAsync(string vSucursal, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodoGridControl(vSucursal ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerTodoGridControlSoloFacturas.
        /// </summary>
        public DataTable ObtenerTodoGridControlSoloFacturas(int codempresa)
        {
            // Same null versus empty-string distinction as ObtenerTodoGridControl, here for the
            // invoices-only grid.
            return ToDtTipado(ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas(null, codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodoGridControlSoloFacturas(string vSucursal, int codempresa)
        {
            // The sucursal overload turns null into an empty string before the typed conversion.
            return ToDtTipado(ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas(vSucursal ?? "", codempresa).GetAwaiter().GetResult());
        }

        public async Task<DataTable> ObtenerTodoGridControlSoloFacturasAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas(null, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodoGridControlSoloFacturasAsync(string vSucursal, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Factura.ObtenerTodoGridControlSoloFacturas(vSucursal ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// VentasPorCliente.
        /// </summary>
        public DataTable VentasPorCliente(int codempresa, string codcliente)
        {
            // The arguments are codempresa then codcliente, the reverse of most methods here. A
            // null codcliente is sent as an empty string.
            return ToDtTipado(ServiceLocator.Factura.VentasPorCliente(codempresa, codcliente ?? "").GetAwaiter().GetResult());
        }

        /// <summary>
        /// VentasPorClienteAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> VentasPorClienteAsync(int codempresa, string codcliente)
        {
            return ToDtTipado(await ServiceLocator.Factura.VentasPorCliente(codempresa, codcliente ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// NumeroSemana.
        /// </summary>
        public DataTable NumeroSemana()
        {
            // Takes no arguments, not even codempresa. The result stays untyped.
            return ToDt(ServiceLocator.Factura.NumeroSemana().GetAwaiter().GetResult());
        }

        /// <summary>
        /// NumeroSemanaAsync.
        /// </summary>
        public async Task<DataTable> NumeroSemanaAsync()
        {
            return ToDt(await ServiceLocator.Factura.NumeroSemana().ConfigureAwait(false));
        }

        /// <summary>
        /// InfoAdicional.
        /// </summary>
        public DataTable InfoAdicional(int codfactura, int codempresa)
        {
            // Raw InfoAdicional table: the same query the placa and transport getters read from,
            // with every column object.
            return ToDt(ServiceLocator.Factura.InfoAdicional(codfactura, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// InfoAdicionalAsync.
        /// </summary>
        public async Task<DataTable> InfoAdicionalAsync(int codfactura, int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.InfoAdicional(codfactura, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// InfoAdicional2.
        /// </summary>
        public DataTable InfoAdicional2(int codfactura, int codempresa)
        {
            // Second info group, returned untyped in the same way.
            return ToDt(ServiceLocator.Factura.InfoAdicional2(codfactura, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// InfoAdicional2Async.
        /// </summary>
        public async Task<DataTable> InfoAdicional2Async(int codfactura, int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.InfoAdicional2(codfactura, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// NumeracionEmitida.
        /// </summary>
        public DataTable NumeracionEmitida(string serie, int codempresa)
        {
            // A null serie is sent as an empty string, and the table is untyped.
            return ToDt(ServiceLocator.Factura.NumeracionEmitida(serie ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// NumeracionEmitidaAsync.
        /// </summary>
        public async Task<DataTable> NumeracionEmitidaAsync(string serie, int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.NumeracionEmitida(serie ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// InfoSerie_TipoFacturacion.
        /// </summary>
        public DataTable InfoSerie_TipoFacturacion(int codfactura, int codempresa)
        {
            // Untyped result keyed by codfactura and codempresa.
            return ToDt(ServiceLocator.Factura.InfoSerie_TipoFacturacion(codfactura, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// InfoSerie_TipoFacturacionAsync.
        /// </summary>
        public async Task<DataTable> InfoSerie_TipoFacturacionAsync(int codfactura, int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.InfoSerie_TipoFacturacion(codfactura, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// FacturasEmitidas.
        /// </summary>
        public DataTable FacturasEmitidas(int codempresa)
        {
            // Typed through TipoColumnaFacturaGrid, so its money and date columns come back as
            // decimal and DateTime.
            return ToDtTipado(ServiceLocator.Factura.FacturasEmitidas(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// FacturasEmitidasAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> FacturasEmitidasAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Factura.FacturasEmitidas(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// FacturasMalNumerada.
        /// </summary>
        public DataTable FacturasMalNumerada(int factura, string sucursal, int codempresa)
        {
            // factura is an int key here. A null sucursal is sent as an empty string, and the
            // result is typed.
            return ToDtTipado(ServiceLocator.Factura.FacturasMalNumerada(factura, sucursal ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// FacturasMalNumeradaAsync — tipo DataTable (igual que el sync); server devuelve FacturaTablaDto.
        /// </summary>
        public async Task<DataTable> FacturasMalNumeradaAsync(int factura, string sucursal, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Factura.FacturasMalNumerada(factura, sucursal ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// TotalRetenido.
        /// </summary>
        public DataTable TotalRetenido(string sucursal, string fecha, int codempresa)
        {
            // fecha is passed as a string, not a DateTime, and no format is applied on this side.
            return ToDt(ServiceLocator.Factura.TotalRetenido(sucursal ?? "", fecha ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// TotalRetenidoAsync.
        /// </summary>
        public async Task<DataTable> TotalRetenidoAsync(string sucursal, string fecha, int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.TotalRetenido(sucursal ?? "", fecha ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ResumenSucursal.
        /// </summary>
        public DataTable ResumenSucursal(string sucursal, string vendedor, string fecha, int codempresa)
        {
            // Three strings are turned from null into empty, and the table is untyped.
            return ToDt(ServiceLocator.Factura.ResumenSucursal(sucursal ?? "", vendedor ?? "", fecha ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// ResumenSucursalAsync.
        /// </summary>
        public async Task<DataTable> ResumenSucursalAsync(string sucursal, string vendedor, string fecha, int codempresa)
        {
            return ToDt(await ServiceLocator.Factura.ResumenSucursal(sucursal ?? "", vendedor ?? "", fecha ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// ObtenerFacturaAutorizacion.
        /// </summary>
        public string ObtenerFacturaAutorizacion(string nroautorizacion, int codempresa)
        {
            // A null nroautorizacion is sent as an empty string, and the service string comes back
            // unchanged.
            return ServiceLocator.Factura.ObtenerFacturaAutorizacion(nroautorizacion ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerFacturaAutorizacionAsync.
        /// </summary>
        public async Task<string> ObtenerFacturaAutorizacionAsync(string nroautorizacion, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerFacturaAutorizacion(nroautorizacion ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerEstado.
        /// </summary>
        public string ObtenerEstado(int codfactura, int codempresa)
        {
            // Returns the service's text for the record as given.
            return ServiceLocator.Factura.ObtenerEstado(codfactura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerEstadoAsync.
        /// </summary>
        public async Task<string> ObtenerEstadoAsync(int codfactura, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerEstado(codfactura, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerTotalSucursal.
        /// </summary>
        public string ObtenerTotalSucursal(string sucursal, string vendedor, string fecha, int codempresa)
        {
            // The total comes back as a string, not a number, so callers parse it themselves.
            return ServiceLocator.Factura.ObtenerTotalSucursal(sucursal ?? "", vendedor ?? "", fecha ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerTotalSucursalAsync.
        /// </summary>
        public async Task<string> ObtenerTotalSucursalAsync(string sucursal, string vendedor, string fecha, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerTotalSucursal(sucursal ?? "", vendedor ?? "", fecha ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerCorreoProveedor por retención.
        /// </summary>
        public string ObtenerCorreoProveedor(int codretencion, int codempresa)
        {
            // Overloads differ only by key type: an int selects this retención path, and a string
            // selects ObtenerCorreoProveedorPorCodigo.
            return ServiceLocator.Factura.ObtenerCorreoProveedor(codretencion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerCorreoProveedorAsync por retención.
        /// </summary>
        public async Task<string> ObtenerCorreoProveedorAsync(int codretencion, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerCorreoProveedor(codretencion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerCorreoProveedor por código de proveedor.
        /// </summary>
        public string ObtenerCorreoProveedor(string proveedor, int codempresa)
        {
            // A string key routes to a different service method than the int overload, with null
            // sent as an empty string.
            return ServiceLocator.Factura.ObtenerCorreoProveedorPorCodigo(proveedor ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerCorreoProveedorAsync por código de proveedor.
        /// </summary>
        public async Task<string> ObtenerCorreoProveedorAsync(string proveedor, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerCorreoProveedorPorCodigo(proveedor ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerCorreoPorCliente.
        /// </summary>
        public string ObtenerCorreoPorCliente(string codcliente, int codempresa)
        {
            // A null codcliente is sent as an empty string.
            return ServiceLocator.Factura.ObtenerCorreoPorCliente(codcliente ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerCorreoPorClienteAsync.
        /// </summary>
        public async Task<string> ObtenerCorreoPorClienteAsync(string codcliente, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerCorreoPorCliente(codcliente ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerCorreoProveedorLIQ_Compra.
        /// </summary>
        public string ObtenerCorreoProveedorLIQ_Compra(int codcompra, int codempresa)
        {
            // Keyed by an int compra code, and the value is returned unchanged.
            return ServiceLocator.Factura.ObtenerCorreoProveedorLIQ_Compra(codcompra, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerCorreoProveedorLIQ_CompraAsync.
        /// </summary>
        public async Task<string> ObtenerCorreoProveedorLIQ_CompraAsync(int codcompra, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerCorreoProveedorLIQ_Compra(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerCorreoClienteNC.
        /// </summary>
        public string ObtenerCorreoClienteNC(int codDevolucion, int codempresa)
        {
            // Keyed by an int devolución code.
            return ServiceLocator.Factura.ObtenerCorreoClienteNC(codDevolucion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerCorreoClienteNCAsync.
        /// </summary>
        public async Task<string> ObtenerCorreoClienteNCAsync(int codDevolucion, int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerCorreoClienteNC(codDevolucion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerNumero.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            // Blocks until the service returns the number and hands back the int unchanged.
            return ServiceLocator.Factura.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerNumeroAsync.
        /// </summary>
        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Factura.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ExisteRegFacturaClaveAcc.
        /// </summary>
        public bool ExisteRegFacturaClaveAcc(string nroautorizacion, int codempresa)
        {
            // A null nroautorizacion is sent as an empty string before the existence check.
            return ServiceLocator.Factura.ExisteRegFacturaClaveAcc(nroautorizacion ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ExisteRegFacturaClaveAccAsync.
        /// </summary>
        public async Task<bool> ExisteRegFacturaClaveAccAsync(string nroautorizacion, int codempresa)
        {
            return await ServiceLocator.Factura.ExisteRegFacturaClaveAcc(nroautorizacion ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ExisteRegFacturaExcepto.
        /// </summary>
        public bool ExisteRegFacturaExcepto(string factura, int codempresa, int vfactura)
        {
            // vfactura goes as a separate int, after codempresa, in the same order as the service
            // call.
            return ServiceLocator.Factura.ExisteRegFacturaExcepto(factura ?? "", codempresa, vfactura).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ExisteRegFacturaExceptoAsync.
        /// </summary>
        public async Task<bool> ExisteRegFacturaExceptoAsync(string factura, int codempresa, int vfactura)
        {
            return await ServiceLocator.Factura.ExisteRegFacturaExcepto(factura ?? "", codempresa, vfactura).ConfigureAwait(false);
        }

        /// <summary>
        /// ExisteRegClaveAccFacturaExcepto.
        /// </summary>
        public bool ExisteRegClaveAccFacturaExcepto(string nroautorizacion, int codempresa, int vfactura)
        {
            // Same argument layout as ExisteRegFacturaExcepto, with nroautorizacion as the text
            // key.
            return ServiceLocator.Factura.ExisteRegClaveAccFacturaExcepto(nroautorizacion ?? "", codempresa, vfactura).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ExisteRegClaveAccFacturaExceptoAsync.
        /// </summary>
        public async Task<bool> ExisteRegClaveAccFacturaExceptoAsync(string nroautorizacion, int codempresa, int vfactura)
        {
            return await ServiceLocator.Factura.ExisteRegClaveAccFacturaExcepto(nroautorizacion ?? "", codempresa, vfactura).ConfigureAwait(false);
        }

        /// <summary>
        /// ExisteDespachoRelacionado.
        /// </summary>
        public bool ExisteDespachoRelacionado(int codfactura, int codempresa)
        {
            // int key forwarded, bool returned unchanged.
            return ServiceLocator.Factura.ExisteDespachoRelacionado(codfactura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ExisteDespachoRelacionadoAsync.
        /// </summary>
        public async Task<bool> ExisteDespachoRelacionadoAsync(int codfactura, int codempresa)
        {
            return await ServiceLocator.Factura.ExisteDespachoRelacionado(codfactura, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ObtenerPosicion.
        /// </summary>
        public void ObtenerPosicion(int codfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            // A null reply becomes a new FacturaPosicionDto, so both outs take its default values.
            // Both are assigned before return, as out parameters require.
            var d = ServiceLocator.Factura.ObtenerPosicion(codfactura, codempresa, registrospagina).GetAwaiter().GetResult() ?? new FacturaPosicionDto();
            pagina = d.Pagina;
            fila = d.Fila;
        }

        /// <summary>
        /// Agregar.
        /// </summary>
        public void Agregar()
        {
            // Sends the current properties as a new record, with EsModificacion false. Nothing
            // from the reply is copied back, so codfactura keeps whatever value it had.
            ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: false)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// AgregarAsync.
        /// </summary>
        public async Task AgregarAsync()
        {
            // Awaitable insert, with the same payload and the same lack of write-back.
            await ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: false)).ConfigureAwait(false);
        }

        /// <summary>
        /// AgregarConTransaccion.
        /// </summary>
        public void AgregarConTransaccion()
        {
            // Builds and sends exactly the same request as Agregar.
            ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: false)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// AgregarConTransaccionAsync.
        /// </summary>
        public async Task AgregarConTransaccionAsync()
        {
            // Same request as AgregarAsync.
            await ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Modificar.
        /// </summary>
        public void Modificar()
        {
            // Same payload with EsModificacion true. The wrapper's Codfactura and Codempresa come
            // from the current properties.
            ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: true)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ModificarAsync.
        /// </summary>
        public async Task ModificarAsync()
        {
            // Awaitable update, with the same keys and flag.
            await ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: true)).ConfigureAwait(false);
        }

        /// <summary>
        /// ModificarConTransaccion.
        /// </summary>
        public void ModificarConTransaccion()
        {
            // Builds and sends exactly the same request as Modificar.
            ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: true)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ModificarConTransaccionAsync.
        /// </summary>
        public async Task ModificarConTransaccionAsync()
        {
            // Same request as ModificarAsync.
            await ServiceLocator.Factura.GuardarFactura(BuildGuardarDto(esModificacion: true)).ConfigureAwait(false);
        }

        /// <summary>
        /// Eliminar.
        /// </summary>
        public void Eliminar(int codfactura, int codempresa)
        {
            // Uses its arguments, not the instance's codfactura, so any instance can delete any
            // record by key.
            ServiceLocator.Factura.Eliminar(codfactura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// EliminarAsync.
        /// </summary>
        public async Task EliminarAsync(int codfactura, int codempresa)
        {
            // Awaitable delete, with the same argument-driven key.
            await ServiceLocator.Factura.Eliminar(codfactura, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ActualizarFacturaEliminada.
        /// </summary>
        public void ActualizarFacturaEliminada(string serie, int codfactura, int codempresa)
        {
            // A null serie is sent as an empty string.
            ServiceLocator.Factura.ActualizarFacturaEliminada(serie ?? "", codfactura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ActualizarFacturaEliminadaAsync.
        /// </summary>
        public async Task ActualizarFacturaEliminadaAsync(string serie, int codfactura, int codempresa)
        {
            // Awaitable form, with the same coalescing of serie.
            await ServiceLocator.Factura.ActualizarFacturaEliminada(serie ?? "", codfactura, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ActualizarFacturaDocumento (no-op).
        /// </summary>
        public void ActualizarFacturaDocumento(int codfactura, int codempresa)
        {
        }

        /// <summary>
        /// AnularFactura.
        /// </summary>
        public void AnularFactura(int codfactura, int codempresa)
        {
            // Keys are forwarded as given, and a failed call throws from GetResult.
            ServiceLocator.Factura.AnularFactura(codfactura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// AnularFacturaAsync.
        /// </summary>
        public async Task AnularFacturaAsync(int codfactura, int codempresa)
        {
            // Awaitable anulación.
            await ServiceLocator.Factura.AnularFactura(codfactura, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// AnularFactura_Revertir.
        /// </summary>
        public void AnularFactura_Revertir(int codfactura, int codempresa)
        {
            // Keyed the same way as AnularFactura.
            ServiceLocator.Factura.AnularFactura_Revertir(codfactura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// AnularFactura_RevertirAsync.
        /// </summary>
        public async Task AnularFactura_RevertirAsync(int codfactura, int codempresa)
        {
            // Awaitable reversal.
            await ServiceLocator.Factura.AnularFactura_Revertir(codfactura, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ActualizarGuia.
        /// </summary>
        public void ActualizarGuia(string ordencompra, string documento, int codempresa)
        {
            // ordencompra and documento are both turned from null into empty strings. This
            // ordencompra argument is independent of the property with the same name.
            ServiceLocator.Factura.ActualizarGuia(ordencompra ?? "", documento ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ActualizarGuiaAsync.
        /// </summary>
        public async Task ActualizarGuiaAsync(string ordencompra, string documento, int codempresa)
        {
            // Awaitable form, with the same coalescing.
            await ServiceLocator.Factura.ActualizarGuia(ordencompra ?? "", documento ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ActualizarFactura.
        /// </summary>
        public void ActualizarFactura(int codfactura, int codempresa, string nroautorizacion, string serie, string docum)
        {
            // The three strings are turned from null into empty before the call.
            ServiceLocator.Factura.ActualizarFactura(codfactura, codempresa, nroautorizacion ?? "", serie ?? "", docum ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// ActualizarFacturaAsync.
        /// </summary>
        public async Task ActualizarFacturaAsync(int codfactura, int codempresa, string nroautorizacion, string serie, string docum)
        {
            // Awaitable form, with the same argument order.
            await ServiceLocator.Factura.ActualizarFactura(codfactura, codempresa, nroautorizacion ?? "", serie ?? "", docum ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// ActualizarTipoFactura.
        /// </summary>
        public void ActualizarTipoFactura(DateTime fecemis, DateTime fecvenc, string documento, string clave, int codfactura, int codempresa)
        {
            // Arguments are reordered for the service: the caller passes the dates first, and the
            // service receives codfactura, codempresa, documento, clave, then the two dates.
            ServiceLocator.Factura.ActualizarTipoFactura(codfactura, codempresa, documento ?? "", clave ?? "", fecemis, fecvenc).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ActualizarTipoFacturaAsync.
        /// </summary>
        public async Task ActualizarTipoFacturaAsync(DateTime fecemis, DateTime fecvenc, string documento, string clave, int codfactura, int codempresa)
        {
            // Same reordering as the synchronous method.
            await ServiceLocator.Factura.ActualizarTipoFactura(codfactura, codempresa, documento ?? "", clave ?? "", fecemis, fecvenc).ConfigureAwait(false);
        }

        /// <summary>
        /// ActualizarArqueo.
        /// </summary>
        public void ActualizarArqueo(int codarqueo, int factura, int codempresa)
        {
            // factura here is an int key passed second, after codarqueo.
            ServiceLocator.Factura.ActualizarArqueo(codarqueo, factura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ActualizarArqueoAsync.
        /// </summary>
        public async Task ActualizarArqueoAsync(int codarqueo, int factura, int codempresa)
        {
            // Awaitable arqueo update, with the same order.
            await ServiceLocator.Factura.ActualizarArqueo(codarqueo, factura, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ActualizarFormadepago.
        /// </summary>
        public void ActualizarFormadepago(string formadepago, int factura, int codempresa)
        {
            // A null formadepago is sent as an empty string, and factura is the int key.
            ServiceLocator.Factura.ActualizarFormadepago(formadepago ?? "", factura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ActualizarFormadepagoAsync.
        /// </summary>
        public async Task ActualizarFormadepagoAsync(string formadepago, int factura, int codempresa)
        {
            // Awaitable form, with the same coalescing.
            await ServiceLocator.Factura.ActualizarFormadepago(formadepago ?? "", factura, codempresa).ConfigureAwait(false);
        }

        #endregion
    }
}
