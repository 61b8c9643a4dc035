/*
 * Represents one entry of absences, lateness, overtime or supplementary hours for an employee,
 * identified by registro within a company, and reads and writes it in the RhHoras table through
 * DBDatos. Two constructors load an entry, either by registro or by employee, tipo and date, and
 * both reset to blank values when nothing matches. The remaining queries return counts, lists and
 * sums by company, employee or date range. Inserts and deletes go through stored procedures that
 * return a DataTable, while Modificar issues a direct UPDATE keyed by registro and company. Date
 * filters are sent as yyyyMMdd text, and hours use an invariant-culture decimal point.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;

namespace Entidades
{
    public class RhHoras
    {

        private int pregistro;
        private int pcodempresa;
        private string pcodempleado;
        /// <summary>
        /// A one-letter code: the grid query maps F to Faltas, measured in days, and maps A, E and
        /// S to Atrasos, H Extras and H Suplementarias, measured in hours.
        /// </summary>
        private string ptipo;
        /// <summary>
        /// Holds days when tipo is F and hours otherwise, as the Medida Tiempo column of
        /// ObtenerTodos_Grid shows.
        /// </summary>
        private double phoras;
        private DateTime pfecha;
        /// <summary>
        /// Entry timestamp. Blank instances take DateTime.Now, and neither Agregar nor Modificar
        /// sends it to the database.
        /// </summary>
        private DateTime pfechainc;

        public int registro { get => pregistro; set => pregistro = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public string codempleado { get => pcodempleado; set => pcodempleado = value; }
        public string tipo { get => ptipo; set => ptipo = value; }
        public double horas { get => phoras; set => phoras = value; }
        public DateTime fecha { get => pfecha; set => pfecha = value; }
        public DateTime fechainc { get => pfechainc; set => pfechainc = value; }


        /// <summary>
        /// This blank entry uses 2000-01-01 for fecha, whereas the not-found branches of the
        /// loading constructors use 1901-01-01, so the two kinds of blank differ in fecha.
        /// </summary>
        public RhHoras()
        {
            pregistro = 0;
            pcodempresa = 0;
            pcodempleado = "";
            ptipo = "";
            phoras = 0;
            pfecha = new DateTime(2000, 1, 1);
            pfechainc = DateTime.Now;
        }

        public RhHoras(int pRegistro, int pCodEmpresa)
        {
            DBDatos miData = new DBDatos();
            // A missing row leaves registro at 0, a value SiguienteRegistro never returns because
            // it starts at 1.
            DataRow registro = miData.RegistroTabla("SELECT registro,codempresa,codempleado,tipo,horas,fecha,fechainc FROM RhHoras WHERE registro=" + pRegistro + " AND codempresa=" + pCodEmpresa);
            if (registro != null)
            {
                pregistro = Convert.ToInt32(registro["registro"]);
                pcodempresa = Convert.ToInt32(registro["codempresa"]);
                pcodempleado = registro["codempleado"].ToString();
                ptipo = registro["tipo"].ToString();
                phoras = Convert.ToDouble(registro["horas"]);
                pfecha = Convert.ToDateTime(registro["fecha"]);
                pfechainc = Convert.ToDateTime(registro["fechainc"]);
            }
            else
            {
                pregistro = 0;
                pcodempresa = 0;
                pcodempleado = "";
                ptipo = "";
                phoras = 0;
                pfecha = new DateTime(1901, 1, 1);
                pfechainc = DateTime.Now;
            }
        }
        //para ver si existe un registro por la fecha,empleado y tipo
        public RhHoras(string empleado,string tipo,DateTime fecha, int pCodEmpresa)
        {
            // If several entries share the same employee, tipo and day, the query has no ORDER BY,
            // so which one gets loaded is not fixed.
            DBDatos miData = new DBDatos();
            // The date is passed as yyyyMMdd, like the other queries in this class.
            DataRow registro = miData.RegistroTabla("SELECT registro,codempresa,codempleado,tipo,horas,fecha,fechainc FROM RhHoras WHERE fecha='" + fecha.ToString("yyyyMMdd")+ "' and codempleado='"+(empleado ?? "").Replace("'", "''")+ "' and tipo='"+(tipo ?? "").Replace("'", "''")+"' AND codempresa=" + pCodEmpresa);
            if (registro != null)
            {
                pregistro = Convert.ToInt32(registro["registro"]);
                pcodempresa = Convert.ToInt32(registro["codempresa"]);
                pcodempleado = registro["codempleado"].ToString();
                ptipo = registro["tipo"].ToString();
                phoras = Convert.ToDouble(registro["horas"]);
                pfecha = Convert.ToDateTime(registro["fecha"]);
                pfechainc = Convert.ToDateTime(registro["fechainc"]);
            }
            else
            {
                pregistro = 0;
                pcodempresa = 0;
                pcodempleado = "";
                ptipo = "";
                phoras = 0;
                pfecha = new DateTime(1901, 1, 1);
                pfechainc = DateTime.Now;
            }
        }        
        //funciones
        public int CantReg(int pCodEmpresa)
        {
            // Counts every entry of the company, across all tipos and employees.
            DBDatos miData = new DBDatos();
            DataRow cant = miData.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhHoras WHERE codempresa=" + pCodEmpresa);
            return Convert.ToInt32(cant["cantreg"]);
        }

        public bool ExisteReg(int pRegistro, int pCodEmpresa)
        {
            DBDatos miData = new DBDatos();
            // Same as CantReg but narrowed to one registro; COUNT always returns a row, so no null
            // check is needed.
            DataRow cant = miData.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhHoras WHERE registro=" + pRegistro + " AND codempresa=" + pCodEmpresa);
            return Convert.ToInt32(cant["cantreg"]) > 0;
        }

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            DBDatos miData = new DBDatos();
            // Returns raw columns, oldest fecha first, with registro breaking ties.
            return miData.DatosTabla("SELECT registro,codempresa,codempleado,tipo,horas,fecha,fechainc FROM RhHoras WHERE codempresa=" + pCodEmpresa + " ORDER BY fecha, registro");
        }

        public DataTable ObtenerTodos_Grid(int pCodEmpresa)
        {
            DBDatos miData = new DBDatos();
            // The employee name comes from a correlated subquery and becomes '' when no employee
            // is found. A tipo outside F, A, E and S yields NULL in both Tipo and Medida Tiempo,
            // and rows come newest registro first.
            return miData.DatosTabla("SELECT Registro,isnull((select nombres +' '+apellidos from rhempleado where codempresa=rhhoras.codempresa and codempleado=RhHoras.codempleado),'') as Empleado, case when tipo='F' then 'Faltas' when tipo='A' then 'Atrasos' when tipo='E' then 'H Extras' when tipo='S' then 'H Suplementarias' end as Tipo, Horas as Tiempo,case when tipo='F' then 'Días' when tipo='A' then 'Horas' when tipo='E' then 'Horas' when tipo='S' then 'Horas' end as 'Medida Tiempo',Fecha,fechainc as 'Fecha Registro' FROM RhHoras WHERE codempresa=" + pCodEmpresa + " ORDER BY  registro desc");
        }
        public DataTable ObtenerPorEmpleado(int pCodEmpresa, string pCodEmpleado, DateTime fIni, DateTime fFin)
        {
            DBDatos miData = new DBDatos();
            // Both ends of BETWEEN are inclusive, and an fIni later than fFin gives an empty
            // table.
            return miData.DatosTabla(
                "SELECT registro,codempresa,codempleado,tipo,horas,fecha,fechainc FROM RhHoras " +
                "WHERE codempresa=" + pCodEmpresa + " AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' " +
                "AND fecha BETWEEN '" + fIni.ToString("yyyyMMdd") + "' AND '" + fFin.ToString("yyyyMMdd") + "' " +
                "ORDER BY fecha, registro");
        }

        public decimal SumarHorasEmpleado(int pCodEmpresa, string pCodEmpleado, DateTime fIni, DateTime fFin)
        {
            DBDatos miData = new DBDatos();
            // Sums horas over every tipo in the range. ISNULL turns an empty range into 0 rather
            // than NULL, which keeps Convert.ToDecimal from throwing on DBNull.
            String sql = "SELECT ISNULL(SUM(horas),0) AS total FROM RhHoras " +
                "WHERE codempresa=" + pCodEmpresa + " AND codempleado='" + (pCodEmpleado ?? "").Replace("'", "''") + "' " +
                "AND fecha BETWEEN '" + fIni.ToString("yyyyMMdd") + "' AND '" + fFin.ToString("yyyyMMdd") + "'";
            return Convert.ToDecimal(miData.RegistroTabla(sql)["total"]);
        }

        public int SiguienteRegistro(int pCodEmpresa)
        {
            DBDatos miData = new DBDatos();
            // Computes MAX+1 over the company's rows, or 1 when the company has none; for example,
            // registros 1, 2 and 7 give 8, so gaps are not reused.
            DataRow fila = miData.RegistroTabla("SELECT ISNULL(MAX(registro),0)+1 AS prox FROM RhHoras WHERE codempresa=" + pCodEmpresa);
            return Convert.ToInt32(fila["prox"]);
        }

        /// <summary>
        /// Passes company, employee, tipo, horas, fecha, usuario and pc to RhRegistrarHoras and
        /// returns whatever table the procedure selects; pregistro is not sent.
        /// </summary>
        public DataTable Agregar(string usuario,string pc)
        {
            DBDatos miData = new DBDatos();
            // InvariantCulture keeps the decimal point a dot, so 1.5 hours is sent as 1.5 under
            // any culture.
            string sql = " exec RhRegistrarHoras " + pcodempresa + ",'" + (pcodempleado ?? "").Replace("'", "''") + "','" + (ptipo ?? "").Replace("'", "''") + "'," +
                phoras.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",'" + pfecha.ToString("yyyyMMdd") + "','"+(usuario ?? "").Replace("'", "''")+"','"+(pc ?? "").Replace("'", "''")+"'";
            return miData.DatosTabla(sql);
        }

        public void Modificar()
        {
            DBDatos miData = new DBDatos();
            // The row is keyed only by registro and company, so codempleado, tipo, horas and fecha
            // can all be changed here, while fechainc stays as stored.
            string sql = "UPDATE RhHoras SET codempleado='" + (pcodempleado ?? "").Replace("'", "''") +
                "',tipo='" + (ptipo ?? "").Replace("'", "''") +
                "',horas=" + phoras.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                ",fecha='" + pfecha.ToString("yyyyMMdd") +
                "' WHERE registro=" + pregistro + " AND codempresa=" + pcodempresa;
            miData.ActualizarTabla(sql);
        }

        public DataTable Eliminar(int pRegistro, int pCodEmpresa)
        {
            DBDatos miData = new DBDatos();
            // The delete is handed to sp_RhHoras_Eliminar, and the table it returns goes straight
            // back to the caller.
            return miData.DatosTabla("exec sp_RhHoras_Eliminar " + pRegistro + "," + pCodEmpresa );
        }
    }
}
