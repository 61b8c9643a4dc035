/*
 * Maps one line of a production order's detail table, keyed by registro, codordenproduccion and
 * codempresa, to an object whose properties mirror the table's columns, and runs all of its SQL
 * through DBAccess.DBDatos. The keyed constructor loads one line into the fields. Agregar and
 * Modificar write the fields back, so a caller loads the object or sets its properties before
 * calling either one. The other methods take their keys as arguments and return a count, a flag or
 * a DataTable without touching the fields. Quoted text values pass through EscaparSql before they
 * are placed in a statement.
 */
using System;
using System.Data;
using System.Linq;


namespace Entidades
{
    public class DetalleOrdenProduccion
    {
        /// <summary>
        /// Backing fields for the public properties below. Each property reads or writes its field
        /// unchanged, with no range or null check.
        /// </summary>
        string pcodarticulo;
        double pcantidad;
        double pcantidadf;
        double pcosto;
        double ptotal;
        double ppesoneto;
        double ppesobruto;
        int pregistro;
        int pcodordenproduccion;
        string pcodmedida;
        string pcodalmacen;
        int pcodempresa;   
        /// <summary>
        /// tipoMovimiento is not in the keyed constructor's SELECT, so it stays null after a load
        /// unless a caller sets it. EscaparSql then turns that null into an empty string when
        /// Agregar or Modificar writes it. ObtenerTodos returns only lines where this column is
        /// 'S'.
        /// </summary>
        string ptipoMovimiento;
        /// <summary>
        /// The two dates are DateTime values and can never be null. The keyed constructor puts 1
        /// January 2000 in place of a missing column value.
        /// </summary>
        DateTime pfecemis2;
        DateTime pfechainc2;
        string pestado;
        string pusuario;
        string pcodcliente2;

        /// <summary>
        /// color, lotemarcado, talla and tallaM are read by the keyed constructor and written by
        /// Agregar.
        /// </summary>
        int pcolor;
        int plotemarcado;
        string ptalla;
        string ptallaM;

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

        public string codcliente2
        {
            get { return pcodcliente2; }
            set { pcodcliente2 = value; }
        }

        public int color
        {
            get { return pcolor; }
            set { pcolor = value; }
        }
        public int lotemarcado
        {
            get { return plotemarcado; }
            set { plotemarcado = value; }
        }
        public string talla
        {
            get { return ptalla; }
            set { ptalla = value; }
        }

        public string tallaM
        {
            get { return ptallaM; }
            set { ptallaM = value; }
        }  


        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
             
        public double cantidad
        {
            get { return pcantidad; }
            set { pcantidad = value; }
        }

        public double cantidadf
        {
            get { return pcantidadf; }
            set { pcantidadf = value; }
        }

        public double costo
        {
            get { return pcosto; }
            set { pcosto = value; }
        }

        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        
        public double pesoneto
        {
            get { return ppesoneto; }
            set { ppesoneto = value; }
        }

        public double pesobruto
        {
            get { return ppesobruto; }
            set { ppesobruto = value; }
        }
        
        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }

