/*
 * Wraps the guía-agencias service behind an object that keeps one agency's fields (Id, Name, City,
 * Status, codcliente, codempresa). Every operation has an awaitable form and a blocking form, and
 * both forward to ServiceLocator.GuiaAgencias. Loading happens through the CreateAsync factories
 * or the matching constructors, which copy the first matching record into the instance. Agregar,
 * Modificar and VincularCliente then send those fields back to the service. Results that arrive as
 * GalvefenTablaDto (column names plus rows of JSON values) are converted to DataTable by
 * ToDtTipado or ToDt, and both use Unwrap to turn each JsonElement cell into a plain .NET value.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class GuiaAgencias
    {
        public async Task<int> CantRegAsync(int codEmpresa) =>
            await ServiceLocator.GuiaAgencias.CantRegAsync(codEmpresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int id, int codEmpresa) =>
            await ServiceLocator.GuiaAgencias.ExisteRegAsync(id, codEmpresa).ConfigureAwait(false);

        /// <summary>
        /// Goes through ToDtTipado, so columns whose first non-null value is text are typed string
        /// and the other columns are typed object.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codEmpresa) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerTodosAsync(codEmpresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosSPAsync(int codEmpresa) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerTodosSPAsync(codEmpresa).ConfigureAwait(false));

        public async Task<int> AgregarAsync(string codcliente)
        {
            // Sends the current instance fields together with the codcliente argument, not the
            // codcliente property. The id the service returns replaces this.Id, so later Modificar
            // or VincularCliente calls target the new record.
            var id = await ServiceLocator.GuiaAgencias.AgregarAsync(new GuiaAgenciasAgregarInputDto
            { Id = this.Id, Name = this.Name, City = this.City, Status = this.Status, codempresa = this.codempresa, codcliente = codcliente }).ConfigureAwait(false);
            this.Id = id;
            return this.Id;
        }

        public async Task ModificarAsync()
        {
            // The modify DTO carries no codcliente, so changing that property has no effect on
            // this call.
            await ServiceLocator.GuiaAgencias.ModificarAsync(new GuiaAgenciasModificarInputDto
            { Id = this.Id, Name = this.Name, City = this.City, Status = this.Status, codempresa = this.codempresa }).ConfigureAwait(false);
        }

        public async Task VincularClienteAsync(string codcliente)
        {
            // Uses this.Id and this.codempresa. The instance must therefore be loaded or saved
            // with Agregar first; a bare new instance sends 0 for both.
            await ServiceLocator.GuiaAgencias.VincularClienteAsync(this.Id, this.codempresa, codcliente).ConfigureAwait(false);
        }

        public async Task<(bool ok, string mensaje)> VincularCliente_SpAsync(string codCliente)
        {
            var r = await ServiceLocator.GuiaAgencias.VincularClienteSpAsync(this.Id, this.codempresa, codCliente).ConfigureAwait(false);
            // A null reply from the service becomes (false, "Sin respuesta del SP.") instead of an
            // exception.
            return r == null ? (false, "Sin respuesta del SP.") : (r.Ok, r.Mensaje);
        }

        /// <summary>
        /// Works only from its arguments; the instance fields are not used.
        /// </summary>
        public async Task EliminarAsync(int id, int codEmpresa)
        {
            await ServiceLocator.GuiaAgencias.EliminarAsync(id, codEmpresa).ConfigureAwait(false);
        }

        public async Task AgregarGuiaMasterPorAgenteAsync(int agente, int master, int codempresa)
        {
            await ServiceLocator.GuiaAgencias.AgregarGuiaMasterPorAgenteAsync(agente, master, codempresa).ConfigureAwait(false);
        }

        public async Task AgregarGuiaMasterFullAsync(int IdAWB, int isClose, string Awb, string Country_Origin, string Country_Destiny, string status, string Airline, DateTime DateCreated, DateTime DateClosed, double Kgs, double Pounds, int QtyHouses, int codempresa, string IdAgente)
        {
            await ServiceLocator.GuiaAgencias.AgregarGuiaMasterFullAsync(new GuiaAgenciasAwbFullInputDto
            {
                IdAWB = IdAWB,
                isClose = isClose,
                Awb = Awb,
                Country_Origin = Country_Origin,
                Country_Destiny = Country_Destiny,
                status = status,
                Airline = Airline,
                DateCreated = DateCreated,
                DateClosed = DateClosed,
                Kgs = Kgs,
                Pounds = Pounds,
                QtyHouses = QtyHouses,
                codempresa = codempresa,
                IdAgente = IdAgente
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only codEmpresa reaches the service; the agente argument is not used here.
        /// </summary>
        public async Task<DataTable> ObtenerGuiasAsync(int agente, int codEmpresa) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerGuiasAsync(codEmpresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerGuias_AwbAsync(int agente, int codEmpresa) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerGuiasAwbAsync(agente, codEmpresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerGuias_AgenteAsync(int agente, int codEmpresa) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerGuiasAgenteAsync(agente, codEmpresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerGuias_AgenteFechaAsync(int agente, int codEmpresa, DateTime fecha1, DateTime fecha2) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerGuiasAgenteFechaAsync(agente, codEmpresa, fecha1, fecha2).ConfigureAwait(false));

        /// <summary>
        /// Calls the same service method with the same arguments as ObtenerGuias_AwbAsync.
        /// </summary>
        public async Task<DataTable> ObtenerGuias_Fact_AwbAsync(int agente, int codEmpresa) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerGuiasAwbAsync(agente, codEmpresa).ConfigureAwait(false));

        /// <summary>
        /// Uses ToDt rather than ToDtTipado. Every column is therefore typed object and the rows
        /// are left in the Added state, because AcceptChanges is not called.
        /// </summary>
        public async Task<DataTable> UltimaMasterAsync() =>
            ToDt(await ServiceLocator.GuiaAgencias.UltimaMasterAsync().ConfigureAwait(false));

        public async Task<DataTable> ObtenerGuiasIdAsync(int codEmpresa) =>
            ToDtTipado(await ServiceLocator.GuiaAgencias.ObtenerGuiasIdAsync(codEmpresa).ConfigureAwait(false));

        private async Task InitializeFromApiAsync1(int id, int codEmpresa)
        {
            // When no record matches, the instance keeps its constructor defaults: empty strings,
            // with Id and codempresa at 0. Null fields in the DTO are copied as null.
            var dto = await ServiceLocator.GuiaAgencias.Top1ByIdAsync(id, codEmpresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.Id = dto.Id;
                this.Name = dto.Name;
                this.City = dto.City;
                this.Status = dto.Status;
                this.codcliente = dto.codcliente;
                this.codempresa = dto.codempresa;
            }
        }

        /// <summary>
        /// Constructors cannot await, so this factory builds a default instance first and then
        /// loads it without blocking the caller.
        /// </summary>
        public static async Task<GuiaAgencias> CreateAsync(int id, int codEmpresa)
        {
            var instance = new GuiaAgencias();
            await instance.InitializeFromApiAsync1(id, codEmpresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync2(string codcliente, int codEmpresa)
        {
            // Looks the agency up by client code instead of by id; the rest of the load matches
            // InitializeFromApiAsync1.
            var dto = await ServiceLocator.GuiaAgencias.Top1ByCodclienteAsync(codcliente, codEmpresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.Id = dto.Id;
                this.Name = dto.Name;
                this.City = dto.City;
                this.Status = dto.Status;
                this.codcliente = dto.codcliente;
                this.codempresa = dto.codempresa;
            }
        }

        public static async Task<GuiaAgencias> CreateAsync(string codcliente, int codEmpresa)
        {
            var instance = new GuiaAgencias();
            await instance.InitializeFromApiAsync2(codcliente, codEmpresa).ConfigureAwait(false);
            return instance;
        }

        // Propiedades de instancia
        public int Id {get; set;}
        public string Name {get; set;}
        public string City {get; set;}
        public string Status {get; set;}
        /// <summary>
        /// This property is filled only by loading. Agregar sends its own parameter and Modificar
        /// sends no client code at all.
        /// </summary>
        public string codcliente {get; set;}
        public int codempresa {get; set;}

        #region Constructores

        public GuiaAgencias()
        {
            // Empty strings mean an instance that was never loaded sends "" rather than null for
            // the text fields.
            Name = ""; City = ""; Status = ""; codcliente = "";
        }

        public GuiaAgencias(int id, int codEmpresa) : this()
        {
            // GetAwaiter().GetResult() blocks the calling thread until the lookup finishes and
            // rethrows the original exception rather than wrapping it in an AggregateException.
            var dto = ServiceLocator.GuiaAgencias.Top1ByIdAsync(id, codEmpresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.Id = dto.Id;
                this.Name = dto.Name;
                this.City = dto.City;
                this.Status = dto.Status;
                this.codcliente = dto.codcliente;
                this.codempresa = dto.codempresa;
            }
        }

        public GuiaAgencias(string codcliente, int codEmpresa) : this()
        {
            // Blocking counterpart of CreateAsync(codcliente, codEmpresa); it copies the same
            // fields when a record is found.
            var dto = ServiceLocator.GuiaAgencias.Top1ByCodclienteAsync(codcliente, codEmpresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.Id = dto.Id;
                this.Name = dto.Name;
                this.City = dto.City;
                this.Status = dto.Status;
                this.codcliente = dto.codcliente;
                this.codempresa = dto.codempresa;
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Each method in this region is the blocking twin of the async method with the same name
        /// and forwards the same arguments.
        /// </summary>
        public int CantReg(int codEmpresa) =>
            ServiceLocator.GuiaAgencias.CantRegAsync(codEmpresa).GetAwaiter().GetResult();

        public bool ExisteReg(int id, int codEmpresa) =>
            ServiceLocator.GuiaAgencias.ExisteRegAsync(id, codEmpresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codEmpresa) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerTodosAsync(codEmpresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosSP(int codEmpresa) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerTodosSPAsync(codEmpresa).GetAwaiter().GetResult());

        public int Agregar(string codcliente)
        {
            // As in AgregarAsync, the returned id overwrites this.Id before it is returned.
            this.Id = ServiceLocator.GuiaAgencias.AgregarAsync(new GuiaAgenciasAgregarInputDto
            { Id = this.Id, Name = this.Name, City = this.City, Status = this.Status, codempresa = this.codempresa, codcliente = codcliente }).GetAwaiter().GetResult();
            return this.Id;
        }

        public void Modificar() =>
            ServiceLocator.GuiaAgencias.ModificarAsync(new GuiaAgenciasModificarInputDto
            { Id = this.Id, Name = this.Name, City = this.City, Status = this.Status, codempresa = this.codempresa }).GetAwaiter().GetResult();

        public void VincularCliente(string codcliente) =>
            ServiceLocator.GuiaAgencias.VincularClienteAsync(this.Id, this.codempresa, codcliente).GetAwaiter().GetResult();

        public (bool ok, string mensaje) VincularCliente_Sp(string codCliente)
        {
            var r = ServiceLocator.GuiaAgencias.VincularClienteSpAsync(this.Id, this.codempresa, codCliente).GetAwaiter().GetResult();
            // A null reply is mapped to the same fallback tuple as in the async form.
            return r == null ? (false, "Sin respuesta del SP.") : (r.Ok, r.Mensaje);
        }

        public void Eliminar(int id, int codEmpresa) =>
            ServiceLocator.GuiaAgencias.EliminarAsync(id, codEmpresa).GetAwaiter().GetResult();

        public void AgregarGuiaMasterPorAgente(int agente, int master, int codempresa) =>
            ServiceLocator.GuiaAgencias.AgregarGuiaMasterPorAgenteAsync(agente, master, codempresa).GetAwaiter().GetResult();

        public void AgregarGuiaMasterFull(int IdAWB, int isClose, string Awb, string Country_Origin, string Country_Destiny, string status, string Airline, DateTime DateCreated, DateTime DateClosed, double Kgs, double Pounds, int QtyHouses, int codempresa, string IdAgente) =>
            ServiceLocator.GuiaAgencias.AgregarGuiaMasterFullAsync(new GuiaAgenciasAwbFullInputDto
            {
                IdAWB = IdAWB,
                isClose = isClose,
                Awb = Awb,
                Country_Origin = Country_Origin,
                Country_Destiny = Country_Destiny,
                status = status,
                Airline = Airline,
                DateCreated = DateCreated,
                DateClosed = DateClosed,
                Kgs = Kgs,
                Pounds = Pounds,
                QtyHouses = QtyHouses,
                codempresa = codempresa,
                IdAgente = IdAgente
            }).GetAwaiter().GetResult();

        /// <summary>
        /// As in ObtenerGuiasAsync, agente is not forwarded.
        /// </summary>
        public DataTable ObtenerGuias(int agente, int codEmpresa) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerGuiasAsync(codEmpresa).GetAwaiter().GetResult());

        public DataTable ObtenerGuias_Awb(int agente, int codEmpresa) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerGuiasAwbAsync(agente, codEmpresa).GetAwaiter().GetResult());

        public DataTable ObtenerGuias_Agente(int agente, int codEmpresa) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerGuiasAgenteAsync(agente, codEmpresa).GetAwaiter().GetResult());

        public DataTable ObtenerGuias_AgenteFecha(int agente, int codEmpresa, DateTime fecha1, DateTime fecha2) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerGuiasAgenteFechaAsync(agente, codEmpresa, fecha1, fecha2).GetAwaiter().GetResult());

        public DataTable ObtenerGuias_Fact_Awb(int agente, int codEmpresa) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerGuiasAwbAsync(agente, codEmpresa).GetAwaiter().GetResult());

        /// <summary>
        /// Object-typed table through ToDt, matching UltimaMasterAsync.
        /// </summary>
        public DataTable UltimaMaster() =>
            ToDt(ServiceLocator.GuiaAgencias.UltimaMasterAsync().GetAwaiter().GetResult());

        public DataTable ObtenerGuiasId(int codEmpresa) =>
            ToDtTipado(ServiceLocator.GuiaAgencias.ObtenerGuiasIdAsync(codEmpresa).GetAwaiter().GetResult());

        #endregion

        // Helpers para construir DataTable desde GalvefenTablaDto (Columnas/Filas).

        /// <summary>Convierte el DTO a DataTable con todas las columnas tipadas como object (para consultas dinámicas).</summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null DTO yields an empty table with no columns.
            if (dto == null) return dt;

            foreach (var col in dto.Columnas)
                dt.Columns.AddDedup(col, typeof(object));

            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Stops at whichever is shorter, the row or the column list. A 5-cell row in a
                // 3-column table drops the last two cells, and a 2-cell row leaves the third cell
                // at its DBNull default.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }

            return dt;
        }

        /// <summary>
        /// Convierte el DTO a un DataTable con columnas tipadas según los datos.
        /// Cada columna es string si su PRIMER valor no nulo es string o si en toda la
        /// columna no hay ningún valor no nulo; en otro caso es object.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            // A null source gives an empty table, the same as in ToDt.
            if (src == null) return dt;

            // The column count comes from Columnas. Cells past that count are ignored, and rows
            // shorter than it keep null in the missing positions, which later become DBNull.
            int n = src.Columnas.Count;

            // Pre-escaneo de valores desenvueltos de cada celda (una sola pasada sobre la data).
            var filasDesenvueltas = new List<object[]>();
            // Each cell is unwrapped once, and the result is reused for both type inference and
            // filling the rows.
            foreach (var fila in src.Filas)
            {
                var arr = new object[n];
                for (int i = 0; i < n && i < fila.Count; i++) arr[i] = Unwrap(fila[i]);
                filasDesenvueltas.Add(arr);
            }

            // Inferir el tipo de cada columna a partir de sus valores (primer valor no nulo).
            for (int i = 0; i < n; i++)
            {
                bool encontrado = false;
                bool esString = false;
                foreach (var arr in filasDesenvueltas)
                {
                    // Only the first non-null value in a column decides its type. [null, "abc", 5]
                    // gives string; [null, 7] gives object, because 7 unwraps to long. A
                    // date-formatted string unwraps to DateTime, so its column is object. A column
                    // holding only nulls becomes string.
                    if (arr[i] != null) { encontrado = true; esString = arr[i] is string; break; }
                }
                // string si el 1er no nulo es string, o si la columna entera viene vacía;
                // object cuando el 1er no nulo no es string.
                dt.Columns.AddDedup(src.Columnas[i], (esString || !encontrado) ? typeof(string) : typeof(object));
            }

            foreach (var arr in filasDesenvueltas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < n; i++)
                    row[i] = arr[i] ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }

            // Marks every row Unchanged, so the table reports no pending changes to whoever binds
            // or inspects it.
            dt.AcceptChanges();
            return dt;
        }

        // Desenvuelve un JsonElement en un tipo .NET nativo preservando tipos numéricos y de fecha.
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Values that are not a JsonElement are returned unchanged.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        // A string that JsonElement.TryGetDateTime accepts in ISO 8601 form comes
                        // back as DateTime; any other string is returned as text.
                        var s = je.GetString();
                        // Intentar parsear fecha desde cadena
                        if (je.TryGetDateTime(out DateTime dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Integers that fit in a long come back as long, so 42 gives 42L. A value
                        // such as 1.5 fails that test and comes back as a double.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        // If neither numeric conversion succeeds, the number's JSON text is
                        // returned as a string.
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind are returned as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
