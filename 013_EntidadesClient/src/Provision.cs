/*
 * Client-side entity for provision records: every populated method forwards to
 * ServiceLocator.Provision and adapts what comes back into plain values, DataTables or a DataSet.
 * The instance properties hold one record. Copy fills them from a ProvisionDto loaded by id, and
 * ToDto packs them back up for add and modify calls. Most operations come as a synchronous method
 * that blocks with GetAwaiter().GetResult() plus an async counterpart. Tabular GalvefenTablaDto
 * results become either untyped tables through ToDt or tables whose known columns get native types
 * through ToDtTipado and TipoColumnaProvisionGrid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Only Agregar, Modificar, ModificarDatosFactura and ModificarComentario (sync and async) read
    /// the instance's properties; every other operation takes its keys as parameters, and where a
    /// parameter shares a property's name the parameter wins.
    /// </summary>
    public class Provision
    {
        // ---------------- async wrappers ----------------
        public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.Provision.CantRegAsync(codempresa).ConfigureAwait(false);
        /// <summary>
        /// Single-record lookup goes through ToDt, so every column is typed object, unlike the list
        /// methods below, which use ToDtTipado.
        /// </summary>
        public async Task<DataTable> Top1Async(int codempresa, int codprovision) => ToDt(await ServiceLocator.Provision.Top1DataTableAsync(codempresa, codprovision).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosCriteri2Async(string criterio, int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerTodosCriteri2Async(criterio, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerTodosCriterioAsync(criterio, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosGridAsync(int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerTodosGridAsync(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosGrid_CTASAsync(int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerTodosGridCtasAsync(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosGrid_CTAS_usuarioAsync(string usuario, int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerTodosGridCtasUsuarioAsync(usuario, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosGrid_UsuarioAsync(string usuario, int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerTodosGridUsuarioAsync(usuario, codempresa).ConfigureAwait(false));
        public async Task<bool> ExisteRegLegacyAsync(int codprovision, int codempresa) => await ServiceLocator.Provision.ExisteRegAsync(codprovision, codempresa).ConfigureAwait(false);
        /// <summary>
        /// Sends a snapshot of the current properties; nothing from the call is written back, so
        /// codprovision keeps whatever the caller set.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.Provision.AgregarAsync(ToDto()).ConfigureAwait(false);
        public async Task<int> ObtenerNumeroLegacyAsync(int codempresa) => await ServiceLocator.Provision.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        public async Task<int> UltimoNumeroAsync(int codempresa) => await ServiceLocator.Provision.UltimoNumeroAsync(codempresa).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.Provision.ModificarAsync(ToDto()).ConfigureAwait(false);
        /// <summary>
        /// Only these six fields reach the service; changes to any other property are not sent by
        /// this call.
        /// </summary>
        public async Task ModificarDatosFacturaAsync() => await ServiceLocator.Provision.ModificarDatosFacturaAsync(new ProvisionModificarDatosFacturaInputDto { codprovision = codprovision, codempresa = codempresa, factura = factura, autorizacionFact = autorizacionFact, codtipodoc = codtipodoc, codprovisionFact = codprovisionFact }).ConfigureAwait(false);
        /// <summary>
        /// The instance's descripcion is what is sent as the new comment text.
        /// </summary>
        public async Task ModificarComentarioLegacyAsync() => await ServiceLocator.Provision.ModificarComentarioAsync(codprovision, codempresa, descripcion).ConfigureAwait(false);
        /// <summary>
        /// The parameters shadow the properties of the same names, so the instance's own
        /// codprovision and codempresa are ignored here.
        /// </summary>
        public async Task EliminarAsync(int codprovision, int codempresa) => await ServiceLocator.Provision.EliminarAsync(codprovision, codempresa).ConfigureAwait(false);
        public async Task<bool> ExisteRegProvisionAsync(string codproveedor, string documento, int codempresa) => await ServiceLocator.Provision.ExisteRegProvisionAsync(codproveedor, documento, codempresa).ConfigureAwait(false);
        public async Task AnularProvisionLegacyAsync(int codprovision, int codempresa) => await ServiceLocator.Provision.AnularProvisionAsync(codprovision, codempresa).ConfigureAwait(false);
        public async Task AnularProvision_ReversarAsync(int codprovision, int codempresa) => await ServiceLocator.Provision.AnularProvisionReversarAsync(codprovision, codempresa).ConfigureAwait(false);
        /// <summary>
        /// The saldo sent is the parameter; the saldo property of this instance is neither used nor
        /// updated.
        /// </summary>
        public async Task ActualizarSaldoAsync(double saldo, int codprovision, int codempresa) => await ServiceLocator.Provision.ActualizarSaldoAsync(saldo, codprovision, codempresa).ConfigureAwait(false);
        public async Task<string> ObtenerRetencionAsync(string nroprovision, int codempresa) => await ServiceLocator.Provision.ObtenerRetencionAsync(nroprovision, codempresa).ConfigureAwait(false);
        public async Task<string> ObtenerCodProvisionLegacyAsync(string nroprovision, int codempresa) => await ServiceLocator.Provision.ObtenerCodProvisionAsync(nroprovision, codempresa).ConfigureAwait(false);
        public async Task<string> ObtenerCtaLegacyAsync(string codproveedor, int codempresa) => await ServiceLocator.Provision.ObtenerCtaAsync(codproveedor, codempresa).ConfigureAwait(false);
        public async Task<DataTable> IniciaProvisionLegacyAsync(int codempresa) => ToDt(await ServiceLocator.Provision.IniciaProvisionAsync(codempresa).ConfigureAwait(false));
        /// <summary>
        /// A null list becomes an empty array, so the service always receives a non-null array.
        /// </summary>
        public async Task<DataTable> ObtenerParaCalculoPagoAsync(List<int> codprovisiones, int codempresa) => ToDtTipado(await ServiceLocator.Provision.ObtenerParaCalculoPagoAsync((codprovisiones ?? new List<int>()).ToArray(), codempresa).ConfigureAwait(false));
        public async Task<DataSet> ObtenerPaginadoLegacyAsync(FiltroProvisionPaginado filtro, int codempresa)
        {
            // A null filter is replaced by a default FiltroProvisionPaginado before conversion, so
            // the input DTO always carries a built Filtro.
            var inputDto = new ProvisionPaginadoInputDto { Filtro = (filtro ?? new FiltroProvisionPaginado()).ToDto(), Codempresa = codempresa };
            return PaginadoToDs(await ServiceLocator.Provision.ObtenerPaginadoAsync(inputDto).ConfigureAwait(false));
        }
        /// <summary>
        /// When the service returns null, the instance keeps the constructor defaults: empty
        /// strings, 1901-01-01 dates and zero numbers.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codprovision, int codempresa)
        {
            var dto = await ServiceLocator.Provision.Top1ByCtorAsync(codprovision, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                Copy(dto);
            }
        }
        /// <summary>
        /// Non-blocking counterpart of the (codprovision, codempresa) constructor; an instance is
        /// returned even when no record was found, holding only the defaults.
        /// </summary>
        public static async Task<Provision> CreateAsync(int codprovision, int codempresa)
        {
            var instance = new Provision();
            await instance.InitializeFromApiAsync1(codprovision, codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// Each property below is copied one to one by Copy and by ToDto, so a new field must be
        /// added in both places to round-trip. Amounts are double here, while ToDtTipado types the
        /// same amounts as decimal in grid tables.
        /// </summary>
        public int codprovision { get; set; }
        public int numerocomprobante { get; set; }
        public int codretencion { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public string formadepago2 { get; set; }
        public string factura { get; set; }
        public string autorizacionFact { get; set; }
        public string codtipodoc { get; set; }
        public string usuario { get; set; }
        public int codprovisionFact { get; set; }
        public int GALVEFEN { get; set; }
        public int Aux { get; set; }

        /// <summary>
        /// Sets every string to "" and every date to 1901-01-01, so a fresh instance has no null
        /// strings and no DateTime.MinValue dates; numeric fields stay 0.
        /// </summary>
        public Provision()
        {
            codproveedor = "";
            fecemis = new DateTime(1901, 1, 1);
            fecvenc = new DateTime(1901, 1, 1);
            fecharegistro = new DateTime(1901, 1, 1);
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            serie = "";
            nrodoc = "";
            status = "";
            numeroplanillaimp = "";
            codsustento = "";
            tipodoc = "";
            formadepago1 = "";
            formadepago2 = "";
            factura = "";
            autorizacionFact = "";
            codtipodoc = "";
            usuario = "";
        }

        /// <summary>
        /// this() runs first, so the defaults are in place before the lookup. The call then blocks
        /// the calling thread until the service answers. GetAwaiter().GetResult() rethrows the
        /// service's exception itself rather than wrapping it in an AggregateException. A null DTO
        /// leaves the defaults untouched.
        /// </summary>
        public Provision(int codprovision, int codempresa) : this()
        {
            var dto = ServiceLocator.Provision.Top1ByCtorAsync(codprovision, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                Copy(dto);
            }
        }
        /// <summary>
        /// Same result as CreateAsync, written inline: a default instance, overwritten only if the
        /// service returns a DTO.
        /// </summary>
        public static async Task<Provision> ObtenerAsync(int codprovision, int codempresa)
        {
            var resultado = new Provision();
            var dto = await ServiceLocator.Provision.Top1ByCtorAsync(codprovision, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                resultado.Copy(dto);
            }
            return resultado;
        }
        /// <summary>
        /// Overwrites every property unconditionally, so a null string in the DTO replaces the ""
        /// default, and the non-null guarantee of the constructor no longer holds after a load.
        /// </summary>
        private void Copy(ProvisionDto d)
        {
            codprovision = d.codprovision;
            numerocomprobante = d.numerocomprobante;
            codretencion = d.codretencion;
            codproveedor = d.codproveedor;
            fecemis = d.fecemis;
            fecvenc = d.fecvenc;
            fecharegistro = d.fecharegistro;
            condpago = d.condpago;
            nrocontrol = d.nrocontrol;
            descripcion = d.descripcion;
            porcdescuento = d.porcdescuento;
            descuento = d.descuento;
            subtotal = d.subtotal;
            impuesto = d.impuesto;
            otro = d.otro;
            total = d.total;
            saldo = d.saldo;
            impuestostring = d.impuestostring;
            serie = d.serie;
            nrodoc = d.nrodoc;
            codempresa = d.codempresa;
            status = d.status;
            exento = d.exento;
            tarifaiva = d.tarifaiva;
            ice = d.ice;
            irbp = d.irbp;
            numeroplanillaimp = d.numeroplanillaimp;
            codsustento = d.codsustento;
            tipodoc = d.tipodoc;
            factura = d.factura;
            autorizacionFact = d.autorizacionFact;
            codtipodoc = d.codtipodoc;
            formadepago1 = d.formadepago1;
            formadepago2 = d.formadepago2;
            usuario = d.usuario;
            codprovisionFact = d.codprovisionFact;
            GALVEFEN = d.GALVEFEN;
            Aux = d.Aux;
        }

        /// <summary>
        /// The blocking wrappers from here on call the same service methods as the async ones above
        /// and return their result unchanged, apart from the table conversions.
        /// </summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.Provision.CantRegAsync(codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Parameter order is (codempresa, codprovision), the reverse of ExisteReg and Eliminar.
        /// </summary>
        public DataTable Top1(int codempresa, int codprovision)
        {
            return ToDt(ServiceLocator.Provision.Top1DataTableAsync(codempresa, codprovision)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerTodosAsync(codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosCriteri2(string criterio, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerTodosCriteri2Async(criterio, codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerTodosCriterioAsync(criterio, codempresa)
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Makes two separate service calls: one for the rows of the requested page and one for the
        /// total count used to compute totalpaginas.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            var dt = ToDtTipado(ServiceLocator.Provision.ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina, inicio)
                .GetAwaiter().GetResult());

            var cnt = ServiceLocator.Provision.CantRegAsync(codempresa).GetAwaiter().GetResult();
            // Ceiling division written with integers. For example, cnt 25 and 10 per page give
            // (24/10)+1 = 3. With cnt 0, -1/10 truncates to 0, giving 1 page. A registrospagina of
            // 0 or less yields 0 instead of dividing by zero.
            totalpaginas = registrospagina > 0 ? ((cnt - 1) / registrospagina) + 1 : 0;
            return dt;
        }

        public DataTable ObtenerTodosGrid(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerTodosGridAsync(codempresa)
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Returns exactly what ObtenerTodosGrid returns.
        /// </summary>
        public DataTable ObtenerTodosGrid_old(int codempresa)
        {
            return ObtenerTodosGrid(codempresa);
        }

        public DataTable ObtenerTodosGrid_CTAS(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerTodosGridCtasAsync(codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosGrid_CTAS_usuario(string usuario, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerTodosGridCtasUsuarioAsync(usuario, codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosGrid_Usuario(string usuario, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerTodosGridUsuarioAsync(usuario, codempresa)
                .GetAwaiter().GetResult());
        }

        public bool ExisteReg(int codprovision, int codempresa)
        {
            return ServiceLocator.Provision.ExisteRegAsync(codprovision, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service Task without awaiting, so no conversion or context handling happens
        /// in this class.
        /// </summary>
        public Task<bool> ExisteRegAsync(int codprovision, int codempresa)
        {
            return ServiceLocator.Provision.ExisteRegAsync(codprovision, codempresa);
        }

        /// <summary>
        /// Blocking version of AgregarAsync; it sends the same ToDto snapshot and writes nothing
        /// back to the instance.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Provision.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ObtenerNumero and UltimoNumero reach different service methods; this class adds no logic
        /// to either result.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.Provision.ObtenerNumeroAsync(codempresa)
                .GetAwaiter().GetResult();
        }
        public Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return ServiceLocator.Provision.ObtenerNumeroAsync(codempresa);
        }

        public int UltimoNumero(int codempresa)
        {
            return ServiceLocator.Provision.UltimoNumeroAsync(codempresa)
                .GetAwaiter().GetResult();
        }

        // Posición (página y fila) del registro en el paginado.
        public void ObtenerPosicion(int codprovision, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var pos = ServiceLocator.Provision
                .ObtenerPosicionAsync(codprovision, codempresa, registrospagina)
                .GetAwaiter().GetResult();
            // A null position from the service sets both pagina and fila to 0 instead of throwing.
            pagina = pos?.Pagina ?? 0;
            fila = pos?.Fila ?? 0;
        }

        /// <summary>
        /// Sends every property through ToDto, so any field left at its default is sent with that
        /// default.
        /// </summary>
        public void Modificar()
        {
            ServiceLocator.Provision.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking version of ModificarDatosFacturaAsync, sending the same six fields.
        /// </summary>
        public void ModificarDatosFactura()
        {
            ServiceLocator.Provision.ModificarDatosFacturaAsync(new ProvisionModificarDatosFacturaInputDto
            {
                codprovision = codprovision,
                codempresa = codempresa,
                factura = factura,
                autorizacionFact = autorizacionFact,
                codtipodoc = codtipodoc,
                codprovisionFact = codprovisionFact
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses the instance's codprovision, codempresa and descripcion, so these must be set or
        /// loaded before calling.
        /// </summary>
        public void ModificarComentario()
        {
            ServiceLocator.Provision.ModificarComentarioAsync(codprovision, codempresa, descripcion)
                .GetAwaiter().GetResult();
        }
        public Task ModificarComentarioAsync()
        {
            return ServiceLocator.Provision.ModificarComentarioAsync(codprovision, codempresa, descripcion);
        }

        /// <summary>
        /// Passes the caller's input DTO straight through and returns the service's task and result
        /// unchanged.
        /// </summary>
        public Task<ProvisionCorregirDiarioResultDto> CorregirDiarioConNumeroNuevoAsync(ProvisionCorregirDiarioInputDto input)
        {
            return ServiceLocator.Provision.CorregirDiarioConNumeroNuevoAsync(input);
        }


        /// <summary>
        /// The parameters shadow the properties; the instance's own key is not used.
        /// </summary>
        public void Eliminar(int codprovision, int codempresa)
        {
            ServiceLocator.Provision.EliminarAsync(codprovision, codempresa)
                .GetAwaiter().GetResult();
        }

        public void ActualizarProvisionDocumento(int codprovision, int codempresa)
        {
        }

        /// <summary>
        /// The check is keyed by supplier code and document text within the company, not by
        /// codprovision.
        /// </summary>
        public bool ExisteRegProvision(string codproveedor, string documento, int codempresa)
        {
            return ServiceLocator.Provision.ExisteRegProvisionAsync(codproveedor, documento, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// AnularProvision and AnularProvision_Reversar reach separate service methods, each in
        /// blocking and Task-returning forms.
        /// </summary>
        public void AnularProvision(int codprovision, int codempresa)
        {
            ServiceLocator.Provision.AnularProvisionAsync(codprovision, codempresa)
                .GetAwaiter().GetResult();
        }

        public Task AnularProvisionAsync(int codprovision, int codempresa)
        {
            return ServiceLocator.Provision.AnularProvisionAsync(codprovision, codempresa);
        }

        public void AnularProvision_Reversar(int codprovision, int codempresa)
        {
            ServiceLocator.Provision.AnularProvisionReversarAsync(codprovision, codempresa)
                .GetAwaiter().GetResult();
        }

        public Task AnularProvisionReversarAsync(int codprovision, int codempresa)
        {
            return ServiceLocator.Provision.AnularProvisionReversarAsync(codprovision, codempresa);
        }

        /// <summary>
        /// Only the parameter saldo is sent; this.saldo stays as it was.
        /// </summary>
        public void ActualizarSaldo(double saldo, int codprovision, int codempresa)
        {
            ServiceLocator.Provision.ActualizarSaldoAsync(saldo, codprovision, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// The lookup is by nroprovision text, and the result comes back as a string, unconverted.
        /// </summary>
        public string ObtenerRetencion(string nroprovision, int codempresa)
        {
            return ServiceLocator.Provision.ObtenerRetencionAsync(nroprovision, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// The result comes back as a string, so callers that need an int must parse it themselves.
        /// </summary>
        public string ObtenerCodProvision(string nroprovision, int codempresa)
        {
            return ServiceLocator.Provision.ObtenerCodProvisionAsync(nroprovision, codempresa)
                .GetAwaiter().GetResult();
        }

        public Task<string> ObtenerCodProvisionAsync(string nroprovision, int codempresa)
        {
            return ServiceLocator.Provision.ObtenerCodProvisionAsync(nroprovision, codempresa);
        }

        /// <summary>
        /// Passthrough; the four lookup values go to the service unchanged.
        /// </summary>
        public Task<ProvisionNcOrigenDto> ResolverOrigenNotaCreditoAsync(int codempresa, string codproveedor, string ruc, string numDocModificado)
        {
            return ServiceLocator.Provision.ResolverOrigenNotaCreditoAsync(codempresa, codproveedor, ruc, numDocModificado);
        }

        /// <summary>
        /// Results use the same grid column typing as the other list queries.
        /// </summary>
        public async Task<DataTable> BuscarOrigenNotaCreditoAsync(string criterio, string codproveedor, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Provision.BuscarOrigenNotaCreditoAsync(criterio, codproveedor, codempresa).ConfigureAwait(false));
        }

        public string ObtenerCta(string codproveedor, int codempresa)
        {
            return ServiceLocator.Provision.ObtenerCtaAsync(codproveedor, codempresa)
                .GetAwaiter().GetResult();
        }

        public Task<string> ObtenerCtaAsync(string codproveedor, int codempresa)
        {
            return ServiceLocator.Provision.ObtenerCtaAsync(codproveedor, codempresa);
        }

        /// <summary>
        /// Returns an untyped table, with every column typed object as in ToDt.
        /// </summary>
        public DataTable IniciaProvision(int codempresa)
        {
            return ToDt(ServiceLocator.Provision.IniciaProvisionAsync(codempresa)
                .GetAwaiter().GetResult());
        }
        public async Task<DataTable> IniciaProvisionAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Provision.IniciaProvisionAsync(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Blocking version of ObtenerParaCalculoPagoAsync, with the same null-to-empty-array
        /// handling.
        /// </summary>
        public DataTable ObtenerParaCalculoPago(List<int> codprovisiones, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Provision.ObtenerParaCalculoPagoAsync((codprovisiones ?? new List<int>()).ToArray(), codempresa)
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Blocking version of ObtenerPaginadoAsync, with the same null-filter replacement.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroProvisionPaginado filtro, int codempresa)
        {
            var inputDto = new ProvisionPaginadoInputDto { Filtro = (filtro ?? new FiltroProvisionPaginado()).ToDto(), Codempresa = codempresa };
            return PaginadoToDs(ServiceLocator.Provision.ObtenerPaginadoAsync(inputDto).GetAwaiter().GetResult());
        }
        public async Task<DataSet> ObtenerPaginadoAsync(FiltroProvisionPaginado filtro, int codempresa)
        {
            var inputDto = new ProvisionPaginadoInputDto { Filtro = (filtro ?? new FiltroProvisionPaginado()).ToDto(), Codempresa = codempresa };
            return PaginadoToDs(await ServiceLocator.Provision.ObtenerPaginadoAsync(inputDto).ConfigureAwait(false));
        }

        /// <summary>
        /// The result always holds two tables in a fixed order, "Provisiones" first and "Metadatos"
        /// second, even when the result or one of its sections is null; in that case null columns
        /// and rows are handed to Build. The data table is typed with the grid map, and the
        /// metadata table is typed with TypedTableMaterializer.PaginationMetadataType.
        /// </summary>
        private static DataSet PaginadoToDs(ProvisionPaginadoResultDto result)
        {
            var ds = new DataSet();
            var principal = TypedTableMaterializer.Build(result?.Provisiones?.Columnas, result?.Provisiones?.Filas, TipoColumnaProvisionGrid, "Provisiones");
            ds.Tables.Add(principal);
            var meta = TypedTableMaterializer.Build(result?.Metadatos?.Columnas, result?.Metadatos?.Filas, TypedTableMaterializer.PaginationMetadataType, "Metadatos");
            ds.Tables.Add(meta);
            return ds;
        }

        /// <summary>
        /// The full snapshot sent by Agregar and Modificar: every property is copied as it
        /// currently stands.
        /// </summary>
        private ProvisionDto ToDto()
        {
            return new ProvisionDto
            {
                codprovision = codprovision,
                numerocomprobante = numerocomprobante,
                codretencion = codretencion,
                codproveedor = codproveedor,
                fecemis = fecemis,
                fecvenc = fecvenc,
                fecharegistro = fecharegistro,
                condpago = condpago,
                nrocontrol = nrocontrol,
                descripcion = descripcion,
                porcdescuento = porcdescuento,
                descuento = descuento,
                subtotal = subtotal,
                impuesto = impuesto,
                otro = otro,
                total = total,
                saldo = saldo,
                impuestostring = impuestostring,
                serie = serie,
                nrodoc = nrodoc,
                codempresa = codempresa,
                status = status,
                exento = exento,
                tarifaiva = tarifaiva,
                ice = ice,
                irbp = irbp,
                numeroplanillaimp = numeroplanillaimp,
                codsustento = codsustento,
                tipodoc = tipodoc,
                formadepago1 = formadepago1,
                formadepago2 = formadepago2,
                factura = factura,
                autorizacionFact = autorizacionFact,
                codtipodoc = codtipodoc,
                usuario = usuario,
                codprovisionFact = codprovisionFact,
                GALVEFEN = GALVEFEN,
                Aux = Aux
            };
        }

        /// <summary>
        /// A null DTO yields an empty table with no columns. Cells are matched to columns by
        /// position. For example, a row of 5 values against 4 columns drops the fifth value, while
        /// a row of 3 values leaves the fourth cell at DBNull. Null values after Unwrap are stored
        /// as DBNull.Value.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            // Columnas object sin tipado; nombres repetidos se desduplican con AddDedup.
            var dt = new DataTable();
            if (dto == null) return dt;

            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));

            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        // Columnas clave (codprovision/saldo/total/fechas...) con tipo nativo; lo no mapeado sigue object/string.
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            // A null src passes null columns and rows to Build. The table name is left null,
            // unlike the "Provisiones" table in PaginadoToDs.
            return TypedTableMaterializer.Build(src?.Columnas, src?.Filas, TipoColumnaProvisionGrid, null);
        }

        /// <summary>
        /// Names go through TypedTableMaterializer.Normalize before matching, and the labels below
        /// are upper-case, so only names that normalize to exactly these forms get a type. A null
        /// return leaves the column type to Build. Note that PAGO1ID is int while PAGO1 is string,
        /// and amounts are decimal here even though the entity properties are double.
        /// </summary>
        private static Type TipoColumnaProvisionGrid(string nombre)
        {
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "CODIGO": case "CODPROVISION": case "PAGO1ID": case "PAGO2ID": case "PAGO3ID":
                case "COMPENSACIONID": case "PAGOSEXTRA": case "PLAZO":
                    return typeof(int);
                case "COMPENSACION": case "PAGOSDETALLE": case "TIPODOCSRI": case "PAGO1MEDIO":
                case "PAGO2MEDIO": case "PAGO3MEDIO": case "PAGO1": case "PAGO2": case "PAGO3":
                case "SUSTENTO": case "FORMAPAGO":
                    return typeof(string);
                case "TIENESALDO":
                    return typeof(bool);
                case "FECEMIS": case "FECHA":
                    return typeof(DateTime);
                case "SALDO": case "TOTAL": case "IMPUESTO": case "SUBTOTAL": case "RETENIDO":
                case "DESCUENTO": case "OTRO":
                    return typeof(decimal);
                default: return null;
            }
        }

        // JsonElement -> valor simple; cualquier otro valor se devuelve tal cual.
        private static object Unwrap(object v)
        {
            // Null passes through as null; ToDt then stores it as DBNull.
            if (v == null)
                return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        {
                            // The string is read first so it can be returned unchanged when it is
                            // not a date.
                            var s = je.GetString();
                            // Any JSON string that TryGetDateTime accepts as an ISO 8601 date
                            // becomes a DateTime, so a text column holding date-shaped text ends
                            // up with mixed value types.
                            if (je.TryGetDateTime(out var dt)) return dt;
                            return s;
                        }
                    case JsonValueKind.Number:
                        // Integers come back as long, not int; for example, 12 gives 12L, and 12.5
                        // fails TryGetInt64 and returns the double 12.5.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        // A number that fits neither long nor double is kept as its raw JSON text.
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null:
                        return null;
                    // Objects, arrays and any other kinds come back as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            // Values that are not JsonElement are returned unchanged, so already-converted values
            // are not touched.
            return v;
        }
    }
}
