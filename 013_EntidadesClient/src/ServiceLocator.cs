/*
 * Provides one shared, lazily built client for each service contract in the program. Each static
 * property pairs a private static field with a getter. On the first read the getter builds the
 * matching ApiClient, stores it in the field and returns it; every later read returns that same
 * object. Mesas is the one getter that passes arguments, two nulls. The setters install another
 * instance, or clear the field with null so the next read builds a fresh default. Each property
 * caches on its own, so replacing one client leaves every other one as it was. Configurar only
 * writes the base URL into HttpFactory and creates or discards no client.
 */
using Entidades.Client;
using Entidades.Contracts.Services;
using System.Net.Http;
using System.Windows.Forms;

namespace Entidades.Client
{
    /// <summary>
    /// Because the class is static, each field below exists once per process and is shared by every
    /// caller. An instance assigned or built through one property is what every other caller gets
    /// from that property until it is assigned again.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Starts null, so loading the class builds no client; the first ConfigApiReloj read or a
        /// setter assignment is what fills it.
        /// </summary>
        private static IConfigApiRelojService _configApiReloj;
        public static IConfigApiRelojService ConfigApiReloj
        {
            // The null-coalescing operator returns the field when it is set and skips the right
            // side. When the field is null, the parenthesised assignment stores the new client and
            // also yields it, so one read both fills the cache and returns the object. A second
            // read then finds the field non-null and builds nothing.
            get { return _configApiReloj ?? (_configApiReloj = new ConfigApiRelojApiClient()); }
            // Assigning another implementation makes every later read return it. Assigning null
            // puts the property back into lazy mode, and the next read builds a new
            // ConfigApiRelojApiClient.
            set { _configApiReloj = value; }
        }

        private static IGalvefenRetencionCabService _galvefenRetencionCab;
        /// <summary>
        /// Cached apart from GalvefenComprasRetencionDet. Replacing the instance here still leaves
        /// that property building its own GalvefenComprasRetencionDetApiClient.
        /// </summary>
        public static IGalvefenRetencionCabService GalvefenRetencionCab
        {
            get { return _galvefenRetencionCab ?? (_galvefenRetencionCab = new GalvefenRetencionCabApiClient()); }
            set { _galvefenRetencionCab = value; }
        }

        private static IGalvefenComprasRetencionDetService _galvefenComprasRetencionDet;
        /// <summary>
        /// If a value is assigned before the first read, the getter returns that value and no
        /// GalvefenComprasRetencionDetApiClient is ever built.
        /// </summary>
        public static IGalvefenComprasRetencionDetService GalvefenComprasRetencionDet
        {
            get { return _galvefenComprasRetencionDet ?? (_galvefenComprasRetencionDet = new GalvefenComprasRetencionDetApiClient()); }
            set { _galvefenComprasRetencionDet = value; }
        }

        private static ICargaPlanContableService _cargaPlanContable;
        /// <summary>
        /// Not linked to PlanContable, PlanContableCentros or PlanContableLista further down; each
        /// of those keeps its own field and builds its own default client.
        /// </summary>
        public static ICargaPlanContableService CargaPlanContable
        {
            get { return _cargaPlanContable ?? (_cargaPlanContable = new CargaPlanContableApiClient()); }
            set { _cargaPlanContable = value; }
        }

        private static IDetalleLiquidacionPrService _detalleLiquidacionPr;
        /// <summary>
        /// Two reads in a row return the same DetalleLiquidacionPrApiClient object, because the
        /// second read finds _detalleLiquidacionPr already set.
        /// </summary>
        public static IDetalleLiquidacionPrService DetalleLiquidacionPr
        {
            get { return _detalleLiquidacionPr ?? (_detalleLiquidacionPr = new DetalleLiquidacionPrApiClient()); }
            set { _detalleLiquidacionPr = value; }
        }

        private static IDetalleLiquidacionMPService _detalleLiquidacionMP;
        /// <summary>
        /// Shares part of its name with LiquidacionMP, but the two use separate fields. Clearing
        /// one with null leaves the other cached.
        /// </summary>
        public static IDetalleLiquidacionMPService DetalleLiquidacionMP
        {
            get { return _detalleLiquidacionMP ?? (_detalleLiquidacionMP = new DetalleLiquidacionMPApiClient()); }
            set { _detalleLiquidacionMP = value; }
        }

        private static IDetalleGuiaRecepcionService _detalleGuiaRecepcion;
        /// <summary>
        /// Separate from GuiaRecepcion, so a caller that uses both holds two unrelated objects, one
        /// from each field.
        /// </summary>
        public static IDetalleGuiaRecepcionService DetalleGuiaRecepcion
        {
            get { return _detalleGuiaRecepcion ?? (_detalleGuiaRecepcion = new DetalleGuiaRecepcionApiClient()); }
            set { _detalleGuiaRecepcion = value; }
        }

        private static IFormulariosSriService _formulariosSri;
        /// <summary>
        /// Has its own cache, apart from Formulario and CorreoFormulario. Each property name here
        /// maps to exactly one backing field.
        /// </summary>
        public static IFormulariosSriService FormulariosSri
        {
            get { return _formulariosSri ?? (_formulariosSri = new FormulariosSriApiClient()); }
            set { _formulariosSri = value; }
        }

        private static IComprobantePaginadoService _comprobantePaginado;
        /// <summary>
        /// Uses its own IComprobantePaginadoService contract, so it is cached apart from
        /// Comprobante even though both getters follow the same pattern.
        /// </summary>
        public static IComprobantePaginadoService ComprobantePaginado
        {
            get { return _comprobantePaginado ?? (_comprobantePaginado = new ComprobantePaginadoApiClient()); }
            set { _comprobantePaginado = value; }
        }

        private static IComprobanteService _comprobante;
        /// <summary>
        /// Separate from ComprobantePublico, DetalleComprobante and DetalleComprobanteFiscal;
        /// assigning an instance here changes none of those three.
        /// </summary>
        public static IComprobanteService Comprobante
        {
            get { return _comprobante ?? (_comprobante = new ComprobanteApiClient()); }
            set { _comprobante = value; }
        }

        private static IDocumccService _documcc;
        /// <summary>
        /// Documcc, Documcp and Documcp2 are three fields with three different default client
        /// classes, so none of them stands in for another.
        /// </summary>
        public static IDocumccService Documcc
        {
            get { return _documcc ?? (_documcc = new DocumccApiClient()); }
            set { _documcc = value; }
        }

        private static IDocumcpService _documcp;
        /// <summary>
        /// Documcp2 further down uses IDocumcp2Service and Documcp2ApiClient, so it is not a second
        /// name for this property.
        /// </summary>
        public static IDocumcpService Documcp
        {
            get { return _documcp ?? (_documcp = new DocumcpApiClient()); }
            set { _documcp = value; }
        }

        private static IRetencioncService _retencionc;
        /// <summary>
        /// Retencionc and Retencionp differ only in the last letter but use different interfaces
        /// and default classes. Match the letter when wiring a replacement.
        /// </summary>
        public static IRetencioncService Retencionc
        {
            get { return _retencionc ?? (_retencionc = new RetencioncApiClient()); }
            set { _retencionc = value; }
        }

        private static IRetencionpService _retencionp;
        /// <summary>
        /// RetencionpDetalle, RetencionpTemp and RetencionpDetalleTemp each cache their own
        /// instance; none of them is taken from this one.
        /// </summary>
        public static IRetencionpService Retencionp
        {
            get { return _retencionp ?? (_retencionp = new RetencionpApiClient()); }
            set { _retencionp = value; }
        }

        private static ICobroService _cobro;
        /// <summary>
        /// Has no link to CobroExterno near the end of the class, which is typed
        /// ICobroExternoClient; replacing one leaves the other as it was.
        /// </summary>
        public static ICobroService Cobro
        {
            get { return _cobro ?? (_cobro = new CobroApiClient()); }
            set { _cobro = value; }
        }

        private static IPagoService _pago;
        /// <summary>
        /// Pago2 is a separate IPago2Service cache, so both can hold live objects at the same time.
        /// </summary>
        public static IPagoService Pago
        {
            get { return _pago ?? (_pago = new PagoApiClient()); }
            set { _pago = value; }
        }

        private static IMovimientoOrigenCobroPagoService _movimientoOrigenCobroPago;
        /// <summary>
        /// Because the getter stores the client before returning it, a second
        /// MovimientoOrigenCobroPagoApiClient is built only if the field is set back to null
        /// between reads.
        /// </summary>
        public static IMovimientoOrigenCobroPagoService MovimientoOrigenCobroPago
        {
            get { return _movimientoOrigenCobroPago ?? (_movimientoOrigenCobroPago = new MovimientoOrigenCobroPagoApiClient()); }
            set { _movimientoOrigenCobroPago = value; }
        }

        private static IOperacionFinancieraService _operacionFinanciera;
        /// <summary>
        /// The property is typed as IOperacionFinancieraService, so any implementation of that
        /// interface can be assigned, not only OperacionFinancieraApiClient.
        /// </summary>
        public static IOperacionFinancieraService OperacionFinanciera
        {
            get { return _operacionFinanciera ?? (_operacionFinanciera = new OperacionFinancieraApiClient()); }
            set { _operacionFinanciera = value; }
        }

        private static IArticuloService _articulo;
        /// <summary>
        /// Articulo2 and the many Articulo* properties below have their own fields; this getter
        /// builds only an ArticuloApiClient by default.
        /// </summary>
        public static IArticuloService Articulo
        {
            get { return _articulo ?? (_articulo = new ArticuloApiClient()); }
            set { _articulo = value; }
        }

        private static IAccesoService _acceso;
        /// <summary>
        /// If Acceso is never read and never assigned, no AccesoApiClient is created for the whole
        /// life of the process.
        /// </summary>
        public static IAccesoService Acceso
        {
            get { return _acceso ?? (_acceso = new AccesoApiClient()); }
            set { _acceso = value; }
        }

        private static IUsuariosService _usuarios;
        /// <summary>
        /// Kept apart from AsignacionUsuario and Auxiliar_CaracteristicasPorUsuario, each of which
        /// has its own field.
        /// </summary>
        public static IUsuariosService Usuarios
        {
            get { return _usuarios ?? (_usuarios = new UsuariosApiClient()); }
            set { _usuarios = value; }
        }

        private static IEmpresaService _empresa;
        /// <summary>
        /// Empresa, EmpresaParametros, EmpresaFEparametros and DatosEmpresa are four separate
        /// caches with four different default client types.
        /// </summary>
        public static IEmpresaService Empresa
        {
            get { return _empresa ?? (_empresa = new EmpresaApiClient()); }
            set { _empresa = value; }
        }

        private static IDiagnosticoService _diagnostico;
        /// <summary>
        /// Every read after the first returns the same DiagnosticoApiClient until the setter stores
        /// something else.
        /// </summary>
        public static IDiagnosticoService Diagnostico
        {
            get { return _diagnostico ?? (_diagnostico = new DiagnosticoApiClient()); }
            set { _diagnostico = value; }
        }

        private static IEmpresaParametrosService _empresaParametros;
        /// <summary>
        /// Not built from Empresa; replacing Empresa does not change what this property returns.
        /// </summary>
        public static IEmpresaParametrosService EmpresaParametros
        {
            get { return _empresaParametros ?? (_empresaParametros = new EmpresaParametrosApiClient()); }
            set { _empresaParametros = value; }
        }

        private static IEmpresaFEparametrosService _empresaFEparametros;
        /// <summary>
        /// Kept apart from FeConf, FeEmisor, Fe and FeFacturador, which each have their own
        /// interface and their own lazily built client.
        /// </summary>
        public static IEmpresaFEparametrosService EmpresaFEparametros
        {
            get { return _empresaFEparametros ?? (_empresaFEparametros = new EmpresaFEparametrosApiClient()); }
            set { _empresaFEparametros = value; }
        }

        private static IClienteService _cliente;
        /// <summary>
        /// A caller that saved an earlier return value keeps using that object even after Cliente
        /// is reassigned; only new reads of the property see the replacement.
        /// </summary>
        public static IClienteService Cliente
        {
            get { return _cliente ?? (_cliente = new ClienteApiClient()); }
            set { _cliente = value; }
        }

        private static IVendedorService _vendedor;
        /// <summary>
        /// Setting this to null does not dispose or otherwise touch the previous instance. It only
        /// drops this class's reference to it.
        /// </summary>
        public static IVendedorService Vendedor
        {
            get { return _vendedor ?? (_vendedor = new VendedorApiClient()); }
            set { _vendedor = value; }
        }

        private static IAlmacenService _almacen;
        /// <summary>
        /// PermisosAlmacen has its own field, so the two properties return two different cached
        /// objects.
        /// </summary>
        public static IAlmacenService Almacen
        {
            get { return _almacen ?? (_almacen = new AlmacenApiClient()); }
            set { _almacen = value; }
        }

        private static IAuxiliarService _auxiliar;
        /// <summary>
        /// Auxiliar and Auxiliar2 are different contracts (IAuxiliarService and IAuxiliar2Service)
        /// with separate fields.
        /// </summary>
        public static IAuxiliarService Auxiliar
        {
            get { return _auxiliar ?? (_auxiliar = new AuxiliarApiClient()); }
            set { _auxiliar = value; }
        }

        private static IBancoService _banco;
        /// <summary>
        /// CuentaBancaria, MovimientoBanco and TipoMovimientoBanco each build their own client;
        /// nothing is shared with Banco.
        /// </summary>
        public static IBancoService Banco
        {
            get { return _banco ?? (_banco = new BancoApiClient()); }
            set { _banco = value; }
        }

        private static IRetencionPendienteService _retencionPendiente;
        /// <summary>
        /// The first read pays the cost of building RetencionPendienteApiClient; later reads skip
        /// construction because the field is no longer null.
        /// </summary>
        public static IRetencionPendienteService RetencionPendiente
        {
            get { return _retencionPendiente ?? (_retencionPendiente = new RetencionPendienteApiClient()); }
            set { _retencionPendiente = value; }
        }


        private static ICajaService _caja;
        /// <summary>
        /// Cached apart from SucursalCajas, MovimientoCaja and every CajaChica* property.
        /// </summary>
        public static ICajaService Caja
        {
            get { return _caja ?? (_caja = new CajaApiClient()); }
            set { _caja = value; }
        }

        private static ISucursalService _sucursal;
        /// <summary>
        /// Sucursal, SucursalCajas, CuentaSucursal and PresupuestoVentaSucursal each keep their own
        /// field, and none shares an instance with another.
        /// </summary>
        public static ISucursalService Sucursal
        {
            get { return _sucursal ?? (_sucursal = new SucursalApiClient()); }
            set { _sucursal = value; }
        }

        
        


        private static IFormaPagoService _formaPago;
        /// <summary>
        /// Not shared with DetallePagoForma or DetallePagoForma2, which build their own default
        /// clients.
        /// </summary>
        public static IFormaPagoService FormaPago
        {
            get { return _formaPago ?? (_formaPago = new FormaPagoApiClient()); }
            set { _formaPago = value; }
        }

        private static ICuentaBancariaService _cuentaBancaria;
        /// <summary>
        /// Kept apart from CuentaBancariaTerceros and TipoCuentaBancaria; an instance assigned here
        /// is only visible through this property.
        /// </summary>
        public static ICuentaBancariaService CuentaBancaria
        {
            get { return _cuentaBancaria ?? (_cuentaBancaria = new CuentaBancariaApiClient()); }
            set { _cuentaBancaria = value; }
        }

        private static IChequeraService _chequera;
        /// <summary>
        /// Built on the first read only; an earlier assignment through the setter means
        /// ChequeraApiClient is never constructed.
        /// </summary>
        public static IChequeraService Chequera
        {
            get { return _chequera ?? (_chequera = new ChequeraApiClient()); }
            set { _chequera = value; }
        }

        private static ICentroCostosService _centroCostos;
        /// <summary>
        /// CentroCostos, CentroCostosIntegral and CentroCostoDistribuido (note the singular Costo
        /// in the last one) use three fields that share no state.
        /// </summary>
        public static ICentroCostosService CentroCostos
        {
            get { return _centroCostos ?? (_centroCostos = new CentroCostosApiClient()); }
            set { _centroCostos = value; }
        }

