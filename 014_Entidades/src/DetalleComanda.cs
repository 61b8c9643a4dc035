/*
 * Maps one detail line of a comanda, a row of the detalleComanda table keyed by registro,
 * codComanda and codempresa, to an object and back. The keyed constructor loads one row through
 * DBAccess.DBDatos.RegistroTabla. The Obtener* methods return every line of a comanda as a
 * DataTable ordered by registro, each with a different column set. Agregar, AgregarM, AgregarFM,
 * Modificar and Eliminar build SQL text by concatenation and run it through ActualizarTabla. Each
 * method creates its own DBDatos, so no connection or state is shared between calls; the only
 * state is the object's fields, which the insert and update methods read.
 */
using System;
using System.Linq;
using System.Data;

namespace Entidades
{
    public class DetalleComanda
    {
        /// <summary>
        /// Backing fields for the properties below, which read and write them with no checks.
        /// Loading, inserting and updating each cover a different subset of these fields, so a
        /// value set here reaches the table only through the methods whose column lists name it.
        /// </summary>
        private string pcodarticulo;
        private double pcantidad;
        private double pprecio;
        private double ptotal;
        private int pregistro;
        private int pcodComanda;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodimp;
        private double pporcdescuento;
        /// <summary>
        /// pdescuento and ptotalsindesc are written by all three inserts and by Modificar, but the
        /// keyed constructor does not select them, so after loading they stay at 0.
        /// </summary>
        private double pdescuento;
        private double ptotalsindesc;
        private int pcodempresa;
        private string ptipoorigen;
        private int pnroorigen;
        private int prenglonorigen;
        /// <summary>
        /// ppendiente is loaded by the constructor and written by all three inserts, but Modificar
        /// leaves the stored column unchanged.
        /// </summary>
        private double ppendiente;
        /// <summary>
        /// pcosto is written only by AgregarM; no load or Obtener query reads it back.
        /// </summary>
        private double pcosto;
        /// <summary>
        /// The secondary-unit group, valorsec through totalsec, is loaded by the constructor and
        /// inserted by AgregarM and AgregarFM. Agregar and Modificar leave those columns out.
        /// </summary>
        private double pvalorsec;
        private double pcontenidosec;
        private string pcodmedidasec;
        private double pcantidadsec;
        private double ppreciosec;
        private double ptotalsec;
        private string pdescripciondetalle;
        private string pcodvendedordetalle;
        /// <summary>
        /// porcrentabilidad and codlista are loaded and are written by every insert, but Modificar
        /// does not update them.
        /// </summary>
        private double pporcrentabilidad;
        private double pprecioreal;
        /// <summary>
        /// ppreciouni is inserted by AgregarM and AgregarFM and listed by ObtenerTodosM, but the
        /// keyed constructor does not load it.
        /// </summary>
        private double ppreciouni;
        private string pcodlista;
        /// <summary>
        /// pice is loaded by the constructor and written by AgregarM and Modificar, but not by
        /// Agregar or AgregarFM.
        /// </summary>
        private double pice;

        public string codarticulo
        {
            get { return this.pcodarticulo; }
            set { this.pcodarticulo = value; }
        }

        public double cantidad
        {
            get { return this.pcantidad; }
            set { this.pcantidad = value; }
        }
        
        public double precio
        {
            get { return this.pprecio; }
            set { this.pprecio = value; }
        }

        public double total
        {
            get { return this.ptotal; }
            set { this.ptotal = value; }
        }

        public int registro
        {
            get { return this.pregistro; }
            set { this.pregistro = value; }
        }

        public int codComanda
        {
            get { return this.pcodComanda; }
            set { this.pcodComanda = value; }
        }

        public string codmedida
        {
            get { return this.pcodmedida; }
            set { this.pcodmedida = value; }
        }

        public string codalmacen
        {
            get { return this.pcodalmacen; }
            set { this.pcodalmacen = value; }
        }

        public string codimp
        {
            get { return this.pcodimp; }
            set { this.pcodimp = value; }
        }

        public double porcdescuento
        {
            get { return this.pporcdescuento; }
            set { this.pporcdescuento = value; }
        }

        public double descuento
        {
            get { return this.pdescuento; }
            set { this.pdescuento = value; }
        }

        public double totalsindesc
        {
            get { return this.ptotalsindesc; }
            set { this.ptotalsindesc = value; }
        }

        public int codempresa
        {
            get { return this.pcodempresa; }
            set { this.pcodempresa = value; }
        }

