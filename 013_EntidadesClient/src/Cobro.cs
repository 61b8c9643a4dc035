/*
 * Client-side entity for a payment record that sends almost every operation through
 * ServiceLocator.Cobro, in an awaitable form and in a blocking twin that waits with
 * GetAwaiter().GetResult(). Methods such as Agregar, Modificar and ModificarComentario build their
 * input DTOs from the current property values, so those properties must be filled first. They can
 * be set by hand, or loaded by the (int, int) constructor or CreateAsync, which copy a service DTO
 * in through CopyFrom. Tabular results arrive as a CobroTablaDto of column names and rows of
 * loosely typed cells. TablaToDtTipado turns each cell into a CLR value through Unwrap and then
 * builds a DataTable for the caller. Most other methods take their keys as parameters and neither
 * read nor change instance state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Holds one payment's header values. The string properties start as empty strings, and every
    /// DTO builder coalesces them to "" again, so a caller that sets one to null still never sends
    /// null for codcliente, descripcion, codvendedor or sucursal.
    /// </summary>
    public class Cobro
    {
        /// <summary>
        /// Together with codempresa this forms the lookup key for loading. After a lookup that
        /// finds no row, it is zero rather than the requested value.
        /// </summary>
        public int codcobro { get; set; }
        public string codcliente { get; set; } = "";
        /// <summary>
        /// A freshly constructed instance holds DateTime.MinValue here. A lookup that finds no row
        /// instead sets the fixed date parsed in ResetToDefaults, so the two empty states can be
        /// told apart by this field.
        /// </summary>
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public double montototal { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// Copied from the service on load and sent by Agregar, but not part of the Modificar DTO.
        /// Changing it and then calling Modificar does not send it.
        /// </summary>
        public int anulado { get; set; }
        public string codvendedor { get; set; } = "";
        public string sucursal { get; set; } = "";
        /// <summary>
        /// Sent only by Agregar/AgregarAsync; no update DTO in this class carries it.
        /// </summary>
        public int recaudacion { get; set; }
        /// <summary>
        /// Filled by CopyFrom on load but never sent by Agregar or Modificar. Within this class the
        /// flag reaches the service only through ActualizaMultiplesFacturas, which takes its keys
        /// as parameters and does not read this property.
        /// </summary>
        public int multiplesFacturas { get; set; }

        // =====================================================
        // Async API
        // =====================================================

        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Cobro.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// ConfigureAwait(false) lets the TablaToDtTipado conversion run on a thread-pool thread
        /// instead of the caller's context. The caller's own await still resumes on its own
        /// context, such as the WinForms UI thread.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerTodos(codempresa).ConfigureAwait(false));

        /// <summary>
        /// This overload takes only the company; filtered paging with page number and page size is
        /// handled by the synchronous ObtenerTodosPaginado overload with out totalpaginas.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerTodosPaginado(codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> CobrosMultiplesFacturasAsync(int numero, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.CobrosMultiplesFacturas(numero, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int codcobro, int codempresa)
            => await ServiceLocator.Cobro.ExisteReg(codcobro, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Overload that adds the client to the existence check; a null codcliente is sent as an
        /// empty string.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int codcobro, string codcliente, int codempresa)
            => await ServiceLocator.Cobro.ExisteRegPorCliente(codcobro, codcliente ?? "", codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.Cobro.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<double> ObtenerMontoCobradoAsync(string forma, int codfactura, int codempresa)
            => await ServiceLocator.Cobro.ObtenerMontoCobrado(forma ?? "", codfactura, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<string> ObtenerCodbancoAsync(string codcuenta, int codempresa)
            => await ServiceLocator.Cobro.ObtenerCodbanco(codcuenta ?? "", codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<DataTable> ObtenerFacturasAplicadasCobroAsync(int codcobro, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerFacturasAplicadasCobro(codcobro, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerFormasPagoCobroExtendidoAsync(int codcobro, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerFormasPagoCobroExtendido(codcobro, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerRetencionesCobroAsync(int codcobro, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerRetencionesCobro(codcobro, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerCobrosPorFacturaExtendidoAsync(int codfactura, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerCobrosPorFacturaExtendido(codfactura, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosCrucesAsync(int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerTodosCruces(codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerDetalleDocumccAsync(int codcobro, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerDetalleDocumcc(codcobro, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerDetalleFormasAsync(int codcobro, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Cobro.ObtenerDetalleFormas(codcobro, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Returns decimal, while ObtenerMontoCobradoAsync returns double, so combining the two
        /// amounts needs an explicit conversion.
        /// </summary>
        public async System.Threading.Tasks.Task<decimal> ObtenerMontoAbonoDetalleAsync(int registro, int codcobro, int codempresa)
            => await ServiceLocator.Cobro.ObtenerMontoAbonoDetalle(registro, codcobro, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The input DTO is forwarded unchanged, with no null check or defaulting in this class.
        /// </summary>
        public async System.Threading.Tasks.Task<VerificarSaldoCobroResultDto> VerificarSaldoCobroAsync(VerificarSaldoCobroInputDto input)
            => await ServiceLocator.Cobro.VerificarSaldoCobro(input).ConfigureAwait(false);

        /// <summary>
        /// Builds the insert DTO from the instance's current properties. codcobro is sent exactly
        /// as held, and multiplesFacturas is not part of the DTO. The synchronous Agregar builds
        /// the same shape, so a new field must be added to both.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync()
            => await ServiceLocator.Cobro.Agregar(new CobroAgregarInputDto
            {
                codcobro = this.codcobro,
                codcliente = this.codcliente ?? "",
                fecha = this.fecha,
                descripcion = this.descripcion ?? "",
                montototal = this.montototal,
                codempresa = this.codempresa,
                anulado = this.anulado,
                codvendedor = this.codvendedor ?? "",
                recaudacion = this.recaudacion,
                sucursal = this.sucursal ?? ""
            }).ConfigureAwait(false);

        /// <summary>
        /// Sends codvendedor, codcliente, fecha, descripcion, sucursal and montototal keyed by
        /// codcobro and codempresa. anulado, recaudacion and multiplesFacturas are not in this DTO,
        /// so edits to them on the instance are not sent.
        /// </summary>
        public async System.Threading.Tasks.Task ModificarAsync()
            => await ServiceLocator.Cobro.Modificar(new CobroModificarInputDto
            {
                codcobro = this.codcobro,
                codvendedor = this.codvendedor ?? "",
                codcliente = this.codcliente ?? "",
                fecha = this.fecha,
                descripcion = this.descripcion ?? "",
                sucursal = this.sucursal ?? "",
                montototal = this.montototal,
                codempresa = this.codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Narrower update that carries only fecha, descripcion and sucursal for the key held in
        /// codcobro and codempresa.
        /// </summary>
        public async System.Threading.Tasks.Task ModificarComentarioAsync()
            => await ServiceLocator.Cobro.ModificarComentario(new CobroModificarComentarioInputDto
            {
                fecha = this.fecha,
                descripcion = this.descripcion ?? "",
                sucursal = this.sucursal ?? "",
                codcobro = this.codcobro,
                codempresa = this.codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// The amount comes in as a parameter, but the keys come from the instance, so codcobro and
        /// codempresa must already be set or loaded.
        /// </summary>
        public async System.Threading.Tasks.Task ModificarOtrosIngresosAsync(int otros)
            => await ServiceLocator.Cobro.ModificarOtrosIngresos(new CobroModificarOtrosIngresosInputDto
            {
                otros = otros,
                codcobro = this.codcobro,
                codempresa = this.codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Unlike ModificarAsync, the keys here are parameters and not instance values. The
        /// instance's own multiplesFacturas property is neither read nor updated by this call.
        /// </summary>
        public async System.Threading.Tasks.Task ActualizaMultiplesFacturasAsync(int esMultiFacturas, int codcobro, int codempresa)
            => await ServiceLocator.Cobro.ActualizaMultiplesFacturas(new CobroActualizaMultiplesFacturasInputDto
            {
                esMultiFacturas = esMultiFacturas,
                codcobro = codcobro,
                codempresa = codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Deletes by the given keys only; this instance's properties are left as they were, even
        /// when they describe the deleted record.
        /// </summary>
        public async System.Threading.Tasks.Task EliminarAsync(int codcobro, int codempresa)
            => await ServiceLocator.Cobro.Eliminar(codcobro, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The parameter named cobro is what travels as codcobro in the DTO; origen is coalesced to
        /// "" like the other strings.
        /// </summary>
        public async System.Threading.Tasks.Task ActualizarArqueoAsync(int codarqueo, string origen, int cobro, int codempresa)
            => await ServiceLocator.Cobro.ActualizarArqueo(new CobroActualizarArqueoInputDto
            {
                codarqueo = codarqueo,
                origen = origen ?? "",
                codcobro = cobro,
                codempresa = codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Four separate annul/revert calls follow (AnularCobro, AnularCobroMovimientos, its
        /// _Revertir variant and AnularCobroIntegrado); this class does not combine or order them,
        /// so any required sequence is up to the caller.
        /// </summary>
        public async System.Threading.Tasks.Task AnularCobroAsync(int codcobro, int codempresa)
            => await ServiceLocator.Cobro.AnularCobro(codcobro, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task AnularCobroMovimientosAsync(int codcobro, int codempresa)
            => await ServiceLocator.Cobro.AnularCobroMovimientos(codcobro, codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task AnularCobroMovimientos_RevertirAsync(int codcobro, int codempresa)
            => await ServiceLocator.Cobro.AnularCobroMovimientosRevertir(codcobro, codempresa).ConfigureAwait(false);

        /// <summary>
        /// motivo is forwarded as given, so unlike the other string parameters in this class it can
        /// reach the service as null.
        /// </summary>
        public async System.Threading.Tasks.Task AnularCobroIntegradoAsync(int codcobro, int codempresa, string motivo = null)
            => await ServiceLocator.Cobro.AnularCobroIntegrado(codcobro, codempresa, motivo).ConfigureAwait(false);

        /// <summary>
        /// Links a pago and a cobro by their codes with a value and date; only descripcion is
        /// defaulted, numeric arguments are forwarded unchecked.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarCruceAsync(int codempresa, int codpago, int codcobro, double valor, DateTime fecha, string descripcion)
            => await ServiceLocator.Cobro.AgregarCruce(new CobroCruceAgregarInputDto
            {
                codempresa = codempresa,
                codpago = codpago,
                codcobro = codcobro,
                valor = valor,
                fecha = fecha,
                descripcion = descripcion ?? ""
            }).ConfigureAwait(false);

        public async System.Threading.Tasks.Task EditarCruceAsync(int codcruce, int codempresa, DateTime fecha, string descrip, double valor)
            => await ServiceLocator.Cobro.EditarCruce(new CobroCruceEditarInputDto
            {
                codcruce = codcruce,
                codempresa = codempresa,
                fecha = fecha,
                descripcion = descrip ?? "",
                valor = valor
            }).ConfigureAwait(false);

        /// <summary>
        /// estado is coalesced to "" before sending; codcruce identifies the cruce to remove.
        /// </summary>
        public async System.Threading.Tasks.Task EliminarCruceAsync(int codcruce, int codempresa, string estado)
            => await ServiceLocator.Cobro.EliminarCruce(new CobroCruceEliminarInputDto
            {
                codcruce = codcruce,
                codempresa = codempresa,
                estado = estado ?? ""
            }).ConfigureAwait(false);

        /// <summary>
        /// Alta atomica de un cobro standalone en una sola llamada.
        /// </summary>
        public async System.Threading.Tasks.Task<CobroStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(CobroStandaloneAtomicoInputDto input)
            => await ServiceLocator.Cobro.AgregarStandaloneAtomicoAsync(input).ConfigureAwait(false);

        /// <summary>
        /// Alta atomica de un cobro global (multi-factura) en una sola llamada.
        /// </summary>
        public async System.Threading.Tasks.Task<CobroGlobalAtomicoResultDto> AgregarGlobalAtomicoAsync(CobroGlobalAtomicoInputDto input)
            => await ServiceLocator.Cobro.AgregarGlobalAtomicoAsync(input).ConfigureAwait(false);

        /// <summary>
        /// Both tipo and nrodocumento are coalesced to "" before the lookup, so a null document
        /// number is checked as an empty one.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TransferenciaRegistradaAsync(string tipo, string nrodocumento, int codempresa)
            => await ServiceLocator.Cobro.TransferenciaRegistradaCobro(tipo ?? "", nrodocumento ?? "", codempresa).ConfigureAwait(false);

        // ------------------------------------------------------------
        // Cruce de cuentas y Adelantos de Cliente
        // ------------------------------------------------------------

        /// <summary>
        /// Emite un cruce de cuentas atomicamente.
        /// </summary>
        public async System.Threading.Tasks.Task<CruceCuentasAtomicoResultDto> CruzarCuentasAtomicoAsync(CruceCuentasAtomicoInputDto input)
            => await ServiceLocator.Cobro.CruzarCuentasAtomicoAsync(input).ConfigureAwait(false);

        /// <summary>
        /// Returns the service's list as is, without any DataTable conversion, unlike the other
        /// query methods.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<CruceCuentasRelacionDto>> ObtenerRelacionesCruceAsync(int codempresa)
            => await ServiceLocator.Cobro.ObtenerRelacionesCruceAsync(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<CruceCuentasAnularResultDto> AnularCruceCuentasAtomicoAsync(CruceCuentasAnularInputDto input)
            => await ServiceLocator.Cobro.AnularCruceCuentasAtomicoAsync(input).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<AdelantoAtomicoResultDto> AgregarAdelantoAtomicoAsync(AdelantoAtomicoInputDto input)
            => await ServiceLocator.Cobro.AgregarAdelantoAtomicoAsync(input).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<AdelantoAnularResultDto> AnularAdelantoAtomicoAsync(AdelantoAnularInputDto input)
            => await ServiceLocator.Cobro.AnularAdelantoAtomicoAsync(input).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<AdelantoEditarResultDto> EditarAdelantoAtomicoAsync(AdelantoEditarInputDto input)
            => await ServiceLocator.Cobro.EditarAdelantoAtomicoAsync(input).ConfigureAwait(false);

        // =====================================================
        // Constructores para Async API
        // =====================================================

        private async System.Threading.Tasks.Task InitializeFromApiAsync(int codcobro, int codempresa)
        {
            // Non-positive keys skip the service call entirely and leave property defaults,
            // including fecha at DateTime.MinValue. For example, CreateAsync(0, 5) returns a blank
            // instance without contacting the service.
            if (codcobro <= 0 || codempresa <= 0) return;
            // Loads the single record for the key pair; the result is a CobroDto whose Top1Found
            // flag tells a found row from an empty answer.
            var r = await ServiceLocator.Cobro.Top1(codcobro, codempresa).ConfigureAwait(false);
            // A null result and a not-found result both go to ResetToDefaults, which also zeroes
            // codcobro and codempresa. For example, CreateAsync(15, 2) with no such row yields
            // codcobro 0, not 15, so callers can test codcobro > 0 to see whether a row was
            // loaded.
            if (r != null && r.Top1Found)
                CopyFrom(r);
            else
                ResetToDefaults();
        }

        /// <summary>
        /// Awaitable counterpart of the (int, int) constructor, with the same guard and the same
        /// found/not-found handling. It exists because a constructor cannot await the lookup
        /// itself.
        /// </summary>
        public static async System.Threading.Tasks.Task<Cobro> CreateAsync(int codcobro, int codempresa)
        {
            var instance = new Cobro();
            await instance.InitializeFromApiAsync(codcobro, codempresa).ConfigureAwait(false);
            return instance;
        }
        // =====================================================
        // Constructors (sync wrapper over async API)
        // =====================================================

        public Cobro() { }

        /// <summary>
        /// Performs the same load as CreateAsync but blocks the calling thread until Top1
        /// completes. GetResult rethrows the service's original exception, not an
        /// AggregateException, so a failed lookup surfaces as an exception from the constructor.
        /// </summary>
        public Cobro(int codcobro, int codempresa)
        {
            // Sync wrapper over async API
            if (codcobro <= 0 || codempresa <= 0) return;
            var r = ServiceLocator.Cobro.Top1(codcobro, codempresa).GetAwaiter().GetResult();
            if (r != null && r.Top1Found)
                CopyFrom(r);
            else
                ResetToDefaults();
        }

        // Copy DTO fields onto this instance's fields.
        private void CopyFrom(CobroDto d)
        {
            // Callers reach this only after checking r != null. Only the strings are
            // null-coalesced; numbers, the date and the flags are copied exactly as the DTO holds
            // them.
            this.codcobro = d.codcobro;
            this.codcliente = d.codcliente ?? "";
            this.fecha = d.fecha;
            this.descripcion = d.descripcion ?? "";
            this.montototal = d.montototal;
            this.codempresa = d.codempresa;
            this.anulado = d.anulado;
            this.codvendedor = d.codvendedor ?? "";
            this.sucursal = d.sucursal ?? "";
            this.recaudacion = d.recaudacion;
            this.multiplesFacturas = d.multiplesFacturas;
        }

        private void ResetToDefaults()
        {
            this.codcobro = 0;
            this.codcliente = "";
            // The date is parsed from a fixed string with Convert.ToDateTime, so not-found records
            // carry this value instead of DateTime.MinValue.
            this.fecha = Convert.ToDateTime("01/01/1901");
            this.descripcion = "";
            this.montototal = 0;
            // Company is cleared too, so after a failed load the instance no longer carries the
            // key that was requested.
            this.codempresa = 0;
            this.anulado = 0;
            this.codvendedor = "";
            this.sucursal = "";
            this.recaudacion = 0;
            this.multiplesFacturas = 0;
        }

        // =====================================================
        // Sync wrappers over async API
        // =====================================================

        public int CantReg(int codempresa) => ServiceLocator.Cobro.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Each synchronous wrapper from here on blocks until the service task finishes and
        /// rethrows its original exception through GetAwaiter().GetResult().
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginado(int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerTodosPaginado(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // The legacy strsql and strsql2 fragments are handed to LegacyPaginadoFilterParser
            // with the field names "codcobro" and "fecha". Only its Codigo, Fecha and Criterio
            // results are forwarded to the service.
            var parsed = LegacyPaginadoFilterParser.Parse(strsql, strsql2, "codcobro", "fecha");
            // Page number and page size are forwarded unchanged; this method does no range
            // checking on them.
            var result = ServiceLocator.Cobro.ObtenerTodosPaginadoBusqueda(new CobroPaginadoBusquedaInputDto
            {
                codempresa = codempresa,
                paginaSolicitada = paginasolicitada,
                registrosPagina = registrospagina,
                codcobro = parsed.Codigo,
                fecha = parsed.Fecha,
                criterio = parsed.Criterio
            }).GetAwaiter().GetResult();
            // A null service result yields zero total pages.
            totalpaginas = result?.TotalPaginas ?? 0;
            // With a null result, a newly constructed CobroTablaDto is converted instead of null,
            // so the caller still gets a DataTable.
            return TablaToDtTipado(result?.Tabla ?? new CobroTablaDto());
        }

        public DataTable CobrosMultiplesFacturas(int numero, int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.CobrosMultiplesFacturas(numero, codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(int codcobro, int codempresa)
            => ServiceLocator.Cobro.ExisteReg(codcobro, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(int codcobro, string codcliente, int codempresa)
            => ServiceLocator.Cobro.ExisteRegPorCliente(codcobro, codcliente ?? "", codempresa).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.Cobro.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Both out values fall back to 0 when the service returns null, so a 0/0 answer can mean
        /// either no result or a real first position.
        /// </summary>
        public void ObtenerPosicion(int codcobro, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var result = ServiceLocator.Cobro.ObtenerPosicion(codcobro, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = result?.Pagina ?? 0;
            fila = result?.Fila ?? 0;
        }

        public double ObtenerMontoCobrado(string forma, int codfactura, int codempresa)
            => ServiceLocator.Cobro.ObtenerMontoCobrado(forma ?? "", codfactura, codempresa).GetAwaiter().GetResult();

        public string ObtenerCodbanco(string codcuenta, int codempresa)
            => ServiceLocator.Cobro.ObtenerCodbanco(codcuenta ?? "", codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerFacturasAplicadasCobro(int codcobro, int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerFacturasAplicadasCobro(codcobro, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerFormasPagoCobroExtendido(int codcobro, int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerFormasPagoCobroExtendido(codcobro, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerRetencionesCobro(int codcobro, int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerRetencionesCobro(codcobro, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerCobrosPorFacturaExtendido(int codfactura, int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerCobrosPorFacturaExtendido(codfactura, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCruces(int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerTodosCruces(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDetalleDocumcc(int codcobro, int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerDetalleDocumcc(codcobro, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDetalleFormas(int codcobro, int codempresa)
            => TablaToDtTipado(ServiceLocator.Cobro.ObtenerDetalleFormas(codcobro, codempresa).GetAwaiter().GetResult());

        public decimal ObtenerMontoAbonoDetalle(int registro, int codcobro, int codempresa)
            => ServiceLocator.Cobro.ObtenerMontoAbonoDetalle(registro, codcobro, codempresa).GetAwaiter().GetResult();

        public VerificarSaldoCobroResultDto VerificarSaldoCobro(VerificarSaldoCobroInputDto input)
            => ServiceLocator.Cobro.VerificarSaldoCobro(input).GetAwaiter().GetResult();

        #region Public Methods (void) - Sync wrappers

        /// <summary>
        /// Same DTO shape as AgregarAsync, built from the current properties; keep the two builders
        /// in step when fields change.
        /// </summary>
        public void Agregar()
            => ServiceLocator.Cobro.Agregar(new CobroAgregarInputDto
            {
                codcobro = this.codcobro,
                codcliente = this.codcliente ?? "",
                fecha = this.fecha,
                descripcion = this.descripcion ?? "",
                montototal = this.montototal,
                codempresa = this.codempresa,
                anulado = this.anulado,
                codvendedor = this.codvendedor ?? "",
                recaudacion = this.recaudacion,
                sucursal = this.sucursal ?? ""
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Same fields as ModificarAsync; anulado, recaudacion and multiplesFacturas are again not
        /// sent.
        /// </summary>
        public void Modificar()
            => ServiceLocator.Cobro.Modificar(new CobroModificarInputDto
            {
                codcobro = this.codcobro,
                codvendedor = this.codvendedor ?? "",
                codcliente = this.codcliente ?? "",
                fecha = this.fecha,
                descripcion = this.descripcion ?? "",
                sucursal = this.sucursal ?? "",
                montototal = this.montototal,
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();

        public void ModificarComentario()
            => ServiceLocator.Cobro.ModificarComentario(new CobroModificarComentarioInputDto
            {
                fecha = this.fecha,
                descripcion = this.descripcion ?? "",
                sucursal = this.sucursal ?? "",
                codcobro = this.codcobro,
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();

        public void ModificarOtrosIngresos(int otros)
            => ServiceLocator.Cobro.ModificarOtrosIngresos(new CobroModificarOtrosIngresosInputDto
            {
                otros = otros,
                codcobro = this.codcobro,
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();

        public void ActualizaMultiplesFacturas(int esMultiFacturas, int codcobro, int codempresa)
            => ServiceLocator.Cobro.ActualizaMultiplesFacturas(new CobroActualizaMultiplesFacturasInputDto
            {
                esMultiFacturas = esMultiFacturas,
                codcobro = codcobro,
                codempresa = codempresa
            }).GetAwaiter().GetResult();

        public void Eliminar(int codcobro, int codempresa)
            => ServiceLocator.Cobro.Eliminar(codcobro, codempresa).GetAwaiter().GetResult();

        public void ActualizarArqueo(int codarqueo, string origen, int cobro, int codempresa)
            => ServiceLocator.Cobro.ActualizarArqueo(new CobroActualizarArqueoInputDto
            {
                codarqueo = codarqueo,
                origen = origen ?? "",
                codcobro = cobro,
                codempresa = codempresa
            }).GetAwaiter().GetResult();

        public void AnularCobro(int codcobro, int codempresa)
            => ServiceLocator.Cobro.AnularCobro(codcobro, codempresa).GetAwaiter().GetResult();

        public void AnularCobroMovimientos(int codcobro, int codempresa)
            => ServiceLocator.Cobro.AnularCobroMovimientos(codcobro, codempresa).GetAwaiter().GetResult();

        public void AnularCobroMovimientos_Revertir(int codcobro, int codempresa)
            => ServiceLocator.Cobro.AnularCobroMovimientosRevertir(codcobro, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// resultado is 0 when the service returns null, so a caller cannot tell a null answer from
        /// a returned 0.
        /// </summary>
        public void ActivarCobro(int codcobro, int codempresa, out int resultado)
        {
            var result = ServiceLocator.Cobro.ActivarCobro(codcobro, codempresa).GetAwaiter().GetResult();
            resultado = result?.Resultado ?? 0;
        }

        public void AnularCobroIntegrado(int codcobro, int codempresa, string motivo = null)
            => ServiceLocator.Cobro.AnularCobroIntegrado(codcobro, codempresa, motivo).GetAwaiter().GetResult();

        public void ActivarCobroIntegrado(int codcobro, int codempresa, out int resultado)
        {
            var result = ServiceLocator.Cobro.ActivarCobroIntegrado(codcobro, codempresa).GetAwaiter().GetResult();
            resultado = result?.Resultado ?? 0;
        }

        /// <summary>
        /// The null fallbacks differ from the other activation wrappers: resultado becomes 1 rather
        /// than 0, mensaje gets a fixed explanatory text, and numeroComprobante becomes 0.
        /// </summary>
        public void ActivarCobroIntegradoContable(int codcobro, int codempresa, out int resultado, out string mensaje, out int numeroComprobante)
        {
            var result = ServiceLocator.Cobro.ActivarCobroIntegradoContable(codcobro, codempresa).GetAwaiter().GetResult();
            resultado = result?.Resultado ?? 1;
            mensaje = result?.Mensaje ?? "La activacion contable del cobro no devolvio un resultado valido.";
            numeroComprobante = result?.NumeroComprobante ?? 0;
        }

        /// <summary>
        /// Same fallback pattern as ActivarCobro: a null service result yields resultado 0.
        /// </summary>
        public void DocumccVerificaANU(int codcobro, int codempresa, out int resultado)
        {
            var result = ServiceLocator.Cobro.DocumccVerificaANU(codcobro, codempresa).GetAwaiter().GetResult();
            resultado = result?.Resultado ?? 0;
        }

        public void AgregarCruce(int codempresa, int codpago, int codcobro, double valor, DateTime fecha, string descripcion)
            => ServiceLocator.Cobro.AgregarCruce(new CobroCruceAgregarInputDto
            {
                codempresa = codempresa,
                codpago = codpago,
                codcobro = codcobro,
                valor = valor,
                fecha = fecha,
                descripcion = descripcion ?? ""
            }).GetAwaiter().GetResult();

        public void EditarCruce(int codcruce, int codempresa, DateTime fecha, string descrip, double valor)
            => ServiceLocator.Cobro.EditarCruce(new CobroCruceEditarInputDto
            {
                codcruce = codcruce,
                codempresa = codempresa,
                fecha = fecha,
                descripcion = descrip ?? "",
                valor = valor
            }).GetAwaiter().GetResult();

        public void EliminarCruce(int codcruce, int codempresa, string estado)
            => ServiceLocator.Cobro.EliminarCruce(new CobroCruceEliminarInputDto
            {
                codcruce = codcruce,
                codempresa = codempresa,
                estado = estado ?? ""
            }).GetAwaiter().GetResult();

        public void AnularFormadePago(int numcobros)
        {
        }

        /// <summary>
        /// Sync wrapper para el alta atomica de un cobro standalone.
        /// </summary>
        public CobroStandaloneAtomicoResultDto AgregarStandaloneAtomico(CobroStandaloneAtomicoInputDto input)
            => ServiceLocator.Cobro.AgregarStandaloneAtomicoAsync(input).GetAwaiter().GetResult();

        /// <summary>
        /// Sync wrapper para el alta atomica de un cobro global (multi-factura).
        /// </summary>
        public CobroGlobalAtomicoResultDto AgregarGlobalAtomico(CobroGlobalAtomicoInputDto input)
            => ServiceLocator.Cobro.AgregarGlobalAtomicoAsync(input).GetAwaiter().GetResult();

        /// <summary>
        /// Calls a newly constructed CobroApiClient directly instead of going through
        /// ServiceLocator.Cobro. The key is passed unchanged and the bool result is returned as
        /// given.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            var client = new Entidades.Client.CobroApiClient();
            return client.ConfirmarAplicacionDurable(idempotencyKey);
        }

        public bool TransferenciaRegistrada(string tipo, string nrodocumento, int codempresa)
            => ServiceLocator.Cobro.TransferenciaRegistradaCobro(tipo ?? "", nrodocumento ?? "", codempresa).GetAwaiter().GetResult();

        // ------------------------------------------------------------
        // Cruce de cuentas y Adelantos de Cliente
        // ------------------------------------------------------------

        public CruceCuentasAtomicoResultDto CruzarCuentasAtomico(CruceCuentasAtomicoInputDto input)
            => ServiceLocator.Cobro.CruzarCuentasAtomicoAsync(input).GetAwaiter().GetResult();

        /// <summary>
        /// Pass-through wrappers for the cruce and adelanto operations: each input DTO goes to the
        /// service unchanged, and its result DTO is returned without checks.
        /// </summary>
        public CruceCuentasAnularResultDto AnularCruceCuentasAtomico(CruceCuentasAnularInputDto input)
            => ServiceLocator.Cobro.AnularCruceCuentasAtomicoAsync(input).GetAwaiter().GetResult();

        public AdelantoAtomicoResultDto AgregarAdelantoAtomico(AdelantoAtomicoInputDto input)
            => ServiceLocator.Cobro.AgregarAdelantoAtomicoAsync(input).GetAwaiter().GetResult();

        public AdelantoAnularResultDto AnularAdelantoAtomico(AdelantoAnularInputDto input)
            => ServiceLocator.Cobro.AnularAdelantoAtomicoAsync(input).GetAwaiter().GetResult();

        public AdelantoEditarResultDto EditarAdelantoAtomico(AdelantoEditarInputDto input)
            => ServiceLocator.Cobro.EditarAdelantoAtomicoAsync(input).GetAwaiter().GetResult();

        #endregion Public Methods (void)

        #region Private Methods

        /// <summary>
        /// Untyped conversion: every column is typed object, so no column is ever given the string
        /// type that TablaToDtTipado can choose.
        /// </summary>
        private static DataTable TablaToDt(CobroTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in t.Filas)
            {
                var dr = dt.NewRow();
                // Cells beyond the column count are ignored. A short row leaves its trailing
                // columns at the new row's default, which is DBNull.
                for (int i = 0; i < t.Columnas.Count && i < row.Count; i++)
                    dr[i] = Unwrap(row[i]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Marks the filled rows as Unchanged, so a later GetChanges on the table reports only
            // edits made by the caller.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Works in two passes: every row is unwrapped first, so that each column's type can be
        /// chosen from real values before any column is created.
        /// </summary>
        private static DataTable TablaToDtTipado(CobroTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            // The number of column names fixes the row width. Longer rows are truncated, and
            // shorter ones keep null in their missing slots, which later becomes DBNull.
            int cols = src.Columnas.Count;
            var unwrapped = new List<object[]>();
            foreach (var row in src.Filas)
            {
                var arr = new object[cols];
                for (int i = 0; i < cols && i < row.Count; i++)
                    arr[i] = Unwrap(row[i]);
                unwrapped.Add(arr);
            }
            // A column is typed string when its first non-null value is a string or when it has no
            // non-null value at all; otherwise it is typed object. For example, [null, "A"] gives
            // string, [null, 7L, "x"] gives object, and [null, null] gives string.
            for (int i = 0; i < cols; i++)
            {
                bool hasValue = false;
                bool isString = false;
                foreach (var arr in unwrapped)
                {
                    // Only the first non-null value decides the column type. Because Unwrap turns
                    // date-like strings into DateTime, a column whose first value parses as a date
                    // is typed object and not string.
                    if (arr[i] != null) { hasValue = true; isString = arr[i] is string; break; }
                }
                dt.Columns.AddDedup(src.Columnas[i], isString || !hasValue ? typeof(string) : typeof(object));
            }
            foreach (var arr in unwrapped)
            {
                var dr = dt.NewRow();
                // DataTable stores missing values as DBNull.Value, so callers must test cells with
                // IsNull or DBNull rather than comparing them to null.
                for (int i = 0; i < cols; i++) dr[i] = arr[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Rows are accepted here for the same reason as in TablaToDt, so the caller starts
            // from a table with no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns one cell into a plain CLR value. Cells deserialized into object by
        /// System.Text.Json arrive as JsonElement, which DataTable cells and callers cannot use
        /// directly.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return null;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.String:
                        // TryGetDateTime succeeds only for ISO 8601 formatted text. Any other
                        // string, for example "abc", comes back as a string.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return je.GetString();
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come back as Int64 whatever width the service used. For
                        // example, 42 becomes long 42, while 3.5 fails TryGetInt64 and becomes
                        // double 3.5. A number that fits neither type is returned as its raw text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    // Objects, arrays and other kinds are returned as their raw JSON text, not
                    // parsed further.
                    default: return je.GetRawText();
                }
            }
            // Values that are not JsonElement, including ones already typed by the deserializer,
            // pass through unchanged.
            return v;
        }

        #endregion Private Methods
    }
}
