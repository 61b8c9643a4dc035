/*
 * Maps rows of the detalleorden table to objects and back, where one instance holds one order line
 * keyed by registro, codorden and codempresa. The three-argument constructor loads a line through
 * DBDatos.RegistroTabla. Agregar, AgregarM and Modificar write the fields out as SQL text built by
 * concatenation, with strings passed through Texto and decimal commas in doubles turned into
 * points. The ObtenerTodos family returns a whole order as a DataTable. Setting properties changes
 * nothing in the database until a write method runs, and AgregarAux writes the matching aux row in
 * a separate call.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// One order line held in memory; the write methods read the private fields directly, so
    /// whatever was last set through a property is what gets stored.
    /// </summary>
    public class DetalleOrden
    {
        /// <summary>
        /// Each field backs the property with the same name minus the leading p.
        /// </summary>
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private double ptotal;
        private int pregistro;
        private int pcodorden;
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
        private DateTime pfecha;
        private string ptipodoc;
        private int pnrodoc;
        private double pcostoiva;
        private double ptotaliva;
        /// <summary>
        /// Holds a parsed date or the fixed placeholder date set by the constructor; AgregarM
        /// writes it out as yyyyMMdd.
        /// </summary>
        private DateTime pcaducidad;
        private string plote;
        private int pbonificacion;
        private string pcodigoprov;
        private string pcentro;
        /// <summary>
        /// These two start empty, and their properties also turn null into empty, so AgregarM gets
        /// a non-null string from them unless the field is changed some other way.
        /// </summary>
        private string pdescripciondetalle = "";
        private string pcodvendedordetalle = "";
        /// <summary>
        /// Written by AgregarM as 1 or 0; ObtenerTodos_Aux reads it back to decide which
        /// description a line shows.
        /// </summary>
        private bool pespp = false;
        #region Propiedades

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
        public int codorden
        {
            get { return pcodorden; }
            set { pcodorden = value; }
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
        public DateTime fecha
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
        public DateTime caducidad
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
        public string centro
        {
            get { return pcentro; }
            set { pcentro = value; }
        }
        /// <summary>
        /// Both accessors coalesce null to "", so reading this property never yields null even
        /// after assigning null.
        /// </summary>
        public string descripciondetalle
        {
            get { return pdescripciondetalle ?? ""; }
            set { pdescripciondetalle = value ?? ""; }
        }
        /// <summary>
        /// When true, ObtenerTodos_Aux shows descripciondetalle in place of the article name for
        /// this line.
        /// </summary>
        public bool espp
        {
            get { return pespp; }
            set { pespp = value; }
        }
        /// <summary>
        /// Same null-to-empty rule as descripciondetalle on both get and set.
        /// </summary>
        public string codvendedordetalle
        {
            get { return pcodvendedordetalle ?? ""; }
            set { pcodvendedordetalle = value ?? ""; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every field at its type default, apart from the two strings and espp initialised
        /// above; callers fill the properties before Agregar or AgregarM.
        /// </summary>
        public DetalleOrden()
        {

        }
        /// <summary>
        /// Loads one line by its three-part key and fills the fields from the returned row, or
        /// resets them when nothing matches.
        /// </summary>
        public DetalleOrden(int registro, int codorden, int codempresa)
        {
            DBDatos datos = new DBDatos();
			// The key values are integers, so they are concatenated straight into the WHERE clause
			// without quotes.
			DataRow fila = datos.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,codorden,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,costoiva,totaliva,caducidad,lote,bonificacion,codigoprov,centro  FROM detalleorden where registro=" + registro + "  and codorden=" + codorden + " and codempresa=" + codempresa + "");
            // The null check shows that RegistroTabla hands back null when no row matched; that
            // case runs the else branch below.
            if (fila != null)
            {
					// codproveedor, fecha, tipodoc, nrodoc, descripciondetalle, espp and
					// codvendedordetalle are not loaded here.
					pcodarticulo = fila["codarticulo"].ToString();
					pcodigoprov = fila["codigoprov"].ToString();
					// Numbers are parsed from the column text with the current culture, so these
					// numeric columns must hold a value: a NULL gives empty text, which
					// double.Parse cannot read.
					pcantidad = double.Parse(fila["cantidad"].ToString());
					pcosto = double.Parse(fila["costo"].ToString());
                    ptotal = double.Parse(fila["total"].ToString());
                    pporcdescuento = double.Parse(fila["porcdescuento"].ToString());
					// The key fields come from the arguments rather than the row; they are equal
					// because the WHERE clause filtered on exactly these values.
					pregistro = registro;
					pcodempresa = codempresa;
					pcodorden = codorden;
					pcodmedida = fila["codmedida"].ToString();
					pcentro = fila["centro"].ToString();
					pcodalmacen = fila["codalmacen"].ToString();
					pcodimp = fila["codimp"].ToString();
					ptipoorigen = fila["tipoorigen"].ToString();
					pnroorigen = int.Parse(fila["nroorigen"].ToString());
					prenglonorigen = int.Parse(fila["renglonorigen"].ToString());
					ppendiente = double.Parse(fila["pendiente"].ToString());
                    pvalorsec = double.Parse(fila["valorsec"].ToString());
                    pcontenidosec = double.Parse(fila["contenidosec"].ToString());
                    pcodmedidasec = fila["codmedidasec"].ToString();
                    pcantidadsec = double.Parse(fila["cantidadsec"].ToString());
                    pcostosec = double.Parse(fila["costosec"].ToString());
                    ptotalsec = double.Parse(fila["totalsec"].ToString());
                    pcostoiva = double.Parse(fila["costoiva"].ToString());
                    ptotaliva = double.Parse(fila["totaliva"].ToString());
                    // An empty text means a NULL caducidad; it is replaced by a fixed placeholder
                    // date so the DateTime field always holds a real value.
                    if (fila["caducidad"].ToString() == "")
                    {
                        pcaducidad = Convert.ToDateTime("01/01/1901");
                    }
                    else
                    {
                        // A non-empty value is turned back into text and reparsed with the current
                        // culture.
                        pcaducidad = Convert.ToDateTime(fila["caducidad"].ToString());
                    }                    
                    plote = fila["lote"].ToString();
                    // bonificacion is read into an int here, but none of the write methods shown
                    // stores it.
                    pbonificacion = int.Parse(fila["bonificacion"].ToString());

            }
            else
            {
					// Not-found branch: strings become "" and numbers 0, and the key fields are 0
					// rather than the argument values, so a caller can spot a missing line by
					// codarticulo being empty.
					pcodarticulo = "";
					pcodigoprov = "";
					pcantidad = 0;
					pcosto = 0;
					ptotal = 0;
					pporcdescuento = 0;
					pregistro = 0;
					pcodempresa = 0;
					pcodorden = 0;
					pcodmedida = "";
					pcentro = "";
					pcodalmacen = "";
					pcodimp = "";
					ptipoorigen = "";
					pnroorigen = 0;
					prenglonorigen = 0;
					ppendiente = 0;
                    pvalorsec = 0;
                    pcontenidosec = 0;
                    pcodmedidasec = "";
                    pcantidadsec = 0;
                    pcostosec = 0;
                    ptotalsec = 0;
                    // Uses the same placeholder as a NULL caducidad, so a missing line and an
                    // undated line look alike in this field.
                    pcaducidad = Convert.ToDateTime("01/01/1901");
                    plote = "";
                    pbonificacion = 0;
            }
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Prepares a value for use inside single quotes in SQL: null becomes "" and each quote is
        /// doubled, e.g. d'agua becomes d''agua, so the literal still ends at the closing quote the
        /// caller adds.
        /// </summary>
        private static string Texto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns how many lines the order has; count(*) gives 0 for an order with no lines, so
        /// the parsed column always holds a number.
        /// </summary>
        public int CantReg(int codorden, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleorden where codorden=" + codorden + " and codempresa=" + codempresa + "")["cantreg"].ToString());
        }
        /// <summary>
        /// One row per line, ordered by registro; nombrearticulo comes from a correlated subquery
        /// on articulo for the same company and is NULL when no article matches.
        /// </summary>
        public DataTable ObtenerTodos(int codorden, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleorden.codarticulo and p.codempresa=detalleorden.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov FROM detalleorden where  codorden= " + codorden + "  and codempresa=" + codempresa + " order by registro");
        }
        /// <summary>
        /// The codcompra argument is matched against detalleorden.codorden. Each column of the aux
        /// table is NULL for a line that has no aux row; ISNULL turns it into '', and caducidad
        /// comes back as dd/MM/yyyy text rather than a date.
        /// </summary>
        public DataTable ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Lines whose code is '_' or that have espp set show their own descripciondetalle in
            // place of the article name. The left join to detalleordenAux matches on order,
            // company and registro, so each line gets only its own aux row.
            return datos.DatosTabla("SELECT codarticulo,'nombrearticulo'=CASE WHEN detalleorden.codarticulo='_' OR ISNULL(detalleorden.espp,0)=1 THEN ISNULL(detalleorden.descripciondetalle,'')                        ELSE (select top 1 p.nombre from articulo p where p.codarticulo=detalleorden.codarticulo and p.codempresa=detalleorden.codempresa) END,codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,detalleorden.registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov,centro,lote,FORMAT(caducidad, 'dd/MM/yyyy') AS caducidad, isnull(gramo,'') as gramo,isnull(talla,'') as talla,isnull(certificacion,'') as certificacion,isnull(piscina,'') as piscina, ISNULL(detalleorden.descripciondetalle,'') AS descripciondetalle, ISNULL(detalleorden.espp,0) AS espp, ISNULL(detalleorden.codvendedordetalle,'') AS codvendedordetalle  FROM detalleorden  left join detalleordenAux on detalleorden.codorden=detalleordenAux.codorden and detalleorden.codempresa=detalleordenAux.codempresa and detalleorden.registro=detalleordenAux.registro   where detalleorden.codorden= " + codcompra + "  and detalleorden.codempresa=" + codempresa + " order by detalleorden.registro");
        }
        /// <summary>
        /// Variant of ObtenerTodos that adds caducidad, lote and bonificacion and leaves out
        /// costoiva, totaliva and codigoprov.
        /// </summary>
        public DataTable ObtenerTodosM(int codorden, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleorden.codarticulo and p.codempresa=detalleorden.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,caducidad,lote,bonificacion FROM detalleorden where  codorden= " + codorden + "  and codempresa=" + codempresa + " order by registro");
        }
        /// <summary>
        /// Rows for a selection grid: seleccion is a decimal(18,4) zero that the caller fills in,
        /// and pendiente is the constant 0 here rather than the stored column.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codorden, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleorden.codarticulo and p.codempresa=detalleorden.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,'pendiente'=0 FROM detalleorden where  codorden= " + codorden + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// codorden arrives as a string and is escaped and quoted. The result is true for any count
        /// above zero, so a key stored twice also gives true.
        /// </summary>
        public bool ExisteReg(int registro, string codorden, int codempresa)
        {
            DBDatos datos = new DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleorden where registro=" + registro + " and codorden='" + Texto(codorden) + "' and codempresa=" + codempresa + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the 18 listed columns from the fields. Secondary-unit values, caducidad, lote,
        /// codigoprov, descripciondetalle, espp and codvendedordetalle are not written here;
        /// AgregarM covers those.
        /// </summary>
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            // ToString on a double follows the current culture, so in a comma-decimal culture 12.5
            // becomes "12,5". Replace turns it into "12.5" so SQL reads one number and not two
            // values.
            string consulta = "insert into detalleorden(codarticulo,cantidad,costo,total,registro,codorden,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,costoiva,totaliva,centro) values('" + Texto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro + "," + pcodorden + "," + pcodempresa + ",'" + Texto(pcodalmacen) + "','" + Texto(pcodmedida) + "','" + Texto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Texto(ptipoorigen) + "'," + pnroorigen + "," + prenglonorigen + "," + ppendiente.ToString().Replace(",", ".") + "," + pcostoiva.ToString().Replace(",", ".") + "," + ptotaliva.ToString().Replace(",", ".") + ",'" + Texto(pcentro) + "')";
            datos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// The aux row is keyed by registro, and ObtenerTodos_Aux joins on it.
        /// </summary>
        public void AgregarAux(int codorden, int codempresa, int registro, string gramo, string talla, string certificacion, string piscina)
        {
            // Call once per line with the same codorden, codempresa and registro as its
            // detalleorden row; that triple is what the join in ObtenerTodos_Aux matches on.
            DBDatos datos = new DBDatos();
            // The four text values go through Texto, so null is stored as an empty string.
            string consulta = "insert into DetalleOrdenAux(codorden,codempresa,registro,gramo,talla,certificacion,piscina) values(" + codorden + "," + codempresa + "," + registro + ",'" + Texto(gramo) + "','" + Texto(talla) + "','" + Texto(certificacion) + "','" + Texto(piscina) + "')";
            datos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Fuller insert than Agregar: it writes every field that Agregar writes plus the
        /// secondary-unit, expiry, lot and description values. The parameters supply the columns
        /// that no field holds.
        /// </summary>
        public void AgregarM(DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            DBDatos datos = new DBDatos();
            // desc and cv are escaped the same way Texto would escape them.
            string desc = (pdescripciondetalle ?? "").Replace("'", "''");
            string cv = (pcodvendedordetalle ?? "").Replace("'", "''");
            // caducidad and fecemis2 are written as yyyyMMdd, a form SQL Server reads the same way
            // under any language setting. fechainc2 is copied from the parent ORDEN row's
            // fechainc, or getdate() when that row or value is missing. codcliente2 is stored in
            // codproveedor2.
            string consulta = "insert into detalleorden(codarticulo,cantidad,costo,total,registro,codorden,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,costoiva,totaliva,caducidad,lote,codigoprov,fecemis2,fechainc2,estado,usuario,codproveedor2,centro,descripciondetalle,espp,codvendedordetalle) values('" + Texto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro + "," + pcodorden + "," + pcodempresa + ",'" + Texto(pcodalmacen) + "','" + Texto(pcodmedida) + "','" + Texto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Texto(ptipoorigen) + "'," + pnroorigen + "," + prenglonorigen + "," + ppendiente.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + ",'" + Texto(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + pcostosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + "," + pcostoiva.ToString().Replace(",", ".") + "," + ptotaliva.ToString().Replace(",", ".") + ",'" + pcaducidad.ToString("yyyyMMdd") + "','" + Texto(plote) + "','" + Texto(pcodigoprov) + "','" + fecemis2.ToString("yyyyMMdd") + "',isnull((select fechainc from ORDEN where codempresa=" + pcodempresa + " and codorden =" + pcodorden + "),getdate()),'" + Texto(estado) + "','" + Texto(usuario) + "','" + Texto(codcliente2) + "','" + Texto(pcentro) + "','" + desc + "'," + (pespp ? "1" : "0") + ",'" + cv + "')";
            datos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Rewrites one existing line, found by the key in the fields. Columns not listed, such as
        /// pendiente, costoiva, totaliva, the secondary-unit values, caducidad, lote and centro,
        /// keep their stored values. If no row matches, nothing changes.
        /// </summary>
        public void Modificar()
        {
            DBDatos datos = new DBDatos();
            // registro, codorden and codempresa are set to the same values used in the WHERE
            // clause, so the key of the row stays the same.
            string consulta = "update detalleorden set codarticulo='" + Texto(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro + ",codorden=" + pcodorden + ",codempresa=" + pcodempresa + ",codalmacen='" + Texto(pcodalmacen) + "',codmedida='" + Texto(pcodmedida) + "' ,codimp='" + Texto(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ",tipoorigen='" + Texto(ptipoorigen) + "' ,nroorigen=" + pnroorigen + ",renglonorigen='" + prenglonorigen + "' where registro=" + pregistro + " and codorden=" + pcodorden + " and codempresa=" + pcodempresa + "";
            datos.ActualizarTabla(consulta);
        }
        /// <summary>
        /// Deletes every line of the given order for that company, not a single registro.
        /// </summary>
        public void Eliminar(int codorden, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string consulta = "Delete detalleorden where codorden=" + codorden + " and codempresa=" + codempresa + "";
            datos.ActualizarTabla(consulta);
        }
        #endregion
    }
}
