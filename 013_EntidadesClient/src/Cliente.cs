/*
 * Wraps a remote client-record service, reached through ServiceLocator.Cliente, in a mutable
 * Cliente object plus lookup, save, delete and listing calls that turn the service's DTOs into
 * DataTable and DataSet shapes. Loading goes through a constructor or CreateAsync: each calls one
 * of three service lookups and copies the returned ClienteDto into the properties with CopyFrom.
 * Saving goes the other way: BuildGuardarDto packs the current properties into a ClienteGuardarDto
 * at the moment of the call. Most operations come in pairs, a blocking one that waits with
 * GetAwaiter().GetResult() and an async one that awaits with ConfigureAwait(false). Table-building
 * helpers at the end fix the column layouts that callers read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// An instance is both a data holder and an entry point for service calls. The save methods
    /// read its properties, while most other methods take their keys as arguments and ignore the
    /// instance state entirely.
    /// </summary>
    public class Cliente
    {
        /// <summary>
        /// The bool, int and double properties start at false or zero. They change only through
        /// CopyFrom or by direct assignment, so a failed or skipped lookup leaves them at those
        /// defaults.
        /// </summary>
        public bool contribuyente { get; set; }
        public bool contribuyenteespecial { get; set; }
        public double porcretencion { get; set; }
        /// <summary>
        /// Stays 0 after a skipped or empty lookup, because the constructors and factories never
        /// assign their codempresa argument here. Only CopyFrom or the caller sets it, and
        /// BuildGuardarDto sends whatever value it holds.
        /// </summary>
        public int codempresa { get; set; }
        public int credito { get; set; }
        public double monto { get; set; }
        public int bloqueo { get; set; }
        /// <summary>
        /// Filled by CopyFrom but not included in BuildGuardarDto, so changing it on the instance
        /// has no effect on any save call in this class.
        /// </summary>
        public bool eliminadoLogico { get; set; }
        /// <summary>
        /// Like eliminadoLogico, saldo is loaded by CopyFrom and never sent back by
        /// BuildGuardarDto.
        /// </summary>
        public double saldo { get; set; }
        public int designacionespecial { get; set; }

        /// <summary>
        /// The string properties start as empty strings, and CopyFrom maps every null it receives
        /// to "". After construction or any load they are therefore non-null unless a caller
        /// assigns null directly.
        /// </summary>
        public string codcliente { get; set; } = "";
        public string nombre { get; set; } = "";
        /// <summary>
        /// razon is copied in by CopyFrom but is not part of BuildGuardarDto, so it is read-only as
        /// far as the save calls here are concerned.
        /// </summary>
        public string razon { get; set; } = "";
        public string direccion { get; set; } = "";
        public string direccion2 { get; set; } = "";
        public string tlf { get; set; } = "";
        public string ruc { get; set; } = "";
        public string aux { get; set; } = "";
        public string tipopersona { get; set; } = "";
        public string correoelectronico { get; set; } = "";
        public string detalles { get; set; } = "";
        public string codciudad { get; set; } = "";
        public string codtabuladorislr { get; set; } = "";
        public string codlista { get; set; } = "";
        public string codtabuladorimun { get; set; } = "";
        public string tpidcliente { get; set; } = "";
        public string tipocliente { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public string cat1 { get; set; } = "";
        public string cat2 { get; set; } = "";

        /// <summary>
        /// Async factory for the lookup by client code. A constructor cannot await, so this path
        /// loads without blocking a thread. It returns a usable instance even when the guard skips
        /// the call or the service finds nothing; in that case every property keeps its default.
        /// </summary>
        public static async Task<Cliente> CreateAsync(string codcliente, int codempresa)
        {
            var c = new Cliente();
            // Without ConfigureAwait(false), the continuation that returns c would try to resume
            // on the caller's synchronization context. Here it may resume on any thread.
            await c.InitializeFromApiAsync(codcliente, codempresa).ConfigureAwait(false);
            return c;
        }

        /// <summary>
        /// The two leading strings are never read; they exist only so this overload differs from
        /// the others and routes to Top1ConSaldo. For example, CreateAsync("", "", code, 1) loads
        /// through Top1ConSaldo, while CreateAsync(code, 1) uses Top1.
        /// </summary>
        public static async Task<Cliente> CreateAsync(string vacio1, string vacio2, string codcliente, int codempresa)
        {
            var c = new Cliente();
            await c.InitializeFromApiAsync(vacio1, vacio2, codcliente, codempresa).ConfigureAwait(false);
            return c;
        }

        /// <summary>
        /// The first string is ignored and the second is treated as the ruc. With three arguments
        /// (string, string, int), the call resolves here rather than to the four-argument overload.
        /// For example, CreateAsync(null, r, 1) performs a PorRuc lookup for r in company 1.
        /// </summary>
        public static async Task<Cliente> CreateAsync(string NoAsignarNada, string ruc, int codempresa)
        {
            var c = new Cliente();
            await c.InitializeFromApiAsync(NoAsignarNada, ruc, codempresa).ConfigureAwait(false);
            return c;
        }

        /// <summary>
        /// Shared by CreateAsync(codcliente, codempresa). A blank code or a company of zero or less
        /// returns at once without contacting the service. A null DTO from the service also leaves
        /// the object untouched.
        /// </summary>
        private async Task InitializeFromApiAsync(string codcliente, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcliente) || codempresa <= 0)
                return;
            var dto = await ServiceLocator.Cliente.Top1(codcliente, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// The discarded parameters only select this overload. The guard is the same as the plain
        /// lookup, but the service call is Top1ConSaldo.
        /// </summary>
        private async Task InitializeFromApiAsync(string _, string __, string codcliente, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcliente) || codempresa <= 0)
                return;
            var dto = await ServiceLocator.Cliente.Top1ConSaldo(codcliente, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Here the guard checks ruc instead of a client code, so a blank ruc or a non-positive
        /// company skips the PorRuc call.
        /// </summary>
        private async Task InitializeFromApiAsync(string _, string ruc, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(ruc) || codempresa <= 0)
                return;
            var dto = await ServiceLocator.Cliente.PorRuc(ruc, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Leaves every property at its initializer default. The async factories and
        /// DesdePreparacion use it before filling the object, and callers can use it to build a
        /// record for Agregar or GuardarAtomico.
        /// </summary>
        public Cliente()
        {
        }

        /// <summary>
        /// The blocking counterpart of CreateAsync(codcliente, codempresa). The calling thread
        /// waits for Top1 to finish. GetAwaiter().GetResult() rethrows the service's own exception
        /// rather than an AggregateException, so a failed lookup surfaces as that exception from
        /// the constructor.
        /// </summary>
        public Cliente(string codcliente, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcliente) || codempresa <= 0)
                return;
            var dto = ServiceLocator.Cliente.Top1(codcliente, codempresa).GetAwaiter().GetResult();
            if (dto != null)
                CopyFrom(dto);
        }

        /// <summary>
        /// vacio1 and vacio2 are never read; they only distinguish this overload, which loads
        /// through Top1ConSaldo with the same blank-code and company guard.
        /// </summary>
        public Cliente(string vacio1, string vacio2, string codcliente, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcliente) || codempresa <= 0)
                return;
            var dto = ServiceLocator.Cliente.Top1ConSaldo(codcliente, codempresa).GetAwaiter().GetResult();
            if (dto != null)
                CopyFrom(dto);
        }

        /// <summary>
        /// NoAsignarNada is never read. The lookup is by ruc through PorRuc, and a blank ruc or a
        /// non-positive company leaves all properties at their defaults.
        /// </summary>
        public Cliente(string NoAsignarNada, string ruc, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(ruc) || codempresa <= 0)
                return;
            var dto = ServiceLocator.Cliente.PorRuc(ruc, codempresa).GetAwaiter().GetResult();
            if (dto != null)
                CopyFrom(dto);
        }

        /// <summary>
        /// Returns the lookup as a table of zero or one row, with columns taken from ClienteDto by
        /// ToDataTable. Because the schema is present even when the table is empty, callers can
        /// test Rows.Count instead of checking for null.
        /// </summary>
        public DataTable Top1(string codcliente, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcliente) || codempresa <= 0)
                return ToDataTable(new List<ClienteDto>());
            var dto = ServiceLocator.Cliente.Top1(codcliente, codempresa).GetAwaiter().GetResult();
            return ToDataTable(dto != null ? new List<ClienteDto> { dto } : new List<ClienteDto>());
        }

        /// <summary>
        /// The true flag makes any call to this method a compile error. The body converts the full
        /// list from ObtenerTodos through ToDataTable.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDataTable(ServiceLocator.Cliente.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Compile-time error on use. The service list is shaped by CboToDataTable into Codigo,
        /// Nombre and CxC columns.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosCbo(int codempresa)
        {
            return CboToDataTable(ServiceLocator.Cliente.ObtenerTodosCbo(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Async form of ObtenerTodosCbo. It awaits with ConfigureAwait(false) and converts the
        /// result with CboToDataTable, and it is also a compile error to call.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosCboTablaAsync(int codempresa)
        {
            return CboToDataTable(await ServiceLocator.Cliente.ObtenerTodosCbo(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Same Codigo, Nombre and CxC table as the other combo calls, filled from the
        /// ObtenerTodosCboFacturas service call.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosCboFacturas(int codempresa)
        {
            return CboToDataTable(ServiceLocator.Cliente.ObtenerTodosCboFacturas(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Fills the standard combo table from ObtenerTodosCboFacturasDesignacionEspecial. Calling
        /// it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosCboFacturasDesignacionEspecial(int codempresa)
        {
            return CboToDataTable(ServiceLocator.Cliente.ObtenerTodosCboFacturasDesignacionEspecial(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Combo table from the Cbo service call, converted by CboToDataTable. Calling it is a
        /// compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable Cbo(int codempresa)
        {
            return CboToDataTable(ServiceLocator.Cliente.Cbo(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Passes termino through unchanged and converts the returned ClienteDto list with the
        /// reflection-based ToDataTable.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosNombre(string termino, int codempresa)
        {
            return ToDataTable(ServiceLocator.Cliente.ObtenerTodosNombre(termino, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Returns the service task directly, without the blank-code and company guard used by Top1
        /// and Top1LegacyAsync. Any argument therefore reaches the service, and a missing record
        /// comes back as whatever the service yields instead of an empty table.
        /// </summary>
        public Task<ClienteDto> Top1Async(string codcliente, int codempresa)
        {
            return ServiceLocator.Cliente.Top1(codcliente, codempresa);
        }

        /// <summary>
        /// Returns the raw ClienteDto list task without converting it to a table. Calling it is a
        /// compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public Task<List<ClienteDto>> ObtenerTodosAsync(int codempresa)
        {
            return ServiceLocator.Cliente.ObtenerTodos(codempresa);
        }

        /// <summary>
        /// Returns the raw ClienteCboDto list task. Calling it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public Task<List<ClienteCboDto>> ObtenerTodosCboAsync(int codempresa)
        {
            return ServiceLocator.Cliente.ObtenerTodosCbo(codempresa);
        }

        /// <summary>
        /// Async twin of Top1. It applies the same guard and produces the same zero-or-one-row
        /// table built by ToDataTable.
        /// </summary>
        public async Task<DataTable> Top1LegacyAsync(string codcliente, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcliente) || codempresa <= 0)
                return ToDataTable(new List<ClienteDto>());
            var dto = await ServiceLocator.Cliente.Top1(codcliente, codempresa).ConfigureAwait(false);
            return ToDataTable(dto != null ? new List<ClienteDto> { dto } : new List<ClienteDto>());
        }

        /// <summary>
        /// Awaits the full list and converts it with ToDataTable. Calling it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosLegacyAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ToDataTable(lista);
        }

        /// <summary>
        /// Awaited combo list converted with CboToDataTable. Calling it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosCboLegacyAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerTodosCbo(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Async form of ObtenerTodosCboFacturas, with the same table shape.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosCboFacturasAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerTodosCboFacturas(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Async form of ObtenerTodosCboFacturasDesignacionEspecial, with the same combo table
        /// shape.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosCboFacturasDesignacionEspecialAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerTodosCboFacturasDesignacionEspecial(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Async form of Cbo. It awaits the service list and converts it with CboToDataTable.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> CboAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente.Cbo(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Async form of ObtenerTodosNombre. termino goes to the service unchanged, and the result
        /// is shaped by ToDataTable.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosNombreAsync(string termino, int codempresa)
        {
            var lista = await ServiceLocator.Cliente
                .ObtenerTodosNombre(termino, codempresa).ConfigureAwait(false);
            return ToDataTable(lista);
        }

        /// <summary>
        /// Blocking existence check. The thread waits and any service exception is rethrown as-is.
        /// </summary>
        public bool ExisteReg(string codcliente, int codempresa)
        {
            return ServiceLocator.Cliente.ExisteReg(codcliente, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Not marked async: the service task is handed back as it is. If evaluating
        /// ServiceLocator.Cliente itself throws, the exception escapes at call time instead of
        /// being stored in a returned task.
        /// </summary>
        public Task<bool> ExisteRegAsync(string codcliente, int codempresa)
        {
            return ServiceLocator.Cliente.ExisteReg(codcliente, codempresa);
        }

        /// <summary>
        /// Unlike ExisteRegAsync, this one is an async method. An exception thrown while starting
        /// the call ends up inside the returned task, and the result is awaited with
        /// ConfigureAwait(false).
        /// </summary>
        public async Task<bool> ExisteRegLegacyAsync(string codcliente, int codempresa)
        {
            return await ServiceLocator.Cliente.ExisteReg(codcliente, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends codempresa and termino inside a ClienteBuscarInputDto. It then builds inline the
        /// same 21-column layout that BuscarToDataTable produces, and calling it is a compile
        /// error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable Buscar(int codempresa, string termino)
        {
            var lista = ServiceLocator.Cliente.Buscar(new ClienteBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();

            // The columns are filled positionally by Rows.Add below, so their order here must
            // match the argument order there exactly. Inserting or moving a column without
            // changing Rows.Add would put values under the wrong headings or fail on a type
            // mismatch.
            var dt = new DataTable();
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("direccion", typeof(string));
            dt.Columns.AddDedup("tlf", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("tipopersona", typeof(string));
            dt.Columns.AddDedup("contribuyente", typeof(bool));
            dt.Columns.AddDedup("contribuyenteespecial", typeof(bool));
            dt.Columns.AddDedup("porcretencion", typeof(double));
            dt.Columns.AddDedup("descripcioncliente", typeof(string));
            dt.Columns.AddDedup("correoelectronico", typeof(string));
            dt.Columns.AddDedup("detalles", typeof(string));
            dt.Columns.AddDedup("codciudad", typeof(string));
            dt.Columns.AddDedup("codtabuladorislr", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codtabuladorimun", typeof(string));
            dt.Columns.AddDedup("tpIdCliente", typeof(string));
            dt.Columns.AddDedup("tipocliente", typeof(string));
            dt.Columns.AddDedup("credito", typeof(int));
            dt.Columns.AddDedup("monto", typeof(double));

            // Null strings become "", so the string columns never hold DBNull. The bool, int and
            // double fields are passed as they are.
            foreach (var b in lista)
            {
                dt.Rows.Add(
                    b.codcliente ?? "",
                    b.nombre ?? "",
                    b.direccion ?? "",
                    b.tlf ?? "",
                    b.ruc ?? "",
                    b.aux ?? "",
                    b.tipopersona ?? "",
                    b.contribuyente,
                    b.contribuyenteespecial,
                    b.porcretencion,
                    b.descripcioncliente ?? "",
                    b.correoelectronico ?? "",
                    b.detalles ?? "",
                    b.codciudad ?? "",
                    b.codtabuladorislr ?? "",
                    b.codlista ?? "",
                    b.codtabuladorimun ?? "",
                    b.tpIdCliente ?? "",
                    b.tipocliente ?? "",
                    b.credito,
                    b.monto);
            }

            // AcceptChanges moves the new rows from Added to Unchanged, so GetChanges or an
            // adapter update on this table sees no pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Async copy of Buscar with the identical column list and row mapping. Any layout change
        /// has to be made in both methods and in BuscarToDataTable.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            // The filter DTO carries only codempresa and termino. The awaited list is iterated
            // directly below.
            var lista = await ServiceLocator.Cliente.Buscar(new ClienteBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).ConfigureAwait(false);

            // Same positional contract as in Buscar: column order must match the Rows.Add
            // arguments.
            var dt = new DataTable();
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("direccion", typeof(string));
            dt.Columns.AddDedup("tlf", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("tipopersona", typeof(string));
            dt.Columns.AddDedup("contribuyente", typeof(bool));
            dt.Columns.AddDedup("contribuyenteespecial", typeof(bool));
            dt.Columns.AddDedup("porcretencion", typeof(double));
            dt.Columns.AddDedup("descripcioncliente", typeof(string));
            dt.Columns.AddDedup("correoelectronico", typeof(string));
            dt.Columns.AddDedup("detalles", typeof(string));
            dt.Columns.AddDedup("codciudad", typeof(string));
            dt.Columns.AddDedup("codtabuladorislr", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codtabuladorimun", typeof(string));
            dt.Columns.AddDedup("tpIdCliente", typeof(string));
            dt.Columns.AddDedup("tipocliente", typeof(string));
            dt.Columns.AddDedup("credito", typeof(int));
            dt.Columns.AddDedup("monto", typeof(double));

            foreach (var b in lista)
            {
                dt.Rows.Add(
                    b.codcliente ?? "",
                    b.nombre ?? "",
                    b.direccion ?? "",
                    b.tlf ?? "",
                    b.ruc ?? "",
                    b.aux ?? "",
                    b.tipopersona ?? "",
                    b.contribuyente,
                    b.contribuyenteespecial,
                    b.porcretencion,
                    b.descripcioncliente ?? "",
                    b.correoelectronico ?? "",
                    b.detalles ?? "",
                    b.codciudad ?? "",
                    b.codtabuladorislr ?? "",
                    b.codlista ?? "",
                    b.codtabuladorimun ?? "",
                    b.tpIdCliente ?? "",
                    b.tipocliente ?? "",
                    b.credito,
                    b.monto);
            }

            // Rows are marked Unchanged, as in Buscar.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// SqlQuery is forwarded to the service unchanged. The result uses the shared 21-column
        /// layout from BuscarToDataTable.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosBusquedaAsync(string SqlQuery, int codempresa)
        {
            var lista = await ServiceLocator.Cliente
                .ObtenerTodosBusqueda(SqlQuery, codempresa).ConfigureAwait(false);
            return BuscarToDataTable(lista);
        }

        /// <summary>
        /// Combo table from ObtenerTodosCboSinConsumidorFinal. Calling it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosCboSinConsumidorFinalAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente
                .ObtenerTodosCboSinConsumidorFinal(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Calls a separately named service method, ObtenerTodosCbo_SinConsumidorFinal, but
        /// produces the same combo table as the method above.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosCbo_SinConsumidorFinalAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente
                .ObtenerTodosCbo_SinConsumidorFinal(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Sends a snapshot of the current properties, built by BuildGuardarDto, and blocks until
        /// the service finishes. Later changes to the instance are not sent.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Cliente.Agregar(BuildGuardarDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same snapshot as Agregar, sent through the service's AgregarN call instead.
        /// </summary>
        public void AgregarN()
        {
            ServiceLocator.Cliente.AgregarN(BuildGuardarDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the current property snapshot to Modificar. The record the service updates is
        /// identified by the values in that DTO, codcliente and codempresa among them.
        /// </summary>
        public void Modificar()
        {
            ServiceLocator.Cliente.Modificar(BuildGuardarDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Awaitable form of Agregar. The DTO is built synchronously before the first await, so the
        /// properties are read at call time.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.Cliente.Agregar(BuildGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Awaitable form of AgregarN, with the same call-time snapshot.
        /// </summary>
        public async Task AgregarNAsync()
        {
            await ServiceLocator.Cliente.AgregarN(BuildGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Awaitable form of Modificar, with the same call-time snapshot.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Cliente.Modificar(BuildGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves a new client and returns the code it ended up with, writing that code back into
        /// codcliente. The first attempt sends an empty code. The success path expects the Agregar
        /// call to have filled dto.codcliente; otherwise the blank check further down throws.
        /// </summary>
        public async Task<string> AgregarConCodigoDelServidorAsync()
        {
            var dto = BuildGuardarDto();
            // Clearing the code is what lets the service choose one. The instance's own codcliente
            // is left untouched until the end of the method.
            dto.codcliente = "";
            // The catch filter only handles an InvalidOperationException whose message contains
            // "codcliente requerido", compared case-insensitively. A
            // MaestroTerceroRechazoException is explicitly excluded, and every other exception
            // propagates unchanged.
            try
            {
                await ServiceLocator.Cliente.Agregar(dto).ConfigureAwait(false);
            }
            catch (System.InvalidOperationException ex) when (
                !(ex is MaestroTerceroRechazoException) &&
                ex.Message.IndexOf("codcliente requerido", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Fallback numbering: the next code is the last number plus one, left-padded with
                // zeros to four characters. For example, ultnum 41 gives "0042". PadLeft never
                // truncates, so ultnum 9999 gives "10000". A failure in this second Agregar
                // propagates.
                var ultnum = await ServiceLocator.Cliente.ObtenerUltnum(codempresa).ConfigureAwait(false);
                dto.codcliente = (ultnum + 1).ToString().PadLeft(4, '0');
                await ServiceLocator.Cliente.Agregar(dto).ConfigureAwait(false);
            }

            // If neither path produced a code, the method throws a plain Exception instead of
            // returning an empty string. This happens when the first Agregar succeeded but did not
            // put a code into the DTO.
            if (string.IsNullOrWhiteSpace(dto.codcliente))
                throw new System.Exception("El servidor no devolvio el codigo del cliente. Actualice BradarenApi.");

            // Only reached with a non-blank code, so the instance now carries the code used for
            // the insert.
            codcliente = dto.codcliente;
            return codcliente;
        }

        /// <summary>
        /// A null list is replaced with an empty one before the call, so the service always
        /// receives a list. The import result DTO is returned as the service produced it.
        /// </summary>
        public ImportarCatalogoResultDto ImportarAtomico(List<ClienteGuardarDto> items)
        {
            return ServiceLocator.Cliente.ImportarAtomico(items ?? new List<ClienteGuardarDto>())
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ImportarAtomico, with the same null-to-empty substitution.
        /// </summary>
        public async Task<ImportarCatalogoResultDto> ImportarAtomicoAsync(List<ClienteGuardarDto> items)
        {
            return await ServiceLocator.Cliente.ImportarAtomico(items ?? new List<ClienteGuardarDto>())
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The single place where instance properties become a ClienteGuardarDto, so every save
        /// path sends the same field set. razon, saldo and eliminadoLogico are not included. A
        /// property added to the class must be added here to be saved.
        /// </summary>
        private ClienteGuardarDto BuildGuardarDto()
        {
            return new ClienteGuardarDto
            {
                codcliente = codcliente, nombre = nombre, direccion = direccion,
                direccion2 = direccion2, cat1 = cat1, cat2 = cat2, tlf = tlf,
                ruc = ruc, aux = aux, tipopersona = tipopersona, contribuyente = contribuyente,
                contribuyenteespecial = contribuyenteespecial, porcretencion = porcretencion,
                correoelectronico = correoelectronico, detalles = detalles, codciudad = codciudad,
                codalmacen = codalmacen, codempresa = codempresa,
                codtabuladorislr = codtabuladorislr, codlista = codlista,
                codtabuladorimun = codtabuladorimun, tpidcliente = tpidcliente,
                tipocliente = tipocliente, credito = credito, monto = monto,
                bloqueo = bloqueo, designacionespecial = designacionespecial
            };
        }

        /// <summary>
        /// Builds a table with display-style headings: Código, Nombre, Direccion, Teléfono, RUC /
        /// CI, Correo, monto and Categoria. Calling it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosDEV(int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerTodosDEV(codempresa).GetAwaiter().GetResult();
            // Column names include accented characters and a slash, so code reading these cells by
            // name must use the exact strings.
            var dt = new DataTable();
            dt.Columns.AddDedup("Código", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Direccion", typeof(string));
            dt.Columns.AddDedup("Teléfono", typeof(string));
            dt.Columns.AddDedup("RUC / CI", typeof(string));
            dt.Columns.AddDedup("Correo", typeof(string));
            dt.Columns.AddDedup("monto", typeof(decimal));
            dt.Columns.AddDedup("Categoria", typeof(string));

            // A null list yields an empty table that still has all eight columns.
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    dt.Rows.Add(
                        x.Codigo ?? "",
                        x.Nombre ?? "",
                        x.Direccion ?? "",
                        x.Telefono ?? "",
                        x.RucCi ?? "",
                        x.Correo ?? "",
                        x.monto,
                        x.Categoria ?? ""
                    );
                }
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Async copy of ObtenerTodosDEV with the same eight headings and null handling.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerTodosDEVAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerTodosDEV(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Código", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Direccion", typeof(string));
            dt.Columns.AddDedup("Teléfono", typeof(string));
            dt.Columns.AddDedup("RUC / CI", typeof(string));
            dt.Columns.AddDedup("Correo", typeof(string));
            dt.Columns.AddDedup("monto", typeof(decimal));
            dt.Columns.AddDedup("Categoria", typeof(string));

            // A null list again leaves an empty but fully shaped table.
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    dt.Rows.Add(
                        x.Codigo ?? "",
                        x.Nombre ?? "",
                        x.Direccion ?? "",
                        x.Telefono ?? "",
                        x.RucCi ?? "",
                        x.Correo ?? "",
                        x.monto,
                        x.Categoria ?? ""
                    );
                }
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns a DataSet with two tables. "Datos" holds one page of rows in the ObtenerTodosDEV
        /// layout, and "Metadatos" holds a single row of paging counts.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataSet ObtenerTodosDEVPaginado(ClientePaginadoFiltroDto filtro, int codempresa)
        {
            // A null filter is replaced by a default ClientePaginadoFiltroDto, and a null result
            // by an empty ClientePaginadoResultDto. With a null result, Datos is empty or null and
            // the metadata row carries that DTO's default values.
            var resultado = ServiceLocator.Cliente
                .ObtenerGridDevPaginadoAsync(new ClientePaginadoInputDto
                {
                    Filtro = filtro ?? new ClientePaginadoFiltroDto(),
                    Codempresa = codempresa
                })
                .GetAwaiter().GetResult() ?? new ClientePaginadoResultDto();
            var ds = new DataSet();

            var dtDatos = new DataTable("Datos");
            dtDatos.Columns.AddDedup("Código", typeof(string));
            dtDatos.Columns.AddDedup("Nombre", typeof(string));
            dtDatos.Columns.AddDedup("Direccion", typeof(string));
            dtDatos.Columns.AddDedup("Teléfono", typeof(string));
            dtDatos.Columns.AddDedup("RUC / CI", typeof(string));
            dtDatos.Columns.AddDedup("Correo", typeof(string));
            dtDatos.Columns.AddDedup("monto", typeof(decimal));
            dtDatos.Columns.AddDedup("Categoria", typeof(string));

            // A null page list leaves "Datos" empty.
            if (resultado.Datos != null)
            {
                foreach (var x in resultado.Datos)
                {
                    dtDatos.Rows.Add(
                        x.Codigo ?? "",
                        x.Nombre ?? "",
                        x.Direccion ?? "",
                        x.Telefono ?? "",
                        x.RucCi ?? "",
                        x.Correo ?? "",
                        x.monto,
                        x.Categoria ?? ""
                    );
                }
            }

            dtDatos.AcceptChanges();
            ds.Tables.Add(dtDatos);

            // Exactly one metadata row is added, in the order TotalRegistros, TotalPaginas,
            // PaginaActual, TamanoPagina. This order must match the Rows.Add call below.
            var dtMeta = new DataTable("Metadatos");
            dtMeta.Columns.AddDedup("TotalRegistros", typeof(int));
            dtMeta.Columns.AddDedup("TotalPaginas", typeof(int));
            dtMeta.Columns.AddDedup("PaginaActual", typeof(int));
            dtMeta.Columns.AddDedup("TamanoPagina", typeof(int));

            dtMeta.Rows.Add(
                resultado.TotalRegistros,
                resultado.TotalPaginas,
                resultado.PaginaActual,
                resultado.TamanoPagina);
            ds.Tables.Add(dtMeta);

            return ds;
        }

        /// <summary>
        /// Async copy of ObtenerTodosDEVPaginado, producing the same two-table DataSet and applying
        /// the same null defaults.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataSet> ObtenerTodosDEVPaginadoAsync(ClientePaginadoFiltroDto filtro, int codempresa)
        {
            // The `??` applies to the awaited result, so a null DTO from the service becomes an
            // empty result object.
            var resultado = await ServiceLocator.Cliente
                .ObtenerGridDevPaginadoAsync(new ClientePaginadoInputDto
                {
                    Filtro = filtro ?? new ClientePaginadoFiltroDto(),
                    Codempresa = codempresa
                })
                .ConfigureAwait(false) ?? new ClientePaginadoResultDto();
            var ds = new DataSet();

            var dtDatos = new DataTable("Datos");
            dtDatos.Columns.AddDedup("Código", typeof(string));
            dtDatos.Columns.AddDedup("Nombre", typeof(string));
            dtDatos.Columns.AddDedup("Direccion", typeof(string));
            dtDatos.Columns.AddDedup("Teléfono", typeof(string));
            dtDatos.Columns.AddDedup("RUC / CI", typeof(string));
            dtDatos.Columns.AddDedup("Correo", typeof(string));
            dtDatos.Columns.AddDedup("monto", typeof(decimal));
            dtDatos.Columns.AddDedup("Categoria", typeof(string));

            if (resultado.Datos != null)
            {
                foreach (var x in resultado.Datos)
                {
                    dtDatos.Rows.Add(
                        x.Codigo ?? "",
                        x.Nombre ?? "",
                        x.Direccion ?? "",
                        x.Telefono ?? "",
                        x.RucCi ?? "",
                        x.Correo ?? "",
                        x.monto,
                        x.Categoria ?? ""
                    );
                }
            }

            dtDatos.AcceptChanges();
            ds.Tables.Add(dtDatos);

            // One metadata row, in the same column order as the blocking version.
            var dtMeta = new DataTable("Metadatos");
            dtMeta.Columns.AddDedup("TotalRegistros", typeof(int));
            dtMeta.Columns.AddDedup("TotalPaginas", typeof(int));
            dtMeta.Columns.AddDedup("PaginaActual", typeof(int));
            dtMeta.Columns.AddDedup("TamanoPagina", typeof(int));

            dtMeta.Rows.Add(
                resultado.TotalRegistros,
                resultado.TotalPaginas,
                resultado.PaginaActual,
                resultado.TamanoPagina);
            ds.Tables.Add(dtMeta);

            return ds;
        }

        /// <summary>
        /// Returns the service's last-number value, the same call that
        /// AgregarConCodigoDelServidorAsync uses to compute its fallback code.
        /// </summary>
        public int ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.Cliente.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ObtenerUltnum.
        /// </summary>
        public async Task<int> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.Cliente.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking check on whether the ruc is already registered for the company. The result is
        /// the service's answer as-is.
        /// </summary>
        public bool ExisteRuc(string ruc, int codempresa)
        {
            return ServiceLocator.Cliente.ExisteRuc(ruc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ExisteRuc.
        /// </summary>
        public async Task<bool> ExisteRucAsync(string ruc, int codempresa)
        {
            return await ServiceLocator.Cliente.ExisteRuc(ruc, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking pass-through to the service's ExistenFacturas check for one client.
        /// </summary>
        public bool ExistenFacturas(string codcliente, int codempresa)
        {
            return ServiceLocator.Cliente.ExistenFacturas(codcliente, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ExistenFacturas.
        /// </summary>
        public async Task<bool> ExistenFacturasAsync(string codcliente, int codempresa)
        {
            return await ServiceLocator.Cliente.ExistenFacturas(codcliente, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking pass-through to ExistenMovimientos for one client.
        /// </summary>
        public bool ExistenMovimientos(string codcliente, int codempresa)
        {
            return ServiceLocator.Cliente.ExistenMovimientos(codcliente, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ExistenMovimientos.
        /// </summary>
        public async Task<bool> ExistenMovimientosAsync(string codcliente, int codempresa)
        {
            return await ServiceLocator.Cliente.ExistenMovimientos(codcliente, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks the client and norden pair through the service's OrdenExiste and blocks until it
        /// answers.
        /// </summary>
        public bool OrdenExiste(string codcliente, string norden, int codempresa)
        {
            return ServiceLocator.Cliente.OrdenExiste(codcliente, norden, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of OrdenExiste.
        /// </summary>
        public async Task<bool> OrdenExisteAsync(string codcliente, string norden, int codempresa)
        {
            return await ServiceLocator.Cliente.OrdenExiste(codcliente, norden, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a three-column table (Registro, Destinatario, Correo) from the service list. Null
        /// strings become "", and a null list gives an empty table.
        /// </summary>
        public DataTable ObtenerCorreos(string codcliente, int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerCorreos(codcliente, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Registro", typeof(int));
            dt.Columns.AddDedup("Destinatario", typeof(string));
            dt.Columns.AddDedup("Correo", typeof(string));

            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Registro, x.Destinatario ?? "", x.Correo ?? "");
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Async form of ObtenerCorreos, with the identical table.
        /// </summary>
        public async Task<DataTable> ObtenerCorreosAsync(string codcliente, int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerCorreos(codcliente, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Registro", typeof(int));
            dt.Columns.AddDedup("Destinatario", typeof(string));
            dt.Columns.AddDedup("Correo", typeof(string));

            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Registro, x.Destinatario ?? "", x.Correo ?? "");
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Client-wide lookup through ObtenerAutomo. The result is shaped by AutomoToDataTable, so
        /// it has the same columns as the overload filtered by norden.
        /// </summary>
        public DataTable ObtenerAutomo(string codcliente, int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerAutomo(codcliente, codempresa).GetAwaiter().GetResult();
            return AutomoToDataTable(lista);
        }

        /// <summary>
        /// Async form of the client-wide ObtenerAutomo.
        /// </summary>
        public async Task<DataTable> ObtenerAutomoAsync(string codcliente, int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerAutomo(codcliente, codempresa).ConfigureAwait(false);
            return AutomoToDataTable(lista);
        }

        /// <summary>
        /// Narrows the lookup to one norden through the separate ObtenerAutomoOrden call. The table
        /// shape is the same as the client-wide overload.
        /// </summary>
        public DataTable ObtenerAutomo(string codcliente, string norden, int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerAutomoOrden(codcliente, norden, codempresa).GetAwaiter().GetResult();
            return AutomoToDataTable(lista);
        }

        /// <summary>
        /// Async form of the norden-filtered overload.
        /// </summary>
        public async Task<DataTable> ObtenerAutomoAsync(string codcliente, string norden, int codempresa)
        {
            var lista = await ServiceLocator.Cliente
                .ObtenerAutomoOrden(codcliente, norden, codempresa).ConfigureAwait(false);
            return AutomoToDataTable(lista);
        }

        /// <summary>
        /// Builds one row per norden with eleven date columns. Rows are created with NewRow and
        /// filled by name because each date may be missing.
        /// </summary>
        public DataTable ObtenerAutomoFechas(string codcliente, int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerAutomoFechas(codcliente, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("norden", typeof(string));
            dt.Columns.AddDedup("FVerificado", typeof(DateTime));
            dt.Columns.AddDedup("FContactado", typeof(DateTime));
            dt.Columns.AddDedup("FRecopilando", typeof(DateTime));
            dt.Columns.AddDedup("FExcepcion", typeof(DateTime));
            dt.Columns.AddDedup("FRechazado", typeof(DateTime));
            dt.Columns.AddDedup("FEnviado", typeof(DateTime));
            dt.Columns.AddDedup("FDesistido", typeof(DateTime));
            dt.Columns.AddDedup("FAprovado", typeof(DateTime));
            dt.Columns.AddDedup("FDesembolsado", typeof(DateTime));
            dt.Columns.AddDedup("FFactura", typeof(DateTime));
            dt.Columns.AddDedup("FPagado", typeof(DateTime));

            if (lista != null)
            {
                foreach (var x in lista)
                {
                    var row = dt.NewRow();
                    row["norden"] = x.norden ?? "";
                    // A missing date is stored as DBNull. The (object) cast gives both sides of
                    // `??` a common type; `DateTime? ?? DBNull` alone would not compile.
                    row["FVerificado"] = x.FVerificado ?? (object)DBNull.Value;
                    row["FContactado"] = x.FContactado ?? (object)DBNull.Value;
                    row["FRecopilando"] = x.FRecopilando ?? (object)DBNull.Value;
                    row["FExcepcion"] = x.FExcepcion ?? (object)DBNull.Value;
                    row["FRechazado"] = x.FRechazado ?? (object)DBNull.Value;
                    row["FEnviado"] = x.FEnviado ?? (object)DBNull.Value;
                    row["FDesistido"] = x.FDesistido ?? (object)DBNull.Value;
                    row["FAprovado"] = x.FAprovado ?? (object)DBNull.Value;
                    row["FDesembolsado"] = x.FDesembolsado ?? (object)DBNull.Value;
                    row["FFactura"] = x.FFactura ?? (object)DBNull.Value;
                    row["FPagado"] = x.FPagado ?? (object)DBNull.Value;
                    dt.Rows.Add(row);
                }
            }

            // Rows are committed as Unchanged before the table is returned.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Async form of ObtenerAutomoFechas, with the same columns and the same DBNull handling
        /// for missing dates.
        /// </summary>
        public async Task<DataTable> ObtenerAutomoFechasAsync(string codcliente, int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerAutomoFechas(codcliente, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("norden", typeof(string));
            dt.Columns.AddDedup("FVerificado", typeof(DateTime));
            dt.Columns.AddDedup("FContactado", typeof(DateTime));
            dt.Columns.AddDedup("FRecopilando", typeof(DateTime));
            dt.Columns.AddDedup("FExcepcion", typeof(DateTime));
            dt.Columns.AddDedup("FRechazado", typeof(DateTime));
            dt.Columns.AddDedup("FEnviado", typeof(DateTime));
            dt.Columns.AddDedup("FDesistido", typeof(DateTime));
            dt.Columns.AddDedup("FAprovado", typeof(DateTime));
            dt.Columns.AddDedup("FDesembolsado", typeof(DateTime));
            dt.Columns.AddDedup("FFactura", typeof(DateTime));
            dt.Columns.AddDedup("FPagado", typeof(DateTime));

            if (lista != null)
            {
                foreach (var x in lista)
                {
                    // Same by-name fill as the blocking version. The column list and these
                    // assignments must stay in step.
                    var row = dt.NewRow();
                    row["norden"] = x.norden ?? "";
                    row["FVerificado"] = x.FVerificado ?? (object)DBNull.Value;
                    row["FContactado"] = x.FContactado ?? (object)DBNull.Value;
                    row["FRecopilando"] = x.FRecopilando ?? (object)DBNull.Value;
                    row["FExcepcion"] = x.FExcepcion ?? (object)DBNull.Value;
                    row["FRechazado"] = x.FRechazado ?? (object)DBNull.Value;
                    row["FEnviado"] = x.FEnviado ?? (object)DBNull.Value;
                    row["FDesistido"] = x.FDesistido ?? (object)DBNull.Value;
                    row["FAprovado"] = x.FAprovado ?? (object)DBNull.Value;
                    row["FDesembolsado"] = x.FDesembolsado ?? (object)DBNull.Value;
                    row["FFactura"] = x.FFactura ?? (object)DBNull.Value;
                    row["FPagado"] = x.FPagado ?? (object)DBNull.Value;
                    dt.Rows.Add(row);
                }
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking delete by code and company through the service's Eliminar call.
        /// </summary>
        public void Eliminar(string codcliente, int codempresa)
        {
            ServiceLocator.Cliente.Eliminar(codcliente, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of Eliminar.
        /// </summary>
        public async Task EliminarAsync(string codcliente, int codempresa)
        {
            await ServiceLocator.Cliente.Eliminar(codcliente, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking pass-through to EliminarCuenta for one client and company.
        /// </summary>
        public void EliminarCuenta(string codcliente, int codempresa)
        {
            ServiceLocator.Cliente.EliminarCuenta(codcliente, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of EliminarCuenta.
        /// </summary>
        public async Task EliminarCuentaAsync(string codcliente, int codempresa)
        {
            await ServiceLocator.Cliente.EliminarCuenta(codcliente, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Packs the five arguments into a ClienteCorreoNuevoInputDto and blocks until
        /// AgregarCorreo completes.
        /// </summary>
        public void AgregarCorreo(string codcliente, string correo, string destinatario, string motivo, int codempresa)
        {
            ServiceLocator.Cliente.AgregarCorreo(new ClienteCorreoNuevoInputDto
            {
                codcliente = codcliente,
                correo = correo,
                destinatario = destinatario,
                motivo = motivo,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of AgregarCorreo, building the same input DTO.
        /// </summary>
        public async Task AgregarCorreoAsync(string codcliente, string correo, string destinatario, string motivo, int codempresa)
        {
            await ServiceLocator.Cliente.AgregarCorreo(new ClienteCorreoNuevoInputDto
            {
                codcliente = codcliente,
                correo = correo,
                destinatario = destinatario,
                motivo = motivo,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes one mail entry, selected by the int registro for the given client and company.
        /// </summary>
        public void EliminarCorreo(string codcliente, int registro, int codempresa)
        {
            ServiceLocator.Cliente.EliminarCorreo(codcliente, registro, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of EliminarCorreo.
        /// </summary>
        public async Task EliminarCorreoAsync(string codcliente, int registro, int codempresa)
        {
            await ServiceLocator.Cliente.EliminarCorreo(codcliente, registro, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The eleven arguments are packed by BuildOrdenAutomo and sent to AgregarOrdenAutomo. The
        /// call blocks until it completes.
        /// </summary>
        public void AgregarOrdenAutomo(string codcliente, string codproveedor, string codvendedor,
            string entidadFinanciera, string referidopor, string comentario, double monto,
            string norden, int codempresa, DateTime fecemis, string score)
        {
            ServiceLocator.Cliente.AgregarOrdenAutomo(BuildOrdenAutomo(
                codcliente, codproveedor, codvendedor, entidadFinanciera, referidopor, comentario,
                monto, norden, codempresa, fecemis, score)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of AgregarOrdenAutomo, with the same DTO built by BuildOrdenAutomo.
        /// </summary>
        public async Task AgregarOrdenAutomoAsync(string codcliente, string codproveedor, string codvendedor,
            string entidadFinanciera, string referidopor, string comentario, double monto,
            string norden, int codempresa, DateTime fecemis, string score)
        {
            await ServiceLocator.Cliente.AgregarOrdenAutomo(BuildOrdenAutomo(
                codcliente, codproveedor, codvendedor, entidadFinanciera, referidopor, comentario,
                monto, norden, codempresa, fecemis, score)).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same DTO shape as the add call, but sends it to EditarOrdenAutomo.
        /// </summary>
        public void EditarOrdenAutomo(string codcliente, string codproveedor, string codvendedor,
            string entidadFinanciera, string referidopor, string comentario, double monto,
            string norden, int codempresa, DateTime fecemis, string score)
        {
            ServiceLocator.Cliente.EditarOrdenAutomo(BuildOrdenAutomo(
                codcliente, codproveedor, codvendedor, entidadFinanciera, referidopor, comentario,
                monto, norden, codempresa, fecemis, score)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of EditarOrdenAutomo.
        /// </summary>
        public async Task EditarOrdenAutomoAsync(string codcliente, string codproveedor, string codvendedor,
            string entidadFinanciera, string referidopor, string comentario, double monto,
            string norden, int codempresa, DateTime fecemis, string score)
        {
            await ServiceLocator.Cliente.EditarOrdenAutomo(BuildOrdenAutomo(
                codcliente, codproveedor, codvendedor, entidadFinanciera, referidopor, comentario,
                monto, norden, codempresa, fecemis, score)).ConfigureAwait(false);
        }

        /// <summary>
        /// The ten int status values are forwarded as they are, with no range checks, together with
        /// the client, norden and company, in one ClienteEstadosInputDto.
        /// </summary>
        public void ActualizaEstados(int Verificado, int Contactado, int Recopilando, int Excepcion,
            int Rechazado, int Enviado, int Desistido, int Aprovado, int Desembolsado, int Pagado,
            string codcliente, string norden, int codempresa)
        {
            ServiceLocator.Cliente.ActualizaEstados(new ClienteEstadosInputDto
            {
                Verificado = Verificado,
                Contactado = Contactado,
                Recopilando = Recopilando,
                Excepcion = Excepcion,
                Rechazado = Rechazado,
                Enviado = Enviado,
                Desistido = Desistido,
                Aprovado = Aprovado,
                Desembolsado = Desembolsado,
                Pagado = Pagado,
                codcliente = codcliente,
                norden = norden,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ActualizaEstados, building the same DTO.
        /// </summary>
        public async Task ActualizaEstadosAsync(int Verificado, int Contactado, int Recopilando, int Excepcion,
            int Rechazado, int Enviado, int Desistido, int Aprovado, int Desembolsado, int Pagado,
            string codcliente, string norden, int codempresa)
        {
            await ServiceLocator.Cliente.ActualizaEstados(new ClienteEstadosInputDto
            {
                Verificado = Verificado,
                Contactado = Contactado,
                Recopilando = Recopilando,
                Excepcion = Excepcion,
                Rechazado = Rechazado,
                Enviado = Enviado,
                Desistido = Desistido,
                Aprovado = Aprovado,
                Desembolsado = Desembolsado,
                Pagado = Pagado,
                codcliente = codcliente,
                norden = norden,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends correo, direccion and the int accion unchanged in a ClienteCorreoUpdateInputDto to
        /// ModificarCorreoDir. How accion is interpreted is left to the service.
        /// </summary>
        public void ModificarCorreo(string correo, string direccion, string codcliente, int codempresa, int accion)
        {
            ServiceLocator.Cliente.ModificarCorreoDir(new ClienteCorreoUpdateInputDto
            {
                correo = correo,
                direccion = direccion,
                codcliente = codcliente,
                codempresa = codempresa,
                accion = accion
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ModificarCorreo.
        /// </summary>
        public async Task ModificarCorreoAsync(string correo, string direccion, string codcliente, int codempresa, int accion)
        {
            await ServiceLocator.Cliente.ModificarCorreoDir(new ClienteCorreoUpdateInputDto
            {
                correo = correo,
                direccion = direccion,
                codcliente = codcliente,
                codempresa = codempresa,
                accion = accion
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Combo table from CboConCategoria, shaped by CboToDataTable into Codigo, Nombre and CxC.
        /// Calling it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable CboConCategoria(int codempresa)
        {
            var lista = ServiceLocator.Cliente.CboConCategoria(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Async form of CboConCategoria, which is also a compile error to call.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> CboConCategoriaAsync(int codempresa)
        {
            var lista = await ServiceLocator.Cliente.CboConCategoria(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Wraps the int count returned by ExisteRegEntero in a one-row table with a single int
        /// column named "cantreg".
        /// </summary>
        public DataTable ExisteRegEntero(string cliente, int codempresa)
        {
            var n = ServiceLocator.Cliente.ExisteRegEntero(cliente, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("cantreg", typeof(int));
            dt.Rows.Add(n);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Async form of ExisteRegEntero, producing the same single-cell table.
        /// </summary>
        public async Task<DataTable> ExisteRegEnteroAsync(string cliente, int codempresa)
        {
            var n = await ServiceLocator.Cliente.ExisteRegEntero(cliente, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("cantreg", typeof(int));
            dt.Rows.Add(n);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking pass-through to CantReg for the company.
        /// </summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.Cliente.CantReg(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of CantReg.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Cliente.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the string that the service's ObtenerCliente gives for the company, unchanged.
        /// </summary>
        public string ObtenerCliente(int codempresa)
        {
            return ServiceLocator.Cliente.ObtenerCliente(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ObtenerCliente.
        /// </summary>
        public async Task<string> ObtenerClienteAsync(int codempresa)
        {
            return await ServiceLocator.Cliente.ObtenerCliente(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// SqlQuery is passed on unchanged. The result is a two-column table (Ruc, Nombre), with
        /// null strings mapped to "". Calling it is a compile error.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerClienteParaFactura(string SqlQuery, int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerClienteParaFactura(SqlQuery, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Ruc", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Ruc ?? "", x.Nombre ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Async form of ObtenerClienteParaFactura, with the same two columns.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public async Task<DataTable> ObtenerClienteParaFacturaAsync(string SqlQuery, int codempresa)
        {
            var lista = await ServiceLocator.Cliente.ObtenerClienteParaFactura(SqlQuery, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Ruc", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Ruc ?? "", x.Nombre ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking lookup of the name for one code. The string comes back as the service returns
        /// it.
        /// </summary>
        public string ObtenerNombre(string codcliente, int codempresa)
        {
            return ServiceLocator.Cliente.ObtenerNombre(codcliente, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ObtenerNombre.
        /// </summary>
        public async Task<string> ObtenerNombreAsync(string codcliente, int codempresa)
        {
            return await ServiceLocator.Cliente.ObtenerNombre(codcliente, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking lookup of the ruc for one code, returned as the service returns it.
        /// </summary>
        public string Obtenerruc(string codcliente, int codempresa)
        {
            return ServiceLocator.Cliente.Obtenerruc(codcliente, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of Obtenerruc.
        /// </summary>
        public async Task<string> ObtenerrucAsync(string codcliente, int codempresa)
        {
            return await ServiceLocator.Cliente.Obtenerruc(codcliente, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking form of ObtenerTodosBusquedaAsync, using the same BuscarToDataTable layout.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerTodosBusqueda(SqlQuery, codempresa).GetAwaiter().GetResult();
            return BuscarToDataTable(lista);
        }

        /// <summary>
        /// Blocking form of ObtenerTodosCboSinConsumidorFinalAsync, returning a combo table.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosCboSinConsumidorFinal(int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerTodosCboSinConsumidorFinal(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Blocking form of ObtenerTodosCbo_SinConsumidorFinalAsync, returning a combo table.
        /// </summary>
        [Obsolete(
            "Lista completa de clientes: usar AplicacionContable.Utilidades.BuscadorTercero o BusquedaTercerosApiClient (busqueda en el servidor, 2026-10-12).",
            true)]
        public DataTable ObtenerTodosCbo_SinConsumidorFinal(int codempresa)
        {
            var lista = ServiceLocator.Cliente.ObtenerTodosCbo_SinConsumidorFinal(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }

        /// <summary>
        /// Blocking pass-through to AgregarCuenta with the client, cuenta and company.
        /// </summary>
        public void AgregarCuenta(string codcliente, string cuenta, int codempresa)
        {
            ServiceLocator.Cliente.AgregarCuenta(codcliente, cuenta, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of AgregarCuenta.
        /// </summary>
        public async Task AgregarCuentaAsync(string codcliente, string cuenta, int codempresa)
        {
            await ServiceLocator.Cliente.AgregarCuenta(codcliente, cuenta, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Forwards dias and monto unchanged to HabilitarCredito. Nothing here checks for negative
        /// or zero values.
        /// </summary>
        public void HabilitarCredito(string codcliente, int dias, double monto, int codempresa)
        {
            ServiceLocator.Cliente.HabilitarCredito(codcliente, dias, monto, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of HabilitarCredito.
        /// </summary>
        public async Task HabilitarCreditoAsync(string codcliente, int dias, double monto, int codempresa)
        {
            await ServiceLocator.Cliente.HabilitarCredito(codcliente, dias, monto, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the BuildGuardarDto snapshot through AgregarFM and blocks until it completes.
        /// </summary>
        public void AgregarFM()
        {
            ServiceLocator.Cliente.AgregarFM(BuildGuardarDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of AgregarFM.
        /// </summary>
        public async Task AgregarFMAsync()
        {
            await ServiceLocator.Cliente.AgregarFM(BuildGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the property snapshot through ModificarFM.
        /// </summary>
        public void ModificarFM()
        {
            ServiceLocator.Cliente.ModificarFM(BuildGuardarDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ModificarFM.
        /// </summary>
        public async Task ModificarFMAsync()
        {
            await ServiceLocator.Cliente.ModificarFM(BuildGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Single-request save. esNuevo tells the service whether to insert or update, and the
        /// property snapshot travels with it. On success the method returns the code reported by
        /// the service, but it does not write that code back into the instance.
        /// </summary>
        public string GuardarAtomico(bool esNuevo)
        {
            var res = ServiceLocator.Cliente.GuardarAtomico(new ClienteGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                Cliente = BuildGuardarDto()
            }).GetAwaiter().GetResult();

            // A null response counts as failure, just like Success false. ErrorGuardado decides
            // which exception type the caller sees.
            if (res == null || !res.Success)
                throw ErrorGuardado(res);

            // Reached only after a successful save, so an Aviso is never passed on for a failed
            // save.
            MaestroTerceroAviso.Notificar(res.Aviso);

            return res.Codcliente;
        }

        /// <summary>
        /// Maps a failed save result to an exception. Two codes, RUC_DUPLICADO_ACTIVO and
        /// CONSUMIDOR_FINAL_AVISO, become a MaestroTerceroRechazoException carrying 409, the code,
        /// the message and CodigoExistente. Anything else, including a null result, becomes a plain
        /// Exception.
        /// </summary>
        internal static Exception ErrorGuardado(ClienteGuardarAtomicoResultDto res)
        {
            // Both comparisons are exact and case-sensitive; string == on two strings is ordinal,
            // like the explicit Ordinal Equals. A code that differs only in case falls through to
            // the plain Exception.
            if (res != null
                && (string.Equals(res.Code, "RUC_DUPLICADO_ACTIVO", StringComparison.Ordinal)
                    || res.Code == "CONSUMIDOR_FINAL_AVISO"))
            {
                return new MaestroTerceroRechazoException(409, res.Code, res.Error, res.CodigoExistente);
            }

            // Uses the service's Error text when present. Otherwise, and always for a null result,
            // it uses a fixed message.
            return new Exception(res?.Error ?? "No se pudo guardar el cliente.");
        }

        /// <summary>
        /// Uses the registered service when it is a ClienteApiClient. If it is some other
        /// implementation, or null, a new ClienteApiClient is created for this one call.
        /// </summary>
        private static ClienteApiClient ApiEstado()
        {
            return ServiceLocator.Cliente as ClienteApiClient ?? new ClienteApiClient();
        }

        /// <summary>
        /// Static, so it needs no loaded instance. A null code is sent as "", and the service's
        /// string reply is returned as-is.
        /// </summary>
        public static Task<string> EliminarLogicoAsync(string codcliente, int codempresa)
        {
            return ApiEstado().EliminarLogico(codcliente ?? "", codempresa);
        }

        /// <summary>
        /// Same routing as EliminarLogicoAsync, through ApiEstado with null mapped to "", but
        /// calling Reactivar.
        /// </summary>
        public static Task<string> ReactivarAsync(string codcliente, int codempresa)
        {
            return ApiEstado().Reactivar(codcliente ?? "", codempresa);
        }

        /// <summary>
        /// Async form of GuardarAtomico. It applies the same failure mapping through ErrorGuardado,
        /// notifies only on success, and does not write the returned code back.
        /// </summary>
        public async Task<string> GuardarAtomicoAsync(bool esNuevo)
        {
            var res = await ServiceLocator.Cliente.GuardarAtomico(new ClienteGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                Cliente = BuildGuardarDto()
            }).ConfigureAwait(false);

            if (res == null || !res.Success)
                throw ErrorGuardado(res);

            MaestroTerceroAviso.Notificar(res.Aviso);

            return res.Codcliente;
        }

        /// <summary>
        /// A null code is sent as "". A null or unsuccessful result is turned into a plain
        /// Exception that carries the service's Error text or a fixed message.
        /// </summary>
        public void EliminarAtomico(string codcliente, int codempresa)
        {
            var res = ServiceLocator.Cliente
                .EliminarAtomico(codcliente ?? "", codempresa)
                .GetAwaiter().GetResult();
            if (res == null || !res.Success)
                throw new Exception(res?.Error ?? "No se pudo eliminar el cliente.");
        }

        /// <summary>
        /// Async form of EliminarAtomico, with the same null and failure handling.
        /// </summary>
        public async Task EliminarAtomicoAsync(string codcliente, int codempresa)
        {
            var res = await ServiceLocator.Cliente
                .EliminarAtomico(codcliente ?? "", codempresa)
                .ConfigureAwait(false);
            if (res == null || !res.Success)
                throw new Exception(res?.Error ?? "No se pudo eliminar el cliente.");
        }

        /// <summary>
        /// Builds a ClienteDatosUpdateInputDto from the four v-prefixed arguments. Note the
        /// argument order: direccion first, then correo.
        /// </summary>
        public void ModificarCorreoDirec(string vdireccion, string vcorreoelectronico, string vcodcliente, int vcodempresa)
        {
            ServiceLocator.Cliente.ModificarCorreoDirec(new ClienteDatosUpdateInputDto
            {
                direccion = vdireccion,
                correoelectronico = vcorreoelectronico,
                codcliente = vcodcliente,
                codempresa = vcodempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ModificarCorreoDirec, with the same argument order.
        /// </summary>
        public async Task ModificarCorreoDirecAsync(string vdireccion, string vcorreoelectronico, string vcodcliente, int vcodempresa)
        {
            await ServiceLocator.Cliente.ModificarCorreoDirec(new ClienteDatosUpdateInputDto
            {
                direccion = vdireccion,
                correoelectronico = vcorreoelectronico,
                codcliente = vcodcliente,
                codempresa = vcodempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the full BuildGuardarDto snapshot, not just the mail field, to
        /// ModificarCorreoConTransaccion.
        /// </summary>
        public void ModificarCorreoConTransaccion()
        {
            ServiceLocator.Cliente.ModificarCorreoConTransaccion(BuildGuardarDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Async form of ModificarCorreoConTransaccion.
        /// </summary>
        public async Task ModificarCorreoConTransaccionAsync()
        {
            await ServiceLocator.Cliente.ModificarCorreoConTransaccion(BuildGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared 21-column search layout used by the ObtenerTodosBusqueda methods. Buscar and
        /// BuscarAsync repeat it inline, so all three must stay identical in column order and
        /// types.
        /// </summary>
        private static DataTable BuscarToDataTable(List<ClienteBuscarDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("direccion", typeof(string));
            dt.Columns.AddDedup("tlf", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("tipopersona", typeof(string));
            dt.Columns.AddDedup("contribuyente", typeof(bool));
            dt.Columns.AddDedup("contribuyenteespecial", typeof(bool));
            dt.Columns.AddDedup("porcretencion", typeof(double));
            dt.Columns.AddDedup("descripcioncliente", typeof(string));
            dt.Columns.AddDedup("correoelectronico", typeof(string));
            dt.Columns.AddDedup("detalles", typeof(string));
            dt.Columns.AddDedup("codciudad", typeof(string));
            dt.Columns.AddDedup("codtabuladorislr", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codtabuladorimun", typeof(string));
            dt.Columns.AddDedup("tpIdCliente", typeof(string));
            dt.Columns.AddDedup("tipocliente", typeof(string));
            dt.Columns.AddDedup("credito", typeof(int));
            dt.Columns.AddDedup("monto", typeof(double));

            // A null list produces an empty table that still has all 21 columns.
            if (list != null)
            {
                foreach (var x in list)
                {
                    // The arguments are positional and must follow the column order above; null
                    // strings become "".
                    dt.Rows.Add(
                        x.codcliente ?? "",
                        x.nombre ?? "",
                        x.direccion ?? "",
                        x.tlf ?? "",
                        x.ruc ?? "",
                        x.aux ?? "",
                        x.tipopersona ?? "",
                        x.contribuyente,
                        x.contribuyenteespecial,
                        x.porcretencion,
                        x.descripcioncliente ?? "",
                        x.correoelectronico ?? "",
                        x.detalles ?? "",
                        x.codciudad ?? "",
                        x.codtabuladorislr ?? "",
                        x.codlista ?? "",
                        x.codtabuladorimun ?? "",
                        x.tpIdCliente ?? "",
                        x.tipocliente ?? "",
                        x.credito,
                        x.monto);
                }
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Copies the eleven order arguments one-to-one into a ClienteOrdenAutomoInputDto, so the
        /// add and edit calls send identical shapes.
        /// </summary>
        private static ClienteOrdenAutomoInputDto BuildOrdenAutomo(string codcliente, string codproveedor,
            string codvendedor, string entidadFinanciera, string referidopor, string comentario,
            double monto, string norden, int codempresa, DateTime fecemis, string score)
        {
            return new ClienteOrdenAutomoInputDto
            {
                codcliente = codcliente,
                codproveedor = codproveedor,
                codvendedor = codvendedor,
                entidadFinanciera = entidadFinanciera,
                referidopor = referidopor,
                comentario = comentario,
                monto = monto,
                norden = norden,
                codempresa = codempresa,
                fecemis = fecemis,
                score = score
            };
        }

        /// <summary>
        /// Nineteen columns: nine order fields followed by ten int status flags. Rows are added
        /// positionally, so the Rows.Add arguments must follow this exact order.
        /// </summary>
        private static DataTable AutomoToDataTable(List<ClienteAutomoDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("codvendedor", typeof(string));
            dt.Columns.AddDedup("entidadFinanciera", typeof(string));
            dt.Columns.AddDedup("referidopor", typeof(string));
            dt.Columns.AddDedup("comentario", typeof(string));
            dt.Columns.AddDedup("monto", typeof(decimal));
            dt.Columns.AddDedup("norden", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("score", typeof(string));
            dt.Columns.AddDedup("Verificado", typeof(int));
            dt.Columns.AddDedup("Contactado", typeof(int));
            dt.Columns.AddDedup("Recopilando", typeof(int));
            dt.Columns.AddDedup("Excepcion", typeof(int));
            dt.Columns.AddDedup("Rechazado", typeof(int));
            dt.Columns.AddDedup("Enviado", typeof(int));
            dt.Columns.AddDedup("Desistido", typeof(int));
            dt.Columns.AddDedup("Aprovado", typeof(int));
            dt.Columns.AddDedup("Desembolsado", typeof(int));
            dt.Columns.AddDedup("Pagado", typeof(int));

            // A null list leaves an empty table with the full schema. Null strings become "",
            // while monto, fecemis and the status flags are passed as they are.
            if (lista != null)
            {
                foreach (var x in lista)
                {
                    dt.Rows.Add(
                        x.codproveedor ?? "",
                        x.codvendedor ?? "",
                        x.entidadFinanciera ?? "",
                        x.referidopor ?? "",
                        x.comentario ?? "",
                        x.monto,
                        x.norden ?? "",
                        x.fecemis,
                        x.score ?? "",
                        x.Verificado,
                        x.Contactado,
                        x.Recopilando,
                        x.Excepcion,
                        x.Rechazado,
                        x.Enviado,
                        x.Desistido,
                        x.Aprovado,
                        x.Desembolsado,
                        x.Pagado);
                }
            }

            // Rows are committed as Unchanged before the table is returned.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Overwrites the loadable properties from a DTO. Each string goes through `?? ""` to keep
        /// the properties non-null. d must not be null; every caller here checks for that before
        /// calling.
        /// </summary>
        private void CopyFrom(ClienteDto d)
        {
            codcliente = d.codcliente ?? "";
            nombre = d.nombre ?? "";
            razon = d.razon ?? "";
            direccion = d.direccion ?? "";
            direccion2 = d.direccion2 ?? "";
            tlf = d.tlf ?? "";
            ruc = d.ruc ?? "";
            aux = d.aux ?? "";
            tipopersona = d.tipopersona ?? "";
            contribuyente = d.contribuyente;
            contribuyenteespecial = d.contribuyenteespecial;
            porcretencion = d.porcretencion;
            correoelectronico = d.correoelectronico ?? "";
            detalles = d.detalles ?? "";
            codciudad = d.codciudad ?? "";
            // codempresa is the only way a load sets the company, so after a successful lookup it
            // reflects the DTO rather than the argument passed to the constructor or factory.
            codempresa = d.codempresa;
            codtabuladorislr = d.codtabuladorislr ?? "";
            codlista = d.codlista ?? "";
            codtabuladorimun = d.codtabuladorimun ?? "";
            tpidcliente = d.tpidcliente ?? "";
            tipocliente = d.tipocliente ?? "";
            credito = d.credito;
            codalmacen = d.codalmacen ?? "";
            monto = d.monto;
            bloqueo = d.bloqueo;
            // eliminadoLogico and saldo are set here even though BuildGuardarDto never sends them
            // back.
            eliminadoLogico = d.eliminadoLogico;
            saldo = d.saldo;
            cat1 = d.cat1 ?? "";
            cat2 = d.cat2 ?? "";
        }

        /// <summary>
        /// Builds its schema by reflection over ClienteDto's public instance properties, so adding
        /// a property to the DTO adds a column automatically. GetProperties makes no ordering
        /// promise, so these columns are best read by name. Unlike most tables here, rows are left
        /// in the Added state.
        /// </summary>
        private static DataTable ToDataTable(List<ClienteDto> lista)
        {
            var dt = new DataTable();
            var props = typeof(ClienteDto).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in props)
            {
                // DataColumn cannot take a Nullable<T> type, so a property such as int? becomes an
                // int column, and its nulls are stored as DBNull.
                var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                dt.Columns.Add(p.Name, type);
            }

            if (lista != null)
            {
                foreach (var x in lista)
                {
                    var row = dt.NewRow();
                    foreach (var p in props)
                        row[p.Name] = p.GetValue(x) ?? DBNull.Value;
                    dt.Rows.Add(row);
                }
            }

            // No AcceptChanges here, so GetChanges on the result still reports every row as an
            // insert.
            return dt;
        }

        /// <summary>
        /// Common combo layout (Codigo, Nombre, CxC) used by every Cbo method. Null strings become
        /// "", and a null list gives an empty table whose rows, when present, stay in the Added
        /// state.
        /// </summary>
        private static DataTable CboToDataTable(List<ClienteCboDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("CxC", typeof(double));
            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "", x.CxC);
            }
            return dt;
        }

        /// <summary>
        /// Builds an instance from a DTO the caller already holds, without any service call. A null
        /// DTO yields an all-default object.
        /// </summary>
        public static Cliente DesdePreparacion(ClienteDto dto)
        {
            var c = new Cliente();
            if (dto != null)
                c.CopyFrom(dto);
            return c;
        }

        /// <summary>
        /// Returns a one-row table only when the DTO exists and has a non-blank codcliente.
        /// Otherwise it returns an empty table with the full ClienteDto schema, the same shape Top1
        /// gives for a missing record.
        /// </summary>
        internal static DataTable TablaPreparacion(ClienteDto dto)
        {
            var lista = dto != null && !string.IsNullOrWhiteSpace(dto.codcliente)
                ? new List<ClienteDto> { dto }
                : new List<ClienteDto>();
            return ToDataTable(lista);
        }
    }
}
