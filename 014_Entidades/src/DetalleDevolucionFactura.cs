/*
 * Maps rows of the detalledevolucionfactura table to an object with one field per column, and
 * reads and writes them through DBDatos using concatenated SQL text. One line is named by
 * registro, coddevolucionfactura and codempresa, and the keyed constructor loads one line that
 * way. CantReg, both listing methods and both delete methods act on all lines of one
 * coddevolucionfactura and codempresa. Agregar, AgregarConTransaccion and Modificar write the
 * current field values, so the properties must be set first. The ConTransaccion variants build the
 * same SQL as their plain counterparts but send it through ActualizarTablaTransaccion instead of
 * ActualizarTabla.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;
using System.Windows.Forms;

namespace Entidades
{
   public class DetalleDevolucionFactura
    {
       /// <summary>
       /// Each field backs the property of the same name without the leading p. Besides the columns
       /// shared with the purchase-side line class, this one holds precio, descuento, totalsindesc
       /// and the two free-text fields paux and paux2.
       /// </summary>
       private string pcodarticulo;
       private System.Double pcantidad;
       private System.Double pprecio;
       private System.Double ptotal;
       /// <summary>
       /// pregistro, pcoddevolucionfactura and pcodempresa together name one row. Modificar both
       /// sets and filters on them, so it cannot move a line to other keys.
       /// </summary>
       private System.Int32 pregistro;
       private System.Int32 pcoddevolucionfactura;
       private string pcodmedida;
       private string pcodalmacen;
       private string pcodimp;
       private System.Double pporcdescuento;
       /// <summary>
       /// descuento and totalsindesc are stored and loaded as given. Nothing in this class derives
       /// them from cantidad, precio or porcdescuento.
       /// </summary>
       private System.Double pdescuento;
       private System.Double ptotalsindesc;
       private System.Int32 pcodempresa;
       private string ptipoorigen;
       private System.Int32 pnroorigen;
       private System.Int32 prenglonorigen;
       private System.Double ppendiente;
       /// <summary>
       /// paux and paux2 are plain strings. They go through Sql on every write and come back as ""
       /// when the column is DBNull, because the constructor uses ToString.
       /// </summary>
       private string paux;
       private string paux2;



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

       public Int32 coddevolucionfactura
       {
           get
           {
               return pcoddevolucionfactura;
           }
           set
           {
               pcoddevolucionfactura = value;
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
       public Double descuento
       {
           get
           {
               return pdescuento;
           }
           set
           {
               pdescuento = value;
           }
       }
       public Double totalsindesc
       {
           get
           {
               return ptotalsindesc;
           }
           set
           {
               ptotalsindesc = value;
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
       public string tipoorigen
       {
           get
           {
               return ptipoorigen;
           }
           set
           {
               ptipoorigen = value;
           }
       }
       public Int32 nroorigen
       {
           get
           {
               return pnroorigen;
           }
           set
           {
               pnroorigen = value;
           }
       }
       public Int32 renglonorigen
       {
           get
           {
               return prenglonorigen;
           }
           set
           {
               prenglonorigen = value;
           }
       }
       public Double pendiente
       {
           get
           {
               return ppendiente;
           }
           set
           {
               ppendiente = value;
           }
       }
       public string aux
       {
           get
           {
               return paux;
           }
           set
           {
               paux = value;
           }
       }
       public string aux2
       {
           get
           {
               return paux2;
           }
           set
           {
               paux2 = value;
           }
       }

       /// <summary>
       /// Doubles each single quote so the text fits inside a quoted SQL literal, and maps null to
       /// an empty string; for example d'agua becomes d''agua.
       /// </summary>
       private static string Sql(string valor)
       {
           return valor == null ? "" : valor.Replace("'", "''");
       }

       /// <summary>
       /// Leaves all fields at their defaults: null strings and zero numbers. Null strings are
       /// written as '' by Sql.
       /// </summary>
       public DetalleDevolucionFactura()
       {
       }

       /// <summary>
       /// Loads one line by its keys, including descuento and totalsindesc. When no row matches,
       /// every field is reset to zero or empty, including
       /// the keys passed in.
       /// </summary>
       public DetalleDevolucionFactura(int registro, int coddevolucionfactura, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
          
            // The integer keys are appended as plain numbers. The select lists every column the
            // fields need, in a different order from the insert, but each value below is read by
            // column name, so the order does not matter.
            DataRow Renglon = nconsulta.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,coddevolucionfactura,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,aux,aux2 FROM DetalleDevolucionFactura where registro=" + registro.ToString() + "  and coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString());
            if (Renglon != null)
            {
                pcodarticulo  = Renglon["codarticulo"].ToString();
                // Each numeric value is turned into text and parsed with Double.Parse or
                // Int32.Parse in the current culture. A DBNull column gives "" and the parse
                // throws a FormatException.
                pcantidad  =Double.Parse( Renglon["cantidad"].ToString());
                pprecio  =Double.Parse( Renglon["precio"].ToString());
                ptotal  = Double.Parse(Renglon["total"].ToString());
                pporcdescuento = Double.Parse(Renglon["porcdescuento"].ToString());
                pdescuento = Double.Parse(Renglon["descuento"].ToString());
                ptotalsindesc = Double.Parse(Renglon["totalsindesc"].ToString());
                // The keys are copied from the arguments rather than the row; both agree because
                // the where clause matched them.
                pregistro  = registro;
                pcodempresa  = codempresa;
                pcoddevolucionfactura = coddevolucionfactura;
                pcodmedida  = Renglon["codmedida"].ToString();
                pcodalmacen  = Renglon["codalmacen"].ToString();
                pcodimp  = Renglon["codimp"].ToString();
                ptipoorigen = Renglon["tipoorigen"].ToString();
                pnroorigen = Int32.Parse(Renglon["nroorigen"].ToString());
                prenglonorigen = Int32.Parse(Renglon["renglonorigen"].ToString());
                ppendiente = Double.Parse(Renglon["pendiente"].ToString());
                paux = Renglon["aux"].ToString();
                paux2 = Renglon["aux2"].ToString();

            }
            else
            {
                pcodarticulo  = "";
                pcantidad  = 0;
                pprecio  = 0;
                ptotal  = 0;
                pporcdescuento = 0;
                pregistro  =0;
                pcodempresa  = 0;
                pcoddevolucionfactura = 0;
                pcodmedida = "";
                pcodalmacen  = "";
                pcodimp  = "";
                ptipoorigen = "";
                pnroorigen = 0;
                prenglonorigen = 0;
                ppendiente = 0;
                paux = "";
                paux2 = "";
            }

        }
        /// <summary>
        /// Counts lines of one coddevolucionfactura and company. count(*) yields one row even when
        /// nothing matches, so the result is 0 rather than a missing row.
        /// </summary>
        public int CantReg(int coddevolucionfactura, int codempresa)
        {
            DBDatos nconsulta = new DBDatos();
            int elementos = Int32.Parse(nconsulta.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledevolucionfactura where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
            return elementos;
        }
        /// <summary>
        /// Lines in registro order, with the article name from the first articulo row of the same
        /// company. totalsindesc, aux and aux2 are included here for the grid, as the
        /// constructor also reads them.
        /// </summary>
        public DataTable ObtenerTodos(int coddevolucionfactura, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           return nconsulta.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalledevolucionfactura.codarticulo and p.codempresa=detalledevolucionfactura.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,totalsindesc,aux,aux2    FROM detalledevolucionfactura where  coddevolucionfactura= " + coddevolucionfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
       }
       /// <summary>
       /// Returns the same lines in registro order, with registro first and an extra seleccion
       /// column. The constant 0 is converted to decimal(18,4), so the resulting DataTable column
       /// is decimal, not integer. The origin columns and totalsindesc are left out.
       /// </summary>
       public DataTable ObtenerTodosParaBuscar(int coddevolucionfactura, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           return nconsulta.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalledevolucionfactura.codarticulo and p.codempresa=detalledevolucionfactura.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente,aux,aux2 FROM detalledevolucionfactura where  coddevolucionfactura= " + coddevolucionfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
       }
       /// <summary>
       /// coddevolucionfactura is taken as a string and compared as a quoted literal after Sql. Any
       /// positive count, including duplicates, returns true.
       /// </summary>
       public bool ExisteReg(int registro, string coddevolucionfactura, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           int elementos = Int32.Parse(nconsulta.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledevolucionfactura where registro=" + registro.ToString() + " and coddevolucionfactura='" + Sql(coddevolucionfactura) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString());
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
       /// Inserts one row from the field values. Doubles are written with ToString and every comma
       /// becomes a dot, so 3,75 in a decimal-comma culture is sent as 3.75.
       /// </summary>
       public void Agregar()
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "insert into detalledevolucionfactura(codarticulo,cantidad,precio,total,registro,coddevolucionfactura,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,aux,aux2) values('" + Sql(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcoddevolucionfactura.ToString() + "," + pcodempresa.ToString() + ",'" + Sql(pcodalmacen) + "','" + Sql(pcodmedida) + "','" + Sql(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Sql(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ",'" + Sql(paux) + "','" + Sql(paux2) + "')";
           nconsulta.ActualizarTabla(consulta);
       }
       /// <summary>
       /// Builds exactly the same insert as Agregar. Only the DBDatos method that runs it differs,
       /// so any column added to one statement has to be added to the other as well.
       /// </summary>
       public void AgregarConTransaccion()
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "insert into detalledevolucionfactura(codarticulo,cantidad,precio,total,registro,coddevolucionfactura,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,aux,aux2) values('" + Sql(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcoddevolucionfactura.ToString() + "," + pcodempresa.ToString() + ",'" + Sql(pcodalmacen) + "','" + Sql(pcodmedida) + "','" + Sql(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Sql(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ",'" + Sql(paux) + "','" + Sql(paux2) + "')";
           nconsulta.ActualizarTablaTransaccion(consulta);
       }
       /// <summary>
       /// Overwrites the row named by the current key fields with the remaining field values. When
       /// no row has those keys, nothing is changed.
       /// </summary>
       public void Modificar()
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "update detalledevolucionfactura set codarticulo='" + Sql(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",precio=" + pprecio.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",coddevolucionfactura=" + pcoddevolucionfactura.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Sql(pcodalmacen) + "',codmedida='" + Sql(pcodmedida) + "' ,codimp='" + Sql(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + ptotalsindesc.ToString().Replace(",", ".") + " ,tipoorigen='" + Sql(ptipoorigen) + "' ,nroorigen=" + pnroorigen.ToString() +",renglonorigen='" + prenglonorigen.ToString() + "',aux='" + Sql(paux) + "',aux2='" + Sql(paux2) + "'    where registro=" + pregistro.ToString() + " and coddevolucionfactura=" + pcoddevolucionfactura.ToString() + " and codempresa=" + pcodempresa.ToString();
           nconsulta.ActualizarTabla(consulta);
       }
       /// <summary>
       /// Deletes every line of the given coddevolucionfactura and codempresa; there is no per-line
       /// delete.
       /// </summary>
       public void Eliminar(int coddevolucionfactura, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "Delete detalledevolucionfactura where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString();
           nconsulta.ActualizarTabla(consulta);
       }
       /// <summary>
       /// The same delete as Eliminar, run through ActualizarTablaTransaccion. Keep both statements
       /// in step.
       /// </summary>
       public void EliminarConTransaccion(int coddevolucionfactura, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "Delete detalledevolucionfactura where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString();
           nconsulta.ActualizarTablaTransaccion(consulta);
       }

    }
}