        private static ICentroCostosIntegralService _centroCostosIntegral;
        /// <summary>
        /// Separate from CentroCostos; resetting one with null does not reset the other.
        /// </summary>
        public static ICentroCostosIntegralService CentroCostosIntegral
        {
            get { return _centroCostosIntegral ?? (_centroCostosIntegral = new CentroCostosIntegralApiClient()); }
            set { _centroCostosIntegral = value; }
        }

        private static IConceptoRetencionService _conceptoRetencion;
        /// <summary>
        /// Has its own cache, apart from TipoRetencion and the other Retencion* properties.
        /// </summary>
        public static IConceptoRetencionService ConceptoRetencion
        {
            get { return _conceptoRetencion ?? (_conceptoRetencion = new ConceptoRetencionApiClient()); }
            set { _conceptoRetencion = value; }
        }

        private static ITarjetasService _tarjetas;
        /// <summary>
        /// Not the same as GALVEFEN_Tarjetas, which is typed IATS_TarjetasService and cached in
        /// _galvefenTarjetas.
        /// </summary>
        public static ITarjetasService Tarjetas
        {
            get { return _tarjetas ?? (_tarjetas = new TarjetasApiClient()); }
            set { _tarjetas = value; }
        }

        private static IBeneficiarioService _beneficiario;
        /// <summary>
        /// Returns whatever was last stored in _beneficiario, or builds a BeneficiarioApiClient
        /// when that is null.
        /// </summary>
        public static IBeneficiarioService Beneficiario
        {
            get { return _beneficiario ?? (_beneficiario = new BeneficiarioApiClient()); }
            set { _beneficiario = value; }
        }

        private static ICuentaService _cuenta;
        /// <summary>
        /// CuentaDestino, CuentaSucursal, CuentaIngresoEgreso, CuentaBancaria and
        /// CuentaBancariaTerceros are separate caches; none of them goes through this one.
        /// </summary>
        public static ICuentaService Cuenta
        {
            get { return _cuenta ?? (_cuenta = new CuentaApiClient()); }
            set { _cuenta = value; }
        }


        private static ITipodocccService _tipodoccc;
        /// <summary>
        /// Tipodoccc, Tipodoccp, Tipodocccaso and Tipodoccpaso are four distinct contracts; the
        /// spellings differ by one or two letters, so check them when assigning.
        /// </summary>
        public static ITipodocccService Tipodoccc
        {
            get { return _tipodoccc ?? (_tipodoccc = new TipodocccApiClient()); }
            set { _tipodoccc = value; }
        }

        private static ITipodoccpService _tipodoccp;
        /// <summary>
        /// Pairs by name with Tipodoccc above, but the field and the default TipodoccpApiClient are
        /// its own.
        /// </summary>
        public static ITipodoccpService Tipodoccp
        {
            get { return _tipodoccp ?? (_tipodoccp = new TipodoccpApiClient()); }
            set { _tipodoccp = value; }
        }

        private static ITipoMovimientoCajaService _tipoMovimientoCaja;
        /// <summary>
        /// Separate from TipoMovimientoBanco and from MovimientoCaja; each keeps its own instance.
        /// </summary>
        public static ITipoMovimientoCajaService TipoMovimientoCaja
        {
            get { return _tipoMovimientoCaja ?? (_tipoMovimientoCaja = new TipoMovimientoCajaApiClient()); }
            set { _tipoMovimientoCaja = value; }
        }

        private static ITipoMovimientoBancoService _tipoMovimientoBanco;
        /// <summary>
        /// Replacing this instance leaves MovimientoBanco, MovimientoBancoAux and
        /// MovimientoBancoHistorial unchanged.
        /// </summary>
        public static ITipoMovimientoBancoService TipoMovimientoBanco
        {
            get { return _tipoMovimientoBanco ?? (_tipoMovimientoBanco = new TipoMovimientoBancoApiClient()); }
            set { _tipoMovimientoBanco = value; }
        }

        private static ICuentaIngresoEgresoService _cuentaIngresoEgreso;
        /// <summary>
        /// Typed as ICuentaIngresoEgresoService, so an assigned replacement only needs to implement
        /// that interface.
        /// </summary>
        public static ICuentaIngresoEgresoService CuentaIngresoEgreso
        {
            get { return _cuentaIngresoEgreso ?? (_cuentaIngresoEgreso = new CuentaIngresoEgresoApiClient()); }
            set { _cuentaIngresoEgreso = value; }
        }

        private static ITipoImpuestoService _tipoImpuesto;
        /// <summary>
        /// Kept apart from Impuesto further down; the two are not two names for one client.
        /// </summary>
        public static ITipoImpuestoService TipoImpuesto
        {
            get { return _tipoImpuesto ?? (_tipoImpuesto = new TipoImpuestoApiClient()); }
            set { _tipoImpuesto = value; }
        }

        private static ITipodocccasoService _tipodocccaso;
        /// <summary>
        /// Extends the Tipodoccc name with "aso" but is its own contract, ITipodocccasoService,
        /// with its own field.
        /// </summary>
        public static ITipodocccasoService Tipodocccaso
        {
            get { return _tipodocccaso ?? (_tipodocccaso = new TipodocccasoApiClient()); }
            set { _tipodocccaso = value; }
        }

        private static ITipodoccpasoService _tipodoccpaso;
        /// <summary>
        /// Matches Tipodocccaso on the other side, with the separate ITipodoccpasoService and
        /// field.
        /// </summary>
        public static ITipodoccpasoService Tipodoccpaso
        {
            get { return _tipodoccpaso ?? (_tipodoccpaso = new TipodoccpasoApiClient()); }
            set { _tipodoccpaso = value; }
        }

        private static ITipoCuentaBancariaService _tipoCuentaBancaria;
        /// <summary>
        /// Separate from CuentaBancaria; both getters build their clients on their own first read.
        /// </summary>
        public static ITipoCuentaBancariaService TipoCuentaBancaria
        {
            get { return _tipoCuentaBancaria ?? (_tipoCuentaBancaria = new TipoCuentaBancariaApiClient()); }
            set { _tipoCuentaBancaria = value; }
        }


        private static ITipoActivoService _tipoActivo;
        /// <summary>
        /// TipoActivo and Activo are cached apart; replacing Activo does not change this property.
        /// </summary>
        public static ITipoActivoService TipoActivo
        {
            get { return _tipoActivo ?? (_tipoActivo = new TipoActivoApiClient()); }
            set { _tipoActivo = value; }
        }

        private static ITipoAjusteService _tipoAjuste;
        /// <summary>
        /// Kept apart from Ajuste, DetalleAjuste and PermisosTipoAjuste, which each build their own
        /// client.
        /// </summary>
        public static ITipoAjusteService TipoAjuste
        {
            get { return _tipoAjuste ?? (_tipoAjuste = new TipoAjusteApiClient()); }
            set { _tipoAjuste = value; }
        }

        private static ITipoInventarioService _tipoInventario;
        /// <summary>
        /// Returns the same TipoInventarioApiClient on every read once it has been built.
        /// </summary>
        public static ITipoInventarioService TipoInventario
        {
            get { return _tipoInventario ?? (_tipoInventario = new TipoInventarioApiClient()); }
            set { _tipoInventario = value; }
        }

        private static IArticuloAuxiliarService _articuloAuxiliar;
        /// <summary>
        /// Kept apart from Auxiliar and from Articulo; the combined name does not make it a link
        /// between the two.
        /// </summary>
        public static IArticuloAuxiliarService ArticuloAuxiliar
        {
            get { return _articuloAuxiliar ?? (_articuloAuxiliar = new ArticuloAuxiliarApiClient()); }
            set { _articuloAuxiliar = value; }
        }

        private static IArticuloFraccionService _articuloFraccion;
        /// <summary>
        /// A null assignment here makes the next read build a fresh ArticuloFraccionApiClient
        /// rather than reuse the earlier one.
        /// </summary>
        public static IArticuloFraccionService ArticuloFraccion
        {
            get { return _articuloFraccion ?? (_articuloFraccion = new ArticuloFraccionApiClient()); }
            set { _articuloFraccion = value; }
        }

        private static IArticuloMedidaService _articuloMedida;
        /// <summary>
        /// Separate from Medida further down; each property builds its own default client.
        /// </summary>
        public static IArticuloMedidaService ArticuloMedida
        {
            get { return _articuloMedida ?? (_articuloMedida = new ArticuloMedidaApiClient()); }
            set { _articuloMedida = value; }
        }

        private static IArticuloRent_GrupoService _articuloRentGrupo;
        /// <summary>
        /// The field is spelled _articuloRentGrupo without the underscore that the property and
        /// interface names have, which matters when searching for it.
        /// </summary>
        public static IArticuloRent_GrupoService ArticuloRent_Grupo
        {
            get { return _articuloRentGrupo ?? (_articuloRentGrupo = new ArticuloRent_GrupoApiClient()); }
            set { _articuloRentGrupo = value; }
        }

        private static IAsignacionUsuarioService _asignacionUsuario;
        /// <summary>
        /// Cached apart from Usuarios; replacing one leaves the other's instance in place.
        /// </summary>
        public static IAsignacionUsuarioService AsignacionUsuario
        {
            get { return _asignacionUsuario ?? (_asignacionUsuario = new AsignacionUsuarioApiClient()); }
            set { _asignacionUsuario = value; }
        }


        private static ISalonService _salon;
        /// <summary>
        /// Built on the first read only, and reused on every read after that until it is replaced.
        /// </summary>
        public static ISalonService Salon
        {
            get { return _salon ?? (_salon = new SalonApiClient()); }
            set { _salon = value; }
        }

        private static IConciliacionBancariaLogService _conciliacionBancariaLog;
        /// <summary>
        /// ConciliacionBancaria has its own field, so this log client and that one are different
        /// objects.
        /// </summary>
        public static IConciliacionBancariaLogService ConciliacionBancariaLog
        {
            get { return _conciliacionBancariaLog ?? (_conciliacionBancariaLog = new ConciliacionBancariaLogApiClient()); }
            set { _conciliacionBancariaLog = value; }
        }

        private static IArticuloProv4Service _articuloProv4;
        /// <summary>
        /// ArticuloProv4 and ArticuloProv3 (further down) are two contracts with two fields, not
        /// versions of one cache.
        /// </summary>
        public static IArticuloProv4Service ArticuloProv4
        {
            get { return _articuloProv4 ?? (_articuloProv4 = new ArticuloProv4ApiClient()); }
            set { _articuloProv4 = value; }
        }

        private static IArticuloListaPrecioService _articuloListaPrecio;
        /// <summary>
        /// Separate from ListaPrecio and DetalleLista; each returns its own cached object.
        /// </summary>
        public static IArticuloListaPrecioService ArticuloListaPrecio
        {
            get { return _articuloListaPrecio ?? (_articuloListaPrecio = new ArticuloListaPrecioApiClient()); }
            set { _articuloListaPrecio = value; }
        }

        private static IArticuloCotizacionService _articuloCotizacion;
        /// <summary>
        /// Kept apart from Cotizacion, Cotizacion2 and DetalleCotizacion.
        /// </summary>
        public static IArticuloCotizacionService ArticuloCotizacion
        {
            get { return _articuloCotizacion ?? (_articuloCotizacion = new ArticuloCotizacionApiClient()); }
            set { _articuloCotizacion = value; }
        }

        private static IArticuloCostoHistoricoService _articuloCostoHistorico;
        /// <summary>
        /// Has its own field; the getter builds ArticuloCostoHistoricoApiClient the first time it
        /// finds that field null.
        /// </summary>
        public static IArticuloCostoHistoricoService ArticuloCostoHistorico
        {
            get { return _articuloCostoHistorico ?? (_articuloCostoHistorico = new ArticuloCostoHistoricoApiClient()); }
            set { _articuloCostoHistorico = value; }
        }

        private static IArticuloRentService _articuloRent;
        /// <summary>
        /// Separate from ArticuloRent_Grupo above; assigning one does not fill the other.
        /// </summary>
        public static IArticuloRentService ArticuloRent
        {
            get { return _articuloRent ?? (_articuloRent = new ArticuloRentApiClient()); }
            set { _articuloRent = value; }
        }

        private static IATS_TarjetasService _galvefenTarjetas;
        /// <summary>
        /// The property name, its contract IATS_TarjetasService and its default
        /// GALVEFEN_TarjetasApiClient do not share a stem. Search by the interface name to find
        /// implementations, and by the property name to find callers.
        /// </summary>
        public static IATS_TarjetasService GALVEFEN_Tarjetas
        {
            // The cached value lives in _galvefenTarjetas, so resetting it with null rebuilds a
            // GALVEFEN_TarjetasApiClient on the next read.
            get { return _galvefenTarjetas ?? (_galvefenTarjetas = new GALVEFEN_TarjetasApiClient()); }
            set { _galvefenTarjetas = value; }
        }

        private static IAdelantoAuxService _adelantoAux;
        /// <summary>
        /// Kept apart from ProveedorAux, RhPagoAux and the other *Aux properties.
        /// </summary>
        public static IAdelantoAuxService AdelantoAux
        {
            get { return _adelantoAux ?? (_adelantoAux = new AdelantoAuxApiClient()); }
            set { _adelantoAux = value; }
        }

        private static IReembolsoService _reembolso;
        /// <summary>
        /// Separate from ReembolsoPagoCaja near the end, which is typed as a concrete class rather
        /// than an interface.
        /// </summary>
        public static IReembolsoService Reembolso
        {
            get { return _reembolso ?? (_reembolso = new ReembolsoApiClient()); }
            set { _reembolso = value; }
        }

        private static IAjusteService _ajuste;
        /// <summary>
        /// Ajuste and DetalleAjuste each cache their own client.
        /// </summary>
        public static IAjusteService Ajuste
        {
            get { return _ajuste ?? (_ajuste = new AjusteApiClient()); }
            set { _ajuste = value; }
        }

        private static IGalvefenService _galvefen;
        /// <summary>
        /// Separate from GalvefenRetencionCab, GalvefenComprasRetencionDet and GALVEFEN_Tarjetas
        /// despite the shared stem.
        /// </summary>
        public static IGalvefenService Galvefen
        {
            get { return _galvefen ?? (_galvefen = new GalvefenApiClient()); }
            set { _galvefen = value; }
        }

        private static IAnalisisGerencialService _analisisGerencial;
        /// <summary>
        /// Returns whatever object was last stored in _analisisGerencial, or builds
        /// AnalisisGerencialApiClient when that field is null.
        /// </summary>
        public static IAnalisisGerencialService AnalisisGerencial
        {
            get { return _analisisGerencial ?? (_analisisGerencial = new AnalisisGerencialApiClient()); }
            set { _analisisGerencial = value; }
        }

        private static IAuxiliar_CaracteristicasPorUsuarioService _auxCaracteristicasPorUsuario;
        /// <summary>
        /// The field is named _auxCaracteristicasPorUsuario, a shortened form of the property name.
        /// </summary>
        public static IAuxiliar_CaracteristicasPorUsuarioService Auxiliar_CaracteristicasPorUsuario
        {
            get { return _auxCaracteristicasPorUsuario ?? (_auxCaracteristicasPorUsuario = new Auxiliar_CaracteristicasPorUsuarioApiClient()); }
            set { _auxCaracteristicasPorUsuario = value; }
        }

        private static ICuentaBancariaTercerosService _ctaBcoTerceros;
        /// <summary>
        /// The field is named _ctaBcoTerceros rather than following the property name, so a search
        /// for the property name will not find it.
        /// </summary>
        public static ICuentaBancariaTercerosService CuentaBancariaTerceros
        {
            get { return _ctaBcoTerceros ?? (_ctaBcoTerceros = new CuentaBancariaTercerosApiClient()); }
            set { _ctaBcoTerceros = value; }
        }

