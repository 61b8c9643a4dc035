/*
 * Reads article data through DBDatos by splicing the company code and caller text into SQL
 * strings. The two-argument constructor copies one Articulo row, plus the articulomedida rows with
 * orden 1 to 4, into the instance's fields. The other methods ignore instance state and return a
 * DataTable or a string straight from their query. Text placed between quotes passes through
 * EscaparTexto first, while strsql is inserted as raw SQL. Each call creates its own DBDatos, so
 * calls share nothing but the database.
 */
using DBAccess;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Entidades
{
   /// <summary>
   /// Mirrors up to four unit levels per article: orden 1 feeds unidad, artrentabi1 and artprecio1,
   /// while orden 2, 3 and 4 feed factorN, unidadN, rentabilN and precio_N with N = 1, 2 and 3.
   /// </summary>
   public class ArticuloRequisicion
    {
        /// <summary>
        /// No code in this class assigns estado; it only carries whatever a caller sets.
        /// </summary>
        private string pestado;
        public string estado
        {
            get { return pestado; }
            set { pestado = value; }
        }
        private string pcodarticulo;
        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        private string pnombre;
        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }
        private string punidad;
        public string unidad
        {
            get { return punidad; }
            set { punidad = value; }
        }
        private double pstock;
        public double stock
        {
            get { return pstock; }
            set { pstock = value; }
        }
        private double pcosto1;
        public double costo1
        {
            get { return pcosto1; }
            set { pcosto1 = value; }
        }
        private double partrentabi1;
        public double artrentabi1
        {
            get { return partrentabi1; }
            set { partrentabi1 = value; }
        }
        private double partprecio1;
        public double artprecio1
        {
            get { return partprecio1; }
            set { partprecio1 = value; }
        }
        /// <summary>
        /// The constructor fills this as precio1 / 1.15, so a precio1 of 11.50 gives 10.00.
        /// ObtenerConsultaCompra instead returns its own preciosiniva column, computed as precio1 *
        /// 0.8931.
        /// </summary>
        private double ppreciosiniva;
        public double preciosiniva
        {
            get { return ppreciosiniva; }
            set { ppreciosiniva = value; }
        }
        private double pfactor1;
        public double factor1
        {
            get { return pfactor1; }
            set { pfactor1 = value; }
        }
        private string punidad1;
        public string unidad1
        {
            get { return punidad1; }
            set { punidad1 = value; }
        }
        private double prentabil1;
        public double rentabil1
        {
            get { return prentabil1; }
            set { prentabil1 = value; }
        }
        private double pprecio_1;
        public double precio_1
        {
            get { return pprecio_1; }
            set { pprecio_1 = value; }
        }
        private double pprecio2;
        public double precio2
        {
            get { return pprecio2; }
            set { pprecio2 = value; }
        }
        private double pfactor2;
        public double factor2
        {
            get { return pfactor2; }
            set { pfactor2 = value; }
        }
        private string punidad2;
        public string unidad2
        {
            get { return punidad2; }
            set { punidad2 = value; }
        }
        private double prentabil2;
        public double rentabil2
        {
            get { return prentabil2; }
            set { prentabil2 = value; }
        }
        private double pprecio_2;
        public double precio_2
        {
            get { return pprecio_2; }
            set { pprecio_2 = value; }
        }
        private double pprecio3;
        public double precio3
        {
            get { return pprecio3; }
            set { pprecio3 = value; }
        }
        private double pfactor3;
        public double factor3
        {
            get { return pfactor3; }
            set { pfactor3 = value; }
        }
        private string punidad3;
        public string unidad3
        {
            get { return punidad3; }
            set { punidad3 = value; }
        }
        private double prentabil3;
        public double rentabil3
        {
            get { return prentabil3; }
            set { prentabil3 = value; }
        }
        private double pprecio_3;
        public double precio_3
        {
            get { return pprecio_3; }
            set { pprecio_3 = value; }
        }
        /// <summary>
        /// Leaves strings null and numbers 0, whereas the lookup constructor's no-match branch sets
        /// strings to empty.
        /// </summary>
        public ArticuloRequisicion() { }
        /// <summary>
        /// Looks up one article by company and code in a single query and copies the row into the
        /// backing fields. When nothing matches, the fields it handles are reset to an empty string
        /// or 0 instead of throwing.
        /// </summary>
        public ArticuloRequisicion(string codarticulo, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Each articulomedida value is a scalar subquery chosen by orden, so there must be at
            // most one row per article, company and orden, or SQL Server raises an error. isnull
            // turns a missing row into 0, which means a missing unit code reaches unidad as the
            // string "0". codempresa is an int, so only codarticulo needs escaping.
            DataRow fila = datos.RegistroTabla(
                       @" Select  art.codarticulo           as codarticulo, 
                            art.nombre                as nombre, 
                            'unidad' = isnull((select codmedida          from articulomedida med where med.orden = 1 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            art.stockactual           as stock, 
                            art.costo1                as costo1, 
                            'artrentabi1' = isnull((select porcrentebilidad   from articulomedida med where med.orden = 1 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'artprecio1'  = isnull((select precio             from articulomedida med where med.orden = 1 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            art.precio1/1.15 as preciosiniva,
                            'factor1'   = isnull((select contenido            from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'unidad1'   = isnull((select codmedida            from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'rentabil1' = isnull((select porcrentebilidad     from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'precio_1'  = isnull((select precio               from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'factor2'   = isnull((select contenido            from articulomedida med where med.orden = 3 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'unidad2'   = isnull((select codmedida            from articulomedida med where med.orden = 3 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'rentabil2' = isnull((select porcrentebilidad     from articulomedida med where med.orden = 3 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'precio_2'  = isnull((select precio               from articulomedida med where med.orden = 3 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'factor3'   = isnull((select contenido            from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'unidad3'   = isnull((select codmedida            from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'rentabil3' = isnull((select porcrentebilidad     from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0), 
                            'precio_3'  = isnull((select precio               from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),0)   
                            from         Articulo art
                            where    art.codempresa    =" + codempresa.ToString() + "  and art.codarticulo='" + EscaparTexto(codarticulo) + "'");
            // A null row is treated as no article matching this company and code.
            if (fila != null)
            {
                // The column names below must match the aliases in the SELECT; a name missing from
                // the row makes the DataRow indexer throw ArgumentException.
                pcodarticulo = fila["codarticulo"].ToString();
                pnombre = fila["nombre"].ToString();
                punidad = fila["unidad"].ToString();
                // stock, costo1 and preciosiniva have no isnull wrapper. A NULL there arrives as
                // DBNull, whose ToString is empty, and double.Parse then throws FormatException.
                // Values are formatted and parsed under the same current culture, so a number such
                // as 12.5 survives the round trip.
                pstock = double.Parse(fila["stock"].ToString());
                pcosto1 = double.Parse(fila["costo1"].ToString());
                partrentabi1 = double.Parse(fila["artrentabi1"].ToString());
                partprecio1 = double.Parse(fila["artprecio1"].ToString());
                ppreciosiniva = double.Parse(fila["preciosiniva"].ToString());
                pfactor1 = double.Parse(fila["factor1"].ToString());
                // Because of isnull, a missing orden 2 row reaches unidad1 as "0", not as an empty
                // string.
                punidad1 = fila["unidad1"].ToString();
                prentabil1 = double.Parse(fila["rentabil1"].ToString());
                pprecio_1 = double.Parse(fila["precio_1"].ToString());
                pfactor2 = double.Parse(fila["factor2"].ToString());
                punidad2 = fila["unidad2"].ToString();
                prentabil2 = double.Parse(fila["rentabil2"].ToString());
                pprecio_2 = double.Parse(fila["precio_2"].ToString());
                pfactor3 = double.Parse(fila["factor3"].ToString());
                punidad3 = fila["unidad3"].ToString();
                prentabil3 = double.Parse(fila["rentabil3"].ToString());
                pprecio_3 = double.Parse(fila["precio_3"].ToString());
            }
            else
            {
                // With no match, codarticulo ends up empty, which lets callers tell a miss from a
                // found article.
                pcodarticulo = "";
                pnombre = "";
                punidad = "";
                pstock = 0;
                pcosto1 = 0;
                partrentabi1 = 0;
                partprecio1 = 0;
                ppreciosiniva = 0;
                pfactor1 = 0;
                punidad1 = "";
                prentabil1 = 0;
                pprecio_1 = 0;
                pprecio2 = 0;
                pfactor2 = 0;
                punidad2 = "";
                prentabil2 = 0;
                pprecio_2 = 0;
                precio3 = 0;
                pfactor3 = 0;
                punidad3 = "";
                prentabil3 = 0;
                pprecio_3 = 0;
            }
        }
        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL literal, so AB'C becomes
        /// AB''C. A null input becomes an empty string, so a null code searches for ''.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
        /// <summary>
        /// Returns every article of one company whose codproveedor1 equals codprov1, ordered by
        /// name, with stock, cost, last-sale and pending-requisition figures per row. strsql goes
        /// right after WHERE and before the company test, so it must be empty or a full condition
        /// ending in a connector, such as "art.stockactual &gt; 0 and ".
        /// </summary>
        public DataTable ObtenerConsulta(int codempresa, string codprov1, String strsql)
        {
            DBDatos datos = new DBDatos();
            // Factor is the contenido of the esbase = 1 measure row, or 0. duv is the newest
            // fecemis among invoices holding the article, as yyyy-mm-dd (style 23), or
            // '2000-01-01' when there is none; stockcero uses style 102, yyyy.mm.dd. stockcomprome
            // sums pendiente over DetalleRequisicion, or 0 if there is none. costo1 is multiplied
            // by 1.12 and cast to decimal(10,2), so 10.00 becomes 11.20. cant_sug, cob_proy,
            // reqval, Cob_stk, req_calc, no_bult and bult_red are fixed at 0, and cob_paq at NULL.
            DataTable dt = datos.DatosTabla(
                        "select codarticulo,nombre,codmedida, cant_sug=0,cob_proy=0,'Factor' = isnull((select contenido from articulomedida where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo and esbase = 1), 0), 'duv' = (isnull((select top 1 CONVERT(VARCHAR(10),fac.fecemis,23) from factura fac inner join DetalleFactura det on fac.codfactura = det.codfactura where fac.codempresa = " + codempresa.ToString() + " and det.codempresa = " + codempresa.ToString() + " and det.codarticulo = art.codarticulo order by fac.fecemis desc), '2000-01-01')), 'stockcero' = isnull((select CONVERT (char(10), stockcero, 102) from Articulo where codempresa = " + codempresa.ToString() + " and codarticulo=art.codarticulo), '2000-01-01'), codimp,Convert(decimal(10,2),costo1*1.12) as costo1,rentabilidad1,  reqval = 0,Convert(decimal(10,2),stockactual) as stockactual, media,  Cob_stk = 0,packstandard,   cob_paq = null, 'stockcomprome' = isnull((select sum(pendiente) as pendiente from DetalleRequisicion where codempresa = " + codempresa.ToString() + "     and codarticulo = art.codarticulo),0), req_calc = 0,no_bult = 0,bult_red = 0,estado, 'proveedor'=isnull(( select nombre from proveedor pr where pr.codempresa= " + codempresa.ToString() + " and pr.codproveedor=art.codproveedor1),'')   from Articulo art   where  " + strsql + "  art.codempresa    =" + codempresa.ToString() + " and art.codproveedor1 ='" + EscaparTexto(codprov1) + "' order by art.nombre asc");
            return dt;
        }
        /// <summary>
        /// Returns the same columns as ObtenerConsulta but selects by a substring of the name
        /// instead of by supplier, and returns costo1 unscaled. strsql follows the same rule: it
        /// must end in a connector.
        /// </summary>
        public DataTable ObtenerConsultaCadena(int codempresa, string cadena, String strsql)
        {
            DBDatos datos = new DBDatos();
            // cadena is wrapped in % on both sides, so an empty cadena matches every non-null
            // name. Escaping covers quotes only, so a % or _ inside cadena still acts as a LIKE
            // wildcard.
            DataTable dt = datos.DatosTabla("select codarticulo,nombre,codmedida, cant_sug=0,cob_proy=0,'Factor' = isnull((select contenido from articulomedida where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo and esbase = 1), 0), 'duv' = (isnull((select top 1 CONVERT(VARCHAR(10),fac.fecemis,23) from factura fac inner join DetalleFactura det on fac.codfactura = det.codfactura where fac.codempresa = " + codempresa.ToString() + " and det.codempresa = " + codempresa.ToString() + " and det.codarticulo = art.codarticulo order by fac.fecemis desc), '2000-01-01')), 'stockcero' = isnull((select CONVERT (char(10), stockcero, 102) from Articulo where codempresa = " + codempresa.ToString() + " and codarticulo=art.codarticulo), '2000-01-01'), codimp,costo1,rentabilidad1,  reqval = 0,Convert(decimal(10,2),stockactual) as stockactual, media,  Cob_stk = 0,packstandard,   cob_paq = null, 'stockcomprome' = isnull((select sum(pendiente) as pendiente from DetalleRequisicion where codempresa = " + codempresa.ToString() + "     and codarticulo = art.codarticulo),0), req_calc = 0,no_bult = 0,bult_red = 0,estado, 'proveedor'=isnull(( select nombre from proveedor pr where pr.codempresa= " + codempresa.ToString() + " and pr.codproveedor=art.codproveedor1),'')  from Articulo art   where  " + strsql + "  art.codempresa    =" + codempresa.ToString() + "  and art.nombre like  '%" + EscaparTexto(cadena) + "%'  order by art.nombre asc  ");
            return dt;
        }
        /// <summary>
        /// Returns costo2 from ArticuloCostoHistorico as text for one article and company, or "0"
        /// when no row comes back.
        /// </summary>
        public string ObtenerCostoHistorial(string codarticulo, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla(
                       "select costo2 from ArticuloCostoHistorico where codarticulo= '" + EscaparTexto(codarticulo) + "' and codempresa = " + codempresa.ToString());
            if (fila == null)
            {
                return "0";
            }
            else
            {
                // A NULL costo2 comes back as an empty string rather than "0", since
                // DBNull.ToString returns empty.
                return fila[0].ToString();
            }
        }
 
        /// <summary>
        /// Filters on one company and one article code, and fila numbers the matching rows from 1
        /// in name order, so a single match is numbered 1.
        /// </summary>
        public DataTable ObtenerConsultaCompra(int codempresa, string codarticulo)
        {
            DBDatos datos = new DBDatos();
            // Unlike the constructor, the orden 2 to 4 subqueries have no isnull, so a missing
            // measure row yields DBNull in those columns. unidad is the constant 1, and precio1,
            // precio2 and precio3 are the constant 0. artrentabi1 and artprecio1 come straight
            // from rentabilidad1 and precio1, and Grupo and subgrupo are the descriptions found by
            // codgrupo and codsubgrupo.
            DataTable dt = datos.DatosTabla(
                       @" Select 
                       ROW_NUMBER() OVER(ORDER BY art.nombre  asc) as fila,         
 art.estado as estado,
  art.codarticulo as codarticulo, 
  art.nombre as nombre,
   1 as unidad,
    art.stockactual as stock, 
	 art.costo1 as costo1,
'artrentabi1' = art.rentabilidad1,
 art.precio1 as artprecio1,
 art.precio1 * 0.8931		 as preciosiniva,
'precio1'   = 0,
'factor1'   = (select contenido from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'unidad1'   = (select codmedida from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'rentabil1' = (select porcrentebilidad from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'precio_1'  = (select precio from articulomedida med where med.orden = 2 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'factor1'=0,
 'precio2'   = 0,
'factor2'   = (select contenido from articulomedida med where med.orden = 3  and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'unidad2'   = (select codmedida from articulomedida med where med.orden = 3  and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'rentabil2' = (select porcrentebilidad from articulomedida med where med.orden = 3 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'precio_2'  = (select precio from articulomedida med where med.orden = 3 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),

'precio3'   = 0,
'factor3'   = (select contenido from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'unidad3'   = (select codmedida from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'rentabil3' = (select porcrentebilidad from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa),
'precio_3'  = (select precio from articulomedida med where med.orden = 4 and med.codarticulo = art.codarticulo and med.codempresa = art.codempresa) 
,
'Grupo'	  = (select descripcion from Grupo where Grupo.codgrupo = art.codgrupo             and Grupo.codempresa    = art.codempresa),
    'subgrupo'  = (select descripcion from subgrupo where codsubgrupo = art.codsubgrupo          and SubGrupo.codempresa = art.codempresa)
  
 
   from Articulo art
   where    art.codempresa    =" + codempresa.ToString() + "   and art.codarticulo='" + EscaparTexto(codarticulo) + "'");
            return dt;

        }

    }
}
