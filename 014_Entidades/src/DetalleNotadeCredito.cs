/*
 * Maps one credit-note line of detallenotadecredito onto an object and back, sending each
 * statement as concatenated SQL through a new DBDatos on every call. The keyed constructor loads
 * one line by registro, note code and company, and Agregar and Modificar write the fields back.
 * CantReg, the two list methods, ExisteReg and Eliminar use only their arguments. Besides
 * quantity, price and total, a line keeps a discount percentage and amount, the pre-discount
 * total, a pending amount, and an origin made of tipoorigen, nroorigen and renglonorigen.
 */
using System;
using System.Data;
using DBAccess;
namespace Entidades
{
    public class DetalleNotadeCredito
    {
        private string pcodarticulo;
        private double pcantidad;
        private double pprecio;
        private double ptotal;
        private int pregistro;
        private int pcodnotadecredito;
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
        public string codarticulo { set { pcodarticulo = value; }
            get { return pcodarticulo; } }
        public double cantidad { set { pcantidad = value; }
            get { return pcantidad; } }
        public double precio { set { pprecio = value; }
            get { return pprecio; } }
        public double total { set { ptotal = value; }
            get { return ptotal; } }
        public int registro { set { pregistro = value; }
            get { return pregistro; } }
        public int codnotadecredito { set { pcodnotadecredito = value; }
            get { return pcodnotadecredito; } }
        public string codmedida { set { pcodmedida = value; }
            get { return pcodmedida; } }
        public string codalmacen { set { pcodalmacen = value; }
            get { return pcodalmacen; } }
        public string codimp { set { pcodimp = value; }
            get { return pcodimp; } }
        public double porcdescuento { set { pporcdescuento = value; }
            get { return pporcdescuento; } }
        public double descuento { set { pdescuento = value; }
            get { return pdescuento; } }
        public double totalsindesc { set { ptotalsindesc = value; }
            get { return ptotalsindesc; } }
        public int codempresa { set { pcodempresa = value; }
            get { return pcodempresa; } }
        public string tipoorigen { get { return ptipoorigen; } set { ptipoorigen = value; } }
        public int nroorigen { get { return pnroorigen; } set { pnroorigen = value; } }
        public int renglonorigen { get { return prenglonorigen; } set { prenglonorigen = value; } }
        public double pendiente { get { return ppendiente; } set { ppendiente = value; } }
        /// <summary>
        /// Doubles each apostrophe so text fits inside a single-quoted SQL literal, and writes a
        /// null as empty text.
        /// </summary>
        private static string Texto(string valor) { return valor == null ? "" : valor.Replace("'", "''"); }
        public DetalleNotadeCredito() { }
        /// <summary>
        /// Reads the line matching all three keys. A missing row resets the fields instead of
        /// throwing, so registro 0 and an empty codarticulo mark a miss.
        /// </summary>
        public DetalleNotadeCredito(int registro, int codnotadecredito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            DataRow fila = dbdatos.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,codnotadecredito,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente FROM detallenotadecredito where registro=" + registro.ToString() + "  and codnotadecredito=" + codnotadecredito.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (fila != null)
            {
                // The key fields are copied from the arguments, which equal the row's because the
                // WHERE clause matched on them. The doubles are parsed from the column text under
                // the current culture, so a NULL number, read as empty text, makes double.Parse
                // throw.
                pcodarticulo = fila["codarticulo"].ToString(); pcantidad = double.Parse(fila["cantidad"].ToString()); pprecio = double.Parse(fila["precio"].ToString()); ptotal = double.Parse(fila["total"].ToString()); pporcdescuento = double.Parse(fila["porcdescuento"].ToString()); pregistro = registro; pcodempresa = codempresa; pcodnotadecredito = codnotadecredito; pcodmedida = fila["codmedida"].ToString();
                pdescuento = double.Parse(fila["descuento"].ToString()); ptotalsindesc = double.Parse(fila["totalsindesc"].ToString());
                pcodalmacen = fila["codalmacen"].ToString(); pcodimp = fila["codimp"].ToString(); ptipoorigen = fila["tipoorigen"].ToString(); pnroorigen = int.Parse(fila["nroorigen"].ToString()); prenglonorigen = int.Parse(fila["renglonorigen"].ToString()); ppendiente = double.Parse(fila["pendiente"].ToString());
            }
            else
            {
                // descuento and totalsindesc are not listed here, but on a freshly built object
                // they already hold 0 as double defaults.
                pcodarticulo = ""; pcantidad = 0; pprecio = 0; ptotal = 0; pporcdescuento = 0; pregistro = 0; pcodempresa = 0; pcodnotadecredito = 0; pcodmedida = ""; pcodalmacen = ""; pcodimp = ""; ptipoorigen = ""; pnroorigen = 0; prenglonorigen = 0; ppendiente = 0;
            }
        }
        public int CantReg(int codnotadecredito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos(); DataRow fila;
            // count(*) gives 0 for a note with no lines, so the row always has a cantreg value to
            // parse.
            fila = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallenotadecredito where codnotadecredito=" + codnotadecredito.ToString() + " and codempresa=" + codempresa.ToString() + "");
            return int.Parse(fila["cantreg"].ToString());
        }
        public DataTable ObtenerTodos(int codnotadecredito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            // Returns every stored column the editor needs, plus the article name from the first
            // article row with the same code and company, ordered by registro. nombrearticulo is
            // NULL when no article matches.
            return dbdatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallenotadecredito.codarticulo and p.codempresa=detallenotadecredito.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,totalsindesc    FROM detallenotadecredito where  codnotadecredito= " + codnotadecredito.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        public DataTable ObtenerTodosParaBuscar(int codnotadecredito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            // Returns the same lines with registro first and a seleccion column that starts at 0
            // with four decimals on every row. The origin columns and totalsindesc are left out.
            return dbdatos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallenotadecredito.codarticulo and p.codempresa=detallenotadecredito.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente FROM detallenotadecredito where  codnotadecredito= " + codnotadecredito.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        public bool ExisteReg(int registro, string codnotadecredito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos(); DataRow fila; int cantReg;
            // The note code is taken as text, escaped and quoted. Any count above 0 returns true,
            // including a key stored more than once.
            fila = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallenotadecredito where registro=" + registro.ToString() + " and codnotadecredito='" + Texto(codnotadecredito) + "' and codempresa=" + codempresa.ToString() + "");
            cantReg = int.Parse(fila["cantreg"].ToString());
            if (cantReg > 0) { return true; } else { return false; }
        }
        public void Agregar()
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // Each double goes through ToString with any comma swapped for a dot, so 3,75 under a
            // comma culture reaches SQL as 3.75. The values follow the column list in the same
            // order, ending with pendiente.
            strSQL = "insert into detallenotadecredito(codarticulo,cantidad,precio,total,registro,codnotadecredito,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente) values('" + Texto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodnotadecredito.ToString() + "," + pcodempresa.ToString() + ",'" + Texto(pcodalmacen) + "','" + Texto(pcodmedida) + "','" + Texto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Texto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ")";
            dbdatos.ActualizarTabla(strSQL);
        }
        public void Modificar()
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // The WHERE clause uses the current registro, note code and company, the same values
            // the SET clause writes back, so these fields pick the row to update. pendiente is not
            // among the columns written and keeps its stored value.
            strSQL = "update detallenotadecredito set codarticulo='" + Texto(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",precio=" + pprecio.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codnotadecredito=" + pcodnotadecredito.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Texto(pcodalmacen) + "',codmedida='" + Texto(pcodmedida) + "' ,codimp='" + Texto(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + ptotalsindesc.ToString().Replace(",", ".") + " ,tipoorigen='" + Texto(ptipoorigen) + "' ,nroorigen=" + pnroorigen.ToString() + ",renglonorigen='" + prenglonorigen.ToString() + "'    where registro=" + pregistro.ToString() + " and codnotadecredito=" + pcodnotadecredito.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            dbdatos.ActualizarTabla(strSQL);
        }
        public void Eliminar(int codnotadecredito, int codempresa)
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // Removes all lines of the note for the company at once, whatever their registro.
            strSQL = "Delete detallenotadecredito where codnotadecredito=" + codnotadecredito.ToString() + " and codempresa=" + codempresa.ToString() + "";
            dbdatos.ActualizarTabla(strSQL);
        }
    }
}
