/*
 * Holds one detail row of a liquidation as mutable properties and moves it to and from the service
 * reached through ServiceLocator.DetalleLiquidacionPr. A row is loaded by CreateAsync or by the
 * three-key constructor, and both copy the looked-up DTO into the properties. Agregar and
 * Modificar then send a snapshot of the current properties, built by ToInputDto. Each operation
 * has an awaitable Async form and a blocking twin that waits with GetAwaiter().GetResult().
 * ObtenerTodos turns the service's generic column/row payload into a DataTable through BuildTabla
 * and UnwrapCelda.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleLiquidacionPr
    {
        public async Task<int> CantRegAsync(int codliquidacion, int codempresa) => await ServiceLocator.DetalleLiquidacionPr.CantReg(codliquidacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The table is named after the class, and its columns come entirely from the payload, so
        /// callers must look them up by the names the service returns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codliquidacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleLiquidacionPr.ObtenerTodos(codliquidacion, codempresa).ConfigureAwait(false);
            return BuildTabla(dto, nameof(DetalleLiquidacionPr));
        }

        /// <summary>
        /// The DTO is built when the call starts, so property changes made while the request is in
        /// flight are not sent.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.DetalleLiquidacionPr.Agregar(ToInputDto()).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.DetalleLiquidacionPr.Modificar(ToInputDto()).ConfigureAwait(false);
        /// <summary>
        /// Only the two keys given as arguments are sent; the instance's own properties, registro
        /// included, are not used.
        /// </summary>
        public async Task EliminarAsync(int codliquidacion, int codempresa) => await ServiceLocator.DetalleLiquidacionPr.Eliminar(codliquidacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Keys are copied from the arguments, not from the DTO, and only when the lookup finds a
        /// row. On null, every property keeps its constructor default, so a missing row looks like
        /// a fresh, empty instance.
        /// </summary>
        async Task InitializeFromApiAsync(int registro, int codliquidacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleLiquidacionPr.CargarPorPK(registro, codliquidacion, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codliquidacion = codliquidacion;
                this.registro = registro;
                this.codempresa = codempresa;
                // Null strings from the DTO become "", so the string properties are not null after
                // loading.
                this.codarticulo = dto.codarticulo ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.cantidad = dto.cantidad;
                this.codmedida = dto.codmedida ?? "";
                this.talla = dto.talla ?? "";
                this.precio = dto.precio;
                this.total = dto.total;
                this.lb_entero = dto.lb_entero;
                this.lb_cola = dto.lb_cola;
                this.kilos = dto.kilos;
                this.clase = dto.clase ?? "";
                this.usuario = dto.usuario ?? "";
                this.estado = dto.estado ?? "";
            }
        }

        /// <summary>
        /// Awaitable alternative to the three-key constructor, which cannot await; it runs the same
        /// lookup and the same mapping.
        /// </summary>
        public static async Task<DetalleLiquidacionPr> CreateAsync(int registro, int codliquidacion, int codempresa)
        {
            var instance = new DetalleLiquidacionPr();
            await instance.InitializeFromApiAsync(registro, codliquidacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codliquidacion { get; set; }
        public int registro { get; set; }
        public int codempresa { get; set; }
        public string codarticulo { get; set; }
        public string codalmacen { get; set; }
        public double cantidad { get; set; }
        public string codmedida { get; set; }
        public string talla { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public double lb_entero { get; set; }
        public double lb_cola { get; set; }
        public string clase { get; set; }
        public double kilos { get; set; }
        /// <summary>
        /// Neither loader fills fecemis2 or fechainc2 from the DTO. They keep the constructor's
        /// fixed default until a caller sets them, and that default is what ToInputDto sends.
        /// </summary>
        public DateTime fecemis2 { get; set; }
        public DateTime fechainc2 { get; set; }
        public string estado { get; set; }
        public string usuario { get; set; }

        /// <summary>
        /// Strings start as "" and numbers as 0, so ToInputDto sends defined values even for an
        /// instance that was never loaded.
        /// </summary>
        public DetalleLiquidacionPr()
        {
            codliquidacion = 0; registro = 0; codempresa = 0;
            codarticulo = ""; codalmacen = "";
            cantidad = 0; codmedida = ""; talla = ""; precio = 0; total = 0;
            lb_entero = 0; lb_cola = 0; kilos = 0; clase = "";
            fecemis2 = new DateTime(2000, 1, 1); fechainc2 = new DateTime(2000, 1, 1);
            usuario = ""; estado = "";
        }

        /// <summary>
        /// Blocks the calling thread until the lookup completes, and GetResult rethrows a failed
        /// task's exception without wrapping it. The mapping below duplicates
        /// InitializeFromApiAsync, so a field added to one must be added to the other.
        /// </summary>
        public DetalleLiquidacionPr(int registro, int codliquidacion, int codempresa) : this()
        {
            var dto = ServiceLocator.DetalleLiquidacionPr.CargarPorPK(registro, codliquidacion, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codliquidacion = codliquidacion;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codarticulo = dto.codarticulo ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.cantidad = dto.cantidad;
                this.codmedida = dto.codmedida ?? "";
                this.talla = dto.talla ?? "";
                this.precio = dto.precio;
                this.total = dto.total;
                this.lb_entero = dto.lb_entero;
                this.lb_cola = dto.lb_cola;
                this.kilos = dto.kilos;
                this.clase = dto.clase ?? "";
                this.usuario = dto.usuario ?? "";
                this.estado = dto.estado ?? "";
            }
        }

        public int CantReg(int codliquidacion, int codempresa) => ServiceLocator.DetalleLiquidacionPr.CantReg(codliquidacion, codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodos(int codliquidacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleLiquidacionPr.ObtenerTodos(codliquidacion, codempresa).GetAwaiter().GetResult();
            return BuildTabla(dto, nameof(DetalleLiquidacionPr));
        }
        public void Agregar() => ServiceLocator.DetalleLiquidacionPr.Agregar(ToInputDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.DetalleLiquidacionPr.Modificar(ToInputDto()).GetAwaiter().GetResult();
        public void Eliminar(int codliquidacion, int codempresa) => ServiceLocator.DetalleLiquidacionPr.Eliminar(codliquidacion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The properties are publicly settable and may have been set to null, so the strings are
        /// coalesced to "" again here before sending.
        /// </summary>
        DetalleLiquidacionPrDto ToInputDto() => new DetalleLiquidacionPrDto
        {
            codliquidacion = codliquidacion,
            registro = registro,
            codempresa = codempresa,
            codarticulo = codarticulo ?? "",
            codalmacen = codalmacen ?? "",
            cantidad = cantidad,
            codmedida = codmedida ?? "",
            talla = talla ?? "",
            precio = precio,
            total = total,
            lb_entero = lb_entero,
            lb_cola = lb_cola,
            clase = clase ?? "",
            kilos = kilos,
            fecemis2 = fecemis2,
            fechainc2 = fechainc2,
            estado = estado ?? "",
            usuario = usuario ?? ""
        };

        // ========= Helper DataTable =========
        static DataTable BuildTabla(GalvefenTablaDto src, string nombre)
        {
            // With no payload or no column list, the result is an empty table without columns.
            // AcceptChanges moves the added rows to the Unchanged state, so the table starts with
            // no pending changes.
            var dt = new DataTable(nombre);
            if (src == null || src.Columnas == null) { dt.AcceptChanges(); return dt; }
            // Every column is typed object, so each cell keeps whatever CLR type UnwrapCelda
            // produced.
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas != null)
            {
                foreach (var fila in src.Filas)
                {
                    var arr = new object[dt.Columns.Count];
                    // Cells are copied by position up to the shorter of the row and the column
                    // list. With 3 columns, a 2-cell row leaves the third cell null, which
                    // Rows.Add stores as the column default, and a 4-cell row drops its fourth
                    // cell.
                    for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++) arr[i] = UnwrapCelda(fila[i]);
                    dt.Rows.Add(arr);
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells deserialized into object arrive as JsonElement. This method converts them to plain
        /// values and maps JSON null to DBNull.Value, which is how DataTable represents a missing
        /// value.
        /// </summary>
        static object UnwrapCelda(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    case JsonValueKind.Number:
                        // Numbers try the narrowest exact type first. For example, 5 becomes long
                        // 5, while 2.5 fails TryGetInt64 and becomes decimal 2.5m. Double, and
                        // finally the raw text, cover values that decimal cannot hold.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        if (je.TryGetDouble(out var db)) return db;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects, arrays and any other kinds are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
