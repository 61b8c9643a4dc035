/*
 * Stores employee assignments to an area and shift, each with a start date, an optional end date
 * and an active flag, in the RhEmpleadoTurno table. Each method opens its own DBDatos and sends
 * one concatenated SQL string. Text values go through San, and dates are written as yyyyMMdd
 * literals.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhEmpleadoTurno
    {
        public int id { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public string codArea { get; set; }
        public string codTurno { get; set; }
        public DateTime fechaDesde { get; set; }
        /// <summary>
        /// Null means an open-ended assignment; Agregar and Modificar then write SQL NULL instead
        /// of a quoted date.
        /// </summary>
        public DateTime? fechaHasta { get; set; }
        public int activo { get; set; }
        public string usuario { get; set; }

        public RhEmpleadoTurno()
        {
            id = 0; codempresa = 0; codempleado = ""; codArea = ""; codTurno = "";
            fechaDesde = DateTime.Today; fechaHasta = null; activo = 1; usuario = "";
        }

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            DBDatos db = new DBDatos();
            // The LEFT JOIN keeps assignments with no RhEmpleado row; ISNULL turns both name parts
            // into '' and the trims remove the joining space, so empleado comes out empty. Active
            // rows sort first.
            return db.DatosTabla("SELECT et.id, et.codempleado, LTRIM(RTRIM(ISNULL(e.apellidos,'') + ' ' + ISNULL(e.nombres,''))) AS empleado, " +
                                 "et.codArea, et.codTurno, et.fechaDesde, et.fechaHasta, et.activo, et.usuario " +
                                 "FROM RhEmpleadoTurno et LEFT JOIN RhEmpleado e ON e.codempresa=et.codempresa AND e.codempleado=et.codempleado " +
                                 "WHERE et.codempresa=" + pCodEmpresa + " ORDER BY et.activo DESC, empleado, et.fechaDesde DESC");
        }

        public void Agregar()
        {
            DBDatos db = new DBDatos();
            string fh = fechaHasta.HasValue ? "'" + fechaHasta.Value.ToString("yyyyMMdd") + "'" : "NULL";
            string sql = "INSERT INTO RhEmpleadoTurno (codempresa, codempleado, codArea, codTurno, fechaDesde, fechaHasta, activo, fechainc, usuario) " +
                         "VALUES (" + codempresa + ",'" + San(codempleado) + "','" + San(codArea) + "','" + San(codTurno) + "','" +
                         fechaDesde.ToString("yyyyMMdd") + "'," + fh + "," + activo + ",getdate(),'" + San(usuario) + "')";
            db.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            DBDatos db = new DBDatos();
            string fh = fechaHasta.HasValue ? "'" + fechaHasta.Value.ToString("yyyyMMdd") + "'" : "NULL";
            // Only area, shift, dates and flag change; company, employee and usuario stay as
            // inserted, and the row is found by id alone.
            string sql = "UPDATE RhEmpleadoTurno SET codArea='" + San(codArea) + "', codTurno='" + San(codTurno) + "', " +
                         "fechaDesde='" + fechaDesde.ToString("yyyyMMdd") + "', fechaHasta=" + fh + ", activo=" + activo +
                         " WHERE id=" + id;
            db.ActualizarTabla(sql);
        }

        public void Eliminar(int pId)
        {
            DBDatos db = new DBDatos();
            // Soft delete: the row stays in the table and still appears in ObtenerTodos, after the
            // active ones.
            db.ActualizarTabla("UPDATE RhEmpleadoTurno SET activo=0 WHERE id=" + pId);
        }

        public void Guardar()
        {
            // An id of 0 or less counts as new. Agregar does not read the generated id back into
            // this instance.
            if (id > 0) Modificar(); else Agregar();
        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside its quoted SQL literal, e.g. ab'c
        /// becomes ab''c; null becomes an empty string.
        /// </summary>
        private static string San(string s) { return (s ?? "").Replace("'", "''"); }
    }
}