        private static IDepositoCheqService _depositoCheq;
        /// <summary>
        /// DetalleDepositocheq, spelled with a lower-case c, is a separate cache and does not
        /// depend on this one.
        /// </summary>
        public static IDepositoCheqService DepositoCheq
        {
            get { return _depositoCheq ?? (_depositoCheq = new DepositoCheqApiClient()); }
            set { _depositoCheq = value; }
        }

        private static ICorreoFormularioDetalleService _correoFormularioDetalle;
        /// <summary>
        /// Separate from CorreoFormulario; the detail client and the form client are built and
        /// replaced independently.
        /// </summary>
        public static ICorreoFormularioDetalleService CorreoFormularioDetalle
        {
            get { return _correoFormularioDetalle ?? (_correoFormularioDetalle = new CorreoFormularioDetalleApiClient()); }
            set { _correoFormularioDetalle = value; }
        }

        private static IChatService _chat;
        /// <summary>
        /// Built on demand by the getter below; no ChatApiClient exists until the first read.
        /// </summary>
        public static IChatService Chat
        {
            get { return _chat ?? (_chat = new ChatApiClient()); }
            set { _chat = value; }
        }

        private static ICalculoPromediodeVentasService _calculoPromedioVentas;
        /// <summary>
        /// The field is _calculoPromedioVentas, without the "de" that appears in the property and
        /// interface names.
        /// </summary>
        public static ICalculoPromediodeVentasService CalculoPromediodeVentas
        {
            get { return _calculoPromedioVentas ?? (_calculoPromedioVentas = new CalculoPromediodeVentasApiClient()); }
            set { _calculoPromedioVentas = value; }
        }

        private static ICorreoSMTPService _correoSMTP;
        /// <summary>
        /// Kept apart from CorreoFormulario and CorreoFormularioDetalle, each with its own default
        /// client.
        /// </summary>
        public static ICorreoSMTPService CorreoSMTP
        {
            get { return _correoSMTP ?? (_correoSMTP = new CorreoSMTPApiClient()); }
            set { _correoSMTP = value; }
        }

        private static ICuentaDestinoService _cuentaDestino;
        /// <summary>
        /// Has its own cache, apart from Cuenta and CuentaSucursal.
        /// </summary>
        public static ICuentaDestinoService CuentaDestino
        {
            get { return _cuentaDestino ?? (_cuentaDestino = new CuentaDestinoApiClient()); }
            set { _cuentaDestino = value; }
        }

        private static ICuentaSucursalService _cuentaSucursal;
        /// <summary>
        /// Kept apart from Sucursal; replacing the Sucursal client does not redirect this property.
        /// </summary>
        public static ICuentaSucursalService CuentaSucursal
        {
            get { return _cuentaSucursal ?? (_cuentaSucursal = new CuentaSucursalApiClient()); }
            set { _cuentaSucursal = value; }
        }

        private static IDashBoardService _dashBoard;
        /// <summary>
        /// Returns the same DashBoardApiClient on every read until it is reassigned.
        /// </summary>
        public static IDashBoardService DashBoard
        {
            get { return _dashBoard ?? (_dashBoard = new DashBoardApiClient()); }
            set { _dashBoard = value; }
        }

        private static IDetalleAjusteService _detalleAjuste;
        /// <summary>
        /// DetalleAjuste and Ajuste can hold different implementations at the same time.
        /// </summary>
        public static IDetalleAjusteService DetalleAjuste
        {
            get { return _detalleAjuste ?? (_detalleAjuste = new DetalleAjusteApiClient()); }
            set { _detalleAjuste = value; }
        }

        private static ICentroCostoDistribuidoService _centroCostoDistribuido;
        /// <summary>
        /// The singular Costo distinguishes this from CentroCostos and CentroCostosIntegral, which
        /// are different fields.
        /// </summary>
        public static ICentroCostoDistribuidoService CentroCostoDistribuido
        {
            get { return _centroCostoDistribuido ?? (_centroCostoDistribuido = new CentroCostoDistribuidoApiClient()); }
            set { _centroCostoDistribuido = value; }
        }

        private static IFormularioService _formulario;
        /// <summary>
        /// FormulariosSri and CorreoFormulario are separate caches; this property builds only
        /// FormularioApiClient.
        /// </summary>
        public static IFormularioService Formulario
        {
            get { return _formulario ?? (_formulario = new FormularioApiClient()); }
            set { _formulario = value; }
        }

        private static ITabuladorRimunService _tabuladorRimun;
        /// <summary>
        /// TabuladorRislr has its own field, so the two tabulador properties are independent.
        /// </summary>
        public static ITabuladorRimunService TabuladorRimun
        {
            get { return _tabuladorRimun ?? (_tabuladorRimun = new TabuladorRimunApiClient()); }
            set { _tabuladorRimun = value; }
        }

        private static IICEService _ice;
        public static IICEService ICE
        {
            get { return _ice ?? (_ice = new ICEApiClient()); }
            set { _ice = value; }
        }

        private static IGrupoService _grupo;
        /// <summary>
        /// SubGrupo has its own field, so replacing Grupo does not affect it.
        /// </summary>
        public static IGrupoService Grupo
        {
            get { return _grupo ?? (_grupo = new GrupoApiClient()); }
            set { _grupo = value; }
        }

        private static IImpuestoService _impuesto;
        /// <summary>
        /// TipoImpuesto has its own field, so the two return different objects.
        /// </summary>
        public static IImpuestoService Impuesto
        {
            get { return _impuesto ?? (_impuesto = new ImpuestoApiClient()); }
            set { _impuesto = value; }
        }

        private static ICorreoFormularioService _correoFormulario;
        /// <summary>
        /// CorreoFormularioDetalle is a separate instance that is built and replaced on its own.
        /// </summary>
        public static ICorreoFormularioService CorreoFormulario
        {
            get { return _correoFormulario ?? (_correoFormulario = new CorreoFormularioApiClient()); }
            set { _correoFormulario = value; }
        }

        private static IPermisoService _permiso;
        /// <summary>
        /// Permiso, PermisoEmpresa, PermisoProceso and the four Permisos* properties are seven
        /// separate caches.
        /// </summary>
        public static IPermisoService Permiso
        {
            get { return _permiso ?? (_permiso = new PermisoApiClient()); }
            set { _permiso = value; }
        }

        private static IFeEmisorService _feEmisor;
        /// <summary>
        /// Separate from FeConf, Fe and FeFacturador; each builds its own default client.
        /// </summary>
        public static IFeEmisorService FeEmisor
        {
            get { return _feEmisor ?? (_feEmisor = new FeEmisorApiClient()); }
            set { _feEmisor = value; }
        }

        private static IDuiGastosService _duiGastos;
        /// <summary>
        /// Dui and DuiGastos use two fields, so assigning a value to Dui does not fill this one.
        /// </summary>
        public static IDuiGastosService DuiGastos
        {
            get { return _duiGastos ?? (_duiGastos = new DuiGastosApiClient()); }
            set { _duiGastos = value; }
        }

        private static IDuiService _dui;
        /// <summary>
        /// Built on first read; a setter assignment made earlier skips construction entirely.
        /// </summary>
        public static IDuiService Dui
        {
            get { return _dui ?? (_dui = new DuiApiClient()); }
            set { _dui = value; }
        }

        private static ICompraSerieService _compraSerie;
        /// <summary>
        /// CompraSerie, CompraImp, CompraPrecios and CompraRetencionPosterior each keep their own
        /// instance, apart from Compra and Compra2.
        /// </summary>
        public static ICompraSerieService CompraSerie
        {
            get { return _compraSerie ?? (_compraSerie = new CompraSerieApiClient()); }
            set { _compraSerie = value; }
        }

        private static ICompraImpService _compraImp;
        /// <summary>
        /// DetalleCompraImp has its own field, so header and detail clients are not tied together
        /// here.
        /// </summary>
        public static ICompraImpService CompraImp
        {
            get { return _compraImp ?? (_compraImp = new CompraImpApiClient()); }
            set { _compraImp = value; }
        }


        private static IFacturaService _factura;
        /// <summary>
        /// DetalleFactura, FacturaEspera and DevolucionFactura are separate caches.
        /// </summary>
        public static IFacturaService Factura
        {
            get { return _factura ?? (_factura = new FacturaApiClient()); }
            set { _factura = value; }
        }

        private static ILiquidacionMPService _liquidacionMP;
        /// <summary>
        /// DetalleLiquidacionMP is cached separately, so replacing this client does not replace
        /// that one.
        /// </summary>
        public static ILiquidacionMPService LiquidacionMP
        {
            get { return _liquidacionMP ?? (_liquidacionMP = new LiquidacionMPApiClient()); }
            set { _liquidacionMP = value; }
        }

        private static IGuiaRecepcionService _guiaRecepcion;
        /// <summary>
        /// Separate from DetalleGuiaRecepcion and from Recepcion.
        /// </summary>
        public static IGuiaRecepcionService GuiaRecepcion
        {
            get { return _guiaRecepcion ?? (_guiaRecepcion = new GuiaRecepcionApiClient()); }
            set { _guiaRecepcion = value; }
        }

        private static ICombosService _combos;
        /// <summary>
        /// Returns the same CombosApiClient on every read after the first.
        /// </summary>
        public static ICombosService Combos
        {
            get { return _combos ?? (_combos = new CombosApiClient()); }
            set { _combos = value; }
        }

        private static IRemisionVinculoService _remisionVinculo;
        /// <summary>
        /// OrdenCompraRemisionVinculo and Remision each have their own field.
        /// </summary>
        public static IRemisionVinculoService RemisionVinculo
        {
            get { return _remisionVinculo ?? (_remisionVinculo = new RemisionVinculoApiClient()); }
            set { _remisionVinculo = value; }
        }

        private static IOrdenCompraRemisionVinculoService _ordenCompraRemisionVinculo;
        /// <summary>
        /// A separate contract with a longer name; it is not built from RemisionVinculo.
        /// </summary>
        public static IOrdenCompraRemisionVinculoService OrdenCompraRemisionVinculo
        {
            get { return _ordenCompraRemisionVinculo ?? (_ordenCompraRemisionVinculo = new OrdenCompraRemisionVinculoApiClient()); }
            set { _ordenCompraRemisionVinculo = value; }
        }

        private static ISucursalCajasService _sucursalCajas;
        /// <summary>
        /// Has its own cache, apart from Sucursal and Caja.
        /// </summary>
        public static ISucursalCajasService SucursalCajas
        {
            get { return _sucursalCajas ?? (_sucursalCajas = new SucursalCajasApiClient()); }
            set { _sucursalCajas = value; }
        }

        private static IPresupuestoVentaSucursalService _presupuestoVentaSucursal;
        /// <summary>
        /// Built lazily like the others, and kept apart from Sucursal.
        /// </summary>
        public static IPresupuestoVentaSucursalService PresupuestoVentaSucursal
        {
            get { return _presupuestoVentaSucursal ?? (_presupuestoVentaSucursal = new PresupuestoVentaSucursalApiClient()); }
            set { _presupuestoVentaSucursal = value; }
        }

        private static IRhIngresosService _rhIngresos;
        /// <summary>
        /// The Rh* properties that follow each keep their own field. None of them shares an
        /// instance, so replacing one Rh client never changes another.
        /// </summary>
        public static IRhIngresosService RhIngresos
        {
            get { return _rhIngresos ?? (_rhIngresos = new RhIngresosApiClient()); }
            set { _rhIngresos = value; }
        }

        private static IRhEmpleadoSalidaService _rhEmpleadoSalida;
        /// <summary>
        /// Separate from RhEmpleado; replacing one leaves the other in place.
        /// </summary>
        public static IRhEmpleadoSalidaService RhEmpleadoSalida
        {
            get { return _rhEmpleadoSalida ?? (_rhEmpleadoSalida = new RhEmpleadoSalidaApiClient()); }
            set { _rhEmpleadoSalida = value; }
        }

        private static IRhVacacionService _rhVacacion;
        /// <summary>
        /// RhCalculoVacaciones further down uses its own field, so the two are independent.
        /// </summary>
        public static IRhVacacionService RhVacacion
        {
            get { return _rhVacacion ?? (_rhVacacion = new RhVacacionApiClient()); }
            set { _rhVacacion = value; }
        }

        private static IRhEmpleadoTurnoService _rhEmpleadoTurno;
        /// <summary>
        /// Kept apart from RhReglaTurno, RhHorasPorTurno and RhReglaTurnoEspecial.
        /// </summary>
        public static IRhEmpleadoTurnoService RhEmpleadoTurno
        {
            get { return _rhEmpleadoTurno ?? (_rhEmpleadoTurno = new RhEmpleadoTurnoApiClient()); }
            set { _rhEmpleadoTurno = value; }
        }

        private static IRhReglaAreaService _rhReglaArea;
        /// <summary>
        /// Built on the first read and reused afterwards until it is reassigned.
        /// </summary>
        public static IRhReglaAreaService RhReglaArea
        {
            get { return _rhReglaArea ?? (_rhReglaArea = new RhReglaAreaApiClient()); }
            set { _rhReglaArea = value; }
        }

        private static IRhReglaTurnoService _rhReglaTurno;
        /// <summary>
        /// RhReglaTurnoEspecial has its own field, so assigning this one does not cover it.
        /// </summary>
        public static IRhReglaTurnoService RhReglaTurno
        {
            get { return _rhReglaTurno ?? (_rhReglaTurno = new RhReglaTurnoApiClient()); }
            set { _rhReglaTurno = value; }
        }

        private static IRhReglaTurnoEspecialService _rhReglaTurnoEspecial;
        /// <summary>
        /// Has its own cache, apart from RhReglaTurno.
        /// </summary>
        public static IRhReglaTurnoEspecialService RhReglaTurnoEspecial
        {
            get { return _rhReglaTurnoEspecial ?? (_rhReglaTurnoEspecial = new RhReglaTurnoEspecialApiClient()); }
            set { _rhReglaTurnoEspecial = value; }
        }

        private static IRhGrupoRotacionService _rhGrupoRotacion;
        /// <summary>
        /// RhGrupoRotacionEmpleado has its own field, so the two do not share an object.
        /// </summary>
        public static IRhGrupoRotacionService RhGrupoRotacion
        {
            get { return _rhGrupoRotacion ?? (_rhGrupoRotacion = new RhGrupoRotacionApiClient()); }
            set { _rhGrupoRotacion = value; }
        }

        private static IRhCicloLargoService _rhCicloLargo;
        /// <summary>
        /// RhCicloLargoEmpleado has its own field, so the two are separate.
        /// </summary>
        public static IRhCicloLargoService RhCicloLargo
        {
            get { return _rhCicloLargo ?? (_rhCicloLargo = new RhCicloLargoApiClient()); }
            set { _rhCicloLargo = value; }
        }

        private static IRhCicloLargoEmpleadoService _rhCicloLargoEmpleado;
        /// <summary>
        /// Has its own field, so replacing RhCicloLargo does not change this property.
        /// </summary>
        public static IRhCicloLargoEmpleadoService RhCicloLargoEmpleado
        {
            get { return _rhCicloLargoEmpleado ?? (_rhCicloLargoEmpleado = new RhCicloLargoEmpleadoApiClient()); }
            set { _rhCicloLargoEmpleado = value; }
        }

        private static IRhGrupoRotacionEmpleadoService _rhGrupoRotacionEmpleado;
        /// <summary>
        /// Built the first time it is read and stored in _rhGrupoRotacionEmpleado.
        /// </summary>
        public static IRhGrupoRotacionEmpleadoService RhGrupoRotacionEmpleado
        {
            get { return _rhGrupoRotacionEmpleado ?? (_rhGrupoRotacionEmpleado = new RhGrupoRotacionEmpleadoApiClient()); }
            set { _rhGrupoRotacionEmpleado = value; }
        }

        private static IRhHorasCabeceraAutService _rhHorasCabeceraAut;
        /// <summary>
        /// Kept apart from RhHoras and RhHorasPorTurno.
        /// </summary>
        public static IRhHorasCabeceraAutService RhHorasCabeceraAut
        {
            get { return _rhHorasCabeceraAut ?? (_rhHorasCabeceraAut = new RhHorasCabeceraAutApiClient()); }
            set { _rhHorasCabeceraAut = value; }
        }

