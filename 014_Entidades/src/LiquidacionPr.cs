/*
 * Maps one row of the LiquidacionPr table, keyed by settlement number and company, to the same
 * properties and members as LiquidacionMP, apart from ObtenerNumero. The key constructor loads a
 * row into the fields, and Agregar and Modificar write those fields back with SQL built from them,
 * so the key must be set before either runs. Agregar does not pick a number itself; callers read
 * one from ObtenerUltimoNumero or IniciaLiquidacion first. The query methods return DataTables and
 * leave the fields as they are.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;
using System.Windows.Forms;


namespace Entidades
{
    public class LiquidacionPr
    {
        #region Atributos y Propiedades
        /// <summary>
        /// Every property is a bare wrapper over its p-prefixed field, with no validation or
        /// rounding before the values are put into SQL.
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
        public LiquidacionPr() { }

        public LiquidacionPr(int codliquidacion, int codempresa)
        {
            DBDatos dp = new DBDatos();
            // aguaje is selected here too, so a later Modificar on this object keeps it unless
            // the caller changes it.
            DataRow drw = dp.RegistroTabla("SELECT codliquidacion, codproveedor, codempresa, fecemis, descripcion, lote_real, aguaje, tipo, status," +
                $"descabezar, remitidas, recibidas, basura, diferencia, neto, cola, rendimiento, listaprecio FROM LiquidacionPr WHERE codliquidacion={codliquidacion} AND codempresa={codempresa}");

            // With no matching row the object keeps 0, null strings and DateTime.MinValue. Text
            // columns that are NULL load as empty strings, but a NULL date or numeric column makes
            // Convert throw InvalidCastException.
            if (drw != null)
            {
                // The key is taken from the arguments, which equal the row's key because of the
                // WHERE clause.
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
            // Lists the company's settlements of one tipo, highest number first; quotes in tipo
            // are doubled, and a null tipo becomes an empty literal that matches only rows with
            // tipo ''. Liquidacion and Proveedor are the aliased column names.
            return dp.DatosTabla("SELECT codliquidacion as Liquidacion, codproveedor as Proveedor, codempresa, fecemis, descripcion, lote_real, aguaje, tipo, status,descabezar, remitidas, recibidas, basura, diferencia, neto, cola, rendimiento, listaprecio" +
                $" FROM LiquidacionPr WHERE codempresa={codempresa} and tipo='{tipo?.Replace("'", "''")}' ORDER BY codliquidacion DESC");
        }

        public DataTable Top1(int codliquidacion, int codempresa)
        {
            // Neither codempresa nor aguaje is returned, and an unknown key gives an empty table.
            DBDatos dp = new DBDatos();
            // The filter uses codliquidacion and codempresa.
            return dp.DatosTabla("SELECT codliquidacion, codproveedor as Proveedor, fecemis, descripcion, lote_real, tipo, status,descabezar, remitidas, recibidas, basura, diferencia, neto, cola, rendimiento, listaprecio" +
                $" FROM LiquidacionPr WHERE codempresa={codempresa} and codliquidacion={codliquidacion} ORDER BY codliquidacion DESC");
        }

        public DataTable IniciaLiquidacion(int codempresa)
        {
            // An empty table, not a row with 0, comes back when the company has no settlements.
            DBDatos dp = new DBDatos();
            // Reads the last number of the company in LiquidacionPr.
            return dp.DatosTabla("select top 1 codLiquidacion from LiquidacionPr where codempresa=" + codempresa.ToString() + " order by codLiquidacion desc");
        }

        public void Agregar()
        {
            DBDatos dp = new DBDatos();
            // Inserts the whole object in one statement: string fields have quotes doubled and
            // null becomes '', fecemis uses yyyy-MM-dd HH:mm:ss, and each double is printed in the
            // current culture with commas replaced by dots, so 3,75 becomes 3.75 and SQL sees one
            // decimal number.
            string strSQL = $@"
            INSERT INTO LiquidacionPr (codliquidacion, codproveedor, codempresa, fecemis, descripcion, lote_real, aguaje, tipo, status,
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
            // Overwrites every non-key column using the formatting of Agregar; when codliquidacion
            // and codempresa match no row the statement updates nothing.
            string strSQL = $@"
            UPDATE LiquidacionPr SET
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
            // Deletes by the key passed in, ignoring the object's own fields.
            string strSQL = $"DELETE FROM LiquidacionPr WHERE codliquidacion={codliquidacion} AND codempresa={codempresa}";
            dp.ActualizarTabla(strSQL);
        }

        public DataTable ObtenerUltimoNumero(int codempresa)
        {
            DBDatos dp = new DBDatos();
            // Returns 0 when the company has no settlements, because MAX gives null and ISNULL
            // replaces it.
            return dp.DatosTabla($"select isnull((max(codliquidacion)),0) from liquidacionPr where codempresa={codempresa} ");
        }
        #endregion
    }
}
