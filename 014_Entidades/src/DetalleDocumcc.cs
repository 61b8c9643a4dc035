/*
 * Maps rows of the detalledocumcc table to an object with one field per column. A line is named by
 * four keys: registro, numero, tipodoc and codempresa. The keyed constructor, Agregar, Modificar
 * and Eliminar read or write single lines or whole documents through DBDatos using concatenated
 * SQL. The total methods aggregate the total column of one document, filtered by numero, tipodoc
 * and codempresa. totalexento and totalimponible split the rows on codimp, totalimpuesto applies a
 * per-code rate from a database function, and subtotal sums every line. Each method creates its
 * own DBDatos instance.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;
using System.Windows.Forms;

namespace Entidades
{
   public class DetalleDocumcc
    {
       /// <summary>
       /// Each field backs the property of the same name without the leading p and matches one
       /// column of detalledocumcc; setters store values unchecked.
       /// </summary>
       private string pcodarticulo;
       private System.Double pcantidad;
       private System.Double pprecio;
       private System.Double ptotal;
       private System.Int32 pregistro;
       private System.Int32 pnumero;
       private string pcodmedida;
       /// <summary>
       /// ptipodoc is part of the key together with pregistro, pnumero and pcodempresa. It is the
       /// only key held as a string, so it is always written as a quoted literal through Sql.
       /// </summary>
       private string ptipodoc;
       private string pcodalmacen;
       private string pcodimp;
       private System.Double pporcdescuento;
       private System.Int32 pcodempresa;



       public string codarticulo
       {
           get
           {
               return pcodarticulo;
           }
           set
           {
               pcodarticulo = value;
           }
       }
       public Double cantidad
       {
           get
           {
               return pcantidad;
           }
           set
           {
               pcantidad = value;
           }
       }
       public Double precio
       {
           get
           {
               return pprecio;
           }
           set
           {
               pprecio = value;
           }
       }
       public Double total
       {
           get
           {
               return ptotal;
           }
           set
           {
               ptotal = value;
           }
       }

       public Int32 registro
       {
           get
           {
               return pregistro;
           }
           set
           {
               pregistro = value;
           }
       }

       public Int32 numero
       {
           get
           {
               return pnumero;
           }
           set
           {
               pnumero = value;
           }
       }
       public string codmedida
       {
           get
           {
               return pcodmedida;
           }
           set
           {
               pcodmedida = value;
           }
       }
       public string tipodoc
       {
           get
           {
               return ptipodoc;
           }
           set
           {
               ptipodoc = value;
           }
       }
       public string codalmacen
       {
           get
           {
               return pcodalmacen;
           }
           set
           {
               pcodalmacen = value;
           }
       }
       public string codimp
       {
           get
           {
               return pcodimp;
           }
           set
           {
               pcodimp = value;
           }
       }
       public Double porcdescuento
       {
           get
           {
               return pporcdescuento;
           }
           set
           {
               pporcdescuento = value;
           }
       }
       public Int32 codempresa
       {
           get
           {
               return pcodempresa;
           }
           set
           {
               pcodempresa = value;
           }
       }

       /// <summary>
       /// Doubles each single quote so the value fits inside a quoted SQL literal, and maps null to
       /// ""; for example d'agua becomes d''agua.
       /// </summary>
       private static string Sql(string valor)
       {
           return valor == null ? "" : valor.Replace("'", "''");
       }

       /// <summary>
       /// Leaves all fields at their defaults. Null strings are written as '' by Sql in Agregar and
       /// Modificar.
       /// </summary>
       public DetalleDocumcc()
       {
       }

       public DetalleDocumcc(int registro, int numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
          
            // Selects by all four keys, with tipodoc quoted. The returned key columns are not
            // read; the fields take the arguments instead.
            DataRow Renglon = nconsulta.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,numero,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipodoc FROM DetalleDocumcc where registro=" + registro.ToString() + "  and numero=" + numero.ToString() + " and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString());
            if (Renglon != null)
            {
                pcodarticulo  = Renglon["codarticulo"].ToString();
                // Numeric columns pass through ToString and Double.Parse in the current culture. A
                // DBNull value yields "" and makes Double.Parse throw.
                pcantidad  =Double.Parse( Renglon["cantidad"].ToString());
                pprecio  =Double.Parse( Renglon["precio"].ToString());
                ptotal  = Double.Parse(Renglon["total"].ToString());
                pporcdescuento = Double.Parse(Renglon["porcdescuento"].ToString());
                pregistro  = registro;
                pcodempresa  = codempresa;
                pnumero  = numero;
                ptipodoc  = tipodoc;
                pcodmedida  = Renglon["codmedida"].ToString();
                pcodalmacen  = Renglon["codalmacen"].ToString();
                pcodimp  = Renglon["codimp"].ToString();

            }
            else
            {
                // On a miss, every field, including all four keys, is reset to "" or 0.
                pcodarticulo  = "";
                pcantidad  = 0;
                pprecio  = 0;
                ptotal  = 0;
                pporcdescuento = 0;
                pregistro  =0;
                pcodempresa  = 0;
                pnumero  = 0;
                pcodmedida = "";
                pcodalmacen  = "";
                pcodimp  = "";
                ptipodoc = "";
            }

        }
        /// <summary>
        /// Counts lines of one document. count(*) always yields one row, so the result is 0 when
        /// the document has no lines.
        /// </summary>
        public int CantReg(int numero, string tipodoc, int codempresa)
        {
            DBDatos nconsulta = new DBDatos();
            int elementos = Int32.Parse(nconsulta.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledocumcc where numero=" + numero.ToString() + "  and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString());
            return elementos;
        }
        public DataTable ObtenerTodos(int numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           // Lines sorted by registro. nombrearticulo comes from the first articulo row with the
           // same codarticulo and codempresa, and is null if none exists.
           return nconsulta.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalledocumcc.codarticulo and p.codempresa=detalledocumcc.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total FROM detalledocumcc where  numero= " + numero.ToString() + "  and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString() + " order by registro");
       }
       
       /// <summary>
       /// numero arrives as a string and is compared as a quoted literal, unlike the integer numero
       /// used by the constructor and CantReg.
       /// </summary>
       public bool ExisteReg(int registro, string numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           int elementos = Int32.Parse(nconsulta.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledocumcc where registro=" + registro.ToString() + " and numero='" + Sql(numero) + "' and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString());
           if (elementos > 0)
           {
               return true;
           }
           else
           {
               return false;
           }
       }
       /// <summary>
       /// Same count as CantReg, but with numero as a quoted string; returns true as soon as at
       /// least one line exists.
       /// </summary>
       public bool TieneDetalles(string numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           int elementos = Int32.Parse(nconsulta.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledocumcc where numero='" + Sql(numero) + "' and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString());
           if (elementos > 0)
           {
               return true;
           }
           else
           {
               return false;
           }
       }
       public double totalexento(string numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           // Sums total over lines whose codimp equals the literal '6'. The outer isnull turns the
           // null sum of an empty set into 0, so Double.Parse receives a number.
           double total = Double.Parse(nconsulta.RegistroTabla("select isnull((select sum(total) as total FROM detalledocumcc where codimp='6' and numero='" + Sql(numero) + "' and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total")["total"].ToString());
           return total;
       }
       public double totalimponible(string numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           // Sums total over lines whose codimp differs from '6'. Rows with a null codimp fall in
           // neither this sum nor totalexento.
           double total = Double.Parse(nconsulta.RegistroTabla("select isnull((select sum(total) as total FROM detalledocumcc where codimp<>'6' and numero='" + Sql(numero) + "' and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total")["total"].ToString());
           return total;
       }
       public double totalimpuesto(string numero, string tipodoc, DateTime fecha, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           // For each non-exempt line, total is multiplied by the rate that dbo.FTasaImpuesto
           // returns for the date (sent as yyyyMMdd) and the line's codimp, then divided by 100.
           // For example, a total of 200 at a rate of 12 gives 200*12/100 = 24. Here the exempt
           // code comes from dbo.FCodigoImpuestoExento() instead of the literal used by
           // totalexento.
           double total = Double.Parse(nconsulta.RegistroTabla("select isnull((select sum(total*dbo.FTasaImpuesto('"+ fecha.ToString("yyyyMMdd") + "',codimp))/100 as total FROM detalledocumcc where codimp<> dbo.FCodigoImpuestoExento() and numero='" + Sql(numero) + "' and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total")["total"].ToString());
           // Math.Round with two digits uses banker's rounding by default, so 10.125 becomes
           // 10.12, not 10.13.
           return Math.Round(total ,2);
       }
       public double subtotal(string numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           // Sum of total over every line of the document regardless of codimp, or 0 when there
           // are no lines.
           double total = Double.Parse(nconsulta.RegistroTabla("select isnull((select sum(total) as total FROM detalledocumcc where numero='" + Sql(numero) + "' and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total")["total"].ToString());
           return total;
       }
       
       public void Agregar()
       {
           DBDatos nconsulta = new DBDatos();
           // Doubles are written with ToString and every comma is replaced by a dot, so 12,5 in a
           // decimal-comma culture is sent as 12.5.
           string consulta = "insert into detalledocumcc(codarticulo,cantidad,precio,total,registro,numero,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipodoc) values('" + Sql(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pnumero.ToString() + "," + pcodempresa.ToString() + ",'" + Sql(pcodalmacen) + "','" + Sql(pcodmedida) + "','" + Sql(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Sql(ptipodoc) + "')";
           nconsulta.ActualizarTabla(consulta);
       }
       public void Modificar()
       {
           DBDatos nconsulta = new DBDatos();
           // The set list rewrites the four keys with the same values the where clause filters on,
           // so this updates only the row already named by the fields and cannot move it.
           string consulta = "update detalledocumcc set codarticulo='" + Sql(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",precio=" + pprecio.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",numero=" + pnumero.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Sql(pcodalmacen) + "',codmedida='" + Sql(pcodmedida) + "' ,codimp='" + Sql(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,tipodoc='" + Sql(ptipodoc) + "' where registro=" + pregistro.ToString() + " and numero=" + pnumero.ToString() + " and tipodoc='" + Sql(ptipodoc) + "' and codempresa=" + pcodempresa.ToString();
           nconsulta.ActualizarTabla(consulta);
       }
       /// <summary>
       /// Deletes all lines of one document (numero, tipodoc, codempresa) at once; no method
       /// removes a single line by registro.
       /// </summary>
       public void Eliminar(int numero, string tipodoc, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "Delete detalledocumcc where numero=" + numero.ToString() + " and tipodoc='" + Sql(tipodoc) + "' and codempresa=" + codempresa.ToString();
           nconsulta.ActualizarTabla(consulta);
       }

    }
}
