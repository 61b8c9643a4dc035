/*
 * Holds one area rule as mutable fields and exchanges it with the service reached through
 * ServiceLocator.RhReglaArea. Writes copy the current fields into an RhReglaAreaDto through
 * BuildDto, so the fields must be set before Agregar, Modificar or Guardar runs. Reads and deletes
 * take their key as arguments and ignore the instance fields. Each operation has a blocking form,
 * which waits on the task with GetAwaiter().GetResult(), and an async form. Table results arrive
 * as a column list plus rows; ToDt rebuilds them into a DataTable, and Unwrap turns each JSON cell
 * into a plain CLR value.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhReglaArea
    {
        public int codempresa { get; set; }
        public string codArea { get; set; }
        /// <summary>
        /// The flag-like fields are plain ints copied to the DTO unchanged; this class applies no
        /// range check and gives their values no meaning.
        /// </summary>
        public int permiteExtras { get; set; }
        public int permiteSuplementarias { get; set; }
        public int descuentaAlmuerzo { get; set; }
        public int descuentaMerienda { get; set; }
        public int descuentaBreakNoct { get; set; }
        public int sabadoComoHoraExtra { get; set; }
        public int domingoComoHoraExtra { get; set; }
        public int permiteAusenciaMarcacion { get; set; }
        public int maxDiasSinMarcacionMes { get; set; }
        public decimal topeSueldoExtras { get; set; }
        public int activo { get; set; }
        /// <summary>
        /// Set from the local clock when the object is constructed, not when it is saved; BuildDto
        /// sends whatever value it holds at that moment.
        /// </summary>
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }

        public int aplicaRecargoNocturno { get; set; }
        /// <summary>
        /// The 0.25m initializer runs before the constructor body, and the body sets neither this
        /// property nor aplicaRecargoNocturno, so a new instance sends 0 and 0.25 unless they are
        /// changed.
        /// </summary>
        public decimal porcentajeRecargoNocturno { get; set; } = 0.25m;

        public RhReglaArea()
        {
            codempresa = 0;
            codArea = string.Empty;
            permiteExtras = 0;
            permiteSuplementarias = 0;
            descuentaAlmuerzo = 0;
            descuentaMerienda = 0;
            descuentaBreakNoct = 0;
            sabadoComoHoraExtra = 0;
            domingoComoHoraExtra = 0;
            permiteAusenciaMarcacion = 0;
            maxDiasSinMarcacionMes = 0;
            topeSueldoExtras = 0m;
            // Unlike the other numeric fields, activo starts at 1 rather than 0.
            activo = 1;
            fechainc = DateTime.Now;
            usuario = string.Empty;
        }

        // ---------- Synchronous surface (delegates to ServiceLocator) ----------

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            // Blocks the calling thread until the service task ends; a failure in the task is
            // rethrown as its own exception rather than wrapped in an AggregateException.
            return ToDt(ServiceLocator.RhReglaArea.ObtenerTodos(
                new RhReglaAreaEmpresaInputDto { Codempresa = pCodEmpresa })
                .GetAwaiter().GetResult());
        }

        public bool Existe(int pCodEmpresa, string pCodArea)
        {
            // The key comes from the arguments, not from codempresa and codArea, so any instance
            // can check any key.
            return ServiceLocator.RhReglaArea.Existe(
                new RhReglaAreaKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea })
                .GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            // BuildDto copies the fields at call time, so the insert carries exactly what the
            // instance holds now.
            ServiceLocator.RhReglaArea.Agregar(BuildDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RhReglaArea.Modificar(BuildDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int pCodEmpresa, string pCodArea)
        {
            // Deletes by the key passed in; the instance fields are not read or cleared.
            ServiceLocator.RhReglaArea.Eliminar(
                new RhReglaAreaKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea })
                .GetAwaiter().GetResult();
        }

        // ---------- Async variants ----------

        public async Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
        {
            // ConfigureAwait(false) lets the ToDt conversion below run without returning to the
            // caller's synchronization context.
            var tabla = await ServiceLocator.RhReglaArea.ObtenerTodos(
                new RhReglaAreaEmpresaInputDto { Codempresa = pCodEmpresa })
                .ConfigureAwait(false);
            return ToDt(tabla);
        }

        public async Task<bool> ExisteAsync(int pCodEmpresa, string pCodArea)
        {
            return await ServiceLocator.RhReglaArea.Existe(
                new RhReglaAreaKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea })
                .ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.RhReglaArea.Agregar(BuildDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RhReglaArea.Modificar(BuildDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int pCodEmpresa, string pCodArea)
        {
            await ServiceLocator.RhReglaArea.Eliminar(
                new RhReglaAreaKeyInputDto { Codempresa = pCodEmpresa, CodArea = pCodArea })
                .ConfigureAwait(false);
        }

        // ---------- Guardar: Modificar when the row exists, otherwise Agregar ----------
        public void Guardar()
        {
            // Two separate service calls: the existence check on the instance's own key, then
            // Modificar when the row is reported present or Agregar otherwise. Both are blocking,
            // and there is no async form of this method.
            if (Existe(codempresa, codArea))
            {
                Modificar();
                return;
            }
            Agregar();
        }

        // ---------- Private: DTO builder ----------

        private RhReglaAreaDto BuildDto()
        {
            // Builds a new DTO on each call, so later changes to the instance do not affect a DTO
            // already sent.
            return new RhReglaAreaDto
            {
                Codempresa = codempresa,
                CodArea = codArea,
                PermiteExtras = permiteExtras,
                PermiteSuplementarias = permiteSuplementarias,
                DescuentaAlmuerzo = descuentaAlmuerzo,
                DescuentaMerienda = descuentaMerienda,
                DescuentaBreakNoct = descuentaBreakNoct,
                SabadoComoHoraExtra = sabadoComoHoraExtra,
                DomingoComoHoraExtra = domingoComoHoraExtra,
                PermiteAusenciaMarcacion = permiteAusenciaMarcacion,
                MaxDiasSinMarcacionMes = maxDiasSinMarcacionMes,
                TopeSueldoExtras = topeSueldoExtras,
                Activo = activo,
                Fechainc = fechainc,
                Usuario = usuario,
                AplicaRecargoNocturno = aplicaRecargoNocturno,
                PorcentajeRecargoNocturno = porcentajeRecargoNocturno,
            };
        }

        // ---------- Marshalling: RhReglaAreaTablaDto -> System.Data.DataTable ----------

        private static DataTable ToDt(RhReglaAreaTablaDto src)
        {
            // Rebuilds a DataTable from the column-name list and positional rows of the table DTO.
            var dt = new DataTable();
            // A null DTO or a null column list gives an empty DataTable with no columns.
            if (src == null || src.Columnas == null)
            {
                return dt;
            }

            foreach (var col in src.Columnas)
            {
                // Every column is typed object, so each cell keeps the type Unwrap returns, for
                // example long for 42 and string for text.
                dt.Columns.AddDedup(col, typeof(object));
            }

            if (src.Filas == null)
            {
                // Columns but no row list: the table keeps its columns and comes back with zero
                // rows.
                dt.AcceptChanges();
                return dt;
            }

            foreach (var fila in src.Filas)
            {
                var values = new object[dt.Columns.Count];
                // Copies up to the shorter of column count and row length: with 3 columns and a
                // 2-value row the third slot stays null, so Rows.Add gives it the column default;
                // values past the last column are dropped.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                {
                    values[i] = Unwrap(fila[i]);
                }
                dt.Rows.Add(values);
            }

            // AcceptChanges marks the added rows Unchanged, so the returned table shows no pending
            // inserts.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // A missing cell becomes DBNull.Value, the DataTable convention for an empty value.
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
                        // Whole numbers that fit in a long come back as long, for example 42; a
                        // value like 2.5 fails that and comes back as double; anything neither
                        // accepts keeps its raw JSON text.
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
                    // Objects, arrays and undefined values come back as their raw JSON text.
                    default:
                        return je.GetRawText();
                }
            }

            // Values that are not JsonElement pass through unchanged.
            return v;
        }
    }
}