        private static IRhHorasPorTurnoService _rhHorasPorTurno;
        /// <summary>
        /// Separate from RhHoras; each returns its own cached client.
        /// </summary>
        public static IRhHorasPorTurnoService RhHorasPorTurno
        {
            get { return _rhHorasPorTurno ?? (_rhHorasPorTurno = new RhHorasPorTurnoApiClient()); }
            set { _rhHorasPorTurno = value; }
        }

        private static IGuiaHouseService _guiaHouse;
        /// <summary>
        /// GuiaHouseFact, GuiaAgencias, GuiaSub and GuiaAerea each keep their own instance.
        /// </summary>
        public static IGuiaHouseService GuiaHouse
        {
            get { return _guiaHouse ?? (_guiaHouse = new GuiaHouseApiClient()); }
            set { _guiaHouse = value; }
        }

        private static IRhRolCuentaParamService _rhRolCuentaParam;
        /// <summary>
        /// Kept apart from RhCuentas and RhRol.
        /// </summary>
        public static IRhRolCuentaParamService RhRolCuentaParam
        {
            get { return _rhRolCuentaParam ?? (_rhRolCuentaParam = new RhRolCuentaParamApiClient()); }
            set { _rhRolCuentaParam = value; }
        }

        private static IPermisosContablesService _permisosContables;
        /// <summary>
        /// Has its own cache, apart from Permiso and the other Permisos* properties.
        /// </summary>
        public static IPermisosContablesService PermisosContables
        {
            get { return _permisosContables ?? (_permisosContables = new PermisosContablesApiClient()); }
            set { _permisosContables = value; }
        }








        private static IStockVerificacionService _stockVerificacion;
        /// <summary>
        /// Built only when first read; a value assigned earlier takes its place.
        /// </summary>
        public static IStockVerificacionService StockVerificacion
        {
            get { return _stockVerificacion ?? (_stockVerificacion = new StockVerificacionApiClient()); }
            set { _stockVerificacion = value; }
        }

        private static IConsultasGeneralesService _consultasGenerales;
        /// <summary>
        /// Consultas further down is a different contract with a different field.
        /// </summary>
        public static IConsultasGeneralesService ConsultasGenerales
        {
            get { return _consultasGenerales ?? (_consultasGenerales = new ConsultasGeneralesApiClient()); }
            set { _consultasGenerales = value; }
        }

        private static IProveedorCuentaCategoriaService _proveedorCuentaCategoria;
        /// <summary>
        /// Kept apart from Proveedor and ProveedorAux.
        /// </summary>
        public static IProveedorCuentaCategoriaService ProveedorCuentaCategoria
        {
            get { return _proveedorCuentaCategoria ?? (_proveedorCuentaCategoria = new ProveedorCuentaCategoriaApiClient()); }
            set { _proveedorCuentaCategoria = value; }
        }

        private static IPermisosAlmacenService _permisosAlmacen;
        /// <summary>
        /// Almacen has its own field, so the two return separate objects.
        /// </summary>
        public static IPermisosAlmacenService PermisosAlmacen
        {
            get { return _permisosAlmacen ?? (_permisosAlmacen = new PermisosAlmacenApiClient()); }
            set { _permisosAlmacen = value; }
        }

        private static IMarcaService _marca;
        /// <summary>
        /// Returns the same MarcaApiClient on every read until it is replaced.
        /// </summary>
        public static IMarcaService Marca
        {
            get { return _marca ?? (_marca = new MarcaApiClient()); }
            set { _marca = value; }
        }

        private static IMedidaService _medida;
        /// <summary>
        /// ArticuloMedida has its own field, so this property is not its source.
        /// </summary>
        public static IMedidaService Medida
        {
            get { return _medida ?? (_medida = new MedidaApiClient()); }
            set { _medida = value; }
        }

        private static IMotivoService _motivo;
        /// <summary>
        /// Built on first read and reused until the setter changes it.
        /// </summary>
        public static IMotivoService Motivo
        {
            get { return _motivo ?? (_motivo = new MotivoApiClient()); }
            set { _motivo = value; }
        }

        private static ITipoRetencionService _tipoRetencion;
        /// <summary>
        /// ConceptoRetencion has its own field, so the two are independent.
        /// </summary>
        public static ITipoRetencionService TipoRetencion
        {
            get { return _tipoRetencion ?? (_tipoRetencion = new TipoRetencionApiClient()); }
            set { _tipoRetencion = value; }
        }

        private static ITabuladorRislrService _tabuladorRislr;
        /// <summary>
        /// TabuladorRimun is kept separately, so assigning this property does not affect it.
        /// </summary>
        public static ITabuladorRislrService TabuladorRislr
        {
            get { return _tabuladorRislr ?? (_tabuladorRislr = new TabuladorRislrApiClient()); }
            set { _tabuladorRislr = value; }
        }

        private static IPermisoEmpresaService _permisoEmpresa;
        /// <summary>
        /// PermisoEmpresa, PermisoProceso and Permiso are three distinct fields.
        /// </summary>
        public static IPermisoEmpresaService PermisoEmpresa
        {
            get { return _permisoEmpresa ?? (_permisoEmpresa = new PermisoEmpresaApiClient()); }
            set { _permisoEmpresa = value; }
        }

        private static IPermisoProcesoService _permisoProceso;
        /// <summary>
        /// Separate from PermisoEmpresa; each one is built on its own first read.
        /// </summary>
        public static IPermisoProcesoService PermisoProceso
        {
            get { return _permisoProceso ?? (_permisoProceso = new PermisoProcesoApiClient()); }
            set { _permisoProceso = value; }
        }

        private static IPermisosAccionesService _permisosAcciones;
        /// <summary>
        /// Has its own cache, apart from PermisosContables and PermisosTipoAjuste.
        /// </summary>
        public static IPermisosAccionesService PermisosAcciones
        {
            get { return _permisosAcciones ?? (_permisosAcciones = new PermisosAccionesApiClient()); }
            set { _permisosAcciones = value; }
        }

        private static IPermisosTipoAjusteService _permisosTipoAjuste;
        /// <summary>
        /// TipoAjuste has its own field, so the two return different objects.
        /// </summary>
        public static IPermisosTipoAjusteService PermisosTipoAjuste
        {
            get { return _permisosTipoAjuste ?? (_permisosTipoAjuste = new PermisosTipoAjusteApiClient()); }
            set { _permisosTipoAjuste = value; }
        }

        private static ITransportistaService _transportista;
        /// <summary>
        /// TransportistaPlaca has its own field, so the two are built independently.
        /// </summary>
        public static ITransportistaService Transportista
        {
            get { return _transportista ?? (_transportista = new TransportistaApiClient()); }
            set { _transportista = value; }
        }

        private static ITransportistaPlacaService _transportistaPlaca;
        /// <summary>
        /// Not filled when Transportista is assigned; it builds its own TransportistaPlacaApiClient
        /// on first read.
        /// </summary>
        public static ITransportistaPlacaService TransportistaPlaca
        {
            get { return _transportistaPlaca ?? (_transportistaPlaca = new TransportistaPlacaApiClient()); }
            set { _transportistaPlaca = value; }
        }

        private static ISubGrupoService _subGrupo;
        /// <summary>
        /// Kept apart from Grupo, so replacing Grupo leaves this client in place.
        /// </summary>
        public static ISubGrupoService SubGrupo
        {
            get { return _subGrupo ?? (_subGrupo = new SubGrupoApiClient()); }
            set { _subGrupo = value; }
        }

        private static IProveedorAuxService _proveedorAux;
        /// <summary>
        /// Proveedor has its own field, so the two are independent.
        /// </summary>
        public static IProveedorAuxService ProveedorAux
        {
            get { return _proveedorAux ?? (_proveedorAux = new ProveedorAuxApiClient()); }
            set { _proveedorAux = value; }
        }

        private static IMantenimientoRecepcionService _mantenimientoRecepcion;
        /// <summary>
        /// Recepcion and DetalleRecepcion have their own fields, so this property does not share
        /// with them.
        /// </summary>
        public static IMantenimientoRecepcionService MantenimientoRecepcion
        {
            get { return _mantenimientoRecepcion ?? (_mantenimientoRecepcion = new MantenimientoRecepcionApiClient()); }
            set { _mantenimientoRecepcion = value; }
        }

        private static ITablaService _tabla;
        /// <summary>
        /// Returns the TablaApiClient built on first read, or whatever was assigned later.
        /// </summary>
        public static ITablaService Tabla
        {
            get { return _tabla ?? (_tabla = new TablaApiClient()); }
            set { _tabla = value; }
        }

        private static IDetalleReporteService _detalleReporte;
        /// <summary>
        /// Reportes and RhReportes have their own fields, so the detail client is separate from
        /// both.
        /// </summary>
        public static IDetalleReporteService DetalleReporte
        {
            get { return _detalleReporte ?? (_detalleReporte = new DetalleReporteApiClient()); }
            set { _detalleReporte = value; }
        }

        private static ILlegadaPescaService _llegadaPesca;
        /// <summary>
        /// Built on demand and held in _llegadaPesca until it is reassigned.
        /// </summary>
        public static ILlegadaPescaService LlegadaPesca
        {
            get { return _llegadaPesca ?? (_llegadaPesca = new LlegadaPescaApiClient()); }
            set { _llegadaPesca = value; }
        }

        private static IDatosEmpresaService _datosEmpresa;
        /// <summary>
        /// Empresa has its own field, so the two return different objects.
        /// </summary>
        public static IDatosEmpresaService DatosEmpresa
        {
            get { return _datosEmpresa ?? (_datosEmpresa = new DatosEmpresaApiClient()); }
            set { _datosEmpresa = value; }
        }

        private static IArticuloRequisicionService _articuloRequisicion;
        /// <summary>
        /// Requisicion, DetalleRequisicion and RequisicionCalculo each cache their own client.
        /// </summary>
        public static IArticuloRequisicionService ArticuloRequisicion
        {
            get { return _articuloRequisicion ?? (_articuloRequisicion = new ArticuloRequisicionApiClient()); }
            set { _articuloRequisicion = value; }
        }

        private static IPerfilService _perfil;
        /// <summary>
        /// Built on the first read, and that same PerfilApiClient is returned afterwards.
        /// </summary>
        public static IPerfilService Perfil
        {
            get { return _perfil ?? (_perfil = new PerfilApiClient()); }
            set { _perfil = value; }
        }

        private static IListaPrecioService _listaPrecio;
        /// <summary>
        /// ArticuloListaPrecio has its own field, so the two are independent.
        /// </summary>
        public static IListaPrecioService ListaPrecio
        {
            get { return _listaPrecio ?? (_listaPrecio = new ListaPrecioApiClient()); }
            set { _listaPrecio = value; }
        }

        private static ISerieService _serie;
        /// <summary>
        /// CompraSerie has its own field, so replacing one does not replace the other.
        /// </summary>
        public static ISerieService Serie
        {
            get { return _serie ?? (_serie = new SerieApiClient()); }
            set { _serie = value; }
        }

        private static IServidorRemotoService _servidorRemoto;
        /// <summary>
        /// Built only when first read; assigning null makes the next read build a fresh
        /// ServidorRemotoApiClient.
        /// </summary>
        public static IServidorRemotoService ServidorRemoto
        {
            get { return _servidorRemoto ?? (_servidorRemoto = new ServidorRemotoApiClient()); }
            set { _servidorRemoto = value; }
        }

        private static IPagoTransporteService _pagoTransporte;
        /// <summary>
        /// Kept apart from Pago, Pago2 and PagoSolicitud.
        /// </summary>
        public static IPagoTransporteService PagoTransporte
        {
            get { return _pagoTransporte ?? (_pagoTransporte = new PagoTransporteApiClient()); }
            set { _pagoTransporte = value; }
        }

        private static IGuiaSubService _guiaSub;
        /// <summary>
        /// One of the separate Guia* caches; assigning it leaves GuiaHouse and GuiaAerea as they
        /// were.
        /// </summary>
        public static IGuiaSubService GuiaSub
        {
            get { return _guiaSub ?? (_guiaSub = new GuiaSubApiClient()); }
            set { _guiaSub = value; }
        }

        private static IReportesService _reportes;
        /// <summary>
        /// RhReportes and DetalleReporte have their own fields, so they do not share this client.
        /// </summary>
        public static IReportesService Reportes
        {
            get { return _reportes ?? (_reportes = new ReportesApiClient()); }
            set { _reportes = value; }
        }

        private static IRetencionLoteria2Service _retencionLoteria2;
        /// <summary>
        /// RetencionLoteria2 and RetencionLoteria3 are two contracts with two fields, so assigning
        /// one does not fill the other.
        /// </summary>
        public static IRetencionLoteria2Service RetencionLoteria2
        {
            get { return _retencionLoteria2 ?? (_retencionLoteria2 = new RetencionLoteria2ApiClient()); }
            set { _retencionLoteria2 = value; }
        }

        private static IRetencionLoteria3Service _retencionLoteria3;
        /// <summary>
        /// Built separately from RetencionLoteria2 on its own first read.
        /// </summary>
        public static IRetencionLoteria3Service RetencionLoteria3
        {
            get { return _retencionLoteria3 ?? (_retencionLoteria3 = new RetencionLoteria3ApiClient()); }
            set { _retencionLoteria3 = value; }
        }

        private static IPlanContableService _planContable;
        /// <summary>
        /// PlanContableCentros, PlanContableLista and CargaPlanContable each keep their own
        /// instance.
        /// </summary>
        public static IPlanContableService PlanContable
        {
            get { return _planContable ?? (_planContable = new PlanContableApiClient()); }
            set { _planContable = value; }
        }

        private static IPlanContableCentrosService _planContableCentros;
        /// <summary>
        /// Assigning PlanContable leaves this property as it was.
        /// </summary>
        public static IPlanContableCentrosService PlanContableCentros
        {
            get { return _planContableCentros ?? (_planContableCentros = new PlanContableCentrosApiClient()); }
            set { _planContableCentros = value; }
        }

        private static IPlanCxPService _planCxP;
        /// <summary>
        /// PlanCxPdetalle has its own field, so the two are separate.
        /// </summary>
        public static IPlanCxPService PlanCxP
        {
            get { return _planCxP ?? (_planCxP = new PlanCxPApiClient()); }
            set { _planCxP = value; }
        }

        private static IPlanCxPdetalleService _planCxPdetalle;
        /// <summary>
        /// Note the lower-case "detalle" in the name; this is a separate contract from PlanCxP.
        /// </summary>
        public static IPlanCxPdetalleService PlanCxPdetalle
        {
            get { return _planCxPdetalle ?? (_planCxPdetalle = new PlanCxPdetalleApiClient()); }
            set { _planCxPdetalle = value; }
        }

        private static IActivoService _activo;
        /// <summary>
        /// TipoActivo has its own field, so the two are independent.
        /// </summary>
        public static IActivoService Activo
        {
            get { return _activo ?? (_activo = new ActivoApiClient()); }
            set { _activo = value; }
        }

        private static ICierreContableService _cierreContable;
        /// <summary>
        /// Built on the first read and reused until it is replaced.
        /// </summary>
        public static ICierreContableService CierreContable
        {
            get { return _cierreContable ?? (_cierreContable = new CierreContableApiClient()); }
            set { _cierreContable = value; }
        }

        private static IPagoSolicitudService _pagoSolicitud;
        /// <summary>
        /// Kept apart from Pago and OrdenPago; each returns its own cached client.
        /// </summary>
        public static IPagoSolicitudService PagoSolicitud
        {
            get { return _pagoSolicitud ?? (_pagoSolicitud = new PagoSolicitudApiClient()); }
            set { _pagoSolicitud = value; }
        }

        private static IConciliacionBancariaService _conciliacionBancaria;
        /// <summary>
        /// ConciliacionBancariaLog, ConciliacionCaja and ConciliacionAsistida are separate fields.
        /// </summary>
        public static IConciliacionBancariaService ConciliacionBancaria
        {
            get { return _conciliacionBancaria ?? (_conciliacionBancaria = new ConciliacionBancariaApiClient()); }
            set { _conciliacionBancaria = value; }
        }

