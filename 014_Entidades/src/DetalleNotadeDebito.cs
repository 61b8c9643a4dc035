/*
 * Maps one debit-note line of detallenotadedebito onto an object and back, each call building
 * concatenated SQL for a fresh DBDatos. The keyed constructor loads one line by registro, note
 * code and company, and Agregar and Modificar write the fields back. The count, list, existence
 * and delete methods use only their arguments. Unlike the credit-note list, ObtenerTodos returns
 * just article, tax code and total. The search list and the stored columns match the credit-note
 * layout, including discount, pending amount and origin.
 */
using System;
using System.Data;
using DBAccess;
namespace Entidades { public class DetalleNotadeDebito {
        private string pcodarticulo; private double pcantidad; private double pprecio; private double ptotal; private int pregistro; private int pcodnotadedebito; private string pcodmedida;
        private string pcodalmacen; private string pcodimp; private double pporcdescuento; private double pdescuento; private double ptotalsindesc; private int pcodempresa;
        private string ptipoorigen; private int pnroorigen; private int prenglonorigen; private double ppendiente;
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
        public int codnotadedebito { set { pcodnotadedebito = value; }
            get { return pcodnotadedebito; } }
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
        /// Doubles apostrophes so text stays inside its quoted literal, and turns null into empty
        /// text.
        /// </summary>
        private static string Texto(string valor) { return valor == null ? "" : valor.Replace("'", "''"); }
        public DetalleNotadeDebito() { }
        /// <summary>
        /// Loads the line matching all three keys. When nothing matches, the fields are reset
        /// rather than left unset, giving registro 0 and an empty codarticulo.
        /// </summary>
        public DetalleNotadeDebito(int registro, int codnotadedebito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            DataRow fila = dbdatos.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,codnotadedebito,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente FROM detallenotadedebito where registro=" + registro.ToString() + "  and codnotadedebito=" + codnotadedebito.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (fila != null)
            {
                // Doubles are parsed from the column text under the current culture, which
                // round-trips the values written by ToString. An empty (NULL) column makes
                // double.Parse throw. registro and the other keys come from the arguments.
                pcodarticulo = fila["codarticulo"].ToString(); pcantidad = double.Parse(fila["cantidad"].ToString()); pprecio = double.Parse(fila["precio"].ToString()); ptotal = double.Parse(fila["total"].ToString()); pporcdescuento = double.Parse(fila["porcdescuento"].ToString()); pregistro = registro;
                pdescuento = double.Parse(fila["descuento"].ToString()); ptotalsindesc = double.Parse(fila["totalsindesc"].ToString());
                pcodempresa = codempresa; pcodnotadedebito = codnotadedebito; pcodmedida = fila["codmedida"].ToString(); pcodalmacen = fila["codalmacen"].ToString(); pcodimp = fila["codimp"].ToString(); ptipoorigen = fila["tipoorigen"].ToString(); pnroorigen = int.Parse(fila["nroorigen"].ToString()); prenglonorigen = int.Parse(fila["renglonorigen"].ToString()); ppendiente = double.Parse(fila["pendiente"].ToString());
            }
            else
            {
                // descuento and totalsindesc are not reset here, but a new object already holds 0
                // in both.
                pcodarticulo = ""; pcantidad = 0; pprecio = 0; ptotal = 0; pporcdescuento = 0; pregistro = 0; pcodempresa = 0; pcodnotadedebito = 0; pcodmedida = ""; pcodalmacen = ""; pcodimp = ""; ptipoorigen = ""; pnroorigen = 0; prenglonorigen = 0; ppendiente = 0;
            }
        }
        public int CantReg(int codnotadedebito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos(); DataRow fila;
            // With no lines for the note, count(*) yields 0, so int.Parse always receives a
            // number.
            fila = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallenotadedebito where codnotadedebito=" + codnotadedebito.ToString() + " and codempresa=" + codempresa.ToString() + "");
            return int.Parse(fila["cantreg"].ToString());
        }
        public DataTable ObtenerTodos(int codnotadedebito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            // Only three columns come back, ordered by registro, with no article name or
            // quantities.
            return dbdatos.DatosTabla("SELECT codarticulo,codimp,total FROM detallenotadedebito where  codnotadedebito= " + codnotadedebito.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        public DataTable ObtenerTodosParaBuscar(int codnotadedebito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            // Adds the article name from the first matching article and a seleccion column fixed
            // at 0 as decimal(18,4). Rows are ordered by registro.
            return dbdatos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallenotadedebito.codarticulo and p.codempresa=detallenotadedebito.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente FROM detallenotadedebito where  codnotadedebito= " + codnotadedebito.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        public bool ExisteReg(int registro, string codnotadedebito, int codempresa)
        {
            DBDatos dbdatos = new DBDatos(); DataRow fila; int cantReg;
            // The note code is passed as text, escaped and quoted. Any count above 0 gives true.
            fila = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallenotadedebito where registro=" + registro.ToString() + " and codnotadedebito='" + Texto(codnotadedebito) + "' and codempresa=" + codempresa.ToString() + "");
            cantReg = int.Parse(fila["cantreg"].ToString()); if (cantReg > 0) { return true; } else { return false; }
        }
        /// <summary>
        /// Writes note, article, tax code, total, registro and company, plus the line's remaining
        /// columns.
        /// </summary>
        public void Agregar()
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // The column list starts with codnotadedebito, and each value sits at the same
            // position in the values list. Doubles have any comma replaced by a dot, so 10,5 is
            // written as 10.5.
            strSQL = "insert into detallenotadedebito(codnotadedebito,codarticulo,codimp,total,registro,codempresa,cantidad,precio,codalmacen,codmedida,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente) values(" + pcodnotadedebito.ToString() + ",'" + Texto(pcodarticulo) + "','" + Texto(pcodimp) + "'," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodempresa.ToString() + "," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + ",'" + Texto(pcodalmacen) + "','" + Texto(pcodmedida) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + ",'" + Texto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ")";
            dbdatos.ActualizarTabla(strSQL);
        }
        public void Modificar()
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // The row is chosen by the current registro, note code and company, which the SET
            // clause also writes back unchanged. pendiente is not written and keeps its stored
            // value.
            strSQL = "update detallenotadedebito set codarticulo='" + Texto(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",precio=" + pprecio.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codnotadedebito=" + pcodnotadedebito.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Texto(pcodalmacen) + "',codmedida='" + Texto(pcodmedida) + "' ,codimp='" + Texto(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + ptotalsindesc.ToString().Replace(",", ".") + " ,tipoorigen='" + Texto(ptipoorigen) + "' ,nroorigen=" + pnroorigen.ToString() + ",renglonorigen='" + prenglonorigen.ToString() + "'    where registro=" + pregistro.ToString() + " and codnotadedebito=" + pcodnotadedebito.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            dbdatos.ActualizarTabla(strSQL);
        }
        public void Eliminar(int codnotadedebito, int codempresa)
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // Deletes every line of the note for the company in a single statement.
            strSQL = "Delete detallenotadedebito where codnotadedebito=" + codnotadedebito.ToString() + " and codempresa=" + codempresa.ToString() + "";
            dbdatos.ActualizarTabla(strSQL);
        }
    }
}
