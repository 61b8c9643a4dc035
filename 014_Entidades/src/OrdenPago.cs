/*
 * Maps payment-order rows of the OrdenPago table, per company, onto an object and back, with
 * DBDatos running SQL text built by string concatenation. The two-argument constructor loads one
 * row into the private backing fields. Agregar and Modificar write those fields back, so an
 * instance must be filled, by that constructor or by setting every property, before it is saved.
 * The other methods work on the table directly by codorden and codempresa: counts, full and paged
 * listings, status changes, a cheque-number check and deletion. Each method creates its own
 * DBDatos, so no database state is kept between calls.
 */
using System;
using DBAccess;
using System.Data;
using System.Data.SqlClient; 

namespace Entidades
{
    public class OrdenPago
    {
        private int pcodorden;
        public int codorden {get{return pcodorden;} set {pcodorden = value;}}
        private string pstatus;
        public string status { get { return pstatus; } set { pstatus = value; } }
        private DateTime pfecha;
        public DateTime fecha { get { return pfecha; } set { pfecha = value; } }
        private string pcodbeneficiario;
        public string codbeneficiario { get { return pcodbeneficiario; } set { pcodbeneficiario = value; } }
        private string pdescripcion;
        public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
        private string pcodtipo;
        public string codtipo { get { return pcodtipo; } set { pcodtipo = value; } }
        private DateTime pfechapago;
        public DateTime fechapago { get { return pfechapago; } set { pfechapago = value; } }
        private string pcodcuentabancaria;
        public string codcuentabancaria { get { return pcodcuentabancaria; } set { pcodcuentabancaria = value; } }
        private string pcodcaja;
        public string codcaja { get { return pcodcaja; } set { pcodcaja = value; } }
        private string pcodcuentaingresoegreso;
        public string codcuentaingresoegreso { get { return pcodcuentaingresoegreso; } set { pcodcuentaingresoegreso = value; } }
        private int pcodmovimiento;
        public int codmovimiento { get { return pcodmovimiento; } set { pcodmovimiento = value; } }
        private double pmonto;
        public double monto { get { return pmonto; } set { pmonto = value; } }
        private double pmontoretencion;
        public double montoretencion { get { return pmontoretencion; } set { pmontoretencion = value; } }
        /// <summary>
        /// Stored and saved exactly as assigned; nothing in this class derives it from monto and
        /// montoretencion.
        /// </summary>
        private double pmontomenosretencion;
        public double montomenosretencion { get { return pmontomenosretencion; } set { pmontomenosretencion = value; } }
        private string pcodimp;
        public string codimp { get { return pcodimp; } set { pcodimp = value; } }
        private double pmontoiva;
        public double montoiva { get { return pmontoiva; } set { pmontoiva = value; } }
        private int pcodempresa;
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        private int pnrocheque;
        public int nrocheque { get { return pnrocheque; } set { pnrocheque = value; } }
        public OrdenPago()
        {
        }

