/*
 * Represents the header of an employee reimbursement and drives its lifecycle through stored
 * procedures called as EXEC strings. Insertar creates the header and stores the returned
 * codreembolso, then Aprobar, Rechazar, the two payment methods, Rendir and Anular act on that key
 * and the company. Each of those state changes returns the procedure's mensaje text, or "ERROR:
 * sin respuesta" when no row comes back. The listing methods take their keys and filters as
 * arguments and return DataTables, and MontoMaxSinAprobacion reads a per-company amount threshold.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ReembolsoEmpleado
    {
        /// <summary>
        /// pcodreembolso and pcodempresa are the key every state-changing method sends; set them
        /// through the keyed constructor, Insertar or the setters first.
        /// </summary>
        private Int32 pcodreembolso;
        private Int32 pcodempresa;
        private String pcodempleado;
        private String ptipo;
        private DateTime pfecha;
        /// <summary>
        /// Like pestado, pformaPagoFinal, pcodcaja and pcodbanco, this is only filled by the keyed
        /// constructor; Insertar does not send it.
        /// </summary>
        private Decimal pmontototal;
        private String pdescripcion;
        private String pestado;
        private String pformaPagoFinal;
        private String pcodcaja;
        private String pcodbanco;
        private String psucursal;
        private Int32 panulado;

        public Int32 codreembolso { get { return pcodreembolso; } set { pcodreembolso = value; } }
        public Int32 codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public String codempleado { get { return pcodempleado; } set { pcodempleado = value; } }
        public String tipo { get { return ptipo; } set { ptipo = value; } }
        public DateTime fecha { get { return pfecha; } set { pfecha = value; } }
        public Decimal montototal { get { return pmontototal; } set { pmontototal = value; } }
        public String descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
        public String estado { get { return pestado; } set { pestado = value; } }
        public String formaPagoFinal { get { return pformaPagoFinal; } set { pformaPagoFinal = value; } }
        public String codcaja { get { return pcodcaja; } set { pcodcaja = value; } }
        public String codbanco { get { return pcodbanco; } set { pcodbanco = value; } }
        public String sucursal { get { return psucursal; } set { psucursal = value; } }
        public Int32 anulado { get { return panulado; } set { panulado = value; } }

        public ReembolsoEmpleado() { }

        /// <summary>
        /// Loads one header by key; when no row matches, every field is reset to a default, with
        /// ptipo set to "R" and codreembolso left at 0.
        /// </summary>
        public ReembolsoEmpleado(Int32 codreembolso, Int32 codempresa)
        {
            DBDatos ldb = new DBDatos();
            DataRow row = ldb.RegistroTabla(
                "SELECT codreembolso, codempresa, codempleado, tipo, fecha, montototal, descripcion, estado, " +
                "formaPagoFinal, codcaja, codbanco, sucursal, anulado FROM ReembolsoEmpleado " +
                "WHERE codreembolso=" + codreembolso.ToString() + " AND codempresa=" + codempresa.ToString());
            if (row != null)
            {
                pcodreembolso   = Convert.ToInt32(row["codreembolso"]);
                pcodempresa     = Convert.ToInt32(row["codempresa"]);
                // String columns go through ToString, so a NULL arrives as an empty string via
                // DBNull.ToString.
                pcodempleado    = row["codempleado"].ToString();
                ptipo           = row["tipo"].ToString();
                // NULL fecha and montototal fall back to DateTime.MinValue and 0 instead of being
                // passed to Convert.
                pfecha          = row["fecha"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row["fecha"]);
                pmontototal     = row["montototal"] == DBNull.Value ? 0m : Convert.ToDecimal(row["montototal"]);
                pdescripcion    = row["descripcion"].ToString();
                pestado         = row["estado"].ToString();
                pformaPagoFinal = row["formaPagoFinal"].ToString();
                pcodcaja        = row["codcaja"].ToString();
                pcodbanco       = row["codbanco"].ToString();
                psucursal       = row["sucursal"].ToString();
                panulado        = Convert.ToInt32(row["anulado"]);
            }
            else
            {
                pcodreembolso = 0; pcodempresa = 0; pcodempleado = ""; ptipo = "R";
                pfecha = DateTime.MinValue; pmontototal = 0; pdescripcion = ""; pestado = "";
                pformaPagoFinal = ""; pcodcaja = ""; pcodbanco = ""; psucursal = ""; panulado = 0;
            }
        }

        /// <summary>
        /// Sends company, employee, type (default "R"), date, description, branch (default "001")
        /// and the registering user; the procedure's codreembolso becomes this instance's key, or 0
        /// when no row comes back.
        /// </summary>
        public Int32 Insertar(String usuarioRegistra)
        {
            DBDatos ldb = new DBDatos();
            // The date is written as yyyyMMdd, an eight-digit literal with no separators that SQL
            // Server reads the same under any language setting.
            String sql = "EXEC dbo.spReembolso_Insert " +
                pcodempresa.ToString() + ",'" +
                (pcodempleado ?? "").Replace("'", "''") + "','" +
                (ptipo ?? "R").Replace("'", "''") + "','" +
                pfecha.ToString("yyyyMMdd") + "','" +
                (pdescripcion ?? "").Replace("'", "''") + "','" +
                (psucursal ?? "001").Replace("'", "''") + "','" +
                (usuarioRegistra ?? "").Replace("'", "''") + "'";
            DataRow row = ldb.RegistroTabla(sql);
            Int32 result = row == null ? 0 : Convert.ToInt32(row["codreembolso"]);
            pcodreembolso = result;
            return result;
        }

        /// <summary>
        /// Returns the mensaje column of the procedure's row as it is, or "ERROR: sin respuesta"
        /// when there is no row; callers judge the outcome from that text.
        /// </summary>
        public String Aprobar(String usuarioAprueba, String observacion)
        {
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_Aprobar " +
                pcodreembolso.ToString() + "," + pcodempresa.ToString() + ",'" +
                (usuarioAprueba ?? "").Replace("'", "''") + "','" +
                (observacion ?? "").Replace("'", "''") + "'";
            DataRow row = ldb.RegistroTabla(sql);
            return row == null ? "ERROR: sin respuesta" : row["mensaje"].ToString();
        }

        /// <summary>
        /// Same shape as Aprobar, calling the reject procedure with the user and observation.
        /// </summary>
        public String Rechazar(String usuarioRechaza, String observacion)
        {
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_Rechazar " +
                pcodreembolso.ToString() + "," + pcodempresa.ToString() + ",'" +
                (usuarioRechaza ?? "").Replace("'", "''") + "','" +
                (observacion ?? "").Replace("'", "''") + "'";
            DataRow row = ldb.RegistroTabla(sql);
            return row == null ? "ERROR: sin respuesta" : row["mensaje"].ToString();
        }

        /// <summary>
        /// Pays from a cash box: the out value starts at 0 so it is set on every return path, and
        /// is replaced only when the row has a non-null codmovimiento.
        /// </summary>
        public String RegistrarPagoCaja(String codcaja, String codtipoMovCaja, Int32 codarqueo,
            String codsucursal, String descripcion, String documento, String usuarioPaga,
            out Int32 codmovimientoGenerado)
        {
            codmovimientoGenerado = 0;
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_RegistrarPagoCaja " +
                pcodreembolso.ToString() + "," + pcodempresa.ToString() + ",'" +
                (codcaja ?? "").Replace("'", "''") + "','" +
                (codtipoMovCaja ?? "").Replace("'", "''") + "'," +
                codarqueo.ToString() + ",'" +
                (codsucursal ?? "001").Replace("'", "''") + "','" +
                (descripcion ?? "").Replace("'", "''") + "','" +
                (documento ?? "").Replace("'", "''") + "','" +
                (usuarioPaga ?? "").Replace("'", "''") + "'";
            DataRow row = ldb.RegistroTabla(sql);
            if (row == null) return "ERROR: sin respuesta";
            // Checking the column first lets a reply that carries only mensaje pass without
            // reading a column that is not there.
            if (row.Table.Columns.Contains("codmovimiento") && row["codmovimiento"] != DBNull.Value)
                codmovimientoGenerado = Convert.ToInt32(row["codmovimiento"]);
            return row["mensaje"].ToString();
        }

        /// <summary>
        /// Unlike RegistrarPagoCaja, the movement number is an input here and nothing besides
        /// mensaje is read back.
        /// </summary>
        public String RegistrarPagoOtros(String formaPagoFinal, String codbanco,
            Int32 codmovimientopago, String origenpago, String usuarioPaga)
        {
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_RegistrarPagoOtros " +
                pcodreembolso.ToString() + "," + pcodempresa.ToString() + ",'" +
                (formaPagoFinal ?? "").Replace("'", "''") + "','" +
                (codbanco ?? "").Replace("'", "''") + "'," +
                codmovimientopago.ToString() + ",'" +
                (origenpago ?? "").Replace("'", "''") + "','" +
                (usuarioPaga ?? "").Replace("'", "''") + "'";
            DataRow row = ldb.RegistroTabla(sql);
            return row == null ? "ERROR: sin respuesta" : row["mensaje"].ToString();
        }

        public String Anular()
        {
            DBDatos ldb = new DBDatos();
            // Only the key is sent; this call passes no user.
            String sql = "EXEC dbo.spReembolso_Anular " + pcodreembolso.ToString() + "," + pcodempresa.ToString();
            DataRow row = ldb.RegistroTabla(sql);
            return row == null ? "ERROR: sin respuesta" : row["mensaje"].ToString();
        }

        /// <summary>
        /// Passes the key and the user; the reply is handled like Aprobar.
        /// </summary>
        public String Rendir(String usuarioRinde)
        {
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_Rendir " +
                pcodreembolso.ToString() + "," + pcodempresa.ToString() + ",'" +
                (usuarioRinde ?? "").Replace("'", "''") + "'";
            DataRow row = ldb.RegistroTabla(sql);
            return row == null ? "ERROR: sin respuesta" : row["mensaje"].ToString();
        }

        /// <summary>
        /// Returns every header column plus nombreEmpleado; with the LEFT JOIN a missing employee,
        /// or a NULL first or last name under SQL Server's default concatenation rule, yields a
        /// NULL name.
        /// </summary>
        public DataTable ObtenerCabecera(Int32 codreembolso, Int32 codempresa)
        {
            DBDatos ldb = new DBDatos();
            return ldb.DatosTabla(
                "SELECT r.*, e.nombres + ' ' + e.apellidos AS nombreEmpleado FROM ReembolsoEmpleado r " +
                "LEFT JOIN RhEmpleado e ON e.codempleado = r.codempleado " +
                "WHERE r.codreembolso=" + codreembolso.ToString() + " AND r.codempresa=" + codempresa.ToString());
        }

        /// <summary>
        /// Search filters go straight to the procedure; null strings arrive as empty strings and
        /// both dates as yyyyMMdd.
        /// </summary>
        public DataTable ObtenerBusPer(Int32 codempresa, String codempleado, String tipo,
            String estado, DateTime desde, DateTime hasta)
        {
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_GetBusPer " +
                codempresa.ToString() + ",'" +
                (codempleado ?? "").Replace("'", "''") + "','" +
                (tipo ?? "").Replace("'", "''") + "','" +
                (estado ?? "").Replace("'", "''") + "','" +
                desde.ToString("yyyyMMdd") + "','" +
                hasta.ToString("yyyyMMdd") + "'";
            return ldb.DatosTabla(sql);
        }

        /// <summary>
        /// Lists non-voided headers in PENDIENTE, oldest registration first, with the same
        /// employee-name join as ObtenerCabecera.
        /// </summary>
        public DataTable ObtenerPendientesAprobacion(Int32 codempresa)
        {
            DBDatos ldb = new DBDatos();
            return ldb.DatosTabla(
                "SELECT r.codreembolso, r.codempleado, e.nombres + ' ' + e.apellidos AS nombreEmpleado, " +
                "r.tipo, r.fecha, r.montototal, r.descripcion, r.usuarioRegistra, r.fechaRegistra " +
                "FROM ReembolsoEmpleado r " +
                "LEFT JOIN RhEmpleado e ON e.codempleado = r.codempleado " +
                "WHERE r.codempresa=" + codempresa.ToString() + " AND r.estado='PENDIENTE' AND r.anulado=0 " +
                "ORDER BY r.fechaRegistra");
        }

        /// <summary>
        /// Lists non-voided headers in APROBADO, ordered by approval time.
        /// </summary>
        public DataTable ObtenerAprobadosPendientesPago(Int32 codempresa)
        {
            DBDatos ldb = new DBDatos();
            return ldb.DatosTabla(
                "SELECT r.codreembolso, r.codempleado, e.nombres + ' ' + e.apellidos AS nombreEmpleado, " +
                "r.tipo, r.fecha, r.montototal, r.descripcion, r.usuarioAprueba, r.fechaAprueba " +
                "FROM ReembolsoEmpleado r " +
                "LEFT JOIN RhEmpleado e ON e.codempleado = r.codempleado " +
                "WHERE r.codempresa=" + codempresa.ToString() + " AND r.estado='APROBADO' AND r.anulado=0 " +
                "ORDER BY r.fechaAprueba");
        }

        /// <summary>
        /// Returns the company's amount threshold; both a missing ReembolsoParametros row and a
        /// NULL column give 0, so callers cannot tell them apart.
        /// </summary>
        public Decimal MontoMaxSinAprobacion(Int32 codempresa)
        {
            DBDatos ldb = new DBDatos();
            DataRow row = ldb.RegistroTabla(
                "SELECT ISNULL(montoMaxSinAprobacion, 0) AS umbral FROM ReembolsoParametros " +
                "WHERE codempresa=" + codempresa.ToString());
            return row == null ? 0m : Convert.ToDecimal(row["umbral"]);
        }
    }
}
