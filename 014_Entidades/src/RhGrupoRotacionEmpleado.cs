/*
 * Manages two kinds of employee scheduling assignment and the long-cycle patterns behind them.
 * Each class reads and writes its own table through DBDatos, using SQL built as strings.
 * RhGrupoRotacionEmpleado and RhCicloLargoEmpleado split employees by the same RhReglaArea rule.
 * Employees whose area has permiteAusenciaMarcacion=1 can only go into long cycles, and all others
 * only into rotation groups. Both Agregar methods run the eligibility check, then an overlap check
 * against active assignments, and only then insert, throwing on the first failure. RhCicloLargo
 * holds an on/off day pattern, and EstadoDia maps any date onto it from an employee's cycle start.
 */
using System;
using System.Data;
using DBAccess;
namespace Entidades
{
    /// <summary>
    /// One employee's membership in a rotation group for the fechaDesde–fechaHasta range. Eliminar
    /// and Desactivar locate a row by company, group, employee and fechaDesde.
    /// </summary>
    public class RhGrupoRotacionEmpleado
    {
        public int codempresa { get; set; }
        public int codGrupo { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        /// <summary>
        /// Only rows with activo=1 take part in the overlap check in TieneSolapamiento. Desactivar
        /// sets it to 0 and keeps the row.
        /// </summary>
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }

        public RhGrupoRotacionEmpleado()
        {
            codempresa = 0; codGrupo = 0; codempleado = "";
            // With these defaults an unset range covers every realistic date, so the overlap check
            // collides with any active assignment the employee has in another group.
            fechaDesde = new DateTime(1900,1,1);
            fechaHasta = new DateTime(2999,12,31);
            // The fechainc set here is not stored: Agregar writes the server's getdate() instead.
            activo = 1; fechainc = DateTime.Now; usuario = "";
        }

        // SELECT tipo DataTable: sin [using] 
        public DataTable ObtenerPorGrupo(int pCodEmpresa, int pCodGrupo)
        {
            DBDatos objDatos = new DBDatos();
            // Name and area come from correlated subqueries wrapped in isnull, so an assignment
            // whose employee row is missing still appears, with empty strings. Active members sort
            // first.
            return objDatos.DatosTabla(
                "SELECT m.codempleado, isnull((SELECT nombres+' '+apellidos FROM rhempleado e WHERE e.codempresa=m.codempresa AND e.codempleado=m.codempleado),'') AS empleado, " +
                "isnull((SELECT area FROM rhempleado e WHERE e.codempresa=m.codempresa AND e.codempleado=m.codempleado),'') AS area, " +
                "m.fechaDesde, m.fechaHasta, m.activo, m.fechainc, m.usuario " +
                "FROM RhGrupoRotacionEmpleado m " +
                "WHERE m.codempresa=" + pCodEmpresa + " AND m.codGrupo=" + pCodGrupo + " " +
                "ORDER BY m.activo DESC, m.codempleado");
        }

        // SELECT tipo DataTable: sin [using] 
        public DataTable ObtenerEmpleadosElegibles(int pCodEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            // Lists active employees whose area has no RhReglaArea row with
            // permiteAusenciaMarcacion=1. This is the opposite of the list in
            // RhCicloLargoEmpleado, which requires such a row.
            return objDatos.DatosTabla(
                "SELECT e.codempleado, e.nombres+' '+e.apellidos AS empleado, e.area " +
                "FROM RhEmpleado e " +
                "WHERE e.codempresa=" + pCodEmpresa + " AND e.status='Activo' " +
                "  AND NOT EXISTS (" +
                "    SELECT 1 FROM RhReglaArea a " +
                "    WHERE a.codempresa=e.codempresa AND a.codArea=e.area AND a.permiteAusenciaMarcacion=1) " +
                "ORDER BY e.nombres, e.apellidos");
        }