        /// <summary>
        /// Loads the row matching both keys, or resets every field to a blank state when no row
        /// matches. Strings become "", numbers 0 and dates 01/01/1901, so callers can test codorden
        /// == 0 to detect a missing order.
        /// </summary>
        public OrdenPago(int codorden,int codempresa)
        {
  			DBDatos objdata = new DBDatos();

			DataRow rw = objdata.RegistroTabla("SELECT codorden,status,fecha,codbeneficiario,descripcion,codtipo,fechapago,codcuentabancaria,codcaja,codcuentaingresoegreso,codmovimiento,monto,montoretencion,montomenosretencion,codimp,montoiva,codempresa,nrocheque FROM OrdenPago where codorden='" + codorden + "' and codempresa=" +  codempresa);
			if (rw != null)
			{
				pcodorden = Int32.Parse(rw["codorden"].ToString());
				pstatus = rw["status"].ToString().Trim();
				// A NULL date column converts to an empty string, so it is replaced by the
				// 01/01/1901 placeholder before conversion. Because day and month are both 01,
				// that literal parses the same under any day/month culture order.
				if (rw["fecha"].ToString() == "")
				{
					pfecha = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfecha = Convert.ToDateTime(rw["fecha"].ToString());
				}
				pcodbeneficiario = rw["codbeneficiario"].ToString();
				pdescripcion = rw["descripcion"].ToString();
				pcodtipo = rw["codtipo"].ToString();
				if (rw["fechapago"].ToString() == "")
				{
					pfechapago = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfechapago = Convert.ToDateTime(rw["fechapago"].ToString());
				}
				pcodcuentabancaria = rw["codcuentabancaria"].ToString();
				pcodcaja = rw["codcaja"].ToString();
				pcodcuentaingresoegreso = rw["codcuentaingresoegreso"].ToString();
				// Unlike the dates, the numeric columns are not checked for empty text, so a NULL
				// here reaches Parse as "" and throws a FormatException.
				pcodmovimiento = Int32.Parse(rw["codmovimiento"].ToString());
				pmonto = Double.Parse(rw["monto"].ToString());
				pmontoretencion = Double.Parse(rw["montoretencion"].ToString());
				pmontomenosretencion = Double.Parse(rw["montomenosretencion"].ToString());
				pcodimp = rw["codimp"].ToString();
				pmontoiva = Double.Parse(rw["montoiva"].ToString());
				pcodempresa = Int32.Parse(rw["codempresa"].ToString());
				pnrocheque = Int32.Parse(rw["nrocheque"].ToString());
				
			}
			else
			{
				pcodorden = 0;
				pstatus = "";
				pfecha =Convert.ToDateTime("01/01/1901");
				pcodbeneficiario ="";
				pdescripcion ="";
				pcodtipo ="";
				pfechapago =Convert.ToDateTime("01/01/1901");
				pcodcuentabancaria ="";
				pcodcaja ="";
				pcodcuentaingresoegreso ="";
				pcodmovimiento = 0;
				pmonto = 0;
				pmontoretencion = 0;
				pmontomenosretencion = 0;
				pcodimp ="";
				pmontoiva = 0;
				pcodempresa = 0;
				pnrocheque = 0;
				
			} 
			}

		
	/// <summary>
	/// Returns the number of orders stored for the company, read from the first column of the
	/// single row returned.
	/// </summary>
	public int CantReg(int codempresa)
	{
		
			DBDatos DB=new DBDatos();
  			return Int32.Parse(DB.RegistroTabla("select isnull(count(*),0) as cantreg FROM OrdenPago where codempresa=" + codempresa).ItemArray[0].ToString());

	}
	
	
  	/// <summary>
  	/// Returns every order of the company ordered by codorden, with the same column set the
  	/// constructor reads.
  	/// </summary>
  	public DataTable ObtenerTodos(int codempresa)
   	{
		
			DBDatos DB=new DBDatos();
			DataTable DT = DB.DatosTabla("SELECT codorden,status,fecha,codbeneficiario,descripcion,codtipo,fechapago,codcuentabancaria,codcaja,codcuentaingresoegreso,codmovimiento,monto,montoretencion,montomenosretencion,codimp,montoiva,codempresa,nrocheque FROM OrdenPago where codempresa=" + codempresa + " order by codorden");
			return DT;


 	} 

  	public DataTable ObtenerTodosPaginado(int codempresa,int paginasolicitada, int registrospagina,out int totalpaginas)
   	{
			totalpaginas = 0;
			DBDatos DB=new DBDatos();
			// Integer division gives the page count. For example, 25 rows at 10 per page:
			// (25-1)/10+1 = 2+1 = 3. With no rows, SQL Server truncates -1/10 to 0, giving 1 page.
			// A registrospagina of 0 makes this query fail with a division by zero.
			DataRow DR = DB.RegistroTabla("select  (isnull(count(*),0)-1)/" + 	registrospagina + " + 1 as totalpaginas  FROM OrdenPago where  codempresa=" + codempresa );
			totalpaginas = Int32.Parse(DR["totalpaginas"].ToString());
			// The page rows themselves come from a stored procedure that takes company, requested
			// page and page size in that order.
			DataTable DT = DB.DatosTabla("exec spOrdenPagopaginado " + codempresa +  "," + paginasolicitada +  "," + registrospagina );
			return DT;
 	} 

