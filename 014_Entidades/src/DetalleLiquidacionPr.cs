/*
 * Maps one line of a liquidacion in the DetalleLiquidacionPr table to an object whose public
 * properties each wrap a private field. A line is keyed by registro, codliquidacion and
 * codempresa. The keyed constructor fills the object from one query. Agregar and Modificar write
 * the fields back as SQL text. CantReg, ObtenerTodos and Eliminar take the liquidacion and company
 * as parameters, ignore the fields and act on every line. Each method opens its own DBDatos, so no
 * connection or transaction is shared between calls, and text and decimal values are reshaped
 * before they are spliced into statements.
 */
using DBAccess;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class DetalleLiquidacionPr
    {
        /// <summary>
        /// With pregistro and pcodempresa this forms the key that the keyed constructor and
        /// Modificar put in their WHERE clauses.
        /// </summary>
        private int pcodliquidacion;
        private int pregistro;
        private int pcodempresa;
        private string pcodarticulo;
        private string pcodalmacen;
        private double pcantidad;
        private string pcodmedida;
        private string ptalla;
        private double pprecio;
        private double ptotal;
        private double plb_entero;
        private double plb_cola;
        private string pclase;
        private double pkilos;
        /// <summary>
        /// Agregar writes this value with seconds precision. On insert, fechainc2 is filled from
        /// the database rather than from pfechainc2.
        /// </summary>
        private DateTime pfecemis2;
        private DateTime pfechainc2;
        private string pestado;
        private string pusuario;

        public int codliquidacion
        {
            get { return pcodliquidacion; }
            set { pcodliquidacion = value; }
        }
        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        public double cantidad
        {
            get { return pcantidad; }
            set { pcantidad = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }
        public string talla
        {
            get { return ptalla; }
            set { ptalla = value; }
        }
        public double precio
        {
            get { return pprecio; }
            set { pprecio = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        public double lb_entero
        {
            get { return plb_entero; }
            set { plb_entero = value; }
        }
        public double lb_cola
        {
            get { return plb_cola; }
            set { plb_cola = value; }
        }
        public string clase
        {
            get { return pclase; }
            set { pclase = value; }
        }
        public double kilos
        {
            get { return pkilos; }
            set { pkilos = value; }
        }
        public DateTime fecemis2
        {
            get { return pfecemis2; }
            set { pfecemis2 = value; }
        }
        public DateTime fechainc2
        {
            get { return pfechainc2; }
            set { pfechainc2 = value; }
        }
        public string estado
        {
            get { return pestado; }
            set { pestado = value; }
        }
        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }
        /// <summary>
        /// Every string starts empty and both dates start at 2000-01-01, so Agregar can run on a
        /// new object without any null reaching the SQL text. The dates are set through their
        /// properties, which store into the same fields.
        /// </summary>
        public DetalleLiquidacionPr()
        {
            pcodliquidacion = 0;
            pregistro = 0;
            pcodempresa = 0;
            pcodarticulo = "";
            pcodalmacen = "";
            pcantidad = 0;
            pcodmedida = "";
            ptalla = "";
            pprecio = 0;
            ptotal = 0;
            plb_entero = 0;
            pkilos = 0;
            plb_cola = 0;
            pclase = "";
            fecemis2 = new DateTime(2000, 1, 1);
            fechainc2 = new DateTime(2000, 1, 1);
            pusuario = "";
            pestado = "";
        }

        /// <summary>
        /// Loads one line by its full key. When RegistroTabla gives no row, the object keeps the
        /// CLR defaults (zeros, null strings, DateTime.MinValue), not the values the parameterless
        /// constructor sets. In that case the key fields stay 0 instead of taking the requested
        /// values.
        /// </summary>
        public DetalleLiquidacionPr(int registro, int codliquidacion, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataRow dr;
            string sql;
            // The query also selects fecemis2, fechainc2 and cantidad's siblings, and the two
            // dates are copied into fields below.
            sql = "SELECT codliquidacion, registro, codempresa, codarticulo, cantidad, codmedida, codalmacen,  talla, precio, total, lb_entero, lb_cola, kilos, clase, fecemis2, fechainc2, estado, usuario" + string.Format(" FROM DetalleLiquidacionPr WHERE registro={0} AND codliquidacion={1} AND codempresa={2}",registro,codliquidacion,  codempresa);

                dr = d.RegistroTabla(sql);
            if (dr != null)
            {
                // The key fields come from the arguments, which the WHERE clause makes equal to
                // the row's. A NULL in a numeric or date column makes the Convert call throw,
                // because DBNull cannot be converted; NULL text columns become empty strings
                // through ToString.
                pcodliquidacion = codliquidacion; ;
                pregistro = registro;
                pcodempresa = codempresa;
                pcodarticulo = dr["codarticulo"].ToString();
                pcodalmacen = dr["codalmacen"].ToString();
                pcantidad = Convert.ToDouble(dr["cantidad"]);
                pcodmedida = dr["codmedida"].ToString();
                ptalla = dr["talla"].ToString();
                pprecio = Convert.ToDouble(dr["precio"]);
                ptotal = Convert.ToDouble(dr["total"]);
                plb_entero =Convert.ToDouble( dr["lb_entero"]);
                plb_cola = Convert.ToDouble(dr["lb_cola"]);
                pkilos = Convert.ToDouble(dr["kilos"]);
                pclase = dr["clase"].ToString();
                pusuario = dr["usuario"].ToString();
                pestado = dr["estado"].ToString();
                pfecemis2 = Convert.ToDateTime(dr["fecemis2"]);
                pfechainc2 = Convert.ToDateTime(dr["fechainc2"]);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// a'b becomes a''b. Null gives an empty string, so a null field is stored as ''.
        /// </summary>
        private static string Comillas(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
        
        public int CantReg(int codliquidacion, int codempresa)
        {
            string sql;
            DBAccess.DBDatos d = new DBDatos();
            DataRow dr;
            sql = string.Format("SELECT ISNULL(COUNT(*), 0) AS cantreg FROM DetalleLiquidacionPr WHERE codliquidacion={0} AND codempresa={1}", codliquidacion, codempresa);
            dr = d.RegistroTabla(sql);

            return Convert.ToInt32(dr["cantreg"]);
        }
        /// <summary>
        /// Returns the lines of one liquidacion ordered by registro, without the dates, estado and
        /// usuario.
        /// </summary>
        public DataTable ObtenerTodos(int codliquidacion, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataTable dt;
            string sql;
            sql = string.Format("SELECT registro, codarticulo, codalmacen, cantidad, codmedida, talla, precio, total, lb_entero, lb_cola, kilos, clase FROM DetalleLiquidacionPr WHERE codliquidacion={0} AND codempresa={1} ORDER BY registro", codliquidacion, codempresa);
           
            dt = d.DatosTabla(sql);
            return dt;
        }
        /// <summary>
        /// Inserts the current fields as one new line. Each double goes through ToString and a
        /// comma-to-point replace, so under a culture that writes 12,5 the SQL still gets 12.5.
        /// fecemis2 is quoted as yyyy-MM-dd HH:mm:ss. fechainc2 comes from a subquery on the
        /// LiquidacionMP header of the same company and liquidacion. isnull turns an empty subquery
        /// or a null fechainc into getdate().
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;
            sql = string.Format(@"
            INSERT INTO DetalleLiquidacionPr (codliquidacion, registro, codempresa, codarticulo, codalmacen, cantidad, codmedida, talla, precio, total, lb_entero, lb_cola, kilos, clase, fecemis2, fechainc2, estado, usuario)
            VALUES ({0}, {1}, {2}, '{3}','{4}', {5}, '{6}', '{7}', 
                {8}, {9}, 
                {10}, {11}, {12}, '{13}',
                '{15:yyyy-MM-dd HH:mm:ss}',
                isnull((select fechainc from LiquidacionMP where codempresa= {16} and codliquidacion = {17}),getdate()),'{18}','{19}')"
                , pcodliquidacion, pregistro, pcodempresa, Comillas(pcodarticulo), Comillas(pcodalmacen), pcantidad.ToString().Replace(",", "."), Comillas(pcodmedida), Comillas(ptalla),
                pprecio.ToString().Replace(",", "."), ptotal.ToString().Replace(",", "."),
                plb_entero.ToString().Replace(",", "."), plb_cola.ToString().Replace(",", "."), pkilos.ToString().Replace(",", "."), Comillas(pclase),Comillas(pcodalmacen),
                 fecemis2,pcodempresa, pcodliquidacion, Comillas(estado), Comillas(usuario));
            d.ActualizarTabla(sql);
        }

        /// <summary>
        /// Rewrites article, warehouse, measure, size, amounts and clase on the line matched by the
        /// key fields. kilos, both dates, estado and usuario stay as stored, and nothing changes
        /// when the key matches no row.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;
            sql = string.Format(" UPDATE DetalleLiquidacionPr " +
            " SET codarticulo='{0}', cantidad={1}, " +
            " codmedida='{2}', " +
            " codalmacen='{3}', " +
            " talla='{4}', " +
            "     precio={5}, total={6}, " +
            "     lb_entero={7}, lb_cola={8}, clase='{9}'" +
            " WHERE registro={10} AND codliquidacion={11} AND codempresa={12}"
            , Comillas(pcodarticulo), pcantidad.ToString().Replace(",", "."), Comillas(pcodmedida),
            Comillas(pcodalmacen),
            Comillas(ptalla),
            pprecio.ToString().Replace(",", "."), ptotal.ToString().Replace(",", "."),
            plb_entero.ToString().Replace(",", "."), plb_cola.ToString().Replace(",", "."), Comillas(pclase), pregistro, pcodliquidacion, pcodempresa);
            d.ActualizarTabla(sql);
        }

        /// <summary>
        /// Removes every line of the given liquidacion and company, not just the line this object
        /// holds.
        /// </summary>
        public void Eliminar(int codliquidacion, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;
            sql = string.Format("DELETE FROM DetalleLiquidacionPr" +
            " WHERE codliquidacion={0} AND codempresa={1}", codliquidacion, codempresa);
            d.ActualizarTabla(sql);
        }

    }
}