        public bool EmpleadoEsElegible(int pCodEmpresa, string pCodEmpleado)
        {
            DBDatos db = new DBDatos();
            // The LEFT JOIN with MAX and ISNULL gives flag 0 when the area has no rule or only
            // rules with flag 0. An unknown employee code also gives 0, because an aggregate
            // without GROUP BY still returns one NULL row. Both cases count as eligible.
            DataRow r = db.RegistroTabla(
                "SELECT ISNULL(MAX(a.permiteAusenciaMarcacion),0) AS flag " +
                "FROM RhEmpleado e LEFT JOIN RhReglaArea a " +
                "  ON a.codempresa=e.codempresa AND a.codArea=e.area " +
                "WHERE e.codempresa=" + pCodEmpresa + " AND e.codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "'");
            int flag = r != null ? Convert.ToInt32(r["flag"]) : 0;
            return flag == 0; // elegible si NO permite ausencia
        }

        public bool TieneSolapamiento(int pCodEmpresa, string pCodEmpleado, DateTime pDesde, DateTime pHasta, int pCodGrupoExcluir)
        {
            DBDatos db = new DBDatos();
            // Inclusive overlap test: an active row collides when it starts on or before pHasta
            // and ends on or after pDesde. Example: an existing 1–10 March row against a new 10–20
            // March range gives 1<=20 and 10>=10, which overlaps; a new 11–20 March range would
            // not. Rows of pCodGrupoExcluir are not counted, and dates go in as yyyyMMdd literals
            // with no time part.
            DataRow r = db.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS c FROM RhGrupoRotacionEmpleado " +
                "WHERE codempresa=" + pCodEmpresa + " AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' AND activo=1 " +
                "  AND codGrupo<>" + pCodGrupoExcluir + " " +
                "  AND fechaDesde<='" + pHasta.ToString("yyyyMMdd") + "' AND fechaHasta>='" + pDesde.ToString("yyyyMMdd") + "'");
            // COUNT without GROUP BY yields exactly one row, which is why r is read here without a
            // null check.
            return Convert.ToInt32(r["c"]) > 0;
        }

        public void Agregar()
        {
            // Both checks run before any write, so a thrown exception leaves the table unchanged
            // and its message reaches the caller.
            if (!EmpleadoEsElegible(codempresa, codempleado))
            {
                throw new Exception("El empleado pertenece a un area que permite ausencia de marcacion. No puede asignarse a un grupo de rotacion D/N.");
            }
            // Passing the row's own codGrupo means only active assignments in other groups count
            // as overlaps.
            if (TieneSolapamiento(codempresa, codempleado, fechaDesde, fechaHasta, codGrupo))
            {
                throw new Exception("El empleado ya esta activo en otro grupo de rotacion con fechas solapadas.");
            }
            DBDatos objDatos = new DBDatos();
            string sql =
                "INSERT INTO RhGrupoRotacionEmpleado (codempresa,codGrupo,codempleado,fechaDesde,fechaHasta,activo,fechainc,usuario) " +
                "VALUES (" + codempresa + "," + codGrupo + ",'" + (codempleado ?? "").Replace("'", "''") + "','" +
                fechaDesde.ToString("yyyyMMdd") + "','" + fechaHasta.ToString("yyyyMMdd") + "'," +
                activo + ",getdate(),'" + (usuario ?? "").Replace("'", "''") + "')";
            objDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Physically deletes the row identified by company, group, employee and fechaDesde. Only
        /// the date part of pFechaDesde is compared.
        /// </summary>
        public void Eliminar(int pCodEmpresa, int pCodGrupo, string pCodEmpleado, DateTime pFechaDesde)
        {
            DBDatos objDatos = new DBDatos();
            objDatos.ActualizarTabla(
                "DELETE FROM RhGrupoRotacionEmpleado " +
                "WHERE codempresa=" + pCodEmpresa + " AND codGrupo=" + pCodGrupo + " " +
                "  AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' AND fechaDesde='" + pFechaDesde.ToString("yyyyMMdd") + "'");
        }

        /// <summary>
        /// Keeps the row but sets activo=0, so TieneSolapamiento stops counting it and
        /// ObtenerPorGrupo lists it after active members.
        /// </summary>
        public void Desactivar(int pCodEmpresa, int pCodGrupo, string pCodEmpleado, DateTime pFechaDesde)
        {
            DBDatos objDatos = new DBDatos();
            objDatos.ActualizarTabla(
                "UPDATE RhGrupoRotacionEmpleado SET activo=0 " +
                "WHERE codempresa=" + pCodEmpresa + " AND codGrupo=" + pCodGrupo + " " +
                "  AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' AND fechaDesde='" + pFechaDesde.ToString("yyyyMMdd") + "'");
        }
    }

