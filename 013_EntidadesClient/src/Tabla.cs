/*
 * Holds one table-definition row fetched by code and turns query results into a DataTable. The
 * blocking constructor and CreateAsync both fill the same six fields from
 * ServiceLocator.Tabla.Top1, using empty strings and false when nothing comes back. The
 * parameterless constructor leaves the strings null. ObtenerValoresTabla and its async twin send
 * the query through the service and pass the column-and-row DTO to ToDt, which unwraps each JSON
 * cell into a CLR value.
 */
namespace Entidades.Client
{
    using System;
    using System.Data;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Entidades.Contracts.Dtos;

    /// <summary>
    /// Wrapper de cliente para Tabla que llama al endpoint /api/tabla.
    /// Propiedades lowercase (`codtabla`, `nombre`, etc.). El ctor sync y
    /// ObtenerValoresTabla hacen `.GetAwaiter().GetResult()` para preservar firmas
    /// síncronas. <c>CreateAsync</c> es la variante asíncrona del ctor.
    /// </summary>
    public class Tabla
    {
        #region propiedades
        public string codtabla { get; set; }
        public string nombre { get; set; }
        public string campoid { get; set; }
        public string camponombre { get; set; }
        public string where { get; set; }
        public bool multiempresa { get; set; }
        #endregion

        /// <summary>
        /// Same mapping as the Tabla(string) constructor; a field added to one must be added to the
        /// other.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codtabla)
        {
            var dto = await ServiceLocator.Tabla.Top1(codtabla).ConfigureAwait(false);
            if (dto != null)
            {
                this.codtabla = dto.codtabla;
                this.nombre = dto.nombre;
                this.campoid = dto.campoid;
                this.camponombre = dto.camponombre;
                this.where = dto.where;
                this.multiempresa = dto.multiempresa;
            }
            else
            {
                this.codtabla = "";
                this.nombre = "";
                this.campoid = "";
                this.camponombre = "";
                this.where = "";
                this.multiempresa = false;
            }
        }

        /// <summary>
        /// Factory async — construye una instancia de Tabla con los campos cargados desde el endpoint.
        /// </summary>
        public static async Task<Tabla> CreateAsync(string codtabla)
        {
            var instance = new Tabla();
            // The fields are unset until this await completes, so the instance is returned only
            // afterwards.
            await instance.InitializeFromApiAsync1(codtabla).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Leaves every string property null, unlike a lookup that found nothing, which sets them
        /// to empty strings.
        /// </summary>
        public Tabla() { }

        public Tabla(string codtabla)
        {
            var dto = ServiceLocator.Tabla.Top1(codtabla).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codtabla = dto.codtabla;
                this.nombre = dto.nombre;
                this.campoid = dto.campoid;
                this.camponombre = dto.camponombre;
                this.where = dto.where;
                this.multiempresa = dto.multiempresa;
            }
            else
            {
                this.codtabla = "";
                this.nombre = "";
                this.campoid = "";
                this.camponombre = "";
                this.where = "";
                this.multiempresa = false;
            }
        }

        #region métodos
        public DataTable ObtenerValoresTabla(string Query)
        {
            var dto = ServiceLocator.Tabla.ObtenerValoresTabla(Query).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        /// <summary>
        /// A null DTO yields an empty table with no columns; columns are typed object so each cell
        /// keeps whatever type Unwrap produced.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            // AddDedup: las columnas del servidor pueden repetirse y
            // DataTable.Columns rechaza duplicados.
            foreach (string c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (List<object> cells in dto.Filas)
            {
                var row = dt.NewRow();
                // The loop is bounded by both counts: with three columns, a row of two cells
                // leaves the third as DBNull, and a row of four drops the fourth.
                for (int i = 0; i < cells.Count && i < dt.Columns.Count; i++)
                {
                    // A DataRow holds DBNull.Value rather than null for a missing value.
                    row[i] = Unwrap(cells[i]) ?? DBNull.Value;
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Cells deserialized as object arrive as JsonElement; any other value is returned as
            // it is.
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = je.GetString();
                        // Reconstruye DateTime si el string es una fecha ISO 8601.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Int64 is tried first, so 42 stays an integer (long) and only 1.5 becomes
                        // a double; raw text is kept for a number neither can hold.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // Objects, arrays and undefined values match no case and fall through to
                    // return the JsonElement itself.
                    case System.Text.Json.JsonValueKind.Null: return null;
                }
            }
            return v;
        }

        public async Task<DataTable> ObtenerValoresTablaAsync(string Query)
        {
            var dto = await ServiceLocator.Tabla.ObtenerValoresTabla(Query).ConfigureAwait(false);
            return ToDt(dto);
        }
        #endregion
    }
}
