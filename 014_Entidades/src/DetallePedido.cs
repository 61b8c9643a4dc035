/*
 * Maps one order line in the detallepedido table to and from an object keyed by registro,
 * codpedido and codempresa. Each method opens its own DBAccess.DBDatos, builds a SQL statement by
 * string concatenation and runs it. The keyed constructor loads one row into the properties, the
 * two list methods return all lines of an order as a DataTable, and Agregar and Modificar write
 * the current property values back. Text goes through Escapar and numbers through a comma-to-dot
 * swap so both form valid SQL literals. Eliminar works on a whole order rather than on a single
 * line.
 */
using System;
using System.Data;
using System.Linq;

namespace Entidades
{
    public class DetallePedido
    {

        private string pcodarticulo;

        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }

        private double pcantidad;

        public double cantidad
        {
            get { return pcantidad; }
            set { pcantidad = value; }
        }
        private double pprecio;

        public double precio
        {
            get { return pprecio; }
            set { pprecio = value; }
        }
        private double ptotal;

        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        /// <summary>
        /// Line number within the order. With codpedido and codempresa it forms the key used by the
        /// constructor and Modificar, and both lists are sorted by it.
        /// </summary>
        private int pregistro;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        private int pcodpedido;

        public int codpedido
        {
            get { return pcodpedido; }
            set { pcodpedido = value; }
        }