    /// <summary>
    /// A repeating pattern of diasOn working days followed by diasOff free days. Guardar decides
    /// between insert and update by id.
    /// </summary>
    public class RhCicloLargo
    {
        public int id { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public int diasOn { get; set; }
        public int diasOff { get; set; }
        /// <summary>
        /// Defaults to 07:00. Agregar and Modificar store only hours and minutes.
        /// </summary>
        public TimeSpan horaInicioVirtual { get; set; }
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }
        public string observacion { get; set; }

        public RhCicloLargo()
        {
            id = 0; codempresa = 0; nombre = ""; diasOn = 0; diasOff = 0;
            horaInicioVirtual = new TimeSpan(7, 0, 0);
            activo = 1; fechainc = DateTime.Now; usuario = ""; observacion = "";
        }

        /// <summary>
        /// Chains to the default constructor, so an id with no matching row leaves every default,
        /// including id 0, in place; a later Guardar would then insert.
        /// </summary>
        public RhCicloLargo(int pId) : this()
        {
            DBDatos objDatos = new DBDatos();
            DataRow r = objDatos.RegistroTabla(
                "SELECT id,codempresa,nombre,diasOn,diasOff,horaInicioVirtual,activo,fechainc,usuario,observacion " +
                "FROM RhCicloLargo WHERE id=" + pId);
            if (r == null) return;
            id = Convert.ToInt32(r["id"]);
            codempresa = Convert.ToInt32(r["codempresa"]);
            nombre = r["nombre"].ToString();
            diasOn = Convert.ToInt32(r["diasOn"]);
            diasOff = Convert.ToInt32(r["diasOff"]);
            // The direct cast needs the column value to be a TimeSpan, as a SQL time column
            // returns; a DBNull here would throw.
            horaInicioVirtual = (TimeSpan)r["horaInicioVirtual"];
            activo = Convert.ToInt32(r["activo"]);
            fechainc = Convert.ToDateTime(r["fechainc"]);
            usuario = r["usuario"].ToString();
            observacion = r["observacion"].ToString();
        }

        // SELECT tipo DataTable: sin [using] 
        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla(
                "SELECT id, nombre, diasOn, diasOff, horaInicioVirtual, activo, fechainc, usuario, observacion " +
                "FROM RhCicloLargo WHERE codempresa=" + pCodEmpresa + " ORDER BY activo DESC, nombre");
        }

        public int Agregar()
        {
            DBDatos objDatos = new DBDatos();
            // INSERT and SELECT SCOPE_IDENTITY() run as one batch, so the row read back carries
            // the identity generated by this insert. Storing it in id makes a later Guardar update
            // instead of inserting again.
            string sql =
                "INSERT INTO RhCicloLargo (codempresa,nombre,diasOn,diasOff,horaInicioVirtual,activo,fechainc,usuario,observacion) " +
                "VALUES (" + codempresa + ",'" + (nombre ?? "").Replace("'", "''") + "'," +
                diasOn + "," + diasOff + ",'" + horaInicioVirtual.ToString("hh\\:mm") + "'," +
                activo + ",getdate(),'" + (usuario ?? "").Replace("'", "''") + "','" +
                (observacion ?? "").Replace("'", "''") + "');SELECT SCOPE_IDENTITY() AS id;";
            DataRow r = objDatos.RegistroTabla(sql);
            id = r != null ? Convert.ToInt32(r["id"]) : 0;
            return id;
        }

        public void Modificar()
        {
            DBDatos objDatos = new DBDatos();
            // Only nombre, diasOn, diasOff, horaInicioVirtual, activo and observacion change;
            // codempresa, fechainc and usuario keep their stored values.
            string sql =
                "UPDATE RhCicloLargo SET nombre='" + (nombre ?? "").Replace("'", "''") + "'," +
                "diasOn=" + diasOn + ",diasOff=" + diasOff + "," +
                "horaInicioVirtual='" + horaInicioVirtual.ToString("hh\\:mm") + "'," +
                "activo=" + activo + ",observacion='" + (observacion ?? "").Replace("'", "''") + "' " +
                "WHERE id=" + id;
            objDatos.ActualizarTabla(sql);
        }

