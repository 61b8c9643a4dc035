/*
 * Client-side access to debit note records: each public operation forwards to
 * ServiceLocator.NotadeDebito and either awaits the call (the Async variants, with
 * ConfigureAwait(false)) or blocks on it with GetAwaiter().GetResult(). An instance holds one
 * note's values: Fill copies a service DTO into the properties, and ToDto copies them back, so
 * Agregar and Modificar send whatever the properties hold at the moment of the call. List queries
 * turn DTO lists into DataTables. Most use the fixed column layout from BuildDt and AppendRow; the
 * search-paging overload instead takes its column names from the response and unwraps JSON cells.
 * CreateAsync and the two-argument constructor load a single record through Top1.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class NotadeDebito
    {
        /// <summary>
        /// Returns the service's count for the company unchanged; nothing is cached on the
        /// instance.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.NotadeDebito.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Async twin of ObtenerTodos: the same BuildDt schema and the same AppendRow conversion,
        /// so both give tables of identical shape.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var list = await ServiceLocator.NotadeDebito.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = BuildDt();
            foreach (var d in list) AppendRow(dt, d);
            // Marks every added row Unchanged, so GetChanges or a data adapter bound to this table
            // sees no pending inserts; without it every loaded row would report RowState.Added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds a narrower nine-column table than BuildDt, including nombrecliente, which is not
        /// a property of this class. The values in the Rows.Add call below are matched to columns
        /// by position, so both lists must keep the same order.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var list = await ServiceLocator.NotadeDebito.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codnotadedebito", typeof(int));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombrecliente", typeof(string));
            dt.Columns.AddDedup("codnotacredito", typeof(int));
            dt.Columns.AddDedup("codcobro", typeof(int));
            dt.Columns.AddDedup("nroautorizacion", typeof(string));
            // A null date is stored as DBNull instead of null, text fields fall back to empty
            // strings, and total is converted to decimal to fit its column.
            foreach (var d in list)
                dt.Rows.Add(
                    d.codnotadedebito,
                    (object)d.fecemis ?? DBNull.Value,
                    d.descripcion ?? "",
                    d.codcliente ?? "",
                    (decimal)d.total,
                    d.nombrecliente ?? "",
                    d.codnotacredito,
                    d.codcobro,
                    d.nroautorizacion ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// True when the service reports a record with this key in this company; the instance is
        /// not touched.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int codnotadedebito, int codempresa) =>
            await ServiceLocator.NotadeDebito.ExisteReg(codnotadedebito, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot from ToDto, so properties must be set before the call; later changes to
        /// the instance are not sent.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.NotadeDebito.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Returns whatever number the service assigns for the company; this method does not set
        /// codnotadedebito.
        /// </summary>
        public async Task<int> ObtenerNumeroAsync(int codempresa) => await ServiceLocator.NotadeDebito.ObtenerNumero(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Like AgregarAsync, it sends the current property values as a whole DTO, so every
        /// property is written, not just the changed ones.
        /// </summary>
        public async Task ModificarAsync() => await ServiceLocator.NotadeDebito.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codnotadedebito, int codempresa) =>
            await ServiceLocator.NotadeDebito.Eliminar(codnotadedebito, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Takes the key pair directly instead of using the instance's own properties.
        /// </summary>
        public async Task AnularnotadedebitoAsync(int codnotadedebito, int codempresa) =>
            await ServiceLocator.NotadeDebito.Anularnotadedebito(codnotadedebito, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteFacturaRelacionadoAsync(int codfactura, int codempresa) =>
            await ServiceLocator.NotadeDebito.ExisteFacturaRelacionado(codfactura, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegCobroRelacionadoAsync(int codcobro, int codempresa) =>
            await ServiceLocator.NotadeDebito.ExisteRegCobroRelacionado(codcobro, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The result is a double taken straight from the service, with no rounding on the client.
        /// </summary>
        public async Task<double> PendienteDevolverFacturaAsync(int renglonorigen, int nroorigen, int codempresa) =>
            await ServiceLocator.NotadeDebito.PendienteDevolverFactura(renglonorigen, nroorigen, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegNotaCreditoRelacionadaAsync(int codnotacredito, int codempresa) =>
            await ServiceLocator.NotadeDebito.ExisteRegNotaCreditoRelacionada(codnotacredito, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegnotadedebitoRelacionadaAsync(int codfactura, int codempresa) =>
            await ServiceLocator.NotadeDebito.ExisteRegnotadedebitoRelacionada(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Packs the three keys into the service's input DTO; the Cobro and Otros variants below do
        /// the same with their own key sets.
        /// </summary>
        public async Task ActualizarArqueoAsync(int codarqueo, int coddevolucion, int codempresa) =>
            await ServiceLocator.NotadeDebito.ActualizarArqueo(new NotadeDebitoActualizarArqueoInputDto { codarqueo = codarqueo, coddevolucion = coddevolucion, codempresa = codempresa }).ConfigureAwait(false);

        public async Task ActualizarCobroAsync(int codcobro, int coddevolucion, int codempresa) =>
            await ServiceLocator.NotadeDebito.ActualizarCobro(new NotadeDebitoActualizarCobroInputDto { codcobro = codcobro, coddevolucion = coddevolucion, codempresa = codempresa }).ConfigureAwait(false);

        public async Task ActualizarOtrosAsync(int codajustepositivo, int codmovimientocaja, int coddevolucion, int codempresa) =>
            await ServiceLocator.NotadeDebito.ActualizarOtros(new NotadeDebitoActualizarOtrosInputDto { codajustepositivo = codajustepositivo, codmovimientocaja = codmovimientocaja, coddevolucion = coddevolucion, codempresa = codempresa }).ConfigureAwait(false);

        public async Task<string> ObtenerTipoCorrelativoAsync(string tipodoc, int codempresa) =>
            await ServiceLocator.NotadeDebito.ObtenerTipoCorrelativo(tipodoc, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerTipoCajaCorrelativoAsync(string tipodoc, string codcaja, int codempresa) =>
            await ServiceLocator.NotadeDebito.ObtenerTipoCajaCorrelativo(tipodoc, codcaja, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerultimonumeroAsync(int codempresa) =>
            await ServiceLocator.NotadeDebito.Obtenerultimonumero(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Passes the caller's input DTO through untouched and awaits the service result. It makes
        /// the same call that AgregarStandaloneAtomicoAsync returns without awaiting.
        /// </summary>
        public async Task<NotadeDebitoAtomicoResultDto> AgregarStandaloneAtomicoLegacyAsync(
            NotadeDebitoAtomicoInputDto input)
            => await ServiceLocator.NotadeDebito.AgregarStandaloneAtomicoAsync(input).ConfigureAwait(false);

        /// <summary>
        /// The keys are assigned before the fetch so that, when Top1 finds nothing, the instance
        /// still carries the requested keys with every other property at its default. When a DTO is
        /// found, Fill overwrites both keys with the DTO's values.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codnotadedebito, int codempresa)
        {
            this.codnotadedebito = codnotadedebito;
            this.codempresa = codempresa;
            var dto = await ServiceLocator.NotadeDebito.Top1(codnotadedebito, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                Fill(dto);
            }
        }

        /// <summary>
        /// Async alternative to the two-argument constructor, since a constructor cannot await. It
        /// builds through the parameterless constructor, so the defaults are in place before
        /// loading.
        /// </summary>
        public static async Task<NotadeDebito> CreateAsync(int codnotadedebito, int codempresa)
        {
            var inst = new NotadeDebito();
            await inst.InitializeFromApiAsync1(codnotadedebito, codempresa).ConfigureAwait(false);
            return inst;
        }


        /// <summary>
        /// Record key. Together with codempresa it identifies the note in every keyed service call.
        /// </summary>
        public int codnotadedebito { get; set; }

        /// <summary>
        /// String properties start as empty strings rather than null, and Fill and ToDto keep them
        /// that way when the service sends null.
        /// </summary>
        public string codcliente { get; set; } = "";

        public string ruccliente { get; set; } = "";

        public string codvendedor { get; set; } = "";

        /// <summary>
        /// Dates default to the fixed value in the initializer, so a note that was never loaded
        /// does not hold DateTime.MinValue; Fill replaces the value with the DTO's date.
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 1, 1);

        public DateTime fecvenc { get; set; } = new DateTime(1901, 1, 1);

        public string factura { get; set; } = "";

        public int condpago { get; set; }

        public string nrocontrol { get; set; } = "";

        public string descripcion { get; set; } = "";

        /// <summary>
        /// Money and rate values are kept as double here but become decimal columns in BuildDt.
        /// </summary>
        public double porcdescuento { get; set; }

        public double descuento { get; set; }

        public double subtotal { get; set; }

        public double impuesto { get; set; }

        public double otro { get; set; }

        public double total { get; set; }

        public double saldo { get; set; }

        public string impuestostring { get; set; } = "";

        public string ordencompra { get; set; } = "";

        /// <summary>
        /// Company key sent with nearly every service call. Fill takes it from the loaded DTO.
        /// </summary>
        public int codempresa { get; set; }

        public string status { get; set; } = "";

        public double exento { get; set; }

        public double tarifaiva { get; set; }

        public string numeroplanillaexp { get; set; } = "";

        public int codnotacredito { get; set; }

        public int codcobro { get; set; }

        public string nroautorizacion { get; set; } = "";

        public string codcorrelativo { get; set; } = "";

        /// <summary>
        /// Sets every string property to empty, as the initializers also do, so no string property
        /// starts out null.
        /// </summary>
        public NotadeDebito()
        {
            codcliente = "";
            ruccliente = "";
            codvendedor = "";
            factura = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            ordencompra = "";
            status = "";
            numeroplanillaexp = "";
            nroautorizacion = "";
            codcorrelativo = "";
        }

        /// <summary>
        /// Synchronous load: it blocks the calling thread until Top1 completes. GetResult rethrows
        /// the service's exception as it is, not wrapped in an AggregateException. If no record
        /// comes back, only the two keys differ from the defaults.
        /// </summary>
        public NotadeDebito(int codnotadedebito, int codempresa) : this()
        {
            this.codnotadedebito = codnotadedebito;
            this.codempresa = codempresa;
            var dto = ServiceLocator.NotadeDebito.Top1(codnotadedebito, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                Fill(dto);
            }
        }

        /// <summary>
        /// Copies every DTO field onto the instance and turns null strings into empty ones; numbers
        /// and dates are copied as they are. It is the inverse of ToDto, except that both methods
        /// leave out fields the class does not have.
        /// </summary>
        private void Fill(NotadeDebitoDto dto)
        {
            codnotadedebito = dto.codnotadedebito;
            codcliente = dto.codcliente ?? "";
            ruccliente = dto.ruccliente ?? "";
            codvendedor = dto.codvendedor ?? "";
            fecemis = dto.fecemis;
            fecvenc = dto.fecvenc;
            factura = dto.factura ?? "";
            condpago = dto.condpago;
            nrocontrol = dto.nrocontrol ?? "";
            descripcion = dto.descripcion ?? "";
            porcdescuento = dto.porcdescuento;
            descuento = dto.descuento;
            subtotal = dto.subtotal;
            impuesto = dto.impuesto;
            otro = dto.otro;
            total = dto.total;
            saldo = dto.saldo;
            impuestostring = dto.impuestostring ?? "";
            ordencompra = dto.ordencompra ?? "";
            codempresa = dto.codempresa;
            status = dto.status ?? "";
            exento = dto.exento;
            tarifaiva = dto.tarifaiva;
            numeroplanillaexp = dto.numeroplanillaexp ?? "";
            codnotacredito = dto.codnotacredito;
            codcobro = dto.codcobro;
            nroautorizacion = dto.nroautorizacion ?? "";
            codcorrelativo = dto.codcorrelativo ?? "";
        }

        /// <summary>
        /// From here on, the synchronous methods mirror the async ones above, blocking with
        /// GetAwaiter().GetResult() instead of awaiting.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.NotadeDebito.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
        {
            var list = ServiceLocator.NotadeDebito.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = BuildDt();
            foreach (var d in list) AppendRow(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            var list = ServiceLocator.NotadeDebito.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codnotadedebito", typeof(int));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombrecliente", typeof(string));
            dt.Columns.AddDedup("codnotacredito", typeof(int));
            dt.Columns.AddDedup("codcobro", typeof(int));
            dt.Columns.AddDedup("nroautorizacion", typeof(string));
            foreach (var d in list)
                dt.Rows.Add(
                    d.codnotadedebito,
                    (object)d.fecemis ?? DBNull.Value,
                    d.descripcion ?? "",
                    d.codcliente ?? "",
                    (decimal)d.total,
                    d.nombrecliente ?? "",
                    d.codnotacredito,
                    d.codcobro,
                    d.nroautorizacion ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The page size and requested page are passed to the service, and the page count it
        /// returns is copied to the out parameter. The rows use the full BuildDt schema.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var pag = ServiceLocator.NotadeDebito.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = pag.TotalPaginas;
            var dt = BuildDt();
            foreach (var d in pag.Filas) AppendRow(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int codnotadedebito, int codempresa)
            => ServiceLocator.NotadeDebito.ExisteReg(codnotadedebito, codempresa).GetAwaiter().GetResult();

        public void Agregar()
            => ServiceLocator.NotadeDebito.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.NotadeDebito.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Asks the service where a record falls for a given page size and returns the page and row
        /// number through out parameters.
        /// </summary>
        public void ObtenerPosicion(int codnotadedebito, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var p = ServiceLocator.NotadeDebito.ObtenerPosicion(codnotadedebito, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = p.Pagina;
            fila = p.Fila;
        }

        public void Modificar()
            => ServiceLocator.NotadeDebito.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codnotadedebito, int codempresa)
            => ServiceLocator.NotadeDebito.Eliminar(codnotadedebito, codempresa).GetAwaiter().GetResult();

        public void Anularnotadedebito(int codnotadedebito, int codempresa)
            => ServiceLocator.NotadeDebito.Anularnotadedebito(codnotadedebito, codempresa).GetAwaiter().GetResult();

        public bool ExisteFacturaRelacionado(int codfactura, int codempresa)
            => ServiceLocator.NotadeDebito.ExisteFacturaRelacionado(codfactura, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegCobroRelacionado(int codcobro, int codempresa)
            => ServiceLocator.NotadeDebito.ExisteRegCobroRelacionado(codcobro, codempresa).GetAwaiter().GetResult();

        public double PendienteDevolverFactura(int renglonorigen, int nroorigen, int codempresa)
            => ServiceLocator.NotadeDebito.PendienteDevolverFactura(renglonorigen, nroorigen, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa)
            => ServiceLocator.NotadeDebito.ExisteRegNotaCreditoRelacionada(codnotacredito, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegnotadedebitoRelacionada(int codfactura, int codempresa)
            => ServiceLocator.NotadeDebito.ExisteRegnotadedebitoRelacionada(codfactura, codempresa).GetAwaiter().GetResult();

        public void ActualizarArqueo(int codarqueo, int coddevolucion, int codempresa)
            => ServiceLocator.NotadeDebito.ActualizarArqueo(new NotadeDebitoActualizarArqueoInputDto { codarqueo = codarqueo, coddevolucion = coddevolucion, codempresa = codempresa }).GetAwaiter().GetResult();

        public void ActualizarCobro(int codcobro, int coddevolucion, int codempresa)
            => ServiceLocator.NotadeDebito.ActualizarCobro(new NotadeDebitoActualizarCobroInputDto { codcobro = codcobro, coddevolucion = coddevolucion, codempresa = codempresa }).GetAwaiter().GetResult();

        public void ActualizarOtros(int codajustepositivo, int codmovimientocaja, int coddevolucion, int codempresa)
            => ServiceLocator.NotadeDebito.ActualizarOtros(new NotadeDebitoActualizarOtrosInputDto { codajustepositivo = codajustepositivo, codmovimientocaja = codmovimientocaja, coddevolucion = coddevolucion, codempresa = codempresa }).GetAwaiter().GetResult();

        public string ObtenerTipoCorrelativo(string tipodoc, int codempresa)
            => ServiceLocator.NotadeDebito.ObtenerTipoCorrelativo(tipodoc, codempresa).GetAwaiter().GetResult();

        public string ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
            => ServiceLocator.NotadeDebito.ObtenerTipoCajaCorrelativo(tipodoc, codcaja, codempresa).GetAwaiter().GetResult();

        public string Obtenerultimonumero(int codempresa)
            => ServiceLocator.NotadeDebito.Obtenerultimonumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of the atomic insert; it returns the service's result DTO.
        /// </summary>
        public NotadeDebitoAtomicoResultDto AgregarStandaloneAtomico(NotadeDebitoAtomicoInputDto input)
            => ServiceLocator.NotadeDebito.AgregarStandaloneAtomicoAsync(input).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service task directly without awaiting, so the caller observes its
        /// completion and exceptions.
        /// </summary>
        public Task<NotadeDebitoAtomicoResultDto> AgregarStandaloneAtomicoAsync(
            NotadeDebitoAtomicoInputDto input)
            => ServiceLocator.NotadeDebito.AgregarStandaloneAtomicoAsync(input);

        /// <summary>
        /// Builds the 28-column table shared by ObtenerTodos and both ObtenerTodosPaginado forms.
        /// AppendRow fills it by position, so adding, removing or reordering a column here requires
        /// the same change there. Note that codempresa sits before ordencompra here, unlike the
        /// property order.
        /// </summary>
        private static DataTable BuildDt()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codnotadedebito", typeof(int));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("ruccliente", typeof(string));
            dt.Columns.AddDedup("codvendedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("fecvenc", typeof(DateTime));
            dt.Columns.AddDedup("factura", typeof(string));
            dt.Columns.AddDedup("condpago", typeof(int));
            dt.Columns.AddDedup("nrocontrol", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("subtotal", typeof(decimal));
            dt.Columns.AddDedup("impuesto", typeof(decimal));
            dt.Columns.AddDedup("otro", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("impuestostring", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("ordencompra", typeof(string));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("exento", typeof(decimal));
            dt.Columns.AddDedup("tarifaiva", typeof(decimal));
            dt.Columns.AddDedup("numeroplanillaexp", typeof(string));
            dt.Columns.AddDedup("codnotacredito", typeof(int));
            dt.Columns.AddDedup("codcobro", typeof(int));
            dt.Columns.AddDedup("nroautorizacion", typeof(string));
            dt.Columns.AddDedup("codcorrelativo", typeof(string));
            return dt;
        }

        /// <summary>
        /// Writes one DTO as a row in BuildDt column order. The double values are cast to decimal,
        /// and that explicit conversion throws OverflowException for NaN, infinity or magnitudes
        /// beyond the decimal range. For example, a total of 118.5 is stored as 118.5m.
        /// </summary>
        private static void AppendRow(DataTable dt, NotadeDebitoDto d)
        {
            dt.Rows.Add(
                d.codnotadedebito,
                d.codcliente ?? "",
                d.ruccliente ?? "",
                d.codvendedor ?? "",
                d.fecemis,
                d.fecvenc,
                d.factura ?? "",
                d.condpago,
                d.nrocontrol ?? "",
                d.descripcion ?? "",
                (decimal)d.porcdescuento,
                (decimal)d.descuento,
                (decimal)d.subtotal,
                (decimal)d.impuesto,
                (decimal)d.otro,
                (decimal)d.total,
                (decimal)d.saldo,
                d.impuestostring ?? "",
                d.codempresa,
                d.ordencompra ?? "",
                d.status ?? "",
                (decimal)d.exento,
                (decimal)d.tarifaiva,
                d.numeroplanillaexp ?? "",
                d.codnotacredito,
                d.codcobro,
                d.nroautorizacion ?? "",
                d.codcorrelativo ?? "");
        }

        /// <summary>
        /// Null strings go out as empty strings, because the properties have public setters and a
        /// caller may have assigned null; numbers and dates go out as they are.
        /// </summary>
        private NotadeDebitoDto ToDto() => new NotadeDebitoDto
        {
            codnotadedebito = codnotadedebito,
            codcliente = codcliente ?? "",
            ruccliente = ruccliente ?? "",
            codvendedor = codvendedor ?? "",
            fecemis = fecemis,
            fecvenc = fecvenc,
            factura = factura ?? "",
            condpago = condpago,
            nrocontrol = nrocontrol ?? "",
            descripcion = descripcion ?? "",
            porcdescuento = porcdescuento,
            descuento = descuento,
            subtotal = subtotal,
            impuesto = impuesto,
            otro = otro,
            total = total,
            saldo = saldo,
            impuestostring = impuestostring ?? "",
            ordencompra = ordencompra ?? "",
            codempresa = codempresa,
            status = status ?? "",
            exento = exento,
            tarifaiva = tarifaiva,
            numeroplanillaexp = numeroplanillaexp ?? "",
            codnotacredito = codnotacredito,
            codcobro = codcobro,
            nroautorizacion = nroautorizacion ?? "",
            codcorrelativo = codcorrelativo ?? ""
        };

        /// <summary>
        /// Search-driven paging overload: null SQL fragments are sent as empty strings, and the
        /// table shape comes from the response instead of BuildDt.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var input = new NotadeDebitoPaginadoBusquedaInputDto
            {
                strsql = strsql ?? "",
                strsql2 = strsql2 ?? "",
                codempresa = codempresa,
                paginasolicitada = paginasolicitada,
                registrospagina = registrospagina
            };
            var t = ServiceLocator.NotadeDebito.ObtenerTodosPaginadoBusqueda(input).GetAwaiter().GetResult();
            // A null response yields zero pages and, through PaginadoTablaToDt, an empty table
            // with no columns.
            totalpaginas = t?.TotalPaginas ?? 0;
            return PaginadoTablaToDt(t);
        }

        /// <summary>
        /// Builds the columns from the names in the response, each typed object because the value
        /// types are only known per cell.
        /// </summary>
        private static DataTable PaginadoTablaToDt(NotadeDebitoPaginadoTablaDto t)
        {
            var dt = new DataTable();
            if (t == null)
            {
                return dt;
            }

            foreach (string col in t.Columnas)
            {
                dt.Columns.AddDedup(col, typeof(object));
            }

            foreach (var row in t.Filas)
            {
                // Each row array is sized to the column count. With three columns, a two-value row
                // leaves its third cell null, and a four-value row has its fourth value dropped.
                var arr = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < row.Count; i++)
                {
                    arr[i] = PaginadoUnwrap(row[i]);
                }

                dt.Rows.Add(arr);
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns one cell into a value a DataRow can hold. Null becomes DBNull, values that are not
        /// JSON elements pass through unchanged, and JSON elements, which System.Text.Json produces
        /// for values read into object, are converted by kind.
        /// </summary>
        private static object PaginadoUnwrap(object v)
        {
            if (v == null)
            {
                return DBNull.Value;
            }

            if (v is System.Text.Json.JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers that fit Int64 come back as long and everything else as double:
                        // 42 gives 42L, while 12.5 or 1e20 give a double.
                        return el.TryGetInt64(out var l) ? (object)l : el.GetDouble();
                    case System.Text.Json.JsonValueKind.String:
                        // Any string that TryGetDateTime accepts becomes a DateTime, so a text
                        // column holding date-formatted strings yields DateTime values in those
                        // cells and strings in the others.
                        if (el.TryGetDateTime(out var dt))
                        {
                            return dt;
                        }

                        return el.GetString() ?? "";
                    default:
                        // Objects and arrays are not unpacked; the cell receives their raw JSON
                        // text.
                        return el.GetRawText() ?? "";
                }
            }

            return v;
        }
    }
}
