/*
 * Turns the fiscal detail lines returned by the ServiceLocator service into a DataTable with five
 * fixed columns: account code, account description, line description, debit and credit. An async
 * method and a blocking twin build the same table in the same way. If the service yields null, the
 * table comes back with its columns and no rows. The remaining members are plain settable
 * properties; the constructor starts the strings empty and leaves the numbers at zero.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleComprobanteFiscal
    {
        public async Task<DataTable> ObtenerTodosAsync(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa)
        {
            var list = await ServiceLocator.DetalleComprobanteFiscal
                .ObtenerTodos(numerocomprobante, mes, anio, ejercicio, codempresa)
                .ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("descripcioncuenta", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("debe", typeof(decimal));
            dt.Columns.AddDedup("haber", typeof(decimal));

            if (list != null)
            {
                // Null strings become empty, so the string cells are never DBNull. Debe and haber
                // are converted to decimal to match the column types.
                foreach (var x in list)
                    dt.Rows.Add(x.codcuenta ?? "", x.descripcioncuenta ?? "", x.descripcion ?? "", (decimal)x.debe, (decimal)x.haber);
            }

            // Marks the rows Unchanged rather than Added, so a caller's GetChanges sees nothing
            // until the table is edited.
            dt.AcceptChanges();
            return dt;
        }

        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public double debe { get; set; }
        public double haber { get; set; }
        public int registro { get; set; }
        public int numerocomprobante { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }

        public DetalleComprobanteFiscal()
        {
            codcuenta = "";
            descripcion = "";
        }

        public DataTable ObtenerTodos(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa)
        {
            // Blocks the calling thread on the async service call. GetResult rethrows the original
            // exception rather than wrapping it in an AggregateException.
            var list = ServiceLocator.DetalleComprobanteFiscal.ObtenerTodos(numerocomprobante, mes, anio, ejercicio, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("descripcioncuenta", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("debe", typeof(decimal));
            dt.Columns.AddDedup("haber", typeof(decimal));
            if (list != null)
            {
                foreach (var x in list)
                    dt.Rows.Add(x.codcuenta ?? "", x.descripcioncuenta ?? "", x.descripcion ?? "", (decimal)x.debe, (decimal)x.haber);
            }
            dt.AcceptChanges();
            return dt;
        }
    }
}
