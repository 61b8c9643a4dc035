/*
 * Maps rows of the detalledevolucioncompra table to an object whose fields mirror its columns, and
 * reads and writes them through DBDatos using SQL text built by concatenation. The keyed
 * constructor loads one line by registro, coddevolucioncompra and codempresa. CantReg,
 * ObtenerTodos and Eliminar work on every line that shares one coddevolucioncompra and codempresa.
 * Agregar and Modificar take all their values from the fields, so the properties must be filled
 * first, either directly or through the keyed constructor. Each method creates its own DBDatos
 * instance rather than sharing one.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;
using System.Windows.Forms;

namespace Entidades
{
   public class DetalleDevolucionCompra
    {
       /// <summary>
       /// Each field backs the property of the same name without the leading p and matches one
       /// column of detalledevolucioncompra; the properties store whatever they are given, with no
       /// checks.
       /// </summary>
       private string pcodarticulo;
       private System.Double pcantidad;
       private System.Double pcosto;
       private System.Double ptotal;
       /// <summary>
       /// pregistro, pcoddevolucioncompra and pcodempresa together name one row. Modificar writes
       /// them in its set list and also filters on them, so it can only update the row they already
       /// name.
       /// </summary>
       private System.Int32 pregistro;
       private System.Int32 pcoddevolucioncompra;
       private string pcodmedida;
       private string pcodalmacen;
       private string pcodimp;
       private System.Double pporcdescuento;
       private System.Int32 pcodempresa;
       private string ptipoorigen;
       private System.Int32 pnroorigen;
       private System.Int32 prenglonorigen;
       private System.Double ppendiente;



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
       public Double costo
       {
           get
           {
               return pcosto;
           }
           set
           {
               pcosto = value;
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

       public Int32 coddevolucioncompra
       {
           get
           {
               return pcoddevolucioncompra;
           }
           set
           {
               pcoddevolucioncompra = value;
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

       /// <summary>
       /// Doubles every single quote so the value can sit inside a quoted SQL literal, and turns
       /// null into an empty string; for example d'agua becomes d''agua.
       /// </summary>
       private static string Sql(string valor)
       {
           return valor == null ? "" : valor.Replace("'", "''");
       }

       /// <summary>
       /// Leaves every field at its default, so strings are null and numbers are 0. Null strings
       /// reach the database as '' through Sql when Agregar or Modificar run.
       /// </summary>
       public DetalleDevolucionCompra()
       {
       }

       public DetalleDevolucionCompra(int registro, int coddevolucioncompra, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
          
            // The three integer keys go into the where clause as plain numbers via ToString. The
            // select also returns registro, coddevolucioncompra and codempresa, but those columns
            // are not read back below.
            DataRow Renglon = nconsulta.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,coddevolucioncompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente FROM DetalleDevolucionCompra where registro=" + registro.ToString() + "  and coddevolucioncompra=" + coddevolucioncompra.ToString() + " and codempresa=" + codempresa.ToString());
            if (Renglon != null)
            {
                pcodarticulo  = Renglon["codarticulo"].ToString();
                // Numeric columns are turned into text with ToString and then parsed with
                // Double.Parse in the current culture. A DBNull column would give "", which makes
                // Double.Parse throw a FormatException.
                pcantidad  =Double.Parse( Renglon["cantidad"].ToString());
                pcosto  =Double.Parse( Renglon["costo"].ToString());
                ptotal  = Double.Parse(Renglon["total"].ToString());
                pporcdescuento = Double.Parse(Renglon["porcdescuento"].ToString());
                // The key fields take the constructor arguments, not the row values. They are
                // equal here because the where clause matched on them.
                pregistro  = registro;
                pcodempresa  = codempresa;
                pcoddevolucioncompra = coddevolucioncompra;
                pcodmedida  = Renglon["codmedida"].ToString();
                pcodalmacen  = Renglon["codalmacen"].ToString();
                pcodimp  = Renglon["codimp"].ToString();
                ptipoorigen = Renglon["tipoorigen"].ToString();
                pnroorigen = Int32.Parse(Renglon["nroorigen"].ToString());
                prenglonorigen = Int32.Parse(Renglon["renglonorigen"].ToString());
                ppendiente = Double.Parse(Renglon["pendiente"].ToString());

            }
            else
            {
                // When no row matches, every field, including the three keys, is reset to "" or 0.
                // A caller can detect a miss by checking that registro is 0.
                pcodarticulo  = "";
                pcantidad  = 0;
                pcosto  = 0;
                ptotal  = 0;
                pporcdescuento = 0;
                pregistro  =0;
                pcodempresa  = 0;
                pcoddevolucioncompra = 0;
                pcodmedida = "";
                pcodalmacen  = "";
                pcodimp  = "";
                ptipoorigen = "";
                pnroorigen = 0;
                prenglonorigen = 0;
                ppendiente = 0;
            }

        }
        /// <summary>
        /// Counts the lines of one coddevolucioncompra for one company. count(*) always returns
        /// exactly one row, so indexing cantreg directly cannot hit a missing row; with no lines
        /// the result is 0.
        /// </summary>
        public int CantReg(int coddevolucioncompra, int codempresa)
        {
            DBDatos nconsulta = new DBDatos();
            int elementos = Int32.Parse(nconsulta.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledevolucioncompra where coddevolucioncompra=" + coddevolucioncompra.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
            return elementos;
        }
        /// <summary>
        /// Returns the lines sorted by registro. nombrearticulo is filled from the first articulo
        /// row with the same codarticulo and codempresa, and is null when there is none.
        /// </summary>
        public DataTable ObtenerTodos(int coddevolucioncompra, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           return nconsulta.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalledevolucioncompra.codarticulo and p.codempresa=detalledevolucioncompra.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro FROM detalledevolucioncompra where  coddevolucioncompra= " + coddevolucioncompra.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
       }
       
       /// <summary>
       /// Unlike the other methods, coddevolucioncompra arrives as a string. It goes through Sql
       /// and is compared as a quoted literal.
       /// </summary>
       public bool ExisteReg(int registro, string coddevolucioncompra, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           // Any count above zero means the line exists, so duplicate rows with the same keys also
           // return true.
           int elementos = Int32.Parse(nconsulta.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledevolucioncompra where registro=" + registro.ToString() + " and coddevolucioncompra='" + Sql(coddevolucioncompra) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString());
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
       /// Inserts one row built from the current field values. Nothing checks beforehand whether
       /// the keys are already taken; see ExisteReg.
       /// </summary>
       public void Agregar()
       {
           DBDatos nconsulta = new DBDatos();
           // Doubles are written with ToString and every comma is replaced by a dot, so a culture
           // with a decimal comma still yields an SQL number: 12,5 becomes 12.5.
           string consulta = "insert into detalledevolucioncompra(codarticulo,cantidad,costo,total,registro,coddevolucioncompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente) values('" + Sql(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcoddevolucioncompra.ToString() + "," + pcodempresa.ToString() + ",'" + Sql(pcodalmacen) + "','" + Sql(pcodmedida) + "','" + Sql(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Sql(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ")";
           nconsulta.ActualizarTabla(consulta);
       }
       /// <summary>
       /// Overwrites the row named by the current key fields with the other field values. If no row
       /// has those keys, the statement changes nothing.
       /// </summary>
       public void Modificar()
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "update detalledevolucioncompra set codarticulo='" + Sql(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",coddevolucioncompra=" + pcoddevolucioncompra.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Sql(pcodalmacen) + "',codmedida='" + Sql(pcodmedida) + "' ,codimp='" + Sql(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,tipoorigen='" + Sql(ptipoorigen) + "' ,nroorigen=" + pnroorigen.ToString() +",renglonorigen=" + prenglonorigen.ToString() +"  where registro=" + pregistro.ToString() + " and coddevolucioncompra=" + pcoddevolucioncompra.ToString() + " and codempresa=" + pcodempresa.ToString();
           nconsulta.ActualizarTabla(consulta);
       }
       /// <summary>
       /// Deletes every line of the given coddevolucioncompra and codempresa at once. No method
       /// here removes a single line by registro.
       /// </summary>
       public void Eliminar(int coddevolucioncompra, int codempresa)
       {
           DBDatos nconsulta = new DBDatos();
           string consulta = "Delete detalledevolucioncompra where coddevolucioncompra=" + coddevolucioncompra.ToString() + " and codempresa=" + codempresa.ToString();
           nconsulta.ActualizarTabla(consulta);
       }

    }
}
