/*
 * Holds one special shift pattern for an area, keyed by company, area and tipo. Writes copy the
 * fields into a DTO through BuildDto, turning horaInicio into an hh:mm string. Reads and deletes
 * take the key as arguments. Table reads are rebuilt into a DataTable by ToDt, which passes each
 * cell through Unwrap. Guardar combines an existence check with Modificar or Agregar and exists
 * only in blocking form.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Special shift pattern per area. Routes through
    /// <see cref="ServiceLocator.RhReglaTurnoEspecial"/> for both sync and
    /// async entrypoints.
    /// </summary>
    public class RhReglaTurnoEspecial
    {
        public int codempresa { get; set; }
        public string codArea { get; set; }
        /// <summary>
        /// tipo is the third part of the key used by Existe, Eliminar and Guardar.
        /// </summary>
        public string tipo { get; set; }
        /// <summary>
        /// diasOn and diasOff are sent as the ints they hold; no range check is made here.
        /// </summary>
        public int diasOn { get; set; }
        public int diasOff { get; set; }
        /// <summary>
        /// Only hours and minutes are sent: 6 h 15 min 30 s becomes 06:15, and any day part of the
        /// span is dropped.
        /// </summary>
        public TimeSpan horaInicio { get; set; }
        public string observ { get; set; }

        public RhReglaTurnoEspecial()
        {
            // Every field starts empty or zero; unlike the shift rule, no default tipo is set.
            codempresa = 0;
            codArea = string.Empty;
            tipo = string.Empty;
            diasOn = 0;
            diasOff = 0;
            horaInicio = TimeSpan.Zero;
            observ = string.Empty;
        }

        // ---------- Synchronous surface (delegates to ServiceLocator) ----------

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            // Blocks the calling thread until the task completes, then converts the DTO; a task
            // failure is rethrown unwrapped.
            return ToDt(ServiceLocator.RhReglaTurnoEspecial.ObtenerTodos(
                new RhReglaTurnoEspecialEmpresaInputDto { Codempresa = pCodEmpresa })
                .GetAwaiter().GetResult());
        }

        public bool Existe(int pCodEmpresa, string pCodArea, string pTipo)
        {
            // Uses the key arguments, so the instance fields need not match.
            return ServiceLocator.RhReglaTurnoEspecial.Existe(
                new RhReglaTurnoEspecialKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, Tipo = pTipo })
                .GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.RhReglaTurnoEspecial.Agregar(BuildDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RhReglaTurnoEspecial.Modificar(BuildDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int pCodEmpresa, string pCodArea, string pTipo)
        {
            ServiceLocator.RhReglaTurnoEspecial.Eliminar(
                new RhReglaTurnoEspecialKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, Tipo = pTipo })
                .GetAwaiter().GetResult();
        }

        // ---------- Async variants ----------

        public async Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
        {
            // ConfigureAwait(false) means the ToDt conversion need not run on the caller's
            // synchronization context.
            var tabla = await ServiceLocator.RhReglaTurnoEspecial.ObtenerTodos(
                new RhReglaTurnoEspecialEmpresaInputDto { Codempresa = pCodEmpresa })
                .ConfigureAwait(false);
            return ToDt(tabla);
        }

        public async Task<bool> ExisteAsync(int pCodEmpresa, string pCodArea, string pTipo)
        {
            return await ServiceLocator.RhReglaTurnoEspecial.Existe(
                new RhReglaTurnoEspecialKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, Tipo = pTipo })
                .ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.RhReglaTurnoEspecial.Agregar(BuildDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RhReglaTurnoEspecial.Modificar(BuildDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int pCodEmpresa, string pCodArea, string pTipo)
        {
            await ServiceLocator.RhReglaTurnoEspecial.Eliminar(
                new RhReglaTurnoEspecialKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea, Tipo = pTipo })
                .ConfigureAwait(false);
        }

        // ---------- Guardar dispatch ----------
        public void Guardar()
        {
            // Two separate requests on the instance's own key: the existence check, then Modificar
            // when present or Agregar when absent.
            if (Existe(codempresa, codArea, tipo))
            {
                Modificar();
                return;
            }
            Agregar();
        }

        // ---------- Private ----------

        private RhReglaTurnoEspecialDto BuildDto()
        {
            // A new DTO is built from the fields each time; only horaInicio is reformatted, the
            // rest are copied unchanged.
            return new RhReglaTurnoEspecialDto
            {
                Codempresa = codempresa,
                CodArea = codArea,
                Tipo = tipo,
                DiasOn = diasOn,
                DiasOff = diasOff,
                HoraInicio = horaInicio.ToString(@"hh\:mm"),
                Observ = observ,
            };
        }

        private static DataTable ToDt(RhReglaTurnoEspecialTablaDto src)
        {
            var dt = new DataTable();
            // A null DTO or null column list yields a DataTable with no columns.
            if (src == null || src.Columnas == null)
            {
                return dt;
            }

            foreach (var col in src.Columnas)
            {
                // Columns are typed object so each cell keeps the CLR type chosen by Unwrap.
                dt.Columns.AddDedup(col, typeof(object));
            }

            // Columns present but no row list gives an empty table that still has its columns.
            if (src.Filas == null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (var fila in src.Filas)
            {
                var values = new object[dt.Columns.Count];
                // Copies up to the smaller of column count and row length; a 2-value row in a
                // 3-column table leaves the last slot null for Rows.Add to default, and surplus
                // values are dropped.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                {
                    values[i] = Unwrap(fila[i]);
                }
                dt.Rows.Add(values);
            }

            // AcceptChanges leaves every row in the Unchanged state before the table is returned.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns one deserialized cell into a DataTable-friendly value, with nulls mapped to
        /// DBNull.Value.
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
                        // A number is tried as long first, so 3 stays integral, then as double, so
                        // 3.5 becomes a double, and otherwise it is kept as raw text.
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
                        // Objects, arrays and undefined values fall back to their raw JSON text.
                        return je.GetRawText();
                }
            }
            // Anything that is not a JsonElement is returned without change.
            return v;
        }
    }
}
