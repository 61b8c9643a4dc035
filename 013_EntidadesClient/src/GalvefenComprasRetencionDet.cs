/*
 * Gives WinForms code DataTable reads and property-based writes over
 * ServiceLocator.GalvefenComprasRetencionDet. Reads pass the server's column list and row cells
 * through ToDt, which builds an untyped table and converts each JSON cell with Unwrap. Writes copy
 * the current properties into a new DTO through ToDto at call time. Each operation has an async
 * form and a blocking form that waits with GetAwaiter().GetResult().
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Fachada DataTable para WinForms.
    /// El UI consume DataTable; por debajo se invoca al backend via ServiceLocator.
    /// </summary>
    public class GalvefenComprasRetencionDet
    {
        public async Task<DataTable> ObtenerPorPeriodoAsync(int anio, int mes, int codempresa)
            => ToDt(await ServiceLocator.GalvefenComprasRetencionDet.ObtenerPorPeriodo(anio, mes, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerPorCabAsync(int idCab)
            => ToDt(await ServiceLocator.GalvefenComprasRetencionDet.ObtenerPorCab(idCab).ConfigureAwait(false));

        public async Task AgregarAsync()
            => await ServiceLocator.GalvefenComprasRetencionDet.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.GalvefenComprasRetencionDet.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Deletes the row named by the idDet argument, not by the IdDet property.
        /// </summary>
        public async Task EliminarAsync(int idDet)
            => await ServiceLocator.GalvefenComprasRetencionDet.Eliminar(idDet).ConfigureAwait(false);

        public int IdDet { get; set; }
        public int IdCab { get; set; }
        public string codigo { get; set; }
        public string codigoRetencion { get; set; }
        public double baseImponible { get; set; }
        public double porcentajeRetener { get; set; }
        public double valorRetenido { get; set; }

        public GalvefenComprasRetencionDet() { }

        /// <summary>
        /// Blocks until the service returns and rethrows its exception unwrapped.
        /// </summary>
        public DataTable ObtenerPorPeriodo(int anio, int mes, int codempresa)
            => ToDt(ServiceLocator.GalvefenComprasRetencionDet.ObtenerPorPeriodo(anio, mes, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerPorCab(int idCab)
            => ToDt(ServiceLocator.GalvefenComprasRetencionDet.ObtenerPorCab(idCab).GetAwaiter().GetResult());

        public void Agregar()
            => ServiceLocator.GalvefenComprasRetencionDet.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.GalvefenComprasRetencionDet.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int idDet)
            => ServiceLocator.GalvefenComprasRetencionDet.Eliminar(idDet).GetAwaiter().GetResult();

        private GalvefenComprasRetencionDetDto ToDto() => new GalvefenComprasRetencionDetDto
        {
            IdDet = IdDet,
            IdCab = IdCab,
            codigo = codigo,
            codigoRetencion = codigoRetencion,
            baseImponible = baseImponible,
            porcentajeRetener = porcentajeRetener,
            valorRetenido = valorRetenido,
        };

        /// <summary>
        /// Builds a table whose columns are all typed object, added in the server's order through
        /// AddDedup. A null DTO or null column list gives a table with no columns, and a null row
        /// list gives columns only. Each row is cut or padded to the column count: with 3 columns,
        /// a 5-cell row keeps cells 0 to 2, and a 2-cell row leaves the third slot null.
        /// </summary>
        private static DataTable ToDt(GalvefenComprasRetencionDetTablaDto src)
        {
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var fila in src.Filas)
            {
                var vals = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    vals[i] = Unwrap(fila[i]);
                dt.Rows.Add(vals);
            }
            // Marks every loaded row Unchanged, so the table starts with no pending Added rows and
            // GetChanges returns nothing until the UI edits it.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells deserialized as object arrive as JsonElement. This turns them into plain values a
        /// grid can show, and maps both a null reference and JSON null to DBNull.Value.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    case JsonValueKind.Number:
                        // A whole number that fits a long comes back as long, so 42 gives 42L. A
                        // value like 12.5 fails TryGetInt64 and comes back as the double 12.5. A
                        // number neither method accepts is kept as its raw JSON text.
                        if (je.TryGetInt64(out var i)) return i;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects and arrays are not expanded; the cell holds their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
