/*
 * Holds one row of ArticuloCostoHistorico for one article and company. The row has five numbered
 * cost slots, each with supplier, cost, date, document type and document number. It also has five
 * prices with their dates, plus three numeric values m1 to m3. The two-argument constructor reads
 * that row and fills every field, substituting a 01/01/1901 placeholder for empty dates. The class
 * has no INSERT or UPDATE of its own. ActualizaCostoHistorico and ActualizaPrecioHistorico pass a
 * single new cost or price to stored procedures, so the database decides how the numbered slots
 * are filled. ObtenerCostoHistorico reads through a third procedure, and each call opens its own
 * DBDatos.
 */
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ArticuloCostoHistorico
    {
        /// <summary>
        /// With codempresa, selects the single row this object mirrors; the loading constructor
        /// keeps this value from its argument even when no row is found.
        /// </summary>
        private string pcodarticulo;
        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value ; }
        }

        /// <summary>
        /// Read from the row when found and set to 0 when not, so after loading, a zero here shows
        /// that no history row exists.
        /// </summary>
        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value ; }
        }

        /// <summary>
        /// First of five cost slots. Slots 1 to 5 repeat the same five fields and are loaded
        /// identically, so a change to one slot's handling must be repeated in the other four.
        /// </summary>
        private string pcodproveedor1;
        public string codproveedor1
        {
            get { return pcodproveedor1; }
            set { pcodproveedor1 = value ; }
        }

        /// <summary>
        /// Parsed with double.Parse in the current culture; a NULL column makes loading throw.
        /// </summary>
        private double pcosto1;
        public double costo1
        {
            get { return pcosto1; }
            set { pcosto1 = value ; }
        }

        /// <summary>
        /// Empty column text becomes the 01/01/1901 placeholder, so after loading, that date means
        /// no value rather than DateTime.MinValue.
        /// </summary>
        private DateTime pfecha1;
        public DateTime fecha1
        {
            get { return pfecha1; }
            set { pfecha1 = value ; }
        }

        private string ptipodoc1;
        public string tipodoc1
        {
            get { return ptipodoc1; }
            set { ptipodoc1 = value ; }
        }

        /// <summary>
        /// Held as text, while ActualizaCostoHistorico receives the document number as an int.
        /// </summary>
        private string pnrodoc1;
        public string nrodoc1
        {
            get { return pnrodoc1; }
            set { pnrodoc1 = value ; }
        }

        private string pcodproveedor2;
        public string codproveedor2
        {
            get { return pcodproveedor2; }
            set { pcodproveedor2 = value ; }
        }

        private double pcosto2;
        public double costo2
        {
            get { return pcosto2; }
            set { pcosto2 = value ; }
        }

        private DateTime pfecha2;
        public DateTime fecha2
        {
            get { return pfecha2; }
            set { pfecha2 = value ; }
        }

        private string ptipodoc2;
        public string tipodoc2
        {
            get { return ptipodoc2; }
            set { ptipodoc2 = value ; }
        }

        private string pnrodoc2;
        public string nrodoc2
        {
            get { return pnrodoc2; }
            set { pnrodoc2 = value ; }
        }

        private string pcodproveedor3;
        public string codproveedor3
        {
            get { return pcodproveedor3; }
            set { pcodproveedor3 = value ; }
        }

        private double pcosto3;
        public double costo3
        {
            get { return pcosto3; }
            set { pcosto3 = value ; }
        }

        private DateTime pfecha3;
        public DateTime fecha3
        {
            get { return pfecha3; }
            set { pfecha3 = value ; }
        }

        private string ptipodoc3;
        public string tipodoc3
        {
            get { return ptipodoc3; }
            set { ptipodoc3 = value ; }
        }

        private string pnrodoc3;
        public string nrodoc3
        {
            get { return pnrodoc3; }
            set { pnrodoc3 = value ; }
        }

        private string pcodproveedor4;
        public string codproveedor4
        {
            get { return pcodproveedor4; }
            set { pcodproveedor4 = value ; }
        }

        private double pcosto4;
        public double costo4
        {
            get { return pcosto4; }
            set { pcosto4 = value ; }
        }

        private DateTime pfecha4;
        public DateTime fecha4
        {
            get { return pfecha4; }
            set { pfecha4 = value ; }
        }

        private string ptipodoc4;
        public string tipodoc4
        {
            get { return ptipodoc4; }
            set { ptipodoc4 = value ; }
        }

        private string pnrodoc4;
        public string nrodoc4
        {
            get { return pnrodoc4; }
            set { pnrodoc4 = value ; }
        }

        /// <summary>
        /// Fifth and last cost slot; the row and the object have no sixth set.
        /// </summary>
        private string pcodproveedor5;
        public string codproveedor5
        {
            get { return pcodproveedor5; }
            set { pcodproveedor5 = value ; }
        }

        private double pcosto5;
        public double costo5
        {
            get { return pcosto5; }
            set { pcosto5 = value ; }
        }

        private DateTime pfecha5;
        public DateTime fecha5
        {
            get { return pfecha5; }
            set { pfecha5 = value ; }
        }

        private string ptipodoc5;
        public string tipodoc5
        {
            get { return ptipodoc5; }
            set { ptipodoc5 = value ; }
        }

        private string pnrodoc5;
        public string nrodoc5
        {
            get { return pnrodoc5; }
            set { pnrodoc5 = value ; }
        }

        /// <summary>
        /// First of five price slots. Each has only a price and a fechapre date, with no supplier
        /// or document fields.
        /// </summary>
        private double pprecio1;
        public double precio1
        {
            get { return pprecio1; }
            set { pprecio1 = value ; }
        }

        /// <summary>
        /// Gets the same empty-date placeholder as the cost dates.
        /// </summary>
        private DateTime pfechapre1;
        public DateTime fechapre1
        {
            get { return pfechapre1; }
            set { pfechapre1 = value ; }
        }

        private double pprecio2;
        public double precio2
        {
            get { return pprecio2; }
            set { pprecio2 = value ; }
        }

        private DateTime pfechapre2;
        public DateTime fechapre2
        {
            get { return pfechapre2; }
            set { pfechapre2 = value ; }
        }

        private double pprecio3;
        public double precio3
        {
            get { return pprecio3; }
            set { pprecio3 = value ; }
        }

        private DateTime pfechapre3;
        public DateTime fechapre3
        {
            get { return pfechapre3; }
            set { pfechapre3 = value ; }
        }

        private double pprecio4;
        public double precio4
        {
            get { return pprecio4; }
            set { pprecio4 = value ; }
        }

        private DateTime pfechapre4;
        public DateTime fechapre4
        {
            get { return pfechapre4; }
            set { pfechapre4 = value ; }
        }

        private double pprecio5;
        public double precio5
        {
            get { return pprecio5; }
            set { pprecio5 = value ; }
        }

        private DateTime pfechapre5;
        public DateTime fechapre5
        {
            get { return pfechapre5; }
            set { pfechapre5 = value ; }
        }
		
		/// <summary>
		/// m1 to m3 are read and reset like the other numbers, but no method here computes or sends
		/// them to the database.
		/// </summary>
		private double pm1;
        public double m1
        {
            get { return pm1; }
            set { pm1 = value ; }
        }

        private double pm2;
        public double m2
        {
            get { return pm2; }
            set { pm2 = value ; }
        }

        private double pm3;
        public double m3
        {
            get { return pm3; }
            set { pm3 = value ; }
        }



        /// <summary>
        /// Leaves strings null and dates at DateTime.MinValue, unlike the loading constructor,
        /// which assigns every field.
        /// </summary>
        public ArticuloCostoHistorico()
        {

        }

        /// <summary>
        /// In both branches pcodarticulo is taken from the argument. pcodempresa comes from the row
        /// and is 0 when nothing matches, which distinguishes a loaded object from an empty one.
        /// </summary>
        public ArticuloCostoHistorico(string codarticulo ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            // Every dr[...] lookup below names a column from this explicit list, so adding a field
            // means adding it here as well.
            DataRow dr = BD.RegistroTabla("SELECT codarticulo,codempresa,codproveedor1,costo1,fecha1,tipodoc1,nrodoc1,codproveedor2,costo2,fecha2,tipodoc2,nrodoc2,codproveedor3,costo3,fecha3,tipodoc3,nrodoc3,codproveedor4,costo4,fecha4,tipodoc4,nrodoc4,codproveedor5,costo5,fecha5,tipodoc5,nrodoc5,precio1,fechapre1,precio2,fechapre2,precio3,fechapre3,precio4,fechapre4,precio5,fechapre5,m1,m2,m3 FROM ArticuloCostoHistorico  where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString());
            if (dr !=  null)
            {
               pcodarticulo = codarticulo;
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pcodproveedor1 = dr["codproveedor1"].ToString();
                // Numeric columns have no empty check. A NULL cost, price or m value becomes empty
                // text through ToString, and double.Parse then throws.
                pcosto1 = double.Parse(dr["costo1"].ToString());
                // A NULL date arrives as DBNull, whose ToString is empty, and is replaced by the
                // placeholder. Since month and day are both 01, the placeholder parses the same
                // under either day/month order.
                if (dr["fecha1"].ToString() == "")
                {
                    pfecha1 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    // Converts the column to text and back with the current culture, so the value
                    // round-trips only when the culture reads its own date format.
                    pfecha1 = Convert.ToDateTime(dr["fecha1"].ToString());
                }
                ptipodoc1 = dr["tipodoc1"].ToString();
                pnrodoc1 = dr["nrodoc1"].ToString();
                pcodproveedor2 = dr["codproveedor2"].ToString();
                pcosto2 = double.Parse(dr["costo2"].ToString());
                // Same empty-date rule as fecha1.
                if (dr["fecha2"].ToString() == "")
                {
                    pfecha2 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha2 = Convert.ToDateTime(dr["fecha2"].ToString());
                }
                ptipodoc2 = dr["tipodoc2"].ToString();
                pnrodoc2 = dr["nrodoc2"].ToString();
                pcodproveedor3 = dr["codproveedor3"].ToString();
                pcosto3 = double.Parse(dr["costo3"].ToString());
                if (dr["fecha3"].ToString() == "")
                {
                    pfecha3 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha3 = Convert.ToDateTime(dr["fecha3"].ToString());
                }
                ptipodoc3 = dr["tipodoc3"].ToString();
                pnrodoc3 = dr["nrodoc3"].ToString();
                pcodproveedor4 = dr["codproveedor4"].ToString();
                pcosto4 = double.Parse(dr["costo4"].ToString());
                if (dr["fecha4"].ToString() == "")
                {
                    pfecha4 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha4 = Convert.ToDateTime(dr["fecha4"].ToString());
                }
                ptipodoc4 = dr["tipodoc4"].ToString();
                pnrodoc4 = dr["nrodoc4"].ToString();
                pcodproveedor5 = dr["codproveedor5"].ToString();
                pcosto5 = double.Parse(dr["costo5"].ToString());
                if (dr["fecha5"].ToString() == "")
                {
                    pfecha5 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha5 = Convert.ToDateTime(dr["fecha5"].ToString());
                }
                ptipodoc5 = dr["tipodoc5"].ToString();
                pnrodoc5 = dr["nrodoc5"].ToString();
                // Price slots are read in order 1 to 5, each followed by its fechapre date check.
                pprecio1 = double.Parse(dr["precio1"].ToString());
                if (dr["fechapre1"].ToString() == "")
                {
                    pfechapre1 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechapre1 = Convert.ToDateTime(dr["fechapre1"].ToString());
                }
                pprecio2 = double.Parse(dr["precio2"].ToString());
                if (dr["fechapre2"].ToString() == "")
                {
                    pfechapre2 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechapre2 = Convert.ToDateTime(dr["fechapre2"].ToString());
                }
                pprecio3 = double.Parse(dr["precio3"].ToString());
                if (dr["fechapre3"].ToString() == "")
                {
                    pfechapre3 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechapre3 = Convert.ToDateTime(dr["fechapre3"].ToString());
                }
                pprecio4 = double.Parse(dr["precio4"].ToString());
                if (dr["fechapre4"].ToString() == "")
                {
                    pfechapre4 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechapre4 = Convert.ToDateTime(dr["fechapre4"].ToString());
                }
                pprecio5 = double.Parse(dr["precio5"].ToString());
                // Last date check in the row; the m values that follow have none.
                if (dr["fechapre5"].ToString() == "")
                {
                    pfechapre5 = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechapre5 = Convert.ToDateTime(dr["fechapre5"].ToString());
                }
                // Like the costs, m1 to m3 throw on a NULL column.
                pm1 = double.Parse(dr["m1"].ToString());
                pm2 = double.Parse(dr["m2"].ToString());
                pm3 = double.Parse(dr["m3"].ToString());
			}
			else
			{
                // No row found: only the article code survives; every number is 0, every string
                // empty, and every date the placeholder.
                pcodarticulo = codarticulo;
                pcodempresa = 0;
				pcodproveedor1 = "";
				pcosto1 = 0;
				pfecha1 = Convert.ToDateTime("01/01/1901");
				ptipodoc1 = "";
				pnrodoc1 = "";
				pcodproveedor2 = "";
				pcosto2 = 0;
				pfecha2 = Convert.ToDateTime("01/01/1901");
				ptipodoc2 = "";
				pnrodoc2 = "";
				pcodproveedor3 = "";
				pcosto3 = 0;
				pfecha3 = Convert.ToDateTime("01/01/1901");
				ptipodoc3 = "";
				pnrodoc3 = "";
				pcodproveedor4 = "";
				pcosto4 = 0;
				pfecha4 = Convert.ToDateTime("01/01/1901");
				ptipodoc4 = "";
				pnrodoc4 = "";
				pcodproveedor5 = "";
				pcosto5 = 0;
				pfecha5 = Convert.ToDateTime("01/01/1901");
				ptipodoc5 = "";
				pnrodoc5 = "";
				pprecio1 = 0;
				pfechapre1 = Convert.ToDateTime("01/01/1901");
				pprecio2 = 0;
				pfechapre2 = Convert.ToDateTime("01/01/1901");
				pprecio3 = 0;
				pfechapre3 = Convert.ToDateTime("01/01/1901");
				pprecio4 = 0;
				pfechapre4 = Convert.ToDateTime("01/01/1901");
				pprecio5 = 0;
				pfechapre5 = Convert.ToDateTime("01/01/1901");
				pm1 = 0;
				pm2 = 0;
				pm3 = 0;
			}
		}

        /// <summary>
        /// Doubles single quotes and maps null to an empty string before a value is placed between
        /// quotes in the SQL.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// True when the cantreg count for this article and company is above zero.
        /// </summary>
        public bool ExisteReg(string codarticulo ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            if (int.Parse(BD.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloCostoHistorico where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The procedure receives company first, then article, supplier, cost, date, document type
        /// and number. Cost is written with a dot separator, e.g. 12,5 becomes 12.5. The date is
        /// sent as quoted yyyyMMdd, which SQL Server reads the same under any language setting.
        /// nrodoc is sent unquoted. The row returned by RegistroTabla is discarded, and the
        /// object's fields are not refreshed, so reload through the constructor to see the result.
        /// </summary>
        public void ActualizaCostoHistorico(int codempresa,string codarticulo, string codproveedor, double costo, DateTime fecha, string tipodoc, int nrodoc)
        {
            DBDatos BD = new DBDatos();
            BD.RegistroTabla("exec dbo.spActualizarCostoHistorico " + codempresa.ToString() + ", '" + TextoSql(codarticulo) + "', '" + TextoSql(codproveedor) + "' ," + costo.ToString().Replace(",", ".") + ",'" + fecha.ToString("yyyyMMdd") + "','" + TextoSql(tipodoc) + "'," + nrodoc.ToString() + "");
        }

        /// <summary>
        /// The method takes article before company, but the procedure call puts company first,
        /// followed by article, price with a dot separator and the yyyyMMdd date.
        /// </summary>
        public void ActualizaPrecioHistorico(string codarticulo, int codempresa, double precio, DateTime fecha)
        {
            DBDatos BD = new DBDatos();
            BD.RegistroTabla("exec dbo.spActualizarPrecioHistorico " + codempresa.ToString() + ", '" + TextoSql(codarticulo) + "' ," + precio.ToString().Replace(",", ".") + ",'" + fecha.ToString("yyyyMMdd") + "'");
        }

        /// <summary>
        /// Returns whatever spObtenerCostoHistorico yields for company and article; its columns are
        /// defined by that procedure, not by this class.
        /// </summary>
        public DataTable ObtenerCostoHistorico(string codarticulo, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("exec dbo.spObtenerCostoHistorico " + codempresa.ToString() + ", '" + TextoSql(codarticulo) + "'");
        }

    }
}
