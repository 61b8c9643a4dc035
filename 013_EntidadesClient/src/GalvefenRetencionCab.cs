/*
 * Gives WinForms code DataTable reads and property-based writes for header records over
 * ServiceLocator.GalvefenRetencionCab. ObtenerCab passes the server's column list and row cells
 * through ToDt and Unwrap to build an untyped table. Agregar and Modificar send a DTO that ToDto
 * builds from the current properties at call time, while Eliminar takes an explicit id. Agregar
 * returns the server's new IdCab without writing it back, and each operation has async and
 * blocking forms.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>Clase de cliente WinForms con API estilo DataTable.</summary>
    public class GalvefenRetencionCab
    {
        public async Task<DataTable> ObtenerCabAsync(int anio, int mes, int codempresa)
            => ToDt(await ServiceLocator.GalvefenRetencionCab.ObtenerCab(anio, mes, codempresa).ConfigureAwait(false));

        /// <summary>
        /// The returned id is not stored in the IdCab property. Assign it before calling Modificar
        /// on the same instance, or the update sends the old value.
        /// </summary>
        public async Task<int> AgregarAsync()
            => (await ServiceLocator.GalvefenRetencionCab.Agregar(ToDto()).ConfigureAwait(false)).IdCab;

        public async Task ModificarAsync()
            => await ServiceLocator.GalvefenRetencionCab.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int idCab)
            => await ServiceLocator.GalvefenRetencionCab.Eliminar(idCab).ConfigureAwait(false);

        public int IdCab { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public int codempresa { get; set; }
        public string codSustento { get; set; }
        public string tpIdProv { get; set; }
        public string idProv { get; set; }
        public string tipoProv { get; set; }
        public string denoProv { get; set; }
        public string tipoComprobante { get; set; }
        /// <summary>
        /// Kept as a DateTime here but sent as text; ToDto sets the format.
        /// </summary>
        public DateTime fechaRegistro { get; set; }
        public string establecimiento { get; set; }
        public string puntoEmision { get; set; }
        public string secuencial { get; set; }
        public double baseNoGraIva { get; set; }
        public double baseImponible { get; set; }
        public double baseImpGrav { get; set; }
        public double baseImpExe { get; set; }
        public double montoIce { get; set; }
        public double montoIva { get; set; }
        public string Observacion { get; set; }

        public GalvefenRetencionCab() { }

        public DataTable ObtenerCab(int anio, int mes, int codempresa)
            => ToDt(ServiceLocator.GalvefenRetencionCab.ObtenerCab(anio, mes, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocks until the add completes and rethrows the service's exception unwrapped.
        /// </summary>
        public int Agregar()
            => ServiceLocator.GalvefenRetencionCab.Agregar(ToDto()).GetAwaiter().GetResult().IdCab;

        public void Modificar()
            => ServiceLocator.GalvefenRetencionCab.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int idCab)
            => ServiceLocator.GalvefenRetencionCab.Eliminar(idCab).GetAwaiter().GetResult();

        /// <summary>
        /// Copies every property into a new DTO, and null strings pass through as null.
        /// fechaRegistro is sent as eight digits, a four-digit year then a two-digit month and day,
        /// with no separators and the invariant culture. Neither the UI's regional settings nor the
        /// time of day change it, and an unset value is sent as DateTime.MinValue in that form.
        /// </summary>
        private GalvefenRetencionCabDto ToDto() => new GalvefenRetencionCabDto
        {
            IdCab = IdCab,
            Anio = Anio,
            Mes = Mes,
            codempresa = codempresa,
            codSustento = codSustento,
            tpIdProv = tpIdProv,
            idProv = idProv,
            tipoProv = tipoProv,
            denoProv = denoProv,
            tipoComprobante = tipoComprobante,
            fechaRegistro = fechaRegistro.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
            establecimiento = establecimiento,
            puntoEmision = puntoEmision,
            secuencial = secuencial,
            baseNoGraIva = baseNoGraIva,
            baseImponible = baseImponible,
            baseImpGrav = baseImpGrav,
            baseImpExe = baseImpExe,
            montoIce = montoIce,
            montoIva = montoIva,
            Observacion = Observacion,
        };

        /// <summary>
        /// Same conversion as the detail facade. All columns are typed object in server order
        /// through AddDedup. A null DTO or column list gives no columns, and a null row list gives
        /// columns only. Each row is cut or padded to the column count, so a 2-cell row in a
        /// 4-column table leaves the last two slots null.
        /// </summary>
        private static DataTable ToDt(GalvefenRetencionCabTablaDto src)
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
            // Leaves every row Unchanged, so the loaded data does not count as pending edits.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts JsonElement cells to plain values. A null reference and JSON null both become
        /// DBNull.Value, so those grid cells show empty.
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
                        // A number that fits a long returns a long, so 7 becomes 7L, while 3.25
                        // becomes a double. Any other numeric text stays raw.
                        if (je.TryGetInt64(out var i)) return i;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects and arrays stay as raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
