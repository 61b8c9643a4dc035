/*
 * Client-side order entity that holds one order record and sends its service calls to
 * ServiceLocator.Pedido. Most operations come in two forms: an async Task method, and a blocking
 * twin that waits on the same call with GetAwaiter().GetResult(). Loading goes one way: Top1 fills
 * the properties through either CreateAsync or the two-argument constructor. Saving goes the other
 * way, through ToDto for Agregar and Modificar. List queries turn the service's DTOs into
 * DataTables whose columns follow a fixed order; the free-form paginated search instead takes its
 * column names from the server and unwraps each JSON cell into a plain CLR value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class Pedido
    {
        /// <summary>
        /// Returns the count the service gives for codempresa. ConfigureAwait(false), used in every
        /// async method here, lets the continuation run without returning to the caller's
        /// synchronization context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Pedido.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Async form of ObtenerTodosCriterio. Both versions build the same six-column table, so
        /// their column lists have to stay identical.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var lista = await ServiceLocator.Pedido.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            var table = new DataTable();
            // Columns are added in the exact order of the values in each row array below; Rows.Add
            // assigns values by position, so reordering one side without the other puts data in
            // the wrong column or fails the type conversion.
            table.Columns.AddDedup("codpedido", typeof(int));
            table.Columns.AddDedup("fecemis", typeof(DateTime));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("codcliente", typeof(string));
            table.Columns.AddDedup("total", typeof(decimal));
            table.Columns.AddDedup("nombrecliente", typeof(string));
            foreach (var r in lista)
            {
                // A missing fecemis becomes DBNull, and null strings become empty strings. The
                // double total is cast to decimal, which throws OverflowException if the value is
                // NaN, infinite or beyond the decimal range.
                table.Rows.Add(new object[] {
                    r.codpedido,
                    r.fecemis == null ? (object)DBNull.Value : r.fecemis.Value,
                    r.descripcion ?? string.Empty,
                    r.codcliente ?? string.Empty,
                    (decimal)r.total,
                    r.nombrecliente ?? string.Empty });
            }
            // AcceptChanges marks every row Unchanged, so the returned table starts with no
            // pending Added rows.
            table.AcceptChanges();
            return table;
        }

        public async Task<bool> ExisteRegAsync(int codpedido, int codempresa)
        {
            return await ServiceLocator.Pedido.ExisteReg(codpedido, codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            // Sends a snapshot of the current property values built by ToDto; changes made to the
            // properties afterwards are not included.
            await ServiceLocator.Pedido.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Pedido.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            // Like AgregarAsync, it sends whatever the properties hold at this moment, including
            // codpedido and codempresa as the record's keys.
            await ServiceLocator.Pedido.Modificar(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codpedido, int codempresa)
        {
            await ServiceLocator.Pedido.Eliminar(codpedido, codempresa).ConfigureAwait(false);
        }

        public async Task AnularPedidoAsync(int codpedido, int codempresa)
        {
            await ServiceLocator.Pedido.AnularPedido(codpedido, codempresa).ConfigureAwait(false);
        }

        public async Task ProcesarPedidoAsync(int codpedido, int codempresa)
        {
            await ServiceLocator.Pedido.ProcesarPedido(codpedido, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteCotizacionRelacionadoAsync(int codcotizacion, int codempresa)
        {
            return await ServiceLocator.Pedido.ExisteCotizacionRelacionado(codcotizacion, codempresa).ConfigureAwait(false);
        }

        public async Task<PedidoAtomicoResultDto> AgregarPedidoAtomicoAsync(PedidoAtomicoInputDto input)
        {
            // Passes input through unchanged, including null, and returns the service's result
            // DTO.
            return await ServiceLocator.Pedido.AgregarPedidoAtomica(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the requested keys first, so that if Top1 returns null the instance keeps those
        /// keys along with the constructor defaults. When a record is found, every field is
        /// overwritten from the DTO, including the keys, and null strings become empty strings. The
        /// two-argument constructor repeats this same mapping, so a field added to one must be
        /// added to the other.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codpedido, int codempresa)
        {
            this.codpedido = codpedido;
            this.codempresa = codempresa;
            var dto = await ServiceLocator.Pedido.Top1(codpedido, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codpedido = dto.codpedido;
                codcliente = dto.codcliente ?? "";
                codvendedor = dto.codvendedor ?? "";
                fecemis = dto.fecemis;
                fecvenc = dto.fecvenc;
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
                this.codempresa = dto.codempresa;
                status = dto.status ?? "";
                exento = dto.exento;
                numeroplanillaexp = dto.numeroplanillaexp ?? "";
            }
        }

        /// <summary>
        /// Async counterpart of the two-argument constructor, since a constructor cannot await. It
        /// builds an empty instance and then loads it from Top1.
        /// </summary>
        public static async Task<Pedido> CreateAsync(int codpedido, int codempresa)
        {
            var instance = new Pedido();
            await instance.InitializeFromApiAsync1(codpedido, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codpedido { get; set; }
        public string codcliente { get; set; }
        public string codvendedor { get; set; }
        /// <summary>
        /// These fixed default dates stay in place whenever no record is loaded, because the Top1
        /// mapping is the only code in this class that replaces them.
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 1, 1);
        public DateTime fecvenc { get; set; } = new DateTime(1901, 1, 1);
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public string numeroplanillaexp { get; set; }

        /// <summary>
        /// Every string property starts as an empty string, so a fresh instance never exposes null
        /// strings to callers or to ToDto.
        /// </summary>
        public Pedido()
        {
            codcliente = "";
            codvendedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            ordencompra = "";
            status = "";
            numeroplanillaexp = "";
        }

        /// <summary>
        /// Blocks the calling thread until Top1 completes. Exceptions come out directly rather than
        /// wrapped in an AggregateException. If no record is found, the requested keys and the
        /// defaults from this() remain.
        /// </summary>
        public Pedido(int codpedido, int codempresa)
            : this()
        {
            this.codpedido = codpedido;
            this.codempresa = codempresa;

            var dto = ServiceLocator.Pedido.Top1(codpedido, codempresa)
                .GetAwaiter().GetResult();

            if (dto != null)
            {
                this.codpedido = dto.codpedido;
                codcliente = dto.codcliente ?? "";
                codvendedor = dto.codvendedor ?? "";
                fecemis = dto.fecemis;
                fecvenc = dto.fecvenc;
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
                this.codempresa = dto.codempresa;
                status = dto.status ?? "";
                exento = dto.exento;
                numeroplanillaexp = dto.numeroplanillaexp ?? "";
            }
        }

        public int CantReg(int codempresa) =>
            ServiceLocator.Pedido.CantReg(codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Blocking twin of ObtenerTodosCriterioAsync, with the same columns and the same per-row
        /// conversions.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            var lista = ServiceLocator.Pedido.ObtenerTodosCriterio(criterio, codempresa)
                .GetAwaiter().GetResult();

            var table = new DataTable();
            table.Columns.AddDedup("codpedido", typeof(int));
            table.Columns.AddDedup("fecemis", typeof(DateTime));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("codcliente", typeof(string));
            table.Columns.AddDedup("total", typeof(decimal));
            table.Columns.AddDedup("nombrecliente", typeof(string));

            foreach (var r in lista)
            {
                table.Rows.Add(
                    r.codpedido,
                    (object?)r.fecemis ?? DBNull.Value,
                    r.descripcion ?? "",
                    r.codcliente ?? "",
                    (decimal)r.total,
                    r.nombrecliente ?? ""
                );
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// totalpaginas is copied from the service result before the table is built. The table has
        /// 21 typed columns, in the order the values are passed in the loop below.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var r = ServiceLocator.Pedido.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = r.TotalPaginas;

            var table = new DataTable();
            table.Columns.AddDedup("codpedido", typeof(int));
            table.Columns.AddDedup("codcliente", typeof(string));
            table.Columns.AddDedup("codvendedor", typeof(string));
            table.Columns.AddDedup("fecemis", typeof(DateTime));
            table.Columns.AddDedup("fecvenc", typeof(DateTime));
            table.Columns.AddDedup("condpago", typeof(int));
            table.Columns.AddDedup("nrocontrol", typeof(string));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("porcdescuento", typeof(decimal));
            table.Columns.AddDedup("descuento", typeof(decimal));
            table.Columns.AddDedup("subtotal", typeof(decimal));
            table.Columns.AddDedup("impuesto", typeof(decimal));
            table.Columns.AddDedup("otro", typeof(decimal));
            table.Columns.AddDedup("total", typeof(decimal));
            table.Columns.AddDedup("saldo", typeof(decimal));
            table.Columns.AddDedup("impuestostring", typeof(string));
            table.Columns.AddDedup("codempresa", typeof(int));
            table.Columns.AddDedup("ordencompra", typeof(string));
            table.Columns.AddDedup("status", typeof(string));
            table.Columns.AddDedup("exento", typeof(decimal));
            table.Columns.AddDedup("numeroplanillaexp", typeof(string));

            // Every double money field is cast to decimal to fit its decimal column. For example,
            // a subtotal of 150.25 is stored as 150.25m, while NaN or infinity would throw
            // OverflowException.
            foreach (var d in r.Filas)
            {
                table.Rows.Add(
                    d.codpedido,
                    d.codcliente ?? "",
                    d.codvendedor ?? "",
                    d.fecemis,
                    d.fecvenc,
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
                    d.numeroplanillaexp ?? "");
            }
            // Without AcceptChanges, every row would report RowState Added.
            table.AcceptChanges();
            return table;
        }

        public bool ExisteReg(int codpedido, int codempresa) =>
            ServiceLocator.Pedido.ExisteReg(codpedido, codempresa)
                .GetAwaiter().GetResult();

        public void Agregar() =>
            ServiceLocator.Pedido.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa) =>
            ServiceLocator.Pedido.ObtenerNumero(codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// The page and row come straight from the service's position DTO for the given page size;
        /// nothing is computed locally.
        /// </summary>
        public void ObtenerPosicion(int codpedido, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var p = ServiceLocator.Pedido.ObtenerPosicion(codpedido, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = p.Pagina;
            fila = p.Fila;
        }

        public void Modificar() =>
            ServiceLocator.Pedido.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codpedido, int codempresa) =>
            ServiceLocator.Pedido.Eliminar(codpedido, codempresa).GetAwaiter().GetResult();

        public void AnularPedido(int codpedido, int codempresa) =>
            ServiceLocator.Pedido.AnularPedido(codpedido, codempresa).GetAwaiter().GetResult();

        public void ProcesarPedido(int codpedido, int codempresa) =>
            ServiceLocator.Pedido.ProcesarPedido(codpedido, codempresa).GetAwaiter().GetResult();

        public bool ExisteCotizacionRelacionado(int codcotizacion, int codempresa) =>
            ServiceLocator.Pedido.ExisteCotizacionRelacionado(codcotizacion, codempresa)
                .GetAwaiter().GetResult();

        public PedidoAtomicoResultDto AgregarPedidoAtomico(PedidoAtomicoInputDto input) =>
            ServiceLocator.Pedido.AgregarPedidoAtomica(input).GetAwaiter().GetResult();

        /// <summary>
        /// Maps the properties one-to-one onto a new PedidoDto and replaces any null string with an
        /// empty one, so the service never receives null text fields even if a caller has set a
        /// property to null.
        /// </summary>
        private PedidoDto ToDto() => new PedidoDto
        {
            codpedido = codpedido,
            codcliente = codcliente ?? "",
            codvendedor = codvendedor ?? "",
            fecemis = fecemis,
            fecvenc = fecvenc,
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
            numeroplanillaexp = numeroplanillaexp ?? ""
        };

        /// <summary>
        /// Overload for the free-form search: null strsql and strsql2 become empty strings before
        /// being sent. The columns are not fixed here; they come from the server's response.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var input = new PedidoPaginadoBusquedaInputDto
            {
                strsql = strsql ?? "",
                strsql2 = strsql2 ?? "",
                codempresa = codempresa,
                paginasolicitada = paginasolicitada,
                registrospagina = registrospagina
            };
            var tablaDto = ServiceLocator.Pedido.ObtenerTodosPaginadoBusqueda(input).GetAwaiter().GetResult();
            // totalpaginas falls back to 0 when the service returns null, and PaginadoTablaToDt
            // then returns an empty table.
            totalpaginas = tablaDto?.TotalPaginas ?? 0;
            return PaginadoTablaToDt(tablaDto);
        }

        /// <summary>
        /// Creates one object-typed column per name in Columnas, then copies each row cell by cell
        /// after unwrapping it. A null DTO yields a table with no columns and no rows.
        /// </summary>
        private static DataTable PaginadoTablaToDt(PedidoPaginadoTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            // The foreach casts each entry of Filas to List<object>, so an entry of any other type
            // throws InvalidCastException.
            foreach (List<object> row in t.Filas)
            {
                // The array is sized to the column count, so extra cells in a longer row are
                // dropped and a shorter row leaves its trailing slots null.
                var arr = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < row.Count; i++)
                    arr[i] = PaginadoUnwrap(row[i]);
                dt.Rows.Add(arr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts a deserialized cell to a value a DataTable can hold: null and JSON null both
        /// become DBNull, and a value that is not a JsonElement is returned as is.
        /// </summary>
        private static object PaginadoUnwrap(object? v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // A whole number that fits in 64 bits becomes a long; anything else becomes a
                    // double. For example, 42 gives 42L and 12.5 gives 12.5d.
                    case JsonValueKind.Number: return je.TryGetInt64(out var l) ? (object)l : je.GetDouble();
                    // A string that TryGetDateTime accepts becomes a DateTime; any other, such as
                    // "ABC", stays a string.
                    case JsonValueKind.String: return je.TryGetDateTime(out var d) ? (object)d : (je.GetString() ?? "");
                    // Objects, arrays and any other kind keep their raw JSON text.
                    default: return je.GetRawText() ?? "";
                }
            }
            return v;
        }
    }
}
