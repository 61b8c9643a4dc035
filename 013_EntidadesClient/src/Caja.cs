/*
 * Wraps the server's cash-register ("caja") operations for client code and turns their results
 * into DataTables. Most operations come in an async form and a blocking form, and both forward to
 * ServiceLocator.Caja. The instance writes (Agregar, Modificar, ModificarEstado, GuardarAtomico,
 * ConfigurarCajaAtomico and their async forms) send the object's current property values, so those
 * properties must be set first, either by hand or by the loading constructors and CreateAsync
 * factories. Server lists become tables through four private converters, including a generic one
 * that turns JSON cells into CLR values. A group of static methods works on the durable outbox
 * store for the atomic "abrir pronóstico" opening: it finds an uncertain pending opening, marks
 * one as applied, and reconciles the confirmed ones.
 */
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Holds one caja's fields and exposes both query and write operations; the query methods do
    /// not read or change the instance fields and use only their arguments.
    /// </summary>
    public class Caja
    {
        /// <summary>Consultar lista de cajas (con descripcioncaja).</summary>
        public async Task<System.Data.DataTable> ObtenerTodosLegacyAsync(int codempresa)
        {
            // The server list is turned into a table with one column per CajaDto property, plus
            // descripcioncaja.
            var lista = await ServiceLocator.Caja.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ToDataTableConDescripcion(lista);
        }
        /// <summary>Consultar lista de objetos del tipo Caja (con descripcioncaja).</summary>
        public async Task<System.Data.DataTable> ObtenerTodos2Async(int codempresa)
        {
            var lista = await ServiceLocator.Caja.ObtenerTodos2(codempresa).ConfigureAwait(false);
            return ToDataTableConDescripcion(lista);
        }
        /// <summary>Consultar cajas por sucursales (dropdown).</summary>
        public async Task<System.Data.DataTable> ObtenerCajaxSucursalesAsync(string usuario, int codempresa)
        {
            var lista = await ServiceLocator.Caja.ObtenerCajaxSucursales(usuario, codempresa).ConfigureAwait(false);
            // Dropdown results give a two-column Codigo/Nombre table, and a null list gives that
            // table with no rows.
            return CboToDataTable(lista);
        }
        /// <summary>Ver cajas x sucursales por ADMIN.</summary>
        public async Task<System.Data.DataTable> ObtenerCajaxSucursales_AdminAsync(string usuario, int codempresa)
        {
            var lista = await ServiceLocator.Caja.ObtenerCajaxSucursalesAdmin(usuario, codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }
        /// <summary>Obtener lista de cajas (dropdown — Codigo/Nombre).</summary>
        public async Task<System.Data.DataTable> CboCajaAsync(int codempresa)
        {
            var lista = await ServiceLocator.Caja.CboCaja(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }
        /// <summary>Obtener lista de cajas MOVIMIENTO (Codigo/Nombre/Saldo).</summary>
        public async Task<System.Data.DataTable> ObtenerTodosMovCjaAsync(int codempresa)
        {
            var lista = await ServiceLocator.Caja.ObtenerTodosMovCja(codempresa).ConfigureAwait(false);
            // Movement lists give a Codigo/Nombre/Saldo table built by MovToDataTable.
            return MovToDataTable(lista);
        }
        /// <summary>Consultar registros de una caja.</summary>
        public async Task<System.Data.DataTable> ObtenerTodosMovCjaUnicaAsync(string codcaja, int codempresa)
        {
            var lista = await ServiceLocator.Caja.ObtenerTodosMovCjaUnica(codcaja, codempresa).ConfigureAwait(false);
            return MovToDataTable(lista);
        }
        /// <summary>Validar: ¿existe un comprobante de la caja?</summary>
        public async Task<bool> ExisteRegAsync(string codcaja, int codempresa)
        {
            return await ServiceLocator.Caja.ExisteReg(codcaja, codempresa).ConfigureAwait(false);
        }
        /// <summary>Validar: ¿existen movimientos de la caja?</summary>
        public async Task<bool> ExistenMovimientosAsync(string codcaja, int codempresa)
        {
            return await ServiceLocator.Caja.ExistenMovimientos(codcaja, codempresa).ConfigureAwait(false);
        }
        /// <summary>Verificar si la cuenta de la caja es válida.</summary>
        public async Task<bool> ExisteCuentaCajaAsync(string codcaja, int codempresa)
        {
            return await ServiceLocator.Caja.ExisteCuentaCaja(codcaja, codempresa).ConfigureAwait(false);
        }
        public async Task<bool> ExisteCuentaCajaValidaAsync(string codcaja, int codempresa)
        {
            return await ServiceLocator.Caja.ExisteCuentaCajaValida(codcaja, codempresa).ConfigureAwait(false);
        }
        /// <summary>Dato escalar: cuenta de la caja.</summary>
        public async Task<string?> ObtenerCtaCajaAsync(string codcaja, int codempresa)
        {
            return await ServiceLocator.Caja.ObtenerCtaCaja(codcaja, codempresa).ConfigureAwait(false);
        }
        /// <summary>Dato escalar: código de arqueo de la caja para el usuario.</summary>
        public async Task<string?> ObtenerCodArqueoCajaAsync(string codcaja, string usuario, int codempresa)
        {
            return await ServiceLocator.Caja.ObtenerCodArqueoCaja(codcaja, usuario, codempresa).ConfigureAwait(false);
        }
        /// <summary>Dato escalar: siguiente número de caja.</summary>
        public async Task<int> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.Caja.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }
        /// <summary>Conteo escalar de cajas de la empresa.</summary>
        public async Task<int> CantRegLegacyAsync(int codempresa)
        {
            return await ServiceLocator.Caja.CantReg(codempresa).ConfigureAwait(false);
        }
        /// <summary>Escalar parametrizado: cuenta contable por código.</summary>
        public async Task<System.Data.DataTable> BuscaCuentaContableAsync(string cuenta, int codempresa)
        {
            // The single value is wrapped in a one-column, one-row table so callers can bind it
            // like the list results.
            var valor = await ServiceLocator.Caja.BuscaCuentaContable(cuenta, codempresa).ConfigureAwait(false);
            var t = new System.Data.DataTable();
            t.Columns.AddDedup("codcuentaactivo1", typeof(string));
            // A null result becomes an empty string, so the table always has exactly one row.
            t.Rows.Add(valor ?? "");
            return t;
        }
        /// <summary>Escalar parametrizado: saldo de la caja.</summary>
        public async Task<System.Data.DataTable> SaldoCajaAsync(string codcaja, int codempresa)
        {
            var valor = await ServiceLocator.Caja.SaldoCaja(codcaja, codempresa).ConfigureAwait(false);
            var t = new System.Data.DataTable();
            // The saldo value goes into a single decimal column; the table always has one row.
            t.Columns.AddDedup("saldo", typeof(decimal));
            t.Rows.Add(valor);
            return t;
        }
        /// <summary>Buscar cajas: Codigo/Nombre/Descripcion/saldo.</summary>
        public async Task<System.Data.DataTable> BuscarAsync(int codempresa, string termino)
        {
            // The search DTO is built only from the arguments; no instance field is sent.
            var lista = await ServiceLocator.Caja.Buscar(new CajaBuscarInputDto { codempresa = codempresa, termino = termino }).ConfigureAwait(false);
            var t = new System.Data.DataTable();
            t.Columns.AddDedup("codcaja", typeof(string));
            t.Columns.AddDedup("nombre", typeof(string));
            t.Columns.AddDedup("descripcioncaja", typeof(string));
            t.Columns.AddDedup("saldo", typeof(decimal));
            foreach (var x in lista)
            {
                // Null text fields become empty strings, and saldo is stored as it arrives.
                t.Rows.Add(x.codcaja ?? "", x.nombre ?? "", x.descripcioncaja ?? "", x.saldo);
            }
            // Marks the added rows as Unchanged, so a bound grid or adapter sees no pending
            // inserts; the other converters do not do this, so their rows stay in the Added state.
            t.AcceptChanges();
            return t;
        }
        /// <summary>Agregar una caja.</summary>
        public async Task AgregarAsync()
        {
            // ToDto sends a snapshot of every instance property, with null text replaced by empty
            // strings, so the fields must be filled before this call.
            await ServiceLocator.Caja.Agregar(ToDto()).ConfigureAwait(false);
        }
        /// <summary>Actualizar propiedades de una caja.</summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Caja.Modificar(ToDto()).ConfigureAwait(false);
        }
        /// <summary>Eliminar una caja.</summary>
        public async Task EliminarAsync(string codcaja, int codempresa)
        {
            await ServiceLocator.Caja.Eliminar(codcaja, codempresa).ConfigureAwait(false);
        }
        /// <summary>Modificar el estado de una caja.</summary>
        public async Task ModificarEstadoAsync()
        {
            // Sends the whole snapshot as well, not only the status field, so the other fields
            // should still hold the caja's current values.
            await ServiceLocator.Caja.ModificarEstado(ToDto()).ConfigureAwait(false);
        }
        /// <summary>Actualizar la cuenta de la caja.</summary>
        public async Task AgregarCuentaAsync(string codcaja, string cuenta, int codempresa)
        {
            await ServiceLocator.Caja.AgregarCuenta(codcaja, cuenta, codempresa).ConfigureAwait(false);
        }
        /// <summary>La caja queda sin cuenta contable.</summary>
        public async Task EliminarCtaCajaAsync(string codcaja, int codempresa)
        {
            await ServiceLocator.Caja.EliminarCtaCaja(codcaja, codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// Guardado atómico de la caja y su cuenta contable en una sola transacción del servidor.
        /// </summary>
        public async Task<CajaGuardarAtomicoResultDto?> GuardarAtomicoAsync(string codcuenta, bool esNuevo)
        {
            // Only some instance fields are sent here: status, usuario, vendedor, codarqueo,
            // inactiva and transitoria are not part of this input. codcuenta and esNuevo come from
            // the arguments, and sucursal is sent as it is, which may be null.
            return await ServiceLocator.Caja.GuardarAtomico(new CajaGuardarAtomicoInputDto
            {
                esNuevo = esNuevo,
                codcaja = codcaja,
                nombre = nombre,
                saldo = saldo,
                codcuenta = codcuenta,
                codempresa = codempresa,
                cajachica = cajachica,
                cupoChica = cupoChica,
                umbralAutorizaChica = umbralAutorizaChica,
                sucursal = sucursal,
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Configurar caja: arqueo y asignación de la caja en una sola transacción del servidor.
        /// </summary>
        public async Task<CajaConfigurarAtomicoResultDto?> ConfigurarCajaAtomicoAsync(ArqueoAgregarInputDto arqueo)
        {
            // The arqueo DTO is passed through unchanged; the caja half of the request comes from
            // the usuario, status, codcaja and vendedor fields plus codempresa.
            return await ServiceLocator.Caja.ConfigurarCajaAtomico(new CajaConfigurarAtomicoInputDto
            {
                Codempresa = codempresa,
                Arqueo = arqueo,
                cajaUsuario = usuario,
                cajaStatus = status,
                cajaCodcaja = codcaja,
                cajaVendedor = vendedor,
            }).ConfigureAwait(false);
        }

        /// <summary>Auditoría de corrección de arqueos.</summary>
        public async Task<System.Data.DataTable> HistorialCorreccionAsync(int codarqueo, int codempresa)
        {
            // The report arrives as generic columns and rows, and ToDt rebuilds it into a table of
            // object-typed columns.
            return ToDt(await ServiceLocator.Caja.HistorialCorreccion(codarqueo, codempresa).ConfigureAwait(false));
        }

        /// <summary>Filas del corte a depositar.</summary>
        public async Task<System.Data.DataTable> DatosDepositoAsync(int codarqueo, int codempresa)
        {
            return ToDt(await ServiceLocator.Caja.DatosDeposito(codarqueo, codempresa).ConfigureAwait(false));
        }

        /// <summary>Depósitos pendientes del día.</summary>
        public async Task<System.Data.DataTable> DatosDepositoPendientesAsync(DateTime hoy, string sucursal, int codarqueo, int codempresa)
        {
            // The date, branch and arqueo are passed straight to the server, and the generic
            // result goes through ToDt.
            return ToDt(await ServiceLocator.Caja.DatosDepositoPendientes(hoy, sucursal, codarqueo, codempresa).ConfigureAwait(false));
        }

        /// <summary>Cruce del saldo de las cajas contra el saldo del mayor.</summary>
        public async Task<System.Data.DataTable> ReporteSaldosCajaVsMayorAsync(int codempresa, string? codcaja,
            decimal tolerancia, DateTime? desde = null, DateTime? hasta = null)
        {
            // desde and hasta are optional and are forwarded as null when omitted; tolerancia is
            // passed unchanged.
            return ToDt(await ServiceLocator.Caja.ReporteSaldosCajaVsMayor(codempresa, codcaja, tolerancia, desde, hasta).ConfigureAwait(false));
        }

        /// <summary>Abrir caja en una sola operación atómica del servidor.</summary>
        public static async Task<CajaAbrirPronosticoAtomicoResultDto?> AbrirPronosticoAtomicoAsync(
            CajaAbrirPronosticoAtomicoInputDto input)
        {
            // Static because the opening is described entirely by the input DTO; no instance state
            // is used.
            return await ServiceLocator.Caja.AbrirPronosticoAtomico(input).ConfigureAwait(false);
        }

        /// <summary>Vista previa server-side de apertura.</summary>
        public static async Task<CajaAperturaPronosticoVistaPreviaDto?> VistaPreviaAperturaPronosticoAsync(
            int codempresa, string codcaja, string codsucursal)
        {
            // Returns the server's preview DTO, or null, without touching the outbox store.
            return await ServiceLocator.Caja.VistaPreviaAperturaPronostico(codempresa, codcaja, codsucursal).ConfigureAwait(false);
        }

        /// <summary>Marca como aplicada la apertura pendiente.</summary>
        public static bool MarcarAperturaPronosticoAplicada(
            string idempotencyKey, DurableHttpOperationStore? almacen = null)
        {
            // A blank key returns false before any client or store is created.
            if (string.IsNullOrWhiteSpace(idempotencyKey))
            {
                return false;
            }
            // Uses the supplied store when one is given and otherwise the client's default store;
            // the result of MarkApplied is returned directly.
            return (almacen == null ? new DurableHttpPostClient() : new DurableHttpPostClient(almacen))
                .MarkApplied(idempotencyKey);
        }

        /// <summary>
        /// Busca una apertura pendiente cuya entrada coincida con la misma empresa, caja, usuario,
        /// fecha, estado de caja visto y arqueo visto; null si no hay ninguna.
        /// </summary>
        public static CajaAbrirPronosticoAtomicoInputDto? BuscarAperturaPronosticoIncierta(
            int codempresa, string codcaja, string usuario, DateTime fechaServidor,
            bool cajaAbierta, int codarqueoCaja, DurableHttpOperationStore? almacen = null)
        {
            // Uses the supplied store when one is given and otherwise the client's default store,
            // the same rule as MarkApplied.
            var cliente = almacen == null ? new DurableHttpPostClient() : new DurableHttpPostClient(almacen);
            // Looks only at payloads saved under this route and accepts the first one the
            // predicate matches. Codes and users are compared trimmed and case-insensitively, with
            // null treated as empty, so a stored " c01 " matches "C01". Only the date part of
            // FechaReferencia is compared with fechaServidor. The caja open state and the arqueo
            // number the caller saw must match exactly.
            if (!cliente.TryGetResumablePayload<CajaAbrirPronosticoAtomicoInputDto>(
                    "api/caja/abrir-pronostico-atomico",
                    p => p != null
                        && p.Codempresa == codempresa
                        && string.Equals((p.Codcaja ?? "").Trim(), (codcaja ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
                        && string.Equals((p.Usuario ?? "").Trim(), (usuario ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
                        && p.FechaReferencia.Date == fechaServidor.Date
                        && p.CajaAbiertaVista == cajaAbierta
                        && p.CodarqueoVisto == codarqueoCaja,
                    out var candidato))
            {
                // No matching resumable payload means no opening is in doubt for this context.
                return null;
            }
            return candidato;
        }

        /// <summary>
        /// Marca como aplicadas las aperturas confirmadas de la caja cuyo arqueo confirmado es el vigente.
        /// No lanza excepciones; devuelve cuántas se marcaron.
        /// </summary>
        public static int ConciliarAperturasPronosticoAplicadas(
            int codempresa, string codcaja, int codarqueoVigente, DurableHttpOperationStore? almacen = null)
        {
            // Counts only the operations whose MarkApplied call reports success.
            var aplicadas = 0;
            // A zero or negative current arqueo cannot match a confirmed opening, so the store is
            // not read at all.
            if (codarqueoVigente <= 0)
            {
                return 0;
            }
            IReadOnlyList<DurableHttpOperation> ops;
            DurableHttpOperationStore store;
            try
            {
                // Uses the supplied store or the default one; any failure while creating or
                // loading it gives 0 instead of an exception.
                store = almacen ?? new DurableHttpOperationStore();
                ops = store.LoadAll();
            }
            catch (Exception)
            {
                return 0;
            }
            // Web defaults read camelCase JSON and match property names case-insensitively.
            var opts = new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web);
            foreach (var o in ops)
            {
                // Only Confirmed operations are candidates, because they are the ones with a
                // stored server response; pending or other states are left alone.
                if (o == null || !string.Equals(o.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal))
                {
                    continue;
                }
                // The route is compared trimmed, without leading slashes and case-insensitively,
                // so "/api/caja/abrir-pronostico-atomico" also matches.
                if (!string.Equals((o.Route ?? "").Trim().TrimStart('/'), "api/caja/abrir-pronostico-atomico",
                        StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                try
                {
                    // The saved request payload gives the empresa and caja the opening was for.
                    var input = System.Text.Json.JsonSerializer.Deserialize<CajaAbrirPronosticoAtomicoInputDto>(o.PayloadJson, opts);
                    // A null stored response becomes an empty string, which makes deserialization
                    // throw; the catch below then skips that entry.
                    var res = System.Text.Json.JsonSerializer.Deserialize<CajaAbrirPronosticoAtomicoResultDto>(
                        o.ConfirmedResponse ?? "", opts);
                    // Skips replies that failed to parse or report failure, and openings for
                    // another empresa or caja; codes are compared trimmed and case-insensitively.
                    if (input == null || res == null || !res.Success
                        || input.Codempresa != codempresa
                        || !string.Equals((input.Codcaja ?? "").Trim(), (codcaja ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // El arqueo confirmado de la apertura debe ser el que el estado vigente reporta.
                    if (res.Codarqueo != codarqueoVigente)
                    {
                        // Example: the server reports arqueo 57 as current. A confirmed opening
                        // that returned Codarqueo 56 belongs to an older arqueo and stays
                        // unmarked, while one that returned 57 is marked.
                        continue;
                    }
                    // MarkApplied can return false, so it is counted only when the store reports a
                    // change.
                    if (store.MarkApplied(o.OperationId))
                    {
                        aplicadas++;
                    }
                }
                catch (Exception)
                {
                }
            }
            return aplicadas;
        }

        public void ActualizarSaldo(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {
        }

        public void ActualizarSaldoConTransaccion(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {
        }

        /// <summary>Auditoría de corrección de arqueos.</summary>
        public System.Data.DataTable HistorialCorreccion(int codarqueo, int codempresa)
        {
            // Blocking counterpart of HistorialCorreccionAsync; it waits on the same server call
            // and builds the table with ToDt.
            return ToDt(ServiceLocator.Caja.HistorialCorreccion(codarqueo, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>Filas del corte a depositar.</summary>
        public System.Data.DataTable DatosDeposito(int codarqueo, int codempresa)
        {
            return ToDt(ServiceLocator.Caja.DatosDeposito(codarqueo, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>Depósitos pendientes del día.</summary>
        public System.Data.DataTable DatosDepositoPendientes(DateTime hoy, string sucursal, int codarqueo, int codempresa)
        {
            return ToDt(ServiceLocator.Caja.DatosDepositoPendientes(hoy, sucursal, codarqueo, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>Cruce del saldo de las cajas contra el saldo del mayor.</summary>
        public System.Data.DataTable ReporteSaldosCajaVsMayor(int codempresa, string? codcaja,
            decimal tolerancia, DateTime? desde = null, DateTime? hasta = null)
        {
            return ToDt(ServiceLocator.Caja.ReporteSaldosCajaVsMayor(codempresa, codcaja, tolerancia, desde, hasta).GetAwaiter().GetResult());
        }

        /// <summary>Instancia por codcaja|codempresa.</summary>
        public static async Task<Caja> CreateAsync(string codcaja, int codempresa)
        {
            var instance = new Caja();
            await instance.InitializeFromApiAsync1(codcaja, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(string codcaja, int codempresa)
        {
            // With a blank codcaja or a non-positive company, the instance keeps its defaults
            // (codcaja "" and codempresa 0), not the argument values.
            if (string.IsNullOrWhiteSpace(codcaja) || codempresa <= 0)
            {
                return;
            }

            // When Top1 returns null, the instance is also left with its defaults.
            var d = await ServiceLocator.Caja.Top1(codcaja, codempresa).ConfigureAwait(false);
            if (d is not null)
            {
                // CopyFrom overwrites every field, including codempresa, with the server's values.
                CopyFrom(d);
            }
        }

        /// <summary>Primera caja de la empresa; si no hay registros → codcaja = N/A.</summary>
        public static async Task<Caja> CreateAsync(int codempresa)
        {
            var instance = new Caja();
            await instance.InitializeFromApiAsync2(codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Loads the company's first caja; when there is none, the instance is marked rather than
        /// left blank.
        /// </summary>
        private async Task InitializeFromApiAsync2(int codempresa)
        {
            var d = await ServiceLocator.Caja.PrimeraCaja(codempresa).ConfigureAwait(false);
            if (d is not null)
            {
                CopyFrom(d);
            }
            else
            {
                // "N/A" in codcaja is the only signal that no caja exists; the other fields,
                // codempresa included, keep their defaults.
                codcaja = "N/A";
            }
        }

        /// <summary>
        /// These properties are what ToDto and the atomic requests send, and what CopyFrom fills
        /// from the server.
        /// </summary>
        public string codcaja { get; set; } = "";
        public string nombre { get; set; } = "";
        public decimal saldo { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; } = "";
        public string usuario { get; set; } = "";
        public string vendedor { get; set; } = "";
        public int codarqueo { get; set; }
        public int inactiva { get; set; }
        public int transitoria { get; set; }
        public int cajachica { get; set; }
        public decimal cupoChica { get; set; }
        public decimal umbralAutorizaChica { get; set; }
        /// <summary>
        /// The only nullable field: CopyFrom keeps a null from the server, ToDto sends it as "",
        /// and the atomic save sends it as null.
        /// </summary>
        public string? sucursal { get; set; }


        /// <summary>
        /// Gives an instance with empty fields, to be filled by the caller before Agregar or
        /// GuardarAtomico.
        /// </summary>
        public Caja()
        {
        }

        /// <summary>
        /// Blocking equivalent of CreateAsync(codcaja, codempresa): with the same guard, invalid
        /// arguments leave the defaults.
        /// </summary>
        public Caja(string codcaja, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcaja) || codempresa <= 0)
            {
                return;
            }

            // Waits synchronously on the server call while the object is being built.
            var d = ServiceLocator.Caja.Top1(codcaja, codempresa).GetAwaiter().GetResult();
            if (d is not null)
            {
                CopyFrom(d);
            }
        }

        /// <summary>
        /// Blocking equivalent of CreateAsync(codempresa): it uses the same "N/A" marker when the
        /// company has no caja.
        /// </summary>
        public Caja(int codempresa)
        {
            var d = ServiceLocator.Caja.PrimeraCaja(codempresa).GetAwaiter().GetResult();
            if (d is not null)
            {
                CopyFrom(d);
            }
            else
            {
                codcaja = "N/A";
            }
        }

        /// <summary>Consultar lista de cajas (con descripcioncaja).</summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            // Waits on the same server call as ObtenerTodosAsync and builds the same table shape.
            var lista = ServiceLocator.Caja.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return ToDataTableConDescripcion(lista);
        }
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.Caja.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ToDataTableConDescripcion(lista);
        }
        /// <summary>Consultar lista de objetos del tipo Caja (con descripcioncaja y saldo).</summary>
        public DataTable ObtenerTodos2(int codempresa)
        {
            var lista = ServiceLocator.Caja.ObtenerTodos2(codempresa).GetAwaiter().GetResult();
            return ToDataTableConDescripcion(lista);
        }

        /// <summary>Consultar cajas por sucursales (dropdown).</summary>
        public DataTable ObtenerCajaxSucursales(string usuario, int codempresa)
        {
            var lista = ServiceLocator.Caja.ObtenerCajaxSucursales(usuario, codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        /// <summary>Ver cajas x sucursales por ADMIN.</summary>
        public DataTable ObtenerCajaxSucursales_Admin(string usuario, int codempresa)
        {
            var lista = ServiceLocator.Caja.ObtenerCajaxSucursalesAdmin(usuario, codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        /// <summary>Obtener lista de cajas (dropdown — Codigo/Nombre).</summary>
        public DataTable CboCaja(int codempresa)
        {
            var lista = ServiceLocator.Caja.CboCaja(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        /// <summary>Obtener lista de cajas (Codigo/Nombre/Saldo).</summary>
        public DataTable ObtenerTodosMovCja(int codempresa)
        {
            var lista = ServiceLocator.Caja.ObtenerTodosMovCja(codempresa).GetAwaiter().GetResult();
            return MovToDataTable(lista);
        }

        /// <summary>Consultar registros de una caja.</summary>
        public DataTable ObtenerTodosMovCjaUnica(string codcaja, int codempresa)
        {
            var lista = ServiceLocator.Caja.ObtenerTodosMovCjaUnica(codcaja, codempresa).GetAwaiter().GetResult();
            return MovToDataTable(lista);
        }

        /// <summary>Validar que no tenga comprobantes.</summary>
        public bool ExisteReg(string codcaja, int codempresa)
        {
            // Blocking forms from here on return the server's scalar unchanged.
            return ServiceLocator.Caja.ExisteReg(codcaja, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>¿Tiene movimientos?</summary>
        public bool ExistenMovimientos(string codcaja, int codempresa)
        {
            return ServiceLocator.Caja.ExistenMovimientos(codcaja, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>¿Tiene cuenta?</summary>
        public bool ExisteCuentaCaja(string codcaja, int codempresa)
        {
            return ServiceLocator.Caja.ExisteCuentaCaja(codcaja, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteCuentaCajaValida(string codcaja, int codempresa)
        {
            return ServiceLocator.Caja.ExisteCuentaCajaValida(codcaja, codempresa).GetAwaiter().GetResult();
        }

        public string? ObtenerCtaCaja(string codcaja, int codempresa)
        {
            return ServiceLocator.Caja.ObtenerCtaCaja(codcaja, codempresa).GetAwaiter().GetResult();
        }

        public string? ObtenerCodArqueoCaja(string codcaja, string usuario, int codempresa)
        {
            return ServiceLocator.Caja.ObtenerCodArqueoCaja(codcaja, usuario, codempresa).GetAwaiter().GetResult();
        }

        public int ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.Caja.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator.Caja.CantReg(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Task-based: llamar en el evento del botón para no congelar la UI.</summary>
        public System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
            => ServiceLocator.Caja.CantReg(codempresa);

        /// <summary>Dato escalar: cuenta contable por código.</summary>
        public DataTable BuscaCuentaContable(string cuenta, int codempresa)
        {
            // Same one-row table as BuscaCuentaContableAsync, with null mapped to an empty string.
            var valor = ServiceLocator.Caja.BuscaCuentaContable(cuenta, codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("codcuentaactivo1", typeof(string));
            t.Rows.Add(valor ?? "");
            return t;
        }

        /// <summary>Dato escalar: saldo de la caja.</summary>
        public DataTable SaldoCaja(string codcaja, int codempresa)
        {
            var valor = ServiceLocator.Caja.SaldoCaja(codcaja, codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("saldo", typeof(decimal));
            t.Rows.Add(valor);
            return t;
        }

        /// <summary>Buscar cajas: Codigo/Nombre/Descripcion/saldo.</summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            // Same table and AcceptChanges behaviour as BuscarAsync, built after waiting
            // synchronously.
            var lista = ServiceLocator.Caja.Buscar(new CajaBuscarInputDto { codempresa = codempresa, termino = termino }).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("codcaja", typeof(string));
            t.Columns.AddDedup("nombre", typeof(string));
            t.Columns.AddDedup("descripcioncaja", typeof(string));
            t.Columns.AddDedup("saldo", typeof(decimal));
            foreach (var x in lista)
            {
                t.Rows.Add(x.codcaja ?? "", x.nombre ?? "", x.descripcioncaja ?? "", x.saldo);
            }

            t.AcceptChanges();
            return t;
        }

        /// <summary>Agregar una caja.</summary>
        public void Agregar()
        {
            // Sends the ToDto snapshot, so the instance fields must hold the new caja's data.
            ServiceLocator.Caja.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>Actualizar propiedades de una caja.</summary>
        public void Modificar()
        {
            ServiceLocator.Caja.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>Eliminar una caja.</summary>
        public void Eliminar(string codcaja, int codempresa)
        {
            ServiceLocator.Caja.Eliminar(codcaja, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Modificar el estado de una caja.</summary>
        public void ModificarEstado()
        {
            ServiceLocator.Caja.ModificarEstado(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>Agregar cuenta.</summary>
        public void AgregarCuenta(string codcaja, string cuenta, int codempresa)
        {
            ServiceLocator.Caja.AgregarCuenta(codcaja, cuenta, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Eliminar cta caja.</summary>
        public void EliminarCtaCaja(string codcaja, int codempresa)
        {
            ServiceLocator.Caja.EliminarCtaCaja(codcaja, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Guardado atómico de la caja y su cuenta contable en una sola transacción del servidor.
        /// </summary>
        public CajaGuardarAtomicoResultDto? GuardarAtomico(string codcuenta, bool esNuevo)
        {
            // Sends the same subset of fields as GuardarAtomicoAsync, with codcuenta and esNuevo
            // taken from the arguments.
            return ServiceLocator.Caja.GuardarAtomico(new CajaGuardarAtomicoInputDto
            {
                esNuevo = esNuevo,
                codcaja = codcaja,
                nombre = nombre,
                saldo = saldo,
                codcuenta = codcuenta,
                codempresa = codempresa,
                cajachica = cajachica,
                cupoChica = cupoChica,
                umbralAutorizaChica = umbralAutorizaChica,
                sucursal = sucursal,
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Guardado atómico de una caja nueva creando su cuenta contable en la misma transacción.
        /// <paramref name="descripcion"/> es la descripción de la cuenta a crear.
        /// </summary>
        public Task<CajaGuardarAtomicoResultDto?> GuardarAtomicoCrearCuentaAsync(string? padre, string descripcion)
            => ServiceLocator.Caja.GuardarAtomico(new CajaGuardarAtomicoInputDto
            {
                esNuevo = true,
                codcaja = codcaja,
                nombre = nombre,
                saldo = saldo,
                codcuenta = "",
                codempresa = codempresa,
                cajachica = cajachica,
                cupoChica = cupoChica,
                umbralAutorizaChica = umbralAutorizaChica,
                sucursal = sucursal,
                crearCuentaContable = true,
                cuentaContablePadre = padre,
                cuentaContableDescripcion = descripcion,
            });

        /// <summary>
        /// Configurar caja: arqueo y asignación de la caja en una sola transacción del servidor.
        /// </summary>
        public CajaConfigurarAtomicoResultDto? ConfigurarCajaAtomico(ArqueoAgregarInputDto arqueo)
            => ServiceLocator.Caja.ConfigurarCajaAtomico(new CajaConfigurarAtomicoInputDto
            {
                Codempresa = codempresa,
                Arqueo = arqueo,
                cajaUsuario = usuario,
                cajaStatus = status,
                cajaCodcaja = codcaja,
                cajaVendedor = vendedor,
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Turns the server's generic table into a DataTable. A null source gives a table with no
        /// columns and no rows.
        /// </summary>
        private static DataTable ToDt(CajaTablaDto? src)
        {
            var t = new DataTable();
            if (src == null)
            {
                return t;
            }
            foreach (var columna in src.Columnas)
            {
                // Every column is typed object, because cell types are known only after Unwrap
                // inspects each value.
                t.Columns.AddDedup(columna, typeof(object));
            }
            foreach (var fila in src.Filas)
            {
                var row = t.NewRow();
                // Extra cells past the column count are dropped, and missing ones stay DBNull:
                // with 3 columns, a row of 2 values leaves the third cell empty, and a row of 4
                // loses the fourth.
                for (var i = 0; i < fila.Count && i < t.Columns.Count; i++)
                {
                    // A DataRow cannot hold a CLR null, so unwrapped nulls are stored as
                    // DBNull.Value.
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                }
                t.Rows.Add(row);
            }
            // Marks the rebuilt rows as Unchanged, so the report does not look like pending
            // inserts.
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Cells deserialized as object arrive as JsonElement, and this turns them into plain CLR
        /// values. Any other value is returned unchanged.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v == null)
            {
                return null;
            }
            if (v is JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.Null:
                        return null;
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.String:
                        // Any string that parses as an ISO 8601 date becomes a DateTime, so text
                        // that only looks like a date also changes type.
                        if (e.TryGetDateTime(out var fecha))
                        {
                            return fecha;
                        }
                        return e.GetString();
                    case JsonValueKind.Number:
                        // Whole numbers that fit in 64 bits become long, so 12 gives 12L.
                        // Fractional values such as 12.5 fall through to double.
                        if (e.TryGetInt64(out var entero))
                        {
                            return entero;
                        }
                        if (e.TryGetDouble(out var doble))
                        {
                            return doble;
                        }
                        // Numbers that fit neither long nor double keep their raw JSON text.
                        return e.GetRawText();
                    default:
                        // Objects, arrays and other kinds are returned as their raw JSON text.
                        return e.GetRawText();
                }
            }
            return v;
        }

        /// <summary>
        /// Builds the DTO sent by the instance writes; null strings become "", and numbers are
        /// copied as they are.
        /// </summary>
        private CajaDto ToDto()
        {
            return new CajaDto
            {
                codcaja = codcaja ?? "",
                nombre = nombre ?? "",
                saldo = saldo,
                codempresa = codempresa,
                status = status ?? "",
                usuario = usuario ?? "",
                vendedor = vendedor ?? "",
                codarqueo = codarqueo,
                inactiva = inactiva,
                transitoria = transitoria,
                cajachica = cajachica,
                cupoChica = cupoChica,
                umbralAutorizaChica = umbralAutorizaChica,
                sucursal = sucursal ?? "",
            };
        }

        /// <summary>
        /// Overwrites every field from the DTO; null text fields become "", except sucursal, which
        /// keeps null.
        /// </summary>
        private void CopyFrom(CajaDto d)
        {
            codcaja = d.codcaja ?? "";
            nombre = d.nombre ?? "";
            saldo = d.saldo;
            codempresa = d.codempresa;
            status = d.status ?? "";
            usuario = d.usuario ?? "";
            vendedor = d.vendedor ?? "";
            codarqueo = d.codarqueo;
            inactiva = d.inactiva;
            transitoria = d.transitoria;
            cajachica = d.cajachica;
            cupoChica = d.cupoChica;
            umbralAutorizaChica = d.umbralAutorizaChica;
            sucursal = d.sucursal;
        }

        /// <summary>
        /// Builds the columns by reflection, one per public instance property of CajaDto, so a new
        /// DTO property appears as a new column automatically.
        /// </summary>
        private static DataTable ToDataTableConDescripcion(List<CajaDto>? lista)
        {
            var t = new DataTable();
            var props = typeof(CajaDto).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var p in props)
            {
                // DataColumn does not accept Nullable<T>, so a property of type int? becomes an
                // int column, and its null values are stored as DBNull.
                var tipo = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                t.Columns.Add(p.Name, tipo);
            }
            t.Columns.AddDedup("descripcioncaja", typeof(string));
            // A null list gives a table with all the columns and no rows.
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    var row = t.NewRow();
                    foreach (var p in props)
                    {
                        // Null property values are stored as DBNull.Value, because a DataRow
                        // cannot hold null.
                        row[p.Name] = p.GetValue(x) ?? DBNull.Value;
                    }
                    // The combined label is codcaja, a space, then nombre: "01" and "Principal"
                    // give "01 Principal", and a null code gives " Principal".
                    row["descripcioncaja"] = x.codcaja + " " + x.nombre;
                    t.Rows.Add(row);
                }
            }
            return t;
        }

        private static DataTable CboToDataTable(List<CajaCboDto>? lista)
        {
            var t = new DataTable();
            t.Columns.AddDedup("Codigo", typeof(string));
            t.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    // Null code or name becomes an empty string, so every row has two text cells.
                    t.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
                }
            }
            return t;
        }

        private static DataTable MovToDataTable(List<CajaMovDto>? lista)
        {
            var t = new DataTable();
            t.Columns.AddDedup("Codigo", typeof(string));
            t.Columns.AddDedup("Nombre", typeof(string));
            t.Columns.AddDedup("Saldo", typeof(decimal));
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    // Null text becomes an empty string, and Saldo goes in as it arrives.
                    t.Rows.Add(x.Codigo ?? "", x.Nombre ?? "", x.Saldo);
                }
            }
            return t;
        }
    }
}
