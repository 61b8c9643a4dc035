/*
 * Loads, lists and writes rows of the ArticuloFraccion table, where each row is keyed by article
 * code, measure code and company code and carries a factor, ten prices and a cost. The loading
 * constructor fills the private fields from one row, or zeroes them if no row exists. Agregar and
 * Modificar build their SQL from those same fields, so the properties must be set first. Each
 * query method opens its own DBDatos and builds its SQL text by concatenation: text values pass
 * through SqlTexto, and double values are written with a dot as the decimal separator.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ArticuloFraccion
    {
        /// <summary>
        /// These key fields identify the row in the WHERE clauses of Modificar and in the insert of
        /// Agregar.
        /// </summary>
        private string pcodarticulo;
        private string pcodmedida;
        private int pcodempresa;
        /// <summary>
        /// The factor, the ten prices and the cost are the numeric columns that are copied
        /// one-for-one between the table and these fields.
        /// </summary>
        private double pfactor;
        private double pprecio1;
        private double pprecio2;
        private double pprecio3;

        private double pprecio4;
        private double pprecio5;
        private double pprecio6;

        private double pprecio7;
        private double pprecio8;
        private double pprecio9;

        private double pprecio10;
        private double pcosto;
  

        public ArticuloFraccion()
        {

        }

        /// <summary>
        /// Looks up the row matching all three keys. The parsing relies on each column converting
        /// to text that double.Parse accepts under the current culture. A NULL column becomes an
        /// empty string, and double.Parse then throws a FormatException.
        /// </summary>
        public ArticuloFraccion(string codarticulo, string codmedida, int codempresa)
        {
            DBDatos b = new DBDatos();
            DataRow f = b.RegistroTabla("SELECT codarticulo,codmedida,factor,precio1,precio2,precio3,precio4,precio5,precio6,precio7,precio8,precio9,precio10,costo " +
                "FROM ArticuloFraccion where codarticulo='" + SqlTexto(codarticulo) + "' and codmedida='" + SqlTexto(codmedida) + "' and codempresa=" + codempresa);
            if (f != null)
            {
                pcodarticulo = f["codarticulo"].ToString();
                pcodmedida = f["codmedida"].ToString();
                pfactor = double.Parse(f["factor"].ToString());
                pprecio1 = double.Parse(f["precio1"].ToString());
                pprecio2 = double.Parse(f["precio2"].ToString());
                pprecio3 = double.Parse(f["precio3"].ToString());
                pprecio4 = double.Parse(f["precio4"].ToString());
                pprecio5 = double.Parse(f["precio5"].ToString());
                pprecio6 = double.Parse(f["precio6"].ToString());
                pprecio7 = double.Parse(f["precio7"].ToString());
                pprecio8 = double.Parse(f["precio8"].ToString());
                pprecio9 = double.Parse(f["precio9"].ToString());
                pprecio10 = double.Parse(f["precio10"].ToString());
                pcosto = double.Parse(f["costo"].ToString());
            }
            else
            {
                // When no row matches, every field is reset to empty or zero, so callers can test
                // codarticulo against "" to see if the load found anything. pcodempresa is not
                // assigned in either branch.
                pcodarticulo = "";
                pcodmedida = "";
                pfactor = 0;
                pprecio1 = 0;
                pprecio2 = 0;
                pprecio3 = 0;
                pprecio4 = 0;
                pprecio5 = 0;
                pprecio6 = 0;
                pprecio7 = 0;
                pprecio8 = 0;
                pprecio9 = 0;
                pprecio10 = 0;
                pcosto = 0;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal; for example,
        /// d'x becomes d''x. A null value becomes an empty string, so the query compares against
        /// ''.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }


        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public double factor
        {
            get { return pfactor; }
            set { pfactor = value; }
        }
        public double precio1
        {
            get { return pprecio1; }
            set { pprecio1 = value; }
        }
        public double precio2
        {
            get { return pprecio2; }
            set { pprecio2 = value; }
        }
        public double precio3
        {
            get { return pprecio3; }
            set { pprecio3 = value; }
        }
        public double precio4
        {
            get { return pprecio4; }
            set { pprecio4 = value; }
        }
        public double precio5
        {
            get { return pprecio5; }
            set { pprecio5 = value; }
        }
        public double precio6
        {
            get { return pprecio6; }
            set { pprecio6 = value; }
        }
        public double precio7
        {
            get { return pprecio7; }
            set { pprecio7 = value; }
        }
        public double precio8
        {
            get { return pprecio8; }
            set { pprecio8 = value; }
        }
        public double precio9
        {
            get { return pprecio9; }
            set { pprecio9 = value; }
        }
        public double precio10
        {
            get { return pprecio10; }
            set { pprecio10 = value; }
        }
        public double costo
        {
            get { return pcosto; }
            set { pcosto = value; }
        }





        /// <summary>
        /// Returns the same columns as the loading constructor, but as a table, which has zero rows
        /// when nothing matches.
        /// </summary>
        public DataTable Top1(string codarticulo, string codmedida, int codempresa)
        {
            DBDatos b = new DBDatos();
            DataTable t = b.DatosTabla("SELECT codarticulo,codmedida,factor,precio1,precio2,precio3,precio4,precio5,precio6,precio7,precio8,precio9,precio10,costo " +
                "FROM ArticuloFraccion where  codarticulo='" + SqlTexto(codarticulo) + "' and codmedida='" + SqlTexto(codmedida) + "' and codempresa=" + codempresa);
            return t;
        }

        public int CantReg(int codempresa)
        {
            DBDatos b = new DBDatos();
            // count(*) always yields a number, so the cantreg value read from the row can be
            // parsed as an int.
            DataRow dr = b.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloFraccion where codempresa=" + codempresa);
            return int.Parse(dr["cantreg"].ToString());
        }
        //obtengo todos los registros
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos b = new DBDatos();
            // The UNION ALL appends one extra row with a fixed code and all other columns empty or
            // zero, so the table always has one more row than the matches. For example, 3 stored
            // fractions give 4 rows.
            DataTable t = b.DatosTabla("SELECT codarticulo,codmedida,factor,precio1,precio2,precio3,precio4,precio5,precio6,precio7,precio8,precio9,precio10,costo FROM ArticuloFraccion where codempresa=" + codempresa + " " +
                "union all  SELECT codarticulo='#%%$^',codmedida='',factor=0,precio1=0,precio2=0,precio3=0,precio4=0,precio5=0,precio6=0,precio7=0,precio8=0,precio9=0,precio10=0,costo=0");
            return t;
        }

        public DataTable ObtenerTodos(string codarticulo, int codempresa)
        {
            DBDatos b = new DBDatos();
            DataTable t = b.DatosTabla("SELECT codarticulo,codmedida,factor,precio1,precio2,precio3,precio4,precio5,precio6,precio7,precio8,precio9,precio10,costo FROM ArticuloFraccion where  codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa);
            return t;
        }

        public DataTable ObtenerTodos2(string codarticulo, int codempresa)
        {
            DBDatos b = new DBDatos();
            // For each fraction, the Medida column is the measure description matched on measure,
            // company and article. It is NULL when no description row matches.
            DataTable t = b.DatosTabla("SELECT (select descripcion from medida where codmedida=ArticuloFraccion.codmedida and codempresa=ArticuloFraccion.codempresa and codarticulo=ArticuloFraccion.codarticulo) as Medida,Factor,Precio1,Precio2,Precio3,Precio4,Precio5,Precio6,Precio7,Precio8,Precio9,Precio10,Costo FROM ArticuloFraccion where  codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa);
            return t;
        }
        public DataTable ObtenerTodos_2decimales(string codarticulo, int codempresa)
        {
            DBDatos b = new DBDatos();
            // ROUND with a nonzero third argument truncates rather than rounds, so 12.349 becomes
            // 12.34, not 12.35. The cast then fixes the scale at two places. Factor and Costo are
            // returned unchanged.
            DataTable t = b.DatosTabla("SELECT (select descripcion from medida where codmedida=ArticuloFraccion.codmedida and codempresa=ArticuloFraccion.codempresa and codarticulo=ArticuloFraccion.codarticulo) as Medida,"
            + "Factor,CAST(ROUND(precio1, 2, 1) AS DECIMAL(20,2)) as Precio1,CAST(ROUND(precio2, 2, 1) AS DECIMAL(20,2)) as Precio2,CAST(ROUND(precio3, 2, 1) AS DECIMAL(20,2)) as Precio3,"
            + "CAST(ROUND(precio4, 2, 1) AS DECIMAL(20,2)) as Precio4,CAST(ROUND(precio5, 2, 1) AS DECIMAL(20,2)) as Precio5,"
            + "CAST(ROUND(precio6, 2, 1) AS DECIMAL(20,2)) as Precio6,CAST(ROUND(precio7, 2, 1) AS DECIMAL(20,2)) as Precio7,CAST(ROUND(precio8, 2, 1) AS DECIMAL(20,2)) as Precio8,"
            + "CAST(ROUND(precio9, 2, 1) AS DECIMAL(20,2)) as Precio9,CAST(ROUND(precio10, 2, 1) AS DECIMAL(20,2)) as Precio10,Costo "
            + "FROM ArticuloFraccion where  codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa);
            return t;
        }

        public DataTable ObtenerMedidas(string codarticulo, int codempresa)
        {
            DBDatos b = new DBDatos();
            // The result is built in four parts: the article's own measure from Articulo, its
            // fraction measures, two separator rows coded '- - -', and then every measure of the
            // company. Measures can therefore appear twice. For example, 1 base measure, 2
            // fractions and 5 company measures give 1+2+2+5 = 10 rows.
            DataTable t = b.DatosTabla("select codmedida,(select descripcion from medida where codempresa=" + codempresa + " and codmedida=Articulo.codmedida) as descripcion " +
                "from Articulo where codempresa=" + codempresa + " and codarticulo='" + SqlTexto(codarticulo) + "' union all " +
                "select codmedida,(select descripcion from medida where codempresa=" + codempresa + " " +
                "and codmedida=ArticuloFraccion.codmedida) as descripcion from ArticuloFraccion where codempresa=" + codempresa + " and codarticulo='" + SqlTexto(codarticulo) + "' union all " +
                "select 'codmedida'='- - -',descripcion='' union all select 'codmedida'='- - -',descripcion=''  union all select codmedida,descripcion from medida where codempresa=" + codempresa);
            return t;
        }

        //para combo
        public DataTable CboFraccion(string codarticulo, int codempresa)
        {
            DBDatos b = new DBDatos();
            // The article's base measure and its fraction measures are combined, and the ORDER BY
            // sorts the whole union by code. TOP 1 keeps each description subquery to a single
            // value even if several medida rows match.
            DataTable t = b.DatosTabla("select codmedida as Codigo,(select top 1 descripcion from medida where medida.codmedida=Articulo.codmedida AND medida.codempresa=Articulo.codempresa) as Nombre " +
                "from Articulo where codempresa=" + codempresa + " and codarticulo='" + SqlTexto(codarticulo) + "' union all  SELECT codmedida as Codigo,"
                + "(select top 1 descripcion from medida where medida.codmedida=ArticuloFraccion.codmedida AND medida.codempresa=ArticuloFraccion.codempresa) as Nombre FROM ArticuloFraccion where  "

                + "codempresa=" + codempresa + " and codarticulo='" + SqlTexto(codarticulo) + "' order by codmedida");
            return t;
        }
        //esxiste registro
        public bool ExisteReg(string codarticulo, string codmedida, int codempresa)
        {
            DBDatos b = new DBDatos();
            // True when at least one row matches all three keys.
            DataRow dr = b.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloFraccion where codarticulo='" + SqlTexto(codarticulo) + "' and  codmedida='" + SqlTexto(codmedida) + "' and codempresa=" + codempresa);
            int i = int.Parse(dr["cantreg"].ToString());
            if (i > 0)
                return true;
            else
                return false;
        }
        //existe algun registro
        public bool ExisteRegAlguno(string codarticulo, int codempresa)
        {
            DBDatos b = new DBDatos();
            // Same count as ExisteReg, but ignoring the measure, so this is true if the article
            // has any fraction in the company.
            DataRow dr = b.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloFraccion where codarticulo='" + SqlTexto(codarticulo) + "' and  codempresa=" + codempresa);
            int i = int.Parse(dr["cantreg"].ToString());
            if (i > 0)
                return true;
            else
                return false;
        }
        //insertar registros
        public void Agregar()
        {
            DBDatos b = new DBDatos();
            // Every value comes from the fields, so codempresa must be set through its property
            // beforehand. Each double is rendered with the current culture, and any comma is then
            // replaced by a dot so SQL reads a numeric literal. For example, "2,5" becomes 2.5.
            String sql = "insert into ArticuloFraccion(codarticulo,codmedida,factor,codempresa,precio1,precio2,precio3,precio4,precio5" +
                ",precio6,precio7,precio8,precio9,precio10,costo) values('" + SqlTexto(pcodarticulo) + "','" + SqlTexto(pcodmedida) + "'," + pfactor.ToString().Replace(",", ".") + "," + pcodempresa + "," +
                pprecio1.ToString().Replace(",", ".") + "," + pprecio2.ToString().Replace(",", ".") + "," + pprecio3.ToString().Replace(",", ".") + "," +
                pprecio4.ToString().Replace(",", ".") + "," + pprecio5.ToString().Replace(",", ".") + "," + pprecio6.ToString().Replace(",", ".") + "," +
                pprecio7.ToString().Replace(",", ".") + "," + pprecio8.ToString().Replace(",", ".") +
                "," + pprecio9.ToString().Replace(",", ".") + "," + pprecio10.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + ")";
            b.ActualizarTabla(sql);
        }
        //modificar registros
        public void Modificar()
        {
            DBDatos b = new DBDatos();
            // Updates factor and precio1 to precio10 on the row matched by the three key fields,
            // using the same comma-to-dot conversion as Agregar. Costo is not part of this SET
            // list.
            String sql = "update ArticuloFraccion set factor=" + pfactor.ToString().Replace(",", ".") + ","
                + " precio1=" + pprecio1.ToString().Replace(",", ".") + ", precio2=" + pprecio2.ToString().Replace(",", ".") + ", precio3=" + pprecio3.ToString().Replace(",", ".") + ","
                + " precio4=" + pprecio4.ToString().Replace(",", ".") + ", precio5=" + pprecio5.ToString().Replace(",", ".") + ", precio6=" + pprecio6.ToString().Replace(",", ".") + ","
                + " precio7=" + pprecio7.ToString().Replace(",", ".") + ", precio8=" + pprecio8.ToString().Replace(",", ".") + ", precio9=" + pprecio9.ToString().Replace(",", ".") + ","
                + " precio10=" + pprecio10.ToString().Replace(",", ".") +
                " where codarticulo='" + SqlTexto(pcodarticulo) + "' " +
                " and codmedida='" + SqlTexto(pcodmedida) + "' and codempresa=" + pcodempresa;
            b.ActualizarTabla(sql);
        }
        //eliminar un registro
        public void Eliminar(string codarticulo, string codmedida, int codempresa)
        {
            DBDatos b = new DBDatos();
            // Deletes the single fraction row for the given article, measure and company.
            String sql = "Delete ArticuloFraccion where codarticulo='" + SqlTexto(codarticulo) + "' and codmedida='" + SqlTexto(codmedida) + "' and codempresa=" + codempresa;
            b.ActualizarTabla(sql);
        }
        //eliminar los registros por codarticulo
        public void Eliminar(string codarticulo, int codempresa)
        {
            DBDatos b = new DBDatos();
            // Omits the measure condition, so this deletes every fraction of the article within
            // the company.
            String sql = "Delete ArticuloFraccion where codarticulo='" + SqlTexto(codarticulo) + "'  and codempresa=" + codempresa;
            b.ActualizarTabla(sql);
        }
    }
}