        private string pcodmedida;

        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }
        private string pcodalmacen;

        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        private string pcodimp;

        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp = value; }
        }

        private double pporcdescuento;
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }

        private double pdescuento;
        public double descuento
        {
            get { return pdescuento; }
            set { pdescuento = value; }
        }

        private double ptotalsindesc;
        public double totalsindesc
        {
            get { return ptotalsindesc; }
            set { ptotalsindesc = value; }
        }
        private int pcodempresa;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        private string ptipoorigen;
        public string tipoorigen
        {
            get { return ptipoorigen; }
            set { ptipoorigen = value; }
        }

        private int pnroorigen;
        public int nroorigen
        {
            get { return pnroorigen; }
            set { pnroorigen = value; }
        }

        private int prenglonorigen;
        public int renglonorigen
        {
            get { return prenglonorigen; }
            set { prenglonorigen = value; }
        }
        private double ppendiente;
        public double pendiente
        {
            get { return ppendiente; }
            set { ppendiente = value; }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null becomes an empty string, so a null property is stored as '' rather
        /// than NULL.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Blank instance with strings null and numbers 0; Agregar writes those null strings as
        /// empty text through Escapar.
        /// </summary>
        public DetallePedido(){}
        /// <summary>
        /// Loads one line by its full key. The null check on the returned DataRow covers a key with
        /// no matching row, which leads to the else branch.
        /// </summary>
        public DetallePedido(int registro, int codpedido, int codempresa) {

            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            DataRow dr = micon.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,codpedido,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente FROM DetallePedido where registro="+registro.ToString()+"  and codpedido="+codpedido.ToString()+" and codempresa="+codempresa.ToString()+"");

            if (dr!=null)
            {
                codarticulo = dr["codarticulo"].ToString();
                // Numeric columns are read as text and parsed with the current culture. A NULL
                // column gives empty text, and double.Parse then throws FormatException, so these
                // columns must hold values.
                cantidad = double.Parse(dr["cantidad"].ToString());
                precio = double.Parse(dr["precio"].ToString());
                total = double.Parse(dr["total"].ToString());
                porcdescuento = double.Parse(dr["porcdescuento"].ToString());
                descuento = double.Parse(dr["descuento"].ToString());
                totalsindesc = double.Parse(dr["totalsindesc"].ToString());
                // The key fields come from the arguments rather than from the row; they match,
                // because the query filters on them.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codpedido = codpedido;
                codmedida = dr["codmedida"].ToString();
                codalmacen = dr["codalmacen"].ToString();
                codimp = dr["codimp"].ToString();

            // The origin fields are filled from the row as well; nroorigen and renglonorigen go
            // through int.Parse, so they must hold whole numbers.
            tipoorigen= dr["tipoorigen"].ToString(); 
            nroorigen= int.Parse( dr["nroorigen"].ToString()); 
            renglonorigen= int.Parse(dr["renglonorigen"].ToString());
            pendiente = double.Parse(dr["pendiente"].ToString());
            }
            else
            {
                // No row found: the strings are blanked and the key fields are set to 0 instead of
                // to the arguments passed in.
                codarticulo = "";
                cantidad = 0;
                precio = 0;
                total = 0;
                porcdescuento = 0;
                this.registro = 0;
                this.codempresa = 0;
                this.codpedido = 0;
                codmedida = "";
                codalmacen = "";
                codimp = "";
 tipoorigen= "" ;
 nroorigen= 0 ;
 renglonorigen= 0 ;
 pendiente = 0;
            }
        }
        
        public int CantReg(int codfactura, int codempresa) {

            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            int cantreg = int.Parse(micon.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallepedido where codpedido=" + codpedido.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
            return cantreg;
            
        }

        public DataTable ObtenerTodos(int codpedido,int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Returns every line of the order sorted by registro. nombrearticulo comes from a
            // correlated subquery on articulo that matches both the article code and the company,
            // and it is NULL when no article matches.
            DataTable dt = micon.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallepedido.codarticulo and p.codempresa=detallepedido.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,totalsindesc     FROM detallepedido where  codpedido= " + codpedido.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dt;
        }
        public DataTable ObtenerTodosParaBuscar(int codpedido, int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Same lines as ObtenerTodos, with registro first and without the origin fields, plus
            // a seleccion column that starts at 0 as decimal(18,4) on every row.
            DataTable dt = micon.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallepedido.codarticulo and p.codempresa=detallepedido.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente,totalsindesc    FROM detallepedido where  codpedido= " + codpedido.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dt;
        }
        public bool ExisteReg(int registro,string codpedido,int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // True when at least one row has this key; codpedido arrives as text and is sent
            // quoted.
            int cantreg = int.Parse(micon.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallepedido where registro=" + registro.ToString() + " and codpedido='" + Escapar(codpedido) + "' and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
            if (cantreg>0)
            {
                return true;
            }
            else { 
                return false;
            }
        }
        public void Agregar()
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Numbers become current-culture text with any comma swapped for a dot, so 12,5 under
            // a comma culture is written as 12.5. nroorigen and renglonorigen are ints and are
            // concatenated as is. The value order must match the column list.
            string SQL = "insert into detallepedido(codarticulo,cantidad,precio,total,registro,codpedido,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente) values('"+Escapar(codarticulo)+"',"+cantidad.ToString().Replace(",",".")+","+precio.ToString().Replace(",",".")+","+total.ToString().Replace(",",".")+","+registro.ToString()+","+codpedido.ToString()+","+codempresa.ToString()+",'"+Escapar(codalmacen)+"','"+Escapar(codmedida)+"','"+Escapar(codimp)+"',"+porcdescuento.ToString().Replace(",",".")+","+descuento.ToString().Replace(",",".")+","+totalsindesc.ToString().Replace(",",".")+",'"+Escapar(tipoorigen)+"',"+nroorigen+","+renglonorigen+","+pendiente.ToString().Replace(",",".")+")";
            micon.ActualizarTabla(SQL);
        }
        public void Modificar()
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Updates the row matched by registro, codpedido and codempresa. The set list rewrites
            // those same three columns with the same values, so the key does not move.
            string SQL = "update detallepedido set codarticulo='"+Escapar(codarticulo)+"',cantidad="+cantidad.ToString().Replace(",",".")+",precio="+precio.ToString().Replace(",",".")+",total="+total.ToString().Replace(",",".")+",registro="+registro.ToString()+",codpedido="+codpedido.ToString()+",codempresa="+codempresa.ToString()+",codalmacen='"+Escapar(codalmacen)+"',codmedida='"+Escapar(codmedida)+"' ,codimp='"+Escapar(codimp)+"' ,porcdescuento="+porcdescuento.ToString().Replace(",",".")+" ,descuento="+descuento.ToString().Replace(",",".")+" ,totalsindesc="+totalsindesc.ToString().Replace(",",".")+",tipoorigen='"+Escapar(tipoorigen)+"' ,nroorigen="+nroorigen+",renglonorigen='"+renglonorigen.ToString()+"'  where registro=" + registro.ToString() + " and codpedido=" + codpedido.ToString()+ " and codempresa="+codempresa.ToString();
            micon.ActualizarTabla(SQL);
        }
        public void Eliminar(int codpedido,int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Removes every line of the given order for that company, not only the current
            // registro; the instance properties play no part.
            string SQL = "Delete detallepedido where codpedido=" + codpedido.ToString() + " and codempresa="+codempresa.ToString();
            micon.ActualizarTabla(SQL);
        }
        
    }
}
