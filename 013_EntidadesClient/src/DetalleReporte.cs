/*
 * Exposes report-detail rows from ServiceLocator.DetalleReporte as a DataTable, through an async
 * method and a synchronous twin that blocks on the same call. Unlike DetalleRemision, it has no
 * load, save or delete operations, and neither method reads or fills the instance properties.
 */
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DetalleReporte
    {
        /// <summary>
        /// Rows.Add fills columns by position, so the argument order below must match the column
        /// order. Null strings become empty text, and AcceptChanges leaves every row Unchanged.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codreporte)
        {
            var lista = await ServiceLocator.DetalleReporte.ObtenerTodos(codreporte).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codreporte", typeof(string));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("parametro", typeof(string));
            dt.Columns.AddDedup("titulo", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codtabla", typeof(string));
            dt.Columns.AddDedup("deshabilitar", typeof(string));
            dt.Columns.AddDedup("valordefecto", typeof(string));
            // A null list yields an empty table that still has the full column set, so callers
            // always get a usable schema.
            if (lista != null)
                foreach (var row in lista)
                    dt.Rows.Add(
                        row.codreporte ?? "",
                        row.registro,
                        row.parametro ?? "",
                        row.titulo ?? "",
                        row.codlista ?? "",
                        row.codtabla ?? "",
                        row.deshabilitar ?? "",
                        row.valordefecto ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// These properties are plain holders; no method of this class sets or reads them.
        /// </summary>
        public string codreporte { get; set; }
        public int registro { get; set; }
        public string parametro { get; set; }
        public string titulo { get; set; }
        public string codlista { get; set; }
        public string codtabla { get; set; }
        public string deshabilitar { get; set; }
        public string valordefecto { get; set; }

        public DetalleReporte() { }

        /// <summary>
        /// Blocking twin of ObtenerTodosAsync: GetAwaiter().GetResult() holds the calling thread
        /// until the request completes. Its column layout must stay identical to the async version.
        /// </summary>
        public DataTable ObtenerTodos(string codreporte)
        {
            var lista = ServiceLocator.DetalleReporte.ObtenerTodos(codreporte).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codreporte", typeof(string));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("parametro", typeof(string));
            dt.Columns.AddDedup("titulo", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codtabla", typeof(string));
            dt.Columns.AddDedup("deshabilitar", typeof(string));
            dt.Columns.AddDedup("valordefecto", typeof(string));
            if (lista != null)
                foreach (var row in lista)
                    dt.Rows.Add(
                        row.codreporte ?? "",
                        row.registro,
                        row.parametro ?? "",
                        row.titulo ?? "",
                        row.codlista ?? "",
                        row.codtabla ?? "",
                        row.deshabilitar ?? "",
                        row.valordefecto ?? "");
            dt.AcceptChanges();
            return dt;
        }
    }
}
