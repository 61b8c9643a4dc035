/*
 * Client-side object for one DetalleGuiaRecepcion row, plus a loader that turns a generic table
 * payload into a DataTable. Reads and writes go through ServiceLocator.DetalleGuiaRecepcion, each
 * in an awaited Async form and a blocking form. ObtenerTodos receives a GalvefenTablaDto of column
 * names and loosely typed rows. BuildTabla creates object-typed columns from it, and UnwrapCelda
 * turns each JSON cell into a plain .NET value. Single rows load by three keys through CreateAsync
 * or the three-argument constructor, and writes send the properties through ToInputDto.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente para detalle de guía. Delegado a la API REST (/api/detalle-guia-recepcion).
    /// </summary>
    public class DetalleGuiaRecepcion
    {
        public async Task<DataTable> ObtenerTodosAsync(int codguia, int codempresa)
        {
            var t = await ServiceLocator.DetalleGuiaRecepcion.ObtenerTodos(codguia, codempresa).ConfigureAwait(false);
            // This name becomes the TableName of the returned DataTable.
            return BuildTabla(t, "detalleGuiarecepcion");
        }

        public async Task AgregarAsync() => await ServiceLocator.DetalleGuiaRecepcion.Agregar(ToInputDto()).ConfigureAwait(false);

        public async Task ModificarAsync() => await ServiceLocator.DetalleGuiaRecepcion.Modificar(ToInputDto()).ConfigureAwait(false);

        /// <summary>
        /// Sends only the guía and company codes; registro is not part of the request.
        /// </summary>
        public async Task EliminarAsync(int codguia, int codempresa) => await ServiceLocator.DetalleGuiaRecepcion.Eliminar(codguia, codempresa).ConfigureAwait(false);

        public int codguia { get; set; }
        public int codempresa { get; set; }
        public int registro { get; set; }
        public string codarticulo { get; set; }
        public string gramos { get; set; }
        public string codmedida { get; set; }
        public double factor { get; set; }
        public string talla { get; set; }
        public string piscina { get; set; }
        public double cantidad { get; set; }
        public string certificacion { get; set; }

        /// <summary>
        /// Leaves every string property null and every number zero; ToInputDto sends those nulls as
        /// empty strings.
        /// </summary>
        public DetalleGuiaRecepcion()
        {
        }

        /// <summary>
        /// Copies a found row. When the lookup returns null even the key properties stay unset, so
        /// CreateAsync for a missing row returns codguia, codempresa and registro at zero with null
        /// strings.
        /// </summary>
        private async Task InitializeFromApiAsync(int codguia, int codempresa, int registro)
        {
            var dto = await ServiceLocator.DetalleGuiaRecepcion.CargarPorPK(codguia, codempresa, registro).ConfigureAwait(false);
            if (dto != null)
            {
                this.codguia = codguia; this.codempresa = codempresa; this.registro = registro;
                codarticulo = dto.codarticulo ?? ""; gramos = dto.gramos ?? ""; codmedida = dto.codmedida ?? "";
                factor = dto.factor; talla = dto.talla ?? ""; piscina = dto.piscina ?? "";
                cantidad = dto.cantidad; certificacion = dto.certificacion ?? "";
            }
        }

        public static async Task<DetalleGuiaRecepcion> CreateAsync(int codguia, int codempresa, int registro)
        {
            var instance = new DetalleGuiaRecepcion();
            await instance.InitializeFromApiAsync(codguia, codempresa, registro).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Blocking equivalent of CreateAsync with the same copy logic, but it does not chain to a
        /// constructor that sets defaults; keep the two copies in step.
        /// </summary>
        public DetalleGuiaRecepcion(int codguia, int codempresa, int registro)
        {
            var dto = ServiceLocator.DetalleGuiaRecepcion.CargarPorPK(codguia, codempresa, registro).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codguia = codguia; this.codempresa = codempresa; this.registro = registro;
                codarticulo = dto.codarticulo ?? ""; gramos = dto.gramos ?? ""; codmedida = dto.codmedida ?? "";
                factor = dto.factor; talla = dto.talla ?? ""; piscina = dto.piscina ?? "";
                cantidad = dto.cantidad; certificacion = dto.certificacion ?? "";
            }
        }

        public DataTable ObtenerTodos(int codguia, int codempresa)
        {
            var t = ServiceLocator.DetalleGuiaRecepcion.ObtenerTodos(codguia, codempresa).GetAwaiter().GetResult();
            return BuildTabla(t, "detalleGuiarecepcion");
        }

        public void Agregar() => ServiceLocator.DetalleGuiaRecepcion.Agregar(ToInputDto()).GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.DetalleGuiaRecepcion.Modificar(ToInputDto()).GetAwaiter().GetResult();

        public void Eliminar(int codguia, int codempresa) => ServiceLocator.DetalleGuiaRecepcion.Eliminar(codguia, codempresa).GetAwaiter().GetResult();

        private DetalleGuiaRecepcionDto ToInputDto()
        {
            return new DetalleGuiaRecepcionDto
            {
                codguia = codguia, codempresa = codempresa, registro = registro,
                codarticulo = codarticulo ?? "", gramos = gramos ?? "", codmedida = codmedida ?? "",
                factor = factor, talla = talla ?? "", piscina = piscina ?? "", cantidad = cantidad, certificacion = certificacion ?? ""
            };
        }

        /// <summary>
        /// Returns a named table with no columns when the payload or its column list is null; with
        /// columns but a null Filas, the table has columns and no rows.
        /// </summary>
        private static DataTable BuildTabla(GalvefenTablaDto src, string nombre)
        {
            var tmp = new DataTable(nombre);
            if (src == null || src.Columnas == null) { tmp.AcceptChanges(); return tmp; }
            // Every column is typed object, so one column may hold long, decimal, string or bool
            // values in different rows.
            foreach (var c in src.Columnas) tmp.Columns.AddDedup(c, typeof(object));
            if (src.Filas != null)
                foreach (var row in src.Filas)
                {
                    var arr = new object[tmp.Columns.Count];
                    // Stops at the shorter of the two lengths: with three columns, a two-cell row
                    // leaves the third array slot null, and a four-cell row has its fourth cell
                    // dropped.
                    for (int i = 0; i < tmp.Columns.Count && i < row.Count; i++)
                        arr[i] = UnwrapCelda(row[i]);
                    tmp.Rows.Add(arr);
                }
            tmp.AcceptChanges();
            return tmp;
        }

        /// <summary>
        /// Turns one cell into a value a DataTable can store. Null and JSON null become
        /// DBNull.Value, and JSON strings and booleans become their .NET types. Anything that is
        /// not a JsonElement passes through unchanged.
        /// </summary>
        private static object UnwrapCelda(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    // Numbers try the exact types first: 42 becomes long 42, and 3.5 fails
                    // TryGetInt64 and becomes decimal 3.5. A value neither type can hold falls to
                    // double, and only then to raw text.
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        if (je.TryGetDouble(out var dbl)) return dbl;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects and arrays are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
