/*
 * Runs the dashboard queries for one company and returns each result as a DataTable. Most methods
 * build an exec statement for a stored procedure as text, with codempresa as an integer and dates
 * in the "s" pattern, then await DBDatos.DatosTablaAsync; CXC_AGING and CXP_AGING call the
 * blocking DatosTabla instead. The CarVsCob methods pass typed SqlParameters to
 * DBDatos.EjecutarSPTabla and run that synchronous call inside Task.Run, so the caller gets a Task
 * while a thread-pool thread does the work. Each call creates its own DBDatos, so the class keeps
 * no state between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading.Tasks;

using DBAccess;
namespace Entidades {
public    class DashBoard_db
    {


        /// <summary>
        /// Reads every detail line of Vw_DetalleComprobanteFull for the company with no date or
        /// period filter, so the result grows with the company's whole history.
        /// </summary>
        public async Task<DataTable> DashContable_async(int codempresa)
        {
            var sql = "SELECT " +
                        "codempresa, año, mes, " +
                        "numerocomprobante, registro," +
                       "codcuenta, descripcion, debe, haber,auxiliard, " +
                       "codcentrocostos, fecha FROM Vw_DetalleComprobanteFull where " +
                       " codempresa=" + codempresa ;
            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
        public async Task<DataTable> KPI_ContabilidadDashboard(DateTime fecha1, DateTime fecha2, int codempresa)
        {
           

            // Dates go in as ISO 8601 literals, which the server reads the same way whatever the
            // client locale or the session date format.
            var sql = "exec SP_KPI_ContabilidadDashboard " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "','" + fecha2.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }

        /// <summary>
        /// Same call shape as KPI_ContabilidadDashboard: the company, then start and end as
        /// yyyy-MM-ddTHH:mm:ss strings, with the time of day kept.
        /// </summary>
        public async Task<DataTable> CXC_GRID(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec SP_KPI_DashboardCartera " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "','" + fecha2.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
        /// <summary>
        /// Blocking counterpart of CXC_AGINGAsync; both run the same procedure with only the
        /// company code.
        /// </summary>
        public DataTable CXC_AGING(int codempresa)
        {


            var sql = "exec SP_Dashboard_CxC_Aging " + codempresa.ToString();

            var db = new DBDatos();
            var dt =  db.DatosTabla(sql);
            return dt;
        }
        /// <summary>
        /// Blocking counterpart of CXP_AGINGAsync, with the same procedure and argument.
        /// </summary>
        public DataTable CXP_AGING(int codempresa)
        {


            var sql = "exec SP_Dashboard_CxP_Aging " + codempresa.ToString();

            var db = new DBDatos();
            var dt = db.DatosTabla(sql);
            return dt;
        }
        public async Task<DataTable> CXC_AGINGAsync(int codempresa)
        {
            var sql = "exec SP_Dashboard_CxC_Aging " + codempresa.ToString();
            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
        public async Task<DataTable> CXP_AGINGAsync(int codempresa)
        {
            var sql = "exec SP_Dashboard_CxP_Aging " + codempresa.ToString();
            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
        /// <summary>
        /// Sends only the company code to the procedure.
        /// </summary>
        public async Task<DataTable> CXC_ClientesAsync(int codempresa)
        {
            var sql = "exec SP_Dashboard_CxC_Clientes_largo " + codempresa.ToString();
            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
        public async Task<DataTable> CXP_ProveedoresAsync(int codempresa)
        {
            var sql = "exec SP_Dashboard_CxP_Proveedores_largo " + codempresa.ToString();
            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
       
        /// <summary>
        /// Procedure, company and both dates follow the same pattern as CXC_GRID.
        /// </summary>
        public async Task<DataTable> CXP_GRID(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec SP_Dashboard_CxP_Grid " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "','" + fecha2.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
        public async Task<DataTable> BANCOS_MOV(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec SP_BANCOS_MOV " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "','" + fecha2.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }

        public async Task<DataTable> BANCOS_SALDOS(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec SP_BANCOS_SALDOS " + codempresa.ToString();

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
        public async Task<DataTable> CAJA_MOV(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec SP_CAJA_MOV " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "','" + fecha2.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }

        public async Task<DataTable> CAJA_ARQUEO(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec SP_CAJA_ARQUEO " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }

        public async Task<DataTable> EmpleadoResumen(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec RhDashboardAsistencia_Resumen " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "','" + fecha2.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }
       
        public async Task<DataTable> EmpleadoMenos8H(DateTime fecha1, DateTime fecha2, int codempresa)
        {


            var sql = "exec RhDashboardAsistencia_Menos8Horas " + codempresa.ToString() + ",'" + fecha1.ToString("s", CultureInfo.InvariantCulture) + "'";

            var db = new DBDatos();
            var dt = await db.DatosTablaAsync(sql);
            return dt;
        }

        public Task<DataTable> CarVsCob_SucursalesAsync(int codempresa)
        {
            return Task.Run(() =>
            {
                DBDatos db = new DBDatos();
                // The company goes as a typed Int parameter rather than being spliced into SQL
                // text.
                SqlParameter[] prms = new SqlParameter[]
                {
                    new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
                };
                return db.EjecutarSPTabla("dbo.SP_Dashboard_CarVsCob_Sucursales", prms);
            });
        }

        public Task<DateTime?> CarVsCob_FechaMinAsync(int codempresa)
        {
            return Task.Run(() =>
            {
                DBDatos db = new DBDatos();
                SqlParameter[] prms = new SqlParameter[]
                {
                    new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
                };
                DataTable dt = db.EjecutarSPTabla("dbo.SP_Dashboard_CarVsCob_FechaMin", prms);
                // The checks run left to right, so Rows[0] is read only after the table is known
                // to exist and to have a row. A database NULL gives null, so callers can tell "no
                // data" from a real date.
                if (dt == null || dt.Rows.Count == 0 || dt.Rows[0]["FechaMin"] == DBNull.Value)
                {
                    return (DateTime?)null;
                }
                return (DateTime?)Convert.ToDateTime(dt.Rows[0]["FechaMin"]);
            });
        }

        /// <summary>
        /// One of three thin wrappers that differ only in the procedure name; all checks and
        /// parameter building happen in CarVsCob_FlowAsync.
        /// </summary>
        public Task<DataTable> CarVsCob_ARAsync(int codempresa, DateTime desde, DateTime hasta,
            string sucursalesCsv, string agrupacion, bool porSucursal = false)
        {
            return CarVsCob_FlowAsync("dbo.SP_Dashboard_CarVsCob_AR", codempresa, desde, hasta,
                sucursalesCsv, agrupacion, porSucursal);
        }

        public Task<DataTable> CarVsCob_CobrosAsync(int codempresa, DateTime desde, DateTime hasta,
            string sucursalesCsv, string agrupacion, bool porSucursal = false)
        {
            return CarVsCob_FlowAsync("dbo.SP_Dashboard_CarVsCob_Cobros", codempresa, desde, hasta,
                sucursalesCsv, agrupacion, porSucursal);
        }

        public Task<DataTable> CarVsCob_EfectivoAsync(int codempresa, DateTime desde, DateTime hasta,
            string sucursalesCsv, string agrupacion, bool porSucursal = false)
        {
            return CarVsCob_FlowAsync("dbo.SP_Dashboard_CarVsCob_Efectivo", codempresa, desde, hasta,
                sucursalesCsv, agrupacion, porSucursal);
        }

        /// <summary>
        /// Builds the six parameters shared by the CarVsCob flow procedures and runs the named one
        /// on a thread-pool thread.
        /// </summary>
        private Task<DataTable> CarVsCob_FlowAsync(string spName, int codempresa, DateTime desde, DateTime hasta,
            string sucursalesCsv, string agrupacion, bool porSucursal)
        {
            return Task.Run(() =>
            {
                DBDatos db = new DBDatos();
                // agrupacion is reduced to its first letter, uppercased, then checked against D,
                // S, M and A. "mensual" becomes M, while null, "" or "x" fall back to S.
                string ag = string.IsNullOrEmpty(agrupacion) ? "S" : agrupacion.Substring(0, 1).ToUpperInvariant();
                if (ag != "D" && ag != "S" && ag != "M" && ag != "A")
                {
                    ag = "S";
                }
                SqlParameter[] prms = new SqlParameter[]
                {
                    new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                    new SqlParameter("@desde", SqlDbType.Date) { Value = desde.Date },
                    new SqlParameter("@hasta", SqlDbType.Date) { Value = hasta.Date },
                    new SqlParameter("@sucursales", SqlDbType.VarChar, -1) { Value = (object)(sucursalesCsv ?? string.Empty) },
                    new SqlParameter("@agrupacion", SqlDbType.Char, 1) { Value = ag },
                    new SqlParameter("@porSucursal", SqlDbType.Bit) { Value = porSucursal ? 1 : 0 }
                };
                return db.EjecutarSPTabla(spName, prms);
            });
        }
    }
}
