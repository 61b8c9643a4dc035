/*
 * Synchronous and asynchronous wrappers forward ObtenerHistorial, ObtenerDetalle, CalcularPreRol
 * and AnularCalculo requests to ServiceLocator.RhHorasCabeceraAut. They reshape its column/row
 * DTOs into a DataTable, DataSet or DataRow. Every method shares one conversion path: ToDt builds
 * a table whose columns are all typed object, and Unwrap maps each JSON cell to a plain .NET
 * value. The sync variants block on the same service calls with GetAwaiter().GetResult(). None of
 * these methods reads the settable properties or their constructor defaults.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Wrapper WinForms sobre ServiceLocator.RhHorasCabeceraAut — llama a la API
    /// y convierte JSON → DataTable/DataSet/DataRow como espera el form.
    /// </summary>
    public class RhHorasCabeceraAut
    {
        // ------- Propiedades del CabeceraAut (DTO equivalente) -------
        public int id { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }
        public string pc { get; set; }
        public int totalEmpleados { get; set; }
        public decimal totalHorasE { get; set; }
        public decimal totalHorasS { get; set; }
        public int anulado { get; set; }
        public DateTime fechaAnula { get; set; }
        public string usuarioAnula { get; set; }
        public string motivoAnula { get; set; }
        public string observacion { get; set; }

        /// <summary>
        /// The three dates other than fechainc share one fixed early value, fechainc takes the
        /// local time at construction, and the strings start empty rather than null.
        /// </summary>
        public RhHorasCabeceraAut()
        {
            this.id = 0;
            this.codempresa = 0;
            this.mes = 0;
            this.anio = 0;
            this.fechaDesde = new DateTime(1900, 1, 1);
            this.fechaHasta = new DateTime(1900, 1, 1);
            this.fechainc = DateTime.Now;
            this.usuario = "";
            this.pc = "";
            this.totalEmpleados = 0;
            this.totalHorasE = 0m;
            this.totalHorasS = 0m;
            this.anulado = 0;
            this.fechaAnula = new DateTime(1900, 1, 1);
            this.usuarioAnula = "";
            this.motivoAnula = "";
            this.observacion = "";
        }

        public DataTable ObtenerHistorial(int pCodEmpresa)
        {
            // GetAwaiter().GetResult() blocks the calling thread until the request finishes. It
            // rethrows the service's own exception rather than an AggregateException.
            var tabla = ServiceLocator.RhHorasCabeceraAut.ObtenerHistorial(new RhHorasCabeceraAutEmpresaInputDto { Codempresa = pCodEmpresa }).GetAwaiter().GetResult();
            return ToDt(tabla);
        }

        public DataTable ObtenerDetalle(int pId)
        {
            var tabla = ServiceLocator.RhHorasCabeceraAut.ObtenerDetalle(new RhHorasCabeceraAutDetalleInputDto { Id = pId }).GetAwaiter().GetResult();
            return ToDt(tabla);
        }

        public DataSet CalcularPreRol(int pCodEmpresa, int pMes, int pAnio, string pUsuario, string pPc, int pSoloPreview)
        {
            var result = ServiceLocator.RhHorasCabeceraAut.CalcularPreRol(new RhHorasCabeceraAutCalcularInputDto
            {
                Codempresa = pCodEmpresa,
                Mes = pMes,
                Anio = pAnio,
                Usuario = pUsuario,
                Pc = pPc,
                SoloPreview = pSoloPreview
            }).GetAwaiter().GetResult();

            var ds = new DataSet();
            // A null result gives an empty DataSet rather than null.
            if (result == null) return ds;
            // Tables are added in the order Resumen then Detalle, and each is added only if it has
            // a column list. If Resumen has none, Detalle becomes Tables[0], so table positions
            // shift.
            if (result.Resumen != null && result.Resumen.Columnas != null) ds.Tables.Add(ToDt(result.Resumen));
            if (result.Detalle != null && result.Detalle.Columnas != null) ds.Tables.Add(ToDt(result.Detalle));
            return ds;
        }

        public DataRow AnularCalculo(int pIdCabecera, string pMotivo, string pUsuario, string pPc)
        {
            var tabla = ToDt(ServiceLocator.RhHorasCabeceraAut.AnularCalculo(new RhHorasCabeceraAutAnularInputDto
            {
                IdCabecera = pIdCabecera,
                Motivo = pMotivo,
                Usuario = pUsuario,
                Pc = pPc
            }).GetAwaiter().GetResult());
            // Only the first returned row is used, and an empty result gives null.
            return tabla.Rows.Count > 0 ? tabla.Rows[0] : null;
        }

        public async Task<DataTable> ObtenerHistorialAsync(int pCodEmpresa)
        {
            // ConfigureAwait(false) lets the table be built off the caller's context, while the
            // caller's own await still resumes on its context.
            var tabla = await ServiceLocator.RhHorasCabeceraAut.ObtenerHistorial(new RhHorasCabeceraAutEmpresaInputDto { Codempresa = pCodEmpresa }).ConfigureAwait(false);
            return ToDt(tabla);
        }

        public async Task<DataTable> ObtenerDetalleAsync(int pId)
        {
            var tabla = await ServiceLocator.RhHorasCabeceraAut.ObtenerDetalle(new RhHorasCabeceraAutDetalleInputDto { Id = pId }).ConfigureAwait(false);
            return ToDt(tabla);
        }

        public async Task<DataSet> CalcularPreRolAsync(int pCodEmpresa, int pMes, int pAnio, string pUsuario, string pPc, int pSoloPreview)
        {
            var result = await ServiceLocator.RhHorasCabeceraAut.CalcularPreRol(new RhHorasCabeceraAutCalcularInputDto
            {
                Codempresa = pCodEmpresa,
                Mes = pMes,
                Anio = pAnio,
                Usuario = pUsuario,
                Pc = pPc,
                SoloPreview = pSoloPreview
            }).ConfigureAwait(false);

            var ds = new DataSet();
            if (result == null) return ds;
            if (result.Resumen != null && result.Resumen.Columnas != null) ds.Tables.Add(ToDt(result.Resumen));
            if (result.Detalle != null && result.Detalle.Columnas != null) ds.Tables.Add(ToDt(result.Detalle));
            return ds;
        }

        public async Task<DataRow> AnularCalculoAsync(int pIdCabecera, string pMotivo, string pUsuario, string pPc)
        {
            var tabla = ToDt(await ServiceLocator.RhHorasCabeceraAut.AnularCalculo(new RhHorasCabeceraAutAnularInputDto
            {
                IdCabecera = pIdCabecera,
                Motivo = pMotivo,
                Usuario = pUsuario,
                Pc = pPc
            }).ConfigureAwait(false));
            return tabla.Rows.Count > 0 ? tabla.Rows[0] : null;
        }

        private static DataTable ToDt(RhHorasCabeceraAutTablaDto src)
        {
            // A null source or a missing column list yields a table with no columns and no rows.
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;
            // Every column is typed object so a cell keeps whatever Unwrap returns; one row may
            // hold long 5 and another the string "5" in the same column.
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            // A table that has columns but no rows is still accepted and returned empty.
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var fila in src.Filas)
            {
                var vals = new object[dt.Columns.Count];
                // The loop is bounded by both the column count and the row length. With three
                // columns and a four-cell row the fourth cell is dropped, and with a two-cell row
                // the third slot of vals stays null.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    vals[i] = Unwrap(fila[i]);
                dt.Rows.Add(vals);
            }
            // AcceptChanges marks the loaded rows Unchanged, so they don't show up as Added to
            // code that checks RowState or GetChanges.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// A JsonElement cell becomes a plain value the table can hold, and any other value passes
        /// through unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            // Both a C# null and a JSON null become DBNull.Value, the empty marker a DataTable
            // cell expects.
            if (v == null) return DBNull.Value;
            if (v is JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return el.GetString() ?? "";
                    case JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes long 42. A value of 42.5 fails
                        // TryGetInt64 and becomes double 42.5, and a number neither method can
                        // read is kept as its raw text.
                        if (el.TryGetInt64(out var l)) return l;
                        if (el.TryGetDouble(out var d)) return d;
                        return el.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects and arrays are kept as their raw JSON text.
                    default: return el.GetRawText();
                }
            }
            return v;
        }
    }
}
