/*
 * Holds one cotizacion line, keyed by registro, codcotizacion and codempresa, and reads and writes
 * it in the DetalleCotizacion table through DBDatos. Besides the base line fields, it carries a
 * group of extra values, valorsec through codlista, declared at the end of the class. AgregarM and
 * ObtenerTodosM cover that group fully, while the other methods write or return only parts of it.
 * The three-argument constructor loads a line by key. Agregar and AgregarM insert the fields, and
 * Modificar and ModificarM rewrite the row at the key held in them. All SQL is built as text, with
 * strings passed through SqlTexto and doubles written with a decimal point.
 */
using DBAccess;
using System;
using System.Data;

namespace Entidades
{

    public class DetalleCotizacion
    {
       #region Variables Locales
       /// <summary>
       /// Article code; each ObtenerTodos variant joins it with codempresa to articulo to fetch
       /// nombrearticulo.
       /// </summary>
       private string pcodarticulo			;
       private double pcantidad			;
       private double pprecio			;
       private double ptotal			;
       /// <summary>
       /// Line number inside the cotizacion. Every list query sorts by it. With pcodcotizacion and
       /// pcodempresa it is the key matched by the constructor, Modificar and ModificarM.
       /// </summary>
       private int pregistro			;
       /// <summary>
       /// Cotizacion number, held as int; ExisteReg takes it as a string instead and compares it as
       /// a quoted literal.
       /// </summary>
       private int pcodcotizacion			;
       private string pcodmedida			;
       private string pcodalmacen			;
       private string pcodimp			;
       /// <summary>
       /// Discount percentage, stored as supplied. Nothing in this class derives descuento, total
       /// or totalsindesc from it, cantidad or precio.
       /// </summary>
       private double pporcdescuento			;
       private double pdescuento			;
       private double ptotalsindesc			;
       private int pcodempresa			;
       private string ptipoorigen			;
       private int pnroorigen			;
       private int prenglonorigen			;
       /// <summary>
       /// Written by Agregar and AgregarM and loaded by the constructor. Neither Modificar nor
       /// ModificarM includes it, so updates keep the stored value.
       /// </summary>
       private double ppendiente			;
       #endregion

       #region Propiedades
       public string codarticulo			
        {
            set
            {
                pcodarticulo			= value;
            }
            get
            {
                return pcodarticulo			;
            }
        }
	   public double cantidad			
        {
            set
            {
                pcantidad			= value;
            }
            get
            {
                return pcantidad			;
            }
        }
	   public double precio			
        {
            set
            {
                pprecio			= value;
            }
            get
            {
                return pprecio			;
            }
        }
	   public double total			
        {
            set
            {
                ptotal			= value;
            }
            get
            {
                return ptotal			;
            }
        }
	   public int registro			
        {
            set
            {
                pregistro			= value;
            }
            get
            {
                return pregistro			;
            }
        }
	   public int codcotizacion			
        {
            set
            {
                pcodcotizacion			= value;
            }
            get
            {
                return pcodcotizacion			;
            }
        }
	   public string codmedida			
        {
            set
            {
                pcodmedida			= value;
            }
            get
            {
                return pcodmedida			;
            }
        }
	   public string codalmacen			
        {
            set
            {
                pcodalmacen			= value;
            }
            get
            {
                return pcodalmacen			;
            }
        }
	   public string codimp			
        {
            set
            {
                pcodimp			= value;
            }
            get
            {
                return pcodimp			;
            }
        }
	   public double porcdescuento			
        {
            set
            {
                pporcdescuento			= value;
            }
            get
            {
                return pporcdescuento			;
            }
        }
	   public double descuento			
        {
            set
            {
                pdescuento			= value;
            }
            get
            {
                return pdescuento			;
            }
        }
	   public double totalsindesc			
        {
            set
            {
                ptotalsindesc			= value;
            }
            get
            {
                return ptotalsindesc			;
            }
        }
	   public int codempresa			
        {
            set
            {
                pcodempresa			= value;
            }
            get
            {
                return pcodempresa			;
            }
        }
	public string tipoorigen			
        {
            set
            {
                ptipoorigen			= value;
            }
            get
            {
                return ptipoorigen			;
            }
        }
	public int nroorigen			
        {
            set
            {
                pnroorigen			= value;
            }
            get
            {
                return pnroorigen			;
            }
        }
	public int renglonorigen			
        {
            set
            {
                prenglonorigen			= value;
            }
            get
            {
                return prenglonorigen			;
            }
        }
	public double pendiente			
        {
            set
            {
                ppendiente			= value;
            }
            get
            {
                return ppendiente			;
            }
        }
	
	
	
	
	
	
	
	
	
	
	
	
        #endregion

		
		#region Instanciamiento de Objetos