        private static IArticuloGuiaService _articuloGuia;
        /// <summary>
        /// Has its own cache, apart from Articulo and the Guia* properties.
        /// </summary>
        public static IArticuloGuiaService ArticuloGuia
        {
            get { return _articuloGuia ?? (_articuloGuia = new ArticuloGuiaApiClient()); }
            set { _articuloGuia = value; }
        }

        private static IConsultasService _consultas;
        /// <summary>
        /// ConsultasGenerales has its own field, so the two do not share an object.
        /// </summary>
        public static IConsultasService Consultas
        {
            get { return _consultas ?? (_consultas = new ConsultasApiClient()); }
            set { _consultas = value; }
        }

        private static IEjercicioService _ejercicio;
        /// <summary>
        /// DetalleEjercicio has its own field, so the two are built independently.
        /// </summary>
        public static IEjercicioService Ejercicio
        {
            get { return _ejercicio ?? (_ejercicio = new EjercicioApiClient()); }
            set { _ejercicio = value; }
        }

        private static IDetalleEjercicioService _detalleEjercicio;
        /// <summary>
        /// Not derived from Ejercicio; it holds its own instance.
        /// </summary>
        public static IDetalleEjercicioService DetalleEjercicio
        {
            get { return _detalleEjercicio ?? (_detalleEjercicio = new DetalleEjercicioApiClient()); }
            set { _detalleEjercicio = value; }
        }

        private static IImportadorService _importador;
        /// <summary>
        /// Built only when read, and reused until reassigned.
        /// </summary>
        public static IImportadorService Importador
        {
            get { return _importador ?? (_importador = new ImportadorApiClient()); }
            set { _importador = value; }
        }

        private static IDetalleRemisionService _detalleRemision;
        /// <summary>
        /// Remision has its own field, so the two are separate.
        /// </summary>
        public static IDetalleRemisionService DetalleRemision
        {
            get { return _detalleRemision ?? (_detalleRemision = new DetalleRemisionApiClient()); }
            set { _detalleRemision = value; }
        }

        private static IDetalleTransferenciaService _detalleTransferencia;
        /// <summary>
        /// Transferencia has its own field, so this property is not built from it.
        /// </summary>
        public static IDetalleTransferenciaService DetalleTransferencia
        {
            get { return _detalleTransferencia ?? (_detalleTransferencia = new DetalleTransferenciaApiClient()); }
            set { _detalleTransferencia = value; }
        }

        private static IDetalleFormulaService _detalleFormula;
        /// <summary>
        /// Formula has its own field, so the two are independent.
        /// </summary>
        public static IDetalleFormulaService DetalleFormula
        {
            get { return _detalleFormula ?? (_detalleFormula = new DetalleFormulaApiClient()); }
            set { _detalleFormula = value; }
        }

        private static IRemisionInfoAdicionalService _remisionInfoAdicional;
        /// <summary>
        /// Another Remision* cache, separate from Remision and RemisionVinculo.
        /// </summary>
        public static IRemisionInfoAdicionalService RemisionInfoAdicional
        {
            get { return _remisionInfoAdicional ?? (_remisionInfoAdicional = new RemisionInfoAdicionalApiClient()); }
            set { _remisionInfoAdicional = value; }
        }

        private static IRhPorcentajeMultasService _rhPorcentajeMultas;
        /// <summary>
        /// Built on its first read into _rhPorcentajeMultas.
        /// </summary>
        public static IRhPorcentajeMultasService RhPorcentajeMultas
        {
            get { return _rhPorcentajeMultas ?? (_rhPorcentajeMultas = new RhPorcentajeMultasApiClient()); }
            set { _rhPorcentajeMultas = value; }
        }

        private static IRhHorasService _rhHoras;
        /// <summary>
        /// RhHorasCabeceraAut and RhHorasPorTurno have their own fields, so they are not built from
        /// this one.
        /// </summary>
        public static IRhHorasService RhHoras
        {
            get { return _rhHoras ?? (_rhHoras = new RhHorasApiClient()); }
            set { _rhHoras = value; }
        }

        private static IRhMarcacionImportService _rhMarcacionImport;
        /// <summary>
        /// RhMarcacionOrigen has its own field, so the two are separate.
        /// </summary>
        public static IRhMarcacionImportService RhMarcacionImport
        {
            get { return _rhMarcacionImport ?? (_rhMarcacionImport = new RhMarcacionImportApiClient()); }
            set { _rhMarcacionImport = value; }
        }


        private static IRhMarcacionOrigenService _rhMarcacionOrigen;
        /// <summary>
        /// Built independently of RhMarcacionImport.
        /// </summary>
        public static IRhMarcacionOrigenService RhMarcacionOrigen
        {
            get { return _rhMarcacionOrigen ?? (_rhMarcacionOrigen = new RhMarcacionOrigenApiClient()); }
            set { _rhMarcacionOrigen = value; }
        }

        private static IRhAuxiliaresService _rhAuxiliares;
        /// <summary>
        /// Kept apart from Auxiliar and Auxiliar2.
        /// </summary>
        public static IRhAuxiliaresService RhAuxiliares
        {
            get { return _rhAuxiliares ?? (_rhAuxiliares = new RhAuxiliaresApiClient()); }
            set { _rhAuxiliares = value; }
        }

        private static IMovimientoBancoHistorialService _movimientoBancoHistorial;
        /// <summary>
        /// MovimientoBanco and MovimientoBancoAux have their own fields, so each of the three holds
        /// its own client.
        /// </summary>
        public static IMovimientoBancoHistorialService MovimientoBancoHistorial
        {
            get { return _movimientoBancoHistorial ?? (_movimientoBancoHistorial = new MovimientoBancoHistorialApiClient()); }
            set { _movimientoBancoHistorial = value; }
        }

        private static IMovimientoBancoAuxService _movimientoBancoAux;
        /// <summary>
        /// Built on first read, separately from MovimientoBanco.
        /// </summary>
        public static IMovimientoBancoAuxService MovimientoBancoAux
        {
            get { return _movimientoBancoAux ?? (_movimientoBancoAux = new MovimientoBancoAuxApiClient()); }
            set { _movimientoBancoAux = value; }
        }

        private static IRetencionpDetalleTempService _retencionpDetalleTemp;
        /// <summary>
        /// Separate from RetencionpDetalle and RetencionpTemp; each Retencionp* variant has its own
        /// field.
        /// </summary>
        public static IRetencionpDetalleTempService RetencionpDetalleTemp
        {
            get { return _retencionpDetalleTemp ?? (_retencionpDetalleTemp = new RetencionpDetalleTempApiClient()); }
            set { _retencionpDetalleTemp = value; }
        }

        private static IRetencionpTempService _retencionpTemp;
        /// <summary>
        /// Assigning this property leaves RetencionpDetalleTemp as it was.
        /// </summary>
        public static IRetencionpTempService RetencionpTemp
        {
            get { return _retencionpTemp ?? (_retencionpTemp = new RetencionpTempApiClient()); }
            set { _retencionpTemp = value; }
        }

        private static IRequisicionCalculoService _requisicionCalculo;
        /// <summary>
        /// Has its own cache, apart from Requisicion.
        /// </summary>
        public static IRequisicionCalculoService RequisicionCalculo
        {
            get { return _requisicionCalculo ?? (_requisicionCalculo = new RequisicionCalculoApiClient()); }
            set { _requisicionCalculo = value; }
        }

        private static IDetalleHojadeProduccionService _detalleHojadeProduccion;
        /// <summary>
        /// HojadeProduccion has its own field, so the two are independent.
        /// </summary>
        public static IDetalleHojadeProduccionService DetalleHojadeProduccion
        {
            get { return _detalleHojadeProduccion ?? (_detalleHojadeProduccion = new DetalleHojadeProduccionApiClient()); }
            set { _detalleHojadeProduccion = value; }
        }

        private static IDetalleFacturaEsperaService _detalleFacturaEspera;
        /// <summary>
        /// FacturaEspera has its own field, so the two are separate.
        /// </summary>
        public static IDetalleFacturaEsperaService DetalleFacturaEspera
        {
            get { return _detalleFacturaEspera ?? (_detalleFacturaEspera = new DetalleFacturaEsperaApiClient()); }
            set { _detalleFacturaEspera = value; }
        }

        private static IDetalleOrdenProduccionService _detalleOrdenProduccion;
        /// <summary>
        /// OrdenProduccion has its own field, so the two are built separately.
        /// </summary>
        public static IDetalleOrdenProduccionService DetalleOrdenProduccion
        {
            get { return _detalleOrdenProduccion ?? (_detalleOrdenProduccion = new DetalleOrdenProduccionApiClient()); }
            set { _detalleOrdenProduccion = value; }
        }

        private static IDetalleOrden2Service _detalleOrden2;
        /// <summary>
        /// DetalleOrden has its own field, so the two are separate.
        /// </summary>
        public static IDetalleOrden2Service DetalleOrden2
        {
            get { return _detalleOrden2 ?? (_detalleOrden2 = new DetalleOrden2ApiClient()); }
            set { _detalleOrden2 = value; }
        }

        private static IDetalleEntregaService _detalleEntrega;
        /// <summary>
        /// Entrega has its own field, so the two are independent.
        /// </summary>
        public static IDetalleEntregaService DetalleEntrega
        {
            get { return _detalleEntrega ?? (_detalleEntrega = new DetalleEntregaApiClient()); }
            set { _detalleEntrega = value; }
        }

        private static IDetalleRecepcionService _detalleRecepcion;
        /// <summary>
        /// Recepcion has its own field, so this property is not its source.
        /// </summary>
        public static IDetalleRecepcionService DetalleRecepcion
        {
            get { return _detalleRecepcion ?? (_detalleRecepcion = new DetalleRecepcionApiClient()); }
            set { _detalleRecepcion = value; }
        }

        private static IDetalleOrdenService _detalleOrden;
        /// <summary>
        /// DetalleOrden2 is a separate contract and field.
        /// </summary>
        public static IDetalleOrdenService DetalleOrden
        {
            get { return _detalleOrden ?? (_detalleOrden = new DetalleOrdenApiClient()); }
            set { _detalleOrden = value; }
        }

        private static IDetallePedidoService _detallePedido;
        /// <summary>
        /// Pedido has its own field, so the two are independent.
        /// </summary>
        public static IDetallePedidoService DetallePedido
        {
            get { return _detallePedido ?? (_detallePedido = new DetallePedidoApiClient()); }
            set { _detallePedido = value; }
        }

        private static IDetalleRequisicionService _detalleRequisicion;
        /// <summary>
        /// Built on its first read, apart from Requisicion.
        /// </summary>
        public static IDetalleRequisicionService DetalleRequisicion
        {
            get { return _detalleRequisicion ?? (_detalleRequisicion = new DetalleRequisicionApiClient()); }
            set { _detalleRequisicion = value; }
        }

        private static IDetalleNotadeDebitoService _detalleNotadeDebito;
        /// <summary>
        /// NotadeDebito has its own field, so the two are separate.
        /// </summary>
        public static IDetalleNotadeDebitoService DetalleNotadeDebito
        {
            get { return _detalleNotadeDebito ?? (_detalleNotadeDebito = new DetalleNotadeDebitoApiClient()); }
            set { _detalleNotadeDebito = value; }
        }

        private static IDetalleCotizacionService _detalleCotizacion;
        /// <summary>
        /// DetalleCotizacion2 is a separate contract and field.
        /// </summary>
        public static IDetalleCotizacionService DetalleCotizacion
        {
            get { return _detalleCotizacion ?? (_detalleCotizacion = new DetalleCotizacionApiClient()); }
            set { _detalleCotizacion = value; }
        }

        private static IDetalleListaService _detalleLista;
        /// <summary>
        /// Built on its own first read and reused after that.
        /// </summary>
        public static IDetalleListaService DetalleLista
        {
            get { return _detalleLista ?? (_detalleLista = new DetalleListaApiClient()); }
            set { _detalleLista = value; }
        }

        private static IRhAtrdepService _rhAtrdep;
        /// <summary>
        /// Has its own Rh field, which no other property reads or writes.
        /// </summary>
        public static IRhAtrdepService RhAtrdep
        {
            get { return _rhAtrdep ?? (_rhAtrdep = new RhAtrdepApiClient()); }
            set { _rhAtrdep = value; }
        }

        private static IRhCargasFamiliaresService _rhCargasFamiliares;
        /// <summary>
        /// Built into _rhCargasFamiliares on the first read.
        /// </summary>
        public static IRhCargasFamiliaresService RhCargasFamiliares
        {
            get { return _rhCargasFamiliares ?? (_rhCargasFamiliares = new RhCargasFamiliaresApiClient()); }
            set { _rhCargasFamiliares = value; }
        }

        private static IRhGastosPersonalesService _rhGastosPersonales;
        /// <summary>
        /// Has its own cache, apart from the other Rh* properties.
        /// </summary>
        public static IRhGastosPersonalesService RhGastosPersonales
        {
            get { return _rhGastosPersonales ?? (_rhGastosPersonales = new RhGastosPersonalesApiClient()); }
            set { _rhGastosPersonales = value; }
        }

        private static IGuiaHouseFactService _guiaHouseFact;
        /// <summary>
        /// GuiaHouse has its own field, so the two are separate.
        /// </summary>
        public static IGuiaHouseFactService GuiaHouseFact
        {
            get { return _guiaHouseFact ?? (_guiaHouseFact = new GuiaHouseFactApiClient()); }
            set { _guiaHouseFact = value; }
        }

        private static IGuiaAgenciasService _guiaAgencias;
        /// <summary>
        /// Another Guia* cache with its own field.
        /// </summary>
        public static IGuiaAgenciasService GuiaAgencias
        {
            get { return _guiaAgencias ?? (_guiaAgencias = new GuiaAgenciasApiClient()); }
            set { _guiaAgencias = value; }
        }

        private static IGalbezaService _galbeza;
        /// <summary>
        /// The field and default class are both named after Galbeza, with no link to the Galvefen
        /// properties.
        /// </summary>
        public static IGalbezaService Galbeza
        {
            get { return _galbeza ?? (_galbeza = new GalbezaApiClient()); }
            set { _galbeza = value; }
        }

        private static IRhTablaIRService _rhTablaIR;
        /// <summary>
        /// RhCalculoRetencionIR has its own field, so the two are independent.
        /// </summary>
        public static IRhTablaIRService RhTablaIR
        {
            get { return _rhTablaIR ?? (_rhTablaIR = new RhTablaIRApiClient()); }
            set { _rhTablaIR = value; }
        }

        private static IRhPagoAuxService _rhPagoAux;
        /// <summary>
        /// RhMovimientos has its own field, so this Rh cache is separate from it.
        /// </summary>
        public static IRhPagoAuxService RhPagoAux
        {
            get { return _rhPagoAux ?? (_rhPagoAux = new RhPagoAuxApiClient()); }
            set { _rhPagoAux = value; }
        }

        private static IRhMovimientosDescuentoService _rhMovimientosDescuento;
        /// <summary>
        /// RhMovimientos has its own field, so the two do not share an object.
        /// </summary>
        public static IRhMovimientosDescuentoService RhMovimientosDescuento
        {
            get { return _rhMovimientosDescuento ?? (_rhMovimientosDescuento = new RhMovimientosDescuentoApiClient()); }
            set { _rhMovimientosDescuento = value; }
        }

        private static IDetalleCompraImpService _detalleCompraImp;
        /// <summary>
        /// CompraImp has its own field, so the two are independent.
        /// </summary>
        public static IDetalleCompraImpService DetalleCompraImp
        {
            get { return _detalleCompraImp ?? (_detalleCompraImp = new DetalleCompraImpApiClient()); }
            set { _detalleCompraImp = value; }
        }