        public void Guardar()
        {
            if (id > 0) Modificar();
            else Agregar();
        }

        /// <summary>
        /// Determina el estado de un dia segun el patron: devuelve "ON_PRIMER", "ON_ULTIMO", "ON_INTER" u "OFF".
        /// Usa la fecha del empleado como base del ciclo.
        /// </summary>
        public string EstadoDia(DateTime fechaInicioCicloEmpleado, DateTime fecha)
        {
            // Worked example with diasOn=4 and diasOff=3 (cycle of 7): a date 10 days after the
            // cycle start gives position 3 = diasOn-1, so the result is ON_ULTIMO. A date 2 days
            // before the start gives -2 % 7 = -2 in C#, then (-2+7) % 7 = 5, which is >= 4, so the
            // result is OFF. The early return for a size of 0 or less prevents a modulo by zero.
            int tamano = diasOn + diasOff;
            if (tamano <= 0) return "OFF";
            int difDias = (int)(fecha.Date - fechaInicioCicloEmpleado.Date).TotalDays;
            int posicion = ((difDias % tamano) + tamano) % tamano; // modulo positivo
            if (posicion >= diasOn) return "OFF";
            // When diasOn is 1, position 0 is both first and last. ON_PRIMER wins because it is
            // checked first.
            if (posicion == 0) return "ON_PRIMER";
            if (posicion == diasOn - 1) return "ON_ULTIMO";
            return "ON_INTER";
        }
    }

    /// <summary>
    /// Assigns an employee to a long cycle. fechaInicioCiclo is the day-0 base that EstadoDia
    /// takes, and Agregar rejects it if it falls after fechaDesde.
    /// </summary>
    public class RhCicloLargoEmpleado
    {
        public int codempresa { get; set; }
        public int codCicloLargo { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaInicioCiclo { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }

        public RhCicloLargoEmpleado()
        {
            codempresa = 0; codCicloLargo = 0; codempleado = "";
            fechaInicioCiclo = new DateTime(1900,1,1);
            fechaDesde = new DateTime(1900,1,1);
            fechaHasta = new DateTime(2999,12,31);
            activo = 1; fechainc = DateTime.Now; usuario = "";
        }

        // SELECT tipo DataTable: sin [using] 
        public DataTable ObtenerPorCiclo(int pCodEmpresa, int pCodCicloLargo)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla(
                "SELECT m.codempleado, isnull((SELECT nombres+' '+apellidos FROM rhempleado e WHERE e.codempresa=m.codempresa AND e.codempleado=m.codempleado),'') AS empleado, " +
                "isnull((SELECT area FROM rhempleado e WHERE e.codempresa=m.codempresa AND e.codempleado=m.codempleado),'') AS area, " +
                "m.fechaInicioCiclo, m.fechaDesde, m.fechaHasta, m.activo, m.fechainc, m.usuario " +
                "FROM RhCicloLargoEmpleado m " +
                "WHERE m.codempresa=" + pCodEmpresa + " AND m.codCicloLargo=" + pCodCicloLargo + " " +
                "ORDER BY m.activo DESC, m.codempleado");
        }

        // SELECT tipo DataTable: sin [using] 
        public DataTable ObtenerEmpleadosElegibles(int pCodEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            // The INNER JOIN keeps only employees whose area has a rule row with
            // permiteAusenciaMarcacion=1.
            return objDatos.DatosTabla(
                "SELECT e.codempleado, e.nombres+' '+e.apellidos AS empleado, e.area " +
                "FROM RhEmpleado e INNER JOIN RhReglaArea a " +
                "  ON a.codempresa=e.codempresa AND a.codArea=e.area AND a.permiteAusenciaMarcacion=1 " +
                "WHERE e.codempresa=" + pCodEmpresa + " AND e.status='Activo' " +
                "ORDER BY e.nombres, e.apellidos");
        }

