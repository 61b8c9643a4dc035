/*
 * Turns the DTO lists returned by the diary service into DataTables, one method per query:
 * annulled vouchers, archived versions and the lines of one voucher. Each method awaits the
 * service held by ServiceLocator, builds a table with fixed column names and types, then adds one
 * row per DTO. Values in Rows.Add are matched to columns by position, so the column list and the
 * argument order must change together.
 */
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DiarioFueraContabilidad
    {
        public async Task<DataTable> ConsultarAnuladosAsync(int codempresa, DateTime desde, DateTime hasta, string origen, int numero)
        {
            // With ConfigureAwait(false), the rest of the method, including building the table,
            // may run off the caller's synchronization context.
            var rows = await ServiceLocator.DiarioFueraContabilidad.ConsultarAnuladosAsync(codempresa, desde, hasta, origen, numero).ConfigureAwait(false);
            var dt = new DataTable("anulados");
            dt.Columns.Add("numerocomprobante", typeof(int));
            dt.Columns.Add("fecha", typeof(DateTime));
            dt.Columns.Add("codtipocomprobante", typeof(string));
            dt.Columns.Add("origen", typeof(string));
            dt.Columns.Add("nroorigen", typeof(long));
            dt.Columns.Add("numeracion", typeof(string));
            dt.Columns.Add("descripciongeneral", typeof(string));
            dt.Columns.Add("fechaEliminacionLogica", typeof(DateTime));
            dt.Columns.Add("usuarioEliminacionLogica", typeof(string));
            dt.Columns.Add("motivoEliminacionLogica", typeof(string));
            dt.Columns.Add("lineas", typeof(int));
            dt.Columns.Add("debe", typeof(decimal));
            dt.Columns.Add("haber", typeof(decimal));
            dt.Columns.Add("numeroVigente", typeof(int));
            // An empty result still yields a table with all columns and no rows. A missing
            // deletion date is written explicitly as DBNull.Value, so the DateTime column reads as
            // having no value.
            foreach (var x in rows)
                dt.Rows.Add(x.numerocomprobante, x.fecha, x.codtipocomprobante, x.origen, x.nroorigen, x.numeracion, x.descripciongeneral,
                    x.fechaEliminacionLogica.HasValue ? (object)x.fechaEliminacionLogica.Value : DBNull.Value,
                    x.usuarioEliminacionLogica, x.motivoEliminacionLogica, x.lineas, x.debe, x.haber, x.numeroVigente);
            return dt;
        }

        public async Task<DataTable> ConsultarVersionesAsync(int codempresa, DateTime desde, DateTime hasta, string origen, int numero)
        {
            var rows = await ServiceLocator.DiarioFueraContabilidad.ConsultarVersionesAsync(codempresa, desde, hasta, origen, numero).ConfigureAwait(false);
            var dt = new DataTable("versiones");
            dt.Columns.Add("id_evento_archivo", typeof(Guid));
            dt.Columns.Add("numerocomprobante", typeof(int));
            dt.Columns.Add("fecha", typeof(DateTime));
            dt.Columns.Add("codtipocomprobante", typeof(string));
            dt.Columns.Add("origen", typeof(string));
            dt.Columns.Add("nroorigen", typeof(long));
            dt.Columns.Add("descripciongeneral", typeof(string));
            dt.Columns.Add("fecha_archivo", typeof(DateTime));
            dt.Columns.Add("usuario_archivo", typeof(string));
            dt.Columns.Add("motivo_archivo", typeof(string));
            dt.Columns.Add("tipoArchivo", typeof(string));
            dt.Columns.Add("lineas", typeof(int));
            dt.Columns.Add("debe", typeof(decimal));
            dt.Columns.Add("haber", typeof(decimal));
            dt.Columns.Add("estadoActual", typeof(int));
            // Here both fecha and fecha_archivo are nullable and become DBNull.Value when absent.
            // id_evento_archivo fills the leading Guid column.
            foreach (var x in rows)
                dt.Rows.Add(x.id_evento_archivo, x.numerocomprobante, x.fecha.HasValue ? (object)x.fecha.Value : DBNull.Value, x.codtipocomprobante, x.origen, x.nroorigen, x.descripciongeneral,
                    x.fecha_archivo.HasValue ? (object)x.fecha_archivo.Value : DBNull.Value, x.usuario_archivo, x.motivo_archivo, x.tipoArchivo, x.lineas, x.debe, x.haber, x.estadoActual);
            return dt;
        }

        /// <summary>
        /// idEvento is passed through unchanged. The API client adds it to the query only when it
        /// has a value, so null asks for the lines without an event filter.
        /// </summary>
        public async Task<DataTable> ObtenerLineasAsync(int codempresa, int numerocomprobante, Guid? idEvento)
        {
            var rows = await ServiceLocator.DiarioFueraContabilidad.ObtenerLineasAsync(codempresa, numerocomprobante, idEvento).ConfigureAwait(false);
            var dt = new DataTable("lineas");
            dt.Columns.Add("registro", typeof(int));
            dt.Columns.Add("codcuenta", typeof(string));
            dt.Columns.Add("cuenta", typeof(string));
            dt.Columns.Add("descripcion", typeof(string));
            dt.Columns.Add("debe", typeof(decimal));
            dt.Columns.Add("haber", typeof(decimal));
            dt.Columns.Add("auxiliard", typeof(string));
            dt.Columns.Add("codcentrocostos", typeof(string));
            // Every field is copied as it comes, with no null conversion, in the same order as the
            // columns declared above.
            foreach (var x in rows)
                dt.Rows.Add(x.registro, x.codcuenta, x.cuenta, x.descripcion, x.debe, x.haber, x.auxiliard, x.codcentrocostos);
            return dt;
        }
    }
}
