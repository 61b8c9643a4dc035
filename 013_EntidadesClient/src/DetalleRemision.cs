/*
 * Wraps the remision-detail service from ServiceLocator.DetalleRemision in a row-like object that
 * callers can load, save, update or delete. Every operation comes twice: an async method, and a
 * synchronous twin that blocks on the same service call. List calls return DTO lists, which are
 * copied into DataTables with a fixed column order, empty text in place of null strings, and rows
 * marked unchanged. A single row loads through CreateAsync or the blocking three-argument
 * constructor; both start from the parameterless defaults and overwrite them only when the service
 * finds the row.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleRemision
    {
        /// <summary>
        /// The service takes an int, so codremision arrives as a long but is narrowed by a cast;
        /// callers must pass a value within the int range.
        /// </summary>
        public async Task<int> CantRegAsync(long codremision, int codempresa)
        {
            return await ServiceLocator.DetalleRemision.CantReg((int)codremision, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Rows.Add fills columns by position, so the columns are created in the same order as the
        /// Rows.Add arguments below. Reordering one without the other puts values under the wrong
        /// column or breaks the type conversion.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(long codremision, int codempresa)
        {
            var lista = await ServiceLocator.DetalleRemision.ObtenerTodos((int)codremision, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("lote", typeof(string));
            // Null strings from the DTO become empty strings, so those cells hold empty text
            // rather than DBNull; numeric fields are copied as they are.
            foreach (var row in lista)
                dt.Rows.Add(
                    row.codarticulo ?? "",
                    row.nombrearticulo ?? "",
                    row.codmedida ?? "",
                    row.cantidad,
                    row.registro,
                    row.tipoorigen ?? "",
                    row.nroorigen,
                    row.renglonorigen,
                    row.pendiente,
                    row.lote ?? "");
            // AcceptChanges marks every added row Unchanged, so the returned table reports no
            // pending changes until the caller edits it.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Follows the ObtenerTodosAsync pattern for the search view, with a narrower column set
        /// led by registro and a decimal seleccion column; the argument order again mirrors the
        /// column order.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(long codremision, int codempresa)
        {
            var lista = await ServiceLocator.DetalleRemision.ObtenerTodosParaBuscar((int)codremision, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            foreach (var row in lista)
                dt.Rows.Add(
                    row.registro,
                    row.seleccion,
                    row.codarticulo ?? "",
                    row.nombrearticulo ?? "",
                    row.codmedida ?? "",
                    row.cantidad,
                    row.pendiente);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Unlike the other calls, codremision is passed here as a string and handed to the service
        /// as given.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codremision, int codempresa)
        {
            return await ServiceLocator.DetalleRemision.ExisteReg(registro, codremision, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends whatever the properties hold at call time, with no reload from the service; key
        /// fields left at their constructor defaults go out as zero.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleRemision.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.DetalleRemision.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Only codremision and codempresa are sent; no registro is passed, and the instance's own
        /// properties are not used.
        /// </summary>
        public async Task EliminarAsync(long codremision, int codempresa)
        {
            await ServiceLocator.DetalleRemision.Eliminar((int)codremision, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// When Top1 returns null, every property stays as it was, so a new instance keeps the
        /// constructor defaults, including registro 0; that is how a caller can tell the row was
        /// not found. The key properties are copied from the arguments, not from the returned DTO.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codremision, int codempresa)
        {
            var d = await ServiceLocator.DetalleRemision.Top1(registro, codremision, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                codarticulo = d.codarticulo ?? "";
                cantidad = d.cantidad;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codremision = codremision;
                codmedida = d.codmedida ?? "";
                tipoorigen = d.tipoorigen ?? "";
                nroorigen = d.nroorigen;
                renglonorigen = d.renglonorigen;
                pendiente = d.pendiente;
                lote = d.lote ?? "";
            }
        }

        /// <summary>
        /// Async counterpart of the three-argument constructor: creates a default instance, then
        /// awaits the lookup, so no thread blocks while the row loads.
        /// </summary>
        public static async Task<DetalleRemision> CreateAsync(int registro, int codremision, int codempresa)
        {
            var instance = new DetalleRemision();
            await instance.InitializeFromApiAsync1(registro, codremision, codempresa).ConfigureAwait(false);
            return instance;
        }

        public string codarticulo { get; set; }
        public decimal cantidad { get; set; }
        public int registro { get; set; }
        public long codremision { get; set; }
        public string codmedida { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public decimal pendiente { get; set; }
        public string lote { get; set; }

        /// <summary>
        /// Starts every string empty and every number at zero; both loading paths rely on these
        /// values as the not-found state.
        /// </summary>
        public DetalleRemision()
        {
            codarticulo = "";
            cantidad = 0;
            registro = 0;
            codremision = 0;
            codmedida = "";
            codempresa = 0;
            tipoorigen = "";
            nroorigen = 0;
            renglonorigen = 0;
            pendiente = 0;
            lote = "";
        }

        /// <summary>
        /// Chains to the parameterless constructor for defaults, then waits on Top1 with
        /// GetAwaiter().GetResult(). That holds the calling thread until the request finishes and
        /// rethrows the task's exception directly, not wrapped in an AggregateException. The field
        /// mapping duplicates InitializeFromApiAsync1, so a mapping change must be made in both
        /// places.
        /// </summary>
        public DetalleRemision(int registro, int codremision, int codempresa) : this()
        {
            var d = ServiceLocator.DetalleRemision.Top1(registro, codremision, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                codarticulo = d.codarticulo ?? "";
                cantidad = d.cantidad;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codremision = codremision;
                codmedida = d.codmedida ?? "";
                tipoorigen = d.tipoorigen ?? "";
                nroorigen = d.nroorigen;
                renglonorigen = d.renglonorigen;
                pendiente = d.pendiente;
                lote = d.lote ?? "";
            }
        }

        /// <summary>
        /// The synchronous methods from here on mirror the async ones one for one, blocking on the
        /// same service call instead of awaiting it.
        /// </summary>
        public int CantReg(long codremision, int codempresa)
        {
            return ServiceLocator.DetalleRemision.CantReg((int)codremision, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The column order and null handling match ObtenerTodosAsync, and the two must be kept in
        /// step.
        /// </summary>
        public DataTable ObtenerTodos(long codremision, int codempresa)
        {
            var lista = ServiceLocator.DetalleRemision.ObtenerTodos((int)codremision, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("lote", typeof(string));
            foreach (var row in lista)
                dt.Rows.Add(
                    row.codarticulo ?? "",
                    row.nombrearticulo ?? "",
                    row.codmedida ?? "",
                    row.cantidad,
                    row.registro,
                    row.tipoorigen ?? "",
                    row.nroorigen,
                    row.renglonorigen,
                    row.pendiente,
                    row.lote ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosParaBuscar(long codremision, int codempresa)
        {
            var lista = ServiceLocator.DetalleRemision.ObtenerTodosParaBuscar((int)codremision, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            foreach (var row in lista)
                dt.Rows.Add(
                    row.registro,
                    row.seleccion,
                    row.codarticulo ?? "",
                    row.nombrearticulo ?? "",
                    row.codmedida ?? "",
                    row.cantidad,
                    row.pendiente);
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int registro, string codremision, int codempresa)
        {
            return ServiceLocator.DetalleRemision.ExisteReg(registro, codremision, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.DetalleRemision.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.DetalleRemision.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(long codremision, int codempresa)
        {
            ServiceLocator.DetalleRemision.Eliminar((int)codremision, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Maps the properties to the transport DTO and replaces null strings with empty ones, so a
        /// caller who set a string property to null still sends a value. codremision is narrowed
        /// from long to int here as well.
        /// </summary>
        private DetalleRemisionDto ToDto()
        {
            return new DetalleRemisionDto
            {
                codarticulo = codarticulo ?? "",
                cantidad = cantidad,
                registro = registro,
                codremision = (int)codremision,
                codempresa = codempresa,
                codmedida = codmedida ?? "",
                tipoorigen = tipoorigen ?? "",
                nroorigen = nroorigen,
                renglonorigen = renglonorigen,
                pendiente = pendiente,
                lote = lote ?? "",
            };
        }
    }
}