        public bool EmpleadoEsElegible(int pCodEmpresa, string pCodEmpleado)
        {
            DBDatos db = new DBDatos();
            // With an INNER JOIN, an area without any RhReglaArea row produces no joined rows, so
            // MAX is NULL and flag becomes 0, which is ineligible. Eligibility needs the flag to
            // be exactly 1.
            DataRow r = db.RegistroTabla(
                "SELECT ISNULL(MAX(a.permiteAusenciaMarcacion),0) AS flag " +
                "FROM RhEmpleado e INNER JOIN RhReglaArea a " +
                "  ON a.codempresa=e.codempresa AND a.codArea=e.area " +
                "WHERE e.codempresa=" + pCodEmpresa + " AND e.codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "'");
            int flag = r != null ? Convert.ToInt32(r["flag"]) : 0;
            return flag == 1;
        }

        public bool TieneCicloActivoSolapado(int pCodEmpresa, string pCodEmpleado, DateTime pDesde, DateTime pHasta, DateTime pFechaInicioActual)
        {
            DBDatos db = new DBDatos();
            // Uses the same inclusive overlap test as rotation groups, but across all long cycles
            // of the employee. Rows whose fechaDesde equals pFechaInicioActual are not counted.
            DataRow r = db.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS c FROM RhCicloLargoEmpleado " +
                "WHERE codempresa=" + pCodEmpresa + " AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' " +
                "  AND activo=1 AND fechaDesde<>'" + pFechaInicioActual.ToString("yyyyMMdd") + "' " +
                "  AND fechaDesde<='" + pHasta.ToString("yyyyMMdd") + "' AND fechaHasta>='" + pDesde.ToString("yyyyMMdd") + "'");
            return Convert.ToInt32(r["c"]) > 0;
        }

        public void Agregar()
        {
            if (!EmpleadoEsElegible(codempresa, codempleado))
            {
                throw new Exception("El empleado pertenece a un area que NO permite ausencia de marcacion. No puede asignarse a un ciclo largo.");
            }
            // Example: a cycle start of 5 March with an assignment from 1 March throws. Equal
            // dates are accepted.
            if (fechaInicioCiclo > fechaDesde)
            {
                throw new Exception("La fecha de inicio del ciclo debe ser anterior o igual a la fecha de inicio de la asignacion.");
            }
            if (TieneCicloActivoSolapado(codempresa, codempleado, fechaDesde, fechaHasta, fechaHasta.AddDays(1)))
            {
                throw new Exception("El empleado ya tiene un ciclo largo activo con fechas solapadas.");
            }
            DBDatos objDatos = new DBDatos();
            string sql =
                "INSERT INTO RhCicloLargoEmpleado (codempresa,codCicloLargo,codempleado,fechaInicioCiclo,fechaDesde,fechaHasta,activo,fechainc,usuario) " +
                "VALUES (" + codempresa + "," + codCicloLargo + ",'" + (codempleado ?? "").Replace("'", "''") + "','" +
                fechaInicioCiclo.ToString("yyyyMMdd") + "','" + fechaDesde.ToString("yyyyMMdd") + "','" + fechaHasta.ToString("yyyyMMdd") + "'," +
                activo + ",getdate(),'" + (usuario ?? "").Replace("'", "''") + "')";
            objDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// The key has no cycle code, so every row of this employee starting on pFechaDesde is
        /// removed, whatever its cycle.
        /// </summary>
        public void Eliminar(int pCodEmpresa, string pCodEmpleado, DateTime pFechaDesde)
        {
            DBDatos objDatos = new DBDatos();
            objDatos.ActualizarTabla(
                "DELETE FROM RhCicloLargoEmpleado " +
                "WHERE codempresa=" + pCodEmpresa + " " +
                "  AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' AND fechaDesde='" + pFechaDesde.ToString("yyyyMMdd") + "'");
        }

        public void Desactivar(int pCodEmpresa, string pCodEmpleado, DateTime pFechaDesde)
        {
            DBDatos objDatos = new DBDatos();
            objDatos.ActualizarTabla(
                "UPDATE RhCicloLargoEmpleado SET activo=0 " +
                "WHERE codempresa=" + pCodEmpresa + " " +
                "  AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' AND fechaDesde='" + pFechaDesde.ToString("yyyyMMdd") + "'");
        }
    }
}