        public string tipoorigen
        {
            get { return this.ptipoorigen; }
            set { this.ptipoorigen = value; }
        }

        public int nroorigen
        {
            get { return this.pnroorigen; }
            set { this.pnroorigen = value; }
        }

        public int renglonorigen
        {
            get { return this.prenglonorigen; }
            set { this.prenglonorigen = value; }
        }

        public double pendiente
        {
            get { return this.ppendiente; }
            set { this.ppendiente = value; }
        }

        public double costo
        {
            get { return this.pcosto; }
            set { this.pcosto = value; }
        }

        public double valorsec
        {
            get { return this.pvalorsec; }
            set { this.pvalorsec = value; }
        }

        public double contenidosec
        {
            get { return this.pcontenidosec; }
            set { this.pcontenidosec = value; }
        }

        public string codmedidasec
        {
            get { return this.pcodmedidasec; }
            set { this.pcodmedidasec = value; }
        }

        public double cantidadsec
        {
            get { return this.pcantidadsec; }
            set { this.pcantidadsec = value; }
        }
        
        public double preciosec
        {
            get { return this.ppreciosec; }
            set { this.ppreciosec = value; }
        }

        public double totalsec
        {
            get { return this.ptotalsec; }
            set { this.ptotalsec = value; }
        }

        public string descripciondetalle
        {
            get { return this.pdescripciondetalle; }
            set { this.pdescripciondetalle = value; }
        }

        public string codvendedordetalle
        {
            get { return this.pcodvendedordetalle; }
            set { this.pcodvendedordetalle = value; }
        }
        public double porcrentabilidad
        {
            get { return this.pporcrentabilidad; }
            set { this.pporcrentabilidad = value; }
        }

        public double precioreal
        {
            get { return this.pprecioreal; }
            set { this.pprecioreal = value; }
        }

        public double preciouni
        {
            get { return this.ppreciouni; }
            set { this.ppreciouni = value; }
        }

