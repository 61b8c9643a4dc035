/*
 * Holds one record keyed by codRetencion and codempresa and sends every read and write to a single
 * static IRetencionpService, so the class is a thin layer over that service. Loading goes through
 * the constructors or the CreateAsync, ObtenerAsync and ObtenerPorDocumentoAsync factories. Each
 * of these calls a Top1By lookup and then either copies the returned dto with CopyFrom or clears
 * the fields with ResetToDefaults. Writes build input dtos from the current field values or take
 * explicit arguments. List queries return a RetencionpTablaDto, which TablaToDt turns into a
 * DataTable, decoding JsonElement cells through Unwrap. Most operations exist as a blocking
 * version built on GetAwaiter().GetResult() plus one or two Task-returning versions.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Instances keep no link to the service beyond the static Api, so two instances loaded with
    /// the same keys are independent copies of the fields.
    /// </summary>
    public class Retencionp
    {
        private static IRetencionpService? _api;
        /// <summary>
        /// Shared by every instance and every static factory. The first read creates a
        /// RetencionpApiClient through ??=. Assigning a different IRetencionpService before that
        /// first read, or at any later time, redirects all later calls from all instances.
        /// </summary>
        public static IRetencionpService Api
        {
            get => _api ??= new RetencionpApiClient();
            set => _api = value;
        }
        
        public int codRetencion { get; set; }
        /// <summary>
        /// String fields start as "" rather than null. The ?? "" guards in the dto builders
        /// therefore only matter when a caller assigns null after construction.
        /// </summary>
        public string nroretencion { get; set; } = "";
        public string codproveedor { get; set; } = "";
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public double total { get; set; }
        public string status { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string claveacc { get; set; } = "";
        public int provision { get; set; }


        /// <summary>
        /// Leaves every field at its initializer: strings "", numbers 0, and fecha at
        /// default(DateTime). This differs from ResetToDefaults, which sets fecha to a fixed
        /// sentinel date.
        /// </summary>
        public Retencionp() { }


        /// <summary>
        /// Blocking load by key. It waits on the service call on the calling thread, and any
        /// exception from the service surfaces here directly rather than wrapped in an
        /// AggregateException.
        /// </summary>
        public Retencionp(int codRetencion, int codempresa)
        {
            // A non-positive key returns before any service call, so the object keeps the
            // parameterless defaults, including fecha = default(DateTime). A key that is valid but
            // has no match goes through ResetToDefaults instead. Both outcomes leave codRetencion
            // at 0.
            if (codRetencion <= 0 || codempresa <= 0) return;
            var dto = Api.Top1ByCodRetencion(codRetencion, codempresa).GetAwaiter().GetResult();
            // Top1Found separates a real hit from an empty dto, so a non-null dto alone does not
            // count as a match.
            if (dto is not null && dto.Top1Found)
            {
                CopyFrom(dto);
            }
            else
            {
                ResetToDefaults();
            }
        }


        /// <summary>
        /// Same flow as the key constructor, but the lookup is by purchase document number through
        /// Top1ByNrodocCompra. A null, empty or whitespace-only number skips the call.
        /// </summary>
        public Retencionp(string nrodoccompra, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(nrodoccompra) || codempresa <= 0) return;
            var dto = Api.Top1ByNrodocCompra(nrodoccompra, codempresa).GetAwaiter().GetResult();
            if (dto is not null && dto.Top1Found)
            {
                CopyFrom(dto);
            }
            else
            {
                ResetToDefaults();
            }
        }


        /// <summary>
        /// Async twin of the key constructor body. It is private so that callers reach it only
        /// through CreateAsync, which supplies a fresh instance.
        /// </summary>
        private async Task InitializeFromApiAsync(int codRetencion, int codempresa)
        {
            if (codRetencion <= 0 || codempresa <= 0) return;
            var dto = await Api.Top1ByCodRetencion(codRetencion, codempresa).ConfigureAwait(false);
            if (dto is not null && dto.Top1Found)
            {
                CopyFrom(dto);
            }
            else
            {
                ResetToDefaults();
            }
        }

        /// <summary>
        /// Async replacement for the key constructor. Constructors cannot await, so this factory
        /// builds an empty instance and then fills it. The result has the same fields the blocking
        /// constructor would give for the same input.
        /// </summary>
        public static async Task<Retencionp> CreateAsync(int codRetencion, int codempresa)
        {
            Retencionp instance = new Retencionp();
            await instance.InitializeFromApiAsync(codRetencion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Async twin of the document-number constructor body, used by CreateAsync(string, int).
        /// </summary>
        private async Task InitializeFromApiAsync(string nrodoccompra, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(nrodoccompra) || codempresa <= 0) return;
            var dto = await Api.Top1ByNrodocCompra(nrodoccompra ?? "", codempresa).ConfigureAwait(false);
            if (dto is not null && dto.Top1Found)
            {
                CopyFrom(dto);
            }
            else
            {
                ResetToDefaults();
            }
        }

        /// <summary>
        /// Async replacement for the document-number constructor, with the same early-return and
        /// not-found behaviour.
        /// </summary>
        public static async Task<Retencionp> CreateAsync(string nrodoccompra, int codempresa)
        {
            Retencionp instance = new Retencionp();
            await instance.InitializeFromApiAsync(nrodoccompra, codempresa).ConfigureAwait(false);
            return instance;
        }


        /// <summary>
        /// Behaves the same as CreateAsync(int, int) but inlines the lookup instead of going
        /// through InitializeFromApiAsync. The returned object is never null. Callers detect "not
        /// found" by codRetencion staying 0.
        /// </summary>
        public static async Task<Retencionp> ObtenerAsync(int codRetencion, int codempresa)
        {
            Retencionp resultado = new Retencionp();

            if (codRetencion <= 0 || codempresa <= 0) 
                return resultado;

            var dto = await Api.Top1ByCodRetencion(codRetencion, codempresa).ConfigureAwait(false);
            if (dto is not null && dto.Top1Found)
            {
                resultado.CopyFrom(dto);
                return resultado;
            }
            resultado.ResetToDefaults();
            return resultado;
        }

        /// <summary>
        /// Document-number counterpart of ObtenerAsync, with the same never-null result and the
        /// same distinction between a skipped lookup and a lookup with no match.
        /// </summary>
        public static async Task<Retencionp> ObtenerPorDocumentoAsync(string nrodoccompra, int codempresa)
        {            
            Retencionp resultado = new Retencionp();

            if (string.IsNullOrWhiteSpace(nrodoccompra) || codempresa <= 0) 
                return resultado;

            var dto = await Api.Top1ByNrodocCompra(nrodoccompra, codempresa).ConfigureAwait(false);
            if (dto is not null && dto.Top1Found)
            {
                resultado.CopyFrom(dto);
                return resultado;
            }
            resultado.ResetToDefaults();
            return resultado;
        }


        /// <summary>
        /// Clears every field after a lookup that found nothing, so values from an earlier load
        /// cannot leak into an object that reports no match.
        /// </summary>
        private void ResetToDefaults()
        {

            codRetencion = 0;
            nroretencion = "";
            codproveedor = "";
            // Uses a fixed sentinel date parsed from text through Convert.ToDateTime. The text is
            // read with the current culture's date format, not with a fixed format.
            fecha = Convert.ToDateTime("01/01/1901");
            descripcion = "";
            tipodocaso = "";
            numerodocaso = 0;
            codpago = 0;
            codempresa = 0;
            total = 0;
            status = "";
            nroautorizacion = "";
            codcorrelativo = "";
            nrodoc = "";
            claveacc = "";
            provision = 0;
        }

        /// <summary>
        /// Copies the dto field by field and turns null strings into "", so the non-null default of
        /// the string properties still holds after a load. Value-type fields are copied as they
        /// are.
        /// </summary>
        private void CopyFrom(RetencionpDto d)
        {

            codRetencion = d.codRetencion;
            nroretencion = d.nroretencion ?? "";
            codproveedor = d.codproveedor ?? "";
            fecha = d.fecha;
            descripcion = d.descripcion ?? "";
            tipodocaso = d.tipodocaso ?? "";
            numerodocaso = d.numerodocaso;
            codpago = d.codpago;
            codempresa = d.codempresa;
            total = d.total;
            status = d.status ?? "";
            nroautorizacion = d.nroautorizacion ?? "";
            codcorrelativo = d.codcorrelativo ?? "";
            nrodoc = d.nrodoc ?? "";
            claveacc = d.claveacc ?? "";
            provision = d.provision;
        }


        /// <summary>
        /// The instance methods from here on ignore the loaded field values and use only their
        /// arguments. Each one forwards directly to the service method with the same name.
        /// </summary>
        public int CantReg(int codempresa) => Api.CantReg(codempresa).GetAwaiter().GetResult();
        public async Task<int> CantRegAsync(int codempresa) => await Api.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Every table-returning query passes the service's RetencionpTablaDto through TablaToDt,
        /// so callers always get a DataTable. A null dto gives an empty table with no columns.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa) => TablaToDt(Api.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) => TablaToDt(await Api.ObtenerTodos(codempresa).ConfigureAwait(false));

        public DataTable Top1(int retencion, int codempresa) => TablaToDt(Api.Top1(retencion, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> Top1Async(int retencion, int codempresa) => TablaToDt(await Api.Top1(retencion, codempresa).ConfigureAwait(false));

        /// <summary>
        /// A null criterio is sent as "", so the service never receives a null filter string.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) => TablaToDt(Api.ObtenerTodosCriterio(criterio ?? "", codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa) => TablaToDt(await Api.ObtenerTodosCriterio(criterio ?? "", codempresa).ConfigureAwait(false));

        public DataTable ListadoRetenciones(int codempresa) => TablaToDt(Api.ListadoRetenciones(codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ListadoRetencionesAsync(int codempresa) => TablaToDt(await Api.ListadoRetenciones(codempresa).ConfigureAwait(false));

        public DataTable ObtenerTodosPaginado(int codempresa) => TablaToDt(Api.ObtenerTodosPaginado(codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa) => TablaToDt(await Api.ObtenerTodosPaginado(codempresa).ConfigureAwait(false));

        /// <summary>
        /// Existence checks return the service's bool unchanged. The string variants below turn a
        /// null argument into "" before the call.
        /// </summary>
        public bool ExisteReg(int codRetencion, int codempresa) => Api.ExisteReg(codRetencion, codempresa).GetAwaiter().GetResult();
        public async Task<bool> ExisteRegAsync(int codRetencion, int codempresa) => await Api.ExisteReg(codRetencion, codempresa).ConfigureAwait(false);

        public bool ExisteRegSer(string serie, int codempresa) => Api.ExisteRegSer(serie ?? "", codempresa).GetAwaiter().GetResult();
        public async Task<bool> ExisteRegSerAsync(string serie, int codempresa) => await Api.ExisteRegSer(serie ?? "", codempresa).ConfigureAwait(false);

        public bool ExisteRegCommp(string nrodoccompra, int codempresa) => Api.ExisteRegCommp(nrodoccompra ?? "", codempresa).GetAwaiter().GetResult();
        public async Task<bool> ExisteRegCommpAsync(string nrodoccompra, int codempresa) => await Api.ExisteRegCommp(nrodoccompra ?? "", codempresa).ConfigureAwait(false);

        public bool ExisteRegPagoRelacionado(int codpago, int codempresa) => Api.ExisteRegPagoRelacionado(codpago, codempresa).GetAwaiter().GetResult();
        public async Task<bool> ExisteRegPagoRelacionadoAsync(int codpago, int codempresa) => await Api.ExisteRegPagoRelacionado(codpago, codempresa).ConfigureAwait(false);

        /// <summary>
        /// This file has three forms of each of several operations. The plain method blocks. The
        /// *Async form returns the service task as it is. The *LegacyAsync form awaits it with
        /// ConfigureAwait(false).
        /// </summary>
        public bool ExisteRegRetencion(string retencion, int codempresa) => Api.ExisteRegRetencion(retencion ?? "", codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// The expression-bodied Task return means an exception raised synchronously inside
        /// Api.ExisteRegRetencion reaches the caller at call time. In the LegacyAsync form the same
        /// exception would be stored in the returned task.
        /// </summary>
        public Task<bool> ExisteRegRetencionAsync(string retencion, int codempresa) => Api.ExisteRegRetencion(retencion ?? "", codempresa);
        public async Task<bool> ExisteRegRetencionLegacyAsync(string retencion, int codempresa) => await Api.ExisteRegRetencion(retencion ?? "", codempresa).ConfigureAwait(false);

        /// <summary>
        /// The overload with excepto goes to ExisteRegRetencionExcepto rather than
        /// ExisteRegRetencion. The extra key is passed through unchanged.
        /// </summary>
        public bool ExisteRegRetencion(string retencion, int codempresa, int excepto) => Api.ExisteRegRetencionExcepto(retencion ?? "", codempresa, excepto).GetAwaiter().GetResult();
        public Task<bool> ExisteRegRetencionAsync(string retencion, int codempresa, int excepto) => Api.ExisteRegRetencionExcepto(retencion ?? "", codempresa, excepto);
        public async Task<bool> ExisteRegRetencionLegacyAsync(string retencion, int codempresa, int excepto) => await Api.ExisteRegRetencionExcepto(retencion ?? "", codempresa, excepto).ConfigureAwait(false);

        /// <summary>
        /// Returns whatever number the service hands back for the document type. A null tipodoc is
        /// sent as "".
        /// </summary>
        public int ObtenerNumero(string tipodoc, int codempresa) => Api.ObtenerNumero(tipodoc ?? "", codempresa).GetAwaiter().GetResult();
        public Task<int> ObtenerNumeroAsync(string tipodoc, int codempresa) => Api.ObtenerNumero(tipodoc ?? "", codempresa);
        public async Task<int> ObtenerNumeroLegacyAsync(string tipodoc, int codempresa) => await Api.ObtenerNumero(tipodoc ?? "", codempresa).ConfigureAwait(false);

        public string ObtenerTipoCorrelativo(string tipodoc, int codempresa) => Api.ObtenerTipoCorrelativo(tipodoc ?? "", codempresa).GetAwaiter().GetResult();
        public async Task<string> ObtenerTipoCorrelativoAsync(string tipodoc, int codempresa) => await Api.ObtenerTipoCorrelativo(tipodoc ?? "", codempresa).ConfigureAwait(false);

        public string Obtenerultimonumero(int codempresa) => Api.Obtenerultimonumero(codempresa).GetAwaiter().GetResult();
        public async Task<string> ObtenerultimonumeroAsync(int codempresa) => await Api.Obtenerultimonumero(codempresa).ConfigureAwait(false);

        public string ObtenerCorreoCliente(int codRetencion, int codempresa) => Api.ObtenerCorreoCliente(codRetencion, codempresa).GetAwaiter().GetResult();
        public async Task<string> ObtenerCorreoClienteAsync(int codRetencion, int codempresa) => await Api.ObtenerCorreoCliente(codRetencion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Asks the service where codfactura falls when records are split into pages of
        /// registrospagina rows. A null result gives pagina = 0 and fila = 0, so callers receive
        /// zeros rather than an exception.
        /// </summary>
        public void ObtenerPosicion(int codfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var r = Api.ObtenerPosicion(codfactura, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = r?.pagina ?? 0;
            fila = r?.fila ?? 0;
        }

        public DataTable InfoSerie_TipoFacturacion(int codfactura, int codempresa) => TablaToDt(Api.InfoSerie_TipoFacturacion(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> InfoSerie_TipoFacturacionAsync(int codfactura, int codempresa) => TablaToDt(await Api.InfoSerie_TipoFacturacion(codfactura, codempresa).ConfigureAwait(false));

        public DataTable InfoSerie_TipoFacturacionTEMPORAL(int codfactura, int codempresa) => TablaToDt(Api.InfoSerie_TipoFacturacionTEMPORAL(codfactura, codempresa).GetAwaiter().GetResult());
        public async Task<DataTable> InfoSerie_TipoFacturacionTEMPORALAsync(int codfactura, int codempresa) => TablaToDt(await Api.InfoSerie_TipoFacturacionTEMPORAL(codfactura, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Agregar inserts using the current field values through ToAgregarDto. status and
        /// provision are not part of that dto, so they have to be set later through
        /// ActualizarStatusSRI and ActualizarProvision.
        /// </summary>
        public void Agregar() => Api.Agregar(ToAgregarDto()).GetAwaiter().GetResult();
        /// <summary>
        /// ToAgregarDto runs before the service is called, so the dto captures the field values at
        /// the moment AgregarAsync is invoked, not when the task completes.
        /// </summary>
        public Task AgregarAsync() => Api.Agregar(ToAgregarDto());
        public async Task AgregarLegacyAsync() => await Api.Agregar(ToAgregarDto()).ConfigureAwait(false);

        /// <summary>
        /// Modificar sends ToModificarDto. That dto leaves out codcorrelativo and claveacc as well
        /// as status and provision, so changes to those fields are not saved by this call.
        /// </summary>
        public void Modificar() => Api.Modificar(ToModificarDto()).GetAwaiter().GetResult();
        public Task ModificarAsync() => Api.Modificar(ToModificarDto());
        public async Task ModificarLegacyAsync() => await Api.Modificar(ToModificarDto()).ConfigureAwait(false);

        /// <summary>
        /// Sends only codRetencion, codempresa and nrodoc from the loaded instance. Load or set
        /// these fields first, because a fresh instance sends 0 and "".
        /// </summary>
        public void ModificarNroDoc() => Api.ModificarNroDoc(codRetencion, codempresa, nrodoc ?? "").GetAwaiter().GetResult();
        public async Task ModificarNroDocAsync() => await Api.ModificarNroDoc(codRetencion, codempresa, nrodoc ?? "").ConfigureAwait(false);
        /// <summary>
        /// Sends the current nroautorizacion value together with the instance keys. The claveacc
        /// field is not sent.
        /// </summary>
        public void ActualizaClaveAcceso() => Api.ActualizaClaveAcceso(codRetencion, codempresa, nroautorizacion ?? "").GetAwaiter().GetResult();
        public async Task ActualizaClaveAccesoAsync() => await Api.ActualizaClaveAcceso(codRetencion, codempresa, nroautorizacion ?? "").ConfigureAwait(false);

        /// <summary>
        /// Deletion takes explicit keys instead of the instance's own fields, so it works on any
        /// record without loading it.
        /// </summary>
        public void Eliminar(int codRetencion, int codempresa) => Api.Eliminar(codRetencion, codempresa).GetAwaiter().GetResult();
        public Task EliminarAsync(int codRetencion, int codempresa) => Api.Eliminar(codRetencion, codempresa);
        public async Task EliminarLegacyAsync(int codRetencion, int codempresa) => await Api.Eliminar(codRetencion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Finds the record by clave through ActualizarStatusSRIByClave. A null status or clave is
        /// sent as "".
        /// </summary>
        public void ActualizarStatusSRI(string status, string clave, int codempresa) => Api.ActualizarStatusSRIByClave(status ?? "", clave ?? "", codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// ActualizarStatusSriAsync and ActualizarStatusSRIAsync differ only in letter case, which
        /// C# treats as two distinct names. The first returns the service task directly. The second
        /// awaits it with ConfigureAwait(false).
        /// </summary>
        public Task ActualizarStatusSriAsync(string status, string clave, int codempresa) => Api.ActualizarStatusSRIByClave(status ?? "", clave ?? "", codempresa);
        public async Task ActualizarStatusSRIAsync(string status, string clave, int codempresa) => await Api.ActualizarStatusSRIByClave(status ?? "", clave ?? "", codempresa).ConfigureAwait(false);

        /// <summary>
        /// The integer overload routes to ActualizarStatusSRIByCodRetencion. It forwards its second
        /// argument as the record key under the name it is given here.
        /// </summary>
        public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa) => Api.ActualizarStatusSRIByCodRetencion(status ?? "", codnotacredito, codempresa).GetAwaiter().GetResult();
        public async Task ActualizarStatusSRIAsync(string status, int codnotacredito, int codempresa) => await Api.ActualizarStatusSRIByCodRetencion(status ?? "", codnotacredito, codempresa).ConfigureAwait(false);

        /// <summary>
        /// esProvision is passed as an int, not a bool, and is sent to the service without any
        /// range check.
        /// </summary>
        public void ActualizarProvision(int esProvision, int codRetencion, int codempresa) => Api.ActualizarProvision(esProvision, codRetencion, codempresa).GetAwaiter().GetResult();
        public async Task ActualizarProvisionAsync(int esProvision, int codRetencion, int codempresa) => await Api.ActualizarProvision(esProvision, codRetencion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Packs its arguments into a RetencionpActualizarRetencionInputDto, turning null strings
        /// into "". The instance's own fields are not used.
        /// </summary>
        public void ActualizarRetencion(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion) => Api.ActualizarRetencion(new RetencionpActualizarRetencionInputDto
        {
            codretencion = codretencion,
            codempresa = codempresa,
            serie = serie ?? "",
            retencion = retencion ?? "",
            nroautorizacion = nroautorizacion ?? ""
        }).GetAwaiter().GetResult();


        public async Task ActualizarRetencionAsync(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion) => await Api.ActualizarRetencion(new RetencionpActualizarRetencionInputDto
        {
            codretencion = codretencion,
            codempresa = codempresa,
            serie = serie ?? "",
            retencion = retencion ?? "",
            nroautorizacion = nroautorizacion ?? ""
        }).ConfigureAwait(false);


        /// <summary>
        /// Same packing pattern as ActualizarRetencion, but with a RetencionpCorregirInputDto and
        /// CorregirRetencion on the service.
        /// </summary>
        public void CorregirRetencion(int codRetencion, int codempresa, string nuevaSerie, string nuevoNroRetencion, string nuevaClaveAcceso) => Api.CorregirRetencion(new RetencionpCorregirInputDto
        {
            codRetencion = codRetencion,
            codempresa = codempresa,
            nuevaSerie = nuevaSerie ?? "",
            nuevoNroRetencion = nuevoNroRetencion ?? "",
            nuevaClaveAcceso = nuevaClaveAcceso ?? ""
        }).GetAwaiter().GetResult();
        public async Task CorregirRetencionAsync(int codRetencion, int codempresa, string nuevaSerie, string nuevoNroRetencion, string nuevaClaveAcceso) => await Api.CorregirRetencion(new RetencionpCorregirInputDto
        {
            codRetencion = codRetencion,
            codempresa = codempresa,
            nuevaSerie = nuevaSerie ?? "",
            nuevoNroRetencion = nuevoNroRetencion ?? "",
            nuevaClaveAcceso = nuevaClaveAcceso ?? ""
        }).ConfigureAwait(false);

        /// <summary>
        /// A null input is replaced by a newly constructed RetencionpCorregirAtomicoInputDto, so
        /// the service never receives null. The service's result dto is returned unchanged.
        /// </summary>
        public RetencionpAtomicoResultDto CorregirRetencionAtomico(RetencionpCorregirAtomicoInputDto input)
            => Api.CorregirRetencionAtomicoAsync(input ?? new RetencionpCorregirAtomicoInputDto()).GetAwaiter().GetResult();

        public async Task<RetencionpAtomicoResultDto> CorregirRetencionAtomicoAsync(RetencionpCorregirAtomicoInputDto input) => await Api.CorregirRetencionAtomicoAsync(input ?? new RetencionpCorregirAtomicoInputDto()).ConfigureAwait(false);

        /// <summary>
        /// Unlike the Corregir methods, this one passes input through without a null substitution.
        /// </summary>
        public Task<RetencionpCambiarEstadoResultDto> CambiarEstadoAtomicoAsync(RetencionpCambiarEstadoInputDto input)
            => Api.CambiarEstadoRetencionAtomica(input);

        /// <summary>
        /// AnularRislrcp and AnularRislrcp_Revertir follow the same three-form pattern as Eliminar
        /// and take explicit keys only.
        /// </summary>
        public void AnularRislrcp(int codRetencion, int codempresa) => Api.AnularRislrcp(codRetencion, codempresa).GetAwaiter().GetResult();
        public Task AnularRislrcpAsync(int codRetencion, int codempresa) => Api.AnularRislrcp(codRetencion, codempresa);
        public async Task AnularRislrcpLegacyAsync(int codRetencion, int codempresa) => await Api.AnularRislrcp(codRetencion, codempresa).ConfigureAwait(false);

        public void AnularRislrcp_Revertir(int codRetencion, int codempresa) => Api.AnularRislrcp_Revertir(codRetencion, codempresa).GetAwaiter().GetResult();
        public Task AnularRislrcp_RevertirAsync(int codRetencion, int codempresa) => Api.AnularRislrcp_Revertir(codRetencion, codempresa);
        public async Task AnularRislrcp_RevertirLegacyAsync(int codRetencion, int codempresa) => await Api.AnularRislrcp_Revertir(codRetencion, codempresa).ConfigureAwait(false);

        public void RetencionAnulada(int codretencion, int codempresa) => Api.RetencionAnulada(codretencion, codempresa).GetAwaiter().GetResult();
        public Task RetencionAnuladaAsync(int codretencion, int codempresa) => Api.RetencionAnulada(codretencion, codempresa);
        public async Task RetencionAnuladaLegacyAsync(int codretencion, int codempresa) => await Api.RetencionAnulada(codretencion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Search-driven paging. strsql and strsql2 are forwarded as text to
        /// ObtenerTodosPaginadoBusqueda after null becomes "". The page count comes back through
        /// totalpaginas.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa,
                                      int paginasolicitada, int registrospagina,
                                      out int totalpaginas)
        {
            var r = Api.ObtenerTodosPaginadoBusqueda(strsql ?? "", strsql2 ?? "", codempresa,
                paginasolicitada, registrospagina).GetAwaiter().GetResult();
            // A null service result yields totalpaginas = 0 and a table built from a newly
            // constructed RetencionpTablaDto, so the caller still gets a DataTable rather than
            // null.
            totalpaginas = r?.TotalPaginas ?? 0;
            return TablaToDt(r?.Tabla ?? new RetencionpTablaDto());
        }

        /// <summary>
        /// Maps the fields for an insert. It includes codcorrelativo and claveacc but not status or
        /// provision.
        /// </summary>
        private RetencionpAgregarInputDto ToAgregarDto() => new RetencionpAgregarInputDto
        {
            codRetencion = codRetencion,
            nroretencion = nroretencion ?? "",
            codproveedor = codproveedor ?? "",
            fecha = fecha,
            descripcion = descripcion ?? "",
            tipodocaso = tipodocaso ?? "",
            numerodocaso = numerodocaso,
            codpago = codpago,
            codempresa = codempresa,
            total = total,
            nroautorizacion = nroautorizacion ?? "",
            codcorrelativo = codcorrelativo ?? "",
            nrodoc = nrodoc ?? "",
            claveacc = claveacc ?? ""
        };

        /// <summary>
        /// Maps the fields for an update. It leaves out codcorrelativo and claveacc as well as
        /// status and provision.
        /// </summary>
        private RetencionpModificarInputDto ToModificarDto() => new RetencionpModificarInputDto
        {
            codRetencion = codRetencion,
            nroretencion = nroretencion ?? "",
            codproveedor = codproveedor ?? "",
            fecha = fecha,
            descripcion = descripcion ?? "",
            tipodocaso = tipodocaso ?? "",
            numerodocaso = numerodocaso,
            codpago = codpago,
            codempresa = codempresa,
            total = total,
            nroautorizacion = nroautorizacion ?? "",
            nrodoc = nrodoc ?? ""
        };

        /// <summary>
        /// Builds an untyped DataTable from the column-name list and the row value lists. Every
        /// column is typed as object, so cells keep whatever CLR type Unwrap produces.
        /// </summary>
        private static DataTable TablaToDt(RetencionpTablaDto? t)
        {
            var dt = new DataTable();
            if (t is null) return dt;
            // Columns are added in the order of t.Columnas, and each row cell below is written by
            // position into that order.
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var row = dt.NewRow();
                // Copies only min(columns, row length) cells. For example, with 3 columns and a
                // row of 2 values, the third cell keeps its default DBNull. With 4 values, the
                // fourth is dropped.
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every added row as Unchanged. Without this, GetChanges or a data adapter
            // update would treat every loaded row as a new insert.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells arrive from JSON deserialization as JsonElement or as plain objects. Only
        /// JsonElement values are converted, and anything else is returned as it is.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v is null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return null;
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.String:
                        // A string that parses as a date becomes a DateTime. Any other string,
                        // such as "abc", stays a string.
                        return je.TryGetDateTime(out var dtx) ? dtx : je.GetString();
                    case JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes long 42 while 3.5 fails
                        // TryGetInt64 and becomes double 3.5. A number too large for both falls
                        // back to its raw JSON text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    // Objects and arrays are not expanded. The cell holds their raw JSON text as a
                    // string.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