        private static IFacturaEsperaService _facturaEspera;
        /// <summary>
        /// DetalleFacturaEspera has its own field, so the two are separate.
        /// </summary>
        public static IFacturaEsperaService FacturaEspera
        {
            get { return _facturaEspera ?? (_facturaEspera = new FacturaEsperaApiClient()); }
            set { _facturaEspera = value; }
        }

        private static IIntegridadContabilizacionService _integridadContabilizacion;
        /// <summary>
        /// ContabilizacionPendiente has its own field, so the two are independent.
        /// </summary>
        public static IIntegridadContabilizacionService IntegridadContabilizacion
        {
            get { return _integridadContabilizacion ?? (_integridadContabilizacion = new IntegridadContabilizacionApiClient()); }
            set { _integridadContabilizacion = value; }
        }

        private static IContabilizacionPendienteService _contabilizacionPendiente;
        /// <summary>
        /// Built on demand into its own field.
        /// </summary>
        public static IContabilizacionPendienteService ContabilizacionPendiente
        {
            get { return _contabilizacionPendiente ?? (_contabilizacionPendiente = new ContabilizacionPendienteApiClient()); }
            set { _contabilizacionPendiente = value; }
        }

        private static IRhRolService _rhRol;
        /// <summary>
        /// RhRolQuincena, RhRolQuincenaContabilidad and RhRolGeneral each keep their own instance.
        /// </summary>
        public static IRhRolService RhRol
        {
            get { return _rhRol ?? (_rhRol = new RhRolApiClient()); }
            set { _rhRol = value; }
        }

        private static IRhRolQuincenaService _rhRolQuincena;
        /// <summary>
        /// Assigning this property leaves RhRolQuincenaContabilidad as it was.
        /// </summary>
        public static IRhRolQuincenaService RhRolQuincena
        {
            get { return _rhRolQuincena ?? (_rhRolQuincena = new RhRolQuincenaApiClient()); }
            set { _rhRolQuincena = value; }
        }

        private static IRhRolQuincenaContabilidadService _rhRolQuincenaContabilidad;
        /// <summary>
        /// Has its own cache, apart from RhRolQuincena.
        /// </summary>
        public static IRhRolQuincenaContabilidadService RhRolQuincenaContabilidad
        {
            get { return _rhRolQuincenaContabilidad ?? (_rhRolQuincenaContabilidad = new RhRolQuincenaContabilidadApiClient()); }
            set { _rhRolQuincenaContabilidad = value; }
        }

        private static IRhNominaModalidadService _rhNominaModalidad;
        /// <summary>
        /// Built on the first read and reused afterwards.
        /// </summary>
        public static IRhNominaModalidadService RhNominaModalidad
        {
            get { return _rhNominaModalidad ?? (_rhNominaModalidad = new RhNominaModalidadApiClient()); }
            set { _rhNominaModalidad = value; }
        }

        private static IRhReportesService _rhReportes;
        /// <summary>
        /// Reportes has its own field, so the two are independent.
        /// </summary>
        public static IRhReportesService RhReportes
        {
            get { return _rhReportes ?? (_rhReportes = new RhReportesApiClient()); }
            set { _rhReportes = value; }
        }

        private static IRhLicenciaMaternidadService _rhLicenciaMaternidad;
        /// <summary>
        /// Built only on demand into its own field.
        /// </summary>
        public static IRhLicenciaMaternidadService RhLicenciaMaternidad
        {
            get { return _rhLicenciaMaternidad ?? (_rhLicenciaMaternidad = new RhLicenciaMaternidadApiClient()); }
            set { _rhLicenciaMaternidad = value; }
        }

        private static IMesasService _mesas;
        public static IMesasService Mesas
        {
            // This is the only getter here that passes arguments to the default constructor, two
            // explicit nulls. What those parameters mean is up to MesasApiClient. Assigning an
            // instance through the setter avoids this constructor call entirely.
            get { return _mesas ?? (_mesas = new MesasApiClient(null, null)); }
            set { _mesas = value; }
        }

        private static IDenominacionService _denominacion;
        /// <summary>
        /// Built on the first read and reused until it is reassigned.
        /// </summary>
        public static IDenominacionService Denominacion
        {
            get { return _denominacion ?? (_denominacion = new DenominacionApiClient()); }
            set { _denominacion = value; }
        }

        private static ITipoArticuloCuentaService _tipoArticuloCuenta;
        /// <summary>
        /// TipoArticuloCuenta has its own field, apart from Articulo and Cuenta.
        /// </summary>
        public static ITipoArticuloCuentaService TipoArticuloCuenta
        {
            get { return _tipoArticuloCuenta ?? (_tipoArticuloCuenta = new TipoArticuloCuentaApiClient()); }
            set { _tipoArticuloCuenta = value; }
        }

        private static IDepositoTarjService _depositoTarj;
        /// <summary>
        /// DepositoCheq has its own field, so the two are separate.
        /// </summary>
        public static IDepositoTarjService DepositoTarj
        {
            get { return _depositoTarj ?? (_depositoTarj = new DepositoTarjApiClient()); }
            set { _depositoTarj = value; }
        }

        private static IRhDiasService _rhDias;
        /// <summary>
        /// Has its own Rh cache.
        /// </summary>
        public static IRhDiasService RhDias
        {
            get { return _rhDias ?? (_rhDias = new RhDiasApiClient()); }
            set { _rhDias = value; }
        }

        private static IRhCuentasService _rhCuentas;
        /// <summary>
        /// RhRolCuentaParam has its own field, so the two are independent.
        /// </summary>
        public static IRhCuentasService RhCuentas
        {
            get { return _rhCuentas ?? (_rhCuentas = new RhCuentasApiClient()); }
            set { _rhCuentas = value; }
        }

        private static IRhEmpleadoService _rhEmpleado;
        /// <summary>
        /// RhEmpleadoSalida, RhEmpleadoTurno and the other Rh*Empleado properties each keep their
        /// own field.
        /// </summary>
        public static IRhEmpleadoService RhEmpleado
        {
            get { return _rhEmpleado ?? (_rhEmpleado = new RhEmpleadoApiClient()); }
            set { _rhEmpleado = value; }
        }

        private static IRhMovimientosService _rhMovimientos;
        /// <summary>
        /// RhMovimientosDescuento has its own field, so the two are separate.
        /// </summary>
        public static IRhMovimientosService RhMovimientos
        {
            get { return _rhMovimientos ?? (_rhMovimientos = new RhMovimientosApiClient()); }
            set { _rhMovimientos = value; }
        }

        private static IRhRolGeneralService _rhRolGeneral;
        /// <summary>
        /// RhRol has its own field, so the two are independent.
        /// </summary>
        public static IRhRolGeneralService RhRolGeneral
        {
            get { return _rhRolGeneral ?? (_rhRolGeneral = new RhRolGeneralApiClient()); }
            set { _rhRolGeneral = value; }
        }

        private static IDetalleComprobanteService _detalleComprobante;
        /// <summary>
        /// DetalleComprobanteFiscal has its own field, so the two are separate.
        /// </summary>
        public static IDetalleComprobanteService DetalleComprobante
        {
            get { return _detalleComprobante ?? (_detalleComprobante = new DetalleComprobanteApiClient()); }
            set { _detalleComprobante = value; }
        }

        private static IDetalleDepositocheqService _detalleDepositocheq;
        /// <summary>
        /// Spelled with a lower-case c, unlike DepositoCheq, and cached separately from it.
        /// </summary>
        public static IDetalleDepositocheqService DetalleDepositocheq
        {
            get { return _detalleDepositocheq ?? (_detalleDepositocheq = new DetalleDepositocheqApiClient()); }
            set { _detalleDepositocheq = value; }
        }

        private static IDespachoService _despacho;
        /// <summary>
        /// Built on its first read.
        /// </summary>
        public static IDespachoService Despacho
        {
            get { return _despacho ?? (_despacho = new DespachoApiClient()); }
            set { _despacho = value; }
        }

        private static IComandaService _comanda;
        /// <summary>
        /// ComandaAtomico and DetalleComanda each keep their own instance.
        /// </summary>
        public static IComandaService Comanda
        {
            get { return _comanda ?? (_comanda = new ComandaApiClient()); }
            set { _comanda = value; }
        }

        private static IFormulaService _formula;
        /// <summary>
        /// DetalleFormula has its own field, so the two are independent.
        /// </summary>
        public static IFormulaService Formula
        {
            get { return _formula ?? (_formula = new FormulaApiClient()); }
            set { _formula = value; }
        }

        private static IGuiaAereaService _guiaAerea;
        /// <summary>
        /// Another of the separate Guia* caches.
        /// </summary>
        public static IGuiaAereaService GuiaAerea
        {
            get { return _guiaAerea ?? (_guiaAerea = new GuiaAereaApiClient()); }
            set { _guiaAerea = value; }
        }

        private static IArticuloRelacionadoService _articuloRelacionado;
        /// <summary>
        /// Has its own cache, apart from Articulo.
        /// </summary>
        public static IArticuloRelacionadoService ArticuloRelacionado
        {
            get { return _articuloRelacionado ?? (_articuloRelacionado = new ArticuloRelacionadoApiClient()); }
            set { _articuloRelacionado = value; }
        }

        private static IComisionService _comision;
        /// <summary>
        /// Built on demand into _comision.
        /// </summary>
        public static IComisionService Comision
        {
            get { return _comision ?? (_comision = new ComisionApiClient()); }
            set { _comision = value; }
        }

        private static IOrdenProduccionService _ordenProduccion;
        /// <summary>
        /// OrdenProduccion2 and OrdenProduccionHib have their own fields, so each of the three is
        /// built separately.
        /// </summary>
        public static IOrdenProduccionService OrdenProduccion
        {
            get { return _ordenProduccion ?? (_ordenProduccion = new OrdenProduccionApiClient()); }
            set { _ordenProduccion = value; }
        }

        private static IOrdenProduccion2Service _ordenProduccion2;
        /// <summary>
        /// Assigning OrdenProduccion leaves this property as it was.
        /// </summary>
        public static IOrdenProduccion2Service OrdenProduccion2
        {
            get { return _ordenProduccion2 ?? (_ordenProduccion2 = new OrdenProduccion2ApiClient()); }
            set { _ordenProduccion2 = value; }
        }

        private static IDiarioFueraContabilidadService _diarioFueraContabilidad;
        /// <summary>
        /// Built on its first read and reused until it is reassigned.
        /// </summary>
        public static IDiarioFueraContabilidadService DiarioFueraContabilidad
        {
            get { return _diarioFueraContabilidad ?? (_diarioFueraContabilidad = new DiarioFueraContabilidadApiClient()); }
            set { _diarioFueraContabilidad = value; }
        }

        private static ITomaService _toma;
        /// <summary>
        /// Built lazily into its own field.
        /// </summary>
        public static ITomaService Toma
        {
            get { return _toma ?? (_toma = new TomaApiClient()); }
            set { _toma = value; }
        }

        private static IRemisionService _remision;
        /// <summary>
        /// RemisionVinculo, RemisionInfoAdicional and DetalleRemision have their own fields.
        /// </summary>
        public static IRemisionService Remision
        {
            get { return _remision ?? (_remision = new RemisionApiClient()); }
            set { _remision = value; }
        }


        private static IHojadeProduccionService _hojadeProduccion;

        /// <summary>
        /// DetalleHojadeProduccion has its own field, so the two are independent.
        /// </summary>
        public static IHojadeProduccionService HojadeProduccion
        {
            get { return _hojadeProduccion ?? (_hojadeProduccion = new HojadeProduccionApiClient()); }
            set { _hojadeProduccion = value; }
        }

        private static ITransferenciaService _transferencia;
        /// <summary>
        /// DetalleTransferencia has its own field, so the two are separate.
        /// </summary>
        public static ITransferenciaService Transferencia
        {
            get { return _transferencia ?? (_transferencia = new TransferenciaApiClient()); }
            set { _transferencia = value; }
        }

        private static IRecepcionService _recepcion;
        /// <summary>
        /// DetalleRecepcion and GuiaRecepcion have their own fields.
        /// </summary>
        public static IRecepcionService Recepcion
        {
            get { return _recepcion ?? (_recepcion = new RecepcionApiClient()); }
            set { _recepcion = value; }
        }

        private static IOrdenService _orden;
        /// <summary>
        /// Orden2 and DetalleOrden have their own fields, so each is built on its own.
        /// </summary>
        public static IOrdenService Orden
        {
            get { return _orden ?? (_orden = new OrdenApiClient()); }
            set { _orden = value; }
        }

        private static IRequisicionService _requisicion;
        /// <summary>
        /// Built on its first read, apart from RequisicionCalculo.
        /// </summary>
        public static IRequisicionService Requisicion
        {
            get { return _requisicion ?? (_requisicion = new RequisicionApiClient()); }
            set { _requisicion = value; }
        }

        private static IProvisionService _provision;
        /// <summary>
        /// Built lazily into its own field.
        /// </summary>
        public static IProvisionService Provision
        {
            get { return _provision ?? (_provision = new ProvisionApiClient()); }
            set { _provision = value; }
        }

        private static ICentroTrabajoService _centroTrabajo;
        /// <summary>
        /// Built on the first read and reused afterwards.
        /// </summary>
        public static ICentroTrabajoService CentroTrabajo
        {
            get { return _centroTrabajo ?? (_centroTrabajo = new CentroTrabajoApiClient()); }
            set { _centroTrabajo = value; }
        }

        private static IConfigCuentaProduccionService _configCuentaProduccion;
        /// <summary>
        /// ConfigCuentaHibrido has its own field, so the two are separate.
        /// </summary>
        public static IConfigCuentaProduccionService ConfigCuentaProduccion
        {
            get { return _configCuentaProduccion ?? (_configCuentaProduccion = new ConfigCuentaProduccionApiClient()); }
            set { _configCuentaProduccion = value; }
        }

        private static IRecetaBomService _recetaBom;
        /// <summary>
        /// Built on demand into its own field.
        /// </summary>
        public static IRecetaBomService RecetaBom
        {
            get { return _recetaBom ?? (_recetaBom = new RecetaBomApiClient()); }
            set { _recetaBom = value; }
        }

        private static IPoolCifService _poolCif;
        /// <summary>
        /// Has its own cache; no other property shares _poolCif.
        /// </summary>
        public static IPoolCifService PoolCif
        {
            get { return _poolCif ?? (_poolCif = new PoolCifApiClient()); }
            set { _poolCif = value; }
        }

        private static IEnergiaProduccionService _energiaProduccion;
        /// <summary>
        /// Built lazily, apart from the other produccion properties.
        /// </summary>
        public static IEnergiaProduccionService EnergiaProduccion
        {
            get { return _energiaProduccion ?? (_energiaProduccion = new EnergiaProduccionApiClient()); }
            set { _energiaProduccion = value; }
        }

        private static IOrdenProduccionHibService _ordenProduccionHib;
        /// <summary>
        /// OrdenProduccion has its own field, so the Hib variant is separate.
        /// </summary>
        public static IOrdenProduccionHibService OrdenProduccionHib
        {
            get { return _ordenProduccionHib ?? (_ordenProduccionHib = new OrdenProduccionHibApiClient()); }
            set { _ordenProduccionHib = value; }
        }

        private static IReporteCosteoHibService _reporteCosteoHib;
        /// <summary>
        /// PlanProduccionHib and OrdenProduccionHib have their own fields.
        /// </summary>
        public static IReporteCosteoHibService ReporteCosteoHib
        {
            get { return _reporteCosteoHib ?? (_reporteCosteoHib = new ReporteCosteoHibApiClient()); }
            set { _reporteCosteoHib = value; }
        }

        private static IReporteCajaChicaService _reporteCajaChica;
        /// <summary>
        /// CajaChicaPanel and the other CajaChica* properties have their own fields, so this one is
        /// separate.
        /// </summary>
        public static IReporteCajaChicaService ReporteCajaChica
        {
            get { return _reporteCajaChica ?? (_reporteCajaChica = new ReporteCajaChicaApiClient()); }
            set { _reporteCajaChica = value; }
        }

