/*
 * Wraps the mesas service reached through ServiceLocator.Mesas in an object whose public
 * properties hold one mesa's data. Each operation exists twice: an async version that awaits the
 * service, and a synchronous one that blocks on the same call with GetAwaiter().GetResult().
 * Tabular replies arrive as GalvefenTablaDto and pass through ToDtTipado, which unwraps
 * JsonElement cells with Unwrap and builds a DataTable whose column types are inferred from the
 * data. Agregar, Modificar and ModificarEstado read the current property values. The properties
 * must therefore be filled first, through CreateAsync, the loading constructor or by hand.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Fachada cliente para Mesas. Expone variantes async
    /// (CantRegAsync, ObtenerTodosAsync, ExisteRegAsync, etc.) y sus
    /// equivalentes sincrónicos, más <see cref="CreateAsync"/> como factory
    /// cuando se necesita hidratar el POCO con los datos de una mesa.
    /// </summary>
    public class Mesas
    {
        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Mesas.CantRegAsync(codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var dto = await ServiceLocator.Mesas.ObtenerTodosAsync(codempresa).ConfigureAwait(false);
            // The service reply becomes a DataTable; a null reply gives an empty table with no
            // columns.
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerTodos_GridAsync(int codempresa)
        {
            var dto = await ServiceLocator.Mesas.ObtenerTodosGridAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerTodos_SoloPendientesAsync(int codempresa)
        {
            var dto = await ServiceLocator.Mesas.ObtenerTodosSoloPendientesAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerTodosOrdenesAsync(int codempresa)
        {
            var dto = await ServiceLocator.Mesas.ObtenerTodosOrdenesAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerTodosOrdenes_ConOrdenesAsync(int codempresa)
        {
            var dto = await ServiceLocator.Mesas.ObtenerTodosOrdenesConOrdenesAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> CboBancoAsync(int codempresa)
        {
            var dto = await ServiceLocator.Mesas.CboBancoAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<int> ObtenerUltnumAsync(int codempresa) =>
            await ServiceLocator.Mesas.ObtenerUltnumAsync().ConfigureAwait(false);

        public async Task<string> ObtenerUltimoCodAsync(int codempresa)
            => await ServiceLocator.Mesas.ObtenerUltimoCodAsync(codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codmesas)
            => await ServiceLocator.Mesas.ExisteRegAsync(codmesas).ConfigureAwait(false);

        /// <summary>
        /// ToDto copies the properties when the call starts, so changes made to this object
        /// afterwards do not alter the request.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Mesas.AgregarAsync(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Mesas.ModificarAsync(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Only codmesas, estado and codempresa are sent; nombre, codsalon and ordenes play no part
        /// in this request.
        /// </summary>
        public async Task ModificarEstadoAsync()
            => await ServiceLocator.Mesas.ModificarEstadoAsync(codmesas, estado, codempresa).ConfigureAwait(false);

        public async Task EliminarAsync(string codmesas)
            => await ServiceLocator.Mesas.EliminarAsync(codmesas).ConfigureAwait(false);

        // --- Propiedades POCO compartidas entre los ops API-backed ---
        public string codmesas { get; set; }
        public string nombre { get; set; }
        public string estado { get; set; }
        public string codsalon { get; set; }
        public string ordenes { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Every string property starts as "" rather than null; this is also the state kept when a
        /// lookup finds no mesa.
        /// </summary>
        public Mesas()
        {
            codmesas = ""; nombre = ""; estado = "";
            codsalon = ""; ordenes = "";
        }

        /// <summary>
        /// Copies the service's Top1 record into this instance. When the service returns null, the
        /// properties keep their constructor defaults, so a missing mesa yields empty strings and
        /// codempresa 0.
        /// </summary>
        private async Task InitializeFromApiAsync(string codmesas, int codEmpresa)
        {
            var dto = await ServiceLocator.Mesas.Top1Async(codmesas, codEmpresa).ConfigureAwait(false);
            if (dto != null)
            {
                // The this. prefix is needed because the parameter codmesas hides the property of
                // the same name.
                this.codmesas = dto.codmesas;
                nombre = dto.nombre;
                estado = dto.estado;
                ordenes = dto.ordenes;
                codsalon = dto.codsalon;
                codempresa = dto.codempresa;
            }
        }

        /// <summary>
        /// Factory async: construye una <see cref="Mesas"/> hidratada con
        /// los datos de la mesa dada. Uso: <c>var m = await Mesas.CreateAsync(codmesas, codEmpresa);</c>
        /// </summary>
        public static async Task<Mesas> CreateAsync(string codmesas, int codEmpresa)
        {
            // The object is created first and filled afterwards because a constructor cannot
            // await.
            var instance = new Mesas();
            await instance.InitializeFromApiAsync(codmesas, codEmpresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Constructor sincrónico: hidrata el POCO con los datos de la mesa
        /// dada, bloqueando hasta obtener la respuesta. Para lectura sin
        /// bloqueo usar <see cref="CreateAsync"/>.
        /// </summary>
        public Mesas(string codmesas, int codEmpresa) : this()
        {
            // Chaining to the parameterless constructor sets the defaults before this blocking
            // lookup. GetResult rethrows the service's exception directly instead of wrapping it
            // in an AggregateException.
            var mesa = ServiceLocator.Mesas.Top1Async(codmesas, codEmpresa).GetAwaiter().GetResult();
            if (mesa != null)
            {
                this.codmesas = mesa.codmesas;
                nombre = mesa.nombre;
                estado = mesa.estado;
                ordenes = mesa.ordenes;
                codsalon = mesa.codsalon;
                codempresa = mesa.codempresa;
            }
        }

        /// <summary>
        /// The synchronous counterparts from here on each block the calling thread until the
        /// matching async service call finishes, then return or throw what it produced.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.Mesas.CantRegAsync(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
            => ToDtTipado(ServiceLocator.Mesas.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodos_Grid(int codempresa)
            => ToDtTipado(ServiceLocator.Mesas.ObtenerTodosGridAsync(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodos_SoloPendientes(int codempresa)
            => ToDtTipado(ServiceLocator.Mesas.ObtenerTodosSoloPendientesAsync(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosOrdenes(int codempresa)
            => ToDtTipado(ServiceLocator.Mesas.ObtenerTodosOrdenesAsync(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosOrdenes_ConOrdenes(int codempresa)
            => ToDtTipado(ServiceLocator.Mesas.ObtenerTodosOrdenesConOrdenesAsync(codempresa).GetAwaiter().GetResult());

        public DataTable CboBanco(int codempresa)
            => ToDtTipado(ServiceLocator.Mesas.CboBancoAsync(codempresa).GetAwaiter().GetResult());

        public int ObtenerUltnum(int codempresa)
            => ServiceLocator.Mesas.ObtenerUltnumAsync().GetAwaiter().GetResult();

        public string ObtenerUltimoCod(int codempresa)
            => ServiceLocator.Mesas.ObtenerUltimoCodAsync(codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(string codmesas)
            => ServiceLocator.Mesas.ExisteRegAsync(codmesas).GetAwaiter().GetResult();

        public void Agregar()
            => ServiceLocator.Mesas.AgregarAsync(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.Mesas.ModificarAsync(ToDto()).GetAwaiter().GetResult();

        public void ModificarEstado()
            => ServiceLocator.Mesas.ModificarEstadoAsync(codmesas, estado, codempresa).GetAwaiter().GetResult();

        public void Eliminar(string codmesas)
            => ServiceLocator.Mesas.EliminarAsync(codmesas).GetAwaiter().GetResult();

        // ---------------------------------------------------------------
        // Conversiones POCO <-> DTO internas
        // ---------------------------------------------------------------
        private MesasDto ToDto() => new MesasDto
        {
            codmesas = codmesas,
            nombre = nombre,
            estado = estado,
            codsalon = codsalon,
            ordenes = ordenes,
            codempresa = codempresa
        };

        // ---------------------------------------------------------------
        // GalvefenTablaDto -> DataTable
        // ---------------------------------------------------------------
        private static DataTable ToDt(Entidades.Contracts.Dtos.GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Builds the table in two passes. Every row is first unwrapped into an array of exactly n
        /// cells. Each column's type is then chosen from those values, and only after that are the
        /// columns and rows added. This order matters because a column's DataType cannot be changed
        /// once the column holds data.
        /// </summary>
        private static DataTable ToDtTipado(Entidades.Contracts.Dtos.GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            int n = dto.Columnas.Count;
            var valoresCrudos = new System.Collections.Generic.List<object?[]>();
            foreach (var fila in dto.Filas)
            {
                var arr = new object?[n];
                // Rows shorter than the column list leave their trailing cells null, which become
                // DBNull below; cells beyond the column count are dropped.
                for (int i = 0; i < n && i < fila.Count; i++)
                    arr[i] = Unwrap(fila[i]);
                valoresCrudos.Add(arr);
            }
            // Only the first non-null value in a column decides its type. It is string if that
            // value is a string or if the column is entirely null, otherwise object. For example,
            // [null, "A"] gives string, [null, 5] gives object because 5 unwraps to a long, and
            // [null, null] gives string.
            for (int i = 0; i < n; i++)
            {
                bool esString = false;
                bool encontroNoNulo = false;
                foreach (var arr in valoresCrudos)
                {
                    var v = arr[i];
                    if (v == null) continue;
                    encontroNoNulo = true;
                    esString = v is string;
                    break;
                }
                var tipo = (esString || !encontroNoNulo) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(dto.Columnas[i], tipo);
            }
            foreach (var arr in valoresCrudos)
            {
                var row = dt.NewRow();
                for (int i = 0; i < n && i < arr.Length; i++)
                    row[i] = arr[i] ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every added row Unchanged, so consumers that track RowState see a table with
            // no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts a System.Text.Json cell into a plain CLR value; anything that is not a
        /// JsonElement is returned untouched.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v is System.Text.Json.JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = el.GetString();
                        // A string that TryGetDateTime accepts comes back as a DateTime rather
                        // than text, which in turn makes ToDtTipado type that column as object.
                        return el.TryGetDateTime(out var dt) ? (object?)dt : s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come back as long, so 42 becomes 42L. A value of 3.5 fails the
                        // Int64 check and becomes the double 3.5. Raw JSON text is the last
                        // resort.
                        return el.TryGetInt64(out var l) ? (object?)l : el.TryGetDouble(out var d) ? (object?)d : el.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects, arrays and undefined values are returned as their raw JSON text.
                    default: return el.GetRawText();
                }
            }
            return v;
        }
    }
}