        public string codlista
        {
            get { return this.pcodlista; }
            set { this.pcodlista = value; }
        }
        public double ice
        {
            get { return this.pice; }
            set { this.pice = value; }
        }
        /// <summary>
        /// Leaves every field at its type default, with null strings and zero numbers. Callers fill
        /// the properties before calling an insert or Modificar; SqlTexto turns null strings into
        /// empty text there.
        /// </summary>
        public DetalleComanda()
        {
        }
        /// <summary>
        /// Loads the row with this key, or resets all loaded fields when no row comes back.
        /// </summary>
        public DetalleComanda(int  registro, int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn=new DBAccess.DBDatos();
            // The key arguments are ints, so their text is plain digits. The select list covers
            // every field assigned below, but not descuento, totalsindesc, costo or preciouni, so
            // those fields keep their defaults after this constructor.
            DataRow reg =cnn.RegistroTabla ("SELECT codarticulo,cantidad,precio,total,registro,codComanda,codempresa,codalmacen,codmedida,codimp,tipoorigen,"+
                                                "nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,porcdescuento,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,ice "+
                                                "FROM DetalleComanda where registro="+registro.ToString()+"  and codComanda="+ codComanda.ToString ()+" and codempresa="+codempresa.ToString ());
            // A null result from RegistroTabla takes the reset branch below.
            if (reg != null)
            {
                this.pcodarticulo = reg["codarticulo"].ToString();
                // Numeric columns are turned to text and parsed back with the current culture. A
                // NULL column arrives as DBNull, whose text is empty, and Double.Parse or
                // Int32.Parse then throws FormatException. Each parsed column must therefore hold
                // a value for the load to finish.
                this.pcantidad =Double.Parse(reg["cantidad"].ToString() );
                this.pprecio =Double.Parse(reg["precio"].ToString() );
                this.ptotal =Double.Parse(reg["total"].ToString());
                this.pporcdescuento =Double.Parse(reg["porcdescuento"].ToString());
                // The key fields come from the arguments rather than the row; they equal the
                // stored values because the WHERE clause filtered on them.
                this.pregistro = registro;
                this.pcodempresa = codempresa;
                this.pcodComanda = codComanda;
                this.pcodmedida = reg["codmedida"].ToString();
                this.pcodalmacen = reg["codalmacen"].ToString();
                this.pcodimp = reg["codimp"].ToString();

                this.ptipoorigen = reg["tipoorigen"].ToString(); 
                this.pnroorigen =Int32.Parse (reg["nroorigen"].ToString()) ; 
                this.prenglonorigen = Int32 .Parse (reg["renglonorigen"].ToString()); 
                this.ppendiente = Double .Parse (reg["pendiente"].ToString()); 
                this.pvalorsec = Double.Parse(reg["valorsec"].ToString());
                this.pcontenidosec = Double.Parse(reg["contenidosec"].ToString());
                this.pcodmedidasec = reg["codmedidasec"].ToString();
                this.pcantidadsec = Double.Parse(reg["cantidadsec"].ToString());
                this.ppreciosec = Double.Parse(reg["preciosec"].ToString());
                this.ptotalsec = Double.Parse(reg["totalsec"].ToString());
                this.pdescripciondetalle = reg["descripciondetalle"].ToString();
                this.pcodvendedordetalle = reg["codvendedordetalle"].ToString();
                this.pporcrentabilidad = Double.Parse(reg["porcrentabilidad"].ToString());
                this.pcodlista = reg["codlista"].ToString();
                this.pprecioreal = Double.Parse(reg["precioreal"].ToString());
                this.pice = Double.Parse(reg["ice"].ToString());
            }
            else
            {
                // With no row found, the key fields are set to 0 instead of the requested values,
                // so a miss shows up as zero keys after construction.
                this.pcodarticulo = "";
                this.pcantidad =0;
                this.pprecio =0;
                this.ptotal =0;
                this.pporcdescuento =0;
                this.pregistro = 0;
                this.pcodempresa = 0;
                this.pcodComanda = 0;
                this.pcodmedida = "";
                this.pcodalmacen = "";
                this.pcodimp = "";

                this.ptipoorigen = ""; 
                this.pnroorigen =0 ; 
                this.prenglonorigen = 0; 
                this.ppendiente = 0; 
                this.pvalorsec = 0;
                this.pcontenidosec = 0;
                this.pcodmedidasec = "";
                this.pcantidadsec =0;
                this.ppreciosec =0;
                this.ptotalsec =0;
                this.pdescripciondetalle = "";
                this.pcodvendedordetalle = "";
                this.pporcrentabilidad = 0;
                this.pcodlista = "";
                this.pprecioreal = 0;
                this.pice = 0;
            }
        } 
        /// <summary>
        /// Returns how many detail lines one comanda has for a company. count(*) never yields NULL,
        /// so the isnull wrapper has no effect; the value comes back in column cantreg and is
        /// parsed to int. Example: a comanda with lines registro 1, 2 and 3 returns 3; one with no
        /// lines returns 0.
        /// </summary>
        public int CantReg(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            DataRow reg = cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleComanda where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString());
            return Int32.Parse(reg["cantreg"].ToString());
        }
        /// <summary>
        /// Lists the lines of one comanda in primary-unit columns, with the article name looked up,
        /// ordered by registro; it has no secondary-unit columns.
        /// </summary>
        public DataTable ObtenerTodosN(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            // nombrearticulo comes from a correlated subquery on articulo that matches both
            // codarticulo and codempresa. top 1 keeps a single name if several rows match, and a
            // line with no matching article gets NULL.
            return cnn.DatosTabla("SELECT codarticulo,"+
                                            "'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleComanda.codarticulo "+
                                                                " and p.codempresa=detalleComanda.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice "+
                                                                "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString()+" order by registro");
        }       
    
        /// <summary>
        /// Same rows and columns as ObtenerTodosN, with cantidadsec and codmedidasec added at the
        /// end, so callers can show both units from one table.
        /// </summary>
        public DataTable ObtenerTodos(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("SELECT codarticulo," +
                                            "'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleComanda.codarticulo " +
                                                                " and p.codempresa=detalleComanda.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice,cantidadsec,codmedidasec " +
                                                                "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Like ObtenerTodos, except for the name column. Lines whose codarticulo is '_' take
        /// nombrearticulo from their own descripciondetalle instead of the articulo lookup, so
        /// those lines get a name even with no matching article.
        /// </summary>
        public DataTable ObtenerTodosNC(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("SELECT codarticulo ,CASE WHEN codarticulo ='_' then descripciondetalle else (select top 1 p.nombre from articulo p where p.codarticulo=detalleComanda.codarticulo " +
                                                                " and p.codempresa=detalleComanda.codempresa) end as 'nombrearticulo',codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice,cantidadsec,codmedidasec " +
                                                                "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Returns the widest column set: primary values, every secondary-unit column,
        /// porcrentabilidad, precioreal, preciouni, totalsindesc, ice and codlista. This is the
        /// read counterpart of what AgregarM writes, except costo.
        /// </summary>
        public DataTable ObtenerTodosM(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("SELECT codarticulo,"+
                                            "'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleComanda.codarticulo "+
                                                                " and p.codempresa=detalleComanda.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro," +
                                                                "valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,precioreal,preciouni,totalsindesc,ice,codlista "+
                                                                "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        } 
        /// <summary>
        /// Each row gets a seleccion column that always starts at 0 with type decimal(18,4), so the
        /// returned DataTable has that numeric column in every row. pendiente is the stored column
        /// value.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where " +
                "p.codarticulo=detalleComanda.codarticulo and p.codempresa=detalleComanda.codempresa)" +
                                    ",codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente,totalsindesc " +
                                    "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }      
  
        /// <summary>
        /// Lines whose codarticulo is '_' are reshaped. codvendedordetalle is returned in the
        /// codarticulo column and descripciondetalle in nombrearticulo. pendiente here is not the
        /// stored column: it is computed per line by the database function
        /// dbo.FPendienteDevolverComanda from registro, codComanda and codempresa.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar2(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, case when codarticulo='_' then codvendedordetalle else codarticulo end as codarticulo ,CASE WHEN codarticulo ='_' then descripciondetalle else (select top 1 p.nombre from articulo p where p.codarticulo=detalleComanda.codarticulo " +
                "and p.codempresa=detalleComanda.codempresa) end as 'nombrearticulo'" +
                ",codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,'pendiente'=(select dbo.FPendienteDevolverComanda(registro,codComanda,codempresa)),totalsindesc,ice " +
                "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// The secondary-unit values are returned under primary-unit names: codmedidasec as
        /// codmedida and cantidadsec as cantidad. A consumer reading codmedida or cantidad from
        /// this table gets secondary values, paired with preciosec and totalsec. The article name
        /// column is called Nombre here, not nombrearticulo.
        /// </summary>
        public DataTable ObtenerTodosSeleccion(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("select registro,codComanda,codarticulo,(select top 1 p.nombre from articulo p where p.codarticulo=detalleComanda.codarticulo " +
                 "and p.codempresa=detalleComanda.codempresa) as Nombre,codalmacen,codmedidasec as codmedida,cantidadsec as cantidad,codimp,preciosec,descuento,totalsec" +
                ",codvendedordetalle,descripciondetalle,porcdescuento,codlista " +
                "from detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString()+" order by registro");
        }
        
        /// <summary>
        /// Same shape as ObtenerTodosParaBuscar without totalsindesc, and pendiente is the constant
        /// 0 for every line instead of the stored column.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar3(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where " +
                "p.codarticulo=detalleComanda.codarticulo and p.codempresa=detalleComanda.codempresa)" +
                ",codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,0 as pendiente " +
                "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Like ObtenerTodosParaBuscar, but the unit, quantity and price columns are the secondary
        /// ones (codmedidasec, cantidadsec, preciosec) under their own names. total and
        /// totalsindesc remain the primary-unit amounts.
        /// </summary>
        public DataTable ObtenerTodosParaBuscarFactM(int codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            return cnn.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where " +
                "p.codarticulo=detalleComanda.codarticulo and p.codempresa=detalleComanda.codempresa)" +
                ",codalmacen,codimp, porcdescuento,codmedidasec,cantidadsec,preciosec,total,pendiente,totalsindesc " +
                "FROM detalleComanda where  codComanda= " + codComanda.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Here codComanda is taken as text and compared as a quoted literal after SqlTexto, unlike
        /// the other methods, which take it as an int.
        /// </summary>
        public bool ExisteReg(int registro, string codComanda, int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            DataRow reg = cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleComanda where registro=" + registro.ToString() + " and codComanda='" + SqlTexto(codComanda) + "' and codempresa=" + codempresa.ToString());
            // The test is > 0 rather than == 1, so two or more rows with the same key still count
            // as existing.
            if (Int32.Parse(reg["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }       
        /// <summary>
        /// Inserts the current fields as a new row with primary-unit values, discount, origin and
        /// list data. It leaves out the secondary-unit columns, costo, precioreal, preciouni and
        /// ice, so the table's own defaults decide those. The key fields must be set beforehand,
        /// because the constructor, Modificar and ExisteReg find the row by them.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            // double.ToString uses the current culture, so under a comma-decimal culture 12.5
            // prints as 12,5. Replace(",", ".") turns that back into the SQL literal 12.5; under a
            // dot-decimal culture the text is already 12.5 and nothing changes. Text columns go
            // through SqlTexto and are wrapped in single quotes.
            string strquery="insert into detalleComanda(codarticulo,cantidad,precio,total,registro,codComanda,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,"+
                                                        "nroorigen,renglonorigen,pendiente,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista) "+
                                                        "values('"+SqlTexto(this.pcodarticulo)+"',"+this.pcantidad.ToString().Replace (",",".")+","+this.pprecio.ToString().Replace (",",".")+","+this.ptotal.ToString().Replace(",",".")+","+
                                                        this.pregistro.ToString()+","+this.pcodComanda.ToString()+","+this.pcodempresa.ToString()+",'"+SqlTexto(this.pcodalmacen)+"','"+SqlTexto(this.pcodmedida)+"','"+SqlTexto(this.pcodimp)+"',"+this.pporcdescuento.ToString().Replace(",",".")+","+this.pdescuento.ToString().Replace(",", ".")+","+
                                                        this.ptotalsindesc.ToString().Replace (",",".")+" ,'"+SqlTexto(this.ptipoorigen) +"',"+this.pnroorigen .ToString ()+","+this.prenglonorigen .ToString ()+
                                                        ","+this.ppendiente .ToString().Replace (",",".") +",'"+SqlTexto(this.pdescripciondetalle)+"','"+SqlTexto(this.pcodvendedordetalle)+"',"+this.pporcrentabilidad.ToString().Replace(",",".") +" ,'"+SqlTexto(this.pcodlista)+"')";
            cnn.ActualizarTabla(strquery);
        }
        /// <summary>
        /// Inserts the full line, the Agregar columns plus costo, every secondary-unit column,
        /// precioreal, preciouni and ice. It is the only insert that writes costo and ice.
        /// </summary>
        public void AgregarM()
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            string strquery = "insert into detalleComanda(codarticulo,cantidad,precio,total,registro,codComanda,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen," +
                                                        "nroorigen,renglonorigen,pendiente,costo,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni,"+
                                                        "ice) " +
                                                        "values('" + SqlTexto(this.pcodarticulo) + "'," + this.pcantidad.ToString().Replace(",",".") + "," + this.pprecio.ToString().Replace(",",".") + "," + this.ptotal.ToString().Replace(",",".") + "," +
                                                        this.pregistro.ToString() + "," + this.pcodComanda.ToString() + "," + this.pcodempresa.ToString() + ",'" + SqlTexto(this.pcodalmacen) + "','" + SqlTexto(this.pcodmedida) + "','" + SqlTexto(this.pcodimp) + "'," + this.pporcdescuento.ToString().Replace(",",".") + "," + this.pdescuento.ToString().Replace(",", ".") + "," +
                                                        this.ptotalsindesc.ToString().Replace(",",".") + " ,'" + SqlTexto(this.ptipoorigen) + "'," + this.pnroorigen.ToString() + "," + this.prenglonorigen.ToString() +
                                                        "," + this.ppendiente.ToString().Replace(",", ".") + "," + this.pcosto.ToString().Replace(",", ".") + "," + this.pvalorsec.ToString().Replace(",", ".") + "," + this.pcontenidosec.ToString().Replace(",", ".") + ",'" + SqlTexto(this.pcodmedidasec) + "'," + this.pcantidadsec.ToString().Replace(",", ".") + "," + this.ppreciosec.ToString().Replace(",", ".") + "," + this.ptotalsec.ToString().Replace(",", ".") +
                                                        ",'" + SqlTexto(this.pdescripciondetalle) + "','" + SqlTexto(this.pcodvendedordetalle) + "'," + this.pporcrentabilidad.ToString().Replace(",", ".") + " ,'" + SqlTexto(this.pcodlista) + "'," + 
                                                        this.pprecioreal.ToString().Replace(",", ".") + "," + this.ppreciouni.ToString().Replace(",", ".") + "," + this.pice.ToString().Replace(",", ".") + " )";
            cnn.ActualizarTabla(strquery);
        }
        /// <summary>
        /// Same as AgregarM but without costo and ice, so those two columns take the table's
        /// defaults for the new row.
        /// </summary>
        public void AgregarFM()
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            string strquery = "insert into detalleComanda(codarticulo,cantidad,precio,total,registro,codComanda,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen," +
                                                        "nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni) " +
                                                        "values('" + SqlTexto(this.pcodarticulo) + "'," + this.pcantidad.ToString().Replace(",", ".") + "," + this.pprecio.ToString().Replace(",", ".") + "," + this.ptotal.ToString().Replace(",", ".") + "," +
                                                        this.pregistro.ToString() + "," + this.pcodComanda.ToString() + "," + this.pcodempresa.ToString() + ",'" + SqlTexto(this.pcodalmacen) + "','" + SqlTexto(this.pcodmedida) + "','" + SqlTexto(this.pcodimp) + "'," + this.pporcdescuento.ToString().Replace(",", ".") + "," + this.pdescuento.ToString().Replace(",", ".") + "," +
                                                        this.ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(this.ptipoorigen) + "'," + this.pnroorigen.ToString() + "," + this.prenglonorigen.ToString() +
                                                        "," + this.ppendiente.ToString().Replace(",", ".") + "," + this.pvalorsec.ToString().Replace(",", ".") + "," + this.pcontenidosec.ToString().Replace(",", ".") + ",'" + SqlTexto(this.pcodmedidasec) + "'," + this.pcantidadsec.ToString().Replace(",", ".") + "," + this.ppreciosec.ToString().Replace(",", ".") + "," + this.ptotalsec.ToString().Replace(",", ".") +
                                                        ",'" + SqlTexto(this.pdescripciondetalle) + "','" + SqlTexto(this.pcodvendedordetalle) + "'," + this.pporcrentabilidad.ToString().Replace(",", ".") + " ,'" + SqlTexto(this.pcodlista) + "'," +
                                                        this.pprecioreal.ToString().Replace(",", ".") + "," + this.ppreciouni.ToString().Replace(",", ".") + " )";
            cnn.ActualizarTabla(strquery);
        }
        /// <summary>
        /// Rewrites the stored row whose key matches this object's registro, codComanda and
        /// codempresa. The SET list assigns the same three key values the WHERE clause uses, so the
        /// key never changes through this method. Columns not in the SET list keep their stored
        /// values: pendiente, porcrentabilidad, codlista, costo, precioreal, preciouni and all
        /// secondary-unit columns.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            // renglonorigen is written wrapped in quotes, unlike nroorigen; the database then has
            // to convert that text to the column's type.
            string strquery="update detalleComanda set codarticulo='"+SqlTexto(this.pcodarticulo)+"',cantidad="+this.pcantidad.ToString().Replace(",",".")+",precio="+this.pprecio.ToString().Replace(",",".")+",total="+this.ptotal.ToString().Replace(",",".")+",registro="+this.pregistro.ToString()+",codComanda="+
                                                        this.pcodComanda.ToString() +",codempresa="+this.pcodempresa.ToString ()+",codalmacen='"+SqlTexto(this.pcodalmacen)+"',codmedida='"+SqlTexto(this.pcodmedida)+"' ,codimp='"+SqlTexto(this.pcodimp)+"' ,porcdescuento="+this.pporcdescuento.ToString().Replace(",",".")+" ,descuento="+this.pdescuento.ToString().Replace(",", ".")+" ,totalsindesc="+
                                                        this.ptotalsindesc .ToString().Replace (",",".")+" ,tipoorigen='"+SqlTexto(this.ptipoorigen) +"' ,nroorigen="+this.pnroorigen .ToString ()+",renglonorigen='"+this.prenglonorigen .ToString () +
                                                        "' ,descripciondetalle='"+SqlTexto(this.pdescripciondetalle)+"',codvendedordetalle='"+SqlTexto(this.pcodvendedordetalle)+"',ice="+this.pice.ToString().Replace(",",".") + "     where registro=" + this.pregistro.ToString() + " and codComanda=" + this.pcodComanda.ToString() + " and codempresa=" + this.pcodempresa.ToString();
            cnn.ActualizarTabla(strquery);
        }
        /// <summary>
        /// Removes every detail line of the given comanda and company, not just one registro, and
        /// reads no fields of this instance. CantReg on the same keys returns 0 afterwards.
        /// </summary>
        public void Eliminar(int codComanda,int codempresa)
        {
            DBAccess.DBDatos cnn = new DBAccess.DBDatos();
            string strquery = "Delete detalleComanda where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString();
            cnn.ActualizarTabla(strquery);
        }

        /// <summary>
        /// Prepares a string for use inside a quoted SQL literal. Null becomes empty text, so a
        /// null field is stored as an empty string rather than NULL. Each single quote is doubled,
        /// so it's becomes it''s, which the database reads back as it's.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

    }
}
