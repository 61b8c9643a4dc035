/*
 * Maps rows of the Documcc table to an object whose private fields mirror the columns one to one.
 * It also offers the queries, updates and stored-procedure calls that work on those rows. The two
 * loading constructors fill every field except impuestostring from one row, or from fixed blanks
 * when no row comes back. Agregar, Modificar and their transaction twins write the fields back.
 * The remaining methods take their keys as arguments and do not touch the instance. Every method
 * that reaches the database creates its own DBDatos and builds SQL text by concatenation, passing
 * text values through EscaparTexto.
 */
using System;
using DBAccess;
using System.Data;

namespace Entidades
{
	public class Documcc
	{
		/// <summary>
		/// Together with pnumero and pcodempresa, this field forms the key that the first
		/// constructor, ExisteReg, Modificar and Eliminar use to find one row.
		/// </summary>
		private string		ptipodoc;
		private string		pcodcliente;
		private string		pcodvendedor;
		private int		pnumero;
		private DateTime		pfecemis;
		private DateTime		pfecvenc;
		private string		pstatus;
		/// <summary>
		/// This field and pnumerodocaso point to another document. The second constructor,
		/// ExisteRegAsociado and the Aso methods search by this pair instead of by the row's own
		/// key.
		/// </summary>
		private string		ptipodocaso;
		private int		pnumerodocaso;
		private string		pnumerocontrol;
		private string		pnumerocomp;
		private string		pdescripcion;
		private string		pcodimp;
		private double		ptotalexento;
		private double		ptotalimponible;
		private double		pporcimp;
		private double		ptotalimpuesto;
		private double		ptotalneto;
		private double		psaldo;
		private string      pnumeroplanillaexp;
		/// <summary>
		/// Neither constructor reads this value from the row. A successful load copies the
		/// codempresa argument, and a failed load sets it to 0.
		/// </summary>
		private int			pcodempresa;
		private int         pnroorigen;
		/// <summary>
		/// Neither constructor loads this field, so after a load it stays null until a caller sets
		/// it. The write methods send it through EscaparTexto, which turns null into an empty
		/// string.
		/// </summary>
		private string      pimpuestostring;
        private string      pnroautorizacion;
        private string      pcodcorrelativo;

		public int nroorigen
		{
            get
            {
                return this.pnroorigen;
            }
			set
			{
                pnroorigen = value;
			}
		}

		public string tipodoc
		{
			get
			{
				return this.ptipodoc;
			}
			set
			{
                ptipodoc = value;
			}
		}

		public string codcliente
		{
			get
			{
				return this.pcodcliente;
			}
			set
			{
				pcodcliente = value;
			}
		}

		public string codvendedor
		{
			get
			{
				return this.pcodvendedor;
			}
			set
			{
				pcodvendedor = value;
			}
		}

		public int numero
		{
			get
			{
				return this.pnumero;
			}
			set
			{
				pnumero = value;
			}
		}

		public DateTime fecemis
		{
			get
			{
				return this.pfecemis;
			}
			set
			{
				pfecemis = value;
			}
		}

		public DateTime fecvenc
		{
			get
			{
				return this.pfecvenc;
			}
			set
			{
				pfecvenc = value;
			}
		}

		public string status
		{
			get
			{
				return this.pstatus;
			}
			set
			{
				pstatus = value;
			}
		}

		public string tipodocaso
		{
			get
			{
				return this.ptipodocaso;
			}
			set
			{
				ptipodocaso = value;
			}
		}

		public int numerodocaso
		{
			get
			{
				return this.pnumerodocaso;
			}
			set
			{
				pnumerodocaso = value;
			}
		}

		public string numerocontrol
		{
			get
			{
				return this.pnumerocontrol;
			}
			set
			{
				pnumerocontrol = value;
			}
		}

		public string numerocomp
		{
			get
			{
				return this.pnumerocomp;
			}
			set
			{
				pnumerocomp = value;
			}
		}

		public string descripcion
		{
			get
			{
				return this.pdescripcion;
			}
			set
			{
				pdescripcion = value;
			}
		}

		public string codimp
		{
			get
			{
				return this.pcodimp;
			}
			set
			{
				pcodimp = value;
			}
		}

		public double totalexento
		{
			get
			{
				return this.ptotalexento;
			}
			set
			{
				ptotalexento = value;
			}
		}

		public double totalimponible
		{
			get
			{
				return this.ptotalimponible;
			}
			set
			{
				ptotalimponible = value;
			}
		}

		public double totalimpuesto
		{
			get
			{
				return this.ptotalimpuesto;
			}
			set
			{
				ptotalimpuesto = value;
			}
		}

		public double totalneto
		{
			get
			{
				return this.ptotalneto;
			}
			set
			{
				ptotalneto = value;
			}
		}

		public double saldo
		{
			get
			{
				return this.psaldo;
			}
			set
			{
				psaldo = value;
			}
		}
        
		public double porcimp
		{
			get
			{
				return this.pporcimp;
			}
			set
			{
				pporcimp = value;
			}
		}
		
		public string numeroplanillaexp
		{
			get
			{
				return this.pnumeroplanillaexp;
			}
			set
			{
				pnumeroplanillaexp = value;
			}
		}

		public int codempresa
		{
			get
			{
				return this.pcodempresa;
			}
			set
			{
				pcodempresa = value;
			}
		}

        public string impuestostring
        {
            get
            {
                return this.pimpuestostring;
            }
            set
            {
                pimpuestostring = value;
            }
        }

        public string nroautorizacion
        {
            get
            {
                return this.pnroautorizacion;
            }
            set
            {
                pnroautorizacion = value;
            }
        }

        public string codcorrelativo
        {
            get
            {
                return this.pcodcorrelativo;
            }
            set
            {
                pcodcorrelativo = value;
            }
        }

