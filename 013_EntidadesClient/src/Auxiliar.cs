/*
 * Client-side wrapper around ServiceLocator.Auxiliar for auxiliary master records that exposes
 * most service calls twice: an async method that awaits with ConfigureAwait(false), and a
 * synchronous twin that blocks with GetAwaiter().GetResult(). List results become DataTables,
 * either by reflection over AuxiliarDto properties or as fixed string columns Codigo/Nombre (plus
 * Provincia for Cbo3) for combos. An instance also holds one record's fields. The constructors or
 * CreateAsync factories load it through a Top1 lookup and CopyFrom, and Agregar/Modificar send the
 * current fields back through ToWriteDto. Eliminar and the query methods take their keys as
 * arguments and do not read instance state.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Maestros auxiliares vía API. Firmas async; tablas vía ToDataTable / CboToDataTable. Sin acceso a BD en el cliente.
    /// </summary>
    public class Auxiliar
    {
        /// <summary>
        /// Each async member awaits with ConfigureAwait(false), so code that runs after the await,
        /// such as ToDataTable or CopyFrom, may run on a thread-pool thread instead of the caller's
        /// context.
        /// </summary>
        public async Task<int> CantRegAsync(string tipo1, int codempresa) => await ServiceLocator.Auxiliar.CantReg(tipo1, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codigo, string tipo1, int codempresa) => await ServiceLocator.Auxiliar.ExisteReg(codigo, tipo1, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegPronosticosAsync(string codigo, string tipo1, int codempresa) => await ServiceLocator.Auxiliar.ExisteRegPronosticos(codigo, tipo1, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The service list goes straight to ToDataTable; a null list yields a table that has its
        /// columns but no rows.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string tipo1, int codempresa) => ToDataTable(await ServiceLocator.Auxiliar.ObtenerTodos(tipo1, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodos2Async(string tipo1, string tipo2, int codempresa) => ToDataTable(await ServiceLocator.Auxiliar.ObtenerTodos2(tipo1, tipo2, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodos3Async(string descripcion, string tipo1, string tipo2, int codempresa) => ToDataTable(await ServiceLocator.Auxiliar.ObtenerTodos3(descripcion, tipo1, tipo2, codempresa).ConfigureAwait(false));

        /// <summary>Codigo, Nombre.</summary>
        public async Task<DataTable> Cbo1LegacyAsync(string tipo1, int codempresa) => CboToDataTable(await ServiceLocator.Auxiliar.Cbo1(tipo1, codempresa).ConfigureAwait(false));

        /// <summary>Cuentas contables: Codigo, Nombre.</summary>
        public async Task<DataTable> CboAuxContableAsync(string tipo1, int codempresa) => CboToDataTable(await ServiceLocator.Auxiliar.CboAuxContable(tipo1, codempresa).ConfigureAwait(false));

        public async Task<DataTable> CboPaisesAsync() => CboToDataTable(await ServiceLocator.Auxiliar.CboPaises().ConfigureAwait(false));

        public async Task<DataTable> ObtenerDestinosAsync() => CboToDataTable(await ServiceLocator.Auxiliar.ObtenerDestinos().ConfigureAwait(false));

        public async Task<DataTable> Cbo2Async(string tipo1, string tipo2, int codempresa) => CboToDataTable(await ServiceLocator.Auxiliar.Cbo2(tipo1, tipo2, codempresa).ConfigureAwait(false));

        /// <summary>Combo con Codigo, Nombre y Provincia.</summary>
        public async Task<DataTable> Cbo3Async(string descripcion, string tipo1, string tipo2, int codempresa)
        {
            // Built inline rather than through CboToDataTable because this combo needs a third
            // Provincia column. Null fields become empty strings, so every cell holds a string.
            var lista = await ServiceLocator.Auxiliar.Cbo3(descripcion, tipo1, tipo2, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Provincia", typeof(string));
            // A null list returns the three-column table with no rows.
            if (lista != null)
            {
                foreach (var item in lista)
                {
                    dt.Rows.Add(item.Codigo ?? "", item.Nombre ?? "", item.Provincia ?? "");
                }
            }

            return dt;
        }

        public async Task<string> ObtenerUltnumAsync(string tipo1, int codempresa) => await ServiceLocator.Auxiliar.ObtenerUltnum(tipo1, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Busca maestros por término.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string tipo1, string termino) => ToDataTable(
            await ServiceLocator.Auxiliar.Buscar(new AuxiliarBuscarInputDto { codempresa = codempresa, tipo1 = tipo1, termino = termino }).ConfigureAwait(false));

        /// <summary>
        /// Agregar and Modificar send the instance's current fields, captured by ToWriteDto at call
        /// time. Eliminar uses only its arguments, so the record it deletes need not be the one
        /// this instance holds.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.Auxiliar.Agregar(ToWriteDto()).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.Auxiliar.Modificar(ToWriteDto()).ConfigureAwait(false);
        public async Task EliminarAsync(string codigo, string tipo1, int codempresa) => await ServiceLocator.Auxiliar.Eliminar(codigo, tipo1, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Used by the first CreateAsync. A blank codigo or a codempresa of zero or less skips the
        /// service call entirely and leaves the defaults (empty strings, zero numbers). A null
        /// result from Top1 also leaves them.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codigo, string tipo1, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
            {
                return;
            }

            var d = await ServiceLocator.Auxiliar.Top1(codigo, tipo1, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                CopyFrom(d);
            }
        }

        /// <summary>Fabrica async estática.</summary>
        public static async Task<Auxiliar> CreateAsync(string codigo, string tipo1, int codempresa)
        {
            // Constructors cannot await, so the factory builds an empty instance and then awaits
            // the load. The object is filled, or left at defaults, once the task completes.
            var instance = new Auxiliar();
            await instance.InitializeFromApiAsync1(codigo, tipo1, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Same guard as InitializeFromApiAsync1, but the lookup also filters by tipo2, through
        /// Top1ConTipo2.
        /// </summary>
        private async Task InitializeFromApiAsync2(string codigo, string tipo1, string tipo2, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
            {
                return;
            }

            var d = await ServiceLocator.Auxiliar.Top1ConTipo2(codigo, tipo1, tipo2, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                CopyFrom(d);
            }
        }

        /// <inheritdoc cref="CreateAsync(string,string,int)"/>
        public static async Task<Auxiliar> CreateAsync(string codigo, string tipo1, string tipo2, int codempresa)
        {
            var instance = new Auxiliar();
            await instance.InitializeFromApiAsync2(codigo, tipo1, tipo2, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Third lookup variant, adding descripcion through Top1PorDescripcion. Its argument order
        /// is codigo, tipo1, tipo2, descripcion, whereas ObtenerTodos3 and Cbo3 put descripcion
        /// first.
        /// </summary>
        private async Task InitializeFromApiAsync3(string codigo, string tipo1, string tipo2, string descripcion, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
            {
                return;
            }

            var d = await ServiceLocator.Auxiliar.Top1PorDescripcion(codigo, tipo1, tipo2, descripcion, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                CopyFrom(d);
            }
        }

        /// <inheritdoc cref="CreateAsync(string,string,int)"/>
        public static async Task<Auxiliar> CreateAsync(string codigo, string tipo1, string tipo2, string descripcion, int codempresa)
        {
            var instance = new Auxiliar();
            await instance.InitializeFromApiAsync3(codigo, tipo1, tipo2, descripcion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Record fields filled by CopyFrom and read by ToWriteDto. The string fields start empty
        /// and CopyFrom never assigns null to them, though a caller may through the public setters.
        /// </summary>
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public double valor3 { get; set; }
        public int codempresa { get; set; }
        public string codigo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string tipo1 { get; set; } = "";
        public string tipo2 { get; set; } = "";

        public Auxiliar() { }
        /// <summary>
        /// Synchronous counterpart of CreateAsync(codigo, tipo1, codempresa), with the same guard
        /// and the same Top1 lookup. It blocks the constructing thread until the service answers,
        /// and a service exception surfaces from the constructor itself.
        /// </summary>
        public Auxiliar(string codigo, string tipo1, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
            {
                return;
            }

            var d = ServiceLocator.Auxiliar.Top1(codigo, tipo1, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                CopyFrom(d);
            }
        }
        /// <summary>
        /// Blocking form of the tipo2 lookup, with the same guard as InitializeFromApiAsync2.
        /// </summary>
        public Auxiliar(string codigo, string tipo1, string tipo2, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
            {
                return;
            }

            var d = ServiceLocator.Auxiliar.Top1ConTipo2(codigo, tipo1, tipo2, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                CopyFrom(d);
            }
        }
        /// <summary>
        /// Blocking form of the descripcion lookup, with the same guard as InitializeFromApiAsync3.
        /// </summary>
        public Auxiliar(string codigo, string tipo1, string tipo2, string descripcion, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
            {
                return;
            }

            var d = ServiceLocator.Auxiliar.Top1PorDescripcion(codigo, tipo1, tipo2, descripcion, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                CopyFrom(d);
            }
        }

        /// <summary>
        /// The synchronous twins from here on block with GetAwaiter().GetResult(), which rethrows
        /// the original exception rather than wrapping it in an AggregateException.
        /// </summary>
        public int CantReg(string tipo1, int codempresa) => ServiceLocator.Auxiliar.CantReg(tipo1, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(string codigo, string tipo1, int codempresa) => ServiceLocator.Auxiliar.ExisteReg(codigo, tipo1, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegPronosticos(string codigo, string tipo1, int codempresa) => ServiceLocator.Auxiliar.ExisteRegPronosticos(codigo, tipo1, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(string tipo1, int codempresa) => ToDataTable(ServiceLocator.Auxiliar.ObtenerTodos(tipo1, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodos2(string tipo1, string tipo2, int codempresa) => ToDataTable(ServiceLocator.Auxiliar.ObtenerTodos2(tipo1, tipo2, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodos3(string descripcion, string tipo1, string tipo2, int codempresa) => ToDataTable(ServiceLocator.Auxiliar.ObtenerTodos3(descripcion, tipo1, tipo2, codempresa).GetAwaiter().GetResult());
        /// <summary>
        /// Cbo1 has two async forms, Cbo1Async and Cbo1LegacyAsync, and both produce the same
        /// Codigo/Nombre table.
        /// </summary>
        public DataTable Cbo1(string tipo1, int codempresa) => CboToDataTable(ServiceLocator.Auxiliar.Cbo1(tipo1, codempresa).GetAwaiter().GetResult());

        public async Task<DataTable> Cbo1Async(string tipo1, int codempresa) => CboToDataTable(await ServiceLocator.Auxiliar.Cbo1(tipo1, codempresa).ConfigureAwait(false));

        public DataTable CboAuxContable(string tipo1, int codempresa) => CboToDataTable(ServiceLocator.Auxiliar.CboAuxContable(tipo1, codempresa).GetAwaiter().GetResult());

        public DataTable CboPaises() => CboToDataTable(ServiceLocator.Auxiliar.CboPaises().GetAwaiter().GetResult());

        public DataTable ObtenerDestinos() => CboToDataTable(ServiceLocator.Auxiliar.ObtenerDestinos().GetAwaiter().GetResult());

        public DataTable Cbo2(string tipo1, string tipo2, int codempresa) => CboToDataTable(ServiceLocator.Auxiliar.Cbo2(tipo1, tipo2, codempresa).GetAwaiter().GetResult());

        /// <summary>Combo con Codigo, Nombre y Provincia.</summary>
        public DataTable Cbo3(string descripcion, string tipo1, string tipo2, int codempresa)
        {
            // Mirrors Cbo3Async with a blocking call; the column list is duplicated there and
            // here.
            var lista = ServiceLocator.Auxiliar.Cbo3(descripcion, tipo1, tipo2, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Provincia", typeof(string));
            if (lista != null)
            {
                foreach (var item in lista)
                {
                    dt.Rows.Add(item.Codigo ?? "", item.Nombre ?? "", item.Provincia ?? "");
                }
            }

            return dt;
        }

        public string ObtenerUltnum(string tipo1, int codempresa) => ServiceLocator.Auxiliar.ObtenerUltnum(tipo1, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Busca maestros por término.
        /// </summary>
        public DataTable Buscar(int codempresa, string tipo1, string termino) => ToDataTable(
            ServiceLocator.Auxiliar.Buscar(new AuxiliarBuscarInputDto { codempresa = codempresa, tipo1 = tipo1, termino = termino }).GetAwaiter().GetResult());

        /// <summary>Copia todas las propiedades de un DTO sobre esta instancia.</summary>
        private void CopyFrom(AuxiliarDto d) {
            // Every string is coalesced to empty, so the instance fields stay non-null after a
            // load. Numbers and codempresa are copied as received, replacing the codempresa that
            // was passed to the lookup.
            codigo = d.codigo ?? ""; nombre = d.nombre ?? ""; descripcion = d.descripcion ?? "";
            valor1 = d.valor1; valor2 = d.valor2; valor3 = d.valor3;
            tipo1 = d.tipo1 ?? ""; tipo2 = d.tipo2 ?? ""; codempresa = d.codempresa;
        }

        /// <summary>Lista de DTOs a DataTable con reflexión (columnas por propiedad).</summary>
        private static DataTable ToDataTable(List<AuxiliarDto> lista)
        {
            var dt = new DataTable();
            // Columns come from AuxiliarDto's public instance properties, in whatever order
            // GetProperties returns them. Adding a property to the DTO therefore adds a column
            // without any change here.
            var props = typeof(AuxiliarDto).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in props)
            {
                // DataColumn does not accept Nullable<T> types, so a property typed int? becomes
                // an int column, and its null values are stored as DBNull below.
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                dt.Columns.Add(p.Name, t);
            }

            if (lista != null)
            {
                foreach (var item in lista)
                {
                    var row = dt.NewRow();
                    foreach (var p in props)
                    {
                        var v = p.GetValue(item);
                        // Null values, including null strings, are stored as DBNull.Value, unlike
                        // the combo tables, which store empty strings.
                        row[p.Name] = v is null ? (object)DBNull.Value : v;
                    }
                    dt.Rows.Add(row);
                }
            }

            return dt;
        }

        /// <summary>Dos columnas: Codigo, Nombre (combos).</summary>
        private static DataTable CboToDataTable(List<AuxiliarCboDto> lista)
        {
            // Shared by every two-column combo method and by MovBancoCatalogo_ToDataTable. A null
            // list yields an empty table that still has both columns.
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var c in lista)
                {
                    dt.Rows.Add(c.Codigo ?? "", c.Nombre ?? "");
                }
            }

            return dt;
        }

        public void Agregar() => ServiceLocator.Auxiliar.Agregar(ToWriteDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.Auxiliar.Modificar(ToWriteDto()).GetAwaiter().GetResult();
        public void Eliminar(string codigo, string tipo1, int codempresa) => ServiceLocator.Auxiliar.Eliminar(codigo, tipo1, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Captures the current fields for Agregar and Modificar. Strings are coalesced to empty
        /// because the public setters may have set them to null.
        /// </summary>
        private AuxiliarWriteDto ToWriteDto() => new AuxiliarWriteDto
        {
            codigo = codigo ?? "", nombre = nombre ?? "", descripcion = descripcion ?? "",
            valor1 = valor1, valor2 = valor2, valor3 = valor3,
            tipo1 = tipo1 ?? "", tipo2 = tipo2 ?? "", codempresa = codempresa
        };

        /// <summary>
        /// Internal pass-through so other types in the assembly can reuse the combo conversion.
        /// </summary>
        internal static DataTable MovBancoCatalogo_ToDataTable(List<AuxiliarCboDto> lista) => CboToDataTable(lista);
    }
}
