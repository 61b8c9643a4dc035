/*
 * Client-side model of a long work cycle made of a run of working days (diasOn) followed by days
 * off (diasOff), with persistence delegated to ServiceLocator.RhCicloLargo. Agregar stores the id
 * the service returns, and Guardar uses that id to choose between insert and update. EstadoDia
 * works only on the two day counts and makes no service call. Listings come back as a table DTO
 * and are rebuilt into a DataTable by ToDt, with JSON cells converted through Unwrap.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhCicloLargo
    {
        #region PROPIEDADES

        public int id { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public int diasOn { get; set; }
        public int diasOff { get; set; }
        public TimeSpan horaInicioVirtual { get; set; }
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }
        public string observacion { get; set; }

        #endregion

        #region CONSTRUCTORES

        public RhCicloLargo()
        {
            id = 0;
            codempresa = 0;
            nombre = "";
            diasOn = 0;
            diasOff = 0;
            // New cycles default to a 07:00 virtual start, an active flag of 1 and the local
            // creation time.
            horaInicioVirtual = new TimeSpan(7, 0, 0);
            activo = 1;
            fechainc = DateTime.Now;
            usuario = "";
            observacion = "";
        }

        #endregion

        #region METODOS

        public DataTable ObtenerTodos(int pCodEmpresa)
            => ToDt(ServiceLocator.RhCicloLargo.ObtenerTodos(new RhCicloLargoEmpresaInputDto { Codempresa = pCodEmpresa }).GetAwaiter().GetResult());

        /// <summary>
        /// Keeps the returned id on the instance, so a later Guardar on the same object updates
        /// instead of inserting again.
        /// </summary>
        public int Agregar()
        {
            id = ServiceLocator.RhCicloLargo.Agregar(BuildDto()).GetAwaiter().GetResult();
            return id;
        }

        public void Modificar()
            => ServiceLocator.RhCicloLargo.Modificar(BuildDto()).GetAwaiter().GetResult();

        public void Guardar()
        {
            // An id of 0 or less is treated as not yet stored.
            if (id > 0) Modificar();
            else Agregar();
        }

        /// <summary>
        /// Classifies a date within the repeating pattern that starts on fechaInicioCicloEmpleado,
        /// ignoring the time of day on both arguments.
        /// </summary>
        public string EstadoDia(DateTime fechaInicioCicloEmpleado, DateTime fecha)
        {
            var periodoPatron = diasOn + diasOff;
            if (periodoPatron <= 0) return "OFF";

            var diffDias = (int)(fecha.Date - fechaInicioCicloEmpleado.Date).TotalDays;
            // The double modulo keeps the position in 0..period-1 even for dates before the start.
            // With diasOn 4 and diasOff 3, a date 9 days after the start gives 9 % 7 = 2, and one
            // day before gives ((-1 % 7) + 7) % 7 = 6.
            var posPatron = ((diffDias % periodoPatron) + periodoPatron) % periodoPatron;

            // Positions from diasOn upward are rest days. In the example above, position 6 is OFF,
            // 2 is ON_INTER, 0 is ON_PRIMER and 3 is ON_ULTIMO.
            if (posPatron >= diasOn) return "OFF";
            // This check comes before the last-day check, so a cycle with diasOn 1 reports its
            // single working day as ON_PRIMER.
            if (posPatron == 0) return "ON_PRIMER";
            if (posPatron == diasOn - 1) return "ON_ULTIMO";
            return "ON_INTER";
        }

        #endregion

        #region PROGRAMACION

        public async Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
            => ToDt(await ServiceLocator.RhCicloLargo.ObtenerTodos(new RhCicloLargoEmpresaInputDto { Codempresa = pCodEmpresa }).ConfigureAwait(false));

        public async Task<int> AgregarAsync()
        {
            // Like Agregar, keeps the returned id so later saves become updates.
            id = await ServiceLocator.RhCicloLargo.Agregar(BuildDto()).ConfigureAwait(false);
            return id;
        }

        public async Task ModificarAsync()
            => await ServiceLocator.RhCicloLargo.Modificar(BuildDto()).ConfigureAwait(false);

        #endregion

        #region HELPERS

        /// <summary>
        /// HoraInicioVirtual is sent as hours and minutes only, so 7:30:45 goes out as "07:30";
        /// seconds and whole days are dropped.
        /// </summary>
        private RhCicloLargoDto BuildDto() => new RhCicloLargoDto
        {
            Id = id,
            Codempresa = codempresa,
            Nombre = nombre,
            DiasOn = diasOn,
            DiasOff = diasOff,
            HoraInicioVirtual = horaInicioVirtual.ToString(@"hh\:mm"),
            Activo = activo,
            Fechainc = fechainc,
            Usuario = usuario,
            Observacion = observacion
        };

        // Reconstruye un DataTable a partir de columnas y filas; los valores llegan tras el
        // round-trip JSON y se desempaquetan (string/long/double/bool/DBNull) antes de agregarse.
        private static DataTable ToDt(RhCicloLargoTablaDto src)
        {
            var dt = new DataTable();
            // A missing DTO or header list yields an empty table, and a missing row list yields
            // the columns with no rows.
            if (src == null || src.Columnas == null) return dt;
            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var row in src.Filas)
            {
                // Each row is cut or padded to the column count. Cells absent from a short row
                // stay null, and Rows.Add replaces a null with the column's default value.
                var cells = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < row.Count; i++)
                    cells[i] = Unwrap(row[i]);
                dt.Rows.Add(cells);
            }
            // The rows are committed so they report Unchanged rather than Added.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Unlike the converter in RhCargasFamiliares, this one maps null to DBNull.Value
            // itself and leaves date-like strings as plain text.
            if (v is not JsonElement e) return v ?? DBNull.Value;
            switch (e.ValueKind)
            {
                case JsonValueKind.Null: return DBNull.Value;
                case JsonValueKind.String: return e.GetString() ?? "";
                case JsonValueKind.Number:
                    // Integers become long and fractions become double; a number neither call
                    // accepts falls back to its raw JSON text.
                    if (e.TryGetInt64(out var l)) return l;
                    if (e.TryGetDouble(out var d)) return d;
                    return e.GetRawText();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return e.GetRawText();
            }
        }

        #endregion
    }
}
