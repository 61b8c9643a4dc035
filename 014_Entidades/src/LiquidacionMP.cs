/*
 * Maps one row of the LiquidacionMP table, keyed by settlement number and company, to properties,
 * and reads or writes that row through DBDatos with SQL text built inside each method. The key
 * constructor fills the fields from one row. Agregar inserts every field and Modificar rewrites
 * every non-key field of the row matching codliquidacion and codempresa, so both need those two
 * set first. Agregar stores whatever codliquidacion holds, so callers take a number from
 * ObtenerUltimoNumero, IniciaLiquidacion or ObtenerNumero before saving. The list and number
 * queries return DataTables and never touch the fields.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;
using System.Windows.Forms;


namespace Entidades
{
    public class LiquidacionMP
    {
        #region Atributos y Propiedades
        /// <summary>
        /// Each property reads and writes the p-prefixed field beside it with no checks, so any
        /// value, including a null string, reaches the SQL built by Agregar and Modificar.
        /// </summary>
        int pcodliquidacion; public int codliquidacion { set { pcodliquidacion = value; } get { return pcodliquidacion; } }
        string pcodproveedor; public string codproveedor { set { pcodproveedor = value; } get { return pcodproveedor; } }
        int pcodempresa; public int codempresa { set { pcodempresa = value; } get { return pcodempresa; } }
        DateTime pfecemis; public DateTime fecemis { set { pfecemis = value; } get { return pfecemis; } }
        string pdescripcion; public string descripcion { set { pdescripcion = value; } get { return pdescripcion; } }
        string plote_real; public string lote_real { set { plote_real = value; } get { return plote_real; } }
        string paguaje; public string aguaje { set { paguaje = value; } get { return paguaje; } }
        string ptipo; public string tipo { set { ptipo = value; } get { return ptipo; } }
        string pstatus; public string status { set { pstatus = value; } get { return pstatus; } }
        double pdescabezar; public double descabezar { set { pdescabezar = value; } get { return pdescabezar; } }
        double premitidas; public double remitidas { set { premitidas = value; } get { return premitidas; } }
        double precibidas; public double recibidas { set { precibidas = value; } get { return precibidas; } }
        double pbasura; public double basura { set { pbasura = value; } get { return pbasura; } }
        double pdiferencia; public double diferencia { set { pdiferencia = value; } get { return pdiferencia; } }
        double pneto; public double neto { set { pneto = value; } get { return pneto; } }
        double pcola; public double cola { set { pcola = value; } get { return pcola; } }
        double prendimiento; public double rendimiento { set { prendimiento = value; } get { return prendimiento; } }
        string plistaprecio; public string listaprecio { set { plistaprecio = value; } get { return plistaprecio; } }
        #endregion

        #region Constructores
        public LiquidacionMP() { }

        public LiquidacionMP(int codliquidacion, int codempresa)
        {
            DBDatos dp = new DBDatos();
            // This SELECT reads every stored column, so an object loaded here can be saved with
            // Modificar without losing values.
            DataRow drw = dp.RegistroTabla("SELECT codliquidacion, codproveedor, codempresa, fecemis, descripcion, lote_real, aguaje, tipo, status," +
                $"descabezar, remitidas, recibidas, basura, diferencia, neto, cola, rendimiento, listaprecio FROM LiquidacionMP WHERE codliquidacion={codliquidacion} AND codempresa={codempresa}");

            // When RegistroTabla gives no row, every field keeps its default: 0 for numbers, null
            // for strings and DateTime.MinValue for fecemis. A NULL in a text column becomes an
            // empty string through ToString, while a NULL in the date or a numeric column makes
            // Convert throw InvalidCastException.
            if (drw != null)
            {
                // The key fields come from the arguments rather than from the row, since the WHERE
                // clause already forces them to be equal.
                pcodliquidacion = codliquidacion;
                pcodempresa = codempresa;
                pcodproveedor = drw["codproveedor"].ToString();
                pfecemis = Convert.ToDateTime(drw["fecemis"]);
                pdescripcion = drw["descripcion"].ToString();
                plote_real = drw["lote_real"].ToString();
                paguaje = drw["aguaje"].ToString();
                ptipo = drw["tipo"].ToString();
                pstatus = drw["status"].ToString();
                pdescabezar = Convert.ToDouble(drw["descabezar"]);
                premitidas = Convert.ToDouble(drw["remitidas"]);
                precibidas = Convert.ToDouble(drw["recibidas"]);
                pbasura = Convert.ToDouble(drw["basura"]);
                pdiferencia = Convert.ToDouble(drw["diferencia"]);
                pneto = Convert.ToDouble(drw["neto"]);
                pcola = Convert.ToDouble(drw["cola"]);
                prendimiento = Convert.ToDouble(drw["rendimiento"]);
                plistaprecio = drw["listaprecio"].ToString();
            }
        }
        #endregion

        #region Metodos Publicos
        public DataTable ObtenerTodos(string tipo, int codempresa)
        {
            DBDatos dp = new DBDatos();
            // Filters by company and tipo, with any quote in tipo doubled so it stays one SQL
            // literal; a null tipo renders as an empty literal and matches only rows whose tipo is
            // ''. The Liquidacion and Proveedor aliases are the column names the caller sees,
            // newest number first.
            return dp.DatosTabla("SELECT codliquidacion as Liquidacion, codproveedor as Proveedor, codempresa, fecemis, descripcion, lote_real, aguaje, tipo, status,descabezar, remitidas, recibidas, basura, diferencia, neto, cola, rendimiento, listaprecio" +
                $" FROM LiquidacionMP WHERE codempresa={codempresa} and tipo='{tipo?.Replace("'", "''")}' ORDER BY codliquidacion DESC");
        }

        /// <summary>
        /// Returns the rows with this key, leaving out codempresa and aguaje; the table is empty
        /// when the key does not exist.
        /// </summary>
        public DataTable Top1(int codliquidacion, int codempresa)
        {
            DBDatos dp = new DBDatos();
            // This filter is on codliquidacion, so the argument is compared against the settlement
            // number.
            return dp.DatosTabla("SELECT codliquidacion, codproveedor as Proveedor, fecemis, descripcion, lote_real, tipo, status,descabezar, remitidas, recibidas, basura, diferencia, neto, cola, rendimiento, listaprecio" +
                $" FROM LiquidacionMP WHERE codempresa={codempresa} and codliquidacion={codliquidacion} ORDER BY codliquidacion DESC");
        }

        /// <summary>
        /// Gives an empty table when the company has no settlements, whereas ObtenerUltimoNumero
        /// gives a single 0 in that case.
        /// </summary>
        public DataTable IniciaLiquidacion(int codempresa)
        {
            DBDatos dp = new DBDatos();
            // Reads the last number of the company in LiquidacionMP.
            return dp.DatosTabla("select top 1 codLiquidacion from LiquidacionMP where codempresa=" + codempresa.ToString() + " order by codLiquidacion desc");
        }

        public void Agregar()
        {
            DBDatos dp = new DBDatos();
            // The key and every other field go into one INSERT. Strings have quotes doubled and a
            // null string is written as '' rather than NULL; fecemis is written as yyyy-MM-dd
            // HH:mm:ss. Each double is printed by ToString in the current culture and any comma
            // turned into a dot so SQL reads a decimal point, e.g. 12,5 under a comma culture
            // becomes 12.5.
            string strSQL = $@"
            INSERT INTO LiquidacionMP (codliquidacion, codproveedor, codempresa, fecemis, descripcion, lote_real, aguaje, tipo, status,
            descabezar, remitidas, recibidas, basura, diferencia, neto, cola, rendimiento, listaprecio)
            VALUES ({pcodliquidacion}, '{pcodproveedor?.Replace("'", "''")}', {pcodempresa}, '{pfecemis:yyyy-MM-dd HH:mm:ss}', '{pdescripcion?.Replace("'", "''")}', '{plote_real?.Replace("'", "''")}','{paguaje?.Replace("'", "''")}', '{ptipo?.Replace("'", "''")}', '{pstatus?.Replace("'", "''")}',
            {pdescabezar.ToString().Replace(",", ".")}, {premitidas.ToString().Replace(",", ".")}, {precibidas.ToString().Replace(",", ".")},
            {pbasura.ToString().Replace(",", ".")}, {pdiferencia.ToString().Replace(",", ".")}, {pneto.ToString().Replace(",", ".")},
            {pcola.ToString().Replace(",", ".")}, {prendimiento.ToString().Replace(",", ".")}, '{plistaprecio?.Replace("'", "''")}')";
            dp.ActualizarTabla(strSQL);
        }

        public void Modificar()
        {
            DBDatos dp = new DBDatos();
            // Rewrites every non-key column with the same formatting as Agregar; if no row matches
            // codliquidacion and codempresa the UPDATE changes nothing, so the object must have
            // been loaded or had its key set beforehand.
            string strSQL = $@"
            UPDATE LiquidacionMP SET
            codproveedor = '{pcodproveedor?.Replace("'", "''")}',
            fecemis = '{pfecemis:yyyy-MM-dd HH:mm:ss}',
            descripcion = '{pdescripcion?.Replace("'", "''")}',
            lote_real = '{plote_real?.Replace("'", "''")}',
            aguaje = '{paguaje?.Replace("'", "''")}',
            tipo = '{ptipo?.Replace("'", "''")}',
            status = '{pstatus?.Replace("'", "''")}',
            descabezar = {pdescabezar.ToString().Replace(",", ".")},
            remitidas = {premitidas.ToString().Replace(",", ".")},
            recibidas = {precibidas.ToString().Replace(",", ".")},
            basura = {pbasura.ToString().Replace(",", ".")},
            diferencia = {pdiferencia.ToString().Replace(",", ".")},
            neto = {pneto.ToString().Replace(",", ".")},
            cola = {pcola.ToString().Replace(",", ".")},
            rendimiento = {prendimiento.ToString().Replace(",", ".")},
            listaprecio = '{plistaprecio?.Replace("'", "''")}'
            WHERE codliquidacion = {pcodliquidacion} AND codempresa = {pcodempresa}";
            dp.ActualizarTabla(strSQL);
        }

        public void Eliminar(int codliquidacion, int codempresa)
        {
            DBDatos dp = new DBDatos();
            // The key comes from the arguments, not from the object's fields, so any instance can
            // delete any settlement.
            string strSQL = $"DELETE FROM LiquidacionMP WHERE codliquidacion={codliquidacion} AND codempresa={codempresa}";
            dp.ActualizarTabla(strSQL);
        }

        public DataTable ObtenerUltimoNumero(int codempresa)
        {
            DBDatos dp = new DBDatos();
            // With no rows for the company, MAX is null and ISNULL returns 0, so an empty company
            // is told apart from one whose highest number is 1.
            return dp.DatosTabla($"select isnull((max(codliquidacion)),0) from LiquidacionMP where codempresa={codempresa} ");
        }

        public int ObtenerNumero(int codempresa)
        {
            DBDatos dp = new DBDatos();
            // Runs the stored procedure spcorreLiquidacionMP for the company and parses the first
            // column of the returned row as an int, e.g. text 15 gives 15. A null row, a NULL
            // value or text that is not an integer makes this throw.
            return int.Parse((dp.RegistroTabla("exec spcorreLiquidacionMP " + codempresa.ToString() + " "))[0].ToString());
        }
        #endregion
    }
}
