/*
 * Wraps one bank movement record and the remote movement service reached through
 * ServiceLocator.MovimientoBanco. It keeps the record's fields as properties and turns service
 * responses into ADO.NET DataTable, DataRow and DataSet objects. An instance is filled by
 * InitializeFromApiAsync, through CreateAsync or the two-argument constructor. Write calls send
 * the current property values, so those properties must be set before Agregar, Modificar or
 * ModificarConciliado. Read calls send null string arguments as "" and convert tabular replies
 * with TablaToDt, TablaToDtTipado, FilaToRow or PaginadoToDs, which unwrap JsonElement cells. Most
 * async methods have a synchronous twin that blocks on GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Globalization;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Most service methods take codempresa as an argument and ignore the property of the same
    /// name. The exceptions are the write calls that build their input from this instance and
    /// ModificarConciliado, which read this.codempresa.
    /// </summary>
    public class MovimientoBanco
    {
        /// <summary>
        /// Loads through Top1 and copies the fields only when the reply is non-null and existe is
        /// true. Otherwise the instance keeps its current values, which after construction are the
        /// defaults, so a missing record gives codmovimiento 0 and empty strings rather than an
        /// exception. Null strings in the reply become "" to keep the non-null rule the constructor
        /// sets up.
        /// </summary>
        private async Task InitializeFromApiAsync(int codmovimiento, int codempresa)
        {
            // ConfigureAwait(false) lets the continuation resume off the caller's synchronization
            // context, which the blocking GetResult in the two-argument constructor depends on.
            var dto = await ServiceLocator.MovimientoBanco.Top1(codmovimiento, codempresa).ConfigureAwait(false);
            if (dto != null && dto.existe)
            {
                this.codmovimiento = dto.codmovimiento;
                this.codcuentabancaria = dto.codcuentabancaria ?? "";
                this.codtipo = dto.codtipo ?? "";
                this.fecha = dto.fecha;
                this.fechainc = dto.fechainc;
                this.fechaRegistro = dto.fechaRegistro;
                this.descripcion = dto.descripcion ?? "";
                this.documento = dto.documento ?? "";
                this.monto = dto.monto;
                this.origen = dto.origen ?? "";
                this.nroorigen = dto.nroorigen;
                this.itf = dto.itf;
                this.codempresa = dto.codempresa;
                this.codcuentaingresoegreso = dto.codcuentaingresoegreso ?? "";
                this.anulado = dto.anulado;
                this.conciliado = dto.conciliado;
                this.conciliado2 = dto.conciliado2;
                this.fechaconciliado = dto.fechaconciliado;
                this.dui = dto.dui ?? "";
                this.gasto = dto.gasto ?? "";
                this.centro = dto.centro ?? "";
                this.codsucursal = dto.codsucursal ?? "";
                this.aux = dto.aux ?? "";
            }
        }

        /// <summary>
        /// Async factory that awaits the load instead of blocking. The returned instance is never
        /// null, even when no record matched.
        /// </summary>
        public static async Task<MovimientoBanco> CreateAsync(int codmovimiento, int codempresa)
        {
            // The parameterless constructor sets the defaults before the load, so fields the reply
            // does not fill stay at those defaults.
            var instance = new MovimientoBanco();
            await instance.InitializeFromApiAsync(codmovimiento, codempresa).ConfigureAwait(false);
            return instance;
        }

        public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.MovimientoBanco.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Column types are picked from the data by TablaToDtTipado. A null reply gives an empty
        /// table with no columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) => TablaToDtTipado(await ServiceLocator.MovimientoBanco.ObtenerTodos(codempresa).ConfigureAwait(false));

        /// <summary>
        /// A null origen goes out as "". Every string parameter in the methods below follows the
        /// same rule.
        /// </summary>
        public async Task<DataTable> ObtenerTodosOrigenAsync(string origen, int nroOrigen, int codempresa) => TablaToDtTipado(await ServiceLocator.MovimientoBanco.ObtenerTodosOrigen(origen ?? "", nroOrigen, codempresa).ConfigureAwait(false));

        public async Task<bool> TieneComprobanteReversadoBANAsync(int codmovimiento, int codempresa) => await ServiceLocator.MovimientoBanco.TieneComprobanteReversadoBAN(codmovimiento, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Returns null rather than an empty row when the service reports no match (see FilaToRow),
        /// so callers must null-check the result.
        /// </summary>
        public async Task<DataRow> ObtenerParReversoSiExisteAsync(int codmovimientoActual, int codempresa) => FilaToRow(await ServiceLocator.MovimientoBanco.ObtenerParReversoSiExiste(codmovimientoActual, codempresa).ConfigureAwait(false));

        public async Task<DataRow> ObtenerDocumentoOriginalSiEsReversoAsync(int codmovimientoActual, int codempresa) => FilaToRow(await ServiceLocator.MovimientoBanco.ObtenerDocumentoOriginalSiEsReverso(codmovimientoActual, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Both codcuenta and codtipo go out as "" when null. incluirPendientesPrevios defaults to
        /// false here and in the synchronous twin.
        /// </summary>
        public async Task<DataTable> ObtenerTodosPaginadoConciliacionAsync(string codcuenta, int mes, int ano, int codempresa, int paginasolicitada, int registrospagina, string codtipo, bool incluirPendientesPrevios = false) => TablaToDtTipado(await ServiceLocator.MovimientoBanco.ObtenerTodosPaginadoConciliacion(codcuenta ?? "", mes, ano, codempresa, paginasolicitada, registrospagina, codtipo ?? "", incluirPendientesPrevios).ConfigureAwait(false));

        /// <summary>
        /// Overload of ObtenerTodosAsync by sucursal, which maps to a different service call,
        /// ObtenerTodosPorSucursal.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string sucursal, int codempresa) => TablaToDtTipado(await ServiceLocator.MovimientoBanco.ObtenerTodosPorSucursal(sucursal ?? "", codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosPorRelacionarAsync(string sucursal, int codempresa) => TablaToDtTipado(await ServiceLocator.MovimientoBanco.ObtenerTodosPorRelacionar(sucursal ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// Uses TablaToDt, so every column is typed object, unlike the neighbouring reads that use
        /// TablaToDtTipado.
        /// </summary>
        public async Task<DataTable> ObtenerMovimientoAsync(int codmovimiento, int codempresa) => TablaToDt(await ServiceLocator.MovimientoBanco.ObtenerMovimiento(codmovimiento, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodos_NoANUAsync(string sucursal, int codempresa) => TablaToDtTipado(await ServiceLocator.MovimientoBanco.ObtenerTodosNoANU(sucursal ?? "", codempresa).ConfigureAwait(false));

        public async Task<int> ObtenerNumeroAsync(int codempresa) => await ServiceLocator.MovimientoBanco.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async Task AnularMovimientoBancoAsync(int codmovimiento, int codempresa) => await ServiceLocator.MovimientoBanco.AnularMovimientoBanco(codmovimiento, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int codmovimiento, int codempresa) => await ServiceLocator.MovimientoBanco.ExisteReg(codmovimiento, codempresa).ConfigureAwait(false);

        /// <summary>
        /// BuildAgregarInput copies every property except fechainc, fechaRegistro, conciliado2 and
        /// fechaconciliado, turning null strings into "". AgregarSp, Agregar2 and Modificar send
        /// the same input, so those four fields never travel on a write.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.MovimientoBanco.Agregar(BuildAgregarInput()).ConfigureAwait(false);

        public async Task AgregarSpAsync() => await ServiceLocator.MovimientoBanco.AgregarSp(BuildAgregarInput()).ConfigureAwait(false);

        /// <summary>
        /// Returns the new id as a one-row table with a single int column, codmov. The value is 0
        /// when the service returns null, so a caller reading Rows[0]["codmov"] always finds a row.
        /// </summary>
        public async Task<DataTable> Agregar2Async()
        {
            var creado = await ServiceLocator.MovimientoBanco.Agregar2(BuildAgregarInput()).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codmov", typeof(int));
            dt.Rows.Add(creado?.codmov ?? 0);
            return dt;
        }

        public async Task ModificarAsync() => await ServiceLocator.MovimientoBanco.Modificar(BuildAgregarInput()).ConfigureAwait(false);

        /// <summary>
        /// Reads codmovimiento, conciliado and codempresa from the instance rather than from
        /// parameters, so those properties must be set first.
        /// </summary>
        public async Task ModificarConciliadoAsync() => await ServiceLocator.MovimientoBanco.ModificarConciliado(codmovimiento, conciliado, codempresa).ConfigureAwait(false);

        public async Task ModificarOrigenAsync(string origen, int numorigen, int codmovi, int codempresa) => await ServiceLocator.MovimientoBanco.ModificarOrigen(origen ?? "", numorigen, codmovi, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The movement id is a string here, while most other methods take it as an int. A null
        /// codmov goes out as "".
        /// </summary>
        public async Task ModificarConciliado2Async(int conciliado, string codmov, DateTime fechaconcil, int codempresa) => await ServiceLocator.MovimientoBanco.ModificarConciliado2(new MovimientoBancoModificarConciliado2InputDto { conciliado = conciliado, codmov = codmov ?? "", fechaconcil = fechaconcil, codempresa = codempresa }).ConfigureAwait(false);

        public async Task EliminarAsync(int codmovimiento, int codempresa) => await ServiceLocator.MovimientoBanco.Eliminar(codmovimiento, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerConsultaBancoAsync(string fecha, int codempresa) => await ServiceLocator.MovimientoBanco.ObtenerConsultaBanco(fecha ?? "", codempresa).ConfigureAwait(false);

        public async Task<double> ObtenerSaldoAsync(string codcuenta, int codempresa) => await ServiceLocator.MovimientoBanco.ObtenerSaldo(codcuenta ?? "", codempresa).ConfigureAwait(false);

        /// <summary>
        /// TablaToDt again, so every column is object. The movement id is passed as a string.
        /// </summary>
        public async Task<DataTable> ObtenerDatosProveedorAsync(string codmovimiento, int codempresa) => TablaToDt(await ServiceLocator.MovimientoBanco.ObtenerDatosProveedor(codmovimiento ?? "", codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerMovimientosRealizadosAsync(int codempresa) => TablaToDtTipado(await ServiceLocator.MovimientoBanco.ObtenerMovimientosRealizados(codempresa).ConfigureAwait(false));

        public async Task AgregarProveedorAsync(string codproveedor, string codcompra, int codmovimiento, int codempresa, double monto) => await ServiceLocator.MovimientoBanco.AgregarProveedor(codproveedor ?? "", codcompra ?? "", codmovimiento, codempresa, monto).ConfigureAwait(false);

        public async Task SaldoImportacionAsync(int codcompra, int codempresa, double monto, string op) => await ServiceLocator.MovimientoBanco.SaldoImportacion(codcompra, codempresa, monto, op ?? "").ConfigureAwait(false);

        public async Task ActualizarComentarioAsync(string codcuenta, string guiaAe, string comentario, string documento, DateTime fech, int movimiento, int codempresa) => await ServiceLocator.MovimientoBanco.ActualizarComentario(new MovimientoBancoActualizarComentarioInputDto { codcuenta = codcuenta ?? "", guiaAe = guiaAe ?? "", comentario = comentario ?? "", documento = documento ?? "", fech = fech, movimiento = movimiento, codempresa = codempresa }).ConfigureAwait(false);

        public async Task ModificarDatosAsync(DateTime fech, string fechac, string codcuentabancaria, int movim, int codpago, int codempresa, string documento, string beneficiario) => await ServiceLocator.MovimientoBanco.ModificarDatos(new MovimientoBancoModificarDatosInputDto { fech = fech, fechac = fechac ?? "", codcuentabancaria = codcuentabancaria ?? "", movim = movim, codpago = codpago, codempresa = codempresa, documento = documento ?? "", beneficiario = beneficiario ?? "" }).ConfigureAwait(false);

        /// <summary>
        /// Passes input to the service unchanged, null included, and returns the service's result
        /// DTO as is.
        /// </summary>
        public async Task<MovimientoBancoStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(MovimientoBancoStandaloneAtomicoInputDto input)
        {
            return await ServiceLocator.MovimientoBanco.AgregarStandaloneAtomicoAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// A null filtro is replaced by a new default FiltroMovimientoBancoPaginado before ToDto,
        /// so the service always gets a filter object.
        /// </summary>
        public async Task<DataSet> ObtenerPaginadoAsync(FiltroMovimientoBancoPaginado filtro, int codempresa)
        {
            var dto = new MovimientoBancoPaginadoInputDto { Filtro = (filtro ?? new FiltroMovimientoBancoPaginado()).ToDto(), Codempresa = codempresa };
            // PaginadoToDs gives a DataSet holding the Movimientos and Metadatos tables even when
            // the reply is null.
            return PaginadoToDs(await ServiceLocator.MovimientoBanco.ObtenerPaginadoAsync(dto).ConfigureAwait(false));
        }

        /// <summary>
        /// Calls the same service method with the same input as AgregarSpAsync.
        /// </summary>
        public async Task AgregarSpConTransaccionAsync() => await ServiceLocator.MovimientoBanco.AgregarSp(BuildAgregarInput()).ConfigureAwait(false);

        public async Task AnularMovimientoBancoConTransaccionAsync(int codmovimiento, int codempresa) => await ServiceLocator.MovimientoBanco.AnularMovimientoBanco(codmovimiento, codempresa).ConfigureAwait(false);

        public async Task ModificarConTransaccionAsync() => await ServiceLocator.MovimientoBanco.Modificar(BuildAgregarInput()).ConfigureAwait(false);

        public async Task ModificarOrigenConTransaccionAsync(string origen, int numorigen, int codmovi, int codempresa) => await ServiceLocator.MovimientoBanco.ModificarOrigen(origen ?? "", numorigen, codmovi, codempresa).ConfigureAwait(false);

        // --- constructores ---

        public MovimientoBanco()
        {
            // Every string property starts as "" and every date at one fixed early value. A fresh
            // or not-found instance therefore never holds null strings, and BuildAgregarInput's ??
            // fallbacks matter only when a caller assigns null.
            codcuentabancaria = "";
            codtipo = "";
            descripcion = "";
            documento = "";
            origen = "";
            codcuentaingresoegreso = "";
            dui = "";
            gasto = "";
            centro = "";
            codsucursal = "";
            aux = "";
            fecha = new DateTime(1901, 1, 1);
            fechainc = new DateTime(1901, 1, 1);
            fechaRegistro = new DateTime(1901, 1, 1);
            fechaconciliado = new DateTime(1901, 1, 1);
        }

        /// <summary>
        /// Chains to the parameterless constructor for the defaults, then blocks until the load
        /// finishes. A missing record leaves those defaults in place.
        /// </summary>
        public MovimientoBanco(int codmovimiento, int codempresa) : this()
        {
            InitializeFromApiAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        }

        // --- Propiedades ---

        public int codmovimiento { get; set; }
        public string codcuentabancaria { get; set; }
        public string codtipo { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechainc { get; set; }
        public DateTime fechaRegistro { get; set; }
        public string descripcion { get; set; }
        public string documento { get; set; }
        public double monto { get; set; }
        public string origen { get; set; }
        public int nroorigen { get; set; }
        public double itf { get; set; }
        public int codempresa { get; set; }
        public string codcuentaingresoegreso { get; set; }
        public int anulado { get; set; }
        public int conciliado { get; set; }
        public int conciliado2 { get; set; }
        public DateTime fechaconciliado { get; set; }
        public string dui { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        public string codsucursal { get; set; }
        public string aux { get; set; }

        // --- metodos (wrappers sincronos sobre los *Async reales) ---

        public int CantReg(int codempresa) => CantRegAsync(codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// The synchronous wrappers block with GetAwaiter().GetResult(), which rethrows the
        /// original exception rather than wrapping it in an AggregateException.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa) => ObtenerTodosAsync(codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodosOrigen(string origen, int nroOrigen, int codempresa) => ObtenerTodosOrigenAsync(origen, nroOrigen, codempresa).GetAwaiter().GetResult();
        public bool TieneComprobanteReversadoBAN(int codmovimiento, int codempresa) => TieneComprobanteReversadoBANAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        public DataRow ObtenerParReversoSiExiste(int codmovimientoActual, int codempresa) => ObtenerParReversoSiExisteAsync(codmovimientoActual, codempresa).GetAwaiter().GetResult();
        public DataRow ObtenerDocumentoOriginalSiEsReverso(int codmovimientoActual, int codempresa) => ObtenerDocumentoOriginalSiEsReversoAsync(codmovimientoActual, codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodosPaginadoConciliacion(string codcuenta, int mes, int ano, int codempresa, int paginasolicitada, int registrospagina, string codtipo, bool incluirPendientesPrevios = false) => ObtenerTodosPaginadoConciliacionAsync(codcuenta, mes, ano, codempresa, paginasolicitada, registrospagina, codtipo, incluirPendientesPrevios).GetAwaiter().GetResult();
        public DataTable ObtenerTodos(string sucursal, int codempresa) => ObtenerTodosAsync(sucursal, codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodosPorRelacionar(string sucursal, int codempresa) => ObtenerTodosPorRelacionarAsync(sucursal, codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerMovimiento(int codmovimiento, int codempresa) => ObtenerMovimientoAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodos_NoANU(string sucursal, int codempresa) => ObtenerTodos_NoANUAsync(sucursal, codempresa).GetAwaiter().GetResult();
        public int ObtenerNumero(int codempresa) => ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        public void AnularMovimientoBanco(int codmovimiento, int codempresa) => AnularMovimientoBancoAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Calls the service directly and has no async twin. resultado is 0 when the service
        /// returns null, and otherwise the service's own resultado value.
        /// </summary>
        public void ActivarMovimientoBanco(int codmovimiento, int codempresa, out int resultado)
        {
            var r = ServiceLocator.MovimientoBanco.ActivarMovimientoBanco(codmovimiento, codempresa).GetAwaiter().GetResult();
            resultado = r?.resultado ?? 0;
        }
        public bool ExisteReg(int codmovimiento, int codempresa) => ExisteRegAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Agregar, AgregarSp, Agregar2 and Modificar all write from the current property values,
        /// so those properties must be filled before the call.
        /// </summary>
        public void Agregar() => AgregarAsync().GetAwaiter().GetResult();
        public void AgregarSp() => AgregarSpAsync().GetAwaiter().GetResult();
        public DataTable Agregar2() => Agregar2Async().GetAwaiter().GetResult();
        public void Modificar() => ModificarAsync().GetAwaiter().GetResult();
        /// <summary>
        /// Uses the instance's codmovimiento, conciliado and codempresa, as the async form does.
        /// </summary>
        public void ModificarConciliado() => ModificarConciliadoAsync().GetAwaiter().GetResult();
        public void ModificarOrigen(string origen, int numorigen, int codmovi, int codempresa) => ModificarOrigenAsync(origen, numorigen, codmovi, codempresa).GetAwaiter().GetResult();
        public void ModificarConciliado2(int conciliado, string codmov, DateTime fechaconcil, int codempresa) => ModificarConciliado2Async(conciliado, codmov, fechaconcil, codempresa).GetAwaiter().GetResult();
        public void Eliminar(int codmovimiento, int codempresa) => EliminarAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        public string ObtenerConsultaBanco(string fecha, int codempresa) => ObtenerConsultaBancoAsync(fecha, codempresa).GetAwaiter().GetResult();
        public double ObtenerSaldo(string codcuenta, int codempresa) => ObtenerSaldoAsync(codcuenta, codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerDatosProveedor(string codmovimiento, int codempresa) => ObtenerDatosProveedorAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerMovimientosRealizados(int codempresa) => ObtenerMovimientosRealizadosAsync(codempresa).GetAwaiter().GetResult();
        public void AgregarProveedor(string codproveedor, string codcompra, int codmovimiento, int codempresa, double monto) => AgregarProveedorAsync(codproveedor, codcompra, codmovimiento, codempresa, monto).GetAwaiter().GetResult();
        public void SaldoImportacion(int codcompra, int codempresa, double monto, string op) => SaldoImportacionAsync(codcompra, codempresa, monto, op).GetAwaiter().GetResult();
        public void ActualizarComentario(string codcuenta, string guiaAe, string comentario, string documento, DateTime fech, int movimiento, int codempresa) => ActualizarComentarioAsync(codcuenta, guiaAe, comentario, documento, fech, movimiento, codempresa).GetAwaiter().GetResult();
        public void ModificarDatos(DateTime fech, string fechac, string codcuentabancaria, int movim, int codpago, int codempresa, string documento, string beneficiario) => ModificarDatosAsync(fech, fechac, codcuentabancaria, movim, codpago, codempresa, documento, beneficiario).GetAwaiter().GetResult();

        /// <summary>Wrapper sincrono de AgregarStandaloneAtomicoAsync.</summary>
        public MovimientoBancoStandaloneAtomicoResultDto AgregarStandaloneAtomico(MovimientoBancoStandaloneAtomicoInputDto input)
        {
            return AgregarStandaloneAtomicoAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocks on the service task directly, with no intermediate async method on this class.
        /// </summary>
        public MovimientoBancoCicloAtomicoResultDto AnularAtomico(MovimientoBancoCicloAtomicoInputDto input)
            => ServiceLocator.MovimientoBanco.AnularAtomicoAsync(input).GetAwaiter().GetResult();

        public MovimientoBancoCicloAtomicoResultDto ActivarAtomico(MovimientoBancoCicloAtomicoInputDto input)
            => ServiceLocator.MovimientoBanco.ActivarAtomicoAsync(input).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service task itself without awaiting it, so any exception surfaces only when
        /// the caller awaits.
        /// </summary>
        public Task<MovimientoBancoCicloAtomicoResultDto> AnularAtomicoAsync(MovimientoBancoCicloAtomicoInputDto input)
            => ServiceLocator.MovimientoBanco.AnularAtomicoAsync(input);

        public Task<MovimientoBancoCicloAtomicoResultDto> ActivarAtomicoAsync(MovimientoBancoCicloAtomicoInputDto input)
            => ServiceLocator.MovimientoBanco.ActivarAtomicoAsync(input);

        // --- ensamblado de DTO de escritura ---

        private MovimientoBancoAgregarInputDto BuildAgregarInput() => new MovimientoBancoAgregarInputDto
        {
            codmovimiento = codmovimiento,
            codcuentabancaria = codcuentabancaria ?? "",
            codtipo = codtipo ?? "",
            fecha = fecha,
            descripcion = descripcion ?? "",
            documento = documento ?? "",
            monto = monto,
            origen = origen ?? "",
            nroorigen = nroorigen,
            itf = itf,
            codempresa = codempresa,
            codcuentaingresoegreso = codcuentaingresoegreso ?? "",
            anulado = anulado,
            conciliado = conciliado,
            dui = dui ?? "",
            gasto = gasto ?? "",
            centro = centro ?? "",
            codsucursal = codsucursal ?? "",
            aux = aux ?? ""
        };

        // --- conversion objeto-de-respuesta -> DataRow ---

        private static DataRow FilaToRow(MovimientoBancoFilaDto fila)
        {
            // Builds a throwaway one-row table so the result can be a real DataRow. A null reply,
            // encontrado false, or a null or empty Campos all return null instead.
            if (fila == null || fila.encontrado == false || fila.Campos == null || fila.Campos.Count == 0)
            {
                return null;
            }

            // Columns follow the enumeration order of the Campos keys and are all typed object, so
            // callers get the long, double, DateTime or string values that Unwrap produced.
            var dt = new DataTable();
            foreach (var kv in fila.Campos)
            {
                dt.Columns.AddDedup(kv.Key, typeof(object));
            }
            var dr = dt.NewRow();
            foreach (var kv in fila.Campos)
            {
                // JSON null becomes DBNull.Value, the form a DataRow uses for a missing value.
                dr[kv.Key] = Unwrap(kv.Value) ?? DBNull.Value;
            }
            dt.Rows.Add(dr);
            // AcceptChanges sets the row's RowState to Unchanged rather than Added.
            dt.AcceptChanges();
            // The returned row keeps its Table reference, so callers can still reach the column
            // set through row.Table.
            return dt.Rows[0];
        }

        /// <summary>Wrapper sincrono de ObtenerPaginado.</summary>
        public DataSet ObtenerPaginado(FiltroMovimientoBancoPaginado filtro, int codempresa)
        {
            // Same null-filter rule as ObtenerPaginadoAsync, then blocks on the service call.
            var dto = new MovimientoBancoPaginadoInputDto { Filtro = (filtro ?? new FiltroMovimientoBancoPaginado()).ToDto(), Codempresa = codempresa };
            return PaginadoToDs(ServiceLocator.MovimientoBanco.ObtenerPaginadoAsync(dto).GetAwaiter().GetResult());
        }

        // --- conversion respuesta DTO -> DataSet con Movimientos/Metadatos ---

        private static DataSet PaginadoToDs(MovimientoBancoPaginadoResultDto r)
        {
            // Both tables are always added, Movimientos first and Metadatos second. When r is null
            // both are empty and have no columns.
            var ds = new DataSet();
            // Column types come from the name maps, so a MONTO column becomes decimal and FECHA
            // becomes DateTime. Cells are converted to those types by ConvertirValorPaginado.
            var movs = GalvefenToDtConTipos(r?.Movimientos, TipoColumnaMovimientoBancoPaginado);
            movs.TableName = "Movimientos";
            ds.Tables.Add(movs);
            var meta = GalvefenToDtConTipos(r?.Metadatos, TipoColumnaMetadataPaginada);
            meta.TableName = "Metadatos";
            ds.Tables.Add(meta);
            return ds;
        }

        /// <summary>
        /// resolverTipo fixes each column's type by name, and every cell is then converted to its
        /// column's type.
        /// </summary>
        private static DataTable GalvefenToDtConTipos(GalvefenTablaDto src, Func<string, Type> resolverTipo)
        {
            var dt = new DataTable();
            if (src == null)
            {
                return dt;
            }
            // Columnas and Filas are read without null checks, so a non-null src must carry both
            // lists.
            foreach (var col in src.Columnas)
            {
                dt.Columns.AddDedup(col, resolverTipo(col));
            }
            foreach (var filaRaw in src.Filas)
            {
                var dr = dt.NewRow();
                // Only min(column count, row length) cells are written. With 5 columns, a 3-value
                // row leaves the last two cells DBNull and a 7-value row drops its extra two
                // values.
                for (int i = 0; i < dt.Columns.Count && i < filaRaw.Count; i++)
                {
                    dr[i] = ConvertirValorPaginado(filaRaw[i], dt.Columns[i].DataType);
                }
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Names are trimmed and upper-cased invariantly, so " monto " and "Monto" both map to
        /// decimal. Unlisted names fall back to object.
        /// </summary>
        private static Type TipoColumnaMovimientoBancoPaginado(string nombre)
        {
            switch ((nombre ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "REG":
                case "N ORIGEN":
                case "C. BORRADOR":
                case "CONCILIADO":
                case "CODCOMPRA":
                case "DIARIO":
                    return typeof(int);
                case "ITF":
                case "MONTO":
                    return typeof(decimal);
                case "FECHAINC":
                case "FECHAINC2":
                case "FECHA":
                case "F. CONCILIADO":
                case "FECHAREGISTRO":
                    return typeof(DateTime);
                case "DUI":
                case "AUX":
                case "INGRESOE":
                case "CODSUCURSAL":
                case "CUENTA BCO":
                case "COMENTARIO":
                case "DOCUMENTO":
                case "CENTRO C.":
                case "ORIGEN":
                case "CENTRO":
                case "TAGCOD":
                case "GASTO":
                // ANULADO is typed string, so a JSON number sent in that column is stored as its
                // text, for example 1 becomes "1".
                case "ANULADO":
                case "CODTIPO":
                case "CODCUENTAINGRESOEGRESO":
                case "CODPROVEEDOR":
                    return typeof(string);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Only the four paging counters become int. Every other metadata column stays object.
        /// </summary>
        private static Type TipoColumnaMetadataPaginada(string nombre)
        {
            var n = (nombre ?? string.Empty).Trim().ToUpperInvariant();
            if (n == "TOTALREGISTROS" || n == "TOTALPAGINAS" || n == "PAGINAACTUAL" || n == "TAMANOPAGINA")
            {
                return typeof(int);
            }
            return typeof(object);
        }

        /// <summary>
        /// Converts one cell to its column's declared type. Null, DBNull and JSON null or undefined
        /// all become DBNull.Value.
        /// </summary>
        private static object ConvertirValorPaginado(object valor, Type tipoDestino)
        {
            if (valor == null || valor == DBNull.Value)
            {
                return DBNull.Value;
            }
            if (valor is JsonElement je)
            {
                if (je.ValueKind == JsonValueKind.Null || je.ValueKind == JsonValueKind.Undefined)
                {
                    return DBNull.Value;
                }
                // A JSON string keeps its text. Any other kind uses ToString, so the number 42
                // becomes "42".
                if (tipoDestino == typeof(string))
                {
                    return je.ValueKind == JsonValueKind.String ? (je.GetString() ?? string.Empty) : je.ToString();
                }
                if (tipoDestino == typeof(int))
                {
                    // TryGetInt32 requires a JSON number and returns integral values in range at
                    // once. Otherwise the value is read as decimal and Convert.ToInt32 rounds half
                    // to even: 12.0 gives 12, 12.5 gives 12, and 13.5 gives 14.
                    if (je.TryGetInt32(out int i))
                    {
                        return i;
                    }
                    return Convert.ToInt32(je.GetDecimal(), CultureInfo.InvariantCulture);
                }
                if (tipoDestino == typeof(decimal))
                {
                    // TryGetDecimal also requires a JSON number. If it cannot read the value, the
                    // raw text is parsed with NumberStyles.Float, which accepts exponent notation
                    // such as 1.5E2, giving 150.
                    if (je.TryGetDecimal(out decimal dec))
                    {
                        return dec;
                    }
                    return decimal.Parse(je.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                if (tipoDestino == typeof(DateTime))
                {
                    // TryGetDateTime requires a JSON string and accepts ISO 8601 text. Other text
                    // goes to DateTime.Parse with the invariant culture, where RoundtripKind keeps
                    // a trailing Z or offset in the result's Kind.
                    if (je.TryGetDateTime(out DateTime dt))
                    {
                        return dt;
                    }
                    return DateTime.Parse(je.GetString() ?? string.Empty, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                // Columns typed object receive Unwrap's natural value: long, double, bool,
                // DateTime or string.
                return Unwrap(je) ?? DBNull.Value;
            }
            // Cells that are not JsonElement go through Convert with the invariant culture, so
            // "1.5" becomes 1.5m whatever the machine culture.
            if (tipoDestino == typeof(string))
            {
                return Convert.ToString(valor, CultureInfo.InvariantCulture) ?? string.Empty;
            }
            if (tipoDestino == typeof(int))
            {
                return Convert.ToInt32(valor, CultureInfo.InvariantCulture);
            }
            if (tipoDestino == typeof(decimal))
            {
                return Convert.ToDecimal(valor, CultureInfo.InvariantCulture);
            }
            if (tipoDestino == typeof(DateTime))
            {
                return Convert.ToDateTime(valor, CultureInfo.InvariantCulture);
            }
            return valor;
        }

        /// <summary>
        /// Same cell handling as TablaToDt, but for a GalvefenTablaDto. Every column is object.
        /// </summary>
        private static DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            var dt = new DataTable();
            if (t == null)
            {
                return dt;
            }
            foreach (var col in t.Columnas)
            {
                dt.Columns.AddDedup(col, typeof(object));
            }
            foreach (var filaRaw in t.Filas)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < t.Columnas.Count && i < filaRaw.Count; i++)
                {
                    dr[i] = Unwrap(filaRaw[i]) ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Every column is object and every cell holds Unwrap's value, so one column can hold a
        /// long in one row and a double in another, for example 5 and 5.5.
        /// </summary>
        private static DataTable TablaToDt(MovimientoBancoTablaDto t)
        {
            var dt = new DataTable();
            if (t == null)
            {
                return dt;
            }
            foreach (var col in t.Columnas)
            {
                dt.Columns.AddDedup(col, typeof(object));
            }
            foreach (var filaRaw in t.Filas)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < t.Columnas.Count && i < filaRaw.Count; i++)
                {
                    dr[i] = Unwrap(filaRaw[i]) ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Works in three passes: unwrap every cell, type each column by its first non-null value,
        /// then fill the rows. Buffering the rows first is what lets column types be known before
        /// any row is added.
        /// </summary>
        private static DataTable TablaToDtTipado(MovimientoBancoTablaDto src)
        {
            var dt = new DataTable();
            if (src == null)
            {
                return dt;
            }
            int cols = src.Columnas.Count;
            var filas = new List<object[]>();
            foreach (var filaRaw in src.Filas)
            {
                var r = new object[cols];
                // Short rows leave trailing cells null, which later become DBNull. Longer rows are
                // cut at the column count.
                for (int i = 0; i < cols && i < filaRaw.Count; i++)
                {
                    r[i] = Unwrap(filaRaw[i]);
                }
                filas.Add(r);
            }
            for (int i = 0; i < cols; i++)
            {
                bool hayNoNull = false, encadenado = false;
                foreach (var r in filas)
                {
                    // Only the first non-null value decides the type. [null, "A"] gives string,
                    // [null, 7L] gives object, and a column that is all null gives string.
                    if (r[i] != null)
                    {
                        hayNoNull = true;
                        encadenado = r[i] is string;
                        break;
                    }
                }
                // A column with no values is typed string rather than object, so callers can treat
                // it as text.
                dt.Columns.AddDedup(src.Columnas[i], encadenado || !hayNoNull ? typeof(string) : typeof(object));
            }
            foreach (var r in filas)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < cols; i++)
                {
                    dr[i] = r[i] ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same three-pass typing as TablaToDtTipado, applied to a GalvefenTablaDto.
        /// </summary>
        private static DataTable GalvefenToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null)
            {
                return dt;
            }
            int cols = src.Columnas.Count;
            var filas = new List<object[]>();
            foreach (var filaRaw in src.Filas)
            {
                var r = new object[cols];
                for (int i = 0; i < cols && i < filaRaw.Count; i++)
                {
                    r[i] = Unwrap(filaRaw[i]);
                }
                filas.Add(r);
            }
            for (int i = 0; i < cols; i++)
            {
                bool hayNoNull = false, encadenado = false;
                foreach (var r in filas)
                {
                    if (r[i] != null)
                    {
                        hayNoNull = true;
                        encadenado = r[i] is string;
                        break;
                    }
                }
                dt.Columns.AddDedup(src.Columnas[i], encadenado || !hayNoNull ? typeof(string) : typeof(object));
            }
            foreach (var r in filas)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < cols; i++)
                {
                    dr[i] = r[i] ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Maps a JsonElement cell to a CLR value. Any other value, including one already
        /// converted, passes through unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null)
            {
                return null;
            }
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return null;
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    case System.Text.Json.JsonValueKind.String:
                        // Strings are tried as dates first, so ISO 8601 text comes back as
                        // DateTime, even inside a free-text field. Only other text stays a string.
                        if (je.TryGetDateTime(out DateTime dt))
                        {
                            return dt;
                        }
                        return je.GetString();
                    case System.Text.Json.JsonValueKind.Number:
                        // Integral numbers in range become long and others double: 7 gives 7L and
                        // 7.25 gives 7.25d. A number neither reader accepts stays as its raw text.
                        if (je.TryGetInt64(out long l))
                        {
                            return l;
                        }
                        if (je.TryGetDouble(out double d))
                        {
                            return d;
                        }
                        return je.GetRawText();
                    // JSON objects and arrays come back as their raw JSON text.
                    default:
                        return je.GetRawText();
                }
            }
            return v;
        }

        /// <summary>
        /// Synchronous form that blocks on the same service call and input as AgregarSp.
        /// </summary>
        public void AgregarSpConTransaccion() => ServiceLocator.MovimientoBanco.AgregarSp(BuildAgregarInput()).GetAwaiter().GetResult();

        /// <summary>
        /// Blocks on the same service call as AnularMovimientoBanco.
        /// </summary>
        public void AnularMovimientoBancoConTransaccion(int codmovimiento, int codempresa) => ServiceLocator.MovimientoBanco.AnularMovimientoBanco(codmovimiento, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocks on Modificar with the input built from the current properties.
        /// </summary>
        public void ModificarConTransaccion() => ServiceLocator.MovimientoBanco.Modificar(BuildAgregarInput()).GetAwaiter().GetResult();

        /// <summary>
        /// Blocks on ModificarOrigen, sending a null origen as "".
        /// </summary>
        public void ModificarOrigenConTransaccion(string origen, int numorigen, int codmovi, int codempresa) => ServiceLocator.MovimientoBanco.ModificarOrigen(origen ?? "", numorigen, codmovi, codempresa).GetAwaiter().GetResult();
    }
}
