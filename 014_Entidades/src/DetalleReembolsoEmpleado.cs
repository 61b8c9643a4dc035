/*
 * Holds one line of an employee reimbursement and persists it by building EXEC statements for the
 * spReembolso_Detalle insert, update and delete procedures, plus a direct SELECT that lists a
 * reimbursement's lines with their account names. Agregar writes the generated registro back into
 * the instance, so a later Modificar on the same object addresses that line. Eliminar and
 * ObtenerPorReembolso take their keys as arguments and ignore the fields.
 */
using System;
using System.Data;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    public class DetalleReembolsoEmpleado
    {
        /// <summary>
        /// codreembolso, registro and codempresa together identify a line; Modificar sends all
        /// three.
        /// </summary>
        private Int32 pcodreembolso;
        private Int32 pregistro;
        private String pcodcuentaingresoegreso;
        private String pdescripcion;
        private String pdocumento;
        private String purlComprobante;
        private Decimal pmonto;
        private Int32 pcodempresa;
        private Int32 panulado;

        public Int32 codreembolso { get { return pcodreembolso; } set { pcodreembolso = value; } }
        public Int32 registro { get { return pregistro; } set { pregistro = value; } }
        public String codcuentaingresoegreso { get { return pcodcuentaingresoegreso; } set { pcodcuentaingresoegreso = value; } }
        public String descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
        public String documento { get { return pdocumento; } set { pdocumento = value; } }
        public String urlComprobante { get { return purlComprobante; } set { purlComprobante = value; } }
        public Decimal monto { get { return pmonto; } set { pmonto = value; } }
        public Int32 codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public Int32 anulado { get { return panulado; } set { panulado = value; } }

        public DetalleReembolsoEmpleado() { }

        /// <summary>
        /// Returns the new registro read from the procedure's row, or 0 when there is no row; when
        /// the row carries a mensaje column the early return leaves pregistro unchanged, while a
        /// missing row sets it to 0.
        /// </summary>
        public Int32 Agregar()
        {
            DBDatos ldb = new DBDatos();
            // Null strings become empty, single quotes are doubled so the value stays inside its
            // literal, and monto uses the invariant culture so 1234.5 is written with a dot even
            // under a comma-decimal culture; anulado is never sent.
            String sql = "EXEC dbo.spReembolso_DetalleInsert " +
                pcodreembolso.ToString() + "," + pcodempresa.ToString() + ",'" +
                (pcodcuentaingresoegreso ?? "").Replace("'", "''") + "','" +
                (pdescripcion ?? "").Replace("'", "''") + "','" +
                (pdocumento ?? "").Replace("'", "''") + "','" +
                (purlComprobante ?? "").Replace("'", "''") + "'," +
                pmonto.ToString(CultureInfo.InvariantCulture);
            DataRow row = ldb.RegistroTabla(sql);
            if (row != null && row.Table.Columns.Contains("mensaje")) return 0;   // mensaje de error = 0
            Int32 result = row == null ? 0 : Convert.ToInt32(row["registro"]);
            pregistro = result;
            return result;
        }

        /// <summary>
        /// Needs pregistro set beforehand, by Agregar or the setter; nothing is read back, so the
        /// caller gets no result from this call.
        /// </summary>
        public void Modificar()
        {
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_DetalleUpdate " +
                pcodreembolso.ToString() + "," + pregistro.ToString() + "," + pcodempresa.ToString() + ",'" +
                (pcodcuentaingresoegreso ?? "").Replace("'", "''") + "','" +
                (pdescripcion ?? "").Replace("'", "''") + "','" +
                (pdocumento ?? "").Replace("'", "''") + "','" +
                (purlComprobante ?? "").Replace("'", "''") + "'," +
                pmonto.ToString(CultureInfo.InvariantCulture);
            ldb.ActualizarTabla(sql);
        }

        public void Eliminar(Int32 codreembolso, Int32 registro, Int32 codempresa)
        {
            DBDatos ldb = new DBDatos();
            String sql = "EXEC dbo.spReembolso_DetalleDelete " +
                codreembolso.ToString() + "," + registro.ToString() + "," + codempresa.ToString();
            ldb.ActualizarTabla(sql);
        }

        /// <summary>
        /// The LEFT JOIN, matched on both account code and company, keeps lines whose account is
        /// absent and labels them '(sin cuenta)'; rows come back in registro order.
        /// </summary>
        public DataTable ObtenerPorReembolso(Int32 codreembolso, Int32 codempresa)
        {
            DBDatos ldb = new DBDatos();
            return ldb.DatosTabla(
                "SELECT d.registro, d.codcuentaingresoegreso, ISNULL(c.nombre, '(sin cuenta)') AS nombreCuenta, " +
                "d.descripcion, d.documento, d.urlComprobante, d.monto, d.anulado " +
                "FROM DetalleReembolsoEmpleado d " +
                "LEFT JOIN CuentaIngresoEgreso c ON c.codcuentaingresoegreso = d.codcuentaingresoegreso " +
                "AND c.codempresa = d.codempresa " +
                "WHERE d.codreembolso=" + codreembolso.ToString() + " AND d.codempresa=" + codempresa.ToString() +
                " ORDER BY d.registro");
        }
    }
}
