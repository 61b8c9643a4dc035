/*
 * Gives DetalleEjercicio awaitable instance methods that forward to
 * ServiceLocator.DetalleEjercicio and mirror the blocking methods of the same class.
 * ObtenerTodosAsync reshapes the returned list into a DataTable, and AgregarAsync sends the
 * current properties through ToDto.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public partial class DetalleEjercicio
    {
        public async Task<DataTable> ObtenerTodosAsync(int ejercicio, int codempresa)
        {
            var list = await ServiceLocator.DetalleEjercicio.ObtenerTodos(ejercicio, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Columns are added in the same order as the values in Rows.Add below. Rows.Add
            // assigns by position, so reordering one without the other misplaces data; the DTO's
            // anio fills the column named año.
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("mes", typeof(int));
            dt.Columns.AddDedup("año", typeof(int));
            dt.Columns.AddDedup("numerocomprobante", typeof(int));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("indicador", typeof(string));
            foreach (var d in list)
                dt.Rows.Add(d.registro, d.mes, d.anio, d.numerocomprobante, d.status ?? "", d.indicador ?? "");
            // AcceptChanges marks every added row Unchanged, so GetChanges on the new table
            // returns null until a row is edited.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<bool> ExisteReg2Async(int mes, int año, int ejercicio, int codempresa)
        {
            return await ServiceLocator.DetalleEjercicio.ExisteReg2(mes, año, ejercicio, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> EsActivoAsync(int mes, int año, int ejercicio, int codempresa)
        {
            return await ServiceLocator.DetalleEjercicio.EsActivo(mes, año, ejercicio, codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            // Sends the properties as they stand; ToDto sends a null status or indicador as an
            // empty string.
            await ServiceLocator.DetalleEjercicio.Agregar(ToDto()).ConfigureAwait(false);
        }
        public async Task EliminarAsync(int ejercicio, int codempresa)
        {
            await ServiceLocator.DetalleEjercicio.Eliminar(ejercicio, codempresa).ConfigureAwait(false);
        }
        public async Task ActualizaEjercicioAsync(int codempresa)
        {
            await ServiceLocator.DetalleEjercicio.ActualizaEjercicio(codempresa).ConfigureAwait(false);
        }
        public async Task PromediodeVentaAsync(int mes, int año, int codempresa)
        {
            await ServiceLocator.DetalleEjercicio.PromediodeVenta(mes, año, codempresa).ConfigureAwait(false);
        }
    }
}