        /// <summary>
        /// Leaves every field at its CLR default: null strings, zero numbers and DateTime.MinValue.
        /// Null strings reach the database as '' because each write passes them through
        /// EscaparTexto.
        /// </summary>
        public Documcc()
		{
			
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, and maps
		/// null to an empty string. For example, it's becomes it''s.
		/// </summary>
		private static string EscaparTexto(string valor)
		{
			return valor == null ? "" : valor.Replace("'", "''");
		}


		/// <summary>
		/// Loads the row whose tipodoc, numero and codempresa match the arguments. A null row from
		/// RegistroTabla counts as not found, and the else branch then fills every field with
		/// blanks instead of leaving defaults.
		/// </summary>
		public Documcc(string tipodoc, int numero, int codempresa)
		{

			DBDatos db =new DBDatos();
			DataRow dt=db.RegistroTabla("SELECT tipodoc,codcliente,codvendedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaexp,nroautorizacion,codcorrelativo FROM Documcc where tipodoc='" +
				EscaparTexto(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString());

			if (dt!=null)
			{
				// A NULL column converts to "" through ToString. The integer and double columns
				// below must therefore hold values, or int.Parse and double.Parse throw.
				ptipodoc = dt["tipodoc"].ToString();
				pcodcliente = dt["codcliente"].ToString();
				pcodvendedor = dt["codvendedor"].ToString();
				pnumero = int.Parse(dt["numero"].ToString());
				// An empty date string covers a NULL fecemis. The fixed value 01/01/1901 takes its
				// place, and it parses the same whether the culture reads day or month first.
				if (dt["fecemis"].ToString()=="")
				{
					pfecemis = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfecemis = Convert.ToDateTime(dt["fecemis"].ToString());
				}

				if (dt["fecvenc"].ToString()=="")
				{
					pfecvenc = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfecvenc = Convert.ToDateTime(dt["fecvenc"].ToString());
				}
				// Trim drops surrounding spaces, so callers can compare status directly with codes
				// such as 'ANU'.
				pstatus = dt["status"].ToString().Trim();
                ptipodocaso = dt["tipodocaso"].ToString();
				pnumerodocaso = int.Parse(dt["numerodocaso"].ToString());
				pnumerocontrol= dt["numerocontrol"].ToString();
				pnumerocomp= dt["numerocomp"].ToString();
				pdescripcion= dt["descripcion"].ToString();
				pcodimp= dt["codimp"].ToString();
				// The stored number is read back through its current-culture string form, which
				// double.Parse then reads in the same culture.
				ptotalexento= double.Parse(dt["totalexento"].ToString());
				ptotalimponible= double.Parse(dt["totalimponible"].ToString());
				pporcimp = double.Parse(dt["porcimp"].ToString());
				ptotalimpuesto= double.Parse(dt["totalimpuesto"].ToString());
				ptotalneto= double.Parse(dt["totalneto"].ToString());
				psaldo = double.Parse(dt["saldo"].ToString());
				pnumeroplanillaexp = dt["numeroplanillaexp"].ToString();
                pnroautorizacion = dt["nroautorizacion"].ToString();
				// The company comes from the argument, not from the row. The query already
				// filtered on it, so the two values agree.
				pcodempresa = codempresa;
                pcodcorrelativo = dt["codcorrelativo"].ToString();
			}
			else
			{
				// No row matched. Strings become empty, numbers become 0, and both dates get the
				// same 01/01/1901 placeholder that the found branch uses for empty dates.
				ptipodoc="";
				pcodcliente="";
				pcodvendedor="";
				pnumero=0;
				pfecemis = Convert.ToDateTime("01/01/1901");
				pfecvenc = Convert.ToDateTime("01/01/1901");
				pstatus="";
				ptipodocaso="";
				pnumerodocaso=0;
				pnumerocontrol="";
				pnumerocomp="";
				pdescripcion="";
				pcodimp="";
				ptotalexento=0;
				ptotalimponible=0;
				pporcimp=0;
				ptotalimpuesto=0;
				ptotalneto=0;
				psaldo=0;
				pcodempresa=0;
				pnumeroplanillaexp = "";
                pnroautorizacion = "";
                pcodcorrelativo = "";
			}
		}

		/// <summary>
		/// Loads by the associated-document pair (tipodocaso, numerodocaso) together with tipodoc
		/// and company. top 1 keeps at most one row when several share that pair. Field handling is
		/// the same as in the first constructor.
		/// </summary>
		public Documcc(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{

			DBDatos db =new DBDatos();
			DataRow dt=db.RegistroTabla("SELECT top 1 tipodoc,codcliente,codvendedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaexp,nroautorizacion,codcorrelativo FROM Documcc where tipodoc='" +
				EscaparTexto(tipodoc) + "' and tipodocaso='" + EscaparTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString());

			if (dt!=null)
			{
				ptipodoc = dt["tipodoc"].ToString();
				pcodcliente = dt["codcliente"].ToString();
				pcodvendedor = dt["codvendedor"].ToString();
				pnumero = int.Parse(dt["numero"].ToString());
				if (dt["fecemis"].ToString()=="")
				{
					pfecemis = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfecemis = Convert.ToDateTime(dt["fecemis"].ToString());
				}

				if (dt["fecvenc"].ToString()=="")
				{
					pfecvenc = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfecvenc = Convert.ToDateTime(dt["fecvenc"].ToString());
				}
				pstatus = dt["status"].ToString().Trim();
                ptipodocaso = dt["tipodocaso"].ToString();
				pnumerodocaso = int.Parse(dt["numerodocaso"].ToString());
				pnumerocontrol= dt["numerocontrol"].ToString();
				pnumerocomp= dt["numerocomp"].ToString();
				pdescripcion= dt["descripcion"].ToString();
				pcodimp= dt["codimp"].ToString();
				ptotalexento= double.Parse(dt["totalexento"].ToString());
				ptotalimponible= double.Parse(dt["totalimponible"].ToString());
				pporcimp = double.Parse(dt["porcimp"].ToString());
				ptotalimpuesto= double.Parse(dt["totalimpuesto"].ToString());
				ptotalneto= double.Parse(dt["totalneto"].ToString());
				psaldo = double.Parse(dt["saldo"].ToString());
				pnumeroplanillaexp = dt["numeroplanillaexp"].ToString();
				pcodempresa = codempresa;
				pnroautorizacion = dt["nroautorizacion"].ToString();
                pcodcorrelativo = dt["codcorrelativo"].ToString();
            }
			else
			{
				ptipodoc="";
				pcodcliente="";
				pcodvendedor="";
				pnumero=0;
				pfecemis = Convert.ToDateTime("01/01/1901");
				pfecvenc = Convert.ToDateTime("01/01/1901");
				pstatus="";
				ptipodocaso="";
				pnumerodocaso=0;
				pnumerocontrol="";
				pnumerocomp="";
				pdescripcion="";
				pcodimp="";
				ptotalexento=0;
				ptotalimponible=0;
				pporcimp=0;
				ptotalimpuesto=0;
				ptotalneto=0;
				psaldo=0;
				pcodempresa=0;
				pnumeroplanillaexp = "";
				pnroautorizacion = "";
                pcodcorrelativo = "";
			}
		}



		/// <summary>
		/// Counts the Documcc rows of one company and parses the single cantreg column of the
		/// returned row.
		/// </summary>
		public int CantReg(int codempresa)
		{
			
			DBDatos db =new DBDatos();
			int cantreg= int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg " +
				"FROM Documcc where codempresa=" +
				codempresa.ToString())["cantreg"].ToString());
			return cantreg;
		}

		/// <summary>
		/// Returns all rows of one company, with the same columns the constructors read, ordered by
		/// tipodoc and then numero.
		/// </summary>
		public DataTable ObtenerTodos(int codempresa)
		{
			
			DBDatos db =new DBDatos();
			DataTable result= db.DatosTabla("SELECT tipodoc,numero,status,codcliente,fecemis," +
				"fecvenc,codvendedor,tipodocaso,numerodocaso,numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible," +
				"porcimp,totalimpuesto,totalneto, saldo,numeroplanillaexp,nroautorizacion,codcorrelativo FROM Documcc where " +
                " codempresa=" + codempresa.ToString() + " order by tipodoc,numero");

			return result;
		}


        /// <summary>
        /// Hands the company code to spObtenerTodosDocumcc and returns whatever table it produces.
        /// </summary>
        public DataTable ObtenerTodos2Tipo(int codempresa)
        {

            DBDatos db = new DBDatos();
            DataTable result = db.DatosTabla("exec spObtenerTodosDocumcc " +
                codempresa.ToString() + " ");

            return result;
        }

		/// <summary>
		/// Lists one tipodoc for a company, newest number first. A correlated subquery supplies the
		/// client name from cliente, or '' when none matches. Several columns get display aliases:
		/// Fecha, Total, Estado and Cliente.
		/// </summary>
		public DataTable ObtenerTodosTipoDoc(string tipo,int codempresa)
		{
			
			DBDatos db =new DBDatos();
			DataTable result= db.DatosTabla("select Numero,isnull((select top 1 nombre from cliente where " +
				"codempresa="+codempresa.ToString()+" and codcliente=documcc.codcliente),'') as Cliente, " +
				"fecemis as Fecha, totalneto as Total,Saldo,[status] as Estado,Descripcion " +
				"From Documcc where tipodoc='"+EscaparTexto(tipo)+"' and "+
				"codempresa="+codempresa.ToString()+" order by numero desc ");

			return result;
		}


		/// <summary>
		/// Passes the quoted client code and the company to spBuscaCuentaCxC and returns its table.
		/// </summary>
		public DataTable CuentaCxc(string codcliente,int codempresa)
		{
			
			DBDatos db =new DBDatos();
			DataTable result= db.DatosTabla("exec spBuscaCuentaCxC '" + EscaparTexto(codcliente) + "' ," + 
				codempresa.ToString() );
			return result;
		}

		/// <summary>
		/// Lists a client's documents with a nonzero saldo. It leaves out rows whose status is
		/// 'ANU', rows of tipodoc 'retc', and numbers already present in detallecobrodocumcc for
		/// this codcobro with the same tipodoc and company. operacion comes from tipodoccc by
		/// document type. Style 103 turns the dates into day/month/year text, so fecemis2 keeps the
		/// raw date for sorting. Rows sort by that date, then by operacion descending.
		/// </summary>
		public DataTable ObtenerDocumentosPendientes(int codcobro,string codcliente,int codempresa)
		{
			DBDatos db =new DBDatos();
			DataTable result= db.DatosTabla("SELECT tipodoc,numero,numerocomp,'operacion'=(select top 1 tipodoccc.operacion from " +
				"tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, " +
				"fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from " +
				"documcc d where codcliente= '" + EscaparTexto(codcliente) + "' and saldo<>0 and " +
                " status <> 'ANU' and codempresa=" + codempresa.ToString() + "  and d.tipodoc<>'retc' and numero not in (select numero from " +
				"detallecobrodocumcc d2 where d2.codcobro= " + codcobro.ToString() + " and d.tipodoc=d2.tipodoc " +
				"and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 " +
				"tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");

			return result;
		}

        public DataTable ObtenerPendientesFACTGlobalClientes(int codempresa, string cat1, string cat2)
        {
            DBDatos db = new DBDatos();
            // Applies the same quote doubling as EscaparTexto, inline, and maps null to "".
            string c1 = (cat1 ?? "").Replace("'", "''");
            string c2 = (cat2 ?? "").Replace("'", "''");
            // Joins FACT documents with positive saldo and a status other than 'ANU' to their
            // client in the same company. An empty category disables its filter: with cat1 = "",
            // the test ''='' is true for every row. With cat1 = "A", only clients whose cat1 is A
            // pass. The trailing CAST columns come back blank but with fixed SQL types.
            DataTable result = db.DatosTabla(
                "SELECT d.codempresa, d.codcliente, c.nombre AS nombreCliente, ISNULL(c.cat1,'') AS cat1, ISNULL(c.cat2,'') AS cat2, " +
                "d.tipodoc, d.numero, d.numerocomp AS numerodocprov, CONVERT(varchar, CONVERT(date, d.fecemis, 103), 103) AS fecemisFact, " +
                "d.fecemis AS fecemis2, d.totalneto, d.saldo, " +
                "CAST(NULL AS datetime) AS fecemisCobro, " +
                "CAST('' AS varchar(5))  AS Destino, CAST('' AS varchar(5))  AS FormaPago, CAST('' AS varchar(30)) AS Cuenta, " +
                "CAST('' AS varchar(50)) AS NroDocPago, CAST(0.00 AS decimal(18,2)) AS Monto " +
                "FROM Documcc d " +
                "INNER JOIN Cliente c ON c.codcliente=d.codcliente AND c.codempresa=d.codempresa " +
                "WHERE d.tipodoc='FACT' AND d.saldo > 0 AND ISNULL(d.status,'') <> 'ANU' AND d.codempresa=" + codempresa.ToString() +
                " AND ('" + c1 + "'='' OR ISNULL(c.cat1,'')='" + c1 + "') AND ('" + c2 + "'='' OR ISNULL(c.cat2,'')='" + c2 + "') " +
                "ORDER BY c.nombre, d.fecemis ASC");
            return result;
        }

		/// <summary>
		/// Computes the page count in SQL as (count-1)/registrospagina + 1 using integer division.
		/// With 25 rows and 10 per page, that gives 24/10 + 1 = 3. With 0 rows, T-SQL truncates
		/// -1/10 to 0, so it still reports 1 page. The rows for the requested page come from
		/// spDocumccpaginado.
		/// </summary>
		public DataTable ObtenerTodosPaginado(int codempresa,int paginasolicitada,int registrospagina,out int totalpaginas)
		{
			// An out parameter must be assigned before the method returns, so it starts at 0 until
			// the count query answers.
			totalpaginas=0;
			DBDatos db =new DBDatos();
			DataRow totalPaginas =db.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() +
				" + 1 as totalpaginas  FROM documcc where " +
                " codempresa=" + codempresa.ToString());
			totalpaginas= int.Parse(totalPaginas["totalpaginas"].ToString());


			DataTable result= db.DatosTabla("exec spDocumccpaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + 
				"," + registrospagina.ToString());
			return result;
		}

