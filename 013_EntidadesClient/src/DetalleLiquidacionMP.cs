/*
 * Wraps the DetalleLiquidacionMP service in two call styles: awaitable methods and blocking
 * instance members. Lists come back as a generic table DTO of column names and rows. BuildTabla
 * turns that into a DataTable whose columns are all typed object, and UnwrapCelda converts each
 * JSON cell into a CLR value. Writes send the public properties through ToInputDto, while single
 * records load through CargarPorPK, either in the blocking constructor or in CreateAsync.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleLiquidacionMP
    {
        #region ========== ASYNC (USAR EN WEB) ==========

        public async Task<int> CantRegAsync(int codliquidacion, int codempresa)
        {
            return await ServiceLocator.DetalleLiquidacionMP
                .CantReg(codliquidacion, codempresa)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The column names come from the response, not from this class, so the table layout
        /// follows whatever columns the service returns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codliquidacion, int codempresa)
        {
            var src = await ServiceLocator.DetalleLiquidacionMP
                .ObtenerTodos(codliquidacion, codempresa)
                .ConfigureAwait(false);
            return BuildTabla(src, "DetalleLiquidacionMP");
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleLiquidacionMP
                .Agregar(ToInputDto())
                .ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.DetalleLiquidacionMP
                .Modificar(ToInputDto())
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Only the codliquidacion and company codes are passed; the instance's registro is not
        /// sent.
        /// </summary>
        public async Task EliminarAsync(int codliquidacion, int codempresa)
        {
            await ServiceLocator.DetalleLiquidacionMP
                .Eliminar(codliquidacion, codempresa)
                .ConfigureAwait(false);
        }

        #endregion

        #region ========== INSTANCE (USAR EN WINFORMS) ==========

        /// <summary>
        /// These keys travel with every write through ToInputDto, and they stay 0 when a load finds
        /// no record.
        /// </summary>
        public int codliquidacion { get; set; } = 0;
        public int registro { get; set; } = 0;
        public int codempresa { get; set; } = 0;

        public string codarticulo { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public double cantidad { get; set; } = 0;
        public string codmedida { get; set; } = "";
        public string talla { get; set; } = "";
        public double precio { get; set; } = 0;
        public double total { get; set; } = 0;
        public double lb_entero { get; set; } = 0;
        public double lb_cola { get; set; } = 0;
        public string clase { get; set; } = "";
        public DateTime fecemis2 { get; set; }  = new DateTime(2000,1,1);
        public DateTime fechainc2 { get; set; }  = new DateTime(2000,1,1);
        public string estado { get; set; } = "";
        public string usuario { get; set; } = "";

        public DetalleLiquidacionMP() { }

        /// <summary>
        /// Blocks on CargarPorPK, and a null result leaves every property at its default: (3, 7, 1)
        /// with no match leaves codliquidacion at 0.
        /// </summary>
        public DetalleLiquidacionMP(int registro, int codliquidacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleLiquidacionMP
                .CargarPorPK(registro, codliquidacion, codempresa)
                .GetAwaiter().GetResult();

            if (dto != null)
            {
                
                this.codliquidacion = codliquidacion;
                this.registro = registro;
                this.codempresa = codempresa;

                codarticulo = dto.codarticulo ?? "";
                codalmacen = dto.codalmacen ?? "";
                cantidad = dto.cantidad;
                codmedida = dto.codmedida ?? "";
                talla = dto.talla ?? "";
                precio = dto.precio;
                total = dto.total;
                lb_entero = dto.lb_entero;
                lb_cola = dto.lb_cola;
                clase = dto.clase ?? "";

                fecemis2 = dto.fecemis2;
                fechainc2 = dto.fechainc2;
                usuario = dto.usuario ?? "";
                estado = dto.estado ?? "";
            }
        }

        public int CantReg(int codliquidacion, int codempresa)
        {
            return ServiceLocator.DetalleLiquidacionMP
                .CantReg(codliquidacion, codempresa)
                .GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codliquidacion, int codempresa)
        {
            var src = ServiceLocator.DetalleLiquidacionMP
                .ObtenerTodos(codliquidacion, codempresa)
                .GetAwaiter().GetResult();
            return BuildTabla(src, "DetalleLiquidacionMP");
        }

        public void Agregar()
        {
            ServiceLocator.DetalleLiquidacionMP
                .Agregar(ToInputDto())
                .GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.DetalleLiquidacionMP
                .Modificar(ToInputDto())
                .GetAwaiter().GetResult();
        }

        public void Eliminar(int codliquidacion, int codempresa)
        {
            ServiceLocator.DetalleLiquidacionMP
                .Eliminar(codliquidacion, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Snapshot of every property for Agregar and Modificar, with null strings turned into
        /// empty strings.
        /// </summary>
        private DetalleLiquidacionMPDto ToInputDto()
        {
            return new DetalleLiquidacionMPDto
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

                fecemis2 = fecemis2,
                fechainc2 = fechainc2,
                estado = estado ?? "",
                usuario = usuario ?? ""
            };
        }

        /// <summary>
        /// Async alternative to the loading constructor; it returns once InitializeFromApiAsync has
        /// copied the record, or with defaults if there was none.
        /// </summary>
        public static async Task<DetalleLiquidacionMP> CreateAsync(int registro, int codliquidacion, int codempresa)
        {
            var instance = new DetalleLiquidacionMP();
            await instance.InitializeFromApiAsync(registro, codliquidacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Repeats the loading constructor's field copy, so the two must be kept in step when a
        /// property is added.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codliquidacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleLiquidacionMP
                .CargarPorPK(registro, codliquidacion, codempresa)
                .ConfigureAwait(false);

            if (dto != null)
            {
                this.codliquidacion = codliquidacion;
                this.registro = registro;
                this.codempresa = codempresa;

                codarticulo = dto.codarticulo ?? "";
                codalmacen = dto.codalmacen ?? "";
                cantidad = dto.cantidad;
                codmedida = dto.codmedida ?? "";
                talla = dto.talla ?? "";
                precio = dto.precio;
                total = dto.total;
                lb_entero = dto.lb_entero;
                lb_cola = dto.lb_cola;
                clase = dto.clase ?? "";

                fecemis2 = dto.fecemis2;
                fechainc2 = dto.fechainc2;
                usuario = dto.usuario ?? "";
                estado = dto.estado ?? "";
            }
        }

        /// <summary>
        /// A null source or column list yields an empty table with no columns, and a null row list
        /// yields the columns with no rows.
        /// </summary>
        private static DataTable BuildTabla(GalvefenTablaDto src, string nombre)
        {
            var dt = new DataTable(nombre);
            if (src == null || src.Columnas == null) { dt.AcceptChanges(); return dt; }
            // Typing the columns as object lets each cell keep whatever CLR type UnwrapCelda gives
            // it, so one column can hold a long in one row and a string in another.
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas != null)
                foreach (var fila in src.Filas)
                {
                    // Each row array is sized to the table's columns and filled up to the shorter
                    // length. With four columns, a three-cell row leaves its last entry null and a
                    // five-cell row drops its fifth cell.
                    var arr = new object[dt.Columns.Count];
                    for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                        arr[i] = UnwrapCelda(fila[i]);
                    dt.Rows.Add(arr);
                }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells deserialized into object arrive as JsonElement, which this unpacks into plain
        /// values; both null and JSON null become DBNull.Value.
        /// </summary>
        private static object UnwrapCelda(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    // Tries long, then decimal, then double. 42 becomes 42L; 3.5 fails Int64 and
                    // becomes decimal 3.5; 1e30 exceeds decimal's range and becomes a double.
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        if (je.TryGetDouble(out var dd)) return dd;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects, arrays and other kinds are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            // Values that are not JsonElement pass through unchanged.
            return v;
        }

        #endregion
    }
}
