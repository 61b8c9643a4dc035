/*
 * Client entity for cards keyed by card code and company number, pairing each call on
 * ServiceLocator.Tarjetas with an async form and a blocking form. Reads turn DTO lists into
 * DataTables through private builders: a detailed nine-column table, a bank list, and conciliation
 * rows with an optional retention column. A single record is loaded by CreateAsync or by the
 * two-argument constructor, both through CopyFrom. Agregar and Modificar send the current
 * properties through ToDto, so the properties must be set before either is called.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Tarjetas
    {

        /// <summary>
        /// Fills the shared nine-column layout. A null list gives an empty table that still has its
        /// columns, and the rows stay in the Added state because AcceptChanges is not called.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.Tarjetas.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = NewTablaDetallada();
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codtarjeta ?? "", d.nombre ?? "", d.descripciontarjeta ?? "",
                                d.porccomision, d.porcretir, d.porcretiva,
                                d.codbanco ?? "", d.codcuenta ?? "", d.ruc ?? "");
            return dt;
        }

        public async Task<DataTable> CboTarjetasAsync(int codempresa)
        {
            var lista = await ServiceLocator.Tarjetas.CboTarjetas(codempresa).ConfigureAwait(false);
            // Two string columns named Tarjeta and Nombre, matching the combo DTO fields.
            var dt = new DataTable();
            dt.Columns.AddDedup("Tarjeta", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.Tarjeta ?? "", d.Nombre ?? "");
            return dt;
        }

        public async Task<DataTable> ObtenerTodosTarjLegacyAsync(int codempresa)
            => TodosTarjToDataTable(await ServiceLocator.Tarjetas.ObtenerTodosTarj(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosDepositoAsync(int codempresa)
        {
            // Same first eight columns as the detailed table but without ruc. The values passed
            // below must stay in that eight-column order.
            var lista = await ServiceLocator.Tarjetas.ObtenerTodosDeposito(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codtarjeta", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripciontarjeta", typeof(string));
            dt.Columns.AddDedup("porccomision", typeof(double));
            dt.Columns.AddDedup("porcretir", typeof(double));
            dt.Columns.AddDedup("porcretiva", typeof(double));
            dt.Columns.AddDedup("codbanco", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codtarjeta ?? "", d.nombre ?? "", d.descripciontarjeta ?? "",
                                d.porccomision, d.porcretir, d.porcretiva,
                                d.codbanco ?? "", d.codcuenta ?? "");
            return dt;
        }

        public async Task<bool> ExisteRegAsync(string codtarjeta, int codempresa)
            => await ServiceLocator.Tarjetas.ExisteReg(codtarjeta, codempresa).ConfigureAwait(false);

        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            // Company and search term travel together in one TarjetasBuscarInputDto, and the term
            // is passed exactly as given.
            var lista = await ServiceLocator.Tarjetas.Buscar(new TarjetasBuscarInputDto
            { codempresa = codempresa, termino = termino }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codtarjeta", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripciontarjeta", typeof(string));
            foreach (var d in lista)
                dt.Rows.Add(d.codtarjeta ?? "", d.nombre ?? "", d.descripciontarjeta ?? "");
            // Accepting changes leaves these rows Unchanged, whereas rows from the other list
            // readers here remain Added.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<bool> ExistenMovimientosAsync(string codcuenta, int codempresa)
            => await ServiceLocator.Tarjetas.ExistenMovimientos(codcuenta, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerUltnumAsync(int codempresa)
            => await ServiceLocator.Tarjetas.ObtenerUltnum(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot of the current properties built by ToDto, so codempresa and codtarjeta
        /// must be set first; nothing is read back into the object.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Tarjetas.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Tarjetas.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Deletion is keyed by the arguments, not by this instance's properties.
        /// </summary>
        public async Task EliminarAsync(string codtarjeta, int codempresa)
            => await ServiceLocator.Tarjetas.Eliminar(codtarjeta, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The bank-filtered and all-banks conciliation reads omit the retencion column; only the
        /// deposited variant includes it.
        /// </summary>
        public async Task<DataTable> ObtenerConciliacionAsync(int codempresa, string codbanco)
            => ConciliacionToDataTable(await ServiceLocator.Tarjetas.ObtenerConciliacion(codempresa, codbanco).ConfigureAwait(false), false);

        public async Task<DataTable> ObtenerConciliacionTodasAsync(int codempresa)
            => ConciliacionToDataTable(await ServiceLocator.Tarjetas.ObtenerConciliacionTodas(codempresa).ConfigureAwait(false), false);

        public async Task<DataTable> ObtenerConciliacionDepositadoAsync(int codempresa, int nrodeposito)
            => ConciliacionToDataTable(await ServiceLocator.Tarjetas.ObtenerConciliacionDepositado(codempresa, nrodeposito).ConfigureAwait(false), true);

        /// <summary>
        /// A blank code or a company number of zero or less skips the request. So does a record not
        /// found, in the sense that the properties keep their defaults of empty strings and zeros.
        /// Example: CreateAsync("X1", 0) makes no call and returns codempresa 0.
        /// </summary>
        private async Task InitializeFromApiAsync(string codtarjeta, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codtarjeta) || codempresa <= 0) return;
            var d = await ServiceLocator.Tarjetas.Top1(codtarjeta, codempresa).ConfigureAwait(false);
            if (d != null) CopyFrom(d);
        }

        /// <summary>
        /// Async factory, needed because a constructor cannot await the load.
        /// </summary>
        public static async Task<Entidades.Client.Tarjetas> CreateAsync(string codtarjeta, int codempresa)
        {
            var instance = new Entidades.Client.Tarjetas();
            await instance.InitializeFromApiAsync(codtarjeta, codempresa).ConfigureAwait(false);
            return instance;
        }

        // ── Propiedades públicas ──────────────────────────────────────────
        public string codtarjeta { get; set; } = "";
        public string nombre { get; set; } = "";
        /// <summary>
        /// Stays 0 until CopyFrom runs, and then takes the value from the returned record rather
        /// than from the argument given to the loader.
        /// </summary>
        public int codempresa { get; set; }
        public double porccomision { get; set; }
        public double porcretir { get; set; }
        public double porcretiva { get; set; }
        public string codbanco { get; set; } = "";
        public string codcuenta { get; set; } = "";
        public string ruc { get; set; } = "";

        // ── Constructores ─────────────────────────────────────────────────
        public Tarjetas() { }

        /// <summary>
        /// Blocking twin of CreateAsync with the same guard and copy rules. It waits on Top1
        /// through GetAwaiter().GetResult(), holding the calling thread and rethrowing failures
        /// unwrapped.
        /// </summary>
        public Tarjetas(string codtarjeta, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codtarjeta) || codempresa <= 0) return;
            var r = ServiceLocator.Tarjetas.Top1(codtarjeta, codempresa).GetAwaiter().GetResult();
            if (r != null) CopyFrom(r);
        }

        // ── Métodos síncronos ─────────────────────────────────────────────
        public DataTable ObtenerTodos(int codempresa)
        {
            // Blocking version of ObtenerTodosAsync with an identical row layout.
            var lista = ServiceLocator.Tarjetas.ObtenerTodos(codempresa)
                            .GetAwaiter().GetResult();
            var dt = NewTablaDetallada();
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codtarjeta ?? "", d.nombre ?? "", d.descripciontarjeta ?? "",
                                d.porccomision, d.porcretir, d.porcretiva,
                                d.codbanco ?? "", d.codcuenta ?? "", d.ruc ?? "");
            return dt;
        }

        public DataTable CboTarjetas(int codempresa)
        {
            var lista = ServiceLocator.Tarjetas.CboTarjetas(codempresa)
                            .GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Tarjeta", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.Tarjeta ?? "", d.Nombre ?? "");
            return dt;
        }

        /// <summary>
        /// Feeds the blocking read into the shared bank-list builder.
        /// </summary>
        public DataTable ObtenerTodosTarj(int codempresa)
            => TodosTarjToDataTable(ServiceLocator.Tarjetas.ObtenerTodosTarj(codempresa)
                                        .GetAwaiter().GetResult());

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosTarjAsync(int codempresa)
            => TodosTarjToDataTable(await ServiceLocator.Tarjetas.ObtenerTodosTarj(codempresa).ConfigureAwait(false));

        /// <summary>
        /// Builds string columns codbanco, nombre and tipo. A null list gives an empty table that
        /// still has its columns, and null fields become empty text.
        /// </summary>
        private static DataTable TodosTarjToDataTable(List<TarjetasBancoTarjDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codbanco", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codbanco ?? "", d.nombre ?? "", d.tipo ?? "");
            return dt;
        }

        /// <summary>
        /// Must stay in step with ObtenerTodosDepositoAsync: eight columns, with no ruc.
        /// </summary>
        public DataTable ObtenerTodosDeposito(int codempresa)
        {
            var lista = ServiceLocator.Tarjetas.ObtenerTodosDeposito(codempresa)
                            .GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codtarjeta", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripciontarjeta", typeof(string));
            dt.Columns.AddDedup("porccomision", typeof(double));
            dt.Columns.AddDedup("porcretir", typeof(double));
            dt.Columns.AddDedup("porcretiva", typeof(double));
            dt.Columns.AddDedup("codbanco", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codtarjeta ?? "", d.nombre ?? "", d.descripciontarjeta ?? "",
                                d.porccomision, d.porcretir, d.porcretiva,
                                d.codbanco ?? "", d.codcuenta ?? "");
            return dt;
        }

        public bool ExisteReg(string codtarjeta, int codempresa)
            => ServiceLocator.Tarjetas.ExisteReg(codtarjeta, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of BuscarAsync, with the rows accepted in the same way.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var lista = ServiceLocator.Tarjetas.Buscar(new TarjetasBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codtarjeta", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripciontarjeta", typeof(string));
            foreach (var d in lista)
                dt.Rows.Add(d.codtarjeta ?? "", d.nombre ?? "", d.descripciontarjeta ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public bool ExistenMovimientos(string codcuenta, int codempresa)
            => ServiceLocator.Tarjetas.ExistenMovimientos(codcuenta, codempresa)
                .GetAwaiter().GetResult();

        public int ObtenerUltnum(int codempresa)
            => ServiceLocator.Tarjetas.ObtenerUltnum(codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// The blocking insert and update use the same ToDto snapshot as their async versions.
        /// </summary>
        public void Agregar()
            => ServiceLocator.Tarjetas.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.Tarjetas.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(string codtarjeta, int codempresa)
            => ServiceLocator.Tarjetas.Eliminar(codtarjeta, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Maps the nine properties into the DTO sent on insert and update. descripciontarjeta
        /// appears in the read tables but has no property here, so it is not sent.
        /// </summary>
        private TarjetasDto ToDto() => new TarjetasDto
        {
            codtarjeta = codtarjeta,
            nombre = nombre,
            codempresa = codempresa,
            porccomision = porccomision,
            porcretir = porcretir,
            porcretiva = porcretiva,
            codbanco = codbanco,
            codcuenta = codcuenta,
            ruc = ruc
        };

        /// <summary>
        /// The flag is named here; the async forms pass the same flags positionally, false for
        /// these two reads and true for the deposited read.
        /// </summary>
        public DataTable ObtenerConciliacion(int codempresa, string codbanco)
            => ConciliacionToDataTable(
                ServiceLocator.Tarjetas.ObtenerConciliacion(codempresa, codbanco)
                    .GetAwaiter().GetResult(), incluyeRetencion: false);

        public DataTable ObtenerConciliacionTodas(int codempresa)
            => ConciliacionToDataTable(
                ServiceLocator.Tarjetas.ObtenerConciliacionTodas(codempresa)
                    .GetAwaiter().GetResult(), incluyeRetencion: false);

        public DataTable ObtenerConciliacionDepositado(int codempresa, int nrodeposito)
            => ConciliacionToDataTable(
                ServiceLocator.Tarjetas.ObtenerConciliacionDepositado(codempresa, nrodeposito)
                    .GetAwaiter().GetResult(), incluyeRetencion: true);

        /// <summary>
        /// Builds 14 columns, or 15 when incluyeRetencion adds retencion at the end. Unlike the
        /// positional builders, cells are set by column name, so the column order can change
        /// without touching the row code. fechainc stays text, while monto and the percentages are
        /// doubles.
        /// </summary>
        private static DataTable ConciliacionToDataTable(List<TarjetasConciliacionDto> lista, bool incluyeRetencion)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("factura", typeof(string));
            dt.Columns.AddDedup("tarjeta", typeof(string));
            dt.Columns.AddDedup("nrodocumento", typeof(string));
            dt.Columns.AddDedup("nrotarjeta", typeof(string));
            dt.Columns.AddDedup("lote", typeof(string));
            dt.Columns.AddDedup("fechainc", typeof(string));
            dt.Columns.AddDedup("monto", typeof(double));
            dt.Columns.AddDedup("porccomision", typeof(double));
            dt.Columns.AddDedup("porcretir", typeof(double));
            dt.Columns.AddDedup("porcretiva", typeof(double));
            dt.Columns.AddDedup("registro", typeof(string));
            dt.Columns.AddDedup("codcobro", typeof(string));
            dt.Columns.AddDedup("codfactura", typeof(string));
            dt.Columns.AddDedup("RUC", typeof(string));
            // The column exists only for the deposited view. The row assignment below checks the
            // same flag, because writing to a missing column by name throws.
            if (incluyeRetencion)
                dt.Columns.AddDedup("retencion", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                {
                    var row = dt.NewRow();
                    row["factura"] = d.factura ?? "";
                    row["tarjeta"] = d.tarjeta ?? "";
                    row["nrodocumento"] = d.nrodocumento ?? "";
                    row["nrotarjeta"] = d.nrotarjeta ?? "";
                    row["lote"] = d.lote ?? "";
                    row["fechainc"] = d.fechainc ?? "";
                    // Numeric fields are copied unchanged, with no substitution.
                    row["monto"] = d.monto;
                    row["porccomision"] = d.porccomision;
                    row["porcretir"] = d.porcretir;
                    row["porcretiva"] = d.porcretiva;
                    row["registro"] = d.registro ?? "";
                    row["codcobro"] = d.codcobro ?? "";
                    row["codfactura"] = d.codfactura ?? "";
                    row["RUC"] = d.RUC ?? "";
                    if (incluyeRetencion) row["retencion"] = d.Retencion ?? "";
                    dt.Rows.Add(row);
                }
            return dt;
        }

        /// <summary>
        /// The column order here fixes the order of the positional Rows.Add calls in both
        /// ObtenerTodos variants.
        /// </summary>
        private static DataTable NewTablaDetallada()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codtarjeta", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripciontarjeta", typeof(string));
            dt.Columns.AddDedup("porccomision", typeof(double));
            dt.Columns.AddDedup("porcretir", typeof(double));
            dt.Columns.AddDedup("porcretiva", typeof(double));
            dt.Columns.AddDedup("codbanco", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            return dt;
        }

        /// <summary>
        /// Copies every loaded field and replaces null strings with empty text, so the non-null
        /// defaults still hold after loading; codempresa takes the server's value.
        /// </summary>
        private void CopyFrom(TarjetasDto d)
        {
            codtarjeta = d.codtarjeta ?? "";
            nombre = d.nombre ?? "";
            codempresa = d.codempresa;
            porccomision = d.porccomision;
            porcretir = d.porcretir;
            porcretiva = d.porcretiva;
            codbanco = d.codbanco ?? "";
            codcuenta = d.codcuenta ?? "";
            ruc = d.ruc ?? "";
        }
    }
}