 	/// <summary>
 	/// strsql is placed directly before "codempresa=" in the count query, so it must be empty or a
 	/// condition ending in a connective such as "and". strsql2 is passed inside quotes to the
 	/// search procedure, which does its own filtering.
 	/// </summary>
 	public DataTable ObtenerTodosPaginado(string strsql,string strsql2,int codempresa,int paginasolicitada, int registrospagina,out int totalpaginas)
   	{
			totalpaginas = 0;
			DBDatos DB=new DBDatos();
			DataRow DR = DB.RegistroTabla("select  (isnull(count(*),0)-1)/" +	registrospagina.ToString() + " + 1 as totalpaginas  FROM OrdenPago where " + strsql + " codempresa=" + codempresa );
			totalpaginas = Int32.Parse(DR["totalpaginas"].ToString());
			DataTable DT = DB.DatosTabla("exec spOrdenPagopaginadobusqueda '" + strsql2 + "', " + codempresa +  "," + paginasolicitada +  "," + registrospagina );
			return DT;
 	} 

		/// <summary>
		/// Asks a stored procedure where an order falls for a given page size, then reads the page
		/// from column 0 and the row within it from column 1 of the returned row.
		/// </summary>
		public void ObtenerPosicion(int codorden, int codempresa,  int registrospagina,out int pagina, out int fila)
		{
			DBDatos abd=new DBDatos();
			DataRow dr = abd.RegistroTabla("exec dbo.spOrdenPagoUbicacionPaginado " + codempresa + ",'" + codorden + "'," + registrospagina);
			pagina = Int32.Parse(dr[0].ToString());
			fila = Int32.Parse(dr[1].ToString());
 		}

  	/// <summary>
  	/// Returns the integer in the first column of the row produced by the stored procedure for the
  	/// company.
  	/// </summary>
  	public int ObtenerNumero(int codempresa)
   	{
		
			DBDatos DB=new DBDatos();
			DataRow dr = DB.RegistroTabla("exec spcorremovORDEN " + codempresa + " ");
			return Int32.Parse(dr[0].ToString() );


 	} 

	/// <summary>
	/// The row the procedure may return is not read; the method reports nothing to its caller.
	/// </summary>
	public void AnularOrdenPago(int codorden, int codempresa)
	{
		DBDatos abd=new DBDatos();
		DataRow dr = abd.RegistroTabla("exec dbo.spAnularOrdenPago " + codorden + ", " + codempresa + " ");
	}

	/// <summary>
	/// resultado is the first column of the procedure's row. Its meaning is defined by the
	/// procedure, not by this class.
	/// </summary>
	public void ActivarOrdenPago(int codorden, int codempresa, out int resultado)
	{
		DBDatos abd=new DBDatos();
		DataRow dr = abd.RegistroTabla("exec dbo.spActivarOrdenPago " + codorden + ", " + codempresa + " ");
		resultado = int.Parse(dr[0].ToString());
	}

	/// <summary>
	/// Sets status to 'PAG' directly. RevertirOrdenPago sets it back to 'PEN'. Neither checks the
	/// current status first.
	/// </summary>
	public void PagarOrdenPago(int codorden, int codempresa)
	{
		DBDatos abd=new DBDatos();
		string strsql;
        strsql = "update ordenpago set status='PAG' where codorden=" + codorden + " and codempresa= " + codempresa;
        abd.ActualizarTabla(strsql);
	}


	public void RevertirOrdenPago(int codorden, int codempresa)
	{
		DBDatos abd=new DBDatos();
		string strsql;
        strsql = "update ordenpago set status='PEN' where codorden=" + codorden + " and codempresa= " + codempresa;
        abd.ActualizarTabla(strsql);
	}

	/// <summary>
	/// True when another order of the company, one not marked 'ANU', already uses this cheque
	/// number on the same bank account. The order's own codorden is excluded so that re-saving it
	/// is not flagged.
	/// </summary>
	public bool ChequeUsado(int codorden, int nrocheque, string codcuentabancaria, int codempresa )
    {
			DBDatos DB=new DBDatos();
  			// Quotes in the account are doubled for the SQL literal. A null account concatenates
  			// as empty text, so it is compared with ''.
  			if (Int32.Parse(DB.RegistroTabla("select isnull(count(*),0) as cantreg FROM ordenpago where nrocheque=" + nrocheque + " and codorden<> " + codorden + " and  codcuentabancaria='" + (codcuentabancaria == null ? null : codcuentabancaria.Replace("'","''")) + "' and status<>'ANU' and codempresa=" + codempresa).ItemArray[0].ToString())>0)
            {return true;}
            else
            {return false;}
    }

