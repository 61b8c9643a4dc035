/*
 * Keeps one line of a purchase from the DetalleCompra2 table, keyed by registro, codcompra and
 * codempresa, in private fields behind plain properties, and moves it to and from the database
 * through DBDatos by building SQL text. The key constructor fills the fields from one row. Agregar
 * or AgregarM inserts them, and Modificar writes a subset back to the row with the same keys.
 * Eliminar, CantReg and the ObtenerTodos variants work on every line of one purchase at once.
 * ActualizarHistorial and ActualizarHistorialUltima copy the line's cost, supplier and document
 * into ArticuloCostoHistorico, using supplier, date and document fields that no query here loads,
 * so callers must set them first. Text passes through SqlTexto, and decimals are written with a
 * dot separator.
 */
using System;
using System.Linq;

using DBAccess;
using System.Data;
using System.Globalization;

namespace Entidades
{
    public class DetalleCompra2
    {
        private string pcodarticulo;
        private double pcantidad;
        /// <summary>
        /// Serves both as the line's unit cost and, in the two history updates, as the value stored
        /// in costo1.
        /// </summary>
        private double pcosto;
        private double ptotal;
        private int pregistro;
        private int pcodcompra;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodimp;
        private double pporcdescuento;
        private int pcodempresa;
        private string ptipoorigen;
        private int pnroorigen;
        private int prenglonorigen;
        /// <summary>
        /// Loaded by the key constructor and written by Agregar and AgregarM; Modificar leaves the
        /// stored column as it is.
        /// </summary>
        private double ppendiente;
        /// <summary>
        /// pvalorsec through ptotalsec are loaded by the key constructor and inserted only by
        /// AgregarM; neither Agregar nor Modificar writes them.
        /// </summary>
        private double pvalorsec;
        private double pcontenidosec;
        private string pcodmedidasec;
        private double pcantidadsec;
        private double pcostosec;
        private double ptotalsec;
        /// <summary>
        /// pcodproveedor, pfecha, ptipodoc and pnrodoc are read only by the two history updates; no
        /// query in this class fills them, so they hold whatever the caller set, or null and
        /// default values otherwise.
        /// </summary>
        private string pcodproveedor;
        private DateTime pfecha;
        private string ptipodoc;
        private int pnrodoc;
        /// <summary>
        /// pcostoiva and ptotaliva are written by Agregar, AgregarM and Modificar but are not
        /// assigned by the key constructor, so a loaded object carries zero here.
        /// </summary>
        private double pcostoiva;
        private double ptotaliva;

        /// <summary>
        /// Holds 1 January 1901 when the stored value is empty or no row is found; AgregarM and
        /// Modificar send it as yyyyMMdd text.
        /// </summary>
        private DateTime pcaducidad;

        private string plote;
        /// <summary>
        /// Loaded by the key constructor but not written by any insert or update in this class.
        /// </summary>
        private int pbonificacion;
        private string pcodigoprov;
        /// <summary>
        /// Loaded by the key constructor; only AgregarM writes it.
        /// </summary>
        private string pcentro;

        #region get_set

        public string codarticulo
        {
            get { return pcodarticulo; }
            set { this.pcodarticulo = value; }
        }