		/// <summary>
		/// Creates an empty line whose strings stay null until set. SqlTexto turns null into '' on
		/// write, except for pcodlista, which AgregarM needs to be non-null.
		/// </summary>
		public DetalleCotizacion()
		{ }

		/// <summary>
		/// Loads the line matching all three keys, including the extra values declared at the end
		/// of the class. preciouni is not among the selected columns, so it stays 0 here.
		/// </summary>
		public DetalleCotizacion(int registro,int codcotizacion,int codempresa)
		{
			DBDatos consultasBD			= new DBDatos();
			DataRow oRegistro			= consultasBD.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,porcdescuento,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal FROM DetalleCotizacion where registro=" + registro.ToString() + "  and codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString() + "");
			// No matching row: strings become "" and numbers 0, so every string AgregarM writes is
			// non-null. pdescuento, ptotalsindesc and ppreciouni are not assigned and keep their
			// default of 0.
			if (oRegistro==null)
			{
				this.pcodarticulo		= "";
				this.pcantidad		= 0;
				this.pprecio		= 0;
				this.ptotal		= 0;
				this.pporcdescuento		= 0;
				this.pregistro		= 0;
				this.pcodempresa		= 0;
				this.pcodcotizacion		= 0;
				this.pcodmedida		= "";
				this.pcodalmacen		= "";
				this.pcodimp		= "";
			    this.ptipoorigen = "";
			    this.pnroorigen = 0;
			    this.prenglonorigen = 0;
			    this.ppendiente = 0;
			    this.pvalorsec = 0;
			    this.pcontenidosec = 0;
			    this.pcodmedidasec = "";
			    this.pcantidadsec = 0;
			    this.ppreciosec = 0;
			    this.ptotalsec = 0;
			    this.pdescripciondetalle = "";
			    this.pcodvendedordetalle = "";
			    this.pporcrentabilidad = 0;
			    this.pcodlista = "";
			    this.pprecioreal = 0;
			}
			else
			{
				
				// Numeric columns go through ToString and then Double.Parse or int.Parse, all in
				// the current culture. A NULL in any of them, including the sec columns, gives an
				// empty string, and Parse throws FormatException.
				this.pcodarticulo		= oRegistro["codarticulo"].ToString();
				this.pcantidad		= Double.Parse(oRegistro["cantidad"].ToString());
				this.pprecio		= Double.Parse(oRegistro["precio"].ToString());
				this.ptotal		= Double.Parse(oRegistro["total"].ToString());
				this.pporcdescuento		= Double.Parse(oRegistro["porcdescuento"].ToString());
				this.pdescuento		= Double.Parse(oRegistro["descuento"].ToString());
				this.ptotalsindesc		= Double.Parse(oRegistro["totalsindesc"].ToString());
				// Key fields come from the arguments, which the WHERE clause has already matched.
				this.pregistro		= registro;
				this.pcodempresa		= codempresa;
				this.pcodcotizacion		= codcotizacion;
				this.pcodmedida		= oRegistro["codmedida"].ToString();
				this.pcodalmacen		= oRegistro["codalmacen"].ToString();
				this.pcodimp		= oRegistro["codimp"].ToString();
			    this.ptipoorigen		= oRegistro["tipoorigen"].ToString();
			    this.pnroorigen = int.Parse(oRegistro["nroorigen"].ToString()); ;
			    this.prenglonorigen = int.Parse(oRegistro["renglonorigen"].ToString());
			    this.ppendiente = Double.Parse(oRegistro["pendiente"].ToString());
			    // Loaded from the same row. ObtenerTodosM and ObtenerTodosM2 return these columns
			    // too, but ObtenerTodos does not.
			    this.pvalorsec = Double.Parse(oRegistro["valorsec"].ToString());
			    this.pcontenidosec = Double.Parse(oRegistro["contenidosec"].ToString());
			    this.pcodmedidasec = oRegistro["codmedidasec"].ToString();
			    this.pcantidadsec = Double.Parse(oRegistro["cantidadsec"].ToString());
			    this.ppreciosec = Double.Parse(oRegistro["preciosec"].ToString());
			    this.ptotalsec = Double.Parse(oRegistro["totalsec"].ToString());
			    this.pdescripciondetalle = oRegistro["descripciondetalle"].ToString();
			    this.pcodvendedordetalle = oRegistro["codvendedordetalle"].ToString();
			    this.pporcrentabilidad = Double.Parse(oRegistro["porcrentabilidad"].ToString());
			    this.pcodlista = oRegistro["codlista"].ToString();
			    this.pprecioreal = Double.Parse(oRegistro["precioreal"].ToString());
            }
		}

