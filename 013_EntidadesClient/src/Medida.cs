/*
 * Wraps the ServiceLocator.Medida service in two parallel APIs. The Async methods await the
 * service, and their synchronous twins block on the same calls with GetAwaiter().GetResult().
 * Listing calls are copied into DataTables of string columns, with null fields replaced by "" and
 * AcceptChanges called so every row starts Unchanged. An instance also carries codmedida,
 * descripcion and codempresa. Agregar and Modificar build their MedidaDto from those properties,
 * so they must be set first, or loaded through CreateAsync or the two-argument constructor.
 * Loading goes through Top1, and a miss resets all three to "", "" and 0.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Fachada de medidas sobre ServiceLocator.Medida; devuelve los listados como DataTable.
    /// </summary>
    public class Medida
    {
        /// <summary>
        /// These members pass straight through; ConfigureAwait(false) avoids resuming on the
        /// caller's captured context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa) =>
            await ServiceLocator.Medida.CantReg(codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codmedida, int codempresa) =>
            await ServiceLocator.Medida.ExisteReg(codmedida, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteDescripcionAsync(string descripcion, int codempresa) =>
            await ServiceLocator.Medida.ExisteDescripcion(descripcion, codempresa).ConfigureAwait(false);

        public async Task<bool> ExistenMovimientosAsync(string codmedida, int codempresa) =>
            await ServiceLocator.Medida.ExistenMovimientos(codmedida, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerCodMedidaAsync(string nombre, int codempresa) =>
            await ServiceLocator.Medida.ObtenerCodMedida(nombre, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Rows.Add maps values by position, so the order codmedida, descripcion, descripcionmedida
        /// in the loop must match the column order above.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.Medida.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionmedida", typeof(string));
            // The list is iterated directly, so the service must return a non-null list; an empty
            // list yields a table with columns and no rows.
            foreach (var r in lista)
                dt.Rows.Add(r.codmedida ?? "", r.descripcion ?? "", r.descripcionmedida ?? "");
            // Marks the loaded rows Unchanged so that GetChanges or a data adapter later sees only
            // edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The POS listing has just two columns and no descripcionmedida.
        /// </summary>
        public async Task<DataTable> ObtenerTodosPOSAsync(int codempresa)
        {
            var lista = await ServiceLocator.Medida.ObtenerTodosPOS(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.codmedida ?? "", r.descripcion ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The combo table uses the column names Codigo and Nombre instead of the field names, so
        /// code binding by column name must use these.
        /// </summary>
        public async Task<DataTable> CboMedidaAsync(int codempresa)
        {
            var lista = await ServiceLocator.Medida.CboMedida(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The DTO comes from the instance properties: null strings become "" and an unset
        /// codempresa is sent as 0.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.Medida.Agregar(new MedidaDto
            {
                codmedida = this.codmedida ?? "",
                descripcion = this.descripcion ?? "",
                codempresa = this.codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same DTO shape as AgregarAsync, so the properties must hold the full record
        /// before the call.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Medida.Modificar(new MedidaDto
            {
                codmedida = this.codmedida ?? "",
                descripcion = this.descripcion ?? "",
                codempresa = this.codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Ignores instance state; the key comes only from the arguments.
        /// </summary>
        public async Task EliminarAsync(string codmedida, int codempresa) =>
            await ServiceLocator.Medida.Eliminar(codmedida, codempresa).ConfigureAwait(false);

        /// <summary>
        /// codigo and nombre pass through as given, nulls included, unlike the "" substitution in
        /// AgregarAsync.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string codigo, string nombre, bool descripcionContiene)
        {
            var lista = await ServiceLocator.Medida.Buscar(new MedidaBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionmedida", typeof(string));
            foreach (var r in lista)
                dt.Rows.Add(r.codmedida ?? "", r.descripcion ?? "", r.descripcionmedida ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// On a hit, codmedida keeps the requested value while descripcion and codempresa come from
        /// the DTO. For example, Top1("KG", 1) returning descripcion "Kilogramo" leaves "KG",
        /// "Kilogramo" and the DTO's codempresa. A miss leaves an empty instance rather than the
        /// requested key.
        /// </summary>
        private async Task InitializeFromApiAsync(string codmedida, int codempresa)
        {
            var dto = await ServiceLocator.Medida.Top1(codmedida, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codmedida = codmedida;
                this.descripcion = dto.descripcion ?? "";
                this.codempresa = dto.codempresa;
            }
            else
            {
                this.codmedida = "";
                this.descripcion = "";
                this.codempresa = 0;
            }
        }

        /// <summary>
        /// A static factory is used because a constructor cannot await the Top1 load.
        /// </summary>
        public static async Task<Medida> CreateAsync(string codmedida, int codempresa)
        {
            var instance = new Medida();
            await instance.InitializeFromApiAsync(codmedida, codempresa).ConfigureAwait(false);
            return instance;
        }

        // --- Compatibilidad con código existente (propiedades + constructor por fila) ---
        public string codmedida { get; set; }
        /// <summary>
        /// The values that Agregar and Modificar send; the loaders fill them.
        /// </summary>
        public string descripcion { get; set; }
        public int codempresa { get; set; }

        /// <summary>Constructor vacío (ej. Medida m = new Medida()). Usá el método estático CreateAsync para cargar desde la API.</summary>
        public Medida() { }

        /// <summary>
        /// This is the blocking counterpart of CreateAsync, with the same hit and miss mapping;
        /// GetAwaiter().GetResult() rethrows the service's original exception rather than an
        /// AggregateException.
        /// </summary>
        public Medida(string codmedida, int codempresa)
        {
            var dto = ServiceLocator.Medida.Top1(codmedida, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codmedida = codmedida;
                this.descripcion = dto.descripcion ?? "";
                this.codempresa = dto.codempresa;
            }
            else
            {
                this.codmedida = "";
                this.descripcion = "";
                this.codempresa = 0;
            }
        }

        /// <summary>
        /// The synchronous members mirror the Async ones call for call and block until the service
        /// task completes.
        /// </summary>
        public int CantReg(int codempresa) =>
            ServiceLocator.Medida.CantReg(codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(string codmedida, int codempresa) =>
            ServiceLocator.Medida.ExisteReg(codmedida, codempresa).GetAwaiter().GetResult();

        public bool ExisteDescripcion(string descripcion, int codempresa) =>
            ServiceLocator.Medida.ExisteDescripcion(descripcion, codempresa).GetAwaiter().GetResult();

        public bool ExistenMovimientos(string codmedida, int codempresa) =>
            ServiceLocator.Medida.ExistenMovimientos(codmedida, codempresa).GetAwaiter().GetResult();

        public string ObtenerCodMedida(string nombre, int codempresa) =>
            ServiceLocator.Medida.ObtenerCodMedida(nombre, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Builds the same table shape as ObtenerTodosAsync, so a column change has to be made in
        /// both.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var items = ServiceLocator.Medida.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("codmedida", typeof(string));
            tabla.Columns.AddDedup("descripcion", typeof(string));
            tabla.Columns.AddDedup("descripcionmedida", typeof(string));
            foreach (var item in items)
                tabla.Rows.Add(item.codmedida ?? "", item.descripcion ?? "", item.descripcionmedida ?? "");
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Mirrors ObtenerTodosPOSAsync with the same two columns.
        /// </summary>
        public DataTable ObtenerTodosPOS(int codempresa)
        {
            var items = ServiceLocator.Medida.ObtenerTodosPOS(codempresa).GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("codmedida", typeof(string));
            tabla.Columns.AddDedup("descripcion", typeof(string));
            foreach (var item in items)
                tabla.Rows.Add(item.codmedida ?? "", item.descripcion ?? "");
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Mirrors CboMedidaAsync with the Codigo and Nombre column names.
        /// </summary>
        public DataTable CboMedida(int codempresa)
        {
            var items = ServiceLocator.Medida.CboMedida(codempresa).GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("Codigo", typeof(string));
            tabla.Columns.AddDedup("Nombre", typeof(string));
            foreach (var item in items)
                tabla.Rows.Add(item.Codigo ?? "", item.Nombre ?? "");
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Sends the current property values, with null strings as "".
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Medida.Agregar(new MedidaDto
            {
                codmedida = this.codmedida ?? "",
                descripcion = this.descripcion ?? "",
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Like Agregar, it depends on the properties already holding the record.
        /// </summary>
        public void Modificar()
        {
            ServiceLocator.Medida.Modificar(new MedidaDto
            {
                codmedida = this.codmedida ?? "",
                descripcion = this.descripcion ?? "",
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses only the arguments, not the instance's own codmedida.
        /// </summary>
        public void Eliminar(string codmedida, int codempresa) =>
            ServiceLocator.Medida.Eliminar(codmedida, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Mirrors BuscarAsync: criteria pass through unchanged, and the result has the
        /// three-column listing shape.
        /// </summary>
        public DataTable Buscar(int codempresa, string codigo, string nombre, bool descripcionContiene)
        {
            var items = ServiceLocator.Medida.Buscar(new MedidaBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("codmedida", typeof(string));
            tabla.Columns.AddDedup("descripcion", typeof(string));
            tabla.Columns.AddDedup("descripcionmedida", typeof(string));
            foreach (var item in items)
                tabla.Rows.Add(item.codmedida ?? "", item.descripcion ?? "", item.descripcionmedida ?? "");
            tabla.AcceptChanges();
            return tabla;
        }
    }
}
