/*
 * Client-side wrapper over IPoliticaVentaService for the sales-policy feature. It loads the
 * policies in force for a seller and customer into PoliticasVigentes, and fetches a branch's
 * supervisor rule. It also drives mobile approval requests, checks supervisor PINs, records
 * overrides with their documents, and looks up article costs. These operational calls run inside
 * ApiUserNotificationScope.BeginHandledLocally, catch every exception, log it, and return a
 * fallback so a sale is not blocked. Administration methods pass straight through, so their
 * failures reach the caller. The service instance is static and shared, and an override's id from
 * RegistrarExcepcionAsync is later passed to CompletarDocumentoAsync once the document exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // ─────────────────────────────────────────────────────────────────────
    // Políticas configurables de venta — CLIENTE.
    //
    //   * Catálogo A NIVEL EMPRESA; el ADMIN habilita cuáles aplica a
    //     cada vendedor y afina el valor correspondiente.
    //   * Auditoría de overrides vía RegistrarExcepcionAsync.
    // ─────────────────────────────────────────────────────────────────────
    public class PoliticaVenta
    {
        // CÓDIGOS del catálogo de políticas (las pantallas consumen estas
        // constantes vía PoliticasVigentes).
        public const string CLI_BLOQ_VENTA = "CLI_BLOQ_VENTA";
        /// <summary>
        /// Customer-side codes, looked up through PoliticasVigentes.Activa and Valor; a code the
        /// service never returns reads as inactive with value 0.
        /// </summary>
        public const string CLI_CRED_DENEG = "CLI_CRED_DENEG";
        public const string CLI_LIMITE_CRED = "CLI_LIMITE_CRED";
        public const string CLI_MORA_SUSPENDE = "CLI_MORA_SUSPENDE";
        public const string CLI_CHEQUE_DEVUELTO = "CLI_CHEQUE_DEVUELTO";
        public const string CLI_NUEVO_SIN_CRED = "CLI_NUEVO_SIN_CRED";
        public const string CLI_LISTA_PRECIO = "CLI_LISTA_PRECIO";

        /// <summary>
        /// Seller-side codes, looked up the same way as the customer codes.
        /// </summary>
        public const string VEN_DESC_MAX = "VEN_DESC_MAX";
        public const string VEN_MARGEN_MIN = "VEN_MARGEN_MIN";
        public const string VEN_NO_CAMBIA_PRECIO = "VEN_NO_CAMBIA_PRECIO";
        public const string VEN_NO_VE_COSTO = "VEN_NO_VE_COSTO";
        public const string VEN_CARTERA_ASIGNADA = "VEN_CARTERA_ASIGNADA";
        public const string VEN_NO_OTORGA_CRED = "VEN_NO_OTORGA_CRED";
        public const string VEN_NO_ANULA = "VEN_NO_ANULA";
        public const string VEN_NC_APROBACION = "VEN_NC_APROBACION";
        public const string VEN_SEPARACION = "VEN_SEPARACION";
        // Cierre de caja a ciegas: al cerrar la caja el cajero ya NO ve los
        // totales del sistema.
        public const string VEN_CIERRE_CIEGO = "VEN_CIERRE_CIEGO";

        /// <summary>
        /// Result codes sent as resultado to RegistrarExcepcionAsync; the last two stored values
        /// are shortened (NO_AUTORIZ, SIN_SUPERV), so they differ from the constant names when
        /// searching stored rows.
        /// </summary>
        public const string RES_AUTORIZADA = "AUTORIZADA";
        public const string RES_RECHAZADA = "RECHAZADA";
        public const string RES_PERMITIDA = "PERMITIDA";
        public const string RES_BLOQUEO = "BLOQUEO";
        public const string RES_NO_AUTORIZADA = "NO_AUTORIZ";
        public const string RES_SIN_SUPERVISOR = "SIN_SUPERV";

        // Servicio inyectable (default: cliente HTTP; tests con fake).
        private static IPoliticaVentaService _svc;
        /// <summary>
        /// Static, so every PoliticaVenta instance shares one backing service; replacing it, for
        /// example with a fake, affects all instances at once.
        /// </summary>
        public static IPoliticaVentaService Servicio
        {
            // Created on first read; assigning null makes the next read build a fresh
            // PoliticaVentaApiClient.
            get { return _svc ?? (_svc = new PoliticaVentaApiClient()); }
            set { _svc = value; }
        }

        /// <summary>
        /// Swallows its own failures so the fallback returns in the calling catch blocks are always
        /// reached; each entry gets a new GUID in "N" format (32 hex digits, no hyphens).
        /// </summary>
        private static void Log(string operacion, Exception ex)
        {
            try { ApiClientLog.Log(Guid.NewGuid().ToString("N"), "PoliticaVenta." + operacion, "", "", null, 0, "", ex); }
            catch { }
        }

        /// <summary>Carga las políticas vigentes para (vendedor, cliente). FAIL-OPEN:
        /// si la API no responde, devuelve una corrida VACÍA (todas las
        /// políticas apagadas) para no dañar operaciones.</summary>
        public async Task<PoliticasVigentes> CargarAsync(int codempresa, string usuario, string codvendedorDoc, string codcliente)
        {
            try
            {
                // The scope is disposed when the using block exits, whether by return or by
                // exception, before the catch below runs.
                using (ApiUserNotificationScope.BeginHandledLocally())
                {
                    // Null seller or customer codes are sent as empty strings; the rest of the
                    // method only builds objects, so resuming off the UI thread is not a problem
                    // here.
                    var dto = await Servicio.Vigentes(codempresa, codvendedorDoc ?? "", codcliente ?? "")
                        .ConfigureAwait(false);
                    // Desde also copes with a null dto by returning the empty run, with Cargada
                    // still false.
                    return PoliticasVigentes.Desde(dto, codempresa, usuario, codcliente);
                }
            }
            catch (Exception ex)
            {
                Log("Cargar (fail-open: todas apagadas)", ex);
                // Vacia leaves Cargada false and no policy active, so every PoliticasVigentes
                // helper returns false and Valor returns 0.
                return PoliticasVigentes.Vacia(codempresa, usuario, codcliente);
            }
        }

        /// <summary>Regla del supervisor de independencia por SUCURSAL. FAIL-OPEN: si la API
        /// no responde, NO exige (sin restriccion) y queda
        /// Cargada=false para que la pantalla pueda avisar que no pudo verificar.</summary>
        public async Task<ReglaSupervisorSucursal> ObtenerReglaSupervisorAsync(
            int codempresa, string codcaja)
        {
            // Built before the try so the catch path can still return it, with empty branch
            // fields, no eligibles and Cargada false.
            var r = new ReglaSupervisorSucursal();
            try
            {
                using (ApiUserNotificationScope.BeginHandledLocally())
                {
                    var dto = await Servicio.ReglaSupervisor(codempresa, codcaja ?? "")
                        .ConfigureAwait(false);
                    r.CodSucursal = dto.Codsucursal ?? "";
                    r.NombreSucursal = dto.Nombresucursal ?? "";
                    // A null eligible list counts as none, which forces Exige to false below.
                    foreach (var e in (dto.Elegibles ??
                        new System.Collections.Generic.List<PoliticaSupervisorElegibleDto>()))
                        r.Elegibles.Add(new System.Collections.Generic.KeyValuePair<string, string>(
                            e.Usuario, e.Nombre));
                    // Example: Exige=true from the API with zero eligibles gives false (no
                    // restriction); with two eligibles it gives true.
                    r.Exige = dto.Exige && r.Elegibles.Count > 0;   // regla vacia = sin restriccion
                    // Tied to Exige, so mobile approval is only offered while a restriction is in
                    // force.
                    r.Movil = r.Exige && dto.Movil;
                    // Set last, so an exception in any earlier step leaves it false.
                    r.Cargada = true;
                }
            }
            catch (Exception ex)
            {
                // FAIL-OPEN: igual que el resto — sin la regla la operacion sigue sin restriccion.
                Log("ObtenerReglaSupervisor (fail-open: sin restriccion)", ex);
                // Elegibles may already hold entries added before the failure; Exige=false is what
                // lifts the restriction.
                r.Exige = false;
            }
            return r;
        }

        /// <summary>Crea una solicitud de aprobacion para que el supervisor la vea
        /// en la app MOVIL. Devuelve la solicitud, o el Error si no se pudo enviar.</summary>
        public async Task<PoliticaSupervisorSolicitudDto> SolicitudMovilCrearAsync(
            int codempresa, string codcaja, string formulario, string operacion, string detalle)
        {
            try
            {
                // Returns the service result unchanged, so a null response reaches the caller as
                // null rather than as an Error DTO.
                using (ApiUserNotificationScope.BeginHandledLocally())
                    return await Servicio.SupervisorSolicitudCrear(
                        new PoliticaSupervisorSolicitudInputDto
                        {
                            Codempresa = codempresa, Codcaja = codcaja ?? "",
                            Formulario = formulario ?? "", Operacion = operacion ?? "", Detalle = detalle ?? "",
                            Segundos = 120   // 2 min cuando el supervisor opera desde el celular
                        }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log("SolicitudMovilCrear", ex);
                // Failure is reported through the Error text instead of an exception; the other
                // fields of this DTO stay at their defaults.
                return new PoliticaSupervisorSolicitudDto { Error = "No se pudo enviar la solicitud al movil." };
            }
        }

        /// <summary>Consulta el estado de la solicitud. Null si la API no responde.</summary>
        public async Task<PoliticaSupervisorSolicitudEstadoDto> SolicitudMovilEstadoAsync(int codempresa, long id)
        {
            try
            {
                using (ApiUserNotificationScope.BeginHandledLocally())
                    return await Servicio.SupervisorSolicitudEstado(codempresa, id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log("SolicitudMovilEstado", ex);
                // Null covers every exception, letting a polling caller tell "no answer" apart
                // from a real state.
                return null;
            }
        }

        /// <summary>Cancela la solicitud (el cajero se abstuvo). Best-effort.</summary>
        public async Task SolicitudMovilCancelarAsync(int codempresa, long id)
        {
            // Failures are only logged; the caller gets a completed task either way and cannot
            // tell whether the cancel reached the server.
            try { using (ApiUserNotificationScope.BeginHandledLocally()) await Servicio.SupervisorSolicitudCancelar(codempresa, id).ConfigureAwait(false); }
            catch (Exception ex) { Log("SolicitudMovilCancelar", ex); }
        }

        /// <summary>Valida credencial + PIN de un supervisor para autorizar una excepción.</summary>
        public async Task<System.Collections.Generic.KeyValuePair<bool, string>> ValidarPinAsync(
            int codempresa, string supervisor, string pin, string codvendedor, bool separacion)
        {
            try
            {
                using (ApiUserNotificationScope.BeginHandledLocally())
                {
                    // Null supervisor, PIN and seller are sent as empty strings, so the server
                    // decides how to reject them.
                    var r = await Servicio.ValidarPin(new PoliticaValidarPinInputDto
                    {
                        Codempresa = codempresa,
                        Supervisor = supervisor ?? "",
                        Pin = pin ?? "",
                        Codvendedor = codvendedor ?? "",
                        Separacion = separacion
                    }).ConfigureAwait(false);
                    // Key is success and Value is the message to show; Ok counts only when a
                    // response exists, and a null response yields "Sin respuesta.".
                    return new System.Collections.Generic.KeyValuePair<bool, string>(
                        r != null && r.Ok, r == null ? "Sin respuesta." : r.Mensaje);
                }
            }
            catch (Exception ex)
            {
                Log("ValidarPin", ex);
                // The exception text is appended so the user sees why validation could not run;
                // the result is never a success on failure.
                return new System.Collections.Generic.KeyValuePair<bool, string>(
                    false, "No se pudo validar el PIN: " + ex.Message);
            }
        }

        /// <summary>Registra el override/bloqueo.
        /// Devuelve el Id de la fila (0 si falla) — los formularios lo guardan y llaman
        /// <see cref="CompletarDocumentoAsync"/> cuando la venta se emite
        /// (trazabilidad excepción↔documento).</summary>
        public async Task<long> RegistrarExcepcionAsync(int codempresa, string codvendedor, string supervisor, string codpolitica,
            string resultado, string formulario, string tipodoc, string numerodoc, string codcliente,
            decimal valorsolicitado, decimal valorpermitido, string motivo)
        {
            try
            {
                using (ApiUserNotificationScope.BeginHandledLocally())
                {
                    // The returned id links this row to a document later; every null text field is
                    // sent as an empty string.
                    return await Servicio.RegistrarExcepcion(new PoliticaExcepcionInputDto
                    {
                        Codempresa = codempresa,
                        Codvendedor = codvendedor ?? "",
                        Supervisor = supervisor ?? "",
                        Codpolitica = codpolitica ?? "",
                        Resultado = resultado ?? "",
                        Formulario = formulario ?? "",
                        Tipodoc = tipodoc ?? "",
                        Numerodoc = numerodoc ?? "",
                        Codcliente = codcliente ?? "",
                        Valorsolicitado = valorsolicitado,
                        Valorpermitido = valorpermitido,
                        Motivo = motivo ?? ""
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Log("RegistrarExcepcion", ex);
                // 0 marks a failed registration, which CompletarDocumentoAsync skips without
                // calling the service.
                return 0;
            }
        }

        /// <summary>Completa el documento de una excepción ya registrada.</summary>
        public async Task CompletarDocumentoAsync(int codempresa, long id, string tipodoc, string numerodoc)
        {
            // Guard for ids from a failed RegistrarExcepcionAsync (0) or invalid ones, so forms
            // can pass the saved id without checking it.
            if (id <= 0) return;
            try
            {
                using (ApiUserNotificationScope.BeginHandledLocally())
                {
                    // Failures are only logged; the override row then keeps whatever document data
                    // it had.
                    await Servicio.CompletarDocumento(new PoliticaCompletarDocInputDto
                    {
                        Codempresa = codempresa,
                        Id = id,
                        Tipodoc = tipodoc ?? "",
                        Numerodoc = numerodoc ?? ""
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex) { Log("CompletarDocumento", ex); }
        }

        /// <summary>Costo del artículo/medida.
        /// Clave "COD|MED" del par pedido. FAIL-OPEN: ante cualquier falla,
        /// diccionario vacío → el consumidor deja el margen sin evaluar.</summary>
        public async Task<System.Collections.Generic.Dictionary<string, decimal>> CostosArticulosAsync(
            int codempresa, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> articuloMedida)
        {
            // Case-insensitive keys, so "A100|un" and "a100|UN" find the same entry.
            var res = new System.Collections.Generic.Dictionary<string, decimal>(System.StringComparer.OrdinalIgnoreCase);
            try
            {
                var inp = new PoliticaCostosInputDto { Codempresa = codempresa };
                // Enumerating inside the try means a null sequence is caught, logged, and gives an
                // empty dictionary; null codes become "".
                foreach (var kv in articuloMedida)
                    inp.Items.Add(new PoliticaCostoItemDto
                    {
                        Codarticulo = kv.Key ?? "",
                        Codmedida = kv.Value ?? ""
                    });
                // An empty request returns the empty dictionary without calling the service.
                if (inp.Items.Count == 0) return res;

                using (ApiUserNotificationScope.BeginHandledLocally())
                {
                    // A null list throws on the foreach below and is handled like any other
                    // failure.
                    var lista = await Servicio.Costos(inp).ConfigureAwait(false);
                    // Key built as Codarticulo + "|" + Codmedida from the response, for example
                    // "A100|UN" → 12.5; a repeated pair overwrites the earlier cost, and an
                    // exception mid-loop returns the entries already stored.
                    foreach (var it in lista)
                        res[it.Codarticulo + "|" + it.Codmedida] = it.Costo;
                }
            }
            catch (Exception ex) { Log("CostosArticulos (fail-open)", ex); }
            // Always returns a dictionary, never null; missing keys mean the cost is unknown.
            return res;
        }

        // ── Administración ───────────────────────────────────────────────
        public Task<List<PoliticaEmpresaDto>> ListarEmpresaAsync(int codempresa)
            => Servicio.ListarEmpresa(codempresa);

        /// <summary>
        /// Administration calls have no try/catch or notification scope, so service exceptions
        /// surface to the caller's await; codpolitica and alcance are sent as given, null included.
        /// </summary>
        public Task GuardarEmpresaAsync(int codempresa, string codpolitica, bool habilitada, decimal valor, string alcance)
            => Servicio.GuardarEmpresa(new PoliticaGuardarEmpresaInputDto
            {
                Codempresa = codempresa,
                Codpolitica = codpolitica,
                Habilitada = habilitada,
                Valor = valor,
                Alcance = alcance
            });

        /// <summary>
        /// Plain pass-through; any failure reaches the caller.
        /// </summary>
        public Task<List<PoliticaVendedorResumenDto>> VendedoresListarAsync(int codempresa)
            => Servicio.VendedoresListar(codempresa);

        public Task<List<PoliticaVendedorDto>> ListarVendedorAsync(int codempresa, string codvendedor)
            => Servicio.ListarVendedor(codempresa, codvendedor);

        /// <summary>
        /// Unlike the operational methods, seller and policy codes are not null-normalized here.
        /// </summary>
        public Task GuardarVendedorAsync(int codempresa, string codvendedor, string codpolitica,
            bool asignada, bool habilitada, bool usavalorpropio, decimal valor)
            => Servicio.GuardarVendedor(new PoliticaGuardarVendedorInputDto
            {
                Codempresa = codempresa,
                Codvendedor = codvendedor,
                Codpolitica = codpolitica,
                Asignada = asignada,
                Habilitada = habilitada,
                Usavalorpropio = usavalorpropio,
                Valor = valor
            });

        // ── Clientes ─────────────────────────────────────────────────────
        public Task<List<PoliticaClienteRestriccionDto>> ClienteBuscarAsync(int codempresa, string texto)
            => Servicio.ClienteBuscar(codempresa, texto);

        /// <summary>
        /// Only the two motive texts are null-normalized; creditoestado goes as given, and
        /// PoliticasVigentes.Desde later reads a null state back as "N".
        /// </summary>
        public Task<PoliticaResultadoDto> ClienteGuardarAsync(int codempresa, string codcliente, int bloqueo,
            string motivobloqueo, string creditoestado, string motivocredito, bool creditoautorizado)
            => Servicio.ClienteGuardar(new PoliticaGuardarClienteInputDto
            {
                Codempresa = codempresa,
                Codcliente = codcliente,
                Bloqueo = bloqueo,
                Motivobloqueo = motivobloqueo ?? "",
                Creditoestado = creditoestado,
                Motivocredito = motivocredito ?? "",
                Creditoautorizado = creditoautorizado
            });

        public Task<List<PoliticaClienteHistorialDto>> ClienteHistorialAsync(int codempresa, string codcliente)
            => Servicio.ClienteHistorial(codempresa, codcliente);

        public Task<List<PoliticaChequeDevueltoDto>> ChequesListarAsync(int codempresa, string codcliente)
            => Servicio.ChequesListar(codempresa, codcliente);

        /// <summary>
        /// fecha.Date drops the time, so 14:30 on a given day is sent as midnight of that day.
        /// </summary>
        public Task ChequeGuardarAsync(int codempresa, string codcliente, DateTime fecha,
            string numerocheque, string banco, decimal monto, string observacion)
            => Servicio.ChequeGuardar(new PoliticaChequeInputDto
            {
                Codempresa = codempresa,
                Codcliente = codcliente,
                Fecha = fecha.Date,
                Numerocheque = numerocheque ?? "",
                Banco = banco ?? "",
                Monto = monto,
                Observacion = observacion ?? ""
            });

        /// <summary>
        /// Cheque ids are int here, while override ids elsewhere are long.
        /// </summary>
        public Task ChequeDesactivarAsync(int codempresa, int id)
            => Servicio.ChequeDesactivar(new PoliticaChequeDesactivarInputDto
            {
                Codempresa = codempresa,
                Id = id
            });

        // ── Cartera ──────────────────────────────────────────────────────
        public Task<List<PoliticaCarteraDto>> CarteraListarAsync(int codempresa, string codvendedor)
            => Servicio.CarteraListar(codempresa, codvendedor);

        /// <summary>
        /// All four values are sent as given, with no null handling.
        /// </summary>
        public Task CarteraAsignarAsync(int codempresa, string codcliente, string codvendedor, bool activo)
            => Servicio.CarteraAsignar(new PoliticaCarteraInputDto
            {
                Codempresa = codempresa,
                Codcliente = codcliente,
                Codvendedor = codvendedor,
                Activo = activo
            });

        // ── Supervisores ─────────────────────────────────────────────────
        public Task<List<PoliticaSupervisorDto>> SupervisoresListarAsync(int codempresa)
            => Servicio.SupervisoresListar(codempresa);

        /// <summary>
        /// The PIN is null-normalized but the user code is sent as given.
        /// </summary>
        public Task<PoliticaResultadoDto> SupervisorGuardarAsync(int codempresa, string usuario,
            string pin, bool activo)
            => Servicio.SupervisorGuardar(new PoliticaSupervisorInputDto
            {
                Codempresa = codempresa,
                Usuario = usuario,
                Pin = pin ?? "",
                Activo = activo
            });

        // ── Reporte de excepciones ───────────────────────────────────────
        public Task<List<PoliticaExcepcionReporteDto>> ExcepcionReporteAsync(
            int codempresa, DateTime desde, DateTime hasta, string codvendedor)
            => Servicio.ExcepcionReporte(codempresa, desde, hasta, codvendedor ?? "");
    }
}
