/*
 * Holds one shift rule for an area and exchanges it with the service behind
 * ServiceLocator.RhReglaTurno. Its key is company, area and shift code, used by Existe, Eliminar
 * and Guardar. Writes go through BuildDto, which turns the two TimeSpan times into hh:mm strings.
 * Reads return a DataTable rebuilt from the service's column-and-row DTO by ToDt and Unwrap. Each
 * operation has a blocking form and an async form, except Guardar, which is blocking only.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhReglaTurno
    {
        public int codempresa { get; set; }
        public string codArea { get; set; }
        public string codTurno { get; set; }
        /// <summary>
        /// Only hours and minutes reach the service: BuildDto formats with hh\:mm, so 8 h 30 min 45
        /// s is sent as 08:30 and a span of one day or more loses its day part.
        /// </summary>
        public TimeSpan horaEntrada { get; set; }
        public TimeSpan horaSalida { get; set; }
        /// <summary>
        /// Sent to the service as the same string; no length or character check is made here.
        /// </summary>
        public string diasSemana { get; set; }
        public int minutosAlmuerzo { get; set; }
        public int minutosMerienda { get; set; }
        public int minutosBreak { get; set; }
        public int toleranciaAtrasoMin { get; set; }

        public RhReglaTurno()
        {
            codempresa = 0;
            codArea = string.Empty;
            // New instances default to shift code D and diasSemana 1111100, a seven-character
            // string, with all times and minute counts at zero.
            codTurno = "D";
            horaEntrada = TimeSpan.Zero;
            horaSalida = TimeSpan.Zero;
            diasSemana = "1111100";
            minutosAlmuerzo = 0;
            minutosMerienda = 0;
            minutosBreak = 0;
            toleranciaAtrasoMin = 0;
        }

        // ---------- Synchronous surface (delegates to ServiceLocator) ----------

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            // Blocks until the service task ends, then converts the table DTO; task failures
            // surface as their own exception type.
            return ToDt(ServiceLocator.RhReglaTurno.ObtenerTodos(
                new RhReglaTurnoEmpresaInputDto { Codempresa = pCodEmpresa })
                .GetAwaiter().GetResult());
        }

        public bool Existe(int pCodEmpresa, string pCodArea, string pCodTurno)
        {
            // The three-part key comes from the arguments, not from the instance fields.
            return ServiceLocator.RhReglaTurno.Existe(
                new RhReglaTurnoKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, CodTurno = pCodTurno })
                .GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.RhReglaTurno.Agregar(BuildDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RhReglaTurno.Modificar(BuildDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int pCodEmpresa, string pCodArea, string pCodTurno)
        {
            // Deletes by the key passed in; the instance fields stay as they were.
            ServiceLocator.RhReglaTurno.Eliminar(
                new RhReglaTurnoKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, CodTurno = pCodTurno })
                .GetAwaiter().GetResult();
        }

        // ---------- Async variants ----------

        public async Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
        {
            // ConfigureAwait(false) lets ToDt run without resuming on the caller's synchronization
            // context.
            var tabla = await ServiceLocator.RhReglaTurno.ObtenerTodos(
                new RhReglaTurnoEmpresaInputDto { Codempresa = pCodEmpresa })
                .ConfigureAwait(false);
            return ToDt(tabla);
        }

        public async Task<bool> ExisteAsync(int pCodEmpresa, string pCodArea, string pCodTurno)
        {
            return await ServiceLocator.RhReglaTurno.Existe(
                new RhReglaTurnoKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, CodTurno = pCodTurno })
                .ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.RhReglaTurno.Agregar(BuildDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RhReglaTurno.Modificar(BuildDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int pCodEmpresa, string pCodArea, string pCodTurno)
        {
            await ServiceLocator.RhReglaTurno.Eliminar(
                new RhReglaTurnoKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, CodTurno = pCodTurno })
                .ConfigureAwait(false);
        }

        // ---------- Guardar dispatch ----------
        public void Guardar()
        {
            // Checks the instance's own three-part key, then sends a second request: Modificar if
            // the row is reported present, Agregar otherwise.
            if (Existe(codempresa, codArea, codTurno))
            {
                Modificar();
                return;
            }
            Agregar();
        }

        // ---------- Private ----------

        private RhReglaTurnoDto BuildDto()
        {
            // Creates a new DTO from the current fields on each call; the two times become strings
            // such as 07:00 while every other field is copied as is.
            return new RhReglaTurnoDto
            {
                Codempresa = codempresa,
                CodArea = codArea,
                CodTurno = codTurno,
                HoraEntrada = horaEntrada.ToString(@"hh\:mm"),
                HoraSalida = horaSalida.ToString(@"hh\:mm"),
                DiasSemana = diasSemana,
                MinutosAlmuerzo = minutosAlmuerzo,
                MinutosMerienda = minutosMerienda,
                MinutosBreak = minutosBreak,
                ToleranciaAtrasoMin = toleranciaAtrasoMin,
            };
        }

        /// <summary>
        /// Converts the column-list-plus-rows DTO into a DataTable with one object-typed column per
        /// name.
        /// </summary>
        private static DataTable ToDt(RhReglaTurnoTablaDto src)
        {
            var dt = new DataTable();
            // A null DTO or column list returns a DataTable with no columns at all.
            if (src == null || src.Columnas == null)
            {
                return dt;
            }

            foreach (var col in src.Columnas)
            {
                dt.Columns.AddDedup(col, typeof(object));
            }

            // With columns but no row list, the table is returned with its columns and zero rows.
            if (src.Filas == null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (var fila in src.Filas)
            {
                var values = new object[dt.Columns.Count];
                // Stops at the shorter of the column count and the row length; missing trailing
                // cells are left null and get the column default in Rows.Add, and extra cells are
                // ignored.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                {
                    values[i] = Unwrap(fila[i]);
                }
                dt.Rows.Add(values);
            }

            // Marks every added row Unchanged so the table carries no pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Maps a cell from the deserialized reply to a value a DataTable can hold.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null)
            {
                return DBNull.Value;
            }

            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String:
                        return je.GetString() ?? string.Empty;
                    case System.Text.Json.JsonValueKind.Number:
                        // Whole numbers within long range return as long; others such as 7.5
                        // return as double; the raw text is the last resort.
                        if (je.TryGetInt64(out long l))
                        {
                            return l;
                        }
                        if (je.TryGetDouble(out double d))
                        {
                            return d;
                        }
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    default:
                        // Objects, arrays and undefined values are kept as their raw JSON text.
                        return je.GetRawText();
                }
            }
            // Non-JsonElement values are returned as they are.
            return v;
        }
    }
}
