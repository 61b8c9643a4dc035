/*
 * Holds the fields of one ConceptoRetencion record and reaches the service through
 * ServiceLocator.ConceptoRetencion. It loads a record by code, writes records back, and turns the
 * service's DTO lists into DataTables with fixed column names and order. Most operations come in
 * two forms: an async one that awaits the service, and a synchronous one that blocks on the same
 * call with GetAwaiter().GetResult(). The writes Agregar, Modificar and GuardarAtomico send the
 * instance's current properties through ToDto, so callers set those properties first. CopyFrom is
 * the reverse path, used when loading by code. Null strings are turned into empty strings both on
 * the way in and on the way out.
 */
using Entidades.Contracts.Dtos;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// An instance is either empty (parameterless constructor) or filled from the service by code,
    /// through CreateAsync or the two-argument constructor. The DataTable and existence methods
    /// never read instance state, so they work on any instance.
    /// </summary>
    public class ConceptoRetencion
    {
        /// <summary>
        /// Builds a seven-column table whose column order matches the Rows.Add argument order
        /// below. Reordering one without the other puts values under the wrong columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync()
        {
            var lista = await ServiceLocator.ConceptoRetencion.ObtenerTodos().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionabrev", typeof(string));
            dt.Columns.AddDedup("numeral", typeof(string));
            dt.Columns.AddDedup("literal", typeof(string));
            dt.Columns.AddDedup("porcrentabilidad", typeof(double));
            dt.Columns.AddDedup("tipoRetencion", typeof(string));
            // A null list gives an empty table that still has all its columns defined.
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(
                        c.codconcepto ?? "",
                        c.descripcion ?? "",
                        c.descripcionabrev ?? "",
                        c.numeral ?? "",
                        c.literal ?? "",
                        c.porcrentabilidad,
                        c.tipoRetencion ?? "");
            return dt;
        }

        /// <summary>
        /// This Legacy variant and CboConceptosAsync call the same service method and build the
        /// same three-column table. CboConceptosIVALegacyAsync and CboConceptosIVAAsync are paired
        /// the same way.
        /// </summary>
        public async Task<DataTable> CboConceptosLegacyAsync() =>
            CboToDataTable(await ServiceLocator.ConceptoRetencion.CboConceptos().ConfigureAwait(false));

        public async Task<DataTable> CboConceptosAllAsync() =>
            CboToDataTable(await ServiceLocator.ConceptoRetencion.CboConceptosAll().ConfigureAwait(false));

        public async Task<DataTable> CboConceptosIVALegacyAsync() =>
            CboToDataTable(await ServiceLocator.ConceptoRetencion.CboConceptosIVA().ConfigureAwait(false));

        /// <summary>
        /// Forwards codconcepto unchanged, with no local check for null or empty.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codconcepto) =>
            await ServiceLocator.ConceptoRetencion.ExisteReg(codconcepto).ConfigureAwait(false);

        /// <summary>
        /// Same three-column layout as ConceptoCuentas and ConceptoCuentasAsync. The three differ
        /// only in how they wait for the service.
        /// </summary>
        public async Task<DataTable> ConceptoCuentasLegacyAsync(int codempresa)
        {
            var lista = await ServiceLocator.ConceptoRetencion.ConceptoCuentas(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("porcrentabilidad", typeof(double));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.codconcepto ?? "", c.porcrentabilidad, c.Cuenta ?? "");
            return dt;
        }

        /// <summary>
        /// A null reply from Buscar throws NullReferenceException at the foreach. An empty list
        /// gives an empty table.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var lista = await ServiceLocator.ConceptoRetencion.Buscar(
                new ConceptoRetencionBuscarInputDto { codempresa = codempresa, termino = termino })
                .ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionabrev", typeof(string));
            dt.Columns.AddDedup("numeral", typeof(string));
            dt.Columns.AddDedup("literal", typeof(string));
            dt.Columns.AddDedup("descripcionconcepto", typeof(string));
            foreach (var c in lista)
                dt.Rows.Add(c.codconcepto ?? "", c.descripcion ?? "", c.descripcionabrev ?? "", c.numeral ?? "", c.literal ?? "", c.descripcionconcepto ?? "");
            // AcceptChanges marks the added rows as Unchanged. A later GetChanges or DataAdapter
            // update then sees only edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns the four account columns for one concept within one company. The column order
        /// matches the Rows.Add arguments.
        /// </summary>
        public async Task<DataTable> ConceptoCuentasRetencionAsync(string codconcepto, int codempresa)
        {
            var lista = await ServiceLocator.ConceptoRetencion
                .ConceptoCuentasRetencion(codconcepto, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuenta1", typeof(string));
            dt.Columns.AddDedup("Ctacxc", typeof(string));
            dt.Columns.AddDedup("codcuenta3", typeof(string));
            dt.Columns.AddDedup("Ctacxp", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.codcuenta1 ?? "", c.Ctacxc ?? "", c.codcuenta3 ?? "", c.Ctacxp ?? "");
            return dt;
        }

        /// <summary>
        /// Existence check keyed by concept, supplier and company together, all passed through
        /// unchanged.
        /// </summary>
        public async Task<bool> ExisteReg2Async(string codconcepto, string codproveedor, int codempresa) =>
            await ServiceLocator.ConceptoRetencion.ExisteReg2(codconcepto, codproveedor, codempresa)
                .ConfigureAwait(false);

        /// <summary>
        /// Sends the instance's current properties via ToDto. Set codconcepto and the other fields
        /// before calling.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.ConceptoRetencion.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.ConceptoRetencion.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes by the codconcepto argument, not by this instance's codconcepto property.
        /// </summary>
        public async Task EliminarAsync(string codconcepto)
        {
            await ServiceLocator.ConceptoRetencion.Eliminar(codconcepto).ConfigureAwait(false);
        }

        /// <summary>
        /// The input DTO is built from the arguments only, and no instance property is sent.
        /// </summary>
        public async Task ActualizaCtasAsync(string cta1, string cta2, string concepto, int codempresa)
        {
            await ServiceLocator.ConceptoRetencion.ActualizaCtas(
                new ConceptoRetencionActualizaCtasInputDto
                {
                    cta1 = cta1,
                    cta2 = cta2,
                    concepto = concepto,
                    codempresa = codempresa
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the concept fields and the two accounts in a single request, with esNuevo passed
        /// as EsNuevo. Unlike Agregar and Modificar, the returned result is checked.
        /// </summary>
        public async Task GuardarAtomicoAsync(bool esNuevo, string cta1, string cta2, int codempresa)
        {
            var r = await ServiceLocator.ConceptoRetencion.GuardarAtomico(new ConceptoRetencionGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                Concepto = ToDto(),
                cta1 = cta1,
                cta2 = cta2,
                codempresa = codempresa
            }).ConfigureAwait(false);
            // A null result or Success false throws System.Exception. The message is the server's
            // Error text, or the fixed message when Error is null. E.g. Success=false with
            // Error=null throws with the fixed message.
            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudo guardar el concepto de retencion.");
        }

        /// <summary>
        /// Blank or whitespace codes skip the lookup and keep the default empty values. A null Top1
        /// result also leaves the instance unchanged.
        /// </summary>
        private async Task InitializeFromApiAsync(string codconcepto, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codconcepto)) return;
            var d = await ServiceLocator.ConceptoRetencion.Top1(codconcepto).ConfigureAwait(false);
            if (d != null) CopyFrom(d);
        }

        /// <summary>
        /// Async counterpart of the two-argument constructor. It returns the instance only after
        /// loading has finished.
        /// </summary>
        public static async Task<ConceptoRetencion> CreateAsync(string codconcepto, int codempresa)
        {
            var instance = new ConceptoRetencion();
            await instance.InitializeFromApiAsync(codconcepto, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// porcrentabilidad defaults to 0 and the strings to "". An instance that was never loaded
        /// therefore sends empty strings and 0 through ToDto.
        /// </summary>
        public double porcrentabilidad { get; set; }
        public string codconcepto { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string descripcionabrev { get; set; } = "";
        public string numeral { get; set; } = "";
        public string literal { get; set; } = "";
        public string tipoRetencion { get; set; } = "";

        // ---- Constructores ----

        public ConceptoRetencion() { }

        /// <summary>
        /// Blocks the calling thread until Top1 completes. GetAwaiter().GetResult() rethrows the
        /// service's exception directly instead of wrapping it in AggregateException.
        /// </summary>
        public ConceptoRetencion(string codconcepto, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codconcepto)) return;
            var d = ServiceLocator.ConceptoRetencion.Top1(codconcepto).GetAwaiter().GetResult();
            if (d != null) CopyFrom(d);
        }

        // ---- Métodos ----

        public DataTable ObtenerTodos()
        {
            // Synchronous twin of ObtenerTodosAsync with the same seven columns. Change both
            // together so that callers of either form see one layout.
            var lista = ServiceLocator.ConceptoRetencion.ObtenerTodos().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionabrev", typeof(string));
            dt.Columns.AddDedup("numeral", typeof(string));
            dt.Columns.AddDedup("literal", typeof(string));
            dt.Columns.AddDedup("porcrentabilidad", typeof(double));
            dt.Columns.AddDedup("tipoRetencion", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(
                        c.codconcepto ?? "",
                        c.descripcion ?? "",
                        c.descripcionabrev ?? "",
                        c.numeral ?? "",
                        c.literal ?? "",
                        c.porcrentabilidad,
                        c.tipoRetencion ?? "");
            return dt;
        }

        /// <summary>
        /// Blocking versions of the combo lists. Each one shares CboToDataTable with its async
        /// counterpart.
        /// </summary>
        public DataTable CboConceptos() =>
            CboToDataTable(ServiceLocator.ConceptoRetencion.CboConceptos().GetAwaiter().GetResult());

        public DataTable CboConceptosAll() =>
            CboToDataTable(ServiceLocator.ConceptoRetencion.CboConceptosAll().GetAwaiter().GetResult());

        public DataTable CboConceptosIVA() =>
            CboToDataTable(ServiceLocator.ConceptoRetencion.CboConceptosIVA().GetAwaiter().GetResult());

        public async Task<DataTable> CboConceptosAsync() =>
            CboToDataTable(await ServiceLocator.ConceptoRetencion.CboConceptos().ConfigureAwait(false));

        public async Task<DataTable> CboConceptosIVAAsync() =>
            CboToDataTable(await ServiceLocator.ConceptoRetencion.CboConceptosIVA().ConfigureAwait(false));

        /// <summary>
        /// Shared shape for every combo list: Codigo and Nombre as strings, Retiene as double. A
        /// null list yields an empty table that keeps these columns.
        /// </summary>
        private static DataTable CboToDataTable(System.Collections.Generic.List<ConceptoRetencionCboDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Retiene", typeof(double));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.Codigo ?? "", c.Nombre ?? "", c.Retiene);
            return dt;
        }

        public bool ExisteReg(string codconcepto) =>
            ServiceLocator.ConceptoRetencion.ExisteReg(codconcepto).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking version of the account table, with the same columns and null handling as the
        /// async forms.
        /// </summary>
        public DataTable ConceptoCuentas(int codempresa)
        {
            var lista = ServiceLocator.ConceptoRetencion.ConceptoCuentas(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("porcrentabilidad", typeof(double));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.codconcepto ?? "", c.porcrentabilidad, c.Cuenta ?? "");
            return dt;
        }

        /// <summary>
        /// Makes exactly the same call and mapping as ConceptoCuentasLegacyAsync.
        /// </summary>
        public async Task<DataTable> ConceptoCuentasAsync(int codempresa)
        {
            var lista = await ServiceLocator.ConceptoRetencion.ConceptoCuentas(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("porcrentabilidad", typeof(double));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.codconcepto ?? "", c.porcrentabilidad, c.Cuenta ?? "");
            return dt;
        }

        /// <summary>
        /// Same behavior as BuscarAsync: a null list throws at the foreach, and the rows are
        /// accepted before returning.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var lista = ServiceLocator.ConceptoRetencion.Buscar(
                new ConceptoRetencionBuscarInputDto { codempresa = codempresa, termino = termino })
                .GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionabrev", typeof(string));
            dt.Columns.AddDedup("numeral", typeof(string));
            dt.Columns.AddDedup("literal", typeof(string));
            dt.Columns.AddDedup("descripcionconcepto", typeof(string));
            foreach (var c in lista)
                dt.Rows.Add(c.codconcepto ?? "", c.descripcion ?? "", c.descripcionabrev ?? "", c.numeral ?? "", c.literal ?? "", c.descripcionconcepto ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking twin of ConceptoCuentasRetencionAsync, with the same four columns.
        /// </summary>
        public DataTable ConceptoCuentasRetencion(string codconcepto, int codempresa)
        {
            var lista = ServiceLocator.ConceptoRetencion
                .ConceptoCuentasRetencion(codconcepto, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuenta1", typeof(string));
            dt.Columns.AddDedup("Ctacxc", typeof(string));
            dt.Columns.AddDedup("codcuenta3", typeof(string));
            dt.Columns.AddDedup("Ctacxp", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.codcuenta1 ?? "", c.Ctacxc ?? "", c.codcuenta3 ?? "", c.Ctacxp ?? "");
            return dt;
        }

        public bool ExisteReg2(string codconcepto, string codproveedor, int codempresa) =>
            ServiceLocator.ConceptoRetencion.ExisteReg2(codconcepto, codproveedor, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// The result of Agregar and Modificar is not inspected here. Only exceptions thrown by the
        /// service call reach the caller.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.ConceptoRetencion.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.ConceptoRetencion.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Like EliminarAsync, this uses the argument and not the instance's codconcepto.
        /// </summary>
        public void Eliminar(string codconcepto)
        {
            ServiceLocator.ConceptoRetencion.Eliminar(codconcepto).GetAwaiter().GetResult();
        }

        public void ActualizaCtas(string cta1, string cta2, string concepto, int codempresa)
        {
            ServiceLocator.ConceptoRetencion.ActualizaCtas(
                new ConceptoRetencionActualizaCtasInputDto
                {
                    cta1 = cta1,
                    cta2 = cta2,
                    concepto = concepto,
                    codempresa = codempresa
                }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking twin of GuardarAtomicoAsync, with the same success check and the same exception
        /// message rule.
        /// </summary>
        public void GuardarAtomico(bool esNuevo, string cta1, string cta2, int codempresa)
        {
            var r = ServiceLocator.ConceptoRetencion.GuardarAtomico(new ConceptoRetencionGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                Concepto = ToDto(),
                cta1 = cta1,
                cta2 = cta2,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudo guardar el concepto de retencion.");
        }

        /// <summary>
        /// Snapshot of the current properties with null strings replaced by "". The properties can
        /// still be null despite their initializers, because the setters accept null.
        /// </summary>
        private ConceptoRetencionDto ToDto()
        {
            return new ConceptoRetencionDto
            {
                codconcepto = codconcepto ?? "",
                descripcion = descripcion ?? "",
                descripcionabrev = descripcionabrev ?? "",
                numeral = numeral ?? "",
                literal = literal ?? "",
                porcrentabilidad = porcrentabilidad,
                tipoRetencion = tipoRetencion ?? ""
            };
        }

        /// <summary>
        /// Overwrites all seven fields, including porcrentabilidad, so values set before loading
        /// are lost. d must not be null, and both callers check that first.
        /// </summary>
        private void CopyFrom(ConceptoRetencionDto d)
        {
            codconcepto = d.codconcepto ?? "";
            descripcion = d.descripcion ?? "";
            descripcionabrev = d.descripcionabrev ?? "";
            numeral = d.numeral ?? "";
            literal = d.literal ?? "";
            porcrentabilidad = d.porcrentabilidad;
            tipoRetencion = d.tipoRetencion ?? "";
        }
    }
}