        public int codordenproduccion
        {
            get { return pcodordenproduccion; }
            set { pcodordenproduccion = value; }
        }

        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }

        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }

        public string tipoMovimiento
        {
            get { return ptipoMovimiento; }
            set { ptipoMovimiento = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }   
        
        /// <summary>
        /// Leaves every field at its default: null strings, zeros and DateTime.MinValue. A caller
        /// then sets the properties before Agregar.
        /// </summary>
        public DetalleOrdenProduccion()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so a'b
        /// becomes a''b. A null value becomes the empty string, so no null reaches the statement
        /// text.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Loads one line by its three-part key. On a match, the key fields are copied from the
        /// arguments, not from the row.
        /// </summary>
        public DetalleOrdenProduccion(int registro, int codordenproduccion, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            DataRow dr = baseDatos.RegistroTabla("SELECT codarticulo,cantidad,cantidadf,costo,total,registro,codordenproduccion,codempresa,codalmacen,codmedida,pesoneto,pesobruto,fechainc2,fecemis2,estado,usuario,codcliente2," +
                                                "color,lotemarcado,talla,tallaM FROM DetalleOrdenProduccion where registro=" + registro.ToString() + "  and codordenproduccion=" + codordenproduccion.ToString() + " " +
                                                "and codempresa=" + codempresa.ToString());
            // RegistroTabla yields null when no row matches. The else branch then fills the fields
            // with empty or zero defaults, so the properties still return usable values.
            if (dr != null)
            {
                pcodarticulo = dr["codarticulo"].ToString();

                // The numeric columns round-trip through text in the current culture. A stored
                // 12.5 becomes "12,5" under a comma culture, and Double.Parse reads it back as
                // 12.5. A NULL column gives an empty string, which Double.Parse rejects with a
                // FormatException, so these columns must hold values.
                pcantidad = Double.Parse(dr["cantidad"].ToString());
                pcantidadf = Double.Parse(dr["cantidadf"].ToString());
                pcosto = Double.Parse(dr["costo"].ToString());
                ptotal = Double.Parse(dr["total"].ToString());  
                ppesoneto = Double.Parse(dr["pesoneto"].ToString());
                ppesobruto = Double.Parse(dr["pesobruto"].ToString()); 
                
                pregistro = registro;
                pcodempresa = codempresa;                
                pcodordenproduccion = codordenproduccion;
                
                pcodmedida = dr["codmedida"].ToString();
                pcodalmacen = dr["codalmacen"].ToString();


                // A NULL date reads as the empty string, so the date falls back to 01/01/2000.
                // That text parses to 1 January 2000 whether the culture puts the day or the month
                // first.
                if (dr["fechainc2"].ToString()== "")
                { pfechainc2 = Convert.ToDateTime("01/01/2000"); }
                else
                { pfechainc2 = Convert.ToDateTime(dr["fechainc2"].ToString()); }  
                

                if (dr["fecemis2"].ToString() == "")
                { pfecemis2 = Convert.ToDateTime("01/01/2000"); }
                else
                { pfecemis2 = Convert.ToDateTime(dr["fecemis2"].ToString()); }  
               
                pestado = dr["estado"].ToString();
                pusuario = dr["usuario"].ToString();
                pcodcliente2 = dr["codcliente2"].ToString();

                // int.Parse needs color and lotemarcado to be non-NULL, for the same reason as the
                // numeric columns above.
                pcolor = int.Parse(dr["color"].ToString());
                plotemarcado = int.Parse(dr["lotemarcado"].ToString());
                ptalla = dr["talla"].ToString();
                ptallaM = dr["tallaM"].ToString();
            }
            else
            {
                pcodarticulo = "";
                pcantidad = 0;
                pcantidadf = 0;
                pcosto = 0;
                ptotal = 0;
                ppesoneto=0;
                ppesobruto = 0;
                
                pregistro = 0;
                pcodempresa = 0;
                pcodordenproduccion = 0;
                pcodmedida = "";
                pcodalmacen = "";

                pfechainc2 = Convert.ToDateTime("01/01/2000");
                pfecemis2 = Convert.ToDateTime("01/01/2000"); ;
                pestado = "";
                pusuario = "";
                pcodcliente2 = "";

                // With no row, color starts at 48 while the other numeric fields start at 0. The
                // key fields are also reset to 0 instead of taking the arguments.
                pcolor = 48;
                plotemarcado = 0;
                ptalla = "";
                ptallaM = "";
            }
        }
        
        /// <summary>
        /// Counts the lines of one order in one company. count(*) returns 0 when nothing matches,
        /// so an order with no lines gives 0 and an order with three lines gives 3.
        /// </summary>
        public int CantReg(int codordenproduccion, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (Int32.Parse(baseDatos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                "FROM DetalleOrdenProduccion where codordenproduccion=" + codordenproduccion.ToString() + " " +
                                                "and codempresa=" + codempresa.ToString())["cantreg"].ToString()));
        }

        /// <summary>
        /// Returns the lines of one order whose tipoMovimiento is 'S', ordered by registro.
        /// nombrearticulo is looked up per line in articulo for the same codarticulo and company,
        /// and it is NULL when no article matches.
        /// </summary>
        public DataTable ObtenerTodos(int codordenproduccion, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (baseDatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleOrdenProduccion.codarticulo and p.codempresa=DetalleOrdenProduccion.codempresa), codalmacen,codmedida,cantidad,cantidadf,costo,total,registro,pesobruto,pesoneto  " +
                                          "FROM DetalleOrdenProduccion " +
                                          "where  codordenproduccion= " + codordenproduccion.ToString() + "  and codempresa=" + codempresa.ToString() + " and tipoMovimiento='S' order by registro"));
        }

        /// <summary>
        /// Reads HojadeProduccion, not DetalleOrdenProduccion, and keeps rows with facturada=0 and
        /// tipoMovimiento 'S'. The result has a fixed layout: registro is always 1, and seleccion,
        /// porcdescuento, precio, pendiente and totalsindesc are always 0. cantidad is
        /// cantidadprod, total is costototal, and codimp and codmedida come from the article row.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codordenproduccion, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (baseDatos.DatosTabla("SELECT 1 as registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=HojadeProduccion.codarticulo and p.codempresa=HojadeProduccion.codempresa)," +
                "codalmacen,'codimp'=( select top 1 codimp from Articulo art where art.codarticulo=HojadeProduccion.codarticulo and art.codempresa=HojadeProduccion.codempresa )," +
                "0 as porcdescuento,'codmedida'=( select top 1 codmedida from Articulo art where art.codarticulo=HojadeProduccion.codarticulo and art.codempresa=HojadeProduccion.codempresa )," +
                "cantidadprod as cantidad," +
                "0 as precio,costototal as total,0 as pendiente,0 as totalsindesc " +
                "FROM HojadeProduccion " +
                "where facturada=0 and codordenproduccion= " + codordenproduccion.ToString() + "  and codempresa=" + codempresa.ToString() + " and tipoMovimiento='S' order by registro"));
        }

        /// <summary>
        /// Unlike the other lookups, this one takes codordenproduccion as text and sends it as a
        /// quoted literal with its quotes doubled. It returns true when at least one line has that
        /// registro, order and company.
        /// </summary>
        public bool ExisteReg(int registro, string codordenproduccion, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            Int32 numreg;
            numreg = Int32.Parse(baseDatos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                "FROM DetalleOrdenProduccion where registro=" + registro.ToString() + " and codordenproduccion='" + EscaparSql(codordenproduccion) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString());
            if (numreg > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Inserts the current field values as a new line. registro is used as given, not
        /// generated, and no existence check runs here, so ExisteReg is the way to test a key
        /// beforehand.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            string strSql;
            // Numbers are written with ToString, and a decimal comma is then swapped for a point.
            // For example, 12,5 under a comma culture becomes 12.5. fechainc2 is always set to the
            // server's getdate(), whatever the property holds. fecemis2 is sent as yyyyMMdd,
            // a date-only format SQL Server reads the same way whatever the culture.
            strSql = "insert into DetalleOrdenProduccion(codarticulo,cantidad,cantidadf,costo,total,registro,codordenproduccion,codempresa,codalmacen,codmedida,tipoMovimiento,pesoneto,pesobruto,fecemis2,fechainc2,estado,usuario,codcliente2,color,lotemarcado,talla,tallaM) " +
                                                "values('" + EscaparSql(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcantidadf.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodordenproduccion.ToString() + "," + pcodempresa.ToString() + ",'"
                                                + EscaparSql(pcodalmacen) + "','" + EscaparSql(pcodmedida) + "','" + EscaparSql(ptipoMovimiento) + "'," + ppesoneto.ToString().Replace(",", ".") + "," + ppesobruto.ToString().Replace(",", ".") + ",'" + pfecemis2.ToString("yyyyMMdd") + "',getdate(),'" + EscaparSql(pestado) + "','" + EscaparSql(pusuario) + "','" + EscaparSql(pcodcliente2) + "'," + pcolor.ToString() + "," + plotemarcado.ToString() + ",'" + EscaparSql(ptalla) + "','" + EscaparSql(ptallaM) + "')";
            baseDatos.ActualizarTabla(strSql);

        }


        /// <summary>
        /// Joins the detail lines to formula rows that share the order number, filtered by the
        /// formula's codarticulo, the order and the company on both tables. Stock is the
        /// stockactual of a stalma row for the article and company, or 0 when the subquery finds
        /// none. StockFaltante is always 0.
        /// </summary>
        public DataTable ObtenerFormulaOP(string codarticulo, int codOP, int codempresa, string almacen)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (baseDatos.DatosTabla("SELECT dt.codarticulo as codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=dt.codarticulo and p.codempresa=dt.codempresa),dt.codalmacen as codalmacen,dt.codmedida as codmedida,dt.cantidad as cantidad, dt.costo,dt.total as total,dt.registro as registro, isnull((select top 1 stockactual from stalma where codempresa=dt.codempresa and codarticulo=dt.codarticulo and codalmacen=''),0) as Stock,0 as StockFaltante  " +
                                            "FROM detalleordenproduccion dt " +
                                            "inner join formula fo " +
                                            "on fo.codordenproduccion=dt.codordenproduccion " +
                                            "where fo.codarticulo='" + EscaparSql(codarticulo) + "' "
                                            + " and dt.codempresa=" + codempresa.ToString() + " "
                                            +  " and fo.codempresa=" + codempresa.ToString() + " "
                                            + " and fo.codordenproduccion=" + codOP.ToString() + " "
                                            + " order by registro"));
        }

        /// <summary>
        /// Has no order number, so it joins to every ordenproduccion whose codarticulo matches. The
        /// lines of all those orders in the company come back together, ordered by registro. Stock
        /// is read from stalma for the given almacen, and it is 0 when no row matches.
        /// </summary>
        public DataTable ObtenerFormulaOP(string codarticulo,  int codempresa, string almacen)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (baseDatos.DatosTabla("SELECT dt.codarticulo as codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=dt.codarticulo and p.codempresa=dt.codempresa),dt.codalmacen as codalmacen,dt.codmedida as codmedida,dt.cantidad as cantidad, dt.costo,dt.total as total,dt.registro as registro, isnull((select top 1 stockactual from stalma where codempresa=dt.codempresa and codarticulo=dt.codarticulo and codalmacen='"+EscaparSql(almacen)+"'),0) as Stock,0 as StockFaltante  " +
                                            "FROM detalleordenproduccion dt " +
                                            "inner join ordenproduccion fo " +
                                            "on fo.codordenproduccion=dt.codordenproduccion " +
                                            "where fo.codarticulo='" + EscaparSql(codarticulo) + "' "
                                            + " and dt.codempresa=" + codempresa.ToString() + " "
                                            + " and fo.codempresa=" + codempresa.ToString() + " "
                                            +" order by registro"));
        }

        /// <summary>
        /// cantidad and cantidadf are each written from their own field. This statement does not touch
        /// weights, dates, estado, usuario, color, lote or sizes. The key in SET equals the key in
        /// WHERE, so a line cannot be moved to another key by this call.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            string strSql;
            // Numbers get the same comma-to-point swap as in Agregar. The WHERE clause is built
            // from the current fields, so the object must hold the key of an existing line;
            // otherwise the update changes no row.
            strSql = "update DetalleOrdenProduccion set codarticulo='" + EscaparSql(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",cantidadf=" + pcantidadf.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codordenproduccion=" + pcodordenproduccion.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + EscaparSql(pcodalmacen) + "',codmedida='" + EscaparSql(pcodmedida) + "',tipoMovimiento='" + EscaparSql(ptipoMovimiento) + "'  " +
                                             "where registro=" + pregistro.ToString() + " and codordenproduccion=" + pcodordenproduccion.ToString() + " and codempresa=" + pcodempresa.ToString();
            baseDatos.ActualizarTabla(strSql);

        }

        /// <summary>
        /// Removes every line of the order in that company in one statement, not a single registro.
        /// </summary>
        public void Eliminar(int codordenproduccion, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            string strSql;
            strSql = "Delete DetalleOrdenProduccion where codordenproduccion=" + codordenproduccion.ToString() + " and codempresa=" + codempresa.ToString();
            baseDatos.ActualizarTabla(strSql);
        }
    }
}