        public double cantidad
        {
            get { return pcantidad; }
            set { this.pcantidad = value; }
        }
        public double costo
        {
            get { return pcosto; }
            set { this.pcosto = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { this.ptotal = value; }
        }
        public int registro
        {
            get { return pregistro; }
            set { this.pregistro = value; }
        }
        public int codcompra
        {
            get { return pcodcompra; }
            set { this.pcodcompra = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { this.pcodmedida = value; }
        }
        public string codalmacen
        {
            get { return pcodalmacen; }
            set { this.pcodalmacen = value; }
        }
        public string codimp
        {
            get { return pcodimp; }
            set { this.pcodimp = value; }
        }
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { this.pporcdescuento = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { this.pcodempresa = value; }
        }

        public string tipoorigen
        {
            get { return ptipoorigen; }
            set { this.ptipoorigen = value; }
        }
        public int nroorigen
        {
            get { return pnroorigen; }
            set { this.pnroorigen = value; }
        }
        public int renglonorigen
        {
            get { return prenglonorigen; }
            set { this.prenglonorigen = value; }
        }
        public double pendiente
        {
            get { return ppendiente; }
            set { this.ppendiente = value; }
        }


        public double valorsec
        {
            get { return pvalorsec; }
            set { this.pvalorsec = value; }
        }
        public double contenidosec
        {
            get { return pcontenidosec; }
            set { this.pcontenidosec = value; }
        }
        public string codmedidasec
        {
            get { return pcodmedidasec; }
            set { this.pcodmedidasec = value; }
        }
        public double cantidadsec
        {
            get { return pcantidadsec; }
            set { this.pcantidadsec = value; }
        }
        public double costosec
        {
            get { return pcostosec; }
            set { this.pcostosec = value; }
        }
        public double totalsec
        {
            get { return ptotalsec; }
            set { this.ptotalsec = value; }
        }

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { this.pcodproveedor = value; }
        }

        public DateTime fecha
        {
            get { return pfecha; }
            set { this.pfecha = value; }
        }
        public string tipodoc
        {
            get { return ptipodoc; }
            set { this.ptipodoc = value; }
        }

        public int nrodoc
        {
            get { return pnrodoc; }
            set { this.pnrodoc = value; }
        }

        public double costoiva
        {
            get { return pcostoiva; }
            set { this.pcostoiva = value; }
        }

        public double totaliva
        {
            get { return ptotaliva; }
            set { this.ptotaliva = value; }
        }

        public string lote
        {
            get { return plote; }
            set { this.plote = value; }
        }

        public DateTime caducidad
        {
            get { return pcaducidad; }
            set { this.pcaducidad = value; }
        }

        public int bonificacion
        {
            get { return pbonificacion; }
            set { this.pbonificacion = value; }
        }

        public string codigoprov
        {
            get { return pcodigoprov; }
            set { this.pcodigoprov = value; }
        }

        public string centro
        {
            get { return pcentro; }
            set { this.pcentro = value; }
        }
        #endregion

        public DetalleCompra2()
        {
        }

        /// <summary>
        /// Loads one line by its three keys through RegistroTabla; a null row means no match, and
        /// then every field is reset.
        /// </summary>
        public DetalleCompra2(int registro, int codcompra, int codempresa)
        {

            DBDatos dbdatos = new DBDatos();
            DataRow consulta = dbdatos.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,costoiva,totaliva,caducidad,lote,bonificacion,codigoprov,centro  FROM DetalleCompra2 where registro=" + registro + "  and codcompra=" + codcompra + " and codempresa=" + codempresa);

            if (consulta != null)
            {
                this.pcodarticulo = consulta["codarticulo"].ToString();
                this.pcodigoprov = consulta["codigoprov"].ToString();
                // Numbers come back as text and are parsed under the current culture; a NULL
                // column gives an empty string, which double.Parse and int.Parse reject with a
                // FormatException.
                this.pcantidad = double.Parse(consulta["cantidad"].ToString());
                this.pcosto = double.Parse(consulta["costo"].ToString());
                this.ptotal = double.Parse(consulta["total"].ToString());
                this.pporcdescuento = double.Parse(consulta["porcdescuento"].ToString());
                // The keys are taken from the arguments, not from the row.
                this.pregistro = registro;
                this.pcodempresa = codempresa;
                this.pcodcompra = codcompra;
                this.pcodmedida = consulta["codmedida"].ToString();
                this.pcentro = consulta["centro"].ToString();
                this.pcodalmacen = consulta["codalmacen"].ToString();
                this.pcodimp = consulta["codimp"].ToString();
                this.ptipoorigen = consulta["tipoorigen"].ToString();
                this.pnroorigen = int.Parse(consulta["nroorigen"].ToString());
                this.prenglonorigen = int.Parse(consulta["renglonorigen"].ToString());
                this.ppendiente = double.Parse(consulta["pendiente"].ToString());
                this.pvalorsec = double.Parse(consulta["valorsec"].ToString());
                this.pcontenidosec = double.Parse(consulta["contenidosec"].ToString());
                this.pcodmedidasec = consulta["codmedidasec"].ToString();
                this.pcantidadsec = double.Parse(consulta["cantidadsec"].ToString());
                this.pcostosec = double.Parse(consulta["costosec"].ToString());
                this.ptotalsec = double.Parse(consulta["totalsec"].ToString());
                // An empty caducidad, which is what a NULL value turns into, falls back to 1
                // January 1901; day and month are both 01, so the text means that date under
                // either day-month order.
                if (consulta["caducidad"].ToString() == "")
                {
                    this.pcaducidad = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pcaducidad = Convert.ToDateTime(consulta["caducidad"].ToString());
                }
                this.plote = consulta["lote"].ToString();
                this.pbonificacion = int.Parse(consulta["bonificacion"].ToString());
            }
            else
            {
                this.pcodarticulo = "";
                this.pcodigoprov = "";
                this.pcantidad = 0;
                this.pcosto = 0;
                this.ptotal = 0;
                this.pporcdescuento = 0;
                // In the not-found branch the keys are zeroed as well, so the object no longer
                // carries the keys that were asked for.
                this.pregistro = 0;
                this.pcodempresa = 0;
                this.pcodcompra = 0;
                this.pcodmedida = "";
                this.pcentro = "";
                this.pcodalmacen = "";
                this.pcodimp = "";
                this.ptipoorigen = "";
                this.pnroorigen = 0;
                this.prenglonorigen = 0;
                this.ppendiente = 0;
                this.pvalorsec = 0;
                this.pcontenidosec = 0;
                this.pcodmedidasec = "";
                this.pcantidadsec = 0;
                this.pcostosec = 0;
                this.ptotalsec = 0;
                this.pcaducidad = Convert.ToDateTime("01/01/1901");
                this.plote = "";
                this.pbonificacion = 0;
            }
        }

        /// <summary>
        /// Counts the lines of one purchase; count(*) already yields 0 when there are no rows, and
        /// the isnull keeps that value.
        /// </summary>
        public int CantReg(int codcompra, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return int.Parse(dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleCompra2 where codcompra=" + codcompra + " and codempresa=" + codempresa)["cantreg"].ToString());
        }

        /// <summary>
        /// Returns every line of one purchase in registro order, with nombrearticulo taken from the
        /// first matching articulo2 row of the same company (NULL when there is none) and caducidad
        /// formatted by the server as dd/MM/yyyy text.
        /// </summary>
        public DataTable ObtenerTodos(int codcompra, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo2 p where p.codarticulo=DetalleCompra2.codarticulo and p.codempresa=DetalleCompra2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov,centro,lote,FORMAT(caducidad, 'dd/MM/yyyy') AS caducidad FROM DetalleCompra2 where  codcompra= " + codcompra + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// Same columns as ObtenerTodos plus gramo, talla, certificacion and piscina from
        /// detalleCompraAux, joined on codcompra and codempresa; isnull turns a missing match into
        /// empty strings. registro is qualified because both tables have that column.
        /// </summary>
        public DataTable ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();            
            return dbdatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo2 p where p.codarticulo=DetalleCompra2.codarticulo and p.codempresa=DetalleCompra2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,DetalleCompra2.registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov,centro,lote,FORMAT(caducidad, 'dd/MM/yyyy') AS caducidad, isnull(gramo,'') as gramo,isnull(talla,'') as talla,isnull(certificacion,'') as certificacion,isnull(piscina,'') as piscina  FROM DetalleCompra2  left join detalleCompraAux on DetalleCompra2.codcompra=detallecompraaux.codcompra and DetalleCompra2.codempresa=detallecompraaux.codempresa   where DetalleCompra2.codcompra= " + codcompra + "  and DetalleCompra2.codempresa=" + codempresa + " order by DetalleCompra2.registro");
        }

        /// <summary>
        /// Returns caducidad unformatted and adds bonificacion, but leaves out costoiva, totaliva,
        /// codigoprov and centro.
        /// </summary>
        public DataTable ObtenerTodosM(int codcompra, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo2 p where p.codarticulo=DetalleCompra2.codarticulo and p.codempresa=DetalleCompra2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,caducidad,lote,bonificacion FROM DetalleCompra2 where  codcompra= " + codcompra + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// Builds a selection list. seleccion starts at 0 as decimal(18,4) for the caller to fill,
        /// and pendiente comes from dbo.FPendienteDevolverCompra for each line instead of from the
        /// stored pendiente column.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codcompra, int codempresa)
        {          
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo2 p where p.codarticulo=DetalleCompra2.codarticulo and p.codempresa=DetalleCompra2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,'pendiente'=(select dbo.FPendienteDevolverCompra(registro,codcompra,codempresa)) FROM DetalleCompra2 where  codcompra= " + codcompra + "  and codempresa=" + codempresa + " order by registro");
        }


        /// <summary>
        /// Counts the rows for the three keys and returns true for one or more; codcompra arrives
        /// as text and is sent quoted after SqlTexto.
        /// </summary>
        public bool ExisteReg(int registro, string codcompra, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            if (int.Parse(dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleCompra2 where registro=" + registro + " and codcompra='" + SqlTexto(codcompra) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Inserts the core columns only; the sec columns, caducidad, lote, codigoprov, centro and
        /// bonificacion are not in its column list.
        /// </summary>
        public void Agregar()
        {
            DBDatos dbdatos = new DBDatos();

            // Each double goes through ToString and then has its comma swapped for a dot, so under
            // a culture with a decimal comma 1234,5 becomes 1234.5 for SQL; double.ToString adds
            // no group separators, so only the decimal mark is touched.
            string consulta = "insert into DetalleCompra2(codarticulo,cantidad,costo,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,costoiva,totaliva) values('" + SqlTexto(this.pcodarticulo) + "'," + this.pcantidad.ToString().Replace(",", ".") + "," + this.pcosto.ToString().Replace(",", ".") + "," + this.ptotal.ToString().Replace(",", ".") + "," + this.pregistro + "," + this.pcodcompra + "," + this.pcodempresa + ",'" + SqlTexto(this.pcodalmacen) + "','" + SqlTexto(this.pcodmedida) + "','" + SqlTexto(this.pcodimp) + "'," + this.pporcdescuento.ToString().Replace(",", ".") + ",'" + SqlTexto(this.ptipoorigen) + "'," + this.pnroorigen + "," + this.prenglonorigen + "," + this.ppendiente.ToString().Replace(",", ".") + "," + this.pcostoiva.ToString().Replace(",", ".") + "," + this.ptotaliva.ToString().Replace(",", ".") + ")";
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Writes the extra attributes of one line to detalleCompraAux under the keys passed in; it
        /// takes nothing from the fields and does not touch DetalleCompra2.
        /// </summary>
        public void AgregarAux(int codcompra, int codempresa, int registro, string gramo, string talla, string certificacion, string piscina)
        {
            DBDatos dbdatos = new DBDatos();

            string consulta = "insert into detallecompraAux(codcompra,codempresa,registro,gramo,talla,certificacion,piscina) values(" + codcompra + "," + codempresa + "," + registro +  ",'" + SqlTexto(gramo) + "','" + SqlTexto(talla) + "','" + SqlTexto(certificacion) + "','" + SqlTexto(piscina) + "')";
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Inserts the full line, including the sec columns, caducidad, lote, codigoprov and
        /// centro, plus the columns passed in: fecemis2 as yyyyMMdd text, estado, usuario, and
        /// codcliente2 stored as codproveedor2.
        /// </summary>
        public void AgregarM(DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            DBDatos dbdatos = new DBDatos();

            // fechainc2 is copied from the Compra2 header with the same company and purchase
            // number, or set to the server's getdate() when there is no header row.
            string consulta = "insert into DetalleCompra2(codarticulo,cantidad,costo,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,costoiva,totaliva,caducidad,lote,codigoprov,fecemis2,fechainc2,estado,usuario,codproveedor2,centro) values('" + SqlTexto(this.pcodarticulo) + "'," + this.pcantidad.ToString().Replace(",", ".") + "," + this.pcosto.ToString().Replace(",", ".") + "," + this.ptotal.ToString().Replace(",", ".") + "," + this.pregistro + "," + this.pcodcompra + "," + this.pcodempresa + ",'" + SqlTexto(this.pcodalmacen) + "','" + SqlTexto(this.pcodmedida) + "','" + SqlTexto(this.pcodimp) + "'," + this.pporcdescuento.ToString().Replace(",", ".") + ",'" + SqlTexto(this.ptipoorigen) + "'," + this.pnroorigen + "," + this.prenglonorigen + "," + this.ppendiente.ToString().Replace(",", ".") + "," + this.pvalorsec.ToString().Replace(",", ".") + "," + this.pcontenidosec.ToString().Replace(",", ".") + ",'" + SqlTexto(this.pcodmedidasec) + "'," + this.pcantidadsec.ToString().Replace(",", ".") + "," + this.pcostosec.ToString().Replace(",", ".") + "," + this.ptotalsec.ToString().Replace(",", ".") + "," + this.pcostoiva.ToString().Replace(",", ".") + "," + this.ptotaliva.ToString().Replace(",", ".") + ",'" + this.pcaducidad.ToString("yyyyMMdd") + "','" + SqlTexto(this.plote) + "','" + SqlTexto(this.pcodigoprov) + "','" + fecemis2.ToString("yyyyMMdd") + "',isnull((select fechainc from Compra2 where codempresa=" + pcodempresa + " and codcompra =" + pcodcompra + "),getdate()),'" + SqlTexto(estado) + "','" + SqlTexto(usuario) + "','" + SqlTexto(codcliente2) + "','" + SqlTexto(this.pcentro) + "')";
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Rewrites the row found by the object's current keys. The keys are both set and matched
        /// from the same fields, so this cannot change them. pendiente, the sec columns,
        /// codigoprov, centro and bonificacion are not in the SET list and keep their stored
        /// values.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbdatos = new DBDatos();

            string consulta = "update DetalleCompra2 set codarticulo='" + SqlTexto(this.pcodarticulo) + "',cantidad=" + this.pcantidad.ToString().Replace(",", ".") + ",costo=" + this.pcosto.ToString().Replace(",", ".") + ",total=" + this.ptotal.ToString().Replace(",", ".") + ",registro=" + this.pregistro + ",codcompra=" + this.pcodcompra + ",codempresa=" + this.pcodempresa + ",codalmacen='" + SqlTexto(this.pcodalmacen) + "',codmedida='" + SqlTexto(this.pcodmedida) + "' ,codimp='" + SqlTexto(this.pcodimp) + "' ,porcdescuento=" + this.pporcdescuento.ToString().Replace(",", ".") + " ,tipoorigen='" + SqlTexto(this.ptipoorigen) + "' ,nroorigen=" + this.pnroorigen + ",renglonorigen='" + this.prenglonorigen + "',costoiva=" + this.pcostoiva.ToString().Replace(",", ".") + ",totaliva=" + this.ptotaliva.ToString().Replace(",", ".") + ",caducidad='" + this.pcaducidad.ToString("yyyyMMdd") + "',lote='" + SqlTexto(this.plote) + "'  where registro=" + this.pregistro + " and codcompra=" + this.pcodcompra + " and codempresa=" + this.pcodempresa;
            dbdatos.ActualizarTabla(consulta);
        }
        /// <summary>
        /// Deletes every line of the purchase, not a single registro.
        /// </summary>
        public void Eliminar(int codcompra, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            string consulta = "Delete DetalleCompra2 where codcompra=" + codcompra + " and codempresa=" + codempresa;
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Returns true when ArticuloCostoHistorico has at least one row for the article in the
        /// company; the two history updates change nothing when it has none.
        /// </summary>
        public bool ExisteRegHistorial(string codarticulo, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            if (int.Parse(dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloCostoHistorico where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Pushes a new cost into a five-slot history. In one UPDATE slot 4 moves to 5, 3 to 4, 2
        /// to 3 and 1 to 2, and the line's supplier, cost, date and document fill slot 1, so the
        /// old slot 5 is dropped. SQL evaluates every right-hand side from the row as it was before
        /// the update, so each slot takes its neighbour's old value rather than a cascaded one.
        /// </summary>
        public void ActualizarHistorial()
        {
            DBDatos dbdatos = new DBDatos();

            // fecha1 is written as yyyyMMdd HH:mm:ss, which the server reads the same way under any
            // date order. pcodproveedor and ptipodoc must not be null here, or Replace throws.
            string consulta = "update ArticuloCostoHistorico set codproveedor5=codproveedor4,costo5=costo4,fecha5=fecha4,tipodoc5=tipodoc4,nrodoc5=nrodoc4, codproveedor4=codproveedor3,costo4=costo3,fecha4=fecha3,tipodoc4=tipodoc3,nrodoc4=nrodoc3,codproveedor3=codproveedor2,costo3=costo2,fecha3=fecha2,tipodoc3=tipodoc2,nrodoc3=nrodoc2,codproveedor2=codproveedor1,costo2=costo1,fecha2=fecha1,tipodoc2=tipodoc1,nrodoc2=nrodoc1,codproveedor1='" + this.pcodproveedor.Replace("'", "''") + "',costo1=" + this.pcosto.ToString().Replace(",", ".") + ",fecha1='" + this.pfecha.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "',tipodoc1='" + this.ptipodoc.Replace("'", "''") + "',nrodoc1=" + this.pnrodoc + " where codempresa=" + this.pcodempresa + " and codarticulo='" + SqlTexto(this.pcodarticulo) + "'";
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Overwrites slot 1 in place without shifting, so the previous latest entry is replaced
        /// rather than moved to slot 2. Supplier and document text go through SqlTexto here, so
        /// null is sent as an empty string.
        /// </summary>
        public void ActualizarHistorialUltima()
        {
            DBDatos dbdatos = new DBDatos();
            string consulta = "update ArticuloCostoHistorico set codproveedor1='" + SqlTexto(this.pcodproveedor) + "',costo1=" + this.pcosto.ToString().Replace(",", ".") + ",fecha1='" + this.pfecha.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "',tipodoc1='" + SqlTexto(this.ptipodoc) + "',nrodoc1=" + this.pnrodoc + " where codempresa=" + this.pcodempresa + " and codarticulo='" + SqlTexto(this.pcodarticulo) + "'";
            dbdatos.ActualizarTabla(consulta);
        }
        /// <summary>
        /// Runs the RptCaducidad procedure with the company and the cutoff date and returns its
        /// result set.
        /// </summary>
        public DataTable ObtenerCaducados(int codempresa, DateTime caducidad)
  {
            DBDatos dbdatos = new DBDatos();
            // The date is sent as yyyyMMdd HH:mm:ss, which the server reads the same way under any
            // date order.
            return dbdatos.DatosTabla("exec RptCaducidad  " + codempresa + ",'" + caducidad.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal, so it's
        /// becomes it''s; null becomes an empty string.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

    }
}