        private static IReportePrecio2Service _reportePrecio2;
        /// <summary>
        /// Built on its first read into _reportePrecio2.
        /// </summary>
        public static IReportePrecio2Service ReportePrecio2
        {
            get { return _reportePrecio2 ?? (_reportePrecio2 = new ReportePrecio2ApiClient()); }
            set { _reportePrecio2 = value; }
        }

        private static IPlanProduccionHibService _planProduccionHib;
        /// <summary>
        /// Has its own cache, apart from the other Hib properties.
        /// </summary>
        public static IPlanProduccionHibService PlanProduccionHib
        {
            get { return _planProduccionHib ?? (_planProduccionHib = new PlanProduccionHibApiClient()); }
            set { _planProduccionHib = value; }
        }

        private static IConfigCuentaHibridoService _configCuentaHibrido;
        /// <summary>
        /// ConfigCuentaProduccion has its own field, so the two are independent.
        /// </summary>
        public static IConfigCuentaHibridoService ConfigCuentaHibrido
        {
            get { return _configCuentaHibrido ?? (_configCuentaHibrido = new ConfigCuentaHibridoApiClient()); }
            set { _configCuentaHibrido = value; }
        }

        private static IDetallePagoForma2Service _detallePagoForma2;
        /// <summary>
        /// DetallePagoForma has its own field, so the two are separate.
        /// </summary>
        public static IDetallePagoForma2Service DetallePagoForma2
        {
            get { return _detallePagoForma2 ?? (_detallePagoForma2 = new DetallePagoForma2ApiClient()); }
            set { _detallePagoForma2 = value; }
        }


        private static IPedidoService _pedido;
        /// <summary>
        /// DetallePedido has its own field, so the two are independent.
        /// </summary>
        public static IPedidoService Pedido
        {
            get { return _pedido ?? (_pedido = new PedidoApiClient()); }
            set { _pedido = value; }
        }


        private static ICotizacionService _cotizacion;
        /// <summary>
        /// Cotizacion2 and ArticuloCotizacion have their own fields, so this one is separate.
        /// </summary>
        public static ICotizacionService Cotizacion
        {
            get { return _cotizacion ?? (_cotizacion = new CotizacionApiClient()); }
            set { _cotizacion = value; }
        }

        private static IOrden2Service _orden2;
        /// <summary>
        /// Orden has its own field, so the two are separate.
        /// </summary>
        public static IOrden2Service Orden2
        {
            get { return _orden2 ?? (_orden2 = new Orden2ApiClient()); }
            set { _orden2 = value; }
        }

        private static IEntregaService _entrega;
        /// <summary>
        /// DetalleEntrega has its own field, so the two are independent.
        /// </summary>
        public static IEntregaService Entrega
        {
            get { return _entrega ?? (_entrega = new EntregaApiClient()); }
            set { _entrega = value; }
        }

        private static IArticuloCualidadesService _articuloCualidades;
        /// <summary>
        /// Has its own Articulo* cache.
        /// </summary>
        public static IArticuloCualidadesService ArticuloCualidades
        {
            get { return _articuloCualidades ?? (_articuloCualidades = new ArticuloCualidadesApiClient()); }
            set { _articuloCualidades = value; }
        }

        private static ICotizacion2Service _cotizacion2;
        /// <summary>
        /// Cotizacion2Atomico has its own field, so the two can hold different implementations.
        /// </summary>
        public static ICotizacion2Service Cotizacion2
        {
            get { return _cotizacion2 ?? (_cotizacion2 = new Cotizacion2ApiClient()); }
            set { _cotizacion2 = value; }
        }

        private static ICotizacion2AtomicoService _cotizacion2Atomico;
        /// <summary>
        /// Built independently of Cotizacion2, so the two are never the same object unless one
        /// instance is assigned to both properties.
        /// </summary>
        public static ICotizacion2AtomicoService Cotizacion2Atomico
        {
            get { return _cotizacion2Atomico ?? (_cotizacion2Atomico = new Cotizacion2AtomicoApiClient()); }
            set { _cotizacion2Atomico = value; }
        }

        private static IComandaAtomicoService _comandaAtomico;
        /// <summary>
        /// Comanda has its own field, so the two are separate.
        /// </summary>
        public static IComandaAtomicoService ComandaAtomico
        {
            get { return _comandaAtomico ?? (_comandaAtomico = new ComandaAtomicoApiClient()); }
            set { _comandaAtomico = value; }
        }


        private static IDescuadrePorAsientoService _descuadrePorAsiento;
        /// <summary>
        /// DescuadreContable has its own field, so the two are independent.
        /// </summary>
        public static IDescuadrePorAsientoService DescuadrePorAsiento
        {
            get { return _descuadrePorAsiento ?? (_descuadrePorAsiento = new DescuadrePorAsientoApiClient()); }
            set { _descuadrePorAsiento = value; }
        }

        private static IDescuadreContableService _descuadreContable;
        /// <summary>
        /// Built on its own first read.
        /// </summary>
        public static IDescuadreContableService DescuadreContable
        {
            get { return _descuadreContable ?? (_descuadreContable = new DescuadreContableApiClient()); }
            set { _descuadreContable = value; }
        }

        private static IConciliacionCajaService _conciliacionCaja;
        /// <summary>
        /// ConciliacionBancaria has its own field, so this one is separate.
        /// </summary>
        public static IConciliacionCajaService ConciliacionCaja
        {
            get { return _conciliacionCaja ?? (_conciliacionCaja = new ConciliacionCajaApiClient()); }
            set { _conciliacionCaja = value; }
        }

        private static IDetalleCotizacion2Service _detalleCotizacion2;
        /// <summary>
        /// DetalleCotizacion has its own field, so the two are independent.
        /// </summary>
        public static IDetalleCotizacion2Service DetalleCotizacion2
        {
            get { return _detalleCotizacion2 ?? (_detalleCotizacion2 = new DetalleCotizacion2ApiClient()); }
            set { _detalleCotizacion2 = value; }
        }

        private static IDetalleDevolucionFacturaService _detalleDevolucionFactura;
        /// <summary>
        /// DevolucionFactura has its own field, so the two are separate.
        /// </summary>
        public static IDetalleDevolucionFacturaService DetalleDevolucionFactura
        {
            get { return _detalleDevolucionFactura ?? (_detalleDevolucionFactura = new DetalleDevolucionFacturaApiClient()); }
            set { _detalleDevolucionFactura = value; }
        }

        private static IDetalleCobroDocumccService _detalleCobroDocumcc;
        /// <summary>
        /// Documcc and DetalleDocumcc have their own fields, so neither shares this client.
        /// </summary>
        public static IDetalleCobroDocumccService DetalleCobroDocumcc
        {
            get { return _detalleCobroDocumcc ?? (_detalleCobroDocumcc = new DetalleCobroDocumccApiClient()); }
            set { _detalleCobroDocumcc = value; }
        }

        private static IDetalleCobroFormaService _detalleCobroForma;
        /// <summary>
        /// Built lazily into its own field.
        /// </summary>
        public static IDetalleCobroFormaService DetalleCobroForma
        {
            get { return _detalleCobroForma ?? (_detalleCobroForma = new DetalleCobroFormaApiClient()); }
            set { _detalleCobroForma = value; }
        }

        private static IDetalleCompraService _detalleCompra;
        /// <summary>
        /// DetalleCompra2 has its own field, so the two are independent.
        /// </summary>
        public static IDetalleCompraService DetalleCompra
        {
            get { return _detalleCompra ?? (_detalleCompra = new DetalleCompraApiClient()); }
            set { _detalleCompra = value; }
        }

        private static IDetalleDocumccService _detalleDocumcc;
        /// <summary>
        /// DetalleDocumcp has its own field, so the two are separate.
        /// </summary>
        public static IDetalleDocumccService DetalleDocumcc
        {
            get { return _detalleDocumcc ?? (_detalleDocumcc = new DetalleDocumccApiClient()); }
            set { _detalleDocumcc = value; }
        }

        private static IDetalleDocumcpService _detalleDocumcp;
        /// <summary>
        /// Built on demand into _detalleDocumcp.
        /// </summary>
        public static IDetalleDocumcpService DetalleDocumcp
        {
            get { return _detalleDocumcp ?? (_detalleDocumcp = new DetalleDocumcpApiClient()); }
            set { _detalleDocumcp = value; }
        }

        private static IRetencioncDetalleService _retencioncDetalle;
        /// <summary>
        /// RetencionpDetalle has its own field, so the two are separate.
        /// </summary>
        public static IRetencioncDetalleService RetencioncDetalle
        {
            get { return _retencioncDetalle ?? (_retencioncDetalle = new RetencioncDetalleApiClient()); }
            set { _retencioncDetalle = value; }
        }

        private static IDevolucionCompraService _devolucionCompra;
        /// <summary>
        /// DevolucionFactura has its own field, so the two are independent.
        /// </summary>
        public static IDevolucionCompraService DevolucionCompra
        {
            get { return _devolucionCompra ?? (_devolucionCompra = new DevolucionCompraApiClient()); }
            set { _devolucionCompra = value; }
        }

        private static IDetalleNotadeCreditoService _detalleNotadeCredito;
        /// <summary>
        /// DetalleNotadeDebito has its own field, so the two are separate.
        /// </summary>
        public static IDetalleNotadeCreditoService DetalleNotadeCredito
        {
            get { return _detalleNotadeCredito ?? (_detalleNotadeCredito = new DetalleNotadeCreditoApiClient()); }
            set { _detalleNotadeCredito = value; }
        }

        private static INotadeDebitoService _notadeDebito;
        /// <summary>
        /// Built on its first read.
        /// </summary>
        public static INotadeDebitoService NotadeDebito
        {
            get { return _notadeDebito ?? (_notadeDebito = new NotadeDebitoApiClient()); }
            set { _notadeDebito = value; }
        }

        private static IDetalleComandaService _detalleComanda;
        /// <summary>
        /// Comanda has its own field, so this one is separate.
        /// </summary>
        public static IDetalleComandaService DetalleComanda
        {
            get { return _detalleComanda ?? (_detalleComanda = new DetalleComandaApiClient()); }
            set { _detalleComanda = value; }
        }

        private static IDetallePagoDocumcp2Service _detallePagoDocumcp2;
        /// <summary>
        /// DetallePagoDocumcp has its own field, so the two are independent.
        /// </summary>
        public static IDetallePagoDocumcp2Service DetallePagoDocumcp2
        {
            get { return _detallePagoDocumcp2 ?? (_detallePagoDocumcp2 = new DetallePagoDocumcp2ApiClient()); }
            set { _detallePagoDocumcp2 = value; }
        }

        private static IDetalleCompra2Service _detalleCompra2;
        /// <summary>
        /// Built independently of DetalleCompra.
        /// </summary>
        public static IDetalleCompra2Service DetalleCompra2
        {
            get { return _detalleCompra2 ?? (_detalleCompra2 = new DetalleCompra2ApiClient()); }
            set { _detalleCompra2 = value; }
        }

        private static IPago2Service _pago2;
        /// <summary>
        /// Pago has its own field, so the two are separate.
        /// </summary>
        public static IPago2Service Pago2
        {
            get { return _pago2 ?? (_pago2 = new Pago2ApiClient()); }
            set { _pago2 = value; }
        }

        private static IFeConfService _feConf;
        /// <summary>
        /// Built on its first read; FeEmisor and FeFacturador have their own fields.
        /// </summary>
        public static IFeConfService FeConf
        {
            get { return _feConf ?? (_feConf = new FeConfApiClient()); }
            set { _feConf = value; }
        }

        private static IFeService _fe;
        /// <summary>
        /// Built lazily into _fe, with no link to the other Fe* properties.
        /// </summary>
        public static IFeService Fe
        {
            get { return _fe ?? (_fe = new FeApiClient()); }
            set { _fe = value; }
        }

        private static ICompra2Service _compra2;
        /// <summary>
        /// Compra has its own field, so the two are independent.
        /// </summary>
        public static ICompra2Service Compra2
        {
            get { return _compra2 ?? (_compra2 = new Compra2ApiClient()); }
            set { _compra2 = value; }
        }

        private static IFeFacturadorService _feFacturador;
        /// <summary>
        /// Built on demand into its own field.
        /// </summary>
        public static IFeFacturadorService FeFacturador
        {
            get { return _feFacturador ?? (_feFacturador = new FeFacturadorApiClient()); }
            set { _feFacturador = value; }
        }


        private static IComprobantePublicoService _comprobantePublico;
        /// <summary>
        /// Comprobante has its own field, so the two are separate.
        /// </summary>
        public static IComprobantePublicoService ComprobantePublico
        {
            get { return _comprobantePublico ?? (_comprobantePublico = new ComprobantePublicoApiClient()); }
            set { _comprobantePublico = value; }
        }

        private static IDocumcp2Service _documcp2;
        /// <summary>
        /// Documcp has its own field, so this one is not a second name for it.
        /// </summary>
        public static IDocumcp2Service Documcp2
        {
            get { return _documcp2 ?? (_documcp2 = new Documcp2ApiClient()); }
            set { _documcp2 = value; }
        }

        private static IProveedorService _proveedor;
        /// <summary>
        /// ProveedorAux and ProveedorCuentaCategoria have their own fields.
        /// </summary>
        public static IProveedorService Proveedor
        {
            get { return _proveedor ?? (_proveedor = new ProveedorApiClient()); }
            set { _proveedor = value; }
        }

        private static IPlanContableListaService _planContableLista;
        /// <summary>
        /// PlanContable has its own field, so the two are separate.
        /// </summary>
        public static IPlanContableListaService PlanContableLista
        {
            get { return _planContableLista ?? (_planContableLista = new PlanContableListaApiClient()); }
            set { _planContableLista = value; }
        }

        private static IDetallePagoFormaService _detallePagoForma;
        /// <summary>
        /// Built independently of FormaPago and DetallePagoForma2.
        /// </summary>
        public static IDetallePagoFormaService DetallePagoForma
        {
            get { return _detallePagoForma ?? (_detallePagoForma = new DetallePagoFormaApiClient()); }
            set { _detallePagoForma = value; }
        }

        private static IDetallePagoDocumcpService _detallePagoDocumcp;
        /// <summary>
        /// Built independently of DetallePagoDocumcp2.
        /// </summary>
        public static IDetallePagoDocumcpService DetallePagoDocumcp
        {
            get { return _detallePagoDocumcp ?? (_detallePagoDocumcp = new DetallePagoDocumcpApiClient()); }
            set { _detallePagoDocumcp = value; }
        }

        private static IRetencionpDetalleService _retencionpDetalle;
        /// <summary>
        /// Built independently of RetencionpDetalleTemp.
        /// </summary>
        public static IRetencionpDetalleService RetencionpDetalle
        {
            get { return _retencionpDetalle ?? (_retencionpDetalle = new RetencionpDetalleApiClient()); }
            set { _retencionpDetalle = value; }
        }


        private static IAuxiliar2Service _auxiliar2;
        /// <summary>
        /// Auxiliar has its own field, so the two are independent.
        /// </summary>
        public static IAuxiliar2Service Auxiliar2
        {
            get { return _auxiliar2 ?? (_auxiliar2 = new Auxiliar2ApiClient()); }
            set { _auxiliar2 = value; }
        }

        private static IDetalleArqueoService _detalleArqueo;
        /// <summary>
        /// Arqueo has its own field, so the two are separate.
        /// </summary>
        public static IDetalleArqueoService DetalleArqueo
        {
            get { return _detalleArqueo ?? (_detalleArqueo = new DetalleArqueoApiClient()); }
            set { _detalleArqueo = value; }
        }

        private static IArqueoService _arqueo;
        /// <summary>
        /// Built on its first read.
        /// </summary>
        public static IArqueoService Arqueo
        {
            get { return _arqueo ?? (_arqueo = new ArqueoApiClient()); }
            set { _arqueo = value; }
        }

        private static IArticulo2Service _articulo2;
        /// <summary>
        /// Articulo has its own field, so the two are independent.
        /// </summary>
        public static IArticulo2Service Articulo2
        {
            get { return _articulo2 ?? (_articulo2 = new Articulo2ApiClient()); }
            set { _articulo2 = value; }
        }

