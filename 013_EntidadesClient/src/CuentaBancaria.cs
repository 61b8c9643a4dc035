/*
 * Adapts the bank-account service reached through ServiceLocator.CuentaBancaria for callers that
 * work with DataTable objects and with a mutable account object. Each public method forwards its
 * arguments to the service, usually after turning null strings into empty ones. Returned DTO lists
 * or generic tables are reshaped into a DataTable by one of a few private converters, so every
 * table built by the same converter has the same column names and order. The instance properties
 * mirror one account row: CopyFrom fills them from a loaded DTO, and ToDto or the hand-built DTOs
 * send them back, so Agregar, Modificar and the GuardarMaestroAtomico methods need those
 * properties set first. Most operations exist twice: an async form and a synchronous form that
 * blocks on the same service task with GetAwaiter().GetResult().
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using ContractsCuenta = Entidades.Contracts.Dtos.CuentaBancariaDto;
using ContractsCbo = Entidades.Contracts.Dtos.CuentaBancariaCboDto;
using ContractsMov = Entidades.Contracts.Dtos.CuentaBancariaMovDto;
using ContractsCuentaPago = Entidades.Contracts.Dtos.CuentaBancariaPagoDto;
using ContractsBuscar = Entidades.Contracts.Dtos.CuentaBancariaBuscarDto;
using ContractsBuscarInput = Entidades.Contracts.Dtos.CuentaBancariaBuscarInputDto;
using ContractsMaestroAtomicoInput = Entidades.Contracts.Dtos.CuentaBancariaMaestroAtomicoInputDto;
using ContractsMaestroAtomicoResult = Entidades.Contracts.Dtos.CuentaBancariaMaestroAtomicoResultDto;
using ContractsChequeAnulado = Entidades.Contracts.Dtos.CuentaBancariaChequeAnuladoDto;
using ContractsChequera = Entidades.Contracts.Dtos.ChequeraDto;
using ContractsCuentaSaldoConciliacion = Entidades.Contracts.Dtos.CuentaBancariaSaldoConciliacionDto;
using ContractsCuentaConciliacionDetalle = Entidades.Contracts.Dtos.CuentaBancariaConciliacionDetalleDto;
using ContractsCuentaCuenta = Entidades.Contracts.Dtos.CuentaBancariaCuentaDto;
using ContractsGalvefenTabla = Entidades.Contracts.Dtos.GalvefenTablaDto;


namespace Entidades.Client
{
    /// <summary>
    /// Wrapper sobre el servicio de cuentas bancarias expuesto por ServiceLocator.
    /// </summary>
    public class CuentaBancaria
    {
        /// <summary>
        /// Makes the same service call as ObtenerTodosAsync and the synchronous ObtenerTodos and
        /// returns the same table; only the name differs.
        /// </summary>
        public async Task<DataTable> ObtenerTodosLegacyAsync(int codempresa)
        {
            // The async wrappers here use ConfigureAwait(false), so the conversion after the await
            // may run on a thread-pool thread rather than the caller's context.
            var lista = await ServiceLocator.CuentaBancaria.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ListaConDescripcion(lista);
        }

        /// <summary>
        /// This method and the two Corriente variants below call different service queries but
        /// share ListaConDescripcion, so each yields the same fourteen columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodos2Async(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.ObtenerTodos2(codempresa).ConfigureAwait(false);
            return ListaConDescripcion(lista);
        }

        public async Task<DataTable> ObtenerTodosCorrienteAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.ObtenerTodosCorriente(codempresa).ConfigureAwait(false);
            return ListaConDescripcion(lista);
        }

        public async Task<DataTable> ObtenerTodosCorrienteActivaAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.ObtenerTodosCorrienteActiva(codempresa).ConfigureAwait(false);
            return ListaConDescripcion(lista);
        }

        /// <summary>
        /// The three Cbo* queries share CboToDataTable, giving two string columns, Cuenta and
        /// Nombre. A null list from the service yields an empty table with those columns.
        /// </summary>
        public async Task<DataTable> CboCuentaAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.CboCuenta(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        public async Task<DataTable> CboCuentaPronosticosAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.CboCuentaPronosticos(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        public async Task<DataTable> CboCuenta2Async(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.CboCuenta2(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Unlike CboToDataTable, this names the first column Codigo while filling it from each
        /// item's Cuenta value, so bindings to this table must use Codigo and Nombre.
        /// </summary>
        public async Task<DataTable> CboAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.Cbo(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            // A null list leaves the table with its two columns and no rows instead of throwing.
            // Row values are positional: Rows.Add matches them to the columns in the order they
            // were added, so reordering the column lines without reordering the values would
            // misplace data.
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.Cuenta ?? "", r.Nombre ?? "");
            return dt;
        }

        /// <summary>
        /// ObtenerTodosMov, CuentaBcaria and ObtenerCuentas all go through MovToDataTable,
        /// producing Cod, Cuenta and a double Saldo column.
        /// </summary>
        public async Task<DataTable> ObtenerTodosMovAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.ObtenerTodosMov(codempresa).ConfigureAwait(false);
            return MovToDataTable(lista);
        }

        public async Task<DataTable> CuentaBcariaAsync(string codcuenta, int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.CuentaBcaria(codcuenta, codempresa).ConfigureAwait(false);
            return MovToDataTable(lista);
        }

        public async Task<DataTable> ObtenerCuentasAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.ObtenerCuentas(codempresa).ConfigureAwait(false);
            return MovToDataTable(lista);
        }

        /// <summary>
        /// Builds four string columns, Codigo, Nombre, CodBanco and Tipocuenta, with each null
        /// field written as an empty string. This column set is built only here and in the
        /// synchronous ObtenerParaPagoGlobal.
        /// </summary>
        public async Task<DataTable> ObtenerParaPagoGlobalAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.ObtenerParaPagoGlobal(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("CodBanco", typeof(string));
            dt.Columns.AddDedup("Tipocuenta", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.CodBanco ?? "", r.Tipocuenta ?? "");
            return dt;
        }

        /// <summary>
        /// The boolean checks below pass their arguments straight to the service and return its
        /// answer unchanged; nothing is validated or coalesced at this layer.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codcuenta, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ExisteReg(codcuenta, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientosAsync(string codcuenta, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ExistenMovimientos(codcuenta, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Same service call as ChequeRegistradoAsync and ChequeRegistrado; this form awaits it
        /// with ConfigureAwait(false).
        /// </summary>
        public async Task<bool> ChequeRegistradoLegacyAsync(int cheque, string codcuenta, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ChequeRegistrado(cheque, codcuenta, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteCuentaAsync(string cuenta, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ExisteCuenta(cuenta, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Same service call as ExisteCuentaConChequeraAsync, which returns the service task
        /// without awaiting it.
        /// </summary>
        public async Task<bool> ExisteCuentaConChequeraLegacyAsync(string cuenta, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ExisteCuentaConChequera(cuenta, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerCuentaAsync(string cuenta, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ObtenerCuenta(cuenta, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The balance comes back from the service as a string and is passed through without
        /// parsing, so any numeric conversion is left to the caller.
        /// </summary>
        public async Task<string> ObtenerSdoCuentaAsync(string cuenta, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ObtenerSdoCuenta(cuenta, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps one string in a one-column, one-row table. The row is added even when the service
        /// returns null, holding an empty string in that case, so callers can read Rows[0] without
        /// checking the row count.
        /// </summary>
        public async Task<DataTable> BuscaCuentaContableAsync(string cuenta, int codempresa)
        {
            var s = await ServiceLocator.CuentaBancaria.BuscaCuentaContable(cuenta, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuentaactivo1", typeof(string));
            dt.Rows.Add(s ?? "");
            return dt;
        }

        public async Task<int> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Both Between variants pass fini and ffin through as given; no check on their order is
        /// made here.
        /// </summary>
        public async Task<string> ObtenerSdoCuentaBetweenAsync(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ObtenerSdoCuentaBetween(cuenta, fini, ffin, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerSdoCuentaBancoBetweenAsync(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ObtenerSdoCuentaBancoBetween(cuenta, fini, ffin, codempresa).ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroConciliacionAsync(int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ObtenerNumeroConciliacion(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The conciliation queries return a generic column-and-row payload. ToDtTipado turns it
        /// into a DataTable whose columns and types come from the data itself, not from a fixed
        /// schema.
        /// </summary>
        public async Task<DataTable> ObtenerConciliacionesAsync(int codempresa)
        {
            var t = await ServiceLocator.CuentaBancaria.ObtenerConciliaciones(codempresa).ConfigureAwait(false);
            return ToDtTipado(t);
        }

        public async Task<DataTable> ObtenerTodosConciliacionAsync(int codconciliacion, int codempresa)
        {
            var t = await ServiceLocator.CuentaBancaria.ObtenerTodosConciliacion(codconciliacion, codempresa).ConfigureAwait(false);
            return ToDtTipado(t);
        }

        /// <summary>
        /// Search results get a fixed nine-column schema: doubles for the two balances, an int for
        /// inactiva and strings for the rest, with null strings written as empty.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var lista = await ServiceLocator.CuentaBancaria.Buscar(new ContractsBuscarInput { codempresa = codempresa, termino = termino }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("codbanco", typeof(string));
            dt.Columns.AddDedup("tipocuenta", typeof(string));
            dt.Columns.AddDedup("saldoconciliado", typeof(double));
            dt.Columns.AddDedup("saldobanco", typeof(double));
            dt.Columns.AddDedup("sucursal", typeof(string));
            dt.Columns.AddDedup("inactiva", typeof(int));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("descripcioncuenta", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.codcuenta ?? "", r.codbanco ?? "", r.tipocuenta ?? "", r.saldoconciliado, r.saldobanco, r.sucursal ?? "", r.inactiva, r.cuenta ?? "", r.descripcioncuenta ?? "");
            // AcceptChanges marks every newly added row as Unchanged, so a later GetChanges or
            // RowState check sees only the edits the caller makes afterwards.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Sends the instance's current property values as an update. The DTO is built here instead
        /// of by ToDto, and saldobanco is not among the properties it sets, so only the listed
        /// fields are taken from this instance.
        /// </summary>
        public async Task ModificarAsync()
        {
            var dto = new ContractsCuenta
            {
                codcuenta = codcuenta ?? "",
                cuenta = cuenta ?? "",
                codbanco = codbanco ?? "",
                codempresa = codempresa,
                tipocuenta = tipocuenta ?? "",
                sucursal = sucursal ?? "",
                inactiva = inactiva,
                ciudad = ciudad ?? "",
                titular = titular ?? "",
                routingaba = routingaba ?? "",
                saldoconciliado = saldoconciliado
            };
            await ServiceLocator.CuentaBancaria.Modificar(dto).ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns an int, not a bool; the service's value is returned unchanged.
        /// </summary>
        public async Task<int> ExistePeriodoConciliadoAsync(string codcuenta, int mes, int anio, int codempresa)
        {
            return await ServiceLocator.CuentaBancaria.ExistePeriodoConciliado(codcuenta, mes, anio, codempresa).ConfigureAwait(false);
        }


        /// <summary>
        /// Inserts through ToDto, so every instance property, including saldobanco, is sent. Fill
        /// the properties first, by a factory or by setting them.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.CuentaBancaria.Agregar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes by the arguments, not by this instance's codcuenta.
        /// </summary>
        public async Task EliminarAsync(string codcuenta, int codempresa)
        {
            await ServiceLocator.CuentaBancaria.Eliminar(codcuenta, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The cuenta argument travels in the DTO's codcuentaactivo1 field, the same column name
        /// that BuscaCuentaContable reads back. Null strings are sent as empty.
        /// </summary>
        public async Task AgregarCuentaAsync(string codcuentabancaria, string cuenta, int codempresa)
        {
            await ServiceLocator.CuentaBancaria.AgregarCuenta(new ContractsCuentaCuenta
            {
                codcuentabancaria = codcuentabancaria ?? "",
                codcuentaactivo1 = cuenta ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same DTO shape as AgregarCuentaAsync; only the service operation differs.
        /// </summary>
        public async Task ModificarCuentaAsync(string codcuentabancaria, string cuenta, int codempresa)
        {
            await ServiceLocator.CuentaBancaria.ModificarCuenta(new ContractsCuentaCuenta
            {
                codcuentabancaria = codcuentabancaria ?? "",
                codcuentaactivo1 = cuenta ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes its own codcuenta argument; the instance properties are not used.
        /// </summary>
        public async Task EliminarCuentaAsync(string codcuenta, int codempresa)
        {
            await ServiceLocator.CuentaBancaria.EliminarCuenta(codcuenta, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// accion and operacion are forwarded as plain strings. This layer neither checks them nor
        /// changes the sign of monto.
        /// </summary>
        public async Task ActualizarSaldoConciliacionAsync(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {
            await ServiceLocator.CuentaBancaria.ActualizarSaldoConciliacion(new ContractsCuentaSaldoConciliacion
            {
                accion = accion ?? "",
                operacion = operacion ?? "",
                monto = monto,
                codcuenta = codcuenta ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The twelve parameters map one to one onto the detail DTO. Every string is coalesced to
        /// empty, while the numbers and the date pass through unchanged.
        /// </summary>
        public async Task AgregarConciliacionAsync(int codconciliacion, string cuentabco, int registro, DateTime fecha, string tipo, string documento, string descripcion, string operacion, double monto, int conciliado, int guardado, int codempresa)
        {
            await ServiceLocator.CuentaBancaria.AgregarConciliacion(new ContractsCuentaConciliacionDetalle
            {
                codconciliacion = codconciliacion,
                cuentabco = cuentabco ?? "",
                registro = registro,
                fecha = fecha,
                tipo = tipo ?? "",
                documento = documento ?? "",
                descripcion = descripcion ?? "",
                operacion = operacion ?? "",
                monto = monto,
                conciliado = conciliado,
                guardado = guardado,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public async Task EliminarConciliacionAsync(int codconciliacion, int codempresa)
        {
            await ServiceLocator.CuentaBancaria.EliminarConciliacion(codconciliacion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Guarda el maestro de Cuenta Bancaria (alta o modificacion) y, si se
        /// emiten cheques, la Chequera asociada, en una sola llamada al servicio.
        /// </summary>
        public async Task<ContractsMaestroAtomicoResult> GuardarMaestroAtomicoAsync(
            string cuentaContable,
            bool esModificacion,
            bool emitirCheques,
            bool chequeraEsModificacion,
            string chequeraCodchequera,
            int chequeraNroPrimer,
            int chequeraNroUltimo,
            int chequeraCantidad,
            string chequeraStatus)
        {
            // Reads codempresa, codcuenta and the full ToDto snapshot from this instance, so the
            // properties must describe the account being saved before the call.
            var input = new ContractsMaestroAtomicoInput
            {
                Codempresa = codempresa,
                Operacion = esModificacion ? "MODIFICAR" : "AGREGAR",
                Cuenta = ToDto(),
                CuentaContable = cuentaContable ?? "",
                EmitirCheques = emitirCheques,
                ChequeraOperacion = !emitirCheques
                    ? Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Ninguna
                    : chequeraEsModificacion
                        ? Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Chequera_Modificar
                        : Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Chequera_Agregar,
            };
            // When emitirCheques is false, ChequeraOperacion is Ninguna whatever
            // chequeraEsModificacion says. When it is true, the operation is Chequera_Modificar or
            // Chequera_Agregar. For example, emitirCheques true with chequeraEsModificacion false
            // gives Chequera_Agregar, and only then is the Chequera DTO built below; with Ninguna
            // the Chequera property keeps whatever the input DTO starts with.
            if (input.ChequeraOperacion != Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Ninguna)
            {
                // The chequera is tied to this instance's codcuenta rather than to an argument,
                // and its descripcion is always sent empty.
                input.Chequera = new ContractsChequera
                {
                    codchequera = chequeraCodchequera ?? "",
                    codcuentabancaria = codcuenta ?? "",
                    descripcion = "",
                    nroprimercheque = chequeraNroPrimer,
                    nroultimocheque = chequeraNroUltimo,
                    cantidadcheques = chequeraCantidad,
                    status = chequeraStatus ?? "",
                    codempresa = codempresa,
                };
            }
            // Account and chequera reach the service in one request, and its result DTO is
            // returned unchanged.
            return await ServiceLocator.CuentaBancaria.GuardarMaestroAtomicoAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Leaves every property at its default when codcuenta is blank, when codempresa is zero or
        /// negative, or when Top1 finds nothing, so the instance alone cannot tell a missing
        /// account from invalid input.
        /// </summary>
        private async Task InitializeFromApiAsync(string codcuenta, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcuenta) || codempresa <= 0)
            {
                return;
            }

            var dto = await ServiceLocator.CuentaBancaria.Top1(codcuenta, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                // CopyFrom replaces null strings with empty ones and also takes codempresa from
                // the DTO.
                CopyFrom(dto);
            }
        }

        /// <summary>
        /// Constructors cannot await, so this factory creates an empty instance and then fills it
        /// asynchronously. It returns the instance even when nothing was loaded.
        /// </summary>
        public static async Task<CuentaBancaria> CreateAsync(string codcuenta, int codempresa)
        {
            var instance = new CuentaBancaria();
            await instance.InitializeFromApiAsync(codcuenta, codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// The vacio parameter is never read; it only gives this overload a different signature
        /// from the codcuenta lookup. This overload looks up by cuenta through PorCuenta, and
        /// unlike the other one it runs no blank or range check before the call.
        /// </summary>
        private async Task InitializeFromApiAsync(string vacio, string cuenta, int codempresa)
        {
            var dto = await ServiceLocator.CuentaBancaria.PorCuenta(cuenta, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                CopyFrom(dto);
            }
        }

        /// <summary>
        /// Passing any first argument, even null, selects the lookup by cuenta. For example,
        /// CreateAsync(null, cuenta, empresa) uses PorCuenta, while CreateAsync(codcuenta, empresa)
        /// uses Top1.
        /// </summary>
        public static async Task<CuentaBancaria> CreateAsync(string vacio, string cuenta, int codempresa)
        {
            var instance = new CuentaBancaria();
            await instance.InitializeFromApiAsync(vacio, cuenta, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// The properties mirror one account row. The string properties start as empty strings, so
        /// a new instance exposes null only if a caller assigns it.
        /// </summary>
        public int codempresa { get; set; }
        /// <summary>
        /// saldoconciliado and saldobanco are doubles here and in every DataTable built below.
        /// </summary>
        public double saldoconciliado { get; set; }
        public double saldobanco { get; set; }
        public int inactiva { get; set; }
        public string codcuenta { get; set; } = "";
        public string cuenta { get; set; } = "";
        public string codbanco { get; set; } = "";
        public string tipocuenta { get; set; } = "";
        public string sucursal { get; set; } = "";
        public string ciudad { get; set; } = "";
        public string titular { get; set; } = "";
        public string routingaba { get; set; } = "";

        /// <summary>
        /// Leaves all defaults; the factories and ObtenerAsync start from this constructor and then
        /// load into the instance.
        /// </summary>
        public CuentaBancaria()
        {
        }

        /// <summary>
        /// Synchronous counterpart of CreateAsync(codcuenta, codempresa). It blocks the calling
        /// thread inside the constructor until Top1 completes, with the same guard and the same
        /// empty-instance outcome.
        /// </summary>
        public CuentaBancaria(string codcuenta, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcuenta) || codempresa <= 0)
            {
                return;
            }

            // An exception from the service propagates out of the constructor unwrapped, because
            // GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException.
            var dto = ServiceLocator.CuentaBancaria.Top1(codcuenta, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                CopyFrom(dto);
            }
        }

        /// <summary>
        /// vacio is ignored here, as in the async overload. The lookup is by cuenta, with no input
        /// check.
        /// </summary>
        public CuentaBancaria(string vacio, string cuenta, int codempresa)
        {
            var dto = ServiceLocator.CuentaBancaria.PorCuenta(cuenta, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                CopyFrom(dto);
            }
        }

        /// <summary>
        /// Carga una cuenta bancaria por codigo y empresa. Devuelve una instancia
        /// vacia si el codigo o la empresa no son validos o la cuenta no existe.
        /// </summary>
        public static async System.Threading.Tasks.Task<CuentaBancaria> ObtenerAsync(string codcuenta, int codempresa)
        {
            // Same Top1 lookup and guard as InitializeFromApiAsync, written inline in one static
            // method instead of through the private initializer.
            var interfaz = new CuentaBancaria();
            if (string.IsNullOrWhiteSpace(codcuenta) || codempresa <= 0)
            {
                return interfaz;
            }
            // This await has no ConfigureAwait(false), so the continuation resumes on the caller's
            // synchronization context when one exists.
            var dto = await ServiceLocator.CuentaBancaria.Top1(codcuenta, codempresa);
            if (dto != null)
            {
                interfaz.CopyFrom(dto);
            }
            return interfaz;
        }


        /// <summary>
        /// The synchronous forms from here on repeat the async ones above using
        /// GetAwaiter().GetResult(). Each produces the same table or value but holds the calling
        /// thread for the whole round trip.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return ListaConDescripcion(lista);
        }

        /// <summary>
        /// ObtenerTodosAsync and ObtenerTodosLegacyAsync make the same call and return the same
        /// table.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancaria.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ListaConDescripcion(lista);
        }

        public DataTable ObtenerTodos2(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.ObtenerTodos2(codempresa).GetAwaiter().GetResult();
            return ListaConDescripcion(lista);
        }

        public DataTable ObtenerTodosCorriente(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.ObtenerTodosCorriente(codempresa).GetAwaiter().GetResult();
            return ListaConDescripcion(lista);
        }

        public DataTable ObtenerTodosCorrienteActiva(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.ObtenerTodosCorrienteActiva(codempresa).GetAwaiter().GetResult();
            return ListaConDescripcion(lista);
        }

        public DataTable CboCuenta(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.CboCuenta(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        public DataTable CboCuentaPronosticos(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.CboCuentaPronosticos(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        public DataTable CboCuenta2(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.CboCuenta2(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Mirrors CboAsync, including the Codigo column filled from Cuenta.
        /// </summary>
        public DataTable Cbo(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.Cbo(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.Cuenta ?? "", r.Nombre ?? "");
            return dt;
        }

        public DataTable ObtenerTodosMov(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.ObtenerTodosMov(codempresa).GetAwaiter().GetResult();
            return MovToDataTable(lista);
        }

        public DataTable CuentaBcaria(string codcuenta, int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.CuentaBcaria(codcuenta, codempresa).GetAwaiter().GetResult();
            return MovToDataTable(lista);
        }

        public DataTable ObtenerCuentas(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.ObtenerCuentas(codempresa).GetAwaiter().GetResult();
            return MovToDataTable(lista);
        }

        public DataTable ObtenerParaPagoGlobal(int codempresa)
        {
            var lista = ServiceLocator.CuentaBancaria.ObtenerParaPagoGlobal(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("CodBanco", typeof(string));
            dt.Columns.AddDedup("Tipocuenta", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.CodBanco ?? "", r.Tipocuenta ?? "");
            return dt;
        }

        public bool ExisteReg(string codcuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ExisteReg(codcuenta, codempresa).GetAwaiter().GetResult();
        }

        public bool ExistenMovimientos(string codcuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ExistenMovimientos(codcuenta, codempresa).GetAwaiter().GetResult();
        }

        public bool ChequeRegistrado(int cheque, string codcuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ChequeRegistrado(cheque, codcuenta, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task itself instead of awaiting it, so failures surface when the
        /// caller awaits the task and the caller's own ConfigureAwait choice applies.
        /// </summary>
        public Task<bool> ChequeRegistradoAsync(int cheque, string codcuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ChequeRegistrado(cheque, codcuenta, codempresa);
        }

        /// <summary>
        /// The return value is always 0; the useful results are the two out flags.
        /// </summary>
        public int ChequeRegistradoAnulado(int cheque, string codcuenta, int codempresa, out int Anulado, out int Reemitido)
        {
            // A null service result is replaced by a newly constructed DTO, so the flags below are
            // read from its default counts instead of throwing.
            var r = ServiceLocator.CuentaBancaria.ChequeRegistradoAnulado(cheque, codcuenta, codempresa).GetAwaiter().GetResult()
                    ?? new ContractsChequeAnulado();
            // Each count is collapsed to a 0/1 flag. For example, Anulado 3 gives 1, while 0 or a
            // negative count gives 0; Reemitido follows the same rule.
            Anulado = r.Anulado > 0 ? 1 : 0;
            Reemitido = r.Reemitido > 0 ? 1 : 0;
            return 0;
        }

        public bool ExisteCuenta(string cuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ExisteCuenta(cuenta, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteCuentaConChequera(string cuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ExisteCuentaConChequera(cuenta, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task directly, like ChequeRegistradoAsync.
        /// </summary>
        public Task<bool> ExisteCuentaConChequeraAsync(string cuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ExisteCuentaConChequera(cuenta, codempresa);
        }

        public string ObtenerCuenta(string cuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ObtenerCuenta(cuenta, codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerSdoCuenta(string cuenta, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ObtenerSdoCuenta(cuenta, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same single-row table as BuscaCuentaContableAsync, so Rows[0] always exists.
        /// </summary>
        public DataTable BuscaCuentaContable(string cuenta, int codempresa)
        {
            var s = ServiceLocator.CuentaBancaria.BuscaCuentaContable(cuenta, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuentaactivo1", typeof(string));
            dt.Rows.Add(s ?? "");
            return dt;
        }

        public int ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerSdoCuentaBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ObtenerSdoCuentaBetween(cuenta, fini, ffin, codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerSdoCuentaBancoBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ObtenerSdoCuentaBancoBetween(cuenta, fini, ffin, codempresa).GetAwaiter().GetResult();
        }

        public int ObtenerNumeroConciliacion(int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ObtenerNumeroConciliacion(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses the same ToDtTipado conversion as the async form, so the column types follow the
        /// returned data.
        /// </summary>
        public DataTable ObtenerConciliaciones(int codempresa)
        {
            var t = ServiceLocator.CuentaBancaria.ObtenerConciliaciones(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(t);
        }

        public DataTable ObtenerTodosConciliacion(int codconciliacion, int codempresa)
        {
            var t = ServiceLocator.CuentaBancaria.ObtenerTodosConciliacion(codconciliacion, codempresa).GetAwaiter().GetResult();
            return ToDtTipado(t);
        }

        /// <summary>
        /// The task is created and then blocked on as a separate step. The resulting table has the
        /// same nine columns as BuscarAsync.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var task = ServiceLocator.CuentaBancaria.Buscar(new ContractsBuscarInput { codempresa = codempresa, termino = termino });
            var lista = task.GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("codbanco", typeof(string));
            dt.Columns.AddDedup("tipocuenta", typeof(string));
            dt.Columns.AddDedup("saldoconciliado", typeof(double));
            dt.Columns.AddDedup("saldobanco", typeof(double));
            dt.Columns.AddDedup("sucursal", typeof(string));
            dt.Columns.AddDedup("inactiva", typeof(int));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("descripcioncuenta", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.codcuenta ?? "", r.codbanco ?? "", r.tipocuenta ?? "", r.saldoconciliado, r.saldobanco, r.sucursal ?? "", r.inactiva, r.cuenta ?? "", r.descripcioncuenta ?? "");
            // As in BuscarAsync, the rows leave here in the Unchanged state.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Mirrors ModificarAsync, including leaving saldobanco out of the DTO.
        /// </summary>
        public void Modificar()
        {
            var dto = new ContractsCuenta
            {
                codcuenta = codcuenta ?? "",
                cuenta = cuenta ?? "",
                codbanco = codbanco ?? "",
                codempresa = codempresa,
                tipocuenta = tipocuenta ?? "",
                sucursal = sucursal ?? "",
                inactiva = inactiva,
                ciudad = ciudad ?? "",
                titular = titular ?? "",
                routingaba = routingaba ?? "",
                saldoconciliado = saldoconciliado
            };
            ServiceLocator.CuentaBancaria.Modificar(dto).GetAwaiter().GetResult();
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator.CuentaBancaria.CantReg(codempresa).GetAwaiter().GetResult();
        }

        public int ExistePeriodoConciliado(string codcuenta, int mes, int anio, int codempresa)
        {
            return ServiceLocator.CuentaBancaria.ExistePeriodoConciliado(codcuenta, mes, anio, codempresa).GetAwaiter().GetResult();
        }


        public void ActualizarSaldo(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {
        }

        public void ActualizarSaldoConTransaccion(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {
        }

        /// <summary>
        /// Uses ToDto, so saldobanco is sent on insert, unlike in Modificar.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.CuentaBancaria.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(string codcuenta, int codempresa)
        {
            ServiceLocator.CuentaBancaria.Eliminar(codcuenta, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// cuenta is sent as codcuentaactivo1, matching AgregarCuentaAsync.
        /// </summary>
        public void AgregarCuenta(string codcuentabancaria, string cuenta, int codempresa)
        {
            ServiceLocator.CuentaBancaria.AgregarCuenta(new ContractsCuentaCuenta
            {
                codcuentabancaria = codcuentabancaria ?? "",
                codcuentaactivo1 = cuenta ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void ModificarCuenta(string codcuentabancaria, string cuenta, int codempresa)
        {
            ServiceLocator.CuentaBancaria.ModificarCuenta(new ContractsCuentaCuenta
            {
                codcuentabancaria = codcuentabancaria ?? "",
                codcuentaactivo1 = cuenta ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void EliminarCuenta(string codcuenta, int codempresa)
        {
            ServiceLocator.CuentaBancaria.EliminarCuenta(codcuenta, codempresa).GetAwaiter().GetResult();
        }

        public void ActualizarSaldoConciliacion(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {
            ServiceLocator.CuentaBancaria.ActualizarSaldoConciliacion(new ContractsCuentaSaldoConciliacion
            {
                accion = accion ?? "",
                operacion = operacion ?? "",
                monto = monto,
                codcuenta = codcuenta ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void AgregarConciliacion(int codconciliacion, string cuentabco, int registro, DateTime fecha, string tipo, string documento, string descripcion,
            string operacion, double monto, int conciliado, int guardado, int codempresa)
        {
            ServiceLocator.CuentaBancaria.AgregarConciliacion(new ContractsCuentaConciliacionDetalle
            {
                codconciliacion = codconciliacion,
                cuentabco = cuentabco ?? "",
                registro = registro,
                fecha = fecha,
                tipo = tipo ?? "",
                documento = documento ?? "",
                descripcion = descripcion ?? "",
                operacion = operacion ?? "",
                monto = monto,
                conciliado = conciliado,
                guardado = guardado,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void EliminarConciliacion(int codconciliacion, int codempresa)
        {
            ServiceLocator.CuentaBancaria.EliminarConciliacion(codconciliacion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Variante sincrona de <see cref="GuardarMaestroAtomicoAsync"/>.
        /// </summary>
        public ContractsMaestroAtomicoResult GuardarMaestroAtomico(
            string cuentaContable,
            bool esModificacion,
            bool emitirCheques,
            bool chequeraEsModificacion,
            string chequeraCodchequera,
            int chequeraNroPrimer,
            int chequeraNroUltimo,
            int chequeraCantidad,
            string chequeraStatus)
        {
            // Builds exactly the same input as GuardarMaestroAtomicoAsync, so any change to one
            // mapping must be repeated in the other to keep both forms in step.
            var input = new ContractsMaestroAtomicoInput
            {
                Codempresa = codempresa,
                Operacion = esModificacion ? "MODIFICAR" : "AGREGAR",
                Cuenta = ToDto(),
                CuentaContable = cuentaContable ?? "",
                EmitirCheques = emitirCheques,
                ChequeraOperacion = !emitirCheques
                    ? Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Ninguna
                    : chequeraEsModificacion
                        ? Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Chequera_Modificar
                        : Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Chequera_Agregar,
            };
            if (input.ChequeraOperacion != Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Ninguna)
            {
                input.Chequera = new ContractsChequera
                {
                    codchequera = chequeraCodchequera ?? "",
                    codcuentabancaria = codcuenta ?? "",
                    descripcion = "",
                    nroprimercheque = chequeraNroPrimer,
                    nroultimocheque = chequeraNroUltimo,
                    cantidadcheques = chequeraCantidad,
                    status = chequeraStatus ?? "",
                    codempresa = codempresa,
                };
            }
            // Blocks until the service returns the combined result.
            return ServiceLocator.CuentaBancaria.GuardarMaestroAtomicoAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Alta de una cuenta bancaria nueva que ademas crea su cuenta contable
        /// bajo <paramref name="padre"/> y, si se emiten cheques, agrega la Chequera.
        /// </summary>
        public Task<ContractsMaestroAtomicoResult> GuardarMaestroAtomicoCrearCuentaAsync(
            string padre,
            string descripcion,
            bool emitirCheques,
            string chequeraCodchequera,
            int chequeraNroPrimer,
            int chequeraNroUltimo,
            int chequeraCantidad,
            string chequeraStatus)
        {
            // Operacion is fixed to AGREGAR and CuentaContable is sent empty, while
            // CrearCuentaContable is set to true. The chequera can only be added in this method,
            // never modified.
            var input = new ContractsMaestroAtomicoInput
            {
                Codempresa = codempresa,
                Operacion = "AGREGAR",
                Cuenta = ToDto(),
                CuentaContable = "",
                EmitirCheques = emitirCheques,
                ChequeraOperacion = emitirCheques
                    ? Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Chequera_Agregar
                    : Entidades.Contracts.Dtos.ChequeraOperacionAtomica.Ninguna,
                CrearCuentaContable = true,
                CuentaContablePadre = padre ?? "",
                CuentaContableDescripcion = descripcion ?? "",
            };
            // Tests emitirCheques directly. This matches the ChequeraOperacion check in the other
            // two save methods, because here only Chequera_Agregar or Ninguna can be chosen.
            if (emitirCheques)
            {
                input.Chequera = new ContractsChequera
                {
                    codchequera = chequeraCodchequera ?? "",
                    codcuentabancaria = codcuenta ?? "",
                    descripcion = "",
                    nroprimercheque = chequeraNroPrimer,
                    nroultimocheque = chequeraNroUltimo,
                    cantidadcheques = chequeraCantidad,
                    status = chequeraStatus ?? "",
                    codempresa = codempresa,
                };
            }
            // Returns the service task without awaiting it, so exceptions appear when the caller
            // awaits.
            return ServiceLocator.CuentaBancaria.GuardarMaestroAtomicoAsync(input);
        }

        // ======= helpers =======

        private ContractsCuenta ToDto() => new ContractsCuenta
        {
            codcuenta = codcuenta ?? "",
            cuenta = cuenta ?? "",
            codbanco = codbanco ?? "",
            codempresa = codempresa,
            tipocuenta = tipocuenta ?? "",
            sucursal = sucursal ?? "",
            saldoconciliado = saldoconciliado,
            saldobanco = saldobanco,
            inactiva = inactiva,
            ciudad = ciudad ?? "",
            titular = titular ?? "",
            routingaba = routingaba ?? "",
        };

        /// <summary>
        /// Copies every DTO field into the properties, turning null strings into empty ones.
        /// Numbers are copied as they are, including codempresa, which can overwrite the value
        /// passed to a factory.
        /// </summary>
        private void CopyFrom(ContractsCuenta d)
        {
            codcuenta = d.codcuenta ?? "";
            cuenta = d.cuenta ?? "";
            codbanco = d.codbanco ?? "";
            codempresa = d.codempresa;
            tipocuenta = d.tipocuenta ?? "";
            sucursal = d.sucursal ?? "";
            saldoconciliado = d.saldoconciliado;
            saldobanco = d.saldobanco;
            inactiva = d.inactiva;
            ciudad = d.ciudad ?? "";
            titular = d.titular ?? "";
            routingaba = d.routingaba ?? "";
        }

        /// <summary>
        /// Builds the fourteen-column account table. descripcioncuenta is composed as cuenta + " -
        /// " + codcuenta without the null coalescing used for the other columns. String
        /// concatenation treats null as empty, so cuenta 1105 with codcuenta BN01 gives "1105 -
        /// BN01", and a null cuenta gives " - BN01".
        /// </summary>
        private static DataTable ListaConDescripcion(System.Collections.Generic.List<ContractsCuenta>? lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("codbanco", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipocuenta", typeof(string));
            dt.Columns.AddDedup("sucursal", typeof(string));
            dt.Columns.AddDedup("saldoconciliado", typeof(double));
            dt.Columns.AddDedup("saldobanco", typeof(double));
            dt.Columns.AddDedup("inactiva", typeof(int));
            dt.Columns.AddDedup("ciudad", typeof(string));
            dt.Columns.AddDedup("titular", typeof(string));
            dt.Columns.AddDedup("routingaba", typeof(string));
            dt.Columns.AddDedup("descripcioncuenta", typeof(string));
            dt.Columns.AddDedup("NombreBanco", typeof(string));
            // A null list yields the full schema with no rows.
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(
                        c.codcuenta ?? "", c.cuenta ?? "", c.codbanco ?? "", c.codempresa,
                        c.tipocuenta ?? "", c.sucursal ?? "", c.saldoconciliado, c.saldobanco,
                        c.inactiva, c.ciudad ?? "", c.titular ?? "", c.routingaba ?? "", c.cuenta + " - " + c.codcuenta, c.NombreBanco ?? "");
            return dt;
        }

        /// <summary>
        /// Two string columns, Cuenta and Nombre, with null fields written as empty strings.
        /// </summary>
        private static DataTable CboToDataTable(System.Collections.Generic.List<ContractsCbo>? lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Cuenta", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.Cuenta ?? "", c.Nombre ?? "");
            return dt;
        }

        /// <summary>
        /// Saldo is written from the DTO value with no coalescing; the other two columns use empty
        /// strings for null.
        /// </summary>
        private static DataTable MovToDataTable(System.Collections.Generic.List<ContractsMov>? lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Cod", typeof(string));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            dt.Columns.AddDedup("Saldo", typeof(double));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.Cod ?? "", c.Cuenta ?? "", c.Saldo);
            return dt;
        }

        /// <summary>GALVEFEN generico -> DataTable. Todas las columnas se crean como object y los valores JSON se convierten a su tipo nativo.</summary>
        private static DataTable ToDt(ContractsGalvefenTabla? dto)
        {
            // Column order follows dto.Columnas, and each row's values are placed by index.
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Stops at the shorter of the row and the column list. Extra values in a row are
                // dropped, and missing trailing cells keep the new row's default, DBNull.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Builds the table in two passes, because column types can only be chosen after all the
        /// values are unwrapped.
        /// </summary>
        private static DataTable ToDtTipado(ContractsGalvefenTabla? src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            // The column count comes from Columnas, and every row is padded or cut to that width.
            // A short row leaves nulls at the end, and an over-long row loses its extra cells.
            var nCols = src.Columnas.Count;
            var rows = new System.Collections.Generic.List<object?[]>();
            foreach (var fila in src.Filas)
            {
                var vals = new object?[nCols];
                for (int i = 0; i < nCols && i < fila.Count; i++)
                    vals[i] = Unwrap(fila[i]);
                rows.Add(vals);
            }

            // Each column's type is decided by its first non-null value across all rows: string if
            // that value is a string or if the column is entirely null, otherwise object. For
            // example, the values null, 7, "x" give object because 7 is seen first, while null,
            // "x", 7 give string. Text that Unwrap turned into a DateTime makes its column object.
            for (int i = 0; i < nCols; i++)
            {
                bool foundNonNull = false;
                bool isString = false;
                foreach (var vals in rows)
                {
                    if (vals[i] != null)
                    {
                        foundNonNull = true;
                        // Only this first non-null value is inspected; later values of other kinds
                        // are not considered.
                        isString = vals[i] is string;
                        break;
                    }
                }
                dt.Columns.AddDedup(src.Columnas[i], isString || !foundNonNull ? typeof(string) : typeof(object));
            }

            foreach (var vals in rows)
            {
                var row = dt.NewRow();
                for (int i = 0; i < nCols; i++)
                    row[i] = vals[i] ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            // The rows start in the Unchanged state, as in Buscar.
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Turns System.Text.Json elements into CLR values. Any other object, including null, is
        /// returned as it is.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        // The string is read first, but when TryGetDateTime accepts it as an ISO
                        // 8601 date-time, the DateTime is returned instead. Date-like text
                        // therefore never arrives as a string.
                        var s = je.GetString();
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Integers that fit in a long come back as long, for example 42 as 42L. A
                        // value such as 42.5 fails that test and comes back as the double 42.5. A
                        // number that neither call accepts is returned as its raw JSON text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Null:
                        return null;
                }
            }
            // Object, array and undefined kinds fall through to here and are returned as the
            // JsonElement itself, as is any value that was not a JsonElement.
            return v;
        }
    }
}
