/*
 * Turns the shift-hours service results into DataSet and DataRow objects. Each public method
 * builds an input DTO from its p-prefixed arguments, calls ServiceLocator.RhHorasPorTurno, and
 * maps the returned table DTOs through ToDt. ToDt creates object-typed columns and converts
 * JsonElement cells with Unwrap. The async methods await the service, while their synchronous
 * twins call the same operations and block with GetAwaiter().GetResult(). Tables are added in a
 * fixed order and skipped when absent, so table positions depend on which parts came back.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Capa de presentación de horas por turno: delega en el servicio y
    /// convierte el resultado a DataSet/DataRow.
    /// </summary>
    public class RhHorasPorTurno
    {
        public async Task<DataSet> CalcularPorTurnoAsync(
            int pCodEmpresa, int pMes, int pAnio, string pUsuario, string pPc, int pSoloPreview)
        {
            var dto = await ServiceLocator.RhHorasPorTurno.CalcularPorTurno(new RhHorasPorTurnoCalcularInputDto
            {
                Codempresa  = pCodEmpresa,
                Mes         = pMes,
                Anio        = pAnio,
                Usuario     = pUsuario,
                Pc          = pPc,
                SoloPreview = pSoloPreview
            }).ConfigureAwait(false);

            // Tables are added in the order Resumen, Detalle, Atraso, but any part that is null or
            // has null Columnas is skipped, so positions shift. For example, with Resumen missing,
            // Detalle becomes Tables[0]. A null result gives an empty DataSet rather than null.
            var ds = new DataSet();
            if (dto == null) return ds;
            if (dto.Resumen != null && dto.Resumen.Columnas != null) ds.Tables.Add(ToDt(dto.Resumen));
            if (dto.Detalle != null && dto.Detalle.Columnas != null) ds.Tables.Add(ToDt(dto.Detalle));
            if (dto.Atraso  != null && dto.Atraso.Columnas  != null) ds.Tables.Add(ToDt(dto.Atraso));
            return ds;
        }

        public async Task<DataSet> CalcularPorTurnoFinSemanaAsync(
            int pCodEmpresa, int pMes, int pAnio, string pUsuario, string pPc, int pSoloPreview)
        {
            var dto = await ServiceLocator.RhHorasPorTurno.CalcularPorTurnoFinSemana(new RhHorasPorTurnoCalcularInputDto
            {
                Codempresa  = pCodEmpresa,
                Mes         = pMes,
                Anio        = pAnio,
                Usuario     = pUsuario,
                Pc          = pPc,
                SoloPreview = pSoloPreview
            }).ConfigureAwait(false);

            // Uses the same mapping as CalcularPorTurnoAsync, done by the shared helper.
            return ToDataSetCalculo(dto);
        }

        public async Task<DataSet> GenerarMovimientosAsync(
            int pCodEmpresa, int pCodCabeceraAut, int pSoloPreview, string pUsuario, string pPc)
        {
            var dto = await ServiceLocator.RhHorasPorTurno.GenerarMovimientos(new RhHorasPorTurnoGenerarInputDto
            {
                Codempresa     = pCodEmpresa,
                CodCabeceraAut = pCodCabeceraAut,
                SoloPreview    = pSoloPreview,
                Usuario        = pUsuario,
                Pc             = pPc
            }).ConfigureAwait(false);

            // Movement generation yields at most two tables, Resumen then Detalle; there is no
            // Atraso part here.
            var ds = new DataSet();
            if (dto == null) return ds;
            if (dto.Resumen != null && dto.Resumen.Columnas != null) ds.Tables.Add(ToDt(dto.Resumen));
            if (dto.Detalle != null && dto.Detalle.Columnas != null) ds.Tables.Add(ToDt(dto.Detalle));
            return ds;
        }

        public async Task<DataRow> AnularMovimientosAsync(int pCodEmpresa, int pCodCabeceraAut, string pUsuario)
        {
            var dto = await ServiceLocator.RhHorasPorTurno.AnularMovimientos(new RhHorasPorTurnoAnularInputDto
            {
                Codempresa     = pCodEmpresa,
                CodCabeceraAut = pCodCabeceraAut,
                Usuario        = pUsuario
            }).ConfigureAwait(false);

            // ToDt on a null result gives a table with no columns or rows, so this returns null
            // rather than throwing. When several rows come back, only the first is returned.
            var dt = ToDt(dto);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        // ========== Síncronos (UI WinForms) ==========

        public DataSet CalcularPorTurno(int pCodEmpresa, int pMes, int pAnio, string pUsuario, string pPc, int pSoloPreview)
        {
            // Blocks the calling thread until the service task finishes. GetResult rethrows the
            // original exception rather than an AggregateException.
            var dto = ServiceLocator.RhHorasPorTurno.CalcularPorTurno(new RhHorasPorTurnoCalcularInputDto
            {
                Codempresa  = pCodEmpresa,
                Mes         = pMes,
                Anio        = pAnio,
                Usuario     = pUsuario,
                Pc          = pPc,
                SoloPreview = pSoloPreview
            }).GetAwaiter().GetResult();

            var ds = new DataSet();
            if (dto == null) return ds;
            if (dto.Resumen != null && dto.Resumen.Columnas != null) ds.Tables.Add(ToDt(dto.Resumen));
            if (dto.Detalle != null && dto.Detalle.Columnas != null) ds.Tables.Add(ToDt(dto.Detalle));
            if (dto.Atraso  != null && dto.Atraso.Columnas  != null) ds.Tables.Add(ToDt(dto.Atraso));
            return ds;
        }

        public DataSet CalcularPorTurnoFinSemana(int pCodEmpresa, int pMes, int pAnio, string pUsuario, string pPc, int pSoloPreview)
        {
            var dto = ServiceLocator.RhHorasPorTurno.CalcularPorTurnoFinSemana(new RhHorasPorTurnoCalcularInputDto
            {
                Codempresa  = pCodEmpresa,
                Mes         = pMes,
                Anio        = pAnio,
                Usuario     = pUsuario,
                Pc          = pPc,
                SoloPreview = pSoloPreview
            }).GetAwaiter().GetResult();

            return ToDataSetCalculo(dto);
        }

        /// <summary>
        /// Same two-table mapping as GenerarMovimientosAsync, reached by blocking on the service
        /// task.
        /// </summary>
        public DataSet GenerarMovimientos(int pCodEmpresa, int pCodCabeceraAut, int pSoloPreview, string pUsuario, string pPc)
        {
            var dto = ServiceLocator.RhHorasPorTurno.GenerarMovimientos(new RhHorasPorTurnoGenerarInputDto
            {
                Codempresa     = pCodEmpresa,
                CodCabeceraAut = pCodCabeceraAut,
                SoloPreview    = pSoloPreview,
                Usuario        = pUsuario,
                Pc             = pPc
            }).GetAwaiter().GetResult();

            var ds = new DataSet();
            if (dto == null) return ds;
            if (dto.Resumen != null && dto.Resumen.Columnas != null) ds.Tables.Add(ToDt(dto.Resumen));
            if (dto.Detalle != null && dto.Detalle.Columnas != null) ds.Tables.Add(ToDt(dto.Detalle));
            return ds;
        }

        public DataRow AnularMovimientos(int pCodEmpresa, int pCodCabeceraAut, string pUsuario)
        {
            var dto = ServiceLocator.RhHorasPorTurno.AnularMovimientos(new RhHorasPorTurnoAnularInputDto
            {
                Codempresa     = pCodEmpresa,
                CodCabeceraAut = pCodCabeceraAut,
                Usuario        = pUsuario
            }).GetAwaiter().GetResult();

            // Same first-row-or-null rule as AnularMovimientosAsync.
            var dt = ToDt(dto);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        // ========== Mapeo ==========

        private static DataTable ToDt(RhHorasCabeceraAutTablaDto src)
        {
            // An empty table is returned for a null source or a missing column list, never null,
            // so callers can read Rows.Count directly.
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;

            // Every column is typed object, so cells keep whatever type Unwrap produced; the names
            // go through AddDedup.
            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));

            // When there are columns but no row list, the result is an empty table that still has
            // its schema.
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var f in src.Filas)
            {
                // Each row array is sized to the column count, so cells beyond it are dropped and
                // missing trailing cells stay null in the array. For 3 columns and a row of 2
                // values, only cells[0] and cells[1] are filled.
                var cells = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < f.Count; i++)
                    cells[i] = Unwrap(f[i]);
                dt.Rows.Add(cells);
            }
            // AcceptChanges marks the added rows Unchanged, so the table does not report them as
            // pending changes.
            dt.AcceptChanges();
            return dt;
        }

        private static DataSet ToDataSetCalculo(RhHorasPorTurnoCalcularResultDto dto)
        {
            var ds = new DataSet();
            if (dto == null) return ds;
            if (dto.Resumen != null && dto.Resumen.Columnas != null) ds.Tables.Add(ToDt(dto.Resumen));
            if (dto.Detalle != null && dto.Detalle.Columnas != null) ds.Tables.Add(ToDt(dto.Detalle));
            if (dto.Atraso  != null && dto.Atraso.Columnas  != null) ds.Tables.Add(ToDt(dto.Atraso));
            return ds;
        }

        private static object Unwrap(object v)
        {
            // Both a CLR null and a JSON null map to DBNull.Value, the DataTable convention for a
            // missing value.
            if (v == null) return DBNull.Value;
            // JsonElement cells are converted to plain values here; any other value passes through
            // unchanged.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:   return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    case JsonValueKind.Number:
                        // Integers come back as long and other numbers as double: 42 gives 42L,
                        // while 2.5 fails TryGetInt64 and gives 2.5. If neither parse succeeds,
                        // the raw number text is kept as a string.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True:   return true;
                    case JsonValueKind.False:  return false;
                    // Objects, arrays and any other kinds are kept as their raw JSON text.
                    default:                   return je.GetRawText();
                }
            }
            return v;
        }
    }
}
