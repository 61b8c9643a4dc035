/*
 * Wraps one document record and the server calls around it. Every query or command is forwarded to
 * ServiceLocator.Documcc, with null string arguments replaced by empty strings. Tabular replies
 * are rebuilt as DataTable or DataSet through TablaToDtTipado, TablaToDt or TablasToDataSet, and
 * each cell passes through Unwrap. The record lives in the public properties: CopyFrom fills them
 * from a looked-up DocumccDto, and ResetToDefaults clears them when no row is found.
 * ToAgregarInputDto and ToModificarInputDto read them back for Agregar, AgregarSP, Modificar and
 * ModificarSP, so the properties must be set or loaded before those calls. Most operations appear
 * twice: an awaitable form using ConfigureAwait(false) and a blocking form that waits with
 * GetAwaiter().GetResult().
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Shim legacy. Delega a la API: todas las queries se ejecutan en el servidor y el
    /// cliente solo recibe el resultado. Firmas publicas identicas a la version clasica.
    /// Los constructores con clave cargan el registro (Top1ByPk / Top1ByAsociado); el
    /// constructor sin parámetros deja el entity con sus valores por defecto.
    /// </summary>
    public class Documcc
    {
        // ============== API ASYNC ==============

        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Documcc.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Awaits the server table with ConfigureAwait(false), so the continuation may run on a
        /// thread-pool thread rather than the caller's context. It then converts the table with
        /// TablaToDtTipado, which picks each column's type from that column's first non-null value.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.ObtenerTodos(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodos2TipoAsync(int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.ObtenerTodos2Tipo(codempresa).ConfigureAwait(false));

        /// <summary>
        /// A null tipo is sent as an empty string. The wrappers below apply the same null-to-empty
        /// substitution to their string arguments.
        /// </summary>
        public async Task<DataTable> ObtenerTodosTipoDocAsync(string tipo, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.ObtenerTodosTipoDoc(tipo ?? "", codempresa).ConfigureAwait(false));

        public async Task<DataTable> CuentaCxcAsync(string codcliente, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.CuentaCxc(codcliente ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// codcobro and codempresa are forwarded unchanged; only codcliente is coalesced.
        /// </summary>
        public async Task<DataTable> ObtenerDocumentosPendientesAsync(int codcobro, string codcliente, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.ObtenerDocumentosPendientes(codcobro, codcliente ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// cat1 and cat2 are coalesced separately, so one may be null while the other is forwarded
        /// as given.
        /// </summary>
        public async Task<DataTable> ObtenerPendientesGlobalFACTCXCAsync(int codempresa, string cat1, string cat2)
            => TablaToDtTipado(await ServiceLocator.Documcc.ObtenerPendientesGlobalFACTCXC(codempresa, cat1 ?? "", cat2 ?? "").ConfigureAwait(false));

        /// <summary>
        /// The server performs the existence test on tipodoc, numero and codempresa; this method
        /// only relays the bool.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string tipodoc, int numero, int codempresa)
            => await ServiceLocator.Documcc.ExisteReg(tipodoc ?? "", numero, codempresa).ConfigureAwait(false);

        /// <summary>
        /// This four-argument overload calls the same server method, ExisteRegAsociado2, as
        /// ExisteRegAsociado2Async, so both give the same answer for the same arguments.
        /// ExisteRegAsociadoAsync goes to a different server method.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => await ServiceLocator.Documcc.ExisteRegAsociado2(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsociadoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => await ServiceLocator.Documcc.ExisteRegAsociado(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsociado2Async(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => await ServiceLocator.Documcc.ExisteRegAsociado2(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "").ConfigureAwait(false);

        /// <summary>
        /// Returns the integer the server computes for tipodoc and codempresa; nothing is stored on
        /// the instance.
        /// </summary>
        public async Task<int> ObtenerNumeroAsync(string tipodoc, int codempresa)
            => await ServiceLocator.Documcc.ObtenerNumero(tipodoc ?? "", codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroADELAsync(string tipodoc, int codempresa)
            => await ServiceLocator.Documcc.ObtenerNumeroADEL(tipodoc ?? "", codempresa).ConfigureAwait(false);

        // ============== CRUD ==============

        public async Task AgregarAsync()
            => await ServiceLocator.Documcc.Agregar(ToAgregarInputDto()).ConfigureAwait(false);

        /// <summary>
        /// A null list is replaced by an empty list before sending, so the server call is still
        /// made, with zero items.
        /// </summary>
        public async Task<ImportarCatalogoResultDto> ImportarAtomicoAsync(List<DocumccAgregarInputDto> items)
            => await ServiceLocator.Documcc.ImportarAtomico(items ?? new List<DocumccAgregarInputDto>()).ConfigureAwait(false);

        /// <summary>
        /// Sends the current property values as an add request, like AgregarAsync, and returns the
        /// integer the server sends back.
        /// </summary>
        public async Task<int> AgregarSPAsync()
            => await ServiceLocator.Documcc.AgregarSP(ToAgregarInputDto()).ConfigureAwait(false);

        /// <summary>
        /// The request is built from the instance's current properties, including tipodoc, numero
        /// and codempresa. ModificarSPAsync sends the same input to ModificarSP.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.Documcc.Modificar(ToModificarInputDto()).ConfigureAwait(false);

        public async Task ModificarSPAsync()
            => await ServiceLocator.Documcc.ModificarSP(ToModificarInputDto()).ConfigureAwait(false);

        /// <summary>
        /// The five parameters go into a DocumccModificarNCIInputDto field by field, and only the
        /// two strings are coalesced. The instance's own properties are not used.
        /// </summary>
        public async Task ModificarNCIAsync(string vtipodoccaso, string vtipodoc, int vnumeroAnterior, int vnumerodocaso, int vcodempresa)
            => await ServiceLocator.Documcc.ModificarNCI(new DocumccModificarNCIInputDto
            {
                vtipodoccaso = vtipodoccaso ?? "",
                vtipodoc = vtipodoc ?? "",
                vnumeroAnterior = vnumeroAnterior,
                vnumerodocaso = vnumerodocaso,
                vcodempresa = vcodempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Unlike the CRUD methods, this takes every value as a parameter and ignores the instance
        /// properties; documento, clave and tipodoc are coalesced to empty strings.
        /// </summary>
        public async Task ActualizarTipoFacturaAsync(DateTime fecemis, DateTime fecvenc, string documento, string clave,
            int codfactura, int codempresa, string tipodoc)
            => await ServiceLocator.Documcc.ActualizarTipoFactura(new DocumccActualizarTipoFacturaInputDto
            {
                fecemis = fecemis,
                fecvenc = fecvenc,
                documento = documento ?? "",
                clave = clave ?? "",
                codfactura = codfactura,
                codempresa = codempresa,
                tipodoc = tipodoc ?? ""
            }).ConfigureAwait(false);

        /// <summary>
        /// Deletes by the arguments given, not by the loaded record, and leaves the instance's
        /// properties unchanged.
        /// </summary>
        public async Task EliminarAsync(string tipodoc, int numero, int codempresa)
            => await ServiceLocator.Documcc.Eliminar(tipodoc ?? "", numero, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The double saldo is converted to decimal for the DTO. The explicit conversion throws
        /// OverflowException for NaN, infinity or a magnitude beyond decimal's range, and otherwise
        /// keeps at most 15 significant digits; for example, 125.5 becomes 125.5m. The local saldo
        /// property is not changed.
        /// </summary>
        public async Task ActualizarSaldoAsync(double saldo, string tipodoc, int numero, int codempresa)
            => await ServiceLocator.Documcc.ActualizarSaldo(new DocumccActualizarSaldoInputDto
            {
                saldo = (decimal)saldo,
                tipodoc = tipodoc ?? "",
                numero = numero,
                codempresa = codempresa
            }).ConfigureAwait(false);

        // ============== SERVICIOS ADICIONALES — Atómica / Impuesto / Cobro ==============

        public async Task<DocumccAtomicoResultDto> AgregarAtomicoAsync(DocumccAtomicoInputDto input)
            => await ServiceLocator.Documcc.AgregarAtomicoAsync(input).ConfigureAwait(false);

        /// <summary>
        /// Returns the code string supplied by the server; nothing on the instance is read or
        /// written.
        /// </summary>
        public async Task<string> CodigoImpuestoExentoAsync()
            => await ServiceLocator.Documcc.CodigoImpuestoExento().ConfigureAwait(false);

        /// <summary>
        /// The reply is a table, converted with TablaToDtTipado like the other queries.
        /// </summary>
        public async Task<DataTable> ActualizarCxCAsync(string codcliente, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.ActualizarCxC(codcliente ?? "", codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerDocumentosPendientesRetAsync(int codRetencion, string codcliente, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.ObtenerDocumentosPendientesRet(codRetencion, codcliente ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// Annul and activate calls come in pairs with identical arguments. Each only forwards its
        /// arguments and touches no instance property.
        /// </summary>
        public async Task AnularDocumccAsync(string tipodoc, int numerodoc, int codempresa)
            => await ServiceLocator.Documcc.AnularDocumcc(tipodoc ?? "", numerodoc, codempresa).ConfigureAwait(false);

        public async Task ActivarDocumccAsync(string tipodoc, int numerodoc, int codempresa)
            => await ServiceLocator.Documcc.ActivarDocumcc(tipodoc ?? "", numerodoc, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The Aso variants address documents through tipodocaso and numerodocaso plus tipodoc,
        /// instead of through a document's own type and number.
        /// </summary>
        public async Task AnularDocumccAsoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => await ServiceLocator.Documcc.AnularDocumccAso(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "").ConfigureAwait(false);

        public async Task ActivarDocumccAsoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => await ServiceLocator.Documcc.ActivarDocumccAso(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "").ConfigureAwait(false);

        /// <summary>
        /// The balance arrives as a double; no local property such as saldo is updated.
        /// </summary>
        public async Task<double> ObtenerSaldoPendienteAsync(string codcliente, int codempresa)
            => await ServiceLocator.Documcc.ObtenerSaldoPendiente(codcliente ?? "", codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerDocumentosPendientesPositivosAsync(string codcliente, int codempresa)
            => TablaToDtTipado(await ServiceLocator.Documcc.ObtenerDocumentosPendientesPositivos(codcliente ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// Takes only numero and codempresa, with no document type.
        /// </summary>
        public async Task<double> ObtenerSaldoFacturaAsync(int numero, int codempresa)
            => await ServiceLocator.Documcc.ObtenerSaldoFactura(numero, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Uses TablaToDt, not TablaToDtTipado, so every column of the result is typed object
        /// rather than string.
        /// </summary>
        public async Task<DataTable> ObtenerSaldoFactura_2Async(int numero, int codempresa)
            => TablaToDt(await ServiceLocator.Documcc.ObtenerSaldoFactura_2(numero, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Each returned table becomes one DataTable in the DataSet, in the order the server listed
        /// them; a null list gives an empty DataSet.
        /// </summary>
        public async Task<DataSet> VerificarRetencionesFacturaAsync(int codempresa, int codfactura)
            => TablasToDataSet(await ServiceLocator.Documcc.VerificarRetencionesFactura(codempresa, codfactura).ConfigureAwait(false));

        public async Task<DataTable> ReconstruirSaldoFacturaAsync(int codempresa, int codfactura)
            => TablaToDt(await ServiceLocator.Documcc.ReconstruirSaldoFactura(codempresa, codfactura).ConfigureAwait(false));

        // ============== CONSTRUCTOR + CARGA DESDE LA API ==============
        // Si el registro no existe, el entity queda con los valores por defecto
        // y el consumidor lee un registro vacío.

        private async Task InitializeFromApiAsync(string tipodoc, int numero, int codempresa)
        {
            // A blank tipodoc or a non-positive codempresa skips the server call and also returns
            // before ResetToDefaults. The properties then keep what they held, which for a new
            // instance are the initializers: empty strings, zeros and DateTime.MinValue dates.
            if (string.IsNullOrWhiteSpace(tipodoc) || codempresa <= 0) return;
            // Looks up a single row by tipodoc, numero and codempresa. The reply carries
            // Top1Found, so a non-null reply can still mean no row.
            var d = await ServiceLocator.Documcc.Top1ByPk(tipodoc, numero, codempresa).ConfigureAwait(false);
            // Only a non-null reply flagged as found is copied; a null reply and a not-found reply
            // both reset the properties.
            if (d != null && d.Top1Found) CopyFrom(d);
            else ResetToDefaults();
        }

        /// <summary>
        /// Async counterpart of the three-argument constructor. A constructor cannot await, so the
        /// instance is created empty and then loaded, and the caller receives it only after the
        /// lookup finishes.
        /// </summary>
        public static async Task<Documcc> CreateAsync(string tipodoc, int numero, int codempresa)
        {
            var instance = new Documcc();
            await instance.InitializeFromApiAsync(tipodoc, numero, codempresa).ConfigureAwait(false);
            return instance;
        }

        // === Constructor con filtro tipodocaso/numerodocaso ===
        // Busca un registro cuyo tipodocaso+numerodocaso+codempresa+tipodoc coincida.
        private async Task InitializeFromApiAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            // Only tipodocaso and codempresa are validated here; tipodoc is passed to
            // Top1ByAsociado as given.
            if (string.IsNullOrWhiteSpace(tipodocaso) || codempresa <= 0) return;
            var d = await ServiceLocator.Documcc.Top1ByAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
            if (d != null && d.Top1Found) CopyFrom(d);
            else ResetToDefaults();
        }

        /// <summary>
        /// Performs the same load as the three-argument CreateAsync, but matches on tipodocaso,
        /// numerodocaso, codempresa and tipodoc.
        /// </summary>
        public static async Task<Documcc> CreateAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            var instance = new Documcc();
            await instance.InitializeFromApiAsync(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
            return instance;
        }

        // === Propiedades ===

        public int numero { get; set; }
        /// <summary>
        /// fecemis and fecvenc start at DateTime.MinValue on a new instance, while ResetToDefaults
        /// sets them to a fixed date parsed from text. An unloaded instance and a not-found
        /// instance therefore carry different dates.
        /// </summary>
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int numerodocaso { get; set; }
        /// <summary>
        /// The amount properties are doubles. CopyFrom casts the DTO values to double on load, and
        /// the input builders cast them to decimal when sending.
        /// </summary>
        public double totalexento { get; set; }
        public double totalimponible { get; set; }
        public double porcimp { get; set; }
        public double totalimpuesto { get; set; }
        public double totalneto { get; set; }
        public double saldo { get; set; }
        public int codempresa { get; set; }
        public int nroorigen { get; set; }
        /// <summary>
        /// String properties start as empty strings, so an unloaded instance exposes no null from
        /// them unless a caller assigns one; the input builders coalesce again anyway.
        /// </summary>
        public string tipodoc { get; set; } = "";
        public string codcliente { get; set; } = "";
        public string codvendedor { get; set; } = "";
        public string status { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public string numerocontrol { get; set; } = "";
        public string numerocomp { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codimp { get; set; } = "";
        public string numeroplanillaexp { get; set; } = "";
        public string impuestostring { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";

        // === Constructor POCO ===

        public Documcc() { }

        /// <summary>
        /// Blocking version of the keyed load, with the same validation and Top1ByPk lookup as
        /// InitializeFromApiAsync. GetAwaiter().GetResult() holds the calling thread and rethrows a
        /// failed task's exception directly, not wrapped in AggregateException.
        /// </summary>
        public Documcc(string tipodoc, int numero, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(tipodoc) || codempresa <= 0) return;
            var d = ServiceLocator.Documcc.Top1ByPk(tipodoc, numero, codempresa).GetAwaiter().GetResult();
            if (d != null && d.Top1Found) CopyFrom(d);
            else ResetToDefaults();
        }

        /// <summary>
        /// Blocking load by the associated-document filter, mirroring the four-argument
        /// InitializeFromApiAsync, including passing tipodoc uncoalesced.
        /// </summary>
        public Documcc(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            if (string.IsNullOrWhiteSpace(tipodocaso) || codempresa <= 0) return;
            var d = ServiceLocator.Documcc.Top1ByAsociado(tipodocaso, numerodocaso, codempresa, tipodoc)
                .GetAwaiter().GetResult();
            if (d != null && d.Top1Found) CopyFrom(d);
            else ResetToDefaults();
        }

        // === Helpers de mapping ===

        private void CopyFrom(DocumccDto d)
        {
            // Every string from the DTO is coalesced, so a null column from the server ends up
            // here as an empty string.
            tipodoc = d.tipodoc ?? "";
            codcliente = d.codcliente ?? "";
            codvendedor = d.codvendedor ?? "";
            numero = d.numero;
            fecemis = d.fecemis;
            fecvenc = d.fecvenc;
            status = d.status ?? "";
            tipodocaso = d.tipodocaso ?? "";
            numerodocaso = d.numerodocaso;
            numerocontrol = d.numerocontrol ?? "";
            numerocomp = d.numerocomp ?? "";
            descripcion = d.descripcion ?? "";
            codimp = d.codimp ?? "";
            // The amounts are cast to double to match the property types.
            totalexento = (double)d.totalexento;
            totalimponible = (double)d.totalimponible;
            porcimp = (double)d.porcimp;
            totalimpuesto = (double)d.totalimpuesto;
            totalneto = (double)d.totalneto;
            saldo = (double)d.saldo;
            numeroplanillaexp = d.numeroplanillaexp ?? "";
            codempresa = d.codempresa;
            impuestostring = d.impuestostring ?? "";
            nroautorizacion = d.nroautorizacion ?? "";
            codcorrelativo = d.codcorrelativo ?? "";
            // nroorigen is set here, but neither input builder below includes it, so it is never
            // sent back by Agregar or Modificar.
            nroorigen = (int)d.nroorigen;
        }

        /// <summary>
        /// Clears the record fields listed below when a keyed lookup finds no row.
        /// </summary>
        private void ResetToDefaults()
        {
            tipodoc = "";
            codcliente = "";
            codvendedor = "";
            numero = 0;
            // Convert.ToDateTime parses with the current culture. The text has identical day and
            // month parts, so the result is the same whichever order the culture uses.
            fecemis = Convert.ToDateTime("01/01/1901");
            fecvenc = Convert.ToDateTime("01/01/1901");
            status = "";
            tipodocaso = "";
            numerodocaso = 0;
            numerocontrol = "";
            numerocomp = "";
            descripcion = "";
            codimp = "";
            totalexento = 0;
            totalimponible = 0;
            porcimp = 0;
            totalimpuesto = 0;
            totalneto = 0;
            saldo = 0;
            // codempresa is cleared too, so after a miss the instance no longer carries the
            // company it was asked for.
            codempresa = 0;
            numeroplanillaexp = "";
            nroautorizacion = "";
            codcorrelativo = "";
        }

        // ============== API SYNC (frontend sync) ==============

        public int CantReg(int codempresa)
            => ServiceLocator.Documcc.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The synchronous forms below mirror the async ones and return the same converted tables,
        /// but block the caller until the server replies.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodos2Tipo(int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.ObtenerTodos2Tipo(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosTipoDoc(string tipo, int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.ObtenerTodosTipoDoc(tipo ?? "", codempresa)
                .GetAwaiter().GetResult());

        /// <summary>
        /// Same conversion as CuentaCxcAsync; codcliente null becomes empty.
        /// </summary>
        public DataTable CuentaCxc(string codcliente, int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.CuentaCxc(codcliente ?? "", codempresa)
                .GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientes(int codcobro, string codcliente, int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.ObtenerDocumentosPendientes(codcobro, codcliente ?? "", codempresa)
                .GetAwaiter().GetResult());

        public DataTable ObtenerPendientesGlobalFACTCXC(int codempresa, string cat1, string cat2)
            => TablaToDtTipado(ServiceLocator.Documcc.ObtenerPendientesGlobalFACTCXC(codempresa, cat1 ?? "", cat2 ?? "")
                .GetAwaiter().GetResult());

        /// <summary>
        /// Available only in blocking form: requests one page of registrospagina rows and reports
        /// the server's page count through totalpaginas.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var r = ServiceLocator.Documcc.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina)
                .GetAwaiter().GetResult();
            // A null reply yields zero pages. Because TablaToDtTipado returns an empty table for
            // null, the result is then a DataTable with no columns.
            totalpaginas = r?.TotalPaginas ?? 0;
            return TablaToDtTipado(r?.Tabla);
        }

        public bool ExisteReg(string tipodoc, int numero, int codempresa)
            => ServiceLocator.Documcc.ExisteReg(tipodoc ?? "", numero, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Like its async twin, this overload forwards to ExisteRegAsociado2, not to
        /// ExisteRegAsociado.
        /// </summary>
        public bool ExisteReg(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcc.ExisteRegAsociado2(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "")
                .GetAwaiter().GetResult();

        public bool ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcc.ExisteRegAsociado(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "")
                .GetAwaiter().GetResult();

        public bool ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcc.ExisteRegAsociado2(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "")
                .GetAwaiter().GetResult();

        public int ObtenerNumero(string tipodoc, int codempresa)
            => ServiceLocator.Documcc.ObtenerNumero(tipodoc ?? "", codempresa)
                .GetAwaiter().GetResult();

        public int ObtenerNumeroADEL(string tipodoc, int codempresa)
            => ServiceLocator.Documcc.ObtenerNumeroADEL(tipodoc ?? "", codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Returns the server's Pagina and Fila for the given document and page size through the
        /// out parameters.
        /// </summary>
        public void ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina,
            out int pagina, out int fila)
        {
            var r = ServiceLocator.Documcc.ObtenerPosicion(tipodoc ?? "", numero, codempresa, registrospagina)
                .GetAwaiter().GetResult();
            // A null reply sets both out values to 0.
            pagina = r?.Pagina ?? 0;
            fila = r?.Fila ?? 0;
        }

        // === CRUD ===

        public void Agregar()
            => ServiceLocator.Documcc.Agregar(ToAgregarInputDto())
                .GetAwaiter().GetResult();

        /// <summary>
        /// Blocking import of a caller-built list; the instance properties are not part of the
        /// request.
        /// </summary>
        public ImportarCatalogoResultDto ImportarAtomico(System.Collections.Generic.List<DocumccAgregarInputDto> items)
            => ServiceLocator.Documcc.ImportarAtomico(items ?? new System.Collections.Generic.List<DocumccAgregarInputDto>())
                .GetAwaiter().GetResult();

        /// <summary>
        /// Sends the snapshot from ToAgregarInputDto and returns the server's integer.
        /// </summary>
        public int AgregarSP()
            => ServiceLocator.Documcc.AgregarSP(ToAgregarInputDto())
                .GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.Documcc.Modificar(ToModificarInputDto())
                .GetAwaiter().GetResult();

        public void ModificarSP()
            => ServiceLocator.Documcc.ModificarSP(ToModificarInputDto())
                .GetAwaiter().GetResult();

        public void ModificarNCI(string vtipodoccaso, string vtipodoc, int vnumeroAnterior, int vnumerodocaso, int vcodempresa)
            => ServiceLocator.Documcc.ModificarNCI(new DocumccModificarNCIInputDto
            {
                vtipodoccaso = vtipodoccaso ?? "",
                vtipodoc = vtipodoc ?? "",
                vnumeroAnterior = vnumeroAnterior,
                vnumerodocaso = vnumerodocaso,
                vcodempresa = vcodempresa
            }).GetAwaiter().GetResult();

        public void ActualizarTipoFactura(DateTime fecemis, DateTime fecvenc, string documento, string clave,
            int codfactura, int codempresa, string tipodoc)
            => ServiceLocator.Documcc.ActualizarTipoFactura(new DocumccActualizarTipoFacturaInputDto
            {
                fecemis = fecemis,
                fecvenc = fecvenc,
                documento = documento ?? "",
                clave = clave ?? "",
                codfactura = codfactura,
                codempresa = codempresa,
                tipodoc = tipodoc ?? ""
            }).GetAwaiter().GetResult();

        public void Eliminar(string tipodoc, int numero, int codempresa)
            => ServiceLocator.Documcc.Eliminar(tipodoc ?? "", numero, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Same double-to-decimal conversion as ActualizarSaldoAsync, with the same
        /// OverflowException cases.
        /// </summary>
        public void ActualizarSaldo(double saldo, string tipodoc, int numero, int codempresa)
            => ServiceLocator.Documcc.ActualizarSaldo(new DocumccActualizarSaldoInputDto
            {
                saldo = (decimal)saldo,
                tipodoc = tipodoc ?? "",
                numero = numero,
                codempresa = codempresa
            }).GetAwaiter().GetResult();

        // === Servicios adicionales — Atómica / Impuesto / Cobro ===

        public DocumccAtomicoResultDto AgregarAtomico(DocumccAtomicoInputDto input)
            => ServiceLocator.Documcc.AgregarAtomicoAsync(input)
                .GetAwaiter().GetResult();

        public string CodigoImpuestoExento()
            => ServiceLocator.Documcc.CodigoImpuestoExento()
                .GetAwaiter().GetResult();

        public DataTable ActualizarCxC(string codcliente, int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.ActualizarCxC(codcliente ?? "", codempresa)
                .GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesRet(int codRetencion, string codcliente, int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.ObtenerDocumentosPendientesRet(codRetencion, codcliente ?? "", codempresa).GetAwaiter().GetResult());

        public void AnularDocumcc(string tipodoc, int numerodoc, int codempresa)
            => ServiceLocator.Documcc.AnularDocumcc(tipodoc ?? "", numerodoc, codempresa).GetAwaiter().GetResult();

        public void ActivarDocumcc(string tipodoc, int numerodoc, int codempresa)
            => ServiceLocator.Documcc.ActivarDocumcc(tipodoc ?? "", numerodoc, codempresa).GetAwaiter().GetResult();

        public void AnularDocumccAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcc.AnularDocumccAso(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "").GetAwaiter().GetResult();

        public void ActivarDocumccAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcc.ActivarDocumccAso(tipodocaso ?? "", numerodocaso, codempresa, tipodoc ?? "").GetAwaiter().GetResult();

        // Crea la retención CxC en el servidor y devuelve su resultado en el parámetro de salida.
        public void spCrearRetencioncxc(string tipodoc, int coddoc, int codempresa, string nroretiva, out string resultado)
        {
            // The out string is whatever SpCrearRetencioncxc returns; tipodoc and nroretiva are
            // coalesced like the other arguments.
            resultado = ServiceLocator.Documcc.SpCrearRetencioncxc(tipodoc ?? "", coddoc, codempresa, nroretiva ?? "")
                .GetAwaiter().GetResult();
        }

        public double ObtenerSaldoPendiente(string codcliente, int codempresa)
            => ServiceLocator.Documcc.ObtenerSaldoPendiente(codcliente ?? "", codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerDocumentosPendientesPositivos(string codcliente, int codempresa)
            => TablaToDtTipado(ServiceLocator.Documcc.ObtenerDocumentosPendientesPositivos(codcliente ?? "", codempresa).GetAwaiter().GetResult());

        public double ObtenerSaldoFactura(int numero, int codempresa)
            => ServiceLocator.Documcc.ObtenerSaldoFactura(numero, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// TablaToDt keeps every column typed object, as in the async form.
        /// </summary>
        public DataTable ObtenerSaldoFactura_2(int numero, int codempresa)
            => TablaToDt(ServiceLocator.Documcc.ObtenerSaldoFactura_2(numero, codempresa).GetAwaiter().GetResult());

        public DataSet VerificarRetencionesFactura(int codempresa, int codfactura)
            => TablasToDataSet(ServiceLocator.Documcc.VerificarRetencionesFactura(codempresa, codfactura).GetAwaiter().GetResult());

        public DataTable ReconstruirSaldoFactura(int codempresa, int codfactura)
            => TablaToDt(ServiceLocator.Documcc.ReconstruirSaldoFactura(codempresa, codfactura).GetAwaiter().GetResult());

        // ============== API DIVERSO ==============

        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // The two legacy SQL fragments go to LegacyPaginadoFilterParser.Parse together with
            // the column names numero and fecemis. Its Codigo, Fecha and Criterio results become
            // the structured search fields, so the raw text itself is not part of the request.
            var filters = LegacyPaginadoFilterParser.Parse(strsql, strsql2, "numero", "fecemis");
            var r = ServiceLocator.Documcc.ObtenerTodosPaginadoBusqueda(new DocumccPaginadoBusquedaInputDto
            {
                codempresa = codempresa,
                paginaSolicitada = paginasolicitada,
                registrosPagina = registrospagina,
                numero = filters.Codigo,
                fecha = filters.Fecha,
                criterio = filters.Criterio
            }).GetAwaiter().GetResult();
            // With a null reply the page count is 0, and an empty DocumccTablaDto, not null, is
            // converted.
            totalpaginas = r?.TotalPaginas ?? 0;
            return TablaToDtTipado(r?.Tabla ?? new DocumccTablaDto());
        }

        /// <summary>
        /// Snapshot of the properties for an add request. Strings are coalesced and the double
        /// amounts converted to decimal, where NaN, infinity or an out-of-range value throws
        /// OverflowException before any call is made.
        /// </summary>
        private DocumccAgregarInputDto ToAgregarInputDto() => new DocumccAgregarInputDto
        {
            tipodoc = tipodoc ?? "",
            codcliente = codcliente ?? "",
            codvendedor = codvendedor ?? "",
            numero = numero,
            fecemis = fecemis,
            fecvenc = fecvenc,
            status = status ?? "",
            tipodocaso = tipodocaso ?? "",
            numerodocaso = numerodocaso,
            numerocontrol = numerocontrol ?? "",
            numerocomp = numerocomp ?? "",
            descripcion = descripcion ?? "",
            codimp = codimp ?? "",
            totalexento = (decimal)totalexento,
            totalimponible = (decimal)totalimponible,
            porcimp = (decimal)porcimp,
            totalimpuesto = (decimal)totalimpuesto,
            totalneto = (decimal)totalneto,
            saldo = (decimal)saldo,
            numeroplanillaexp = numeroplanillaexp ?? "",
            codempresa = codempresa,
            impuestostring = impuestostring ?? "",
            nroautorizacion = nroautorizacion ?? "",
            codcorrelativo = codcorrelativo ?? ""
        };

        /// <summary>
        /// Carries the same fields as the add input, so Agregar and Modificar send identical
        /// snapshots that differ only in DTO type and server method.
        /// </summary>
        private DocumccModificarInputDto ToModificarInputDto() => new DocumccModificarInputDto
        {
            tipodoc = tipodoc ?? "",
            codcliente = codcliente ?? "",
            codvendedor = codvendedor ?? "",
            numero = numero,
            fecemis = fecemis,
            fecvenc = fecvenc,
            status = status ?? "",
            tipodocaso = tipodocaso ?? "",
            numerodocaso = numerodocaso,
            numerocontrol = numerocontrol ?? "",
            numerocomp = numerocomp ?? "",
            descripcion = descripcion ?? "",
            codimp = codimp ?? "",
            totalexento = (decimal)totalexento,
            totalimponible = (decimal)totalimponible,
            porcimp = (decimal)porcimp,
            totalimpuesto = (decimal)totalimpuesto,
            totalneto = (decimal)totalneto,
            saldo = (decimal)saldo,
            numeroplanillaexp = numeroplanillaexp ?? "",
            codempresa = codempresa,
            impuestostring = impuestostring ?? "",
            nroautorizacion = nroautorizacion ?? "",
            codcorrelativo = codcorrelativo ?? ""
        };

        // Helper de conversión: preserva columnas aunque vengan filas vacías gracias a Columnas del
        // contrato. Todas las columnas se crean como object.
        private static DataTable TablaToDt(DocumccTablaDto t)
        {
            var dt = new DataTable();
            // A null DTO gives an empty table with no columns instead of throwing.
            if (t == null) return dt;
            // Every column is typed object, so cells keep the .NET type Unwrap gave them; for
            // example, a long, a double and a DateTime can sit in the same column.
            foreach (var col in t.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var filaFU in t.Filas)
            {
                var fila = dt.NewRow();
                // The loop stops at the smaller of the column count and the row length. A short
                // row leaves its trailing cells DBNull, and extra cells in a long row are ignored;
                // for example, 3 columns and a 2-cell row fill only cells 0 and 1.
                for (int i = 0; i < t.Columnas.Count && i < filaFU.Count; i++)
                    fila[i] = Unwrap(filaFU[i]) ?? DBNull.Value;
                dt.Rows.Add(fila);
            }
            dt.AcceptChanges(); // Estado Unchanged: las filas recibidas no quedan marcadas como agregadas
            return dt;
        }

        private static DataSet TablasToDataSet(List<DocumccTablaDto> tablas)
        {
            var ds = new DataSet();
            if (tablas == null) return ds;
            // Tables are converted one at a time with TablaToDt, so every column in the DataSet is
            // typed object. Each unnamed table receives a generated name when added, which lets
            // several coexist.
            foreach (var t in tablas) ds.Tables.Add(TablaToDt(t));
            return ds;
        }

        // Los tipos de columna se infieren del primer valor no-null: string (o sin valores) -> string, si no object.
        private static DataTable TablaToDtTipado(DocumccTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            int cols = src.Columnas.Count;
            // Rows are first unwrapped into plain object arrays, because column types can only be
            // chosen after the values are known.
            var materializadas = new System.Collections.Generic.List<object[]>();
            foreach (var fila in src.Filas)
            {
                var r = new object[cols];
                // A row shorter than Columnas leaves its trailing slots null, which later become
                // DBNull; cells past the column count are dropped.
                for (int c = 0; c < cols && c < fila.Count; c++) r[c] = Unwrap(fila[c]);
                materializadas.Add(r);
            }
            for (int c = 0; c < cols; c++)
            {
                // Only the first non-null value in each column is examined, because of the break
                // below.
                bool algunNoNull = false; bool algunString = false;
                foreach (var r in materializadas)
                {
                    if (r[c] != null)
                    {
                        algunNoNull = true;
                        if (r[c] is string) algunString = true;
                        break;
                    }
                }
                // Example: values null, "ABC", 7 give a string column because "ABC" is the first
                // non-null value; null, 7, "ABC" give object; an all-null column gives string.
                // Since Unwrap turns ISO date text into DateTime, a date column ends up typed
                // object.
                dt.Columns.AddDedup(src.Columnas[c], (algunString || !algunNoNull) ? typeof(string) : typeof(object));
            }
            foreach (var r in materializadas)
            {
                var dr = dt.NewRow();
                // Null slots, including those left by short rows, are stored as DBNull.Value.
                for (int c = 0; c < cols; c++) dr[c] = r[c] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Committing the rows here means a later GetChanges call reports only edits the caller
            // makes afterwards.
            dt.AcceptChanges();
            return dt;
        }

        // System.Text.Json.JsonElement -> tipo .NET
        // - Null                             -> null
        // - String                           -> DateTime si es fecha, si no string
        // - Number (integer)                 -> long
        // - Number (decimal/floating)        -> double
        // - Boolean                          -> bool
        // - Object, Array                    -> JSON texto via GetRawText
        // Valores que no son JsonElement se devuelven tal cual (pass-through).
        private static object Unwrap(object v)
        {
            // A plain null passes straight through, and the caller substitutes DBNull.Value.
            if (v == null) return null;
            // System.Text.Json materializes object-typed values as JsonElement, which this branch
            // handles; any other runtime type is returned unchanged at the end.
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:   return null;
                    case System.Text.Json.JsonValueKind.True:   return true;
                    case System.Text.Json.JsonValueKind.False:  return false;
                    case System.Text.Json.JsonValueKind.Number:
                        // The integer test comes first, so 42 stays a long, while 4.5 fails it and
                        // becomes a double. If neither fits, the number's raw text is returned as
                        // a string.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.String:
                        // TryGetDateTime accepts only ISO 8601 style text, so ordinary strings and
                        // locale-formatted dates stay strings. A successful parse makes
                        // TablaToDtTipado type that column as object.
                        if (je.TryGetDateTime(out DateTime dt)) return dt;
                        return je.GetString();
                    // A nested object or array therefore lands in the table as text that a caller
                    // must parse again to use its contents.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
