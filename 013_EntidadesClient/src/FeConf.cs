/*
 * Exposes configuration read through ServiceLocator.FeConf as DataTables and forwards
 * configuration writes to the same service, in both an async form and a blocking sync form. Each
 * read awaits the service's DTO list and builds a table of string columns under fixed names. It
 * copies each DTO into one row in column order, turning nulls into empty strings, then calls
 * AcceptChanges. Each write packs its arguments into an input DTO, again replacing null strings
 * with empty ones. The sync methods block the calling thread on the service task through
 * GetAwaiter().GetResult().
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Holds no fields, and every instance goes through the same ServiceLocator.FeConf, so
    /// instances are interchangeable.
    /// </summary>
    public class FeConf 
    {

        public FeConf() { }


        public async Task<DataTable> ObtenerCarpetasAsync(int codempresa)
        {
            // After this await, the method may continue on a pool thread, and it touches only the
            // new DataTable.
            var list = await ServiceLocator.FeConf.ObtenerCarpetas(codempresa).ConfigureAwait(false);
            var t = new DataTable();
            // Column order must match the positional values in Rows.Add below, because Rows.Add
            // assigns values by index, not by name.
            t.Columns.AddDedup("d_rutacompgenerados", typeof(string));
            t.Columns.AddDedup("d_rutacompfirmados", typeof(string));
            t.Columns.AddDedup("d_rutacompAutorizados", typeof(string));
            t.Columns.AddDedup("d_rutacompNoAutorizados", typeof(string));
            t.Columns.AddDedup("d_rutacompEnviados", typeof(string));
            // An empty list yields a table with all five columns and zero rows. The ?? "" keeps
            // cells from holding DBNull.
            foreach (var r in list)
                t.Rows.Add(r.d_rutacompgenerados ?? "", r.d_rutacompfirmados ?? "", r.d_rutacompAutorizados ?? "", r.d_rutacompNoAutorizados ?? "", r.d_rutacompEnviados ?? "");
            // AcceptChanges marks the added rows Unchanged, so GetChanges or a data adapter sees
            // no pending inserts.
            t.AcceptChanges();
            return t;
        }

        public async Task<DataTable> MuestraDatosEmailAsync(int codempresa)
        {
            var list = await ServiceLocator.FeConf.MuestraDatosEmail(codempresa).ConfigureAwait(false);
            var t = new DataTable();
            t.Columns.AddDedup("d_servidor", typeof(string));
            t.Columns.AddDedup("n_puerto", typeof(string));
            t.Columns.AddDedup("n_tiempoespera", typeof(string));
            t.Columns.AddDedup("d_remitente", typeof(string));
            t.Columns.AddDedup("d_email", typeof(string));
            // The column is named d_contraseña while the DTO property is d_contrasena, and callers
            // read the table by this column name.
            t.Columns.AddDedup("d_contraseña", typeof(string));
            // Kept as a string column, matching the string value copied from the DTO, although
            // AgregarCorreoAsync takes the flag as a short.
            t.Columns.AddDedup("b_usaSSL", typeof(string));
            foreach (var r in list)
                t.Rows.Add(r.d_servidor ?? "", r.n_puerto ?? "", r.n_tiempoespera ?? "", r.d_remitente ?? "", r.d_email ?? "", r.d_contrasena ?? "", r.b_usaSSL ?? "");
            t.AcceptChanges();
            return t;
        }

        public async Task<DataTable> ObtenerDatosAsync()
        {
            // Unlike the other reads, no codempresa is passed to the service here.
            var list = await ServiceLocator.FeConf.ObtenerDatos().ConfigureAwait(false);
            var t = new DataTable();
            t.Columns.AddDedup("d_NombreRazonSoc", typeof(string));
            t.Columns.AddDedup("d_RUC", typeof(string));
            t.Columns.AddDedup("c_ambiente", typeof(string));
            foreach (var r in list)
                t.Rows.Add(r.d_NombreRazonSoc ?? "", r.d_RUC ?? "", r.c_ambiente ?? "");
            t.AcceptChanges();
            return t;
        }

        public async Task AgregarCarperasAsync(string RutaComGen, string RutaComFirm, string RutaComAut, string RutaComNoAut, string RutaComEnv)
        {
            // Each null path becomes an empty string, so every string member of the DTO is
            // non-null when the service receives it.
            await ServiceLocator.FeConf.AgregarCarperas(new FeConfAgregarCarpetasInputDto
            {
                RutaComGen = RutaComGen ?? "", RutaComFirm = RutaComFirm ?? "", RutaComAut = RutaComAut ?? "",
                RutaComNoAut = RutaComNoAut ?? "", RutaComEnv = RutaComEnv ?? ""
            }).ConfigureAwait(false);
        }

        public async Task AgregarCorreoAsync(string Servidor, string Puerto, string Espera, string Remitente, string EmailRemitente, string Pwd, short iUsaSSL, int codempresa)
        {
            // Only the string arguments are null-replaced; iUsaSSL and codempresa are passed
            // exactly as given.
            await ServiceLocator.FeConf.AgregarCorreo(new FeConfAgregarCorreoInputDto
            {
                Servidor = Servidor ?? "", Puerto = Puerto ?? "", Espera = Espera ?? "", Remitente = Remitente ?? "",
                EmailRemitente = EmailRemitente ?? "", Pwd = Pwd ?? "", iUsaSSL = iUsaSSL, codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync()
        {
            // Takes no company code, unlike EliminarCorreoAsync.
            await ServiceLocator.FeConf.Eliminar().ConfigureAwait(false);
        }

        public async Task EliminarCorreoAsync(int codempresa)
        {
            await ServiceLocator.FeConf.EliminarCorreo(codempresa).ConfigureAwait(false);
        }

        /// <summary>Síncrono (compat).</summary>
        public DataTable ObtenerCarpetas(int codempresa)
        {
            // GetAwaiter().GetResult() blocks until the service call finishes and rethrows its
            // original exception rather than an AggregateException.
            var list = ServiceLocator.FeConf.ObtenerCarpetas(codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            // Builds the same schema and rows as ObtenerCarpetasAsync. A change to one must be
            // mirrored in the other, or the two forms return tables of different shape.
            t.Columns.AddDedup("d_rutacompgenerados", typeof(string));
            t.Columns.AddDedup("d_rutacompfirmados", typeof(string));
            t.Columns.AddDedup("d_rutacompAutorizados", typeof(string));
            t.Columns.AddDedup("d_rutacompNoAutorizados", typeof(string));
            t.Columns.AddDedup("d_rutacompEnviados", typeof(string));
            foreach (var r in list)
                t.Rows.Add(r.d_rutacompgenerados ?? "", r.d_rutacompfirmados ?? "", r.d_rutacompAutorizados ?? "", r.d_rutacompNoAutorizados ?? "", r.d_rutacompEnviados ?? "");
            t.AcceptChanges();
            return t;
        }

        public DataTable MuestraDatosEmail(int codempresa)
        {
            // Mirrors MuestraDatosEmailAsync column for column, including the d_contraseña name.
            var list = ServiceLocator.FeConf.MuestraDatosEmail(codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("d_servidor", typeof(string));
            t.Columns.AddDedup("n_puerto", typeof(string));
            t.Columns.AddDedup("n_tiempoespera", typeof(string));
            t.Columns.AddDedup("d_remitente", typeof(string));
            t.Columns.AddDedup("d_email", typeof(string));
            t.Columns.AddDedup("d_contraseña", typeof(string));
            t.Columns.AddDedup("b_usaSSL", typeof(string));
            foreach (var r in list)
                t.Rows.Add(r.d_servidor ?? "", r.n_puerto ?? "", r.n_tiempoespera ?? "", r.d_remitente ?? "", r.d_email ?? "", r.d_contrasena ?? "", r.b_usaSSL ?? "");
            t.AcceptChanges();
            return t;
        }

        public DataTable ObtenerDatos()
        {
            // Like ObtenerDatosAsync, this takes no company code.
            var list = ServiceLocator.FeConf.ObtenerDatos().GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("d_NombreRazonSoc", typeof(string));
            t.Columns.AddDedup("d_RUC", typeof(string));
            t.Columns.AddDedup("c_ambiente", typeof(string));
            foreach (var r in list)
                t.Rows.Add(r.d_NombreRazonSoc ?? "", r.d_RUC ?? "", r.c_ambiente ?? "");
            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Blocking form of AgregarCarperasAsync. Any exception from the service is rethrown
        /// directly to the caller.
        /// </summary>
        public void AgregarCarperas(string RutaComGen, string RutaComFirm, string RutaComAut, string RutaComNoAut, string RutaComEnv) =>
            ServiceLocator.FeConf.AgregarCarperas(new FeConfAgregarCarpetasInputDto
            {
                RutaComGen = RutaComGen ?? "", RutaComFirm = RutaComFirm ?? "", RutaComAut = RutaComAut ?? "",
                RutaComNoAut = RutaComNoAut ?? "", RutaComEnv = RutaComEnv ?? ""
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of AgregarCorreoAsync, with the same null-to-empty handling of the string
        /// fields.
        /// </summary>
        public void AgregarCorreo(string Servidor, string Puerto, string Espera, string Remitente, string EmailRemitente, string Pwd, short iUsaSSL, int codempresa) =>
            ServiceLocator.FeConf.AgregarCorreo(new FeConfAgregarCorreoInputDto
            {
                Servidor = Servidor ?? "", Puerto = Puerto ?? "", Espera = Espera ?? "", Remitente = Remitente ?? "",
                EmailRemitente = EmailRemitente ?? "", Pwd = Pwd ?? "", iUsaSSL = iUsaSSL, codempresa = codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Blocks until the service deletion completes.
        /// </summary>
        public void Eliminar() => ServiceLocator.FeConf.Eliminar().GetAwaiter().GetResult();

        public void EliminarCorreo(int codempresa) => ServiceLocator.FeConf.EliminarCorreo(codempresa).GetAwaiter().GetResult();
    }
}