        private static IDetalleComprobanteFiscalService _detalleComprobanteFiscal;
        /// <summary>
        /// DetalleComprobante has its own field, so the two are separate.
        /// </summary>
        public static IDetalleComprobanteFiscalService DetalleComprobanteFiscal
        {
            get { return _detalleComprobanteFiscal ?? (_detalleComprobanteFiscal = new DetalleComprobanteFiscalApiClient()); }
            set { _detalleComprobanteFiscal = value; }
        }

        private static IMovimientoCajaService _movimientoCaja;
        /// <summary>
        /// TipoMovimientoCaja has its own field, so the two are independent.
        /// </summary>
        public static IMovimientoCajaService MovimientoCaja
        {
            get { return _movimientoCaja ?? (_movimientoCaja = new MovimientoCajaApiClient()); }
            set { _movimientoCaja = value; }
        }

        private static IMovimientoBancoService _movimientoBanco;
        /// <summary>
        /// MovimientoBancoAux and MovimientoBancoHistorial have their own fields.
        /// </summary>
        public static IMovimientoBancoService MovimientoBanco
        {
            get { return _movimientoBanco ?? (_movimientoBanco = new MovimientoBancoApiClient()); }
            set { _movimientoBanco = value; }
        }


        private static IRhCalculoDecimoCuartoService _rhCalculoDecimoCuarto;
        /// <summary>
        /// The RhCalculo* properties that follow are eight separate caches, each with its own
        /// contract and default client.
        /// </summary>
        public static IRhCalculoDecimoCuartoService RhCalculoDecimoCuarto
        {
            get { return _rhCalculoDecimoCuarto ?? (_rhCalculoDecimoCuarto = new RhCalculoDecimoCuartoApiClient()); }
            set { _rhCalculoDecimoCuarto = value; }
        }

        private static IRhCalculoDecimoTerceroService _rhCalculoDecimoTercero;
        /// <summary>
        /// Built independently of RhCalculoDecimoCuarto.
        /// </summary>
        public static IRhCalculoDecimoTerceroService RhCalculoDecimoTercero
        {
            get { return _rhCalculoDecimoTercero ?? (_rhCalculoDecimoTercero = new RhCalculoDecimoTerceroApiClient()); }
            set { _rhCalculoDecimoTercero = value; }
        }

        private static IRhCalculoFiniquitoService _rhCalculoFiniquito;
        /// <summary>
        /// Built on its first read into its own field.
        /// </summary>
        public static IRhCalculoFiniquitoService RhCalculoFiniquito
        {
            get { return _rhCalculoFiniquito ?? (_rhCalculoFiniquito = new RhCalculoFiniquitoApiClient()); }
            set { _rhCalculoFiniquito = value; }
        }

        private static IRhCalculoFondoReservaService _rhCalculoFondoReserva;
        /// <summary>
        /// Has its own cache, apart from the other RhCalculo* properties.
        /// </summary>
        public static IRhCalculoFondoReservaService RhCalculoFondoReserva
        {
            get { return _rhCalculoFondoReserva ?? (_rhCalculoFondoReserva = new RhCalculoFondoReservaApiClient()); }
            set { _rhCalculoFondoReserva = value; }
        }

        private static IRhCalculoRetencionIRService _rhCalculoRetencionIR;
        /// <summary>
        /// RhTablaIR has its own field, so the two are independent.
        /// </summary>
        public static IRhCalculoRetencionIRService RhCalculoRetencionIR
        {
            get { return _rhCalculoRetencionIR ?? (_rhCalculoRetencionIR = new RhCalculoRetencionIRApiClient()); }
            set { _rhCalculoRetencionIR = value; }
        }

        private static IRhCalculoSalarioDignoService _rhCalculoSalarioDigno;
        /// <summary>
        /// Built lazily into _rhCalculoSalarioDigno.
        /// </summary>
        public static IRhCalculoSalarioDignoService RhCalculoSalarioDigno
        {
            get { return _rhCalculoSalarioDigno ?? (_rhCalculoSalarioDigno = new RhCalculoSalarioDignoApiClient()); }
            set { _rhCalculoSalarioDigno = value; }
        }

        private static IRhCalculoUtilidadesService _rhCalculoUtilidades;
        /// <summary>
        /// Built on demand and reused until it is reassigned.
        /// </summary>
        public static IRhCalculoUtilidadesService RhCalculoUtilidades
        {
            get { return _rhCalculoUtilidades ?? (_rhCalculoUtilidades = new RhCalculoUtilidadesApiClient()); }
            set { _rhCalculoUtilidades = value; }
        }

        private static IRhCalculoVacacionesService _rhCalculoVacaciones;
        /// <summary>
        /// RhVacacion has its own field, so the two are separate.
        /// </summary>
        public static IRhCalculoVacacionesService RhCalculoVacaciones
        {
            get { return _rhCalculoVacaciones ?? (_rhCalculoVacaciones = new RhCalculoVacacionesApiClient()); }
            set { _rhCalculoVacaciones = value; }
        }

        private static IArticuloProv3Service _articuloProv3;
        /// <summary>
        /// ArticuloProv4 has its own field, so the two are independent.
        /// </summary>
        public static IArticuloProv3Service ArticuloProv3
        {
            get { return _articuloProv3 ?? (_articuloProv3 = new ArticuloProv3ApiClient()); }
            set { _articuloProv3 = value; }
        }

        private static IDetalleFacturaService _detalleFactura;
        /// <summary>
        /// DetalleFacturaEspera has its own field, so the two are separate.
        /// </summary>
        public static IDetalleFacturaService DetalleFactura
        {
            get { return _detalleFactura ?? (_detalleFactura = new DetalleFacturaApiClient()); }
            set { _detalleFactura = value; }
        }

        private static ICompraService _compra;
        /// <summary>
        /// Compra2, CompraSerie, CompraImp, CompraPrecios and CompraRetencionPosterior have their
        /// own fields.
        /// </summary>
        public static ICompraService Compra
        {
            get { return _compra ?? (_compra = new CompraApiClient()); }
            set { _compra = value; }
        }

        private static ICompraPreciosService _compraPrecios;
        /// <summary>
        /// Built independently of Compra.
        /// </summary>
        public static ICompraPreciosService CompraPrecios
        {
            get { return _compraPrecios ?? (_compraPrecios = new CompraPreciosApiClient()); }
            set { _compraPrecios = value; }
        }

        private static ICompraRetencionPosteriorService _compraRetencionPosterior;
        /// <summary>
        /// Built on its first read into its own field.
        /// </summary>
        public static ICompraRetencionPosteriorService CompraRetencionPosterior
        {
            get { return _compraRetencionPosterior ?? (_compraRetencionPosterior = new CompraRetencionPosteriorApiClient()); }
            set { _compraRetencionPosterior = value; }
        }

        private static IDevolucionFacturaService _devolucionFactura;
        /// <summary>
        /// DetalleDevolucionFactura has its own field, so the two are separate.
        /// </summary>
        public static IDevolucionFacturaService DevolucionFactura
        {
            get { return _devolucionFactura ?? (_devolucionFactura = new DevolucionFacturaApiClient()); }
            set { _devolucionFactura = value; }
        }




        private static IActividadesService _actividades;
        /// <summary>
        /// Built lazily into _actividades.
        /// </summary>
        public static IActividadesService Actividades
        {
            get { return _actividades ?? (_actividades = new ActividadesApiClient()); }
            set { _actividades = value; }
        }

        private static IOrdenPagoService _ordenPago;
        /// <summary>
        /// OrdenPagoCajaChica has its own field, so the two are separate.
        /// </summary>
        public static IOrdenPagoService OrdenPago
        {
            get { return _ordenPago ?? (_ordenPago = new OrdenPagoApiClient()); }
            set { _ordenPago = value; }
        }

        private static IExtractoBancoPlantillaService _extractoBancoPlantilla;
        /// <summary>
        /// ExtractoBancarioLote has its own field, so the two are independent.
        /// </summary>
        public static IExtractoBancoPlantillaService ExtractoBancoPlantilla
        {
            get { return _extractoBancoPlantilla ?? (_extractoBancoPlantilla = new ExtractoBancoPlantillaApiClient()); }
            set { _extractoBancoPlantilla = value; }
        }

        private static IExtractoBancarioLoteService _extractoBancarioLote;
        /// <summary>
        /// Built independently of ExtractoBancoPlantilla.
        /// </summary>
        public static IExtractoBancarioLoteService ExtractoBancarioLote
        {
            get { return _extractoBancarioLote ?? (_extractoBancarioLote = new ExtractoBancarioLoteApiClient()); }
            set { _extractoBancarioLote = value; }
        }


        private static IConciliacionAsistidaService _conciliacionAsistida;
        /// <summary>
        /// ConciliacionBancaria has its own field, so this one is separate.
        /// </summary>
        public static IConciliacionAsistidaService ConciliacionAsistida
        {
            get { return _conciliacionAsistida ?? (_conciliacionAsistida = new ConciliacionAsistidaApiClient()); }
            set { _conciliacionAsistida = value; }
        }

        /// <summary>
        /// Typed as the concrete CompraXmlApiClient rather than an interface. The setter therefore
        /// accepts only that class or a subclass of it.
        /// </summary>
        private static CompraXmlApiClient _compraXml;
        public static CompraXmlApiClient CompraXml
        {
            get { return _compraXml ?? (_compraXml = new CompraXmlApiClient()); }
            set { _compraXml = value; }
        }

        private static IValidadorContableService _validadorContable;
        /// <summary>
        /// Built on its first read into its own field.
        /// </summary>
        public static IValidadorContableService ValidadorContable
        {
            get { return _validadorContable ?? (_validadorContable = new ValidadorContableApiClient()); }
            set { _validadorContable = value; }
        }

        /// <summary>
        /// Typed as the concrete VentaXmlApiClient, so any replacement must be that class or derive
        /// from it.
        /// </summary>
        private static VentaXmlApiClient _ventaXml;
        public static VentaXmlApiClient VentaXml
        {
            get { return _ventaXml ?? (_ventaXml = new VentaXmlApiClient()); }
            set { _ventaXml = value; }
        }

        /// <summary>
        /// The contract is written with its full Entidades.Contracts.CajaChicaCircuitos name, while
        /// the default class is named without a namespace. That class must therefore be found in
        /// this namespace or one of the using directives.
        /// </summary>
        private static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaOrdenAutorizacionService _cajaChicaOrdenAutorizacion;
        /// <summary>
        /// Has its own cache, apart from CajaChicaReposicion, CajaChicaCierreConsulta and
        /// CajaChicaPanel.
        /// </summary>
        public static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaOrdenAutorizacionService CajaChicaOrdenAutorizacion
        {
            get { return _cajaChicaOrdenAutorizacion ?? (_cajaChicaOrdenAutorizacion = new CajaChicaOrdenAutorizacionApiClient()); }
            set { _cajaChicaOrdenAutorizacion = value; }
        }

        private static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaReposicionService _cajaChicaReposicion;
        /// <summary>
        /// Built independently of CajaChicaOrdenAutorizacion, with its contract taken from the same
        /// namespace.
        /// </summary>
        public static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaReposicionService CajaChicaReposicion
        {
            get { return _cajaChicaReposicion ?? (_cajaChicaReposicion = new CajaChicaReposicionApiClient()); }
            set { _cajaChicaReposicion = value; }
        }

        private static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaCierreConsultaService _cajaChicaCierreConsulta;
        /// <summary>
        /// Built on its first read into its own field.
        /// </summary>
        public static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaCierreConsultaService CajaChicaCierreConsulta
        {
            get { return _cajaChicaCierreConsulta ?? (_cajaChicaCierreConsulta = new CajaChicaCierreConsultaApiClient()); }
            set { _cajaChicaCierreConsulta = value; }
        }

        private static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaPanelService _cajaChicaPanel;
        /// <summary>
        /// ReporteCajaChica has its own field, so the two are separate.
        /// </summary>
        public static Entidades.Contracts.CajaChicaCircuitos.ICajaChicaPanelService CajaChicaPanel
        {
            get { return _cajaChicaPanel ?? (_cajaChicaPanel = new CajaChicaPanelApiClient()); }
            set { _cajaChicaPanel = value; }
        }

        private static Entidades.Contracts.CajaChicaCircuitos.A.IOrdenPagoCajaChicaService _ordenPagoCajaChica;
        /// <summary>
        /// Both the contract and the default OrdenPagoCajaChicaApiClient are written with their
        /// full namespaces, ending in CajaChicaCircuitos.A. OrdenPago has its own field.
        /// </summary>
        public static Entidades.Contracts.CajaChicaCircuitos.A.IOrdenPagoCajaChicaService OrdenPagoCajaChica
        {
            get { return _ordenPagoCajaChica ?? (_ordenPagoCajaChica = new Entidades.Client.CajaChicaCircuitos.A.OrdenPagoCajaChicaApiClient()); }
            set { _ordenPagoCajaChica = value; }
        }

        /// <summary>
        /// Typed as the concrete ReembolsoPagoCajaApiClient from
        /// Entidades.Client.CajaChicaCircuitos.C, so the setter accepts only that class or a
        /// subclass of it.
        /// </summary>
        private static Entidades.Client.CajaChicaCircuitos.C.ReembolsoPagoCajaApiClient _reembolsoPagoCaja;
        public static Entidades.Client.CajaChicaCircuitos.C.ReembolsoPagoCajaApiClient ReembolsoPagoCaja
        {
            get { return _reembolsoPagoCaja ?? (_reembolsoPagoCaja = new Entidades.Client.CajaChicaCircuitos.C.ReembolsoPagoCajaApiClient()); }
            set { _reembolsoPagoCaja = value; }
        }

        private static Entidades.Contracts.CajaChicaCircuitos.D.ICajaChicaConfiguracionService _cajaChicaConfiguracion;
        /// <summary>
        /// The contract comes from Entidades.Contracts.CajaChicaCircuitos.D and the default class
        /// from the matching Entidades.Client namespace.
        /// </summary>
        public static Entidades.Contracts.CajaChicaCircuitos.D.ICajaChicaConfiguracionService CajaChicaConfiguracion
        {
            get { return _cajaChicaConfiguracion ?? (_cajaChicaConfiguracion = new Entidades.Client.CajaChicaCircuitos.D.CajaChicaConfiguracionApiClient()); }
            set { _cajaChicaConfiguracion = value; }
        }

        /// <summary>
        /// Unlike the other CajaChica contracts, this interface is written with an Entidades.Client
        /// namespace, as is its default implementation.
        /// </summary>
        private static Entidades.Client.CajaChicaCircuitos.B.ICajaChicaOperacionBService _cajaChicaOperacionB;
        public static Entidades.Client.CajaChicaCircuitos.B.ICajaChicaOperacionBService CajaChicaOperacionB
        {
            get { return _cajaChicaOperacionB ?? (_cajaChicaOperacionB = new Entidades.Client.CajaChicaCircuitos.B.CajaChicaOperacionBApiClient()); }
            set { _cajaChicaOperacionB = value; }
        }

        /// <summary>
        /// The contract name ends in Client rather than Service. Cobro has its own field, so the
        /// two are independent.
        /// </summary>
        private static ICobroExternoClient _cobroExterno;
        public static ICobroExternoClient CobroExterno
        {
            get { return _cobroExterno ?? (_cobroExterno = new CobroExternoApiClient()); }
            set { _cobroExterno = value; }
        }

        private static IPadronService _padron;
        /// <summary>
        /// Built on its first read into _padron.
        /// </summary>
        public static IPadronService Padron
        {
            get { return _padron ?? (_padron = new PadronApiClient()); }
            set { _padron = value; }
        }

        /// <summary>
        /// Writes baseUrl into HttpFactory.BaseUrl and returns. It does not build, replace or clear
        /// any client cached in the fields above, so clients built earlier stay as they are.
        /// </summary>
        public static void Configurar(string baseUrl)
        {
            // baseUrl is not checked here; any string that arrives, including null, is stored as
            // given.
            HttpFactory.BaseUrl = baseUrl;
        }
    }
}
