/*
 * Maps rows of the RhCargasFamiliares table to an object and runs the SQL that reads, checks,
 * lists and writes them. Each row holds one relative of an employee: name, CI, relationship, birth
 * date, disability, study and active flags. Each row is keyed by employee code, record number and
 * company. Every method opens its own DBDatos, builds one SQL string by concatenation with single
 * quotes doubled in text values, and passes it to RegistroTabla for one row, DatosTabla for a
 * table or ActualizarTabla for a write. Agregar and Modificar read the object's own fields, so the
 * caller fills the properties first; for a new row, SiguienteNumreg can supply numreg before
 * Agregar. The lookups and Eliminar take the key as arguments instead.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Holds one record's columns in private fields behind plain properties. After either
    /// constructor runs, text fields are empty strings rather than null, and every date holds the
    /// same placeholder date.
    /// </summary>
    public class RhCargasFamiliares
    {
        #region "Campos"
        /// <summary>
        /// Together with pnumreg and pcodempresa this is the key that Modificar puts in its WHERE
        /// clause; the loading constructor and Eliminar match the same three columns.
        /// </summary>
        private string pcodempleado;
        /// <summary>
        /// Record number within one employee and company; SiguienteNumreg returns the next value
        /// above the current highest.
        /// </summary>
        private int    pnumreg;
        private string pnombres;
        private string pci;
        private string pparentesco;
        private DateTime pfechaNacimiento;
        private string pSexo;
        private bool   pdiscapacidad;
        /// <summary>
        /// Written into SQL with any decimal comma turned into a point, so 33.5 formatted as 33,5
        /// under a comma culture is still sent as 33.5.
        /// </summary>
        private double pporcDiscapacidad;
        private bool   penfermedadCatastrofica;
        private bool   pestudia;
        private DateTime pfechaIngreso;
        private DateTime pfechaBaja;
        /// <summary>
        /// Starts as true in both constructors; ObtenerActivosPorEmpleado and
        /// ContarActivosPorEmpleado keep only rows stored with activo=1.
        /// </summary>
        private bool   pactivo;
        private string pobservacion;
        private int    pcodempresa;
        private string pusr_agr;
        private string pusr_cor;
        /// <summary>
        /// Agregar fills fec_agr and fec_cor from the server clock with getdate(), and Modificar
        /// does the same for fec_cor, so the values held in pfec_agr and pfec_cor are never written
        /// to the table.
        /// </summary>
        private DateTime pfec_agr;
        private DateTime pfec_cor;
        #endregion

        #region "Propiedades"
        public string codempleado
        { get { return pcodempleado; } set { pcodempleado = value; } }
        public int    numreg
        { get { return pnumreg; } set { pnumreg = value; } }
        public string nombres
        { get { return pnombres; } set { pnombres = value; } }
        public string ci
        { get { return pci; } set { pci = value; } }
        public string parentesco
        { get { return pparentesco; } set { pparentesco = value; } }
        public DateTime fechaNacimiento
        { get { return pfechaNacimiento; } set { pfechaNacimiento = value; } }
        public string sexo
        { get { return pSexo; } set { pSexo = value; } }
        public bool   discapacidad
        { get { return pdiscapacidad; } set { pdiscapacidad = value; } }
        public double porcDiscapacidad
        { get { return pporcDiscapacidad; } set { pporcDiscapacidad = value; } }
        public bool   enfermedadCatastrofica
        { get { return penfermedadCatastrofica; } set { penfermedadCatastrofica = value; } }
        public bool   estudia
        { get { return pestudia; } set { pestudia = value; } }
        public DateTime fechaIngreso
        { get { return pfechaIngreso; } set { pfechaIngreso = value; } }
        public DateTime fechaBaja
        { get { return pfechaBaja; } set { pfechaBaja = value; } }
        public bool   activo
        { get { return pactivo; } set { pactivo = value; } }
        public string observacion
        { get { return pobservacion; } set { pobservacion = value; } }
        public int    codempresa
        { get { return pcodempresa; } set { pcodempresa = value; } }
        public string usr_agr
        { get { return pusr_agr; } set { pusr_agr = value; } }
        public string usr_cor
        { get { return pusr_cor; } set { pusr_cor = value; } }
        public DateTime fec_agr
        { get { return pfec_agr; } set { pfec_agr = value; } }
        public DateTime fec_cor
        { get { return pfec_cor; } set { pfec_cor = value; } }
        #endregion

        #region "Constructores"
        /// <summary>
        /// Creates an empty record: text empty, numbers zero, flags false except activo, and every
        /// date set to the placeholder held in anio.
        /// </summary>
        public RhCargasFamiliares()
        {
            DateTime anio = new DateTime(1901, 1, 1);
            pcodempleado           = "";
            pnumreg                = 0;
            pnombres               = "";
            pci                    = "";
            pparentesco            = "";
            pfechaNacimiento       = anio;
            pSexo                  = "";
            pdiscapacidad          = false;
            pporcDiscapacidad      = 0;
            penfermedadCatastrofica= false;
            pestudia               = false;
            pfechaIngreso          = anio;
            pfechaBaja             = anio;
            pactivo                = true;
            pobservacion           = "";
            pcodempresa            = 0;
            pusr_agr               = "";
            pusr_cor               = "";
            pfec_agr               = anio;
            pfec_cor               = anio;
        }

        /// <summary>
        /// Loads the row matching the three key values. When no row matches, the object gets the
        /// same defaults as the parameterless constructor, so an empty codempleado afterwards means
        /// not found.
        /// </summary>
        public RhCargasFamiliares(string codempleado, int numreg, int codempresa)
        {
            DBDatos obj = new DBDatos();
            // A null employee code is treated as empty and its single quotes are doubled, so a'b
            // is sent as 'a''b'. The two integers are appended as plain digits.
            string sSQL = "SELECT codempleado,numreg,nombres,ci,parentesco," +
                          "fechaNacimiento,sexo,discapacidad,porcDiscapacidad," +
                          "enfermedadCatastrofica,estudia,fechaIngreso,fechaBaja,activo," +
                          "observacion,codempresa,usr_agr,usr_cor,fec_agr,fec_cor " +
                          "FROM RhCargasFamiliares " +
                          "WHERE codempleado='" + (codempleado ?? "").Replace("'", "''") + "' " +
                          "AND numreg=" + numreg.ToString() + " " +
                          "AND codempresa=" + codempresa.ToString();
            DataRow myRegistro;
            myRegistro = obj.RegistroTabla(sSQL);
            // A null row selects the default branch below.
            if (myRegistro != null)
            {
                // ToString turns a NULL text column into an empty string. The Convert calls for
                // numbers, bits and dates need non-NULL values, because Convert throws on DBNull.
                pcodempleado            = myRegistro["codempleado"].ToString();
                pnumreg                 = Convert.ToInt32(myRegistro["numreg"]);
                pnombres                = myRegistro["nombres"].ToString();
                pci                     = myRegistro["ci"].ToString();
                pparentesco             = myRegistro["parentesco"].ToString();
                pfechaNacimiento        = Convert.ToDateTime(myRegistro["fechaNacimiento"]);
                pSexo                   = myRegistro["sexo"].ToString();
                pdiscapacidad           = Convert.ToBoolean(myRegistro["discapacidad"]);
                pporcDiscapacidad       = Convert.ToDouble(myRegistro["porcDiscapacidad"]);
                penfermedadCatastrofica = Convert.ToBoolean(myRegistro["enfermedadCatastrofica"]);
                pestudia                = Convert.ToBoolean(myRegistro["estudia"]);
                pfechaIngreso           = Convert.ToDateTime(myRegistro["fechaIngreso"]);
                pfechaBaja              = Convert.ToDateTime(myRegistro["fechaBaja"]);
                pactivo                 = Convert.ToBoolean(myRegistro["activo"]);
                pobservacion            = myRegistro["observacion"].ToString();
                pcodempresa             = Convert.ToInt32(myRegistro["codempresa"]);
                pusr_agr                = myRegistro["usr_agr"].ToString();
                pusr_cor                = myRegistro["usr_cor"].ToString();
                pfec_agr                = Convert.ToDateTime(myRegistro["fec_agr"]);
                pfec_cor                = Convert.ToDateTime(myRegistro["fec_cor"]);
            }
            else
            {
                // Keep these in step with the parameterless constructor so both creation paths
                // give the same empty record.
                DateTime anio = new DateTime(1901, 1, 1);
                pcodempleado           = "";
                pnumreg                = 0;
                pnombres               = "";
                pci                    = "";
                pparentesco            = "";
                pfechaNacimiento       = anio;
                pSexo                  = "";
                pdiscapacidad          = false;
                pporcDiscapacidad      = 0;
                penfermedadCatastrofica= false;
                pestudia               = false;
                pfechaIngreso          = anio;
                pfechaBaja             = anio;
                pactivo                = true;
                pobservacion           = "";
                pcodempresa            = 0;
                pusr_agr               = "";
                pusr_cor               = "";
                pfec_agr               = anio;
                pfec_cor               = anio;
            }
        }
        #endregion

        #region "Métodos"
        /// <summary>
        /// True when at least one row has this employee, record number and company. COUNT still
        /// returns a row when nothing matches, so reg holds 0 and the result is false.
        /// </summary>
        public bool ExisteReg(string codempleado, int numreg, int codempresa)
        {
            DBDatos  obj    = new DBDatos();
            string   sSQL   = "SELECT ISNULL(COUNT(*),0) AS cantreg " +
                              "FROM RhCargasFamiliares " +
                              "WHERE codempleado='" + (codempleado ?? "").Replace("'", "''") + "' " +
                              "AND numreg=" + numreg.ToString() + " " +
                              "AND codempresa=" + codempresa.ToString();
            DataRow  reg    = obj.RegistroTabla(sSQL);
            return  (Convert.ToInt32(reg["cantreg"]) > 0);
        }

        /// <summary>
        /// A null codempleadoExcluir becomes empty, which then skips only rows with an empty
        /// employee code. A CI used only by the excluded employee's own dependants gives false.
        /// </summary>
        public bool ExisteCI(string ci, int codempresa, string codempleadoExcluir)
        {
            // Verifica si el CI ya está registrado (ignorando el empleado actual en modo edición)
            DBDatos  obj    = new DBDatos();
            string   sSQL   = "SELECT ISNULL(COUNT(*),0) AS cantreg " +
                              "FROM RhCargasFamiliares " +
                              "WHERE ci='" + (ci ?? "").Replace("'", "''") + "' " +
                              "AND codempresa=" + codempresa.ToString() + " " +
                              "AND codempleado<>'" + (codempleadoExcluir ?? "").Replace("'", "''") + "'";
            DataRow  reg    = obj.RegistroTabla(sSQL);
            return  (Convert.ToInt32(reg["cantreg"]) > 0);
        }

        /// <summary>
        /// Returns one more than the highest numreg of the employee in the company. With rows 1, 2
        /// and 5 it gives 6. For an employee with no rows, MAX is NULL, ISNULL makes it 0, and the
        /// result is 1. Numbers freed by Eliminar are reused only if they were the highest.
        /// </summary>
        public int SiguienteNumreg(string codempleado, int codempresa)
        {
            DBDatos obj  = new DBDatos();
            string  sSQL = "SELECT ISNULL(MAX(numreg),0)+1 AS sig " +
                           "FROM RhCargasFamiliares " +
                           "WHERE codempleado='" + (codempleado ?? "").Replace("'", "''") + "' " +
                           "AND codempresa=" + codempresa.ToString();
            DataRow reg  = obj.RegistroTabla(sSQL);
            return Convert.ToInt32(reg["sig"]);
        }

        /// <summary>
        /// Returns every dependant of the employee, active or not, ordered by numreg, with columns
        /// renamed to captions such as # and F.Nacimiento. Code that reads this table by column
        /// name must use those captions, not the database names.
        /// </summary>
        public DataTable ObtenerPorEmpleado(string codempleado, int codempresa)
        {
            DBDatos obj  = new DBDatos();
            string  sSQL = "SELECT numreg        AS '#', " +
                           "       nombres       AS 'Nombres', " +
                           "       ci            AS 'CI', " +
                           "       parentesco    AS 'Parentesco', " +
                           "       fechaNacimiento AS 'F.Nacimiento', " +
                           "       sexo          AS 'Sexo', " +
                           "       discapacidad  AS 'Discap.', " +
                           "       porcDiscapacidad AS '% Discap.', " +
                           "       enfermedadCatastrofica AS 'Enf.Catas.', " +
                           "       estudia       AS 'Estudia', " +
                           "       fechaIngreso  AS 'F.Ingreso', " +
                           "       fechaBaja     AS 'F.Baja', " +
                           "       activo        AS 'Activo', " +
                           "       observacion   AS 'Observación' " +
                           "FROM RhCargasFamiliares " +
                           "WHERE codempleado='" + (codempleado ?? "").Replace("'", "''") + "' " +
                           "AND codempresa=" + codempresa.ToString() + " " +
                           "ORDER BY numreg";
            return obj.DatosTabla(sSQL);
        }

        /// <summary>
        /// Devuelve los dependientes activos (Activo=1) de un empleado.
        /// </summary>
        public System.Data.DataTable ObtenerActivosPorEmpleado(string codempleado, int codempresa)
        {
            DBDatos  obj  = new DBDatos();
            // Unlike ObtenerPorEmpleado, columns keep their database names, and codempleado,
            // codempresa and the audit columns are left out.
            string   sSQL = "SELECT numreg, nombres, ci, parentesco, fechaNacimiento, " +
                            "       sexo, discapacidad, porcDiscapacidad, enfermedadCatastrofica, " +
                            "       estudia, fechaIngreso, fechaBaja, activo, observacion " +
                            "FROM RhCargasFamiliares " +
                            "WHERE codempleado='" + (codempleado ?? "").Replace("'", "''") + "' " +
                            "AND codempresa=" + codempresa.ToString() + " " +
                            "AND activo=1 " +
                            "ORDER BY numreg";
            return obj.DatosTabla(sSQL);
        }

        /// <summary>
        /// Cuenta los dependientes activos de un empleado.
        /// </summary>
        public int ContarActivosPorEmpleado(string codempleado, int codempresa)
        {
            DBDatos  obj  = new DBDatos();
            // Gives 0 for an employee with no active dependants, since the COUNT query always
            // returns one row.
            string   sSQL = "SELECT ISNULL(COUNT(*),0) AS n " +
                            "FROM RhCargasFamiliares " +
                            "WHERE codempleado='" + (codempleado ?? "").Replace("'", "''") + "' " +
                            "AND codempresa=" + codempresa.ToString() + " " +
                            "AND activo=1";
            DataRow row = obj.RegistroTabla(sSQL);
            return Convert.ToInt32(row["n"]);
        }

        /// <summary>
        /// Lists every dependant of a company, ordered by employee code and then numreg. The
        /// employee's nombres and apellidos are joined with a space into one empleado column.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos obj  = new DBDatos();
            // The LEFT JOIN matches on both employee code and company. An employee with the same
            // code in another company is therefore not joined, and a dependant without a matching
            // employee still appears.
            string  sSQL = "SELECT cf.codempleado, " +
                           "       e.nombres + ' ' + e.apellidos AS empleado, " +
                           "       cf.numreg, cf.nombres, cf.ci, cf.parentesco, " +
                           "       cf.fechaNacimiento, cf.discapacidad, cf.porcDiscapacidad, " +
                           "       cf.enfermedadCatastrofica, cf.estudia, cf.activo " +
                           "FROM RhCargasFamiliares cf " +
                           "LEFT JOIN RhEmpleado e ON e.codempleado=cf.codempleado " +
                           "  AND e.codempresa=cf.codempresa " +
                           "WHERE cf.codempresa=" + codempresa.ToString() + " " +
                           "ORDER BY cf.codempleado, cf.numreg";
            return obj.DatosTabla(sSQL);
        }

        /// <summary>
        /// Inserts the current field values as a new row. codempleado, numreg and codempresa must
        /// be set first; numreg is not generated here, so a new one can be taken from
        /// SiguienteNumreg.
        /// </summary>
        public void Agregar()
        {
            DBDatos obj  = new DBDatos();
            // Dates are written as yyyy-MM-dd text, which drops any time of day; flags are written
            // as 1 or 0; both timestamps come from getdate() on the server.
            string sSQL = "INSERT INTO RhCargasFamiliares " +
                          "(codempleado,numreg,nombres,ci,parentesco,fechaNacimiento," +
                          "sexo,discapacidad,porcDiscapacidad,enfermedadCatastrofica," +
                          "estudia,fechaIngreso,fechaBaja,activo,observacion," +
                          "codempresa,usr_agr,usr_cor,fec_agr,fec_cor) " +
                          "VALUES (" +
                          "'" + (pcodempleado ?? "").Replace("'", "''")    + "'," +
                          "" + pnumreg.ToString()                  + "," +
                          "'" + (pnombres ?? "").Replace("'", "''")         + "'," +
                          "'" + (pci ?? "").Replace("'", "''")              + "'," +
                          "'" + (pparentesco ?? "").Replace("'", "''")      + "'," +
                          "'" + pfechaNacimiento.ToString("yyyy-MM-dd") + "'," +
                          "'" + (pSexo ?? "").Replace("'", "''")            + "'," +
                          "" + (pdiscapacidad        ? 1 : 0).ToString() + "," +
                          "" + pporcDiscapacidad.ToString().Replace(",", ".") + "," +
                          "" + (penfermedadCatastrofica ? 1 : 0).ToString() + "," +
                          "" + (pestudia ? 1 : 0).ToString()        + "," +
                          "'" + pfechaIngreso.ToString("yyyy-MM-dd") + "'," +
                          "'" + pfechaBaja.ToString("yyyy-MM-dd")   + "'," +
                          "" + (pactivo ? 1 : 0).ToString()         + "," +
                          "'" + (pobservacion ?? "").Replace("'", "''")     + "'," +
                          "" + pcodempresa.ToString()               + "," +
                          "'" + (pusr_agr ?? "").Replace("'", "''")         + "'," +
                          "'" + (pusr_agr ?? "").Replace("'", "''")         + "'," +
                          "getdate(),getdate())";
            obj.ActualizarTabla(sSQL);
        }

        /// <summary>
        /// Updates the row keyed by the current codempleado, numreg and codempresa, leaving those
        /// three columns, usr_agr and fec_agr unchanged. If no row has that key, nothing changes.
        /// usr_cor is taken from the field, so set it before calling.
        /// </summary>
        public void Modificar()
        {
            DBDatos obj  = new DBDatos();
            // Uses the same conversions as Agregar: decimal comma to point, booleans to 1 or 0,
            // dates to yyyy-MM-dd.
            string sSQL = "UPDATE RhCargasFamiliares SET " +
                          "nombres='"                + (pnombres ?? "").Replace("'", "''")              + "'," +
                          "ci='"                     + (pci ?? "").Replace("'", "''")                   + "'," +
                          "parentesco='"             + (pparentesco ?? "").Replace("'", "''")           + "'," +
                          "fechaNacimiento='"        + pfechaNacimiento.ToString("yyyy-MM-dd")  + "'," +
                          "sexo='"                   + (pSexo ?? "").Replace("'", "''")                 + "'," +
                          "discapacidad="            + (pdiscapacidad ? 1 : 0).ToString()       + "," +
                          "porcDiscapacidad="        + pporcDiscapacidad.ToString().Replace(",", ".") + "," +
                          "enfermedadCatastrofica="  + (penfermedadCatastrofica ? 1 : 0).ToString() + "," +
                          "estudia="                 + (pestudia ? 1 : 0).ToString()            + "," +
                          "fechaIngreso='"           + pfechaIngreso.ToString("yyyy-MM-dd")     + "'," +
                          "fechaBaja='"              + pfechaBaja.ToString("yyyy-MM-dd")        + "'," +
                          "activo="                  + (pactivo ? 1 : 0).ToString()             + "," +
                          "observacion='"            + (pobservacion ?? "").Replace("'", "''")          + "'," +
                          "usr_cor='"                + (pusr_cor ?? "").Replace("'", "''")              + "'," +
                          "fec_cor=getdate() " +
                          "WHERE codempleado='" + (pcodempleado ?? "").Replace("'", "''") + "' " +
                          "AND numreg=" + pnumreg.ToString() + " " +
                          "AND codempresa=" + pcodempresa.ToString();
            obj.ActualizarTabla(sSQL);
        }

        /// <summary>
        /// Deletes by the key passed in, not by the object's fields, so it works on an empty
        /// instance. Removing the highest numreg lets SiguienteNumreg hand that number out again.
        /// </summary>
        public void Eliminar(string codempleado, int numreg, int codempresa)
        {
            DBDatos obj  = new DBDatos();
            string sSQL = "DELETE RhCargasFamiliares " +
                          "WHERE codempleado='" + (codempleado ?? "").Replace("'", "''") + "' " +
                          "AND numreg=" + numreg.ToString() + " " +
                          "AND codempresa=" + codempresa.ToString() + "";
            obj.ActualizarTabla(sSQL);
        }
        #endregion
    }
}
