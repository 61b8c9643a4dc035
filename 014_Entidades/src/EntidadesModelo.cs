/*
 * Maps rows of the MovimientoBancoAux and MovimientoBancoHistorial tables to objects and back.
 * Every method creates its own DBDatos and hands it a SQL string built by concatenation.
 * RegistroTabla reads a single row, DatosTabla returns a grid, and ActualizarTabla runs writes. A
 * record is loaded either by the key constructor or by setting properties, and then Agregar or
 * Modificar writes the instance fields. Before splicing values into the SQL, text passes through
 * S, which doubles quotes and turns null into empty text. Doubles are formatted with the invariant
 * culture, and dates become yyyyMMdd text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    // ============================================================
    //  MovimientoBancoAux
    // ============================================================
    public class MovimientoBancoAux
    {
        #region Campos
        /// <summary>
        /// Each field backs the property of the same name without the p prefix. The pair
        /// codmovimiento plus codempresa is the key used by the loading constructor, Modificar and
        /// Eliminar.
        /// </summary>
        private int pcodmovimiento;
        private int pcodempresa;
        private double pvalor;
        private string ptipo;
        private string pcuentaComision;
        private string pcuentaBcoCaja;
        private double pcomision;
        private string pcuentaDirecta;
        private string pcuentaDirecta2;
        private string pcuentaDirecta3;
        private string pcuentaDirecta4;
        private string pcuentaDirecta5;
        private string pcajabco;
        private string pbeneficiario;
        /// <summary>
        /// valorD1 to valorD5 and cuentaDirecta to cuentaDirecta5 are each stored as five separate
        /// columns, not as a list, so every query names all ten.
        /// </summary>
        private double pvalorD1;
        private double pvalorD2;
        private double pvalorD3;
        private double pvalorD4;
        private double pvalorD5;
        /// <summary>
        /// These five ints go into the SQL as bare numbers, without quotes.
        /// </summary>
        private int pregistro;
        private int pmovC;
        private int pmovSG;
        private int pinvertido;
        private int pdirecta;
        #endregion

        #region Propiedades
        public int codmovimiento { get => pcodmovimiento; set => pcodmovimiento = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public double valor { get => pvalor; set => pvalor = value; }
        public string tipo { get => ptipo; set => ptipo = value; }
        public string cuentaComision { get => pcuentaComision; set => pcuentaComision = value; }
        public string cuentaBcoCaja { get => pcuentaBcoCaja; set => pcuentaBcoCaja = value; }
        public double comision { get => pcomision; set => pcomision = value; }
        public string cuentaDirecta { get => pcuentaDirecta; set => pcuentaDirecta = value; }
        public string cuentaDirecta2 { get => pcuentaDirecta2; set => pcuentaDirecta2 = value; }
        public string cuentaDirecta3 { get => pcuentaDirecta3; set => pcuentaDirecta3 = value; }
        public string cuentaDirecta4 { get => pcuentaDirecta4; set => pcuentaDirecta4 = value; }
        public string cuentaDirecta5 { get => pcuentaDirecta5; set => pcuentaDirecta5 = value; }
        public string cajabco { get => pcajabco; set => pcajabco = value; }
        public string beneficiario { get => pbeneficiario; set => pbeneficiario = value; }
        public double valorD1 { get => pvalorD1; set => pvalorD1 = value; }
        public double valorD2 { get => pvalorD2; set => pvalorD2 = value; }
        public double valorD3 { get => pvalorD3; set => pvalorD3 = value; }
        public double valorD4 { get => pvalorD4; set => pvalorD4 = value; }
        public double valorD5 { get => pvalorD5; set => pvalorD5 = value; }
        public int registro { get => pregistro; set => pregistro = value; }
        public int movC { get => pmovC; set => pmovC = value; }
        public int movSG { get => pmovSG; set => pmovSG = value; }
        public int invertido { get => pinvertido; set => pinvertido = value; }
        public int directa { get => pdirecta; set => pdirecta = value; }
        #endregion

        #region Constructores
        /// <summary>
        /// Leaves numbers at zero and strings at null. S turns those nulls into empty text when
        /// Agregar or Modificar writes them.
        /// </summary>
        public MovimientoBancoAux() { }

        /// <summary>
        /// The int keys are concatenated straight into the WHERE clause. If RegistroTabla gives
        /// null, every field keeps its default, including both key fields, so a later Modificar
        /// would target codmovimiento 0 of company 0.
        /// </summary>
        public MovimientoBancoAux(int codmovimiento, int codempresa)
        {
            DBDatos db = new DBDatos();
            var dr = db.RegistroTabla(@"
                SELECT codmovimiento,codempresa,valor,tipo,cuentaComision,cuentaBcoCaja,comision,
                       cuentaDirecta,cuentaDirecta2,cuentaDirecta3,cuentaDirecta4,cuentaDirecta5,
                       valorD1,valorD2,valorD3,valorD4,valorD5,
                       registro,movC,movSG,invertido,directa,cajabco,beneficiario
                FROM MovimientoBancoAux
                WHERE codmovimiento=" + codmovimiento + " AND codempresa=" + codempresa);
            if (dr != null)
            {
                // The key fields come from the parameters, not from the row, and are set only when
                // a row was found.
                pcodmovimiento   = codmovimiento;
                pcodempresa      = codempresa;
                // Each column is converted directly to the field type, so a database decimal such
                // as 12.50 arrives as the double 12.5.
                pvalor           = Convert.ToDouble(dr["valor"]);
                ptipo            = Convert.ToString(dr["tipo"]);
                pcuentaComision  = Convert.ToString(dr["cuentaComision"]);
                pcuentaBcoCaja   = Convert.ToString(dr["cuentaBcoCaja"]);
                pcomision        = Convert.ToDouble(dr["comision"]);
                pcuentaDirecta   = Convert.ToString(dr["cuentaDirecta"]);
                pcuentaDirecta2  = Convert.ToString(dr["cuentaDirecta2"]);
                pcuentaDirecta3  = Convert.ToString(dr["cuentaDirecta3"]);
                pcuentaDirecta4  = Convert.ToString(dr["cuentaDirecta4"]);
                pcuentaDirecta5  = Convert.ToString(dr["cuentaDirecta5"]);
                pcajabco         = Convert.ToString(dr["cajabco"]);
                pbeneficiario    = Convert.ToString(dr["beneficiario"]);
                pvalorD1         = Convert.ToDouble(dr["valorD1"]);
                pvalorD2         = Convert.ToDouble(dr["valorD2"]);
                pvalorD3         = Convert.ToDouble(dr["valorD3"]);
                pvalorD4         = Convert.ToDouble(dr["valorD4"]);
                pvalorD5         = Convert.ToDouble(dr["valorD5"]);
                pregistro        = Convert.ToInt32(dr["registro"]);
                pmovC            = Convert.ToInt32(dr["movC"]);
                pmovSG           = Convert.ToInt32(dr["movSG"]);
                pinvertido       = Convert.ToInt32(dr["invertido"]);
                pdirecta         = Convert.ToInt32(dr["directa"]);
            }
        }
        #endregion

        #region Métodos
        // Devuelve todos los movimientos de la empresa
        public DataTable ObtenerTodos(int codempresa)
        {
            // Returns every movement of the company, highest codmovimiento first. The column list
            // has no beneficiario, so the table returned has no such column; the key constructor
            // does read it.
            DBDatos db = new DBDatos();
            return db.DatosTabla(@"
                SELECT codmovimiento,codempresa,valor,tipo,cuentaComision,cuentaBcoCaja,comision,
                       cuentaDirecta,cuentaDirecta2,cuentaDirecta3,cuentaDirecta4,cuentaDirecta5,
                       valorD1,valorD2,valorD3,valorD4,valorD5,
                       registro,movC,movSG,invertido,directa,cajabco
                FROM MovimientoBancoAux
                WHERE codempresa=" + codempresa + @"
                ORDER BY codmovimiento DESC");
        }

        // Devuelve un movimiento de la empresa
        public DataTable ObtenerTodos(int codmovimiento, int codempresa)
        {
            // Same columns as the overload above, filtered by the full key. A DataTable is
            // returned rather than a row, and the ORDER BY only matters if several rows share the
            // key.
            DBDatos db = new DBDatos();
            return db.DatosTabla(@"
                SELECT codmovimiento,codempresa,valor,tipo,cuentaComision,cuentaBcoCaja,comision,
                       cuentaDirecta,cuentaDirecta2,cuentaDirecta3,cuentaDirecta4,cuentaDirecta5,
                       valorD1,valorD2,valorD3,valorD4,valorD5,
                       registro,movC,movSG,invertido,directa,cajabco
                FROM MovimientoBancoAux
                WHERE codempresa=" + codempresa + " AND codmovimiento=" + codmovimiento + @"
                ORDER BY codmovimiento DESC");
        }

        /// <summary>
        /// Inserts all 24 columns, the key included, so codmovimiento must be set first, for
        /// example from ObtenerSiguienteNumero.
        /// </summary>
        public void Agregar()
        {
            DBDatos db = new DBDatos();
            // Placeholder numbers follow the argument order exactly: {0}-{1} key, {2}-{6} amounts
            // and accounts, {7}-{11} direct accounts, {12}-{16} direct values, {17}-{21} flags,
            // {22} cajabco, {23} beneficiario.
            string sql = string.Format(
                "INSERT INTO MovimientoBancoAux " +
                "(codmovimiento,codempresa,valor,tipo,cuentaComision,cuentaBcoCaja,comision," +
                "cuentaDirecta,cuentaDirecta2,cuentaDirecta3,cuentaDirecta4,cuentaDirecta5," +
                "valorD1,valorD2,valorD3,valorD4,valorD5," +
                "registro,movC,movSG,invertido,directa,cajabco,beneficiario) " +
                "VALUES ({0},{1},{2},'{3}','{4}','{5}',{6},'{7}','{8}','{9}','{10}','{11}'," +
                "{12},{13},{14},{15},{16},{17},{18},{19},{20},{21},'{22}','{23}')",
                pcodmovimiento, pcodempresa,
                pvalor.ToString(System.Globalization.CultureInfo.InvariantCulture),
                S(ptipo), S(pcuentaComision), S(pcuentaBcoCaja),
                pcomision.ToString(System.Globalization.CultureInfo.InvariantCulture),
                S(pcuentaDirecta), S(pcuentaDirecta2), S(pcuentaDirecta3), S(pcuentaDirecta4), S(pcuentaDirecta5),
                pvalorD1.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD2.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD3.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD4.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD5.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pregistro, pmovC, pmovSG, pinvertido, pdirecta,
                S(pcajabco), S(pbeneficiario));
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Rewrites every non-key column of the row identified by the current pcodmovimiento and
        /// pcodempresa. The key columns themselves are never changed.
        /// </summary>
        public void Modificar()
        {
            DBDatos db = new DBDatos();
            // beneficiario uses {23} even though it sits before the WHERE clause, because its
            // argument comes last, after the key arguments {21} and {22}. Reordering the arguments
            // shifts every one of these numbers.
            string sql = string.Format(
                "UPDATE MovimientoBancoAux SET " +
                "valor={0}, tipo='{1}', cuentaComision='{2}', cuentaBcoCaja='{3}', comision={4}, " +
                "cuentaDirecta='{5}', cuentaDirecta2='{6}', cuentaDirecta3='{7}', cuentaDirecta4='{8}', cuentaDirecta5='{9}', " +
                "cajabco='{10}', valorD1={11}, valorD2={12}, valorD3={13}, valorD4={14}, valorD5={15}, " +
                "registro={16}, movC={17}, movSG={18}, invertido={19}, directa={20}, beneficiario='{23}' " +
                "WHERE codmovimiento={21} AND codempresa={22}",
                pvalor.ToString(System.Globalization.CultureInfo.InvariantCulture),
                S(ptipo), S(pcuentaComision), S(pcuentaBcoCaja),
                pcomision.ToString(System.Globalization.CultureInfo.InvariantCulture),
                S(pcuentaDirecta), S(pcuentaDirecta2), S(pcuentaDirecta3), S(pcuentaDirecta4), S(pcuentaDirecta5),
                S(pcajabco),
                pvalorD1.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD2.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD3.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD4.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pvalorD5.ToString(System.Globalization.CultureInfo.InvariantCulture),
                pregistro, pmovC, pmovSG, pinvertido, pdirecta,
                pcodmovimiento, pcodempresa, S(pbeneficiario));
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Uses only its parameters and ignores the instance fields, so it works on an instance
        /// made with the empty constructor.
        /// </summary>
        public void Eliminar(int codmov, int codemp)
        {
            new DBDatos().ActualizarTabla(
                "DELETE FROM MovimientoBancoAux WHERE codmovimiento=" + codmov + " AND codempresa=" + codemp);
        }

        /// <summary>
        /// Obtiene el siguiente consecutivo de movimiento disponible para la empresa
        /// </summary>
        public int ObtenerSiguienteNumero(int codempresa)
        {
            DBDatos db = new DBDatos();
            // MAX is NULL when the company has no rows, and NULL+1 stays NULL, so ISNULL gives 1.
            // If the highest existing number is 41, the result is 42.
            var dr = db.RegistroTabla(
                "SELECT ISNULL(MAX(codmovimiento)+1,1) AS next " +
                "FROM MovimientoBancoAux WHERE codempresa=" + codempresa);
            // A missing row is treated the same way as an empty table, by starting at 1.
            return dr == null ? 1 : Convert.ToInt32(dr["next"]);
        }

        /// <summary>
        /// Doubles single quotes so the text stays inside its SQL literal: Caja 'A' becomes Caja
        /// ''A''. A null becomes empty text.
        /// </summary>
        private static string S(string v) => (v ?? "").Replace("'", "''");
        #endregion
    }

    // ============================================================
    //  MovimientoBancoHistorial
    // ============================================================
    public class MovimientoBancoHistorial
    {
        #region Campos
        /// <summary>
        /// The key used by the loading constructor, Modificar and Eliminar is codempresa,
        /// codcuenta, fecha and comprobante together.
        /// </summary>
        private DateTime pfecha;
        private string pcomprobante;
        private string pserie;
        private string pconcepto;
        private string preferencia;
        private string ptipo;
        private string pconciliado;
        private string pserienum;
        private string pcontacto;
        private double pdebe;
        private double phaber;
        /// <summary>
        /// saldo is stored exactly as set. No method here derives it from debe and haber.
        /// </summary>
        private double psaldo;
        private int    pcodempresa;
        private string pcodcuenta;
        #endregion

        #region Propiedades
        public DateTime fecha { get => pfecha; set => pfecha = value; }
        public string comprobante { get => pcomprobante; set => pcomprobante = value; }
        public string serie { get => pserie; set => pserie = value; }
        public string concepto { get => pconcepto; set => pconcepto = value; }
        public string referencia { get => preferencia; set => preferencia = value; }
        public string tipo { get => ptipo; set => ptipo = value; }
        public string conciliado { get => pconciliado; set => pconciliado = value; }
        public string serienum { get => pserienum; set => pserienum = value; }
        public string contacto { get => pcontacto; set => pcontacto = value; }
        public double debe { get => pdebe; set => pdebe = value; }
        public double haber { get => phaber; set => phaber = value; }
        public double saldo { get => psaldo; set => psaldo = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public string codcuenta { get => pcodcuenta; set => pcodcuenta = value; }
        #endregion

        #region Helpers
        // Método privado para escapar valores string
        private string S(string v) => (v ?? "").Replace("'", "''");

        // Método privado para formatear decimal con punto
        private string D(double v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);

        // Fecha a formato yyyyMMdd
        private string F(DateTime f) => f.ToString("yyyyMMdd");

        /// <summary>
        /// Turns each DBNull into a neutral value (MinValue, empty text or 0) and trims surrounding
        /// spaces from text. Only the key constructor calls it.
        /// </summary>
        private void FromRow(DataRow r)
        {
            pfecha        = r["fecha"]        == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["fecha"]);
            pcomprobante  = r["comprobante"]  == DBNull.Value ? "" : r["comprobante"].ToString().Trim();
            pserie        = r["serie"]        == DBNull.Value ? "" : r["serie"].ToString().Trim();
            pconcepto     = r["concepto"]     == DBNull.Value ? "" : r["concepto"].ToString().Trim();
            preferencia   = r["referencia"]   == DBNull.Value ? "" : r["referencia"].ToString().Trim();
            ptipo         = r["tipo"]         == DBNull.Value ? "" : r["tipo"].ToString().Trim();
            pconciliado   = r["conciliado"]   == DBNull.Value ? "" : r["conciliado"].ToString().Trim();
            pserienum     = r["serienum"]     == DBNull.Value ? "" : r["serienum"].ToString().Trim();
            pcontacto     = r["contacto"]     == DBNull.Value ? "" : r["contacto"].ToString().Trim();
            pdebe         = r["debe"]         == DBNull.Value ? 0  : Convert.ToDouble(r["debe"]);
            phaber        = r["haber"]        == DBNull.Value ? 0  : Convert.ToDouble(r["haber"]);
            psaldo        = r["saldo"]        == DBNull.Value ? 0  : Convert.ToDouble(r["saldo"]);
            pcodempresa   = r["codempresa"]   == DBNull.Value ? 0  : Convert.ToInt32(r["codempresa"]);
            pcodcuenta    = r["codcuenta"]    == DBNull.Value ? "" : r["codcuenta"].ToString().Trim();
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Starts every field empty or zero. Until the four key fields are set, Modificar throws.
        /// </summary>
        public MovimientoBancoHistorial()
        {
            pfecha = DateTime.MinValue;
            pcomprobante = ""; pserie=""; pconcepto=""; preferencia=""; ptipo="";
            pconciliado=""; pserienum=""; pcontacto="";
            pdebe=0; phaber=0; psaldo=0; pcodempresa=0; pcodcuenta="";
        }

        // Carga por llave completa
        public MovimientoBancoHistorial(int codEmpresa, string codCuenta, DateTime fecha, string comprobante)
        {
            DBDatos db = new DBDatos();
            // F keeps only the day, so a fecha holding 14:30 still queries by its yyyyMMdd text
            // alone. Text parts go through S.
            string sql =
                "SELECT * FROM MovimientoBancoHistorial " +
                $"WHERE codempresa={codEmpresa} AND codcuenta='{S(codCuenta)}' " +
                $"AND fecha='{F(fecha)}' AND comprobante='{S(comprobante)}'";

            DataRow dr = db.RegistroTabla(sql);
            if (dr != null)
            {
                // When the row is found, every field is overwritten from it, including the trimmed
                // key values.
                FromRow(dr);
            }
            else
            {
                // When no row matches, the requested key is kept so the caller can fill in the
                // rest and call Agregar. The remaining strings stay null, and S writes them as
                // empty text.
                pcodempresa = codEmpresa;
                pcodcuenta  = codCuenta;
                pfecha      = fecha;
                pcomprobante= comprobante;
            }
        }
        #endregion

        #region CRUD
        public int CantReg(int codEmpresa, string codCuenta = null)
        {
            DBDatos db = new DBDatos();
            // COUNT always returns one row, even when nothing matches, which is why the result is
            // read without a null check. A null or empty codCuenta counts every account of the
            // company.
            string sql = "SELECT ISNULL(COUNT(*),0) AS c FROM MovimientoBancoHistorial WHERE codempresa=" + codEmpresa;
            if (!string.IsNullOrEmpty(codCuenta)) sql += " AND codcuenta='" + S(codCuenta) + "'";
            var dr = db.RegistroTabla(sql);
            return Convert.ToInt32(dr["c"]);
        }

        /// <summary>
        /// SELECT Historial para la grilla (Fecha, Comprobante, Concepto, Debe, Haber, Saldo...)
        /// </summary>
        public DataTable ObtenerTodos(int codEmpresa, string codCuenta = null)
        {
            DBDatos db = new DBDatos();
            // Text columns are trimmed in SQL and aliased with capitalized names for the grid.
            // codempresa and codcuenta are not returned, and rows come in ascending order by
            // fecha, then comprobante.
            string sql =
                "SELECT " +
                "Fecha," +
                "LTRIM(RTRIM(Comprobante)) as Comprobante," +
                "LTRIM(RTRIM(Serie)) as Serie, " +
                "LTRIM(RTRIM(Concepto)) as Concepto," +
                "LTRIM(RTRIM(Referencia)) as Referencia," +
                "LTRIM(RTRIM(Tipo)) as Tipo, " +
                "LTRIM(RTRIM(Conciliado)) as Conciliado," +
                "LTRIM(RTRIM(Serienum)) as Serienum, " +
                "LTRIM(RTRIM(Contacto)) as Contacto," +
                "Debe,Haber,Saldo " +
                "FROM MovimientoBancoHistorial " +
                "WHERE codempresa=" + codEmpresa;
            // The account filter is added only when codCuenta has text. Otherwise the grid shows
            // every account of the company.
            if (!string.IsNullOrEmpty(codCuenta)) sql += " AND codcuenta='" + S(codCuenta) + "'";
            sql += " ORDER BY fecha, comprobante";
            return db.DatosTabla(sql);
        }

        /// <summary>
        /// SELECT por rango de fechas, ordenado por fecha,comprobante.
        /// </summary>
        public DataTable ObtenerPorRangoFechas(int codEmpresa, string codCuenta, DateTime desde, DateTime hasta)
        {
            DBDatos db = new DBDatos();
            // BETWEEN includes both ends, and both bounds are reduced to day text by F. Here
            // codCuenta is always filtered, so a null value is written as '' rather than dropped.
            string sql =
                "SELECT fecha,comprobante,serie,concepto,referencia,tipo,conciliado,serienum,contacto,debe,haber,saldo,codempresa,codcuenta FROM MovimientoBancoHistorial " +
                $"WHERE codempresa={codEmpresa} AND codcuenta='{S(codCuenta)}' " +
                $"AND fecha BETWEEN '{F(desde)}' AND '{F(hasta)}' ORDER BY fecha, comprobante";
            return db.DatosTabla(sql);
        }

        public void Agregar()
        {
            DBDatos db = new DBDatos();
            // Writes all 14 columns, the key included. Amounts go through D, the date through F
            // and text through S, in the same order as the column list.
            string sql =
                "INSERT INTO MovimientoBancoHistorial(fecha,comprobante,serie,concepto,referencia,tipo,conciliado,serienum,contacto,debe,haber,saldo,codempresa,codcuenta) " +
                $"VALUES ('{F(pfecha)}','{S(pcomprobante)}','{S(pserie)}','{S(pconcepto)}','{S(preferencia)}','{S(ptipo)}','{S(pconciliado)}','{S(pserienum)}','{S(pcontacto)}',{D(pdebe)},{D(phaber)},{D(psaldo)}," +
                $"{pcodempresa},'{S(pcodcuenta)}')";
            db.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            // Refuses to run while any key field is empty, zero or MinValue. For example, an
            // instance made with the empty constructor and only a concepto set throws here instead
            // of updating nothing.
            if (pcodempresa == 0 || string.IsNullOrEmpty(pcodcuenta) || pfecha == DateTime.MinValue || string.IsNullOrEmpty(pcomprobante))
                throw new Exception("Claves insuficientes para modificar MovimientoBancoHistorial.");

            DBDatos db = new DBDatos();
            // Only non-key columns are updated, and the key sits in the WHERE clause. Changing a
            // row's fecha or comprobante therefore takes Eliminar followed by Agregar.
            string sql =
                "UPDATE MovimientoBancoHistorial SET " +
                $"serie='{S(pserie)}', concepto='{S(pconcepto)}', referencia='{S(preferencia)}', tipo='{S(ptipo)}', conciliado='{S(pconciliado)}', serienum='{S(pserienum)}', contacto='{S(pcontacto)}', " +
                $"debe={D(pdebe)}, haber={D(phaber)}, saldo={D(psaldo)} " +
                $"WHERE codempresa={pcodempresa} AND codcuenta='{S(pcodcuenta)}' " +
                $"AND fecha='{F(pfecha)}' AND comprobante='{S(pcomprobante)}'";

            db.ActualizarTabla(sql);
        }

        public void Eliminar(int codEmpresa, string codCuenta, DateTime fecha, string comprobante)
        {
            DBDatos db = new DBDatos();
            // Identifies the row by its parameters alone and formats the date the same way as F,
            // so it matches rows written by Agregar.
            string sql =
                "DELETE FROM MovimientoBancoHistorial " +
                $"WHERE codempresa={codEmpresa} AND codcuenta='{S(codCuenta)}' " +
                $"AND fecha='{fecha.ToString("yyyyMMdd")}' AND comprobante='{S(comprobante)}'";
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Elimina todo el historial de una cuenta
        /// </summary>
        public void EliminarPorCuenta(int codEmpresa, string codCuenta)
        {
            DBDatos db = new DBDatos();
            // Removes every history row of the account for that company. A null codCuenta becomes
            // '' through S.
            string sql =
                "DELETE FROM MovimientoBancoHistorial " +
                $"WHERE codempresa={codEmpresa} AND codcuenta='{S(codCuenta)}'";
            db.ActualizarTabla(sql);
        }
        #endregion
    }
}