		/// <summary>
		/// strsql is pasted right after "where" and before "codempresa=". It must therefore be
		/// empty or a condition ending in "and", such as "status='PAG' and ".
		/// </summary>
		public DataTable ObtenerTodosPaginado(string strsql,string strsql2,int codempresa,int paginasolicitada,int registrospagina,out int totalpaginas)
		{
			totalpaginas=0;
			DBDatos db =new DBDatos();
			DataRow totalPaginas =db.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() +
				" + 1 as totalpaginas  FROM documcc where " + strsql +
                " codempresa=" + codempresa.ToString());
			totalpaginas= int.Parse(totalPaginas["totalpaginas"].ToString());


			// strsql2 goes between single quotes without EscaparTexto, so any quote inside it must
			// already be doubled. This filter and strsql must describe the same rows, or
			// totalpaginas will not match the pages the procedure returns.
			DataTable result= db.DatosTabla("exec spDocumccpaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + 
				"," + registrospagina.ToString());
			return result;
		}

		/// <summary>
		/// Reports whether a row with this tipodoc, numero and company exists, from a count greater
		/// than zero.
		/// </summary>
		public bool ExisteReg(string tipodoc,int numero,int codempresa)
		{
			DBDatos db =new DBDatos();
			int cantreg= int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcc where tipodoc='" + EscaparTexto(tipodoc) + "' and numero=" + 
				numero.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());