	/// <summary>
	/// True when a row with both keys exists, judged by a count greater than zero.
	/// </summary>
	public bool ExisteReg(int codorden, int codempresa)
    {
			DBDatos DB=new DBDatos();
  			if (Int32.Parse(DB.RegistroTabla("select isnull(count(*),0) as cantreg FROM OrdenPago where codorden='" + codorden.ToString() + "' and codempresa=" + codempresa ).ItemArray[0].ToString())>0)
            {return true;}
            else
            {return false;}
    }

	/// <summary>
	/// Every string field must be non-null, since Replace is called on each; a default-constructed
	/// instance fails here until they are all set. Dates go out as yyyyMMdd, which SQL Server reads
	/// the same under any language setting.
	/// </summary>
	public void Agregar()
	{

	    DBDatos abd=new DBDatos();
        string strsql;
        // Doubles are formatted with the current culture and any decimal comma is swapped for a
        // point. For example, 1234,5 becomes 1234.5, so SQL reads the value as one number and not
        // as two values.
        strsql = "insert into OrdenPago(codorden,status,fecha,codbeneficiario,descripcion,codtipo,fechapago,codcuentabancaria,codcaja,codcuentaingresoegreso,codmovimiento,monto,montoretencion,montomenosretencion,codimp,montoiva,codempresa,nrocheque) Values(" + codorden.ToString() + ",'" + pstatus.Replace("'","''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + pcodbeneficiario.Replace("'","''") + "','" + pdescripcion.Replace("'","''") + "','" + pcodtipo.Replace("'","''") + "','" + pfechapago.ToString("yyyyMMdd") + "','" + pcodcuentabancaria.Replace("'","''") + "','" + pcodcaja.Replace("'","''") + "','" + pcodcuentaingresoegreso.Replace("'","''") + "'," + codmovimiento + "," + pmonto.ToString().Replace(',','.') + "," + pmontoretencion.ToString().Replace(',','.') + "," + pmontomenosretencion.ToString().Replace(',','.') + ",'" + pcodimp.Replace("'","''") + "'," + pmontoiva.ToString().Replace(',','.') + "," + codempresa + "," + pnrocheque + ")";
        abd.ActualizarTabla(strsql);
	}

	/// <summary>
	/// Rewrites all columns except status, which only PagarOrdenPago and RevertirOrdenPago change.
	/// The WHERE clause uses the same pcodorden and pcodempresa that are assigned, so the key
	/// values never change; the row to update is the one whose keys the instance already holds.
	/// </summary>
	public void Modificar()
	{

	    DBDatos abd=new DBDatos();
        string strsql;
        strsql = "update OrdenPago set  codorden = " + pcodorden + ",fecha='" + pfecha.ToString("yyyyMMdd") + "',codbeneficiario='" + pcodbeneficiario.Replace("'","''") + "',descripcion='" + pdescripcion.Replace("'","''") + "',codtipo='" + pcodtipo.Replace("'","''") + "',fechapago='" + pfechapago.ToString("yyyyMMdd") + "',codcuentabancaria='" + pcodcuentabancaria.Replace("'","''") + "',codcaja='" + pcodcaja.Replace("'","''") + "',codcuentaingresoegreso='" + pcodcuentaingresoegreso.Replace("'","''") + "', codmovimiento = " + pcodmovimiento + ",monto=" + pmonto.ToString().Replace(',','.') + ",montoretencion=" + pmontoretencion.ToString().Replace(',','.') + ",montomenosretencion=" + pmontomenosretencion.ToString().Replace(',','.') + ",codimp='" + pcodimp.Replace("'","''") + "',montoiva=" + pmontoiva.ToString().Replace(',','.') + ", codempresa = " + pcodempresa + ", nrocheque = " + pnrocheque + " where codorden = '" + pcodorden + "' and codempresa=" + pcodempresa;
        abd.ActualizarTabla(strsql);
	}


	/// <summary>
	/// Deletes the row matching both keys; a missing row is not reported.
	/// </summary>
	public void Eliminar(int codorden,int codempresa) 
	{
	
	    DBDatos abd=new DBDatos();
        string strsql;
        strsql = "Delete OrdenPago where codorden='" + codorden + "' and codempresa=" + codempresa; 
  		abd.ActualizarTabla(strsql);
	}	

}

}
