/*
 * Loads, saves and queries the payment lines kept in the DetallePagoForma2 table. Each line is
 * keyed by registro, codpago and codempresa. The key constructor fills an instance from one row,
 * and Agregar and Modificar write the current field values back. The other methods count, list or
 * delete lines, or check whether a cheque or transfer number is already used by another payment.
 * Every method opens its own DBDatos and builds the SQL as text, doubling quotes in string values
 * and inserting numeric keys through ToString.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using DBAccess;
namespace Entidades 
{
	public class DetallePagoForma2
	{
		private int pregistro;
		private int pcodpago;
		private string ptipo;
		private string pnrodocumento;	
		private string pnrotarjeta;
		private string pfechacheque;
		private int pmovimiento;
		private string pcodcaja;
		private string pcodcuenta;
		private double pmonto;
		private string pcodbanco;
		private int pcodempresa;	

		public int registro
		{
			get{return pregistro;}
			set{pregistro=value;}
		}
		public int codpago
		{
			get{return pcodpago;}
			set{pcodpago=value;}			 
		}			   
		public string tipo
		{
			get{return ptipo;}
			set{ptipo=value;}			 
		}			   
		public string nrodocumento
		{
			get{return pnrodocumento;}
			set{pnrodocumento=value;}			 
		}			   
		public string nrotarjeta
		{
			get{return pnrotarjeta;}
			set{pnrotarjeta=value;}			 
		}			   
		public string fechacheque
		{
			get{return pfechacheque;}
			set{pfechacheque=value;}			 
		}			 
		  	   
		
		public string codcaja
		{
			get{return pcodcaja;}
			set{pcodcaja=value;}			 
		}
		public string codcuenta
		{
			get{return pcodcuenta;}
			set{pcodcuenta=value;}			 
		}
		public double monto
		{
			get{return pmonto;}
			set{pmonto=value;}			 
		}
		
		public int codempresa
		{
			get{return pcodempresa;}
			set{pcodempresa=value;}			 
		}
		public string codbanco
		{
			get{return pcodbanco;}
			set{pcodbanco=value;}			 
		}
		public int movimiento
		{
			get{return pmovimiento;}
			set{pmovimiento=value;}			 
		}
		/// <summary>
		/// String fields stay null here, so every string property must be set before Agregar or
		/// Modificar, because both call Replace on them.
		/// </summary>
		public DetallePagoForma2()
		{		
		}
	public DetallePagoForma2(int registro,int codpago,int codempresa)
		{
			DBDatos conexion=new DBDatos();
			DataRow reg;
			// The three key values narrow the query to a single line of the payment.
			reg=conexion.RegistroTabla("SELECT  registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento,codbanco FROM DetallePagoForma2 where registro=" + registro.ToString() + "  and codpago=" +  codpago.ToString() + " and codempresa=" + codempresa.ToString());
			if(reg!= null)
			{
				// DBNull values become "" through ToString, so a null codpago, registro, monto or
				// movimiento column makes the Parse calls throw FormatException.
				pcodpago= int.Parse(reg["codpago"].ToString());
				pregistro= int.Parse(reg["registro"].ToString());
				ptipo= reg["tipo"].ToString();
				pnrodocumento= reg["nrodocumento"].ToString();
				pnrotarjeta= reg["nrotarjeta"].ToString();
				pfechacheque= reg["fechacheque"].ToString();
				pcodcaja= reg["codcaja"].ToString();
				pcodcuenta= reg["codcuenta"].ToString();
				// monto is parsed with the current culture, the same culture ToString uses when
				// the value is written back.
				pmonto= Double.Parse(reg["monto"].ToString());
				pmovimiento= int.Parse(reg["movimiento"].ToString());
				// Taken from the argument, which equals the row's value because the query filters
				// on it.
				pcodempresa= codempresa;
				pcodbanco= reg["codbanco"].ToString();
			}
			else
			{
				// With no matching row, every field falls back to an empty string or zero instead
				// of null, so the instance can still be passed to Agregar safely.
				pcodpago= 0;
				pregistro= 0;
				ptipo= "";
				pnrodocumento= "";
				pnrotarjeta= "";
				pfechacheque= "";
				pcodcaja= "";
				pcodcuenta= "";
				pmonto= 0;
				pmovimiento=0;
				pcodempresa= codempresa;
				pcodbanco= "";
			}
		}
		public int CantReg(int codpago,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			// COUNT(*) is never null, so this returns 0 when the payment has no lines.
			return int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetallePagoForma2 where codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
		}
		
		/// <summary>
		/// Escapes quotes in nrodocumento so a value like O'Brien stays inside the SQL literal.
		/// Returns 0 when no line of the payment has that document number.
		/// </summary>
		public int RegistroDoc(string nrodocumento,int codpago,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			DataRow reg= conexion.RegistroTabla("select registro FROM DetallePagoForma2 where codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString() + " and nrodocumento='" + (nrodocumento ?? "").Replace("'","''") + "' ");
			return reg == null ? 0 : int.Parse(reg["registro"].ToString());
		}	

		public DataTable ObtenerTodos(int codpago,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			// The lines come back ordered by registro.
			return conexion.DatosTabla("SELECT registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento,codbanco  from DetallePagoForma2 d where codpago= " + codpago.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
		}	

		public DataTable ObtenerTodosPagoPlanificado(string codpago,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			// This query has no codbanco column. codpago holds a list of codes, which ListaCodigos
			// turns into the IN clause.
			return conexion.DatosTabla("SELECT registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento  from DetallePagoForma2 d where codpago in " + ListaCodigos(codpago) + "  and codempresa=" + codempresa.ToString() + " order by registro");
		}		

		/// <summary>
		/// Example: "('12', 7)" loses its outer parentheses, splits into "'12'" and " 7", has
		/// spaces and quotes trimmed, and becomes "(12,7)". Each piece must parse as an integer, or
		/// a FormatException is thrown; null or empty input throws too, since int.Parse("") fails.
		/// </summary>
		private static string ListaCodigos(string codigos)
		{
			string lista = (codigos ?? "").Trim();
			if (lista.StartsWith("(") && lista.EndsWith(")"))
				lista = lista.Substring(1, lista.Length - 2);
			string[] partes = lista.Split(',');
			for (int i = 0; i < partes.Length; i++)
				partes[i] = int.Parse(partes[i].Trim().Trim('\'').Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			return "(" + string.Join(",", partes) + ")";
		}

		public DataTable ObtenerTodosConsultaProveedor(int codcompra,string tipo,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			// Returns the lines of every payment linked in DetallePagoDocumcp to the given
			// purchase number and document type. estado is 'Anulado' when the pago2 row has
			// anulado=1, and '' otherwise or when there is no pago2 row.
			return conexion.DatosTabla("SELECT registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento,isnull((select case when anulado=1 then 'Anulado' else '' end from pago2 where codempresa=" + codempresa.ToString() + " and codpago=d.codpago),'') as estado  from DetallePagoForma2 d where codpago in (select codpago from DetallePagoDocumcp where numero=" + codcompra.ToString() + " and tipodoc='" + (tipo ?? "").Replace("'","''") + "')  and codempresa=" + codempresa.ToString() + " order by registro");
		}			
				
		public bool ExisteReg(int registro, int codpago,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			// True when a line with this exact key already exists.
			if(int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetallePagoForma2 where registro="+ registro.ToString() + " and codpago='" + codpago.ToString() + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) >0)
				return true;
			else
				return false;
		}

		public void Agregar()
		{
			DBDatos conexion= new DBDatos();
			// The comma in monto is replaced so that a comma-decimal culture still produces a
			// valid SQL number, for example 12,5 becomes 12.5.
			string sql="insert into DetallePagoForma2(codpago,registro,tipo,nrodocumento,nrotarjeta,fechacheque,movimiento,codcaja,codcuenta,codbanco,monto,codempresa) " +
				"values(" + pcodpago.ToString() + "," +
				pregistro.ToString() + ",'" +
				ptipo.Replace("'","''").ToString() + "','" +
				pnrodocumento.Replace("'","''").ToString() + "','" +
				pnrotarjeta.Replace("'","''").ToString() + "','" +
				pfechacheque.Replace("'","''").ToString() + "'," +
				pmovimiento.ToString() + ",'" +
				pcodcaja.Replace("'","''").ToString() + "','" +
				pcodcuenta.Replace("'","''").ToString() + "','" +		
				pcodbanco.Replace("'","''").ToString() + "'," +			  				
				pmonto.ToString().Replace(",",".") + "," +
				pcodempresa.ToString()  + ")";
			conexion.ActualizarTabla(sql);
		}

		public void Modificar()
		{
			DBDatos conexion= new DBDatos();
			// The WHERE clause uses the current pregistro, pcodpago and codempresa. If the key
			// properties are changed before this call, the update targets the row with the new
			// key, not the row that was loaded.
			string sql="update DetallePagoForma2 set " +
				"codpago=" +  pcodpago.ToString() + "," +
				"registro=" +  pregistro.ToString() + "," +
				"tipo='" +  ptipo.Replace("'","''").ToString() + "'," +
				"nrodocumento='" +  pnrodocumento.Replace("'","''").ToString() + "'," +
				"nrotarjeta='" +  pnrotarjeta.Replace("'","''").ToString() + "'," +
				"fechacheque='" +  pfechacheque.Replace("'","''").ToString() + "'," +
				"movimiento= " +  pmovimiento.ToString() + "," +
				"codcaja='" +  pcodcaja.Replace("'","''").ToString() + "'," +
				"codcuenta='" +  pcodcuenta.Replace("'","''").ToString() + "'," +				
				"codbanco='" +  pcodbanco.Replace("'","''").ToString() + "'," +								
				"monto=" +  pmonto.ToString().Replace(",",".")  + "," +					
				"codempresa=" +  pcodempresa.ToString() + 
				" where registro=" + pregistro.ToString() + " and codpago= " + pcodpago.ToString() + " and codempresa=" + codempresa.ToString() ;
			conexion.ActualizarTabla(sql);
		}

		public void Eliminar(int codpago,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			// Removes every line of the payment, not a single registro.
			string sql="Delete DetallePagoForma2 where codpago="+ codpago.ToString() + " and codempresa=" + codempresa.ToString();
			conexion.ActualizarTabla(sql);
		}	
		
		public bool ChequeUsado(int registro,int codpago,int nrocheque,string codcuentabancaria,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			if(int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM pago2 p, DetallePagoForma2 d where p.codpago=d.codpago and p.codempresa=d.codempresa and  nrodocumento='" +  nrocheque.ToString() + "' and ((p.codpago<> " + codpago.ToString() + ") or (registro <> " + registro.ToString() + " and p.codpago= " + codpago.ToString() + " )) and  codcuenta='" + (codcuentabancaria ?? "").Replace("'","''") + "' and anulado=0 and p.codempresa=" + codempresa.ToString())["cantreg"].ToString()) >0)
				return true;
			else
				return false;
		}		
		public bool TransferenciaRegistrada(string FormaPag,int codpago,string nrocheque,int codempresa)
		{
			DBDatos conexion= new DBDatos();
			// A match needs the same tipo and number in a payment that is not voided. Lines of the
			// current codpago are never counted, unlike in ChequeUsado.
			if(int.Parse(conexion.RegistroTabla("select count(*) as cantreg from DetallePagoForma2 where codempresa=" + codempresa.ToString() + " and tipo='" + (FormaPag ?? "").Replace("'","''") + "' and nrodocumento='" + (nrocheque ?? "").Replace("'","''") + "' and DetallePagoForma2.codpago <> " + codpago.ToString() + "  and codpago in (select codpago from pago2 where codempresa=" + codempresa.ToString() + " and anulado<>1)")["cantreg"].ToString())>0)
				return true;
			else
				return false;
		}		
			
	}
}
