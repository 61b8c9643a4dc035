/*
 * Holds one purchase detail line and moves it to and from the DetalleCompra table, keyed by
 * registro, codcompra and codempresa. It also returns the lines of a purchase as tables and keeps
 * the per-article cost history in ArticuloCostoHistorico. Every method opens its own DBDatos,
 * builds one SQL text by concatenation and runs it through RegistroTabla (one row), DatosTabla (a
 * table) or ActualizarTabla (a command). The instance fields are the shared state: the key
 * constructor or the property setters fill them, and Agregar, AgregarM, Modificar and the two
 * history updates write them out. Text values are quoted with apostrophes doubled, and doubles
 * have commas turned into dots so the SQL always gets a dot decimal.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;
using System.Globalization;

namespace Entidades
{
    public class DetalleCompra
    {
       private string pcodarticulo;
       private double pcantidad;
       private double pcosto;
       private double ptotal;
       private int pregistro;
       private Int32 pcodcompra;
       private string pcodmedida;
       private string pcodalmacen;
       private string pcodimp;
       private double pporcdescuento;
       private Int32 pcodempresa;
       private string ptipoorigen;
       private Int32 pnroorigen;
       private int prenglonorigen;
       private double ppendiente;
       private double pvalorsec;
       private double pcontenidosec;
       private string pcodmedidasec;
       private double pcantidadsec;
       private double pcostosec;
       private double ptotalsec;
       /// <summary>
       /// pcodproveedor, pfecha, ptipodoc and pnrodoc are not loaded by the key constructor; only
       /// the history updates read them, so they must be set through their properties before those
       /// calls.
       /// </summary>
       private string pcodproveedor;
       private DateTime pfecha;
       private string ptipodoc;
       private Int32 pnrodoc;
       private double pcostoiva;
       private double ptotaliva;
       /// <summary>
       /// When the stored caducidad is empty, the constructor holds it as 1 January 1901 rather
       /// than leaving a null date.
       /// </summary>
       private DateTime pcaducidad;
       private string plote;
       private Int32 pbonificacion;
       private string pcodigoprov;
       private string pcentro;

       /// <summary>
       /// The aux fields are written only by AgregarM and are not loaded by the key constructor;
       /// ObtenerTodos and ObtenerTodos_Aux return them as columns.
       /// </summary>
       private string paux1;
       private string paux2;
       private string paux3;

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
            set { pcosto= value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal= value; }
        }
        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public Int32 codcompra
        {
            get { return pcodcompra; }
            set { pcodcompra = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida= value; }
        }
        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen= value; }
        }
        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp= value; }
        }
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento= value; }
        }
        public Int32 codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string tipoorigen
        {
            get { return ptipoorigen; }
            set { ptipoorigen = value; }
        }
        public Int32 nroorigen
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
            set { ppendiente= value; }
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
            set { ptotalsec= value; }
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
        public Int32 nrodoc
        {
            get { return pnrodoc; }
            set { pnrodoc= value; }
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
        public Int32 bonificacion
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

        public string aux1
        {
            get { return paux1; }
            set { paux1 = value; }
        }

        public string aux2
        {
            get { return paux2; }
            set { paux2 = value; }
        }

        public string aux3
        {
            get { return paux3; }
            set { paux3 = value; }
        }
        #endregion

        public DetalleCompra()
        {
        }

        /// <summary>
        /// Loads one line by its three key values. When no row matches, every field the load would
        /// set is reset to empty text or zero, including registro, codcompra and codempresa, so
        /// they read 0 afterwards even though other values were requested.
        /// </summary>
        public DetalleCompra(int registro, int codcompra, int codempresa) 
        {
            DBDatos dbmanager = new DBDatos();
            DataRow fila = dbmanager.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,costoiva,totaliva,caducidad,lote,bonificacion,codigoprov,centro " + 
                                                    " FROM DetalleCompra where registro=" + registro + "  and codcompra=" + codcompra + " and codempresa=" + codempresa);

            if (fila != null)
            {
                pcodarticulo =fila["codarticulo"].ToString();
                pcodigoprov = fila["codigoprov"].ToString();                
                // Numeric columns are read through their text form and parsed in the current
                // culture, the same culture ToString used. A NULL column gives empty text, and
                // Parse then throws FormatException.
                pcantidad = double.Parse(fila["cantidad"].ToString());
                pcosto = double.Parse(fila["costo"].ToString());
                ptotal = double.Parse(fila["total"].ToString());
                pporcdescuento = double.Parse(fila["porcdescuento"].ToString());
                pregistro = registro;
                pcodempresa =codempresa;
                pcodcompra = codcompra;
                pcodmedida = fila["codmedida"].ToString();
                pcentro = fila["centro"].ToString();
                pcodalmacen = fila["codalmacen"].ToString();
                pcodimp = fila["codimp"].ToString();
                ptipoorigen = fila["tipoorigen"].ToString();
                pnroorigen = int.Parse(fila["nroorigen"].ToString());
                prenglonorigen =  int.Parse(fila["renglonorigen"].ToString());
                ppendiente = double.Parse(fila["pendiente"].ToString());
                pvalorsec = double.Parse(fila["valorsec"].ToString());
                pcontenidosec = double.Parse(fila["contenidosec"].ToString());
                pcodmedidasec = fila["codmedidasec"].ToString();
                pcantidadsec =  double.Parse(fila["cantidadsec"].ToString());
                pcostosec = double.Parse(fila["costosec"].ToString());
                ptotalsec = double.Parse(fila["totalsec"].ToString());


                // A NULL caducidad also gives empty text here. The literal "01/01/1901" reads the
                // same under day-first and month-first cultures, so the fallback date does not
                // depend on the culture.
                if (fila["caducidad"].ToString() == "")
                {
                    pcaducidad = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pcaducidad = Convert.ToDateTime(fila["caducidad"].ToString());
                }
                plote = fila["lote"].ToString();
                pbonificacion = int.Parse(fila["bonificacion"].ToString());
            }
            else
            {
                // Miss branch: strings become "" rather than null, so later Escapar calls and
                // comparisons see empty text.
                pcodarticulo = "";
                pcodigoprov = "";
                pcantidad = 0.00;
                pcosto = 0.00;
                ptotal = 0.00;
                pporcdescuento = 0.00;
                pregistro = 0;
                pcodempresa = 0;
                pcodcompra = 0;
                pcodmedida = "";
                pcentro = "";
                pcodalmacen = "";
                pcodimp = "";
                ptipoorigen = "";
                pnroorigen = 0 ;
                prenglonorigen = 0;
                ppendiente = 0.00;
                pvalorsec = 0.00;
                pcontenidosec = 0.00;
                pcodmedidasec = "";
                pcantidadsec = 0.00;
                pcostosec = 0.00;
                ptotalsec = 0.00;
                pcaducidad = Convert.ToDateTime("01/01/1901");
                plote = "";
                pbonificacion = 0;
            }

        }

        /// <summary>
        /// Returns the number of lines in the purchase. count(*) gives 0 for a purchase with no
        /// lines, so the result is 0 rather than an error.
        /// </summary>
        public int CantReg(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            return  int.Parse(dbmanager.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                      " FROM detallecompra where codcompra=" + codcompra + " and codempresa=" + codempresa)["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();



            // The server formats caducidad to dd/MM/yyyy text, so that column of the result is a
            // string, not a date. nombrearticulo is NULL when no article row matches, and top 1
            // picks one row when several match.
            return dbmanager.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallecompra.codarticulo and p.codempresa=detallecompra.codempresa),codalmacen,codimp, "+
                                        " porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov,centro,lote,format(caducidad,'dd/MM/yyyy') as caducidad,aux1,aux2,aux3 " +
                                        " FROM detallecompra where  codcompra= " + codcompra + "  and codempresa=" + codempresa + " order by registro");
        }

        public DataTable ObtenerTodos_Aux(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();



            // The left join keeps lines that have no detalleCompraAux row, and isnull turns their
            // missing aux values into "". registro is qualified here because both tables have that
            // column.
            return dbmanager.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallecompra.codarticulo and p.codempresa=detallecompra.codempresa),codalmacen,codimp, " +
                                        " porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,detallecompra.registro,costoiva,totaliva,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,codigoprov,centro,lote,format(caducidad,'dd/MM/yyyy') as caducidad, " +
                                        " isnull(gramo,'') as gramo,isnull(talla,'') as talla,isnull(certificacion,'') as certificacion, isnull(piscina,'') as piscina, isnull(bl,'') as bl, isnull(auxiliar,'') as auxiliar,aux1,aux2,aux3 " +
                                        " FROM detallecompra "+
                                        " left join detalleCompraAux on detallecompra.codcompra=detallecompraaux.codcompra and detallecompra.codempresa=detallecompraaux.codempresa and detallecompra.registro=detallecompraaux.registro "+
                                        " where detallecompra.codcompra= " + codcompra + "  and detallecompra.codempresa=" + codempresa + " order by detallecompra.registro");
        }

        public DataTable ObtenerTodosM(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();


            // Unlike ObtenerTodos, this list returns caducidad as a raw date and adds
            // bonificacion. It leaves out costoiva, totaliva, codigoprov, centro and the aux
            // fields.
            return dbmanager.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallecompra.codarticulo and p.codempresa=detallecompra.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,caducidad,"+
                                        " lote,bonificacion "+
                                        " FROM detallecompra where  codcompra= " + codcompra + "  and codempresa=" + codempresa + " order by registro");
        }

        public DataTable ObtenerTodosParaBuscar(int codcompra, int codempresa)
        {
            DBDatos dbmanager = new DBDatos();


            // seleccion is a constant 0 typed decimal(18,4), so the returned table has a numeric
            // column the caller can fill in. pendiente here is computed per line by
            // dbo.FPendienteDevolverCompra; the stored pendiente column is not read.
            return dbmanager.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallecompra.codarticulo and p.codempresa=detallecompra.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,'pendiente'=(select dbo.FPendienteDevolverCompra(registro,codcompra,codempresa))" +
                                        " FROM detallecompra where  codcompra= " + codcompra + "  and codempresa=" + codempresa + " order by registro");
        }

        public bool ExisteReg(int registro,string codcompra, int codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            // codcompra arrives as text and is quoted, so the server converts it to match the
            // column. Escapar turns an input such as O'1 into the literal 'O''1'.
            if (int.Parse(dbmanager.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                    " FROM detallecompra where registro=" + registro + " and codcompra='" + Escapar(codcompra) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;

            }
            return false;
        }
        #region Agregar, modificar, eliminar
        public void Agregar()
        {
            DBDatos dbmanager = new DBDatos();
            // Under a culture with a comma decimal, 12.5 prints as "12,5", which would split into
            // two values in the VALUES list; the Replace turns it into 12.5. Columns not listed
            // here, such as caducidad, lote and the secondary-unit fields, get the table's
            // defaults.
            string comando = "insert into detallecompra(codarticulo,cantidad,costo,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,costoiva,totaliva) " +
                             " values('" + Escapar(pcodarticulo) + "'," + pcantidad.ToString().Replace(',', '.') + "," + pcosto.ToString().Replace(',', '.') + "," + ptotal.ToString().Replace(',', '.') + "," + pregistro +
                             "," + pcodcompra + "," + pcodempresa + ",'" + Escapar(pcodalmacen)+"','" + Escapar(pcodmedida) + "','" + Escapar(pcodimp) + "'," + pporcdescuento.ToString().Replace(',', '.') +
                             ",'" + Escapar(ptipoorigen) + "'," + pnroorigen + "," + prenglonorigen + "," + ppendiente.ToString().Replace(',', '.') + "," + pcostoiva.ToString().Replace(',','.') + "," + ptotaliva.ToString().Replace(',','.') + ")";
            dbmanager.ActualizarTabla(comando);
        }

        public void AgregarAux( Int32 codcompra, Int32 codempresa, Int32 registro, string gramo, string talla, string certificacion, string piscina, string bl, string auxiliar)
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "insert into detallecompraAux(codcompra,codempresa,registro,gramo,talla,certificacion,piscina,bl,auxiliar) " +
                             " values(" + codcompra + "," + codempresa + "," + registro + ",'" + Escapar(gramo) + "','" + Escapar(talla) + "','" + Escapar(certificacion) + "','" + Escapar(piscina) + "','" + Escapar(bl) + "','" + Escapar(auxiliar) + "')";

            dbmanager.ActualizarTabla(comando);
        }


        /// <summary>
        /// Inserts the full line, including the secondary-unit fields, caducidad, lote, centro and
        /// the aux fields, plus header data passed in. fecemis2 is written as yyyyMMdd, and
        /// codcliente2 is stored in codproveedor2. fechainc2 is taken from the matching compra
        /// row's fechainc, or from the server's current time when that row is missing or its
        /// fechainc is NULL. The subquery must return at most one row.
        /// </summary>
        public void AgregarM(DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            DBDatos dbmanager = new DBDatos();
            // Every string field goes through Escapar, which handles null.
            string comando = "insert into detallecompra(codarticulo,cantidad,costo,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,costosec,totalsec,costoiva,totaliva,caducidad,lote,codigoprov,fecemis2,fechainc2,estado,usuario,codproveedor2,centro,aux1,aux2,aux3) " +
                             " values('" + Escapar(pcodarticulo) + "'," + pcantidad.ToString().Replace(',', '.') + "," + pcosto.ToString().Replace(',', '.') + "," + ptotal.ToString().Replace(',', '.') + "," + pregistro +
                             "," + pcodcompra + "," + pcodempresa + ",'" + Escapar(pcodalmacen) + "','" + Escapar(pcodmedida) + "','" + Escapar(pcodimp) + "'," + pporcdescuento.ToString().Replace(',', '.') +
                             ",'" + Escapar(ptipoorigen) + "'," + pnroorigen + "," + prenglonorigen + "," + ppendiente.ToString().Replace(',', '.') + 
                             "," + pvalorsec.ToString().Replace(',', '.') + "," + pcontenidosec.ToString().Replace(',', '.') + ",'" + Escapar(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(',', '.') + "," + pcostosec.ToString().Replace(',', '.') + "," + ptotalsec.ToString().Replace(',', '.') +
                             "," + pcostoiva.ToString().Replace(',','.') + "," + ptotaliva.ToString().Replace(',','.') + ",'" + pcaducidad.ToString("yyyyMMdd") + "','" + Escapar(plote) + "','" + Escapar(pcodigoprov) + "','" + fecemis2.ToString("yyyyMMdd") + "'," +
                             "isnull((select fechainc from compra where codempresa=" + pcodempresa + " and codcompra =" + pcodcompra + "),getdate()),'" + Escapar(estado) + "','" + Escapar(usuario) + "','" + Escapar(codcliente2) + "','" + Escapar(pcentro) + "','" + Escapar(paux1) + "','" + Escapar(paux2) + "','" + Escapar(paux3) + "')";
            dbmanager.ActualizarTabla(comando);

        }

        /// <summary>
        /// Finds the row by the key fields and rewrites them with the same values. Only the columns
        /// in the SET list change: pendiente, the secondary-unit fields, codigoprov, centro,
        /// bonificacion and the aux fields keep their stored values.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "update detallecompra set codarticulo='" + Escapar(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(',', '.') + ",costo=" + pcosto.ToString().Replace(',', '.') +
                             ",total=" + ptotal.ToString().Replace(',', '.') + ",registro=" + pregistro + ",codcompra=" + pcodcompra + ",codempresa=" + pcodempresa +
                             ",codalmacen='" + Escapar(pcodalmacen) + "',codmedida='" + Escapar(pcodmedida) + "' ,codimp='" + Escapar(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(',', '.') + " ,tipoorigen='" + Escapar(ptipoorigen) +
                             "' ,nroorigen=" + pnroorigen + ",renglonorigen='" + prenglonorigen + "',costoiva=" + pcostoiva.ToString().Replace(',','.') + ",totaliva=" + ptotaliva.ToString().Replace(',','.') + ",caducidad='" + pcaducidad.ToString("yyyyMMdd") + "',lote='" + Escapar(plote) + "' " +
                             " where registro=" + pregistro + " and codcompra=" + pcodcompra + " and codempresa=" + pcodempresa; 
                             
            dbmanager.ActualizarTabla(comando);
        }

        /// <summary>
        /// Deletes every line of the given purchase and ignores the instance fields; no single-line
        /// delete is offered.
        /// </summary>
        public void Eliminar(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "Delete detallecompra where codcompra=" + codcompra + " and codempresa=" + codempresa;
            dbmanager.ActualizarTabla(comando);
        }
        #endregion 

        /// <summary>
        /// Returns true when the article already has a cost-history row. ActualizarHistorial and
        /// ActualizarHistorialUltima only update, so they change nothing for an article that has no
        /// row.
        /// </summary>
        public bool ExisteRegHistorial(string codarticulo, int codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            if (int.Parse(dbmanager.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                    " FROM ArticuloCostoHistorico where codarticulo='" + Escapar(codarticulo) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;

            }
            return false;
        }

        /// <summary>
        /// Shifts the five history slots down by one and writes this line into slot 1. SQL
        /// evaluates every right-hand side against the row as it was before the update, so the
        /// order of the assignments does not matter. For example, slot 1 holds cost 10 and slot 2
        /// holds 8; a call with costo 12 leaves 12, 10 and 8 in slots 1 to 3. The old slot 5 is
        /// lost. pcodproveedor and ptipodoc must not be null, because Replace on null throws.
        /// </summary>
        public void ActualizarHistorial()
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "update ArticuloCostoHistorico set " +
                             "codproveedor5=codproveedor4,costo5=costo4,fecha5=fecha4,tipodoc5=tipodoc4,nrodoc5=nrodoc4, " +
                             "codproveedor4=codproveedor3,costo4=costo3,fecha4=fecha3,tipodoc4=tipodoc3,nrodoc4=nrodoc3, " +
                             "codproveedor3=codproveedor2,costo3=costo2,fecha3=fecha2,tipodoc3=tipodoc2,nrodoc3=nrodoc2, " +
                             "codproveedor2=codproveedor1,costo2=costo1,fecha2=fecha1,tipodoc2=tipodoc1,nrodoc2=nrodoc1, " +
                             "codproveedor1='" + pcodproveedor.Replace("'","''") + "',costo1=" + pcosto.ToString().Replace(',', '.') + ",fecha1='" + pfecha.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "',tipodoc1='" + ptipodoc.Replace("'","''") + "',nrodoc1=" + pnrodoc + " " +
                             " where codempresa=" + pcodempresa + " and codarticulo='" + Escapar(pcodarticulo) + "'" ;
            dbmanager.ActualizarTabla(comando);
        }

        /// <summary>
        /// Overwrites only slot 1 without shifting, so the previous latest entry is replaced rather
        /// than kept. Null strings are written as "" through Escapar.
        /// </summary>
        public void ActualizarHistorialUltima()
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "update ArticuloCostoHistorico set " +
                             "codproveedor1='" + Escapar(pcodproveedor) + "',costo1=" + pcosto.ToString().Replace(',', '.') + ",fecha1='" + pfecha.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "',tipodoc1='" + Escapar(ptipodoc) + "',nrodoc1=" + pnrodoc + " " +
                             " where codempresa=" + pcodempresa + " and codarticulo='" + Escapar(pcodarticulo) + "'";
            dbmanager.ActualizarTabla(comando);
        }

        /// <summary>
        /// Calls the RptCaducidad procedure. The date is passed as yyyyMMdd text, which the
        /// server reads the same way under any date order.
        /// </summary>
        public DataTable ObtenerCaducados(int codempresa, DateTime caducidad)
        {
            DBDatos dbmanager = new DBDatos();
            // The arguments are positional: codempresa first, then the date with its time.
            // InvariantCulture keeps the colon separators fixed.
            return dbmanager.DatosTabla("exec RptCaducidad  " + codempresa + ",'" + caducidad.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
        }

        /// <summary>
        /// Doubles every apostrophe so the value stays inside its quoted SQL literal, and turns
        /// null into "". For example, D'Arco becomes D''Arco.
        /// </summary>
        private static string Escapar(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
    }

}