		#endregion

		#region Funciones

		/// <summary>
		/// Doubles every apostrophe for a single-quoted SQL literal, e.g. D'Oro becomes D''Oro.
		/// Null becomes "", giving ''.
		/// </summary>
		private static string SqlTexto(string valor)
		{
			return valor == null ? "" : valor.Replace("'", "''");
		}

		/// <summary>
		/// Counts the lines of one cotizacion of one company. count(*) always returns one row, so
		/// the result is 0, rather than a missing row, when there are no lines.
		/// </summary>
		public int CantReg(int codcotizacion,int codempresa)
		{
			DBDatos consultasBD		= new DBDatos();
			return int.Parse(consultasBD.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleCotizacion where codcotizacion=" + codcotizacion.ToString()+ " and codempresa=" + codempresa.ToString() + "" ) ["cantreg"].ToString());
		}
		/// <summary>
		/// Returns the base columns of every line, ordered by registro. nombrearticulo comes from a
		/// correlated subquery that gives NULL when no article matches. None of the sec columns is
		/// included.
		/// </summary>
		public DataTable ObtenerTodos(int codcotizacion,int codempresa)
		{
			DBDatos consulta		= new DBDatos();
			return consulta.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallecotizacion.codarticulo and p.codempresa=DetalleCotizacion.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,totalsindesc       FROM DetalleCotizacion where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
		}

        /// <summary>
        /// Returns the same rows and order as ObtenerTodos, plus valorsec through preciouni and
        /// codlista, so it covers every extra field that AgregarM writes.
        /// </summary>
        public DataTable ObtenerTodosM(int codcotizacion, int codempresa)
        {
            DBDatos consulta = new DBDatos();
            return consulta.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion.codarticulo and p.codempresa=DetalleCotizacion.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,precioreal,preciouni,totalsindesc,codlista  FROM DetalleCotizacion where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Returns the ObtenerTodosM columns except codlista, for every line of the cotizacion and
        /// company, ordered by registro.
        /// </summary>
        public DataTable ObtenerTodosM2(int codcotizacion, int registro, int codempresa)
        {
            DBDatos consulta = new DBDatos();
            return consulta.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion.codarticulo and p.codempresa=DetalleCotizacion.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,precioreal,preciouni,totalsindesc  FROM DetalleCotizacion where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + "  order by registro");
        }

        /// <summary>
        /// Puts registro first and adds seleccion, a decimal(18,4) column fixed at 0 on every row,
        /// so the returned DataTable carries a numeric column that callers can fill in per line.
        /// codlista is included, but the sec columns are not.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codcotizacion, int codempresa)
        {
            DBDatos consulta = new DBDatos();
            return consulta.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion.codarticulo and p.codempresa=detallecotizacion.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente,totalsindesc,codlista        FROM DetalleCotizacion where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// True when the count for this registro is above zero. codcotizacion arrives as text and
        /// is compared as a quoted literal after SqlTexto.
        /// </summary>
        public bool ExisteReg(int registro,string codcotizacion ,int codempresa)
		{
			DBDatos consultasBD		= new DBDatos();
			if ( int.Parse(consultasBD.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleCotizacion where registro=" + registro.ToString() + " and codcotizacion='" + SqlTexto(codcotizacion)  + "' and codempresa=" + codempresa.ToString() + "" ) ["cantreg"].ToString())>0)
			{
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Inserts 18 columns: the base line plus codmedidasec. Columns it does not list get
		/// whatever the table supplies on insert. Doubles are written with ToString().Replace(",",
		/// "."), so 3.75 formatted as "3,75" in a decimal-comma culture is sent as 3.75.
		/// </summary>
		public void Agregar()
		{
			
			DBDatos consulta		= new DBDatos();
			string insert = "insert into DetalleCotizacion(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,codmedidasec) values('" + SqlTexto(this.pcodarticulo)+ "'," + this.pcantidad.ToString().Replace(",",".")+ "," + this.pprecio.ToString().Replace(",",".")+ "," + this.ptotal.ToString().Replace(",",".")+ "," + this.pregistro.ToString()+ "," + this.pcodcotizacion.ToString()+ "," + this.pcodempresa.ToString()+ ",'" + SqlTexto(this.pcodalmacen)+ "','" + SqlTexto(this.pcodmedida)+ "','" + SqlTexto(this.pcodimp)+ "'," + this.pporcdescuento.ToString().Replace(",",".")+ "," + this.pdescuento.ToString().Replace(",",".")+ "," + this.ptotalsindesc.ToString().Replace(",",".")+ " ,'" + SqlTexto(this.ptipoorigen)+ "'," + this.pnroorigen.ToString() + "," + this.prenglonorigen.ToString() + "," + this.ppendiente.ToString().Replace(",", ".") + ",'" + SqlTexto(this.pcodmedidasec) + "')";
            consulta.ActualizarTabla(insert);
		}

		/// <summary>
		/// Inserts all 29 columns, including every extra field. pcodlista is escaped with a direct
		/// Replace call instead of SqlTexto, so it must hold a string, not null, when this runs. No
		/// check is made for an existing key; ExisteReg answers that separately.
		/// </summary>
		public void AgregarM()
        {

           
            DBDatos consulta = new DBDatos();
            string insert = "insert into DetalleCotizacion(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni) values('" + SqlTexto(this.pcodarticulo) + "'," + this.pcantidad.ToString().Replace(",", ".") + "," + this.pprecio.ToString().Replace(",", ".") + "," + this.ptotal.ToString().Replace(",", ".") + "," + this.pregistro.ToString() + "," + this.pcodcotizacion.ToString() + "," + this.pcodempresa.ToString() + ",'" + SqlTexto(this.pcodalmacen) + "','" + SqlTexto(this.pcodmedida) + "','" + SqlTexto(this.pcodimp) + "'," + this.pporcdescuento.ToString().Replace(",", ".") + "," + this.pdescuento.ToString().Replace(",", ".") + "," + this.ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(this.ptipoorigen) + "'," + this.pnroorigen.ToString() + "," + this.prenglonorigen.ToString() + "," + this.ppendiente.ToString().Replace(",", ".") +"," + this.pvalorsec.ToString().Replace (",",".")+","+this.pcontenidosec.ToString().Replace(",",".")+",'"+SqlTexto(this.pcodmedidasec)+"',"+this.pcantidadsec.ToString().Replace (",",".")+","+this.ppreciosec.ToString().Replace(",",".")+","+this.ptotalsec.ToString().Replace(",",".")+",'"+SqlTexto(pdescripciondetalle)+"','"+SqlTexto(pcodvendedordetalle)+"',"+this.pporcrentabilidad.ToString().Replace (",",".")+",'"+ this.pcodlista.Replace ("'","''")+"',"+this.pprecioreal.ToString ().Replace(",",".")+","+this.ppreciouni.ToString().Replace(",",".")+")";
            consulta.ActualizarTabla(insert);
        }

        /// <summary>
        /// Rewrites the row at the current pregistro, pcodcotizacion and pcodempresa. The SET
        /// clause assigns those three their own values, so the key cannot change here. Besides the
        /// base columns, it updates codlista, but not pendiente or any other extra field.
        /// </summary>
        public void Modificar()
		{
			
			DBDatos consulta		= new DBDatos();
            string update = "update DetalleCotizacion set codarticulo='" + SqlTexto(this.pcodarticulo)+ "',cantidad=" + this.pcantidad.ToString().Replace (",",".")+ ",precio=" + this.pprecio.ToString().Replace (",",".")+ ",total=" + this.ptotal.ToString().Replace (",",".")+ ",registro=" + this.pregistro.ToString()+ ",codcotizacion=" + this.pcodcotizacion.ToString()+ ",codempresa=" + this.pcodempresa.ToString()+ ",codalmacen='" + SqlTexto(this.pcodalmacen)+ "',codmedida='" + SqlTexto(this.pcodmedida)+ "' ,codimp='" + SqlTexto(this.pcodimp)+ "' ,porcdescuento=" + this.pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + this.pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + this.ptotalsindesc.ToString().Replace (",",".")+ " ,tipoorigen='" +SqlTexto(this.ptipoorigen)  + "' ,nroorigen=" + this.pnroorigen.ToString() + ",renglonorigen='" + this.prenglonorigen.ToString() +"',codlista ='"+ SqlTexto(this.codlista) +"'    where registro=" + this.pregistro.ToString()+ " and codcotizacion=" + this.pcodcotizacion.ToString()+ " and codempresa=" + this.pcodempresa.ToString()+ "";
            consulta.ActualizarTabla(update);
		}

		/// <summary>
		/// Deletes every line of the given cotizacion and company at once; the object's fields are
		/// not used.
		/// </summary>
		public void Eliminar(int codcotizacion, int codempresa)
		{
			DBDatos consulta		= new DBDatos();
            string delete = "Delete DetalleCotizacion where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString();
            consulta.ActualizarTabla(delete);
		}
        /// <summary>
        /// Uses the same key and base columns as Modificar, but updates descripciondetalle and
        /// codvendedordetalle instead of codlista. pendiente, the sec numbers, porcrentabilidad,
        /// precioreal and preciouni are left as stored.
        /// </summary>
        public void ModificarM()
        {

            DBDatos consulta = new DBDatos();
            string update = "update DetalleCotizacion set codarticulo='" + SqlTexto(this.pcodarticulo) + "',cantidad=" + this.pcantidad.ToString().Replace(",", ".") + ",precio=" + this.pprecio.ToString().Replace(",", ".") + ",total=" + this.ptotal.ToString().Replace(",", ".") + ",registro=" + this.pregistro.ToString() + ",codcotizacion=" + this.pcodcotizacion.ToString() + ",codempresa=" + this.pcodempresa.ToString() + ",codalmacen='" + SqlTexto(this.pcodalmacen) + "',codmedida='" + SqlTexto(this.pcodmedida) + "' ,codimp='" + SqlTexto(this.pcodimp) + "' ,porcdescuento=" + this.pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + this.pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + this.ptotalsindesc.ToString().Replace(",", ".") + " ,tipoorigen='" + SqlTexto(this.ptipoorigen) + "' ,nroorigen=" + this.pnroorigen.ToString() + ",renglonorigen='" + this.prenglonorigen.ToString() + "' ,descripciondetalle='" + SqlTexto(pdescripciondetalle) + "',codvendedordetalle='" + SqlTexto(pcodvendedordetalle) + "'   where registro=" + this.pregistro.ToString() + " and codcotizacion=" + this.pcodcotizacion.ToString() + " and codempresa=" + this.pcodempresa.ToString() + "";
            consulta.ActualizarTabla(update);
        }
        #endregion


        /// <summary>
        /// Except for codmedidasec, the fields from pvalorsec to ptotalsec are loaded by the
        /// constructor, returned by ObtenerTodosM and ObtenerTodosM2, and written only by AgregarM;
        /// no update method changes them.
        /// </summary>
        private double pvalorsec;
        public double valorsec
        {
            set
            {
                pvalorsec = value;
            }
            get
            {
                return pvalorsec;
            }
        }
        private double pcontenidosec;
        public double contenidosec
        {
            set
            {
                pcontenidosec = value;
            }
            get
            {
                return pcontenidosec;
            }
        }
        /// <summary>
        /// Unlike the other fields of this group, it is also written by Agregar, escaped through
        /// SqlTexto.
        /// </summary>
        private string pcodmedidasec;
        public string codmedidasec
        {
            set
            {
                pcodmedidasec = value;
            }
            get
            {
                return pcodmedidasec;
            }
        }
        private double pcantidadsec;
        public double cantidadsec
        {
            set
            {
                pcantidadsec = value;
            }
            get
            {
                return pcantidadsec;
            }
        }
        private double ppreciosec;
        public double preciosec
        {
            set
            {
                ppreciosec = value;
            }
            get
            {
                return ppreciosec;
            }
        }
        private double ptotalsec;
        public double totalsec
        {
            set
            {
                ptotalsec = value;
            }
            get
            {
                return ptotalsec;
            }
        }
        /// <summary>
        /// Written by AgregarM on insert and by ModificarM, the only update that changes it;
        /// ObtenerTodosM and ObtenerTodosM2 return it.
        /// </summary>
        private string pdescripciondetalle;
        public string descripciondetalle
        {
            set
            {
                pdescripciondetalle = value;
            }
            get
            {
                return pdescripciondetalle;
            }
        }

        /// <summary>
        /// Follows the same path as pdescripciondetalle: inserted by AgregarM and updated only by
        /// ModificarM.
        /// </summary>
        private string pcodvendedordetalle;
        public string codvendedordetalle
        {
            set
            {
                pcodvendedordetalle = value;
            }
            get
            {
                return pcodvendedordetalle;
            }
        }


        /// <summary>
        /// Loaded by the constructor and inserted only by AgregarM; neither update method changes
        /// it afterwards.
        /// </summary>
        private double pporcrentabilidad;
        public double porcrentabilidad
        {
            set
            {
                pporcrentabilidad = value;
            }
            get
            {
                return pporcrentabilidad;
            }
        }

        /// <summary>
        /// Same path as pporcrentabilidad: loaded by the constructor, inserted by AgregarM, never
        /// updated.
        /// </summary>
        private double pprecioreal;
        public double precioreal
        {
            set
            {
                pprecioreal = value;
            }
            get
            {
                return pprecioreal;
            }
        }

        /// <summary>
        /// Not loaded by the constructor, so it stays 0 on a loaded line unless set. It reaches the
        /// table only through AgregarM and comes back from ObtenerTodosM and ObtenerTodosM2.
        /// </summary>
        private double ppreciouni;
        public double preciouni
        {
            set
            {
                ppreciouni = value;
            }
            get
            {
                return ppreciouni;
            }
        }

        /// <summary>
        /// Written by AgregarM and Modificar, and returned by ObtenerTodosM and
        /// ObtenerTodosParaBuscar, but not by ObtenerTodosM2.
        /// </summary>
        private string pcodlista;
        public string codlista
        {
            set
            {
                pcodlista = value;
            }
            get
            {
                return pcodlista;
            }
        }
    }
}
