/*
 * Reads the per-employee lines of one half-month payroll from RhRolQuincenaGeneral. The properties
 * hold one line's keys with zero or empty defaults, but both query methods take payroll and
 * company as arguments instead of reading them.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhRolQuincenaGeneral
    {
        private int pid, pcodRolQuincena, pcodempresa;
        private string pcodempleado;

        public int id { get { return pid; } set { pid = value; } }
        public int codRolQuincena { get { return pcodRolQuincena; } set { pcodRolQuincena = value; } }
        public string codempleado { get { return pcodempleado; } set { pcodempleado = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        public RhRolQuincenaGeneral() { pid = 0; pcodRolQuincena = 0; pcodempleado = ""; pcodempresa = 0; }

        private static string S(string v) { return (v ?? "").Replace("'", "''"); }

        public DataTable ObtenerRolQuincena(int codRolQuincena, int codempresa)
        {
            // Builds a display grid in which NULLIF turns zero amounts into NULL so those cells
            // come back empty. The employee name is Apellidos plus nombres, or "" if no employee
            // matches. CAST to int drops any fractional days. The constant 0.00 columns and the
            // empty columns named '.' and '..' are returned as they are; no totals are computed
            // here. Rows are ordered by surname through a correlated subquery.
            string sqlQuery =
                "SELECT Codempleado as Codigo, isNull((select Apellidos +' ' +nombres from RhEmpleado where codempresa=RhRolQuincenaGeneral.codempresa and codempleado=RhRolQuincenaGeneral.codempleado),'') as Nombres, " +
                " CAST(diasTrabajados AS int) as 'Días trabajados', " +
                " Sueldo, " +
                " NULLIF(Comisiones,0) as 'Comisión', " +
                " NULLIF(HorasExtrasfijas,0) as 'H.E. Fijas', " +
                " NULLIF(otrosIngresos,0) as 'Otros Ing', " +
                " NULLIF(HorasExtras,0) as 'H. Extra', NULLIF(HorasSuplementarias,0) as 'H. Suplementarias', NULLIF(ingreso25Porc,0) as 'Ingreso 25Porc', NULLIF(DTercero,0) as 'D. Tercer',  " +
                " NULLIF(DCuarto,0) as 'D. Cuarto', NULLIF(FReserva,0) as 'F.Reserva',0.00 as 'T. Ingresos', '' as '.' , NULLIF(AporteTrabajador,0) as 'Aporte 9.45%',NULLIF(Atrasos,0) as Atrasos,NULLIF(Faltas,0) as Faltas,NULLIF(ImpAlaRenta,0) as 'R.F.I.R.', " +
                " NULLIF(Anticipos,0) as Anticipos, NULLIF(Prestamos,0) as Prestamos, NULLIF(Quirografarios,0) as Quirografarios, NULLIF(Hipotecarios,0) as Hipotecarios, NULLIF(OtrosDesc,0) as 'Otros Desc.',0.00 as 'T. Descuento', '' as '..' ,0.00 as 'T. Pagar' " +
                ", NULLIF(Bonificaciones,0) as 'Bonificación', NULLIF(Transporte,0) as 'Transporte', NULLIF(Alimentacion,0) as 'Alimentación', " +
                "NULLIF(IECE,0) as 'IECE_QUINCENAL', NULLIF(SECAP,0) as 'SECAP_QUINCENAL' " +
                "FROM RhRolQuincenaGeneral WHERE codempresa=" + codempresa.ToString() +
                " AND codRolQuincena=" + codRolQuincena.ToString() +
                " ORDER BY (SELECT Apellidos FROM RhEmpleado WHERE codempresa=RhRolQuincenaGeneral.codempresa AND codempleado=RhRolQuincenaGeneral.codempleado)";
            return new DBDatos().DatosTabla(sqlQuery);
        }
        public DataTable ObtenerTodos(int codRolQuincena, int codempresa)
        {
            // Returns every stored column of the payroll's lines, ordered by id.
            string sqlQuery = "SELECT * FROM RhRolQuincenaGeneral WHERE codRolQuincena=" + codRolQuincena.ToString() +
                " AND codempresa=" + codempresa.ToString() + " ORDER BY id";
            return new DBDatos().DatosTabla(sqlQuery);
        }
    }
}
