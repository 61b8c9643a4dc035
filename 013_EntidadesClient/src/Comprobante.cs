/*
 * Client-side model of an accounting voucher header (comprobante) that holds its fields in
 * properties and sends nearly all reads and writes to ServiceLocator.Comprobante. Constructors and
 * CreateAsync factories load a header by number plus period, by number alone, or by origin
 * document, and on a miss they reset the fields. Write methods send a snapshot of the current
 * properties through the private To…Dto helpers, so load or set the properties before calling
 * them. Query results come back as ComprobanteTablaDto and become DataTable through TablaToDt or
 * TablaToDtTipado, with JSON values unwrapped first. Each async operation has a blocking twin that
 * waits with GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Entidad Comprobante: clase fina sin logica de datos.
    /// Todos los accesos a datos delegan en el servicio del servidor, con variantes
    /// asincronas y adaptadores sincronos.
    /// </summary>
    public class Comprobante
    {
        #region Propiedades
        /// <summary>
        /// Set to 0 by every lookup-miss branch below, and left at 0 when a constructor's guard
        /// rejects its input, so numerocomprobante == 0 is how a caller tells that nothing was
        /// loaded.
        /// </summary>
        public int numerocomprobante { get; set; }
        /// <summary>
        /// Stays default(DateTime) on a fresh object, when a guard rejects the input, and when
        /// ObtenerPorOrigenAsync misses; the miss branches of the constructors and initializers
        /// instead parse a fixed literal, so this is the one field that differs between "not
        /// queried" and "not found".
        /// </summary>
        public DateTime fecha { get; set; }
        /// <summary>
        /// The string properties start as "" and CopyFrom maps null DTO strings to "", so they stay
        /// non-null unless a caller assigns null; the To…Dto helpers coalesce them again before
        /// sending.
        /// </summary>
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public int mes { get; set; }
        /// <summary>
        /// The attribute makes System.Text.Json read and write this property under the JSON name
        /// "año", while the C# name and the DTO members use anio.
        /// </summary>
        [JsonPropertyName("año")]
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
        public int provision { get; set; }
        public string origen { get; set; } = "";
        /// <summary>
        /// Held as long, but the origin-based constructors and factories take it as int, and
        /// AgregarOrigen takes it as a string that ToInputOrigenDto parses.
        /// </summary>
        public long nroorigen { get; set; }
        /// <summary>
        /// Filled by CopyFrom but never sent by this class: Modificar sends its corregido argument,
        /// not this property.
        /// </summary>
        public int corregido { get; set; }
        #endregion

        #region Constructores

        /// <summary>
        /// Makes no remote call; the factories and ObtenerPorOrigenAsync start from this empty
        /// instance and fill it afterwards.
        /// </summary>
        public Comprobante() { }

        /// <summary>Ctor sync (compat. API legacy; internamente delega al API service).</summary>
        public Comprobante(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            // When numerocomprobante <= 0 or codempresa <= 0 no call is made and every field keeps
            // its initial value, for example new Comprobante(0, 3, 1, 1, 5) yields
            // numerocomprobante 0 and a default fecha.
            if (numerocomprobante > 0 && codempresa > 0)
            {
                // Both branches below overwrite these five keys, CopyFrom on a hit and the zeroing
                // on a miss, so after construction they hold the server's values or zero, never
                // the arguments.
                this.numerocomprobante = numerocomprobante;
                this.mes = mes;
                this.anio = año;
                this.ejercicio = ejercicio;
                this.codempresa = codempresa;
                // Sync: GetAwaiter().GetResult() porque el ctor no puede ser async.
                ComprobanteDto? d = ServiceLocator.Comprobante.Top1(numerocomprobante, mes, año, ejercicio, codempresa).GetAwaiter().GetResult();
                // A hit needs a non-null DTO with Top1Found true; a null response counts as not
                // found, not as an error. Exceptions from the call reach the caller unwrapped,
                // because GetAwaiter().GetResult() rethrows the task's original exception.
                if (d != null && d.Top1Found) CopyFrom(d);
                else
                {
                    // The miss resets keys, texts, flags and nroorigen, and sets fecha to the
                    // fixed parsed date, so the instance reads as not loaded.
                    this.numerocomprobante = 0; this.mes = 0; this.anio = 0; this.ejercicio = 0; this.codempresa = 0;
                    fecha = Convert.ToDateTime("01/01/1901");
                    codtipocomprobante = codcentrocostos = descripciongeneral = auxiliarc = origen = "";
                    corregido = provision = 0; nroorigen = 0;
                }
            }
        }

        /// <summary>Ctor sync (compat. API legacy; internamente delega al API service).</summary>
        public Comprobante(int numerocomprobante, int codempresa)
        {
            // Same guard as the five-key constructor; on rejection no call is made and all fields
            // keep their initial values.
            if (numerocomprobante > 0 && codempresa > 0)
            {
                // Sync: GetAwaiter().GetResult() porque el ctor no puede ser async.
                ComprobanteDto? d = ServiceLocator.Comprobante.Top1ByNumero(numerocomprobante, codempresa).GetAwaiter().GetResult();
                // Looked up by number and company only, so mes, anio and ejercicio come entirely
                // from the server's row.
                if (d != null && d.Top1Found)
                {
                    // CopyFrom runs first and the two assignments after it put the requested
                    // number and company back, so those two fields equal the arguments even if the
                    // DTO carried other values.
                    CopyFrom(d);
                    this.numerocomprobante = numerocomprobante;
                    this.codempresa = codempresa;
                }
                else
                {
                    // Same not-found reset as the five-key constructor.
                    this.numerocomprobante = 0; this.mes = 0; this.anio = 0; this.ejercicio = 0; this.codempresa = 0;
                    fecha = Convert.ToDateTime("01/01/1901");
                    codtipocomprobante = codcentrocostos = descripciongeneral = auxiliarc = origen = "";
                    corregido = provision = 0; nroorigen = 0;
                }
            }
        }

        /// <summary>Ctor sync (compat. API legacy; internamente delega al API service).</summary>
        public Comprobante(string origen, int nroorigen, int mes, int año, int ejercicio, int codempresa)
        {
            // Only origen is checked, apart from codempresa: a null or whitespace origen (e.g. "
            // ") skips the lookup, but nroorigen is sent as is, including 0 or negative values.
            if (!string.IsNullOrWhiteSpace(origen) && codempresa > 0)
            {
                // Sync: GetAwaiter().GetResult() porque el ctor no puede ser async.
                ComprobanteDto? d = ServiceLocator.Comprobante.Top1ByOrigen(origen ?? "", nroorigen, codempresa).GetAwaiter().GetResult();
                // The lookup uses origen, nroorigen and codempresa only; the period arguments play
                // no part in finding the row.
                if (d != null && d.Top1Found)
                {
                    // After CopyFrom, the caller's mes, año, ejercicio and codempresa replace the
                    // DTO's; number, fecha, origen and nroorigen stay as the server sent them.
                    // Example: the server row has mes 4 and the caller passed 5, so mes ends as 5.
                    CopyFrom(d);
                    this.mes = mes;
                    this.anio = año;
                    this.ejercicio = ejercicio;
                    this.codempresa = codempresa;
                }
                else
                {
                    // The parameters origen and nroorigen hide the properties of the same name,
                    // which is why those two are reset through this. below; numerocomprobante has
                    // no parameter, so the bare name is the property.
                    numerocomprobante = 0; this.mes = 0; this.anio = 0; this.ejercicio = 0; this.codempresa = 0;
                    fecha = Convert.ToDateTime("01/01/1901");
                    codtipocomprobante = codcentrocostos = descripciongeneral = auxiliarc = "";
                    corregido = provision = 0;
                    this.origen = ""; this.nroorigen = 0;
                }
            }
        }

        /// <summary>Async: obtiene el comprobante por Origen/NroOrigen via API.</summary>
        public static async Task<Comprobante> ObtenerPorOrigenAsync(string origen, int nroorigen, int mes, int anio, int ejercicio, int codempresa)
        {
            // Never returns null. On a guard rejection or a miss the empty instance comes back
            // untouched, with a default fecha, unlike the origin overload of CreateAsync, whose
            // miss branch writes the fixed date and zero keys.
            var resultado = new Comprobante();
            if (!string.IsNullOrWhiteSpace(origen) && codempresa > 0)
            {
                // ConfigureAwait(false) lets the continuation run off the caller's synchronization
                // context; only the local instance is touched after it.
                ComprobanteDto? d = await ServiceLocator.Comprobante.Top1ByOrigen(origen ?? "", nroorigen, codempresa).ConfigureAwait(false);
                if (d != null && d.Top1Found)
                {
                    // Same override rule as the origin constructor: the caller's period and
                    // company win over the DTO's values.
                    resultado.CopyFrom(d);
                    resultado.mes = mes;
                    resultado.anio = anio;
                    resultado.ejercicio = ejercicio;
                    resultado.codempresa = codempresa;
                }
            }
            return resultado;
        }

        /// <summary>Factory async (Comprobante_Top1).</summary>
        public static async Task<Comprobante> CreateAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            // Non-blocking counterpart of the five-key constructor: same guard, same lookup and
            // same hit/miss field outcomes, via InitializeFromApiAsync1.
            var instance = new Comprobante();
            await instance.InitializeFromApiAsync1(numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// Mutates this instance in place; it is private because it relies on being called once on
        /// a fresh object from CreateAsync.
        /// </summary>
        private async Task InitializeFromApiAsync1(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            // Rejected input leaves the fresh object's defaults, including a default fecha.
            if (numerocomprobante > 0 && codempresa > 0)
            {
                this.numerocomprobante = numerocomprobante;
                this.mes = mes;
                this.anio = año;
                this.ejercicio = ejercicio;
                this.codempresa = codempresa;
                // As in the constructor, CopyFrom or the miss branch overwrites the keys just
                // assigned.
                ComprobanteDto? d = await ServiceLocator.Comprobante.Top1(numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false);
                if (d != null && d.Top1Found) CopyFrom(d);
                else
                {
                    this.numerocomprobante = 0; this.mes = 0; this.anio = 0; this.ejercicio = 0; this.codempresa = 0;
                    fecha = Convert.ToDateTime("01/01/1901");
                    codtipocomprobante = codcentrocostos = descripciongeneral = auxiliarc = origen = "";
                    corregido = provision = 0; nroorigen = 0;
                }
            }
        }

        /// <summary>Factory async (por NumeroComprobante + Codempresa).</summary>
        public static async Task<Comprobante> CreateAsync(int numerocomprobante, int codempresa)
        {
            // Non-blocking counterpart of the number-and-company constructor.
            var instance = new Comprobante();
            await instance.InitializeFromApiAsync2(numerocomprobante, codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// On a hit the number and company are restored from the arguments after CopyFrom; on a
        /// miss everything is reset with the fixed fecha.
        /// </summary>
        private async Task InitializeFromApiAsync2(int numerocomprobante, int codempresa)
        {
            if (numerocomprobante > 0 && codempresa > 0)
            {
                // Only number and company are sent; the period fields come from the returned DTO.
                ComprobanteDto? d = await ServiceLocator.Comprobante.Top1ByNumero(numerocomprobante, codempresa).ConfigureAwait(false);
                if (d != null && d.Top1Found)
                {
                    CopyFrom(d);
                    this.numerocomprobante = numerocomprobante;
                    this.codempresa = codempresa;
                }
                else
                {
                    this.numerocomprobante = 0; this.mes = 0; this.anio = 0; this.ejercicio = 0; this.codempresa = 0;
                    fecha = Convert.ToDateTime("01/01/1901");
                    codtipocomprobante = codcentrocostos = descripciongeneral = auxiliarc = origen = "";
                    corregido = provision = 0; nroorigen = 0;
                }
            }
        }

        /// <summary>Factory async por Origen + NroOrigen + Codempresa; conserva
        /// mes/año/ejercicio/codempresa del caller.</summary>
        public static async Task<Comprobante> CreateAsync(string origen, int nroorigen, int mes, int año, int ejercicio, int codempresa)
        {
            // Non-blocking counterpart of the origin constructor; the result keeps the caller's
            // period and company on a hit.
            var instance = new Comprobante();
            await instance.InitializeFromApiAsync3(origen, nroorigen, mes, año, ejercicio, codempresa).ConfigureAwait(false);
            return instance;
        }
        private async Task InitializeFromApiAsync3(string origen, int nroorigen, int mes, int año, int ejercicio, int codempresa)
        {
            if (!string.IsNullOrWhiteSpace(origen) && codempresa > 0)
            {
                // The origen ?? "" only matters for the call's signature; a null origen has
                // already been turned away by the guard above.
                ComprobanteDto? d = await ServiceLocator.Comprobante.Top1ByOrigen(origen ?? "", nroorigen, codempresa).ConfigureAwait(false);
                if (d != null && d.Top1Found)
                {
                    CopyFrom(d);
                    // Se conservan mes/año/ejercicio/codempresa del caller
                    this.mes = mes;
                    this.anio = año;
                    this.ejercicio = ejercicio;
                    this.codempresa = codempresa;
                }
                else
                {
                    // The bare numerocomprobante is the property; origen and nroorigen need this.
                    // because the parameters hide them.
                    numerocomprobante = 0; this.mes = 0; this.anio = 0; this.ejercicio = 0; this.codempresa = 0;
                    fecha = Convert.ToDateTime("01/01/1901");
                    codtipocomprobante = codcentrocostos = descripciongeneral = auxiliarc = "";
                    corregido = provision = 0;
                    this.origen = ""; this.nroorigen = 0;
                }
            }
        }

        /// <summary>
        /// Copies all 14 header fields, replacing null strings with "". Callers that want to keep
        /// some of their own arguments must assign them after this call, as the constructors and
        /// initializers above do.
        /// </summary>
        private void CopyFrom(ComprobanteDto d)
        {
            this.numerocomprobante = d.numerocomprobante;
            this.fecha = d.fecha;
            this.codtipocomprobante = d.codtipocomprobante ?? "";
            this.codcentrocostos = d.codcentrocostos ?? "";
            this.mes = d.mes;
            this.anio = d.anio;
            this.ejercicio = d.ejercicio;
            this.codempresa = d.codempresa;
            this.descripciongeneral = d.descripciongeneral ?? "";
            this.auxiliarc = d.auxiliarc ?? "";
            this.provision = d.provision;
            this.nroorigen = d.nroorigen;
            this.corregido = d.corregido;
            this.origen = d.origen ?? "";
        }
        #endregion
        #region Métodos y Funciones

        /// <summary>Primera fila del resumen de diarios relacionados del cobro con NCR, o null.</summary>
        public async Task<DataRow?> ObtenerResumenNcrCobroAsync(int codcobro, int codempresa)
        {
            // The key "cobro-ncr-resumen" selects the summary query; the result goes through the
            // typed conversion and only its first row is returned, or null when the table is
            // empty.
            var dt = TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerDiariosRelacionados("cobro-ncr-resumen", codcobro, codempresa).ConfigureAwait(false));
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Same endpoint as the summary method but with the key "cobro-ncr", returning every row.
        /// </summary>
        public async Task<DataTable> ObtenerDiariosRelacionadosCobroConNcrAsync(int codcobro, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerDiariosRelacionados("cobro-ncr", codcobro, codempresa).ConfigureAwait(false));
        }

        #region Metodo: CantReg
        /// <summary>
        /// Passes the period and company straight through and returns the server's count unchanged.
        /// </summary>
        public async Task<int> CantRegAsync(int mes, int año, int ejercicio, int codempresa)
        {
            return await ServiceLocator.Comprobante.CantReg(mes, año, ejercicio, codempresa).ConfigureAwait(false);
        }

        #endregion
        #region Metodo: ObtenerTodos
        /// <summary>
        /// Both bounds go to the server as given; which side is inclusive is decided there.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(DateTime ini, DateTime fin, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerTodos(ini, fin, codempresa).ConfigureAwait(false));
        }

        #endregion
        #region Metodo: ObtenerPrimerFecha
        /// <summary>
        /// Uses the untyped conversion, so every column of the result is typed object even when all
        /// its values are text.
        /// </summary>
        public async Task<DataTable> ObtenerPrimerFechaAsync(int codempresa)
        {
            return TablaToDt(await ServiceLocator.Comprobante.ObtenerPrimerFecha(codempresa).ConfigureAwait(false));
        }

        #endregion
        #region Metodo: IniciaComprobante
        /// <summary>
        /// The typed conversion gives text columns the string type and the rest object.
        /// </summary>
        public async Task<DataTable> IniciaComprobanteAsync(DateTime fecha, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.IniciaComprobante(fecha, codempresa).ConfigureAwait(false));
        }

        #endregion
        #region Metodo: ExisteReg
        /// <summary>¿Ya existe un comprobante con ese numero, mes, año, ejercicio y empresa?</summary>
        public async Task<bool> ExisteRegLegacyAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            // Asks about the given keys, not about this instance's properties.
            return await ServiceLocator.Comprobante.ExisteReg(numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false);
        }
        #endregion
        #region Metodo: ObtenerNumeroComprobante
        /// <summary>
        /// Returns the server's number for the period without changing numerocomprobante on this
        /// instance.
        /// </summary>
        public async Task<int> ObtenerNumeroComprobanteLegacyAsync(int mes, int año, int ejercicio, int codempresa)
        {
            return await ServiceLocator.Comprobante.ObtenerNumeroComprobante(mes, año, ejercicio, codempresa).ConfigureAwait(false);
        }
        #endregion
        #region Metodo: BuscarErrores
        /// <summary>
        /// Typed result of the server's error search for the company.
        /// </summary>
        public async Task<DataTable> BuscarErroresAsync(int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.BuscarErrores(codempresa).ConfigureAwait(false));
        }

        #endregion
        #region Metodo: VerificaDescuadrePorMovimiento
        /// <summary>
        /// A null origen is sent as "", so the server never receives null for it.
        /// </summary>
        public async Task<DataTable> VerificaDescuadrePorMovimientoAsync(int nroorigen, string origen, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.VerificaDescuadrePorMovimiento(nroorigen, origen ?? "", codempresa).ConfigureAwait(false));
        }

        #endregion
        #region Metodo: ListaDescuadre
        /// <summary>
        /// The year goes as a string; null becomes "".
        /// </summary>
        public async Task<DataTable> ListaDescuadreAsync(string anio, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.ListaDescuadre(anio ?? "", codempresa).ConfigureAwait(false));
        }

        #endregion
        #region Metodo: ObtenerDetalleDeDiario
        /// <summary>
        /// Looked up by number and company only.
        /// </summary>
        public async Task<DataTable> ObtenerDetalleDeDiarioAsync(int numerocomprobante, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerDetalleDeDiario(numerocomprobante, codempresa).ConfigureAwait(false));
        }

        #endregion
        #region Metodo: Agregar
        /// <summary>
        /// Sends the snapshot from ToInputDto, which carries neither nroorigen nor corregido.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.Comprobante.Agregar(ToInputDto()).ConfigureAwait(false);
        }

        #endregion
        #region Metodo: AgregarOrigen
        /// <summary>
        /// Both arguments replace the instance's origen and nroorigen in the DTO; an unparsable
        /// nroorigen is sent as 0.
        /// </summary>
        public async Task AgregarOrigenLegacyAsync(string origen, string nroorigen)
        {
            await ServiceLocator.Comprobante.AgregarOrigen(ToInputOrigenDto(origen, nroorigen)).ConfigureAwait(false);
        }

        #endregion
        #region Metodo: Modificar
        /// <summary>Modifica la cabecera del comprobante.</summary>
        public async Task ModificarLegacyAsync(int corregido)
        {
            // The corregido argument, not the property, goes into the DTO; origen and nroorigen
            // come from the instance.
            await ServiceLocator.Comprobante.Modificar(ToInputModificarDto(corregido)).ConfigureAwait(false);
        }

        #endregion
        #region Metodo: GuardarAsientoAtomico
        /// <summary>Guarda el asiento contable de forma atomica; lanza si el servidor informa error.</summary>
        public async Task<AsientoAtomicoResultDto> GuardarAsientoAtomicoAsync(AsientoAtomicoInputDto input)
        {
            // A null response or Success false becomes a System.Exception. Example: PasoQueFallo
            // "P" and Error "E" give "No se pudo guardar el asiento (paso: P): E", and a null r
            // gives "No se pudo guardar el asiento: sin respuesta del servidor".
            var r = await ServiceLocator.Comprobante.GuardarAsientoAtomico(input).ConfigureAwait(false);
            if (r == null || !r.Success)
                throw new System.Exception("No se pudo guardar el asiento" + (r != null && !string.IsNullOrEmpty(r.PasoQueFallo) ? " (paso: " + r.PasoQueFallo + ")" : "") + ": " + (r != null ? r.Error : "sin respuesta del servidor"));
            return r;
        }

        /// <summary>Comprobante_SelloTotal.</summary>
        public static async Task<SelloTotalAsientoDto?> SelloTotalAsync(int numerocomprobante, int codempresa)
        {
            // Static because it uses only its arguments; returns whatever the service returns,
            // null included.
            return await ServiceLocator.Comprobante.SelloTotal(numerocomprobante, codempresa).ConfigureAwait(false);
        }

        #endregion
        #region Metodo: ModificarProvision
        /// <summary>Marca o desmarca el comprobante como provision.</summary>
        public async Task ModificarProvisionAsync()
        {
            // Sends the current header snapshot from ToInputModificarProvisionDto.
            await ServiceLocator.Comprobante.ModificarProvision(ToInputModificarProvisionDto()).ConfigureAwait(false);
        }

        #endregion
        #region Metodo: Eliminar
        /// <summary>Baja logica del comprobante.</summary>
        public async Task EliminarLegacyAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            // Uses the arguments, not the properties, so it can delete a comprobante other than
            // the one loaded here.
            await ServiceLocator.Comprobante.Eliminar(numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false);
        }

        /// <summary>Eliminación atómica server-side; lanza con el mensaje del server si falla.</summary>
        public async Task<ComprobanteEliminarAtomicoResultDto> EliminarAtomicoAsync(int numerocomprobante, int codempresa)
        {
            // No Motivo is set here. It throws with the server's Error text, or with the fixed
            // message when the response is null or its Error is null.
            var r = await ServiceLocator.Comprobante.EliminarAtomico(new ComprobanteEliminarAtomicoInputDto { NumeroComprobante = numerocomprobante, Codempresa = codempresa }).ConfigureAwait(false);
            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudo eliminar el comprobante.");
            return r;
        }

        /// <summary>Eliminación atómica que siempre devuelve un resultado; si el servidor
        /// no responde, devuelve uno con el error.</summary>
        public async Task<ComprobanteEliminarAtomicoResultDto> EliminarAtomicoResultadoAsync(int numerocomprobante, int codempresa, string motivo)
        {
            // Does not throw for a failed result: the caller inspects it. A null response is
            // replaced by a new result that carries only an Error text; exceptions raised by the
            // call itself still propagate.
            var r = await ServiceLocator.Comprobante.EliminarAtomico(new ComprobanteEliminarAtomicoInputDto { NumeroComprobante = numerocomprobante, Codempresa = codempresa, Motivo = motivo ?? "" }).ConfigureAwait(false);
            return r ?? new ComprobanteEliminarAtomicoResultDto { Error = "El servidor no devolvio respuesta." };
        }

        /// <summary>Consulta sin efecto: ¿el comprobante se puede editar/borrar?</summary>
        public static async Task<ComprobanteEstadoEdicionDto?> EstadoEdicionAsync(int numerocomprobante, int codempresa)
        {
            // Static, read-only query; may return null when the service does.
            return await ServiceLocator.Comprobante.EstadoEdicion(numerocomprobante, codempresa).ConfigureAwait(false);
        }

        /// <summary>Baja logica del asiento a partir de un documento fuente (Nroorigen+Origen).</summary>
        public async Task EliminarComprobanteMovimientoLegacyAsync(int nroorigen, string origen, int codempresa)
        {
            // Targets the entry by origin document; null origen is sent as "".
            await ServiceLocator.Comprobante.EliminarComprobanteMovimiento(nroorigen, origen ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>Reactiva el asiento de un documento fuente (Nroorigen+Origen).</summary>
        public async Task RestaurarComprobanteMovimientoLegacyAsync(int nroorigen, string origen, int codempresa)
        {
            // Reverses the origin-document removal above, with the same key shape.
            await ServiceLocator.Comprobante.RestaurarComprobanteMovimiento(nroorigen, origen ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>Elimina el asiento contable por numero de comprobante.</summary>
        public async Task EliminarComprobanteContableMovimientoAsync(int numerocomprobante, int codempresa)
        {
            // Targets the entry by voucher number instead of by origin document.
            await ServiceLocator.Comprobante.EliminarComprobanteContableMovimiento(numerocomprobante, codempresa).ConfigureAwait(false);
        }

        /// <summary>Reactiva un comprobante eliminado por numero de comprobante directo.</summary>
        public async Task RestaurarComprobanteContableMovimientoAsync(int numerocomprobante, int codempresa)
        {
            // Counterpart of the number-based removal above.
            await ServiceLocator.Comprobante.RestaurarComprobanteContableMovimiento(numerocomprobante, codempresa).ConfigureAwait(false);
        }

        /// <summary>Marca como eliminadas las lineas contables de un tipo puntual.</summary>
        public async Task EliminarTipoAsync(string codtipo, int mes, int año, int ejercicio, int codempresa)
        {
            // Acts on every entry of codtipo in the given period and company; null codtipo is sent
            // as "".
            await ServiceLocator.Comprobante.EliminarTipo(codtipo ?? "", mes, año, ejercicio, codempresa).ConfigureAwait(false);
        }

        /// <summary>Reverso del comprobante anterior sobre el comprobante nuevo.</summary>
        public async Task<DataTable> ReversarLegacyAsync(int comprobanteAnterior, int nuevoComprobante, int codempresa, string comentario = "")
        {
            // Sends both voucher numbers and the comment (null becomes ""), and returns the
            // server's rows through the typed conversion.
            return TablaToDtTipado(await ServiceLocator.Comprobante.Reversar(comprobanteAnterior, nuevoComprobante, codempresa, comentario ?? "").ConfigureAwait(false));
        }

        /// <summary>Consulta paginada de comprobantes segun el filtro.</summary>
        public DataSet ObtenerPaginado(FiltroComprobantePaginado filtro, int codempresa)
        { return FiltroComprobantePaginado.ObtenerPaginado(filtro, codempresa); }

        /// <summary>Lista los comprobantes de un documento (NroOrigen+Origen).</summary>
        public async Task<DataTable> ObtenerTodosDocumentoAsync(string origen, long nroorigen, int codempresa)
        {
            // Typed rows for every comprobante tied to the origin document.
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerTodosDocumento(origen ?? "", nroorigen, codempresa).ConfigureAwait(false));
        }

        /// <summary>Comprobante_ObtenerUnico (1 fila).</summary>
        public async Task<DataTable> ObtenerUnicoAsync(string origen, long nroorigen, int codempresa)
        {
            // Untyped conversion, so all columns are object.
            return TablaToDt(await ServiceLocator.Comprobante.ObtenerUnico(origen ?? "", nroorigen, codempresa).ConfigureAwait(false));
        }

        /// <summary>Comprobante_Buscar.</summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino, bool contiene, bool incluirOrigen)
        {
            // Unlike origen elsewhere, termino is passed without null coalescing.
            return TablaToDtTipado(await ServiceLocator.Comprobante.Buscar(codempresa, termino, contiene, incluirOrigen).ConfigureAwait(false));
        }

        /// <summary>
        /// Typed filter object; the only path the string overload below lets through.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriteriosAsync(ComprobanteCriteriosFiltroDto filtro)
        {
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerTodosCriterios(filtro).ConfigureAwait(false));
        }

        /// <summary>Compat sync/string del SQL libre antiguo por tipo de comprobante.
        /// Solo acepta los dos criterios por tipo de comprobante y los mapea
        /// al filtro tipado; cualquier SQL libre queda bloqueado.</summary>
        public DataTable ObtenerTodosCriterios(int mes, int año, int ejercicio, int codempresa, string criterio)
        {
            // Normalizes before comparing: removes spaces, turns double quotes into single quotes
            // and upper-cases. Example: " and codtipocomprobante = \"cc\"" becomes
            // "ANDCODTIPOCOMPROBANTE='CC'". Only the space character is removed, so tabs or line
            // breaks make the match fail.
            var normalized = (criterio ?? "").Replace(" ", "").Replace("\"", "'").ToUpperInvariant();
            string tipo;
            // Exactly two normalized strings are accepted, mapping to "CC" or "AP"; anything else
            // throws ArgumentException before any remote call.
            if (normalized == "ANDCODTIPOCOMPROBANTE='CC'") tipo = "CC";
            else if (normalized == "ANDCODTIPOCOMPROBANTE='AP'") tipo = "AP";
            else throw new ArgumentException("El criterio SQL libre ya no está permitido. Use ComprobanteCriteriosFiltroDto.", nameof(criterio));

            // Goes through the blocking typed overload, so this method blocks the calling thread.
            return ObtenerTodosCriterios(new ComprobanteCriteriosFiltroDto
            {
                Mes = mes,
                Anio = año,
                Ejercicio = ejercicio,
                Codempresa = codempresa,
                CodTipoComprobante = tipo
            });
        }

        /// <summary>Movimientos vinculados al doc fuente 'factura'.</summary>
        public async Task<DataTable> ObtenerDiariosRelacionadosFacturaAsync(int codfactura, int codempresa)
        {
            // The key "factura" selects the movements tied to an invoice.
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerDiariosRelacionados("factura", codfactura, codempresa).ConfigureAwait(false));
        }
        /// <summary>Movimientos vinculados al doc fuente 'pago'.</summary>
        public async Task<DataTable> ObtenerDiariosRelacionadosPagoAsync(int codpago, int codempresa)
        {
            // The key "pago" selects the movements tied to a payment.
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerDiariosRelacionados("pago", codpago, codempresa).ConfigureAwait(false));
        }
        /// <summary>Movimientos vinculados al doc fuente 'cobro'.</summary>
        public async Task<DataTable> ObtenerDiariosRelacionadosCobroAsync(int codcobro, int codempresa)
        {
            // The key "cobro" selects the movements tied to a collection.
            return TablaToDtTipado(await ServiceLocator.Comprobante.ObtenerDiariosRelacionados("cobro", codcobro, codempresa).ConfigureAwait(false));
        }

        #endregion
        #endregion
        #region adapters sync sobre client async
        /// <summary>Compat sync: primera fila del resumen de diarios relacionados del cobro con NCR, o null.</summary>
        public DataRow? ObtenerResumenNcrCobro(int codcobro, int codempresa)
        {
            // Blocking twin of ObtenerResumenNcrCobroAsync: same key, same first-row-or-null rule.
            var dt = TablaToDtTipado(ServiceLocator.Comprobante.ObtenerDiariosRelacionados("cobro-ncr-resumen", codcobro, codempresa).GetAwaiter().GetResult());
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>Compat sync.</summary>
        public DataTable ObtenerDiariosRelacionadosCobroConNcr(int codcobro, int codempresa)
        {
            // The task is created first and then waited on; the result is the same as the one-line
            // form used by the other adapters.
            var t = ServiceLocator.Comprobante.ObtenerDiariosRelacionados("cobro-ncr", codcobro, codempresa);
            return TablaToDtTipado(t.GetAwaiter().GetResult());
        }

        /// <summary>Compat sync.</summary>
        public int CantReg(int mes, int año, int ejercicio, int codempresa)
        { return ServiceLocator.Comprobante.CantReg(mes, año, ejercicio, codempresa).GetAwaiter().GetResult(); }

        /// <summary>
        /// Blocking twin of ObtenerTodosAsync with the same typed conversion.
        /// </summary>
        public DataTable ObtenerTodos(DateTime ini, DateTime fin, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ObtenerTodos(ini, fin, codempresa).GetAwaiter().GetResult()); }

        /// <summary>
        /// Blocking twin with the untyped conversion, so all columns are object.
        /// </summary>
        public DataTable ObtenerPrimerFecha(int codempresa)
        { return TablaToDt(ServiceLocator.Comprobante.ObtenerPrimerFecha(codempresa).GetAwaiter().GetResult()); }

        /// <summary>
        /// Blocking twin of IniciaComprobanteAsync.
        /// </summary>
        public DataTable IniciaComprobante(DateTime fecha, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.IniciaComprobante(fecha, codempresa).GetAwaiter().GetResult()); }
        /// <summary>
        /// Blocking twin of ExisteRegLegacyAsync.
        /// </summary>
        public bool ExisteReg(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        { return ServiceLocator.Comprobante.ExisteReg(numerocomprobante, mes, año, ejercicio, codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Returns the service task directly, with no async state machine and no ConfigureAwait;
        /// same remote call as ExisteRegLegacyAsync.
        /// </summary>
        public Task<bool> ExisteRegAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        { return ServiceLocator.Comprobante.ExisteReg(numerocomprobante, mes, año, ejercicio, codempresa); }
        /// <summary>
        /// Blocking twin of ObtenerNumeroComprobanteLegacyAsync.
        /// </summary>
        public int ObtenerNumeroComprobante(int mes, int año, int ejercicio, int codempresa)
        { return ServiceLocator.Comprobante.ObtenerNumeroComprobante(mes, año, ejercicio, codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Pass-through task version of the same call.
        /// </summary>
        public Task<int> ObtenerNumeroComprobanteAsync(int mes, int año, int ejercicio, int codempresa)
        { return ServiceLocator.Comprobante.ObtenerNumeroComprobante(mes, año, ejercicio, codempresa); }
        /// <summary>Comprobante_BuscarErrores.</summary>
        public DataTable BuscarErrores(int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.BuscarErrores(codempresa).GetAwaiter().GetResult()); }

        /// <summary>Comprobante_VerificaDescuadrePorMovimiento.</summary>
        public DataTable VerificaDescuadrePorMovimiento(int nroorigen, string origen, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.VerificaDescuadrePorMovimiento(nroorigen, origen ?? "", codempresa).GetAwaiter().GetResult()); }

        /// <summary>Comprobante_ListaDescuadre.</summary>
        public DataTable ListaDescuadre(string anio, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ListaDescuadre(anio ?? "", codempresa).GetAwaiter().GetResult()); }

        /// <summary>Comprobante_ObtenerDetalleDeDiario.</summary>
        public DataTable ObtenerDetalleDeDiario(int numerocomprobante, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ObtenerDetalleDeDiario(numerocomprobante, codempresa).GetAwaiter().GetResult()); }

        /// <summary>Comprobante_Agregar.</summary>
        public void Agregar()
        { ServiceLocator.Comprobante.Agregar(ToInputDto()).GetAwaiter().GetResult(); }

        /// <summary>Comprobante_AgregarOrigen.</summary>
        public void AgregarOrigen(string origen, string nroorigen)
        { ServiceLocator.Comprobante.AgregarOrigen(ToInputOrigenDto(origen, nroorigen)).GetAwaiter().GetResult(); }
        /// <summary>
        /// Pass-through task version; the DTO is built before the task is returned, so it captures
        /// the properties at call time.
        /// </summary>
        public Task AgregarOrigenAsync(string origen, string nroorigen)
        { return ServiceLocator.Comprobante.AgregarOrigen(ToInputOrigenDto(origen, nroorigen)); }

        /// <summary>
        /// Blocking twin; as with the async form, the corregido argument is sent instead of the
        /// property.
        /// </summary>
        public void Modificar(int corregido)
        { ServiceLocator.Comprobante.Modificar(ToInputModificarDto(corregido)).GetAwaiter().GetResult(); }

        /// <summary>
        /// Pass-through task version of Modificar.
        /// </summary>
        public Task ModificarAsync(int corregido)
        { return ServiceLocator.Comprobante.Modificar(ToInputModificarDto(corregido)); }

        /// <summary>
        /// Same null-or-failure rule and message format as GuardarAsientoAtomicoAsync, but
        /// blocking.
        /// </summary>
        public AsientoAtomicoResultDto GuardarAsientoAtomico(AsientoAtomicoInputDto input)
        {
            var r = ServiceLocator.Comprobante.GuardarAsientoAtomico(input).GetAwaiter().GetResult();
            if (r == null || !r.Success)
                throw new System.Exception("No se pudo guardar el asiento" + (r != null && !string.IsNullOrEmpty(r.PasoQueFallo) ? " (paso: " + r.PasoQueFallo + ")" : "") + ": " + (r != null ? r.Error : "sin respuesta del servidor"));
            return r;
        }

        /// <summary>Comprobante_ModificarProvision — adapter sync.</summary>
        public void ModificarProvision()
        { ServiceLocator.Comprobante.ModificarProvision(ToInputModificarProvisionDto()).GetAwaiter().GetResult(); }

        /// <summary>Adapter sync de Eliminar.</summary>
        public void Eliminar(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        { ServiceLocator.Comprobante.Eliminar(numerocomprobante, mes, año, ejercicio, codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Pass-through task version of Eliminar, using the arguments, not the properties.
        /// </summary>
        public Task EliminarAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        { return ServiceLocator.Comprobante.Eliminar(numerocomprobante, mes, año, ejercicio, codempresa); }

        /// <summary>Eliminación atómica server-side (lanza con el mensaje del server si falla).</summary>
        public void EliminarAtomico(int numerocomprobante, int codempresa)
        {
            // Same throw rule as EliminarAtomicoAsync; on success the result is discarded.
            var r = ServiceLocator.Comprobante.EliminarAtomico(new ComprobanteEliminarAtomicoInputDto { NumeroComprobante = numerocomprobante, Codempresa = codempresa }).GetAwaiter().GetResult();
            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudo eliminar el comprobante.");
        }

        /// <summary>Confirma la aplicación durable del asiento contable.</summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        { return new ComprobanteApiClient().ConfirmarAplicacionDurable(idempotencyKey); }

        /// <summary>Obtiene el asiento durable pendiente, si lo hay.</summary>
        public bool TryObtenerAsientoDurablePendiente(string idempotencyKey, out AsientoAtomicoInputDto input)
        { return new ComprobanteApiClient().TryObtenerAsientoDurablePendiente(idempotencyKey, out input); }

        /// <summary>¿El asiento contable ya fue aplicado de forma durable?</summary>
        public bool EstaAplicadoDurable(string idempotencyKey)
        { return new ComprobanteApiClient().EstaAplicadoDurable(idempotencyKey); }

        /// <summary>
        /// Blocking twin of EliminarComprobanteMovimientoLegacyAsync.
        /// </summary>
        public void EliminarComprobanteMovimiento(int nroorigen, string origen, int codempresa)
        { ServiceLocator.Comprobante.EliminarComprobanteMovimiento(nroorigen, origen ?? "", codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Pass-through task version; null origen becomes "".
        /// </summary>
        public Task EliminarComprobanteMovimientoAsync(int nroorigen, string origen, int codempresa)
        { return ServiceLocator.Comprobante.EliminarComprobanteMovimiento(nroorigen, origen ?? "", codempresa); }

        /// <summary>Borrado físico irreversible del asiento de un documento fuente.</summary>
        public Task ExtirparComprobanteMovimientoAsync(int nroorigen, string origen, int codempresa)
        { return ServiceLocator.Comprobante.ExtirparComprobanteMovimiento(nroorigen, origen ?? "", codempresa); }
        /// <summary>
        /// Blocking twin of the origin-document restore.
        /// </summary>
        public void RestaurarComprobanteMovimiento(int nroorigen, string origen, int codempresa)
        { ServiceLocator.Comprobante.RestaurarComprobanteMovimiento(nroorigen, origen ?? "", codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Pass-through task version of the restore.
        /// </summary>
        public Task RestaurarComprobanteMovimientoAsync(int nroorigen, string origen, int codempresa)
        { return ServiceLocator.Comprobante.RestaurarComprobanteMovimiento(nroorigen, origen ?? "", codempresa); }
        /// <summary>
        /// Blocking twin of the number-based removal.
        /// </summary>
        public void EliminarComprobanteContableMovimiento(int numerocomprobante, int codempresa)
        { ServiceLocator.Comprobante.EliminarComprobanteContableMovimiento(numerocomprobante, codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Blocking twin of the number-based restore.
        /// </summary>
        public void RestaurarComprobanteContableMovimiento(int numerocomprobante, int codempresa)
        { ServiceLocator.Comprobante.RestaurarComprobanteContableMovimiento(numerocomprobante, codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Blocking twin of EliminarTipoAsync.
        /// </summary>
        public void EliminarTipo(string codtipo, int mes, int año, int ejercicio, int codempresa)
        { ServiceLocator.Comprobante.EliminarTipo(codtipo ?? "", mes, año, ejercicio, codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Blocking twin of ReversarLegacyAsync with the same typed conversion.
        /// </summary>
        public DataTable Reversar(int comprobanteAnterior, int nuevoComprobante, int codempresa, string comentario = "")
        { return TablaToDtTipado(ServiceLocator.Comprobante.Reversar(comprobanteAnterior, nuevoComprobante, codempresa, comentario ?? "").GetAwaiter().GetResult()); }

        /// <summary>
        /// Same call and conversion as ReversarLegacyAsync, with the whole body in one expression.
        /// </summary>
        public async Task<DataTable> ReversarAsync(int comprobanteAnterior, int nuevoComprobante, int codempresa, string comentario = "")
        { return TablaToDtTipado(await ServiceLocator.Comprobante.Reversar(comprobanteAnterior, nuevoComprobante, codempresa, comentario ?? "").ConfigureAwait(false)); }

        /// <summary>Compat sync.</summary>
        public DataTable ObtenerTodosDocumento(string origen, long nroorigen, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ObtenerTodosDocumento(origen ?? "", nroorigen, codempresa).GetAwaiter().GetResult()); }

        /// <summary>¿El documento fuente tiene todos sus diarios dados de baja?</summary>
        public Task<bool> TieneSoloDiariosDadosDeBajaAsync(string origen, long nroorigen, int codempresa)
        { return ServiceLocator.Comprobante.TieneSoloDiariosDadosDeBaja(origen ?? "", nroorigen, codempresa); }

        /// <summary>Compat sync.</summary>
        public DataTable ObtenerUnico(string origen, long nroorigen, int codempresa)
        { return TablaToDt(ServiceLocator.Comprobante.ObtenerUnico(origen ?? "", nroorigen, codempresa).GetAwaiter().GetResult()); }

        /// <summary>Compat sync.</summary>
        public DataTable Buscar(int codempresa, string termino, bool contiene, bool incluirOrigen)
        { return TablaToDtTipado(ServiceLocator.Comprobante.Buscar(codempresa, termino, contiene, incluirOrigen).GetAwaiter().GetResult()); }

        /// <summary>Compat sync con filtro tipado.</summary>
        public DataTable ObtenerTodosCriterios(ComprobanteCriteriosFiltroDto filtro)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ObtenerTodosCriterios(filtro).GetAwaiter().GetResult()); }

        /// <summary>
        /// Blocking twin of ObtenerDiariosRelacionadosFacturaAsync.
        /// </summary>
        public DataTable ObtenerDiariosRelacionadosFactura(int codfactura, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ObtenerDiariosRelacionados("factura", codfactura, codempresa).GetAwaiter().GetResult()); }
        /// <summary>
        /// Blocking twin of ObtenerDiariosRelacionadosPagoAsync.
        /// </summary>
        public DataTable ObtenerDiariosRelacionadosPago(int codpago, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ObtenerDiariosRelacionados("pago", codpago, codempresa).GetAwaiter().GetResult()); }
        /// <summary>
        /// Blocking twin of ObtenerDiariosRelacionadosCobroAsync.
        /// </summary>
        public DataTable ObtenerDiariosRelacionadosCobro(int codcobro, int codempresa)
        { return TablaToDtTipado(ServiceLocator.Comprobante.ObtenerDiariosRelacionados("cobro", codcobro, codempresa).GetAwaiter().GetResult()); }
        #endregion
        #region Helpers de forma

        /// <summary>Convierte la entidad al input-DTO del contrato.</summary>
        private ComprobanteAgregarInputDto ToInputDto() => new ComprobanteAgregarInputDto
        {
            numerocomprobante = numerocomprobante, fecha = fecha,
            codtipocomprobante = codtipocomprobante ?? "", codcentrocostos = codcentrocostos ?? "",
            mes = mes, anio = anio, ejercicio = ejercicio, codempresa = codempresa,
            descripciongeneral = descripciongeneral ?? "", auxiliarc = auxiliarc ?? "",
            provision = provision, origen = origen ?? ""
        };
        /// <summary>
        /// The origen and nroorigen arguments replace the instance's values; all other fields come
        /// from the current properties.
        /// </summary>
        private ComprobanteAgregarOrigenInputDto ToInputOrigenDto(string origen, string nroorigen)
        {
            // A failed parse leaves n at 0, so "abc", "" or null all send nroorigen 0, while "123"
            // sends 123.
            long.TryParse(nroorigen, out var n);
            return new ComprobanteAgregarOrigenInputDto
            {
                numerocomprobante = numerocomprobante, fecha = fecha,
                codtipocomprobante = codtipocomprobante ?? "", codcentrocostos = codcentrocostos ?? "",
                mes = mes, anio = anio, ejercicio = ejercicio, codempresa = codempresa,
                descripciongeneral = descripciongeneral ?? "", auxiliarc = auxiliarc ?? "",
                provision = provision, origen = origen ?? "", nroorigen = n
            };
        }

        /// <summary>
        /// Carries origen and nroorigen from the instance but takes corregido from the argument;
        /// provision is not part of this DTO.
        /// </summary>
        private ComprobanteModificarInputDto ToInputModificarDto(int corregido) => new ComprobanteModificarInputDto
        {
            numerocomprobante = numerocomprobante, nroorigen = nroorigen, origen = origen ?? "",
            fecha = fecha, codtipocomprobante = codtipocomprobante ?? "", codcentrocostos = codcentrocostos ?? "",
            mes = mes, anio = anio, corregido = corregido, ejercicio = ejercicio, codempresa = codempresa,
            descripciongeneral = descripciongeneral ?? "", auxiliarc = auxiliarc ?? ""
        };

        /// <summary>
        /// Snapshot of the current header including nroorigen; built again on every call, so later
        /// property changes are not reflected in DTOs already sent.
        /// </summary>
        private ComprobanteModificarProvisionInputDto ToInputModificarProvisionDto() => new ComprobanteModificarProvisionInputDto
        {
            numerocomprobante = numerocomprobante, fecha = fecha,
            codtipocomprobante = codtipocomprobante ?? "", codcentrocostos = codcentrocostos ?? "",
            mes = mes, anio = anio, ejercicio = ejercicio, codempresa = codempresa,
            descripciongeneral = descripciongeneral ?? "", auxiliarc = auxiliarc ?? "",
            nroorigen = nroorigen
        };

        /// <summary>Columnas -> DataColumns de tipo genérico (object); filas -> DataRows
        /// (NULL -> DBNull).</summary>
        private static DataTable TablaToDt(ComprobanteTablaDto t)
        {
            // Untyped conversion used by ObtenerPrimerFecha and ObtenerUnico: every column is
            // object and a null input gives an empty table with no columns.
            var dt = new DataTable();
            if (t == null) return dt;
            // Columns are added in source order with AddDedup, and the positional index i below
            // relies on that order.
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (List<object> fila in t.Filas)
            {
                var r = dt.NewRow();
                // Cells are filled only up to the shorter of the column list and the row: values
                // past the last column are dropped, and missing trailing cells keep the new row's
                // default of DBNull.
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    r[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            // AcceptChanges marks every row Unchanged, so the table does not look like pending
            // inserts to code that checks RowState or GetChanges.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Tipa las columnas segun el primer valor no nulo de cada una:
        /// string si es texto o si la columna es toda NULL; object en otro caso.</summary>
        private static DataTable TablaToDtTipado(ComprobanteTablaDto src)
        {
            // A null source gives an empty table with no columns.
            var dt = new DataTable();
            if (src == null) return dt;
            // Every row is sized to the column count; shorter source rows leave nulls that become
            // DBNull below, and extra values are dropped.
            int ncols = src.Columnas.Count;
            var filas = new List<object[]>();
            foreach (List<object> fila in src.Filas)
            {
                var vals = new object[ncols];
                // Unwrap turns a JsonElement into a plain value: JSON null to null, true/false to
                // bool, a string to DateTime when it parses as one and otherwise to string, a
                // number to long when it fits, then to double, then to its raw text, and any other
                // kind to raw JSON text; non-JSON values pass through.
                for (int i = 0; i < ncols && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                filas.Add(vals);
            }
            // Rows are unwrapped first so each column's type can be chosen from the unwrapped
            // values before any DataRow exists.
            for (int i = 0; i < ncols; i++)
            {
                bool conType = false, esStr = false;
                foreach (var vals in filas)
                {
                    // Only the first non-null value in a column decides its type; later values are
                    // not inspected.
                    if (vals[i] != null) { conType = true; esStr = vals[i] is string; break; }
                }
                // String when the first non-null value is a string or the column is all null,
                // object otherwise. Example: null, 5L, "x" gives object because 5L comes first; a
                // column of date strings gives object because Unwrap made them DateTime.
                dt.Columns.AddDedup(src.Columnas[i], (esStr || !conType) ? typeof(string) : (Type)typeof(object));
            }
            foreach (var vals in filas)
            {
                var r = dt.NewRow();
                // Null cells become DBNull so the DataRow holds a database-style null.
                for (int i = 0; i < ncols; i++) r[i] = vals[i] ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            // Rows are left Unchanged, as in TablaToDt, so the returned table has no pending
            // changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>JsonElement (object-typed columns en el server) -> .NET normal.</summary>
        private static object Unwrap(object v) => v is System.Text.Json.JsonElement je
            ? je.ValueKind switch
            {
                System.Text.Json.JsonValueKind.Null => null,
                System.Text.Json.JsonValueKind.True => true,
                System.Text.Json.JsonValueKind.False => false,
                System.Text.Json.JsonValueKind.String => je.TryGetDateTime(out var dt) ? (object)dt : je.GetString(),
                System.Text.Json.JsonValueKind.Number => je.TryGetInt64(out long l) ? (object)l : (je.TryGetDouble(out double d) ? (object)d : je.GetRawText()),
                _ => je.GetRawText()
            }
            : v;

        #endregion  // Helpers de forma
    }
}
