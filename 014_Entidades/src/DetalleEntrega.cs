/*
 * Maps the lines of a delivery (codentrega) to and from a detail table through SQL strings run by
 * DBDatos. Each line is keyed by registro, codentrega and codempresa. Besides price, discount and
 * totals, each line also carries tipoorigen, nroorigen, renglonorigen and a pendiente amount. The
 * key constructor loads one line, and Agregar and Modificar save the current fields. The two
 * listing methods return grid tables with the article name looked up per row. Each method opens
 * its own DBDatos and no state is shared between calls.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class DetalleEntrega
    {
        /// <summary>
        /// There is one backing field per column. total, descuento and totalsindesc are stored as
        /// given and are never recomputed here from cantidad, precio or porcdescuento.
        /// </summary>
        private string pcodarticulo;
        private double pcantidad;
        private double pprecio;
        private double ptotal;
        private int pregistro;
        private int pcodentrega;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodimp;
        private double pporcdescuento;
        private double pdescuento;
        private double ptotalsindesc;
        private int pcodempresa;
        private string ptipoorigen;
        private int pnroorigen;
        private int prenglonorigen;
        private double ppendiente;

        public string codarticulo { get { return pcodarticulo; } set { pcodarticulo = value; } }
        public double cantidad { get { return pcantidad; } set { pcantidad = value; } }
        public double precio { get { return pprecio; } set { pprecio = value; } }
        public double total { get { return ptotal; } set { ptotal = value; } }
        public int registro { get { return pregistro; } set { pregistro = value; } }
        public int codentrega { get { return pcodentrega; } set { pcodentrega = value; } }
        public string codmedida { get { return pcodmedida; } set { pcodmedida = value; } }
        public string codalmacen { get { return pcodalmacen; } set { pcodalmacen = value; } }
        public string codimp { get { return pcodimp; } set { pcodimp = value; } }
        public double porcdescuento { get { return pporcdescuento; } set { pporcdescuento = value; } }
        public double descuento { get { return pdescuento; } set { pdescuento = value; } }
        public double totalsindesc { get { return ptotalsindesc; } set { ptotalsindesc = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string tipoorigen { get { return ptipoorigen; } set { ptipoorigen = value; } }
        public int nroorigen { get { return pnroorigen; } set { pnroorigen = value; } }
        public int renglonorigen { get { return prenglonorigen; } set { prenglonorigen = value; } }
        public double pendiente { get { return ppendiente; } set { ppendiente = value; } }

        public DetalleEntrega()
        {
        }

        private static string Escapar(string valor)
        {
            // Doubles single quotes so string values stay inside their SQL literals, turning a'b
            // into a''b. A null value becomes an empty string.
            return valor == null ? "" : valor.Replace("'", "''");
        }

        // Este es el constructor que utilizaremos para mostrar por la rejilla el detalle tal y
        // como como fué guardado en la tabla
        public DetalleEntrega(int registro, int codentrega, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Loads one line by registro, delivery and company. When no row matches, the fields
            // are reset to zero or empty, and the three key fields are taken from the arguments
            // rather than the row.
            DataRow dr = cDatos.RegistroTabla(@"SELECT codarticulo,cantidad,precio,total,registro,codentrega,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente FROM DetalleEntrega where registro=" + registro.ToString() + @"  and codentrega=" + codentrega.ToString() + @" and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                // carga los datos en el objeto
                pcodarticulo = dr["codarticulo"].ToString();
                // Every numeric column is parsed from its string form, so a NULL value (an empty
                // string) in any of them throws. This includes nroorigen, renglonorigen and
                // pendiente.
                pcantidad = double.Parse(dr["cantidad"].ToString());
                pprecio = double.Parse(dr["precio"].ToString());
                ptotal = double.Parse(dr["total"].ToString());
                pporcdescuento = double.Parse(dr["porcdescuento"].ToString());
                pdescuento = double.Parse(dr["descuento"].ToString());
                pregistro = registro;
                pcodempresa = codempresa;
                pcodentrega = codentrega;
                pcodmedida = dr["codmedida"].ToString();
                pcodalmacen = dr["codalmacen"].ToString();
                pcodimp = dr["codimp"].ToString();
                ptipoorigen = dr["tipoorigen"].ToString();
                pnroorigen = int.Parse(dr["nroorigen"].ToString());
                prenglonorigen = int.Parse(dr["renglonorigen"].ToString());
                // The amount still pending and the total before discount are loaded.
                ptotalsindesc = double.Parse(dr["totalsindesc"].ToString());
                ppendiente = double.Parse(dr["pendiente"].ToString());
            }
            else
            {
                //carga valores nulos al objeto
                pcodarticulo = "";
                pcantidad = 0;
                pprecio = 0;
                ptotal = 0;
                pporcdescuento = 0;
                pdescuento = 0;
                pregistro = 0;
                pcodempresa = 0;
                pcodentrega = 0;
                pcodmedida = "";
                pcodalmacen = "";
                pcodimp = "";
                ptipoorigen = "";
                pnroorigen = 0;
                prenglonorigen = 0;
                ppendiente=0;
            }
        }

        public int CantReg(int codentrega, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Counts the lines of a delivery. count(*) always yields one row, so 0 means no lines.
            DataRow dr = cDatos.RegistroTabla(@"select isnull(count(*),0) as cantreg FROM detalleentrega where codentrega=" + codentrega.ToString() + @" and codempresa=" + codempresa.ToString());
            return int.Parse(dr["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codentrega, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Lists the delivery's lines in registro order. nombrearticulo is taken from the first
            // articulo with the same code and company, and is NULL when none exists. The origin
            // columns and pendiente are included.
            return cDatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleentrega.codarticulo and p.codempresa=detalleentrega.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,totalsindesc    FROM detalleentrega where  codentrega= " + codentrega.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        public DataTable ObtenerTodosParaBuscar(int codentrega, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Returns the same rows as ObtenerTodos without the origin columns. It adds a
            // seleccion column, cast to decimal(18,4) and set to 0 on every row, so the returned
            // DataTable has a numeric column that starts at zero.
            return cDatos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleentrega.codarticulo and p.codempresa=detalleentrega.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente,totalsindesc      FROM detalleentrega where  codentrega= " + codentrega.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        public bool ExisteReg(int registro, string codentrega, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // codentrega arrives as text here and is compared as a quoted literal. The method
            // returns true when that registro already exists in the delivery.
            DataRow dr = cDatos.RegistroTabla(@"select isnull(count(*),0) as cantreg FROM detalleentrega where registro=" + registro.ToString() + @" and codentrega='" + Escapar(codentrega) + "' and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public void Agregar()
        {
            DBDatos cDatos = new DBDatos();
            // Inserts the line from the fields. Doubles are written with ToString and a
            // comma-to-dot replace, so 3,75 from a comma-decimal culture reaches the SQL as 3.75.
            // A duplicate key is left to the database.
            string sql = @"insert into detalleentrega(codarticulo,cantidad,precio,total,registro,codentrega,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente) values('" + Escapar(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodentrega.ToString() + "," + pcodempresa.ToString() + ",'" + Escapar(pcodalmacen) + "','" + Escapar(pcodmedida) + "','" + Escapar(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Escapar(ptipoorigen) + "'," +pnroorigen.ToString() + ","+prenglonorigen.ToString()+ ","+ppendiente.ToString().Replace(",", ".") + ")";
            cDatos.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            DBDatos cDatos = new DBDatos();
            // The row is matched by the object's registro, codentrega and codempresa, which are
            // also written in the SET. Changing them beforehand therefore aims the update at a
            // different row.
            string sql = @"update detalleentrega set codarticulo='" + Escapar(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",precio=" + pprecio.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codentrega=" + pcodentrega.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Escapar(pcodalmacen) + "',codmedida='" + Escapar(pcodmedida) + "' ,codimp='" + Escapar(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + ptotalsindesc.ToString().Replace(",", ".") + " ,tipoorigen='"+Escapar(ptipoorigen)+"' ,nroorigen="+pnroorigen.ToString()+",renglonorigen='"+prenglonorigen.ToString()+"'    where registro=" + pregistro.ToString() + " and codentrega=" + pcodentrega.ToString() + " and codempresa=" + pcodempresa.ToString();
            cDatos.ActualizarTabla(sql);
        }

        public void Eliminar(int codentrega, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Deletes every line of the delivery in one statement, rather than a single registro.
            string sql = "Delete detalleentrega where codentrega=" + codentrega.ToString() + " and codempresa=" + codempresa.ToString();
            cDatos.ActualizarTabla(sql);
        }
    }
}
