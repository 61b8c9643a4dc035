/*
 * Reads and writes deduction records in RhMovimientos_Descuento and links them to the installment
 * history in RhDescuentoCuotas. Each record ties an originating movement to an employee, an amount
 * and a remaining saldo. Every method opens its own DBDatos and builds SQL text, quoting strings
 * through S and numbers through F. Before changing a loan amount, TieneCuotasAplicadasPorOrigen
 * reports whether any installment was applied, and ResincronizarSinHistorialPorOrigen rewrites
 * only rows with no installment history. ConsultarCuotas lists individual installments, and a
 * stored procedure undoes them.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhMovimientos_Descuento
    {
        #region Constructor vacío
        public RhMovimientos_Descuento()
        {
        }
        #endregion

        #region Constructor para leer un registro
        /// <summary>
        /// Loads the record matching the origin movement and company. Without a match every field
        /// is zeroed or emptied, so codigo 0 signals that nothing was found.
        /// </summary>
        public RhMovimientos_Descuento(int codmovimientoOrigen, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sql = "SELECT codigo,codmovimientoOrigen,codempleado,valorDesc,saldo,tipo,codempresa,formaDesc,cuotas,fecha " +
                         $"FROM RhMovimientos_Descuento WHERE codmovimientoOrigen={codmovimientoOrigen} AND codempresa={codempresa}";

            DataRow registro = objDatos.RegistroTabla(sql);

            if (registro != null)
            {
                pcodigo = Convert.ToInt32(registro["codigo"]);
                pcodmovimientoOrigen = Convert.ToInt32(registro["codmovimientoOrigen"]);
                pcodempleado = registro["codempleado"].ToString();
                pformaDesc = registro["formaDesc"].ToString();
                pvalorDesc = Convert.ToDouble(registro["valorDesc"]);
                psaldo = Convert.ToDouble(registro["saldo"]);
                ptipo = registro["tipo"].ToString();
                pcodempresa = Convert.ToInt32(registro["codempresa"]);
                pcuotas = Convert.ToInt32(registro["cuotas"]);
            }
            else
            {
                pcodigo = 0;
                pcodmovimientoOrigen = 0;
                pcodempleado = "";
                pvalorDesc = 0;
                psaldo = 0;
                ptipo = "";
                pformaDesc = "";
                pcodempresa = 0;
                pcuotas = 0;
            }
        }
        #endregion

        #region Propiedades
        private int pcodigo;
        public int codigo { get { return pcodigo; } set { pcodigo = value; } }

        private int pcodmovimientoOrigen;
        public int codmovimientoOrigen { get { return pcodmovimientoOrigen; } set { pcodmovimientoOrigen = value; } }

        private string pcodempleado;
        public string codempleado { get { return pcodempleado; } set { pcodempleado = value; } }

        private double pvalorDesc;
        public double valorDesc { get { return pvalorDesc; } set { pvalorDesc = value; } }

        private double psaldo;
        public double saldo { get { return psaldo; } set { psaldo = value; } }

        private string ptipo;
        public string tipo { get { return ptipo; } set { ptipo = value; } }

        private string pformaDesc;
        public string formaDesc { get { return pformaDesc; } set { pformaDesc = value; } }

        private int pcodempresa;
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        private int pcuotas;
        public int cuotas { get { return pcuotas; } set { pcuotas = value; } }

        private DateTime pfecha;
        public DateTime fecha { get { return pfecha; } set { pfecha = value; } }
        #endregion

        #region Helpers SQL
        /// <summary>
        /// Doubles single quotes so text fits inside a SQL string literal, and turns null into
        /// empty: O'Neil becomes O''Neil.
        /// </summary>
        private string S(string v) => (v ?? "").Replace("'", "''");
        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator. Under a comma-decimal culture,
        /// 1234.5 would print as 1234,5, which inside VALUES reads as two separate values.
        /// </summary>
        private string F(double v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        #endregion

        #region Operaciones CRUD
        public void Agregar()
        {
            DBDatos objDatos = new DBDatos();
            string sqlInsert =
            "INSERT INTO RhMovimientos_Descuento " +
            "(codigo, codmovimientoOrigen, codempleado, valorDesc, saldo, tipo, codempresa, formaDesc, cuotas, fecha) " +
            "VALUES (" +
            $"ISNULL((SELECT MAX(codigo) + 1 FROM RhMovimientos_descuento WHERE codempresa = {pcodempresa}), 1), " +
            $"{pcodmovimientoOrigen}, " +
            $"'{S(pcodempleado)}', " +
            $"{F(pvalorDesc)}, " +
            $"{F(psaldo)}, " +
            $"'{S(ptipo)}', " +
            $"{pcodempresa}, " +
            $"'{S(pformaDesc)}', " +
            $"{pcuotas}, " +
            $"CONVERT(date, '{pfecha:yyyyMMdd}', 112)" +
            ")";
            objDatos.ActualizarTabla(sqlInsert);
        }

        public void Modificar()
        {
            DBDatos objDatos = new DBDatos();
            // Updates only the origin, employee, valorDesc, saldo and tipo columns of the row
            // matched by codigo and company. formaDesc, cuotas and fecha keep their stored values.
            string sql = "UPDATE RhMovimientos_Descuento SET " +
                         $"codmovimientoOrigen={pcodmovimientoOrigen}, " +
                         $"codempleado='{S(pcodempleado)}', " +
                         $"valorDesc={F(pvalorDesc)}, " +
                         $"saldo={F(psaldo)}, " +
                         $"tipo='{S(ptipo)}' " +
                         $"WHERE codigo={pcodigo} AND codempresa={pcodempresa}";
            objDatos.ActualizarTabla(sql);
        }

        public void Eliminar(int codigo, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sql = $"DELETE RhMovimientos_Descuento WHERE codigo={codigo} AND codempresa={codempresa}";
            objDatos.ActualizarTabla(sql);
        }
        #endregion

        #region Métodos útiles
        public bool ExisteReg(int codigo, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sql = $"SELECT ISNULL(COUNT(*),0) AS cant FROM RhMovimientos_Descuento WHERE codigo={codigo} AND codempresa={codempresa}";
            DataRow registro = objDatos.RegistroTabla(sql);
            // COUNT always returns one row. A null registro is still treated as no match.
            return registro != null && Convert.ToInt32(registro["cant"]) > 0;
        }

        public int CantReg(int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sql = $"SELECT ISNULL(COUNT(*),0) AS cant FROM RhMovimientos_Descuento WHERE codempresa={codempresa}";
            DataRow registro = objDatos.RegistroTabla(sql);
            return registro != null ? Convert.ToInt32(registro["cant"]) : 0;
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sql =
            "SELECT codigo, codmovimientoOrigen, codempleado, valorDesc, saldo, tipo, codempresa, formaDesc " +
            $"FROM RhMovimientos_Descuento WHERE codempresa={codempresa} ORDER BY codigo";
            return objDatos.DatosTabla(sql);
        }

        public DataTable ObtenerPorEmpleado(int codempresa, string codempleado)
        {
            DBDatos objDatos = new DBDatos();
            string sql =
            "SELECT codigo, codmovimientoOrigen, codempleado, valorDesc, saldo, tipo, codempresa " +
            $"FROM RhMovimientos_Descuento WHERE codempresa={codempresa} AND codempleado='{S(codempleado)}' " +
            "ORDER BY codigo";
            return objDatos.DatosTabla(sql);
        }

        public DataTable ObtenerPorMovimientoOrigen(int codempresa, int codmovOrigen)
        {
            DBDatos objDatos = new DBDatos();
            string sql =
            "SELECT codigo, codmovimientoOrigen, codempleado, valorDesc, saldo, tipo, codempresa " +
            $"FROM RhMovimientos_Descuento WHERE codempresa={codempresa} AND codmovimientoOrigen={codmovOrigen} " +
            "ORDER BY codigo";
            return objDatos.DatosTabla(sql);
        }

        /// <summary>
        /// Overwrites saldo directly, with no comparison against valorDesc or the installment
        /// history.
        /// </summary>
        public void ActualizarSaldo(int codigo, int codempresa, double nuevoSaldo)
        {
            DBDatos objDatos = new DBDatos();
            string sql = $"UPDATE RhMovimientos_Descuento SET saldo={F(nuevoSaldo)} WHERE codigo={codigo} AND codempresa={codempresa}";
            objDatos.ActualizarTabla(sql);
        }

        public DataTable ObtenerPendientesEmpleado(int codempresa, string codempleado)
        {
            DBDatos objDatos = new DBDatos();
            // Only rows with saldo greater than 0 count as pending; a zero or negative balance is
            // left out. The oldest codigo comes first.
            string sql =
            "SELECT codigo, codmovimientoOrigen, codempleado, valorDesc, saldo, tipo, codempresa " +
            $"FROM RhMovimientos_Descuento WHERE codempresa={codempresa} AND codempleado='{S(codempleado)}' " +
            "AND saldo>0 " +
            "ORDER BY codigo";
            return objDatos.DatosTabla(sql);
        }

        // ---- Validacion: tiene cuotas APLICADAS en el ciclo de nomina? ----
        // True si hay al menos 1 fila en RhDescuentoCuotas para algun registro de
        // RhMovimientos_Descuento que pertenezca al movimiento origen indicado.
        // Cuando esto retorna TRUE, NO se debe permitir el cambio de monto del prestamo.
        public bool TieneCuotasAplicadasPorOrigen(int codmovimientoOrigen, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Installments link to deductions through codigoPrestamo = codigo within the same
            // company. An installment on any deduction under the origin makes the result true.
            string sql =
                "SELECT ISNULL(COUNT(*),0) AS cant " +
                "FROM RhDescuentoCuotas c " +
                "INNER JOIN RhMovimientos_Descuento p ON p.codempresa=c.codempresa AND p.codigo=c.codigoPrestamo " +
                $"WHERE p.codmovimientoOrigen={codmovimientoOrigen} AND p.codempresa={codempresa}";
            DataRow registro = objDatos.RegistroTabla(sql);
            return registro != null && Convert.ToInt32(registro["cant"]) > 0;
        }

        // ---- Re-sincronizar prestamos NO aplicados al cambiar el monto ----
        // Solo actualiza los registros de RhMovimientos_Descuento que pertenezcan al
        // movimiento origen indicado y que NO tengan ninguna cuota en RhDescuentoCuotas.
        // Los prestamos ya aplicados quedan intactos.
        public void ResincronizarSinHistorialPorOrigen(int codmovimientoOrigen, string codempleado,
                                                       double valorDesc, int cuotas, string formaDesc,
                                                       DateTime fecha, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Sets saldo equal to the new valorDesc, so each matched row's balance restarts at the
            // full amount. Rows marked anulado (NULL counts as not annulled) and rows with any
            // installment in RhDescuentoCuotas are skipped. Example: for an origin with two rows
            // where one has history, only the other is rewritten.
            string sql =
                "UPDATE p SET " +
                $"p.codempleado='{S(codempleado)}', " +
                $"p.valorDesc={F(valorDesc)}, " +
                $"p.saldo={F(valorDesc)}, " +
                $"p.cuotas={cuotas}, " +
                $"p.formaDesc='{S(formaDesc)}', " +
                $"p.fecha=CONVERT(date, '{fecha:yyyyMMdd}', 112) " +
                "FROM RhMovimientos_Descuento p " +
                $"WHERE p.codmovimientoOrigen={codmovimientoOrigen} AND p.codempresa={codempresa} " +
                "AND ISNULL(p.anulado,0)=0 " +
                "AND NOT EXISTS (SELECT 1 FROM RhDescuentoCuotas c WHERE c.codempresa=p.codempresa AND c.codigoPrestamo=p.codigo)";
            objDatos.ActualizarTabla(sql);
        }

        // ---- Historial de cuotas descontadas en RhDescuentoCuotas ----
        public DataTable ConsultarCuotas(int codigoPrestamo, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // [año] is bracketed for the non-ASCII name and aliased to anio, so callers read a
            // plain column name. Rows sort newest first by year, month and then id.
            string sql =
            "SELECT id, mes, [año] AS anio, fechaRol, valorCuota, saldoAntes, saldoDespues, " +
            "cuotasAntes, cuotasDespues, codRol, codempleado " +
            $"FROM RhDescuentoCuotas WHERE codempresa={codempresa} AND codigoPrestamo={codigoPrestamo} " +
            "ORDER BY [año] DESC, mes DESC, id DESC";
            return objDatos.DatosTabla(sql);
        }

        public DataTable RevertirCuotaIndividual(int idCuota, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Returns whatever result set spRhRevertirCuotaPrestamoIndividual produces. The
            // reversal itself happens inside that procedure.
            string sql = $"exec spRhRevertirCuotaPrestamoIndividual @codempresa={codempresa}, @id={idCuota}";
            return objDatos.DatosTabla(sql);
        }
        #endregion
    }
}