			if (cantreg>0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Same check by the associated pair plus tipodoc, with no filter on status.
		/// </summary>
		public bool ExisteReg(string tipodocaso,int numerodocaso, int codempresa, string tipodoc)
		{
			
			DBDatos db =new DBDatos();
			int cantreg= int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcc where tipodoc='"+ EscaparTexto(tipodoc) + 
				"' and tipodocaso='" + EscaparTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + 
				" and codempresa=" + codempresa.ToString())["cantreg"].ToString());

			if (cantreg>0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		
		/// <summary>
		/// Inserts all fields as a new row. The column list and the value list must stay in the
		/// same order. Text goes through EscaparTexto, and dates use yyyyMMdd, a form SQL Server
		/// reads the same under any language setting.
		/// </summary>
		public void Agregar()
		{
			
			DBDatos db =new DBDatos();
			string strsql ="insert into Documcc(tipodoc,codcliente,codvendedor,numero," + 
				"fecemis,fecvenc,numeroplanillaexp,status,tipodocaso,numerodocaso," + 
				"numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp," + 
				"totalimpuesto,totalneto,saldo,impuestostring,nroautorizacion,codcorrelativo,codempresa) values (" +
				"'" + EscaparTexto(ptipodoc) + "' , '" + EscaparTexto(pcodcliente) + "' , '" + EscaparTexto(pcodvendedor) + "'," + 
				pnumero.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + EscaparTexto(pnumeroplanillaexp) + "','" + 
				EscaparTexto(pstatus) + "','" + EscaparTexto(ptipodocaso) + "'," + pnumerodocaso.ToString() +
				", '" + EscaparTexto(pnumerocontrol) + "','" + EscaparTexto(pnumerocomp) + "','" + EscaparTexto(pdescripcion) + 
				"','" + EscaparTexto(pcodimp) + "'," + ptotalexento.ToString().Replace(",",".") + "," + 
				ptotalimponible.ToString().Replace(",",".") + "," + pporcimp.ToString().Replace(",",".")+ ", " + 
				ptotalimpuesto.ToString().Replace(",",".") + " , " + ptotalneto.ToString().Replace(",",".") + 
				" , " + psaldo.ToString().Replace(",",".") + " , '"+ EscaparTexto(pimpuestostring)  + "' , '" +
				EscaparTexto(pnroautorizacion) + "', '" +
				EscaparTexto(pcodcorrelativo) + "' , " +
				pcodempresa.ToString()	 + ")";
		
			db.ActualizarTabla(strsql);
		}


		/// <summary>
		/// Builds the same insert as Agregar but sends it through ActualizarTablaTransaccion. A
		/// change to either statement has to be copied to the other.
		/// </summary>
		public void AgregarConTransaccion()
		{
			
			DBDatos db =new DBDatos();
			
			string strsql="insert into Documcc(tipodoc,codcliente,codvendedor,numero," + 
				"fecemis,fecvenc,numeroplanillaexp,status,tipodocaso,numerodocaso," + 
				"numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp," + 
				"totalimpuesto,totalneto,saldo,impuestostring,nroautorizacion,codcorrelativo,codempresa) values (" +
				"'" + EscaparTexto(ptipodoc) + "' , '" + EscaparTexto(pcodcliente) + "' , '" + EscaparTexto(pcodvendedor) + "'," + 
				pnumero.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + EscaparTexto(pnumeroplanillaexp) + "','" + 
				EscaparTexto(pstatus) + "','" + EscaparTexto(ptipodocaso) + "'," + pnumerodocaso.ToString() +
				", '" + EscaparTexto(pnumerocontrol) + "','" + EscaparTexto(pnumerocomp) + "','" + EscaparTexto(pdescripcion) + 
				"','" + EscaparTexto(pcodimp) + "'," + ptotalexento.ToString().Replace(",",".") + "," + 
				ptotalimponible.ToString().Replace(",",".") + "," + pporcimp.ToString().Replace(",",".")+ ", " + 
				ptotalimpuesto.ToString().Replace(",",".") + " , " + ptotalneto.ToString().Replace(",",".") + 
				" , " + psaldo.ToString().Replace(",",".") + " , '"+ EscaparTexto(pimpuestostring)  + "' , '" +
				EscaparTexto(pnroautorizacion) + "', '" +
				EscaparTexto(pcodcorrelativo) + "' , " +
				pcodempresa.ToString()	 + ")";
		
			db.ActualizarTablaTransaccion(strsql);
		}


		/// <summary>
		/// Sends only a subset of fields to spCrearDocumcc, as positional arguments in the order
		/// the procedure expects. numero, fecvenc, saldo and the separate totals are not sent. The
		/// method returns the first column of the procedure's row parsed as an int.
		/// </summary>
		public int AgregarSP()
		{
			
			DBDatos db =new DBDatos();
            string strsql = "exec dbo.spCrearDocumcc '" + EscaparTexto(ptipodoc)+ "' , '" +
				EscaparTexto(pcodcliente) + "' , '" + EscaparTexto(pcodvendedor)+ "','" + 
				pfecemis.ToString("yyyyMMdd") + "'," + 
				ptotalneto.ToString().Replace(",",".") + ",'" + 
				EscaparTexto(pimpuestostring)  + "' , '" + 
				EscaparTexto(pdescripcion)  + "','" + 
				EscaparTexto(pnumerocomp)  + "','" + 
				EscaparTexto(pnumerocontrol)  + "'," +
				pcodempresa.ToString();
			int num=int.Parse(db.RegistroTabla(strsql)[0].ToString());
			return num;
		}

		/// <summary>
		/// Passes the same arguments as AgregarSP plus numero before codempresa. Keep that
		/// positional order in line with spDocumcc_Update.
		/// </summary>
		public void ModificarSP()
		{
			
			DBDatos db =new DBDatos();

			string strsql = "exec dbo.spDocumcc_Update '" + EscaparTexto(ptipodoc)+ "' , '" +
				EscaparTexto(pcodcliente) + "' , '" + EscaparTexto(pcodvendedor)+ "','" + 
				pfecemis.ToString("yyyyMMdd") + "'," + 
				ptotalneto.ToString().Replace(",",".") + ",'"+ 
				EscaparTexto(pimpuestostring)  + "' , '" + 
				EscaparTexto(pdescripcion)  + "','" + 
				EscaparTexto(pnumerocomp)  + "','" + 
				EscaparTexto(pnumerocontrol)  + "'," +
				pnumero.ToString() +"," +  pcodempresa.ToString();

			db.ActualizarTabla(strsql);
		}

		/// <summary>
		/// Returns the first column of the row from spcorreDOCCXC for this tipodoc and company,
		/// parsed as an int.
		/// </summary>
		public int ObtenerNumero(string tipodoc,int codempresa)
		{
            
            DBDatos db = new DBDatos();
            
			int num=int.Parse(db.RegistroTabla("exec spcorreDOCCXC '" + EscaparTexto(tipodoc) + "'," + codempresa.ToString() + " ")[0].ToString());
			return num;
		}

		/// <summary>
		/// Issues exactly the same procedure call as ObtenerNumero.
		/// </summary>
		public int ObtenerNumeroADEL(string tipodoc,int codempresa)
		{
			DBDatos db =new DBDatos();
			int num=int.Parse(db.RegistroTabla("exec spcorreDOCCXC '" + EscaparTexto(tipodoc) + "'," + codempresa.ToString() + " ")[0].ToString());
			return num;

		}

		/// <summary>
		/// spDocumccUbicacionPaginado returns one row: column 0 is read as the page and column 1 as
		/// the row within that page, for the given page size.
		/// </summary>
		public void ObtenerPosicion(string tipodoc,int numero,int codempresa,int registrospagina,out int pagina,out int fila)
		{
			
			DBDatos db =new DBDatos();
			DataRow ubicacion = db.RegistroTabla("exec dbo.spDocumccUbicacionPaginado " + codempresa.ToString() + ",'" + 
				EscaparTexto(tipodoc) + "'," + numero.ToString() + "," + registrospagina.ToString());
			pagina = int.Parse(ubicacion[0].ToString());
			fila = int.Parse(ubicacion[1].ToString());

		}

		/// <summary>
		/// Rewrites every column except status from the fields. The WHERE clause uses the current
		/// values of ptipodoc, pnumero and pcodempresa. Changing any of them before the call
		/// therefore targets the row with the new key, not the one that was loaded.
		/// </summary>
		public void Modificar()
		{
			
			DBDatos db =new DBDatos();
			string strsql ="update Documcc set tipodoc='" +
				EscaparTexto(ptipodoc)	+ "' , codcliente='" +
				EscaparTexto(pcodcliente)	+ "' , codvendedor='" +
				EscaparTexto(pcodvendedor)	+ "',numero=" +
				pnumero.ToString()	+ ",fecemis='" +
				pfecemis.ToString("yyyyMMdd")  +"',fecvenc='" + pfecvenc.ToString("yyyyMMdd")  +"',tipodocaso='" +
				EscaparTexto(ptipodocaso) + "',numerodocaso=" +
				pnumerodocaso.ToString()	+ ", numerocontrol='" +
				EscaparTexto(pnumerocontrol) + "',numerocomp='" +
				EscaparTexto(pnumerocomp)	+ "',descripcion='" +
				EscaparTexto(pdescripcion) + "',codimp='" +
				EscaparTexto(pcodimp)	+ "',totalexento=" +
				ptotalexento.ToString().Replace(",",".")	+ ",totalimponible=" +
				ptotalimponible.ToString().Replace(",",".")	+ ",porcimp=" +
				pporcimp.ToString().Replace(",",".") + ", totalimpuesto=" +
				ptotalimpuesto.ToString().Replace(",",".")	+ ",totalneto=" +
				ptotalneto.ToString().Replace(",",".")	+ ",saldo=" +
				psaldo.ToString().Replace(",",".")	+ ",numeroplanillaexp='" +
				EscaparTexto(pnumeroplanillaexp)	+ "',impuestostring='" +
				EscaparTexto(pimpuestostring)  + "', codempresa=  " + pcodempresa.ToString() + " , " + 
				"nroautorizacion='"+EscaparTexto(pnroautorizacion)+"',codcorrelativo='"+EscaparTexto(pcodcorrelativo)+"' where tipodoc='" +
				EscaparTexto(ptipodoc)	+ "' and numero="+pnumero.ToString() + " and codempresa=" + pcodempresa.ToString();

			db.ActualizarTabla(strsql);
		}

		/// <summary>
		/// Same update as Modificar, sent through ActualizarTablaTransaccion, so changes to one
		/// statement belong in both.
		/// </summary>
		public void ModificarConTransaccion()
		{
			
			DBDatos db =new DBDatos();
			string strsql ="update Documcc set tipodoc='" +
				EscaparTexto(ptipodoc)	+ "' , codcliente='" +
				EscaparTexto(pcodcliente)	+ "' , codvendedor='" +
				EscaparTexto(pcodvendedor)	+ "',numero=" +
				pnumero.ToString()	+ ",fecemis='" +
				pfecemis.ToString("yyyyMMdd")  +"',fecvenc='" + pfecvenc.ToString("yyyyMMdd")  +"',tipodocaso='" +
				EscaparTexto(ptipodocaso) + "',numerodocaso=" +
				pnumerodocaso.ToString()	+ ", numerocontrol='" +
				EscaparTexto(pnumerocontrol) + "',numerocomp='" +
				EscaparTexto(pnumerocomp)	+ "',descripcion='" +
				EscaparTexto(pdescripcion) + "',codimp='" +
				EscaparTexto(pcodimp)	+ "',totalexento=" +
				ptotalexento.ToString().Replace(",",".")	+ ",totalimponible=" +
				ptotalimponible.ToString().Replace(",",".")	+ ",porcimp=" +
				pporcimp.ToString().Replace(",",".") + ", totalimpuesto=" +
				ptotalimpuesto.ToString().Replace(",",".")	+ ",totalneto=" +
				ptotalneto.ToString().Replace(",",".")	+ ",saldo=" +
				psaldo.ToString().Replace(",",".")	+ ",numeroplanillaexp='" +
				EscaparTexto(pnumeroplanillaexp)	+ "',impuestostring='" +
				EscaparTexto(pimpuestostring)  + "', codempresa=  " + pcodempresa.ToString() + " , " +
				"nroautorizacion='"+EscaparTexto(pnroautorizacion)+"',codcorrelativo='"+EscaparTexto(pcodcorrelativo)+"' where tipodoc='" +
				EscaparTexto(ptipodoc)	+ "' and numero="+pnumero.ToString() + " and codempresa=" + pcodempresa.ToString();

			db.ActualizarTablaTransaccion(strsql);
		}

		/// <summary>
		/// Points the row with key (vtipodoc, vnumeroAnterior, vcodempresa) at a new associated
		/// document by rewriting tipodocaso and numerodocaso only.
		/// </summary>
		public void ModificarNCI(string vtipodoccaso, string vtipodoc, int vnumeroAnterior, int vnumerodocaso,
          int vcodempresa)
		{
			
			DBDatos db =new DBDatos();
			string strsql ="update Documcc set tipodocaso='" +
				EscaparTexto(vtipodoccaso) + "' ,numerodocaso=" +
                vnumerodocaso.ToString() + " where tipodoc='" +
				EscaparTexto(vtipodoc) + "' and numero=" + vnumeroAnterior.ToString() + " and codempresa=" + 
				vcodempresa.ToString();
			
			db.ActualizarTabla(strsql);
		}

		/// <summary>
		/// Writes one documento value into three columns (factura, numerocomp and
		/// numeroplanillaexp), stores clave in nroautorizacion, and resets both dates. The
		/// codfactura argument selects the row through numero.
		/// </summary>
		public void ActualizarTipoFactura(DateTime fecemis,DateTime fecvenc,string documento,string clave,int
			codfactura,int codempresa,string tipodoc)
		{
			
			DBDatos db =new DBDatos();
			string strsql ="update Documcc set factura='" +
				EscaparTexto(documento) + "',numerocomp='" +
				EscaparTexto(documento) + "', numeroplanillaexp='" +
				EscaparTexto(documento) + "',nroautorizacion= '" +
                EscaparTexto(clave) + "' ,fecemis='" +
				fecemis.ToString("yyyyMMdd") + "' ,fecvenc='" +
				fecvenc.ToString("yyyyMMdd") + "' where numero=" +
				codfactura.ToString() + " and tipodoc='"+EscaparTexto(tipodoc)+"' and codempresa=" + 
				codempresa.ToString();
			
			db.ActualizarTabla(strsql);
					
		}

		/// <summary>
		/// Deletes detail rows before the header that shares their key, so no DetalleDocumcc rows
		/// remain keyed to a removed Documcc row.
		/// </summary>
		public void Eliminar(string tipodoc,int numero,int codempresa)
		{
			
			DBDatos db = new DBDatos();
			string strsql= "Delete DetalleDocumcc where tipodoc='" + EscaparTexto(tipodoc) + 
				"' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString();

			db.ActualizarTabla(strsql);

			strsql= "Delete Documcc where tipodoc='" + EscaparTexto(tipodoc) + 
				"' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString();

			db.ActualizarTabla(strsql);
		}

		/// <summary>
		/// Always writes the new saldo. A saldo of zero or below also sets status to 'PAG'. A
		/// positive value, such as 12.5, changes only saldo and leaves the status untouched.
		/// </summary>
		public void ActualizarSaldo(double saldo,string tipodoc,int numero,int codempresa)
		{
			
			DBDatos db =new DBDatos();
			string strsql="update Documcc set saldo=" + saldo.ToString().Replace(",",".") + 
				" where tipodoc='" + EscaparTexto(tipodoc) + "' and numero='" + numero.ToString() + 
				"' and codempresa=" + codempresa.ToString();
			//Actualizar Saldo
			db.ActualizarTabla(strsql);

			if (saldo<=0)
			{
                //Colocar documcc como pagados
				strsql="update documcc set status='PAG' where " +
					" tipodoc='" + EscaparTexto(tipodoc) + "' and numero='" + numero.ToString() + 
					"' and codempresa=" + codempresa.ToString();
				db.ActualizarTabla(strsql);
			}
			
		}

		/// <summary>
		/// Same two steps as ActualizarSaldo, each sent through ActualizarTablaTransaccion.
		/// </summary>
		public void ActualizarSaldoConTransaccion(double saldo,string tipodoc,int numero,int codempresa)
		{
			
			DBDatos db =new DBDatos();
			string strsql="update Documcc set saldo=" + saldo.ToString().Replace(",",".") + 
				" where tipodoc='" + EscaparTexto(tipodoc) + "' and numero='" + numero.ToString() + 
				"' and codempresa=" + codempresa.ToString();
			//Actualizar Saldo
			db.ActualizarTablaTransaccion(strsql);

			if (saldo<=0)
			{
				//Colocar documcc como pagados
				strsql="update documcc set status='PAG' where " +
					" tipodoc='" + EscaparTexto(tipodoc) + "' and numero='" + numero.ToString() + 
					"' and codempresa=" + codempresa.ToString();
				db.ActualizarTablaTransaccion(strsql);
			}
			
		}

		/// <summary>
		/// Calls the scalar function FCodigoImpuestoExento and returns its single value as text.
		/// </summary>
		public string CodigoImpuestoExento()
		{
			
			DBDatos db =new DBDatos();
			string codigo=db.RegistroTabla("select dbo.FCodigoImpuestoExento()")[0].ToString();
			return codigo;
		}

		/// <summary>
		/// Like ExisteReg by associated pair, but it ignores rows whose status is 'ANU'.
		/// </summary>
		public bool ExisteRegAsociado(string tipodocaso,int numerodocaso,int codempresa,
			string tipodoc)
		{
			
			DBDatos db =new DBDatos();
			int cantreg= int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcc where status<>'ANU' and tipodoc='"+EscaparTexto(tipodoc) + 
				"' and tipodocaso='" + EscaparTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + 
				" and codempresa=" + codempresa.ToString())["cantreg"].ToString());

