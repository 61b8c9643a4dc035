/*
 * Maps one line of the DetalleOrden2 table, keyed by registro, codorden2 and codempresa, to an
 * object whose public properties wrap private fields, and offers queries over all lines of one
 * order. The keyed constructor loads a line, Agregar and AgregarM insert the fields with different
 * column sets, and Modificar updates the line found by the key fields. The list readers return
 * DataTables ordered by registro, with the article name looked up from articulo. AgregarAux and
 * ObtenerTodos_Aux keep extra attributes in detalleordenAux2, joined back by order, company and
 * registro, and each method builds its SQL text by concatenation through its own DBDatos.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class DetalleOrden2
    {
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private double ptotal;
        private int pregistro;
        /// <summary>
        /// With pregistro and pcodempresa this is the key used by the keyed constructor, Modificar
        /// and ExisteReg.
        /// </summary>
        private int pcodorden2;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodimp;
        private double pporcdescuento;
        private int pcodempresa;
        private string ptipoorigen;
        private int pnroorigen;
        private int prenglonorigen;
        private double ppendiente;
        private double pvalorsec;
        private double pcontenidosec;
        private string pcodmedidasec;
        private double pcantidadsec;
        private double pcostosec;
        private double ptotalsec;
        private string pcodproveedor;
        private System.DateTime pfecha;
        private string ptipodoc;
        private int pnrodoc;
        private double pcostoiva;
        private double ptotaliva;
        /// <summary>
        /// Holds 1901-01-01 when the stored caducidad is empty or the line was not found. AgregarM
        /// writes it as yyyyMMdd.
        /// </summary>
        private System.DateTime pcaducidad;
        private string plote;
        private int pbonificacion;
        private string pcodigoprov;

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
        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public int codorden2
        {
            get { return pcodorden2; }
            set { pcodorden2 = value; }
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
        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp = value; }
        }
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string tipoorigen
        {
            get { return ptipoorigen; }
            set { ptipoorigen = value; }
        }
        public int nroorigen
        {
            get { return pnroorigen; }
            set { pnroorigen = value; }
        }
        public int renglonorigen
        {
            get { return prenglonorigen; }
            set { prenglonorigen = value; }
        }
        public double pendiente
        {
            get { return ppendiente; }
            set { ppendiente = value; }
        }
        public double valorsec
        {
            get { return pvalorsec; }
            set { pvalorsec = value; }
        }
        public double contenidosec
        {
            get { return pcontenidosec; }
            set { pcontenidosec = value; }
        }
        public string codmedidasec
        {
            get { return pcodmedidasec; }
            set { pcodmedidasec = value; }
        }
        public double cantidadsec
        {
            get { return pcantidadsec; }
            set { pcantidadsec = value; }
        }
        public double costosec
        {
            get { return pcostosec; }
            set { pcostosec = value; }
        }
        public double totalsec
        {
            get { return ptotalsec; }
            set { ptotalsec = value; }
        }
        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }
        public System.DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }
        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }
        public int nrodoc
        {
            get { return pnrodoc; }
            set { pnrodoc = value; }
        }
        public double costoiva
        {
            get { return pcostoiva; }
            set { pcostoiva = value; }
        }
        public double totaliva
        {
            get { return ptotaliva; }
            set { ptotaliva = value; }
        }
        public string lote
        {
            get { return plote; }
            set { plote = value; }
        }
        public System.DateTime caducidad
        {
            get { return pcaducidad; }
            set { pcaducidad = value; }
        }
        public int bonificacion
        {
            get { return pbonificacion; }
            set { pbonificacion = value; }
        }
        public string codigoprov
        {
            get { return pcodigoprov; }
            set { pcodigoprov = value; }
        }

        /// <summary>
        /// Declared apart from the other fields but handled like them: the keyed constructor loads
        /// it and Agregar and AgregarM write it, while Modificar leaves the stored centro as it is.
        /// </summary>
        string pcentro;
        public string centro
        {
            get { return pcentro; }
            set { pcentro = value; }
        }

        /// <summary>
        /// Leaves every field at its CLR default: null strings, zeros and DateTime.MinValue for
        /// fecha and caducidad. On insert, Comillas turns the null strings into ''.
        /// </summary>
        public DetalleOrden2()
        {

        }
        /// <summary>
        /// Loads the line with the given key. Each number is read by formatting the column with
        /// ToString and parsing it back with double.Parse or int.Parse under the current culture. A
        /// NULL numeric column formats as an empty string and makes Parse throw a FormatException.
        /// </summary>
        public DetalleOrden2(int registro, int codorden, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataRow dr;
            dr = d.RegistroTabla(@"SELECT codarticulo,cantidad,costo,total,registro,codorden2,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,costoiva,totaliva,caducidad,lote,bonificacion,codigoprov,centro  FROM DetalleOrden2 where registro=" + registro.ToString() + "  and codorden2=" + codorden.ToString() + " and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                pcodarticulo = dr["codarticulo"].ToString();
                pcodigoprov =  dr["codigoprov"].ToString();
                pcantidad = double.Parse(dr["cantidad"].ToString());
                pcosto = double.Parse(dr["costo"].ToString());
                ptotal = double.Parse(dr["total"].ToString());
                pporcdescuento =  double.Parse(dr["porcdescuento"].ToString());
                // The key fields are taken from the arguments; the WHERE clause guarantees they
                // match the row.
                pregistro = registro;
                pcodempresa = codempresa;
                pcodorden2 = codorden;
                pcodmedida = dr["codmedida"].ToString();
                this.pcentro = dr["centro"].ToString();
                pcodalmacen = dr["codalmacen"].ToString();
                pcodimp = dr["codimp"].ToString();
                ptipoorigen =  dr["tipoorigen"].ToString();
                pnroorigen =  int.Parse(dr["nroorigen"].ToString());
                prenglonorigen = int.Parse(dr["renglonorigen"].ToString());
                ppendiente =  double.Parse(dr["pendiente"].ToString());
                pvalorsec =  double.Parse(dr["valorsec"].ToString());
                pcontenidosec =  double.Parse(dr["contenidosec"].ToString());
                pcodmedidasec =  dr["codmedidasec"].ToString();
                pcantidadsec =  double.Parse(dr["cantidadsec"].ToString());
                pcostosec =  double.Parse(dr["costosec"].ToString());
                ptotalsec =  double.Parse(dr["totalsec"].ToString());
                pcostoiva = double.Parse(dr["costoiva"].ToString());
                ptotaliva = double.Parse(dr["totaliva"].ToString());

                // A NULL caducidad formats as an empty string and is replaced by 1901-01-01. Day
                // and month are both 01, so the parse gives that date whichever order the current
                // culture uses.
                if (dr["caducidad"].ToString() == "")
                    pcaducidad = Convert.ToDateTime("01/01/1901");
                else
                    pcaducidad = Convert.ToDateTime(dr["caducidad"].ToString());
                plote = dr["lote"].ToString() ;
                pbonificacion = int.Parse(dr["bonificacion"].ToString());


            }
            else
            {
                // With no matching line, strings become empty and numbers zero, the key fields
                // included, so the requested key is not kept. Fields not listed here, such as
                // costoiva, totaliva and fecha, keep their CLR defaults.
                pcodarticulo = "";
                pcodigoprov = "";
                pcantidad = 0;
                pcosto = 0;
                ptotal = 0;
                pporcdescuento = 0;
                pregistro = 0;
                pcodempresa = 0;
                pcodorden2 = 0;
                pcodmedida = ""; this.pcentro = ""; pcodalmacen = ""; pcodimp = ""; ptipoorigen = ""; pnroorigen = 0; prenglonorigen = 0;
                ppendiente = 0; pvalorsec = 0; pcontenidosec = 0; pcodmedidasec = ""; pcantidadsec = 0; pcostosec = 0; ptotalsec = 0;
                pcaducidad = Convert.ToDateTime("01/01/1901");
                plote = "";
                pbonificacion = 0;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal, e.g. a'b becomes
        /// a''b. Null maps to an empty string.
        /// </summary>
        private static string Comillas(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Counts the lines of one order. COUNT(*) always yields one row, so an order with no lines
        /// gives 0 rather than a missing row.
        /// </summary>
        public int CantReg(int codorden, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataRow dr;
            dr = d.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleOrden2 where codorden2=" + codorden.ToString() + " and codempresa=" + codempresa.ToString());
            return int.Parse(dr["cantreg"].ToString());
        }
        /// <summary>
        /// Lists every line of one order by registro. nombrearticulo comes from a correlated
        /// subquery on articulo matched by article and company; TOP 1 keeps the first match and a
        /// missing article gives NULL. caducidad, lote, bonificacion and centro are not returned.
        /// </summary>
        public DataTable ObtenerTodos(int codorden, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataTable dt;
            dt = d.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleOrden2.codarticulo and p.codempresa=DetalleOrden2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov FROM DetalleOrden2 where  codorden2= " + codorden.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dt;
        }

        /// <summary>
        /// Same as ObtenerTodos, plus the extra attributes from detalleordenAux2. The join matches
        /// on order, company and registro. A line with no aux row gets empty strings for those attributes
        /// through isnull. caducidad is returned as dd/MM/yyyy text, not as a date.
        /// </summary>
        public DataTable ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataTable dt;
            // DetalleOrden2.registro is qualified in the select list, the WHERE, the join and the
            // ORDER BY because detalleordenAux2 has a registro column too.
            dt = d.DatosTabla(@"SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleOrden2.codarticulo and p.codempresa=DetalleOrden2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,DetalleOrden2.registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov,centro,lote,FORMAT(caducidad, 'dd/MM/yyyy') AS caducidad, isnull(gramo,'') as gramo,isnull(talla,'') as talla,isnull(certificacion,'') as certificacion,isnull(piscina,'') as piscina  FROM DetalleOrden2  left join detalleordenAux2 on DetalleOrden2.codorden2=detalleordenAux2.codorden and DetalleOrden2.codempresa=detalleordenAux2.codempresa and DetalleOrden2.registro=detalleordenAux2.registro   where DetalleOrden2.codorden2= " + codcompra.ToString() + "  and DetalleOrden2.codempresa=" + codempresa.ToString() + " order by DetalleOrden2.registro");
            return dt;
        }
        /// <summary>
        /// Unlike ObtenerTodos, this returns caducidad as stored, lote and bonificacion, and leaves
        /// out costoiva, totaliva and codigoprov.
        /// </summary>
        public DataTable ObtenerTodosM(int codorden, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataTable dt;
            // This filters on codorden2, like the other readers.
            dt = d.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleOrden2.codarticulo and p.codempresa=DetalleOrden2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,caducidad,lote,bonificacion FROM DetalleOrden2 where  codorden2= " + codorden.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dt;
        }

        /// <summary>
        /// Each returned line carries a seleccion column of type decimal(18,4) and a pendiente
        /// column. Both are set to 0 in the query, whatever pendiente holds in the table, so every
        /// row starts at zero.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codorden, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataTable dt;
            dt = d.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleOrden2.codarticulo and p.codempresa=DetalleOrden2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,'pendiente'=0 FROM DetalleOrden2 where  codorden2= " + codorden.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dt;
        }
        /// <summary>
        /// Returns true when at least one line has this registro in the given order and company.
        /// codorden arrives as text and is placed inside quotes after Comillas, while the other
        /// methods take the order as an int.
        /// </summary>
        public bool ExisteReg(int registro, string codorden, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            DataRow dr;
            dr = d.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleOrden2 where registro=" + registro.ToString() + " and codorden2='" + Comillas(codorden) + "' and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Inserts the core columns plus costoiva, totaliva and centro. The sec values, caducidad,
        /// lote, codigoprov and bonificacion are not in this column list, so the table supplies
        /// whatever it gives omitted columns. Each double has its comma replaced by a point; for
        /// example, a cantidad of 2,5 under a comma culture goes out as 2.5.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;
            sql = "insert into DetalleOrden2(codarticulo,cantidad,costo,total,registro,codorden2,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,costoiva,totaliva,centro) values('" + Comillas(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodorden2.ToString() + "," + pcodempresa.ToString() + ",'" + Comillas(pcodalmacen) + "','" + Comillas(pcodmedida) + "','" + Comillas(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Comillas(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pcostoiva.ToString().Replace(",", ".") + "," + ptotaliva.ToString().Replace(",", ".") + ",'" + Comillas(pcentro) + "')";
            d.ActualizarTabla(sql);
        }

        /// <summary>
        /// Stores the extra attributes for one line. ObtenerTodos_Aux reads them back, joining on
        /// order, company and registro.
        /// </summary>
        public void AgregarAux(int codorden, int codempresa, int registro, string gramo, string talla, string certificacion, string piscina)
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;
            // Every text attribute goes through Comillas, so a null argument is stored as ''.
            sql = "insert into detalleordenAux2(codorden,codempresa,registro,gramo,talla,certificacion,piscina) values(" + codorden.ToString() + "," + codempresa.ToString() + "," + registro.ToString() + ",'" + Comillas(gramo) + "','" + Comillas(talla) + "','" + Comillas(certificacion) + "','" + Comillas(piscina) + "')";
            d.ActualizarTabla(sql);
        }

        /// <summary>
        /// Inserts the full column set plus data passed by the caller: fecemis2 from the parameter,
        /// estado, usuario, and codcliente2 into codproveedor2. Dates go out as yyyyMMdd, which SQL
        /// Server reads the same under any language setting. A caducidad never set is
        /// DateTime.MinValue and goes out as 00010101. bonificacion is not written.
        /// </summary>
        public void AgregarM(DateTime fecemis2 , string estado, string usuario, string codcliente2)
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;

            sql = "insert into DetalleOrden2(codarticulo, cantidad, costo, total, registro, codorden2, " +
                "codempresa, codalmacen, codmedida, codimp, porcdescuento, tipoorigen, nroorigen, renglonorigen, pendiente," +
                "valorsec, contenidosec, codmedidasec, cantidadsec, costosec, totalsec, costoiva, totaliva, caducidad, lote,codigoprov," +
                "fecemis2, fechainc2, estado, usuario, codproveedor2,centro) "
                + " values('" + Comillas(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + 
                "," + pregistro.ToString() + "," + pcodorden2.ToString() + "," + pcodempresa.ToString() + ",'" + Comillas(pcodalmacen) + "','" + Comillas(pcodmedida) 
                + "','" + Comillas(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Comillas(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") 
                + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + 
                ",'" + Comillas(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + pcostosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + 
                "," + pcostoiva.ToString().Replace(",", ".") + "," + ptotaliva.ToString().Replace(",", ".") + ",'" + pcaducidad.ToString("yyyyMMdd") + 
                "','" + Comillas(plote) + "','" + Comillas(pcodigoprov) + "','" + fecemis2.ToString("yyyyMMdd") + "',isnull((select fechainc from ORDEN2 where codempresa="+pcodempresa.ToString() +" and codorden2 ="+ pcodorden2.ToString()+  " ),getdate()),'" + Comillas(estado) + "','"+Comillas(usuario)+"','"+ Comillas(codcliente2)+"','" + Comillas(pcentro) + "')";


            d.ActualizarTabla(sql);
        }

        /// <summary>
        /// Updates the line found by the key fields. The key columns are also assigned, but with
        /// the same values the WHERE uses, so the line keeps its key. pendiente, the sec values,
        /// costoiva, totaliva, caducidad, lote, codigoprov and centro stay as stored.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;
            sql = "update DetalleOrden2 set codarticulo='" + Comillas(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codorden2=" + pcodorden2.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Comillas(pcodalmacen) + "',codmedida='" + Comillas(pcodmedida) + "' ,codimp='" + Comillas(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ",tipoorigen='" + Comillas(ptipoorigen) + "',nroorigen=" + pnroorigen.ToString() + ",renglonorigen='" + prenglonorigen.ToString() + "' where registro=" + pregistro.ToString() + " and codorden2=" + pcodorden2.ToString() + " and codempresa=" + pcodempresa.ToString();
            d.ActualizarTabla(sql);
        }
        
        /// <summary>
        /// Deletes every line of the given order and company, whatever registro this object holds.
        /// </summary>
        public void Eliminar(int codorden, int codempresa)
        {
            DBAccess.DBDatos d = new DBDatos();
            string sql;
            sql = "Delete DetalleOrden2 where codorden2=" + codorden.ToString() + " and codempresa=" + codempresa.ToString();
            d.ActualizarTabla(sql);
        }
    }
}
