/*
 * Holds one despacho line, keyed by registro, coddespacho and codempresa, and reads and writes it
 * in the DetalleDespacho table through DBDatos. The three-argument constructor loads a line by
 * that key, or leaves blank values when no row matches. Agregar inserts the fields as a new row,
 * and Modificar rewrites the row found at the key held in the fields. CantReg, ObtenerTodos and
 * Eliminar work on all lines of one despacho of one company at once. Every statement is built as
 * SQL text, with strings passed through SqlTexto and doubles written with a decimal point.
 */
using DBAccess;
using System;
using System.Data;

namespace Entidades
{

    public class DetalleDespacho
    {
       #region Variables Locales
       /// <summary>
       /// Article code; ObtenerTodos joins it with codempresa to the articulo table to fetch the
       /// article name.
       /// </summary>
       private string pcodarticulo			;
       private double pcantidad			;
       private double pprecio			;
       private double ptotal			;
       /// <summary>
       /// Line number inside the despacho. ObtenerTodos sorts by it, and it is the first part of
       /// the key used by the constructor, ExisteReg and Modificar.
       /// </summary>
       private int pregistro			;
       /// <summary>
       /// Despacho number. With pregistro and pcodempresa it forms the key matched in Modificar's
       /// WHERE clause, so all three must be set before calling it.
       /// </summary>
       private int pcoddespacho			;
       private string pcodmedida			;
       private string pcodalmacen			;
       private string pcodimp			;
       /// <summary>
       /// Discount percentage, stored as given. No method here derives descuento, total or
       /// totalsindesc from it, so callers keep these values consistent.
       /// </summary>
       private double pporcdescuento			;
       private double pdescuento			;
       private double ptotalsindesc			;
       private int pcodempresa			;
       private string ptipoorigen			;
       private int pnroorigen			;
       private int prenglonorigen			;
       /// <summary>
       /// Written by Agregar and loaded by the constructor. Modificar's update does not include it,
       /// so an update keeps the value already stored.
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
	   public int coddespacho			
        {
            set
            {
                pcoddespacho			= value;
            }
            get
            {
                return pcoddespacho			;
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
		/// Creates an empty line whose strings stay null until set; SqlTexto turns such nulls into
		/// '' when the line is written.
		/// </summary>
		public DetalleDespacho()
		{ }

		/// <summary>
		/// Loads the line whose registro, coddespacho and codempresa all match; a missing row
		/// produces a blank object instead of an exception.
		/// </summary>
		public DetalleDespacho(int registro,int coddespacho,int codempresa)
		{
			DBDatos consultasBD			= new DBDatos();
			DataRow oRegistro			= consultasBD.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,coddespacho,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente FROM DetalleDespacho where registro=" + registro.ToString() + "  and coddespacho=" + coddespacho.ToString() + " and codempresa=" + codempresa.ToString() + "");
			// No matching row: strings become "" and numbers 0. pdescuento and ptotalsindesc are
			// not assigned here and keep their default of 0.
			if (oRegistro==null)
			{
				this.pcodarticulo		= "";
				this.pcantidad		= 0;
				this.pprecio		= 0;
				this.ptotal		= 0;
				this.pporcdescuento		= 0;
				this.pregistro		= 0;
				this.pcodempresa		= 0;
				this.pcoddespacho		= 0;
				this.pcodmedida		= "";
				this.pcodalmacen		= "";
				this.pcodimp		= "";
			    this.ptipoorigen = "";
			    this.pnroorigen = 0;
			    this.prenglonorigen = 0;
			    this.ppendiente = 0;
			}
			else
			{
				
				// Each numeric column goes through ToString and then Double.Parse, both in the
				// current culture, so the decimal separator matches. A NULL column yields an empty
				// string, and Parse throws FormatException, so these columns must hold values.
				this.pcodarticulo		= oRegistro["codarticulo"].ToString();
				this.pcantidad		= Double.Parse(oRegistro["cantidad"].ToString());
				this.pprecio		= Double.Parse(oRegistro["precio"].ToString());
				this.ptotal		= Double.Parse(oRegistro["total"].ToString());
				this.pporcdescuento		= Double.Parse(oRegistro["porcdescuento"].ToString());
				this.pdescuento		= Double.Parse(oRegistro["descuento"].ToString());
				this.ptotalsindesc		= Double.Parse(oRegistro["totalsindesc"].ToString());
				// The key fields are taken from the arguments, not from the row; they are equal
				// because the WHERE clause matched on them.
				this.pregistro		= registro;
				this.pcodempresa		= codempresa;
				this.pcoddespacho		= coddespacho;
				this.pcodmedida		= oRegistro["codmedida"].ToString();
				this.pcodalmacen		= oRegistro["codalmacen"].ToString();
				this.pcodimp		= oRegistro["codimp"].ToString();
			    this.tipoorigen		= oRegistro["tipoorigen"].ToString();
			    // nroorigen and renglonorigen are parsed as int, so a non-integer or NULL value in
			    // either column throws here.
			    this.nroorigen = int.Parse(oRegistro["nroorigen"].ToString()); ;
			    this.renglonorigen = int.Parse(oRegistro["renglonorigen"].ToString());
			    this.ppendiente = Double.Parse(oRegistro["pendiente"].ToString());
            }
		}

		#endregion
		#region Funciones

		/// <summary>
		/// Prepares text for a single-quoted SQL literal by doubling each apostrophe, e.g. O'Neil
		/// becomes O''Neil. Null becomes "", which yields the literal ''.
		/// </summary>
		private static string SqlTexto(string valor)
		{
			return valor == null ? "" : valor.Replace("'", "''");
		}

		/// <summary>
		/// Counts the lines of one despacho of one company. count(*) always returns one row, so the
		/// indexer on the result has a value to read even when there are no lines, giving 0.
		/// </summary>
		public int CantReg(int coddespacho,int codempresa)
		{
			DBDatos consultasBD				= new DBDatos();
			return int.Parse(consultasBD.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledespacho where coddespacho=" + coddespacho.ToString()+ " and codempresa=" + codempresa.ToString() + "" ) ["cantreg"].ToString());
		}
		/// <summary>
		/// Returns every line of the despacho ordered by registro. nombrearticulo comes from a
		/// correlated subquery and is NULL when no article matches. descuento, coddespacho and
		/// codempresa are not among the returned columns.
		/// </summary>
		public DataTable ObtenerTodos(int coddespacho,int codempresa)
		{
			DBDatos consulta				= new DBDatos();
			return consulta.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalledespacho.codarticulo and p.codempresa=detalledespacho.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,totalsindesc      FROM detalledespacho where  coddespacho= " + coddespacho.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
		}
		/// <summary>
		/// True when the count for this registro is above zero. coddespacho arrives as text and is
		/// compared as a quoted literal after SqlTexto.
		/// </summary>
		public bool ExisteReg(int registro,string coddespacho ,int codempresa)
		{
			DBDatos consultasBD				= new DBDatos();
			if ( int.Parse(consultasBD.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalledespacho where registro=" + registro.ToString() + " and coddespacho='" + SqlTexto(coddespacho)  + "' and codempresa=" + codempresa.ToString() + "" ) ["cantreg"].ToString())>0)
			{
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Inserts the current fields as a new row without checking whether the key already exists;
		/// ExisteReg answers that separately.
		/// </summary>
		public void Agregar()
		{
			
			DBDatos consulta				= new DBDatos();
			// Each double is formatted with ToString and then Replace(",", "."), so a
			// decimal-comma culture still yields SQL numbers: 12.5 formatted as "12,5" is sent as
			// 12.5.
			string insert					= "insert into detalledespacho(codarticulo,cantidad,precio,total,registro,coddespacho,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente) values('" + SqlTexto(this.pcodarticulo)+ "'," + this.pcantidad.ToString().Replace (",",".")+ "," + this.pprecio.ToString().Replace (",",".")+ "," + this.ptotal.ToString().Replace (",",".")+ "," + this.pregistro.ToString()+ "," + this.pcoddespacho.ToString()+ "," + this.pcodempresa.ToString()+ ",'" + SqlTexto(this.pcodalmacen)+ "','" + SqlTexto(this.pcodmedida)+ "','" + SqlTexto(this.pcodimp)+ "'," + this.pporcdescuento.ToString().Replace(",", ".") + "," + this.pdescuento.ToString().Replace(",", ".") + "," + this.ptotalsindesc.ToString().Replace (",",".")+ " ,'" + SqlTexto(this.ptipoorigen)+  "'," + this.pnroorigen.ToString() + "," + this.prenglonorigen.ToString() + "," + this.ppendiente.ToString().Replace(",", ".") + ")";
            consulta.ActualizarTabla(insert);
		}

		/// <summary>
		/// Rewrites the row at the current pregistro, pcoddespacho and pcodempresa. The SET clause
		/// assigns those three their own values, so this method cannot move a line to another key.
		/// </summary>
		public void Modificar()
		{
			
			DBDatos consulta				= new DBDatos();
			string update					= "update detalledespacho set codarticulo='" + SqlTexto(this.pcodarticulo)+ "',cantidad=" + this.pcantidad.ToString().Replace(",",".")+ ",precio=" + this.pprecio.ToString().Replace(",",".")+ ",total=" + this.ptotal.ToString().Replace(",",".")+ ",registro=" + this.pregistro.ToString()+ ",coddespacho=" + this.pcoddespacho.ToString()+ ",codempresa=" + this.pcodempresa.ToString()+ ",codalmacen='" + SqlTexto(this.pcodalmacen)+ "',codmedida='" + SqlTexto(this.pcodmedida)+ "' ,codimp='" + SqlTexto(this.pcodimp)+ "' ,porcdescuento=" + this.pporcdescuento.ToString().Replace(",",".")+ " ,descuento=" + this.pdescuento.ToString().Replace(",",".")+ " ,totalsindesc=" + this.ptotalsindesc.ToString().Replace(",",".")+ " ,tipoorigen='" + SqlTexto(this.ptipoorigen) + "' ,nroorigen=" + this.pnroorigen.ToString() + ",renglonorigen='" + this.prenglonorigen.ToString() +"'    where registro=" + this.pregistro.ToString()+ " and coddespacho=" + this.pcoddespacho.ToString()+ " and codempresa=" + this.pcodempresa.ToString()+ "";
            consulta.ActualizarTabla(update);
		}

		/// <summary>
		/// Deletes every line of the given despacho and company, not a single registro; the
		/// object's own fields are not used.
		/// </summary>
		public void Eliminar(int coddespacho, int codempresa)
		{
			DBDatos consulta				= new DBDatos();
			string delete					= "Delete detalledespacho where coddespacho=" + coddespacho.ToString() + " and codempresa=" + codempresa.ToString() + "";
            consulta.ActualizarTabla(delete);
		}

        #endregion
    }
}
