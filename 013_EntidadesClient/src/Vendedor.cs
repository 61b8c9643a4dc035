/*
 * Vendedor is a mutable seller record that loads, lists, searches, checks, saves and deletes
 * sellers through ServiceLocator.Vendedor. Almost every remote operation comes as an async method
 * and as a blocking twin that waits with GetAwaiter().GetResult(). List results are returned as
 * DataTable objects, built either from VendedorDto properties by reflection or with fixed column
 * sets. Instances are filled from a DTO by CopyFrom and sent back through ToDto, and both replace
 * null strings with "". Agregar and Modificar send the instance's current property values, so
 * those properties must be set before calling them.
 */
using Entidades.Client;
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Vendedor
    {
        /// <summary>
        /// String properties start as "" so a new instance sent through ToDto carries empty
        /// strings, not nulls.
        /// </summary>
        public string codvendedor { get; set; } = "";
        public string nombre { get; set; } = "";
        public string direccion { get; set; } = "";
        public string tlf { get; set; } = "";
        public string ruc { get; set; } = "";
        public int codempresa { get; set; }
        public int inactivo { get; set; }
        public string usuario { get; set; } = "";
        public string contra { get; set; } = "";
        public string codempleado { get; set; } = "";

        /// <summary>
        /// Given a null dto, this returns an instance that still holds its defaults ("" and 0)
        /// instead of throwing.
        /// </summary>
        public static Vendedor DesdePreparacion(VendedorDto dto)
        {
            var v = new Vendedor();
            if (dto != null)
                v.CopyFrom(dto);
            return v;
        }

        /// <summary>
        /// A constructor cannot await, so this factory builds an empty instance and then fills it.
        /// The instance is returned even when no seller is found, in which case it still holds its
        /// defaults.
        /// </summary>
        public static async Task<Vendedor> CreateAsync(string codvendedor, int codempresa)
        {
            var instance = new Vendedor();
            await instance.InitializeFromApiAsync1(codvendedor, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(string codvendedor, int codempresa)
        {
            // A blank code or a company of zero or less skips the remote call. For example,
            // ("V01", 0) returns a Vendedor with empty fields.
            if (string.IsNullOrWhiteSpace(codvendedor) || codempresa <= 0)
                return;
            var r = await ServiceLocator.Vendedor.Top1(codvendedor, codempresa).ConfigureAwait(false);
            if (r != null)
                CopyFrom(r);
        }

        /// <summary>
        /// The columns of the returned table mirror the public properties of VendedorDto; see
        /// ToDataTable.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.Vendedor.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ToDataTable(lista);
        }

        /// <summary>
        /// This builds the same two-column Codigo/Nombre table as ObtenerTodosCboAsync. A null list
        /// gives a table with its columns and no rows.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCboLegacyAsync(int codempresa)
        {
            var lista = await ServiceLocator.Vendedor.ObtenerTodosCbo(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }

            return dt;
        }

        public async Task<DataTable> ObtenerTodosNombreAsync(string termino, int codempresa)
        {
            var lista = await ServiceLocator.Vendedor.ObtenerTodosNombre(termino, codempresa).ConfigureAwait(false);
            return ToDataTable(lista);
        }

        public async Task<bool> ExisteRegAsync(string codvendedor, int codempresa)
        {
            return await ServiceLocator.Vendedor.ExisteReg(codvendedor, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The boolean result becomes a one-row table with an int column cantreg, holding 1 if the
        /// seller exists and 0 if not.
        /// </summary>
        public async Task<DataTable> ExisteRegEnteroAsync(string codvendedor, int codempresa)
        {
            var n = await ServiceLocator.Vendedor.ExisteReg(codvendedor, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("cantreg", typeof(int));
            dt.Rows.Add(n ? 1 : 0);
            return dt;
        }

        public async Task<bool> ExisteRegUsuarioAsync(string usuario, int codempresa)
        {
            return await ServiceLocator.Vendedor.ExisteRegUsuario(usuario, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerUnVendedorAsync(int codempresa)
        {
            return await ServiceLocator.Vendedor.ObtenerUnVendedor(codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerVendedorPorUsuarioAsync(string usuario, int codempresa)
        {
            return await ServiceLocator.Vendedor.ObtenerVendedorPorUsuario(usuario, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// These six fixed columns include descripcionvendedor, which Vendedor itself does not
        /// hold. Null strings in the rows become "".
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var input = new VendedorBuscarInputDto { codempresa = codempresa, termino = termino };
            var lista = await ServiceLocator.Vendedor.Buscar(input).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codvendedor", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("direccion", typeof(string));
            dt.Columns.AddDedup("tlf", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("descripcionvendedor", typeof(string));
            foreach (var row in lista)
            {
                dt.Rows.Add(
                    row.codvendedor ?? "",
                    row.nombre ?? "",
                    row.direccion ?? "",
                    row.tlf ?? "",
                    row.ruc ?? "",
                    row.descripcionvendedor ?? "");
            }

            // AcceptChanges marks every added row as Unchanged, so GetChanges on the returned
            // table reports nothing until a caller edits it.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The DTO is a snapshot of the current properties taken at call time.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.Vendedor.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync() => await ServiceLocator.Vendedor.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// The key comes from the arguments, not from this instance's properties.
        /// </summary>
        public async Task EliminarAsync(string codvendedor, int codempresa) =>
            await ServiceLocator.Vendedor.Eliminar(codvendedor, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerUltnumAsync(int codempresa) => await ServiceLocator.Vendedor.ObtenerUltnum(codempresa).ConfigureAwait(false);

        /// <summary>
        /// This overload looks the seller up by usuario and codempresa and, unlike the code-based
        /// overload, does not skip blank values before calling.
        /// </summary>
        public static async Task<Vendedor> CreateAsync(string Noasignar, string usuario, int codempresa)
        {
            var instance = new Vendedor();
            await instance.InitializeFromApiAsync2(Noasignar, usuario, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync2(string Noasignar, string usuario, int codempresa)
        {
            var r = await ServiceLocator.Vendedor.PorUsuario(usuario, codempresa).ConfigureAwait(false);
            if (r != null)
                CopyFrom(r);
        }

        /// <summary>
        /// Leaves every property at its default; both factories start from this state.
        /// </summary>
        public Vendedor()
        {
        }

        /// <summary>
        /// This is the blocking counterpart of CreateAsync(codvendedor, codempresa), with the same
        /// blank-code and company guard before the lookup.
        /// </summary>
        public Vendedor(string codvendedor, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codvendedor) || codempresa <= 0)
                return;
            var r = ServiceLocator.Vendedor.Top1(codvendedor, codempresa).GetAwaiter().GetResult();
            if (r != null)
                CopyFrom(r);
        }

        /// <summary>
        /// This is the blocking counterpart of the usuario-based CreateAsync. A null result leaves
        /// the defaults in place.
        /// </summary>
        public Vendedor(string Noasignar, string usuario, int codempresa)
        {
            var r = ServiceLocator.Vendedor.PorUsuario(usuario, codempresa).GetAwaiter().GetResult();
            if (r != null)
                CopyFrom(r);
        }

        /// <summary>
        /// Blocking twin of ObtenerTodosAsync, producing the same reflected column layout.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.Vendedor.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return ToDataTable(lista);
        }

        /// <summary>
        /// Blocking twin of ObtenerTodosCboAsync. It produces Codigo and Nombre columns, and a null
        /// list gives an empty table.
        /// </summary>
        public DataTable ObtenerTodosCbo(int codempresa)
        {
            var lista = ServiceLocator.Vendedor.ObtenerTodosCbo(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }

            return dt;
        }

        // --- Migracion WinForms: overloads async ---
        public async Task<DataTable> ObtenerTodosCboAsync(int codempresa)
        {
            // The result has the same layout as ObtenerTodosCbo, with one Codigo/Nombre row for
            // each item.
            var lista = await ServiceLocator.Vendedor.ObtenerTodosCbo(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }
            return dt;
        }
        // --- Fin Migracion WinForms ---


        public DataTable ObtenerTodosNombre(string termino, int codempresa)
        {
            var lista = ServiceLocator.Vendedor.ObtenerTodosNombre(termino, codempresa).GetAwaiter().GetResult();
            return ToDataTable(lista);
        }

        public bool ExisteReg(string codvendedor, int codempresa)
        {
            return ServiceLocator.Vendedor.ExisteReg(codvendedor, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same 1-or-0 cantreg table as ExisteRegEnteroAsync, built after a blocking wait.
        /// </summary>
        public DataTable ExisteRegEntero(string codvendedor, int codempresa)
        {
            var n = ServiceLocator.Vendedor.ExisteReg(codvendedor, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("cantreg", typeof(int));
            dt.Rows.Add(n ? 1 : 0);
            return dt;
        }

        public bool ExisteRegUsuario(string usuario, int codempresa)
        {
            return ServiceLocator.Vendedor.ExisteRegUsuario(usuario, codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerUnVendedor(int codempresa)
        {
            return ServiceLocator.Vendedor.ObtenerUnVendedor(codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerVendedorPorUsuario(string usuario, int codempresa)
        {
            return ServiceLocator.Vendedor.ObtenerVendedorPorUsuario(usuario, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking twin of BuscarAsync, with the same six columns and the same AcceptChanges step.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var input = new VendedorBuscarInputDto { codempresa = codempresa, termino = termino };
            var lista = ServiceLocator.Vendedor.Buscar(input).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codvendedor", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("direccion", typeof(string));
            dt.Columns.AddDedup("tlf", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("descripcionvendedor", typeof(string));
            foreach (var row in lista)
            {
                dt.Rows.Add(
                    row.codvendedor ?? "",
                    row.nombre ?? "",
                    row.direccion ?? "",
                    row.tlf ?? "",
                    row.ruc ?? "",
                    row.descripcionvendedor ?? "");
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Sends the current properties through ToDto, which maps null strings to "".
        /// </summary>
        public void Agregar() => ServiceLocator.Vendedor.Agregar(ToDto()).GetAwaiter().GetResult();

        
        // --- Migracion WinForms: helpers internos ---
        private VendedorDto ToDto() => new VendedorDto
        {
            codvendedor = codvendedor ?? "",
            nombre = nombre ?? "",
            direccion = direccion ?? "",
            tlf = tlf ?? "",
            ruc = ruc ?? "",
            codempresa = codempresa,
            inactivo = inactivo,
            usuario = usuario ?? "",
            contra = contra ?? "",
            codempleado = codempleado ?? ""
        };

        /// <summary>
        /// Overwrites every property, codempresa included, and null strings become "". Each caller
        /// in this class checks the DTO for null before calling.
        /// </summary>
        private void CopyFrom(VendedorDto d)
        {
            codvendedor = d.codvendedor ?? "";
            nombre = d.nombre ?? "";
            direccion = d.direccion ?? "";
            tlf = d.tlf ?? "";
            ruc = d.ruc ?? "";
            codempresa = d.codempresa;
            inactivo = d.inactivo;
            usuario = d.usuario ?? "";
            contra = d.contra ?? "";
            codempleado = d.codempleado ?? "";
        }

        /// <summary>
        /// Adds one column for each public instance property of VendedorDto, named after it. A
        /// Nullable&lt;T&gt; property is unwrapped to T because DataColumn does not accept Nullable
        /// types. A null value is stored as DBNull.Value, so a hypothetical int? property holding
        /// null becomes an int column containing DBNull. A null list gives a table with columns and
        /// no rows.
        /// </summary>
        private static DataTable ToDataTable(System.Collections.Generic.List<VendedorDto> lista)
        {
            var dt = new DataTable();
            var props = typeof(VendedorDto).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (var p in props)
            {
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                dt.Columns.Add(p.Name, t);
            }
            if (lista != null)
            {
                foreach (var d in lista)
                {
                    var row = dt.NewRow();
                    foreach (var p in props)
                        row[p.Name] = p.GetValue(d) ?? DBNull.Value;
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }
        // --- Fin Migracion WinForms ---

        public void Modificar() => ServiceLocator.Vendedor.Modificar(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// The key comes from the arguments rather than from the instance, as in EliminarAsync.
        /// </summary>
        public void Eliminar(string codvendedor, int codempresa) =>
            ServiceLocator.Vendedor.Eliminar(codvendedor, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking twin of ObtenerUltnumAsync; it returns whatever number the service reports for
        /// the company.
        /// </summary>
        public int ObtenerUltnum(int codempresa) => ServiceLocator.Vendedor.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
    }
}