			if (cantreg>0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

        /// <summary>
        /// Identical count to ExisteReg by associated pair, with no status filter.
        /// </summary>
        public bool ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa,
            string tipodoc)
        {

            DBDatos db = new DBDatos();
            int cantreg = int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcc where tipodoc='" + EscaparTexto(tipodoc) +
                "' and tipodocaso='" + EscaparTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() +
                " and codempresa=" + codempresa.ToString())["cantreg"].ToString());

            if (cantreg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// Runs spActualizarDocs_cxc for the whole company and returns its table. The client code
		/// plays no part in the SQL.
		/// </summary>
		public DataTable ActualizarCxC(string codcliente,int codempresa)
		{
			DBDatos db =new DBDatos();
			DataTable result=db.DatosTabla(" exec spActualizarDocs_cxc " + codempresa.ToString() );
			return result;
		}

		/// <summary>
		/// Lists a client's FACT documents that can still take a retencion. They must not have
		/// status 'ANU', must have a matching factura that also isn't 'ANU', must have a factura
		/// text exactly 17 characters long, and must have no row yet in RetencioncDetalle. total is
		/// totalexento plus totalimponible. numfactura comes from factura.numeroplanillaexp.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesRet(int codRetencion,string codcliente,int codempresa)
		{
			DBDatos db =new DBDatos();
			DataTable result= db.DatosTabla(" SELECT tipodoc,numero,'numfactura'=(select numeroplanillaexp from factura where " + 
				"codempresa=" + codempresa.ToString() + " and codfactura=d.numero) , 'operacion'=" +
				"(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total, convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, " +
				"fecemis as fecemis2, convert(varchar, (CONVERT(date,fecvenc,103)),103) as fecvenc from " +
				"documcc d where status<>'ANU' and  codcliente= '" + EscaparTexto(codcliente) + 
				"' and codempresa=" + codempresa.ToString() +
				" and tipodoc='FACT' AND numero in (select codfactura from factura where codempresa=" + codempresa.ToString() +
				" and codfactura=d.numero AND status<>'ANU') and  len(factura)=17  and numero not in (select numero from " +
				"RetencioncDetalle d2 where d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)" +
				"   order by fecemis2 ,(select top 1 " +
				"tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");


			return result;
		}

		/// <summary>
		/// Calls spAnularDocumentocc through RegistroTabla and ignores the returned row.
		/// </summary>
		public void AnularDocumcc(string tipodoc,int numerodoc,int codempresa)
		{
			DBDatos db =new DBDatos();
			db.RegistroTabla(" exec dbo.spAnularDocumentocc '" + EscaparTexto(tipodoc) + "', " + 
				numerodoc.ToString() + ", " + codempresa.ToString());
		}

		/// <summary>
		/// Hands company and invoice number to spReconstruirSaldoFactura and returns its table.
		/// </summary>
		public DataTable ReconstruirSaldoFactura(int codempresa, int codfactura)
		{
			DBDatos db =new DBDatos();
			string sql = "exec dbo.spReconstruirSaldoFactura " + codempresa.ToString() + ", " + codfactura.ToString() + " ";
			return db.DatosTabla(sql);
		}

		/// <summary>
		/// The procedure's results come back as a DataSet through DatosTablaDS, so more than one
		/// table can be returned.
		/// </summary>
		public DataSet VerificarRetencionesFactura(int codempresa, int codfactura)
		{
			DBDatos db =new DBDatos();
			string sql = "exec dbo.spVerificarRetencionesFactura " + codempresa.ToString() + ", " + codfactura.ToString() + " ";
			return db.DatosTablaDS(sql);
		}

		public DataSet DiagnosticarSaldosRetenciones(int codempresa)
		{
			DBDatos db =new DBDatos();
			string sql = "exec dbo.spDiagnosticarSaldosRetenciones " + codempresa.ToString() + " ";
			return db.DatosTablaDS(sql);
		}

		/// <summary>
		/// The simular flag is sent as 1 or 0.
		/// </summary>
		public DataTable CorregirRetencionCruzada(int codempresa, int codRetencion, bool simular)
		{
			DBDatos db =new DBDatos();
			string sql = "exec dbo.spCorregirRetencionCruzada " + codempresa.ToString() + ", " + codRetencion.ToString() + ", " + (simular ? "1" : "0") + " ";
			return db.DatosTabla(sql);
		}

		/// <summary>
		/// Same 1 or 0 flag, applied to every retencion of the company. The procedure's tables come
		/// back as a DataSet.
		/// </summary>
		public DataSet CorregirTodasRetencionesCruzadas(int codempresa, bool simular)
		{
			DBDatos db =new DBDatos();
			string sql = "exec dbo.spCorregirRetencionesCruzadasTodas " + codempresa.ToString() + ", " + (simular ? "1" : "0") + " ";
			return db.DatosTablaDS(sql);
		}

		/// <summary>
		/// Calls spActivarDocumentocc through RegistroTabla and ignores the returned row.
		/// </summary>
		public void ActivarDocumcc(string tipodoc,int numerodoc,int codempresa)
		{
			DBDatos db =new DBDatos();
			db.RegistroTabla(" exec dbo.spActivarDocumentocc '" + EscaparTexto(tipodoc) + "', " + 
				numerodoc.ToString() + ", " + codempresa.ToString());
		}

		/// <summary>
		/// Sends one T-SQL batch that counts matching rows not in status 'ANU'. It runs
		/// spAnularDocumentoccAso only when exactly one matches, so zero or two matches change
		/// nothing. The closing select 0 makes the batch return a row for RegistroTabla in either
		/// case.
		/// </summary>
		public void AnularDocumccAso(string tipodocaso,int numerodocaso,int codempresa,
            string tipodoc)
		{
			
			DBDatos db =new DBDatos();
			db.RegistroTabla(" if (select isnull(count(*),0) as cantreg FROM Documcc where status<>'ANU' and" +
				" tipodoc='" + EscaparTexto(tipodoc) +
				"' and tipodocaso='" + EscaparTexto(tipodocaso) +
				"' and numerodocaso=" +	numerodocaso.ToString() + " and " +                
				"codempresa=" + codempresa.ToString() + " ) = 1 "+
				" BEGIN exec dbo.spAnularDocumentoccAso '" +
                EscaparTexto(tipodocaso) + "', " + 
				numerodocaso.ToString() + ", " +
				codempresa.ToString()  + ", '"+
                EscaparTexto(tipodoc) +"' END "+
				" select 0 ");
		}

 		/// <summary>
 		/// Mirror of AnularDocumccAso. It runs spActivarDocumentoccAso only when exactly one
 		/// matching row has status 'ANU', and ends with select 0 so the batch always returns a row.
 		/// </summary>
 		public void ActivarDocumccAso(string tipodocaso,int numerodocaso,int codempresa,
            string tipodoc)
		{
			
			DBDatos db =new DBDatos();
			db.RegistroTabla("if (select isnull(count(*),0) as cantreg FROM Documcc where status='ANU' and"  +
				" tipodoc='" + EscaparTexto(tipodoc) +
				"' and tipodocaso='" + EscaparTexto(tipodocaso) +
				"' and numerodocaso=" +	numerodocaso.ToString() + " and " +
				"codempresa= " + codempresa.ToString() +")=1 "+
				"BEGIN exec dbo.spActivarDocumentoccAso '" +
				EscaparTexto(tipodocaso) + "', " +
				numerodocaso.ToString() + ", " +
				codempresa.ToString() + ", '" +
                EscaparTexto(tipodoc) + "'  END " +
				"select 0 ");
		}


		/// <summary>
		/// Runs spCrearRetencioncxc and hands back, through resultado, the first column of the row
		/// the procedure returns, as text.
		/// </summary>
		public void spCrearRetencioncxc(string tipodoc, int coddoc, int codempresa, string nroretiva,
			out string resultado)
		{
			
			DBDatos db =new DBDatos();
			string strsql = "exec dbo.spCrearRetencioncxc '" + EscaparTexto(tipodoc) + "'," + coddoc.ToString() +
				", " + codempresa.ToString() + ", '" + EscaparTexto(nroretiva)+ "' ";
			DataRow r=db.RegistroTabla(strsql);
			resultado=r[0].ToString();
		}

		/// <summary>
		/// Sums saldo over a client's documents whose status is not 'ANU', whose saldo is nonzero,
		/// and whose type has operacion '+' in tipodoccc. isnull turns an empty sum into 0, and a
		/// missing row also yields 0.
		/// </summary>
		public double ObtenerSaldoPendiente(string codcliente,int codempresa)
		{
			
			DBDatos db=new DBDatos();
			DataRow result=db.RegistroTabla("SELECT isnull(sum(saldo),0) from documcc d where codcliente= '" + EscaparTexto(codcliente) + "' and saldo<>0 and " +
				" status <> 'ANU' and codempresa=" + codempresa.ToString() +
				" and (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc)='+' ");

			if (result==null)
			{
				return 0;
			}
			else
			{
				return double.Parse(result[0].ToString());
			}			
		}

		/// <summary>
		/// Lists the same '+' documents whose sum ObtenerSaldoPendiente returns. It sorts by raw
		/// emission date and then by fechainc descending.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesPositivos(string codcliente,int codempresa)
		{
			DBDatos db =new DBDatos();
			DataTable result= db.DatosTabla("SELECT tipodoc,numero,saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, " +
				"fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from " +
				"documcc d where codcliente= '" + EscaparTexto(codcliente) + "' and saldo<>0 and " +
				" status <> 'ANU' and codempresa=" + codempresa.ToString() +
				" and (select top 1 tipodoccc.operacion from" +
				" tipodoccc where tipodoccc.coddoc=d.tipodoc)='+'" +
				"   order by fecemis2,fechainc DESC");

			return result;
		}

        /// <summary>
        /// Adds up the positive saldo of FACT rows with this number whose status is not 'ANU'. With
        /// no such rows, isnull makes the result 0.
        /// </summary>
        public double ObtenerSaldoFactura(int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow result = db.RegistroTabla("SELECT isnull((sum(saldo)),0) as saldo from documcc d where numero= " + numero.ToString() +
                " and saldo > 0 and " +
                " status <> 'ANU' and codempresa=" + codempresa.ToString() +
                " and tipodoc ='FACT' ");

            if (result == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToDouble(result[0].ToString());
            }
        }

        /// <summary>
        /// Same query as ObtenerSaldoFactura, returned as a one-row table instead of a double.
        /// </summary>
        public DataTable ObtenerSaldoFactura_2(int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable result = db.DatosTabla("SELECT isnull((sum(saldo)),0) as saldo from documcc d where numero= " + numero.ToString() +
                " and saldo > 0 and " +
                " status <> 'ANU' and codempresa=" + codempresa.ToString() +
                " and tipodoc ='FACT' ");

            return result;
            
        }



	}
}
