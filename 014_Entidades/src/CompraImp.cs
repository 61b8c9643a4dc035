/*
 * Maps one row of the compraimp table, keyed by purchase code and company code, to an object with
 * a field for each column, and runs every query on that table and the tables it joins. Each method
 * opens its own DBDatos connection and builds a SQL string by concatenation, doubling single
 * quotes in string values and writing decimals with a dot. The loading constructor fills the
 * fields from the database, and Agregar and Modificar write them back. A date of 01/01/1901 stands
 * for "no date" in memory, and fechaRegistroGalvefen is stored as NULL in that case. The remaining
 * methods return counts, lists, pages and lookups, or run stored procedures that annul an import
 * or create stock adjustments.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
	public class CompraImp
	{
		private int pcodcompra;
		private string pcodproveedor;
		/// <summary>
		/// Emission date; it holds 01/01/1901 when the column was empty or no row was found.
		/// </summary>
		private DateTime pfecemis;
		private DateTime pfecvenc;
		private int pcondpago;
		private string pnrocontrol;
		private string pdescripcion;
		private double pporcdescuento;
		private double pdescuento;
		private double psubtotal;
		private double pimpuesto;
		private double potro;
		private double ptotal;
		private double psaldo;
		/// <summary>
		/// Free text read and written as is; no method here parses or builds its content.
		/// </summary>
		private string pimpuestostring;
		private string pnrodoc;
		private int pcodempresa;
		private string pstatus;
		private double pexento;
		/// <summary>
		/// Import declaration number; other queries join on it as dui, numeroplanillaimp or
		/// nro_dec_imp to link provisions, declarations and adjustments to this row.
		/// </summary>
		private string pnumeroplanillaimp;
		private string pcodmoneda;
		private double ptasadecambio;
		private double pflete;
		private double pseguro;
        private double pbaseNoGraIva;
        private double pbaseImponible;
        private double pbaseImpGrav;
        private double pbaseImpExe;
        private double pmontoIce;
        private string pcodSustentoGalvefen;
        private string ptipoComprobanteGalvefen;
        /// <summary>
        /// Registration date; any year up to 1901 is written to the database as NULL by Agregar and
        /// Modificar, and an empty column reads back as 01/01/1901, so the value survives a save
        /// and reload.
        /// </summary>
        private DateTime pfechaRegistroGalvefen;
        private string ptpIdProvGalvefen;
        private string ptipoProvGalvefen;
        private string pparteRelGalvefen;
        private string pestablecimientoGalvefen;
        private string ppuntoEmisionGalvefen;
        private string psecuencialGalvefen;
        private string pautorizacionGalvefen;
        private string pformaPagoGalvefen;
        private string ppagoLocExtGalvefen;
        private string ppaisEfecPagoGalvefen;
        private string paplicConvDobTribGalvefen;
        private string ppagExtSujRetNorLegGalvefen;
        private string ppagoRegFisGalvefen;
        private bool pincluirGalvefen;
        /// <summary>
        /// Backs the galvefenCalculoManual property and column despite its own name.
        /// </summary>
        private bool patsCalculoManual;
        /// <summary>
        /// Backs galvefenObservacion and is null-coalesced on write, so a null here is stored as an
        /// empty string.
        /// </summary>
        private string patsObservacion;

		public int codcompra { get => pcodcompra; set => pcodcompra = value; }
		public string codproveedor { get => pcodproveedor; set => pcodproveedor = value; }
		public DateTime fecemis { get => pfecemis; set => pfecemis = value; }
		public DateTime fecvenc { get => pfecvenc; set => pfecvenc = value; }
		public int condpago { get => pcondpago; set => pcondpago = value; }
		public string nrocontrol { get => pnrocontrol; set => pnrocontrol = value; }
		public string descripcion { get => pdescripcion; set => pdescripcion = value; }
		public double porcdescuento { get => pporcdescuento; set => pporcdescuento = value; }
		public double descuento { get => pdescuento; set => pdescuento = value; }
		public double subtotal { get => psubtotal; set => psubtotal = value; }
		public double impuesto { get => pimpuesto; set => pimpuesto = value; }
		public double otro { get => potro; set => potro = value; }
		public double total { get => ptotal; set => ptotal = value; }
		public double saldo { get => psaldo; set => psaldo = value; }
		public string impuestostring { get => pimpuestostring; set => pimpuestostring = value; }
		public string nrodoc { get => pnrodoc; set => pnrodoc = value; }
		public int codempresa { get => pcodempresa; set => pcodempresa = value; }
		public string status { get => pstatus; set => pstatus = value; }
		public string numeroplanillaimp { get => pnumeroplanillaimp; set => pnumeroplanillaimp = value; }
		public double exento { get => pexento; set => pexento = value; }
		public string codmoneda { get => pcodmoneda; set => pcodmoneda = value; }
		public double tasadecambio { get => ptasadecambio; set => ptasadecambio = value; }
		public double flete { get => pflete; set => pflete = value; }
        public double seguro { get => pseguro; set => pseguro = value; } 
        public double baseNoGraIva { get => pbaseNoGraIva; set => pbaseNoGraIva = value; }
        public double baseImponible { get => pbaseImponible; set => pbaseImponible = value; }
        public double baseImpGrav { get => pbaseImpGrav; set => pbaseImpGrav = value; }
        public double baseImpExe { get => pbaseImpExe; set => pbaseImpExe = value; }
        public double montoIce { get => pmontoIce; set => pmontoIce = value; }
        public string codSustentoGalvefen { get => pcodSustentoGalvefen; set => pcodSustentoGalvefen = value; }
        public string tipoComprobanteGalvefen { get => ptipoComprobanteGalvefen; set => ptipoComprobanteGalvefen = value; }
        public DateTime fechaRegistroGalvefen { get => pfechaRegistroGalvefen; set => pfechaRegistroGalvefen = value; }
        public string tpIdProvGalvefen { get => ptpIdProvGalvefen; set => ptpIdProvGalvefen = value; }
        public string tipoProvGalvefen { get => ptipoProvGalvefen; set => ptipoProvGalvefen = value; }
        public string parteRelGalvefen { get => pparteRelGalvefen; set => pparteRelGalvefen = value; }
        public string establecimientoGalvefen { get => pestablecimientoGalvefen; set => pestablecimientoGalvefen = value; }
        public string puntoEmisionGalvefen { get => ppuntoEmisionGalvefen; set => ppuntoEmisionGalvefen = value; }
        public string secuencialGalvefen { get => psecuencialGalvefen; set => psecuencialGalvefen = value; }
        public string autorizacionGalvefen { get => pautorizacionGalvefen; set => pautorizacionGalvefen = value; }
        public string formaPagoGalvefen { get => pformaPagoGalvefen; set => pformaPagoGalvefen = value; }
        public string pagoLocExtGalvefen { get => ppagoLocExtGalvefen; set => ppagoLocExtGalvefen = value; }
        public string paisEfecPagoGalvefen { get => ppaisEfecPagoGalvefen; set => ppaisEfecPagoGalvefen = value; }
        public string aplicConvDobTribGalvefen { get => paplicConvDobTribGalvefen; set => paplicConvDobTribGalvefen = value; }
        public string pagExtSujRetNorLegGalvefen { get => ppagExtSujRetNorLegGalvefen; set => ppagExtSujRetNorLegGalvefen = value; }
        public string pagoRegFisGalvefen { get => ppagoRegFisGalvefen; set => ppagoRegFisGalvefen = value; }
        public bool incluirGalvefen { get => pincluirGalvefen; set => pincluirGalvefen = value; }
        /// <summary>
        /// The property and column names differ from the backing field patsCalculoManual; the SQL
        /// in this class uses the column name galvefenCalculoManual.
        /// </summary>
        public bool galvefenCalculoManual { get => patsCalculoManual; set => patsCalculoManual = value; }
        public string galvefenObservacion { get => patsObservacion; set => patsObservacion = value; }

        /// <summary>
        /// Builds a new unsaved record with fixed default codes for the Galvefen fields and no
        /// registration date. Numeric fields stay 0, incluirGalvefen stays false, and the emission
        /// and due dates stay DateTime.MinValue. The other string fields stay null, and Agregar
        /// calls Replace on most of them directly, so callers must assign nrocontrol, descripcion,
        /// impuestostring, nrodoc, numeroplanillaimp and codmoneda before saving.
        /// </summary>
        public CompraImp()
        {
            pcodSustentoGalvefen = "";
            ptipoComprobanteGalvefen = "15";
            // Literal parsed with the current culture; 01/01 reads the same whether the day or the
            // month comes first.
            pfechaRegistroGalvefen = Convert.ToDateTime("01/01/1901");
            ptpIdProvGalvefen = "03";
            ptipoProvGalvefen = "01";
            pparteRelGalvefen = "NO";
            pestablecimientoGalvefen = "000";
            ppuntoEmisionGalvefen = "000";
            psecuencialGalvefen = "";
            pautorizacionGalvefen = "000";
            pformaPagoGalvefen = "20";
            ppagoLocExtGalvefen = "02";
            ppaisEfecPagoGalvefen = "";
            paplicConvDobTribGalvefen = "NA";
            ppagExtSujRetNorLegGalvefen = "NA";
            ppagoRegFisGalvefen = "NA";
            patsObservacion = "";
        }

		/// <summary>
		/// Loads the row for a purchase code and company code pair. If no row exists, every field
		/// gets a neutral value and the same Galvefen defaults as the parameterless constructor. A
		/// caller can check codcompra == 0 to see that the row was not found.
		/// </summary>
		public CompraImp(int codcompra,int codempresa)
		{
			DBDatos conexion=new DBDatos();

			// The integer keys go into the SQL unquoted. RegistroTabla is expected to return null
			// when the query yields no row, which the next check relies on.
			DataRow registro=conexion.RegistroTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status],numeroplanillaimp,codmoneda,tasadecambio,flete,seguro,exento,baseNoGraIva,baseImponible,baseImpGrav,baseImpExe,montoIce,codSustentoGalvefen,tipoComprobanteGalvefen,fechaRegistroGalvefen,tpIdProvGalvefen,tipoProvGalvefen,parteRelGalvefen,establecimientoGalvefen,puntoEmisionGalvefen,secuencialGalvefen,autorizacionGalvefen,formaPagoGalvefen,pagoLocExtGalvefen,paisEfecPagoGalvefen,aplicConvDobTribGalvefen,pagExtSujRetNorLegGalvefen,pagoRegFisGalvefen,incluirGalvefen,galvefenCalculoManual,galvefenObservacion from compraimp where codcompra="+codcompra.ToString()+" and codempresa="+codempresa.ToString());
			
			if(registro!=null)
			{
				// Numeric columns are read through ToString and Parse, so a NULL in any of them
				// becomes "" and throws a FormatException. These columns must be non-null. Parsing
				// uses the current culture, which matches how DataRow values format themselves
				// here.
				pcodcompra=int.Parse(registro["codcompra"].ToString());
				pcodproveedor=registro["codproveedor"].ToString();
				// A NULL date column converts to an empty string, which maps to the 01/01/1901
				// sentinel instead of failing in Convert.ToDateTime.
				if (registro["fecemis"].ToString()=="")
					pfecemis=Convert.ToDateTime("01/01/1901");
				else
					pfecemis=Convert.ToDateTime(registro["fecemis"].ToString());
				if (registro["fecvenc"].ToString()=="")
					pfecvenc=Convert.ToDateTime("01/01/1901");
				else
					pfecvenc=Convert.ToDateTime(registro["fecvenc"].ToString());
				pcondpago=int.Parse(registro["condpago"].ToString());
				pnrocontrol=registro["nrocontrol"].ToString();
				pdescripcion=registro["descripcion"].ToString();
				pporcdescuento=double.Parse(registro["porcdescuento"].ToString());
				pdescuento=double.Parse(registro["descuento"].ToString());
				psubtotal=double.Parse(registro["subtotal"].ToString());
				pimpuesto=double.Parse(registro["impuesto"].ToString());
				potro=double.Parse(registro["otro"].ToString());
				ptotal=double.Parse(registro["total"].ToString());
				psaldo=double.Parse(registro["saldo"].ToString());
				pimpuestostring=registro["impuestostring"].ToString();
				pnrodoc=registro["nrodoc"].ToString();
				pcodempresa=int.Parse(registro["codempresa"].ToString());
				// Status and currency code are trimmed, so comparisons against short codes see the
				// bare value. Other string columns keep any padding they were stored with.
				pstatus=registro["status"].ToString().Trim();
				pnumeroplanillaimp=registro["numeroplanillaimp"].ToString();
				ptasadecambio=double.Parse(registro["tasadecambio"].ToString());
				pcodmoneda=registro["codmoneda"].ToString().Trim();
				pflete=double.Parse(registro["flete"].ToString());
				pseguro=double.Parse(registro["seguro"].ToString());
				pexento=double.Parse(registro["exento"].ToString());
                pbaseNoGraIva = double.Parse(registro["baseNoGraIva"].ToString());
                pbaseImponible = double.Parse(registro["baseImponible"].ToString());
                pbaseImpGrav = double.Parse(registro["baseImpGrav"].ToString());
                pbaseImpExe = double.Parse(registro["baseImpExe"].ToString());
                pmontoIce = double.Parse(registro["montoIce"].ToString());
                pcodSustentoGalvefen = registro["codSustentoGalvefen"].ToString();
                ptipoComprobanteGalvefen = registro["tipoComprobanteGalvefen"].ToString();
                // Follows the same empty-to-1901 rule as the emission date, matching the NULL that
                // Agregar and Modificar write for years up to 1901.
                pfechaRegistroGalvefen = registro["fechaRegistroGalvefen"].ToString() == "" ? Convert.ToDateTime("01/01/1901") : Convert.ToDateTime(registro["fechaRegistroGalvefen"].ToString());
                ptpIdProvGalvefen = registro["tpIdProvGalvefen"].ToString();
                ptipoProvGalvefen = registro["tipoProvGalvefen"].ToString();
                pparteRelGalvefen = registro["parteRelGalvefen"].ToString();
                pestablecimientoGalvefen = registro["establecimientoGalvefen"].ToString();
                ppuntoEmisionGalvefen = registro["puntoEmisionGalvefen"].ToString();
                psecuencialGalvefen = registro["secuencialGalvefen"].ToString();
                pautorizacionGalvefen = registro["autorizacionGalvefen"].ToString();
                pformaPagoGalvefen = registro["formaPagoGalvefen"].ToString();
                ppagoLocExtGalvefen = registro["pagoLocExtGalvefen"].ToString();
                ppaisEfecPagoGalvefen = registro["paisEfecPagoGalvefen"].ToString();
                paplicConvDobTribGalvefen = registro["aplicConvDobTribGalvefen"].ToString();
                ppagExtSujRetNorLegGalvefen = registro["pagExtSujRetNorLegGalvefen"].ToString();
                ppagoRegFisGalvefen = registro["pagoRegFisGalvefen"].ToString();
                // Convert.ToBoolean accepts a bit column value but throws on DBNull, so both flag
                // columns must be non-null.
                pincluirGalvefen = Convert.ToBoolean(registro["incluirGalvefen"]);
                patsCalculoManual = Convert.ToBoolean(registro["galvefenCalculoManual"]);
                patsObservacion = registro["galvefenObservacion"].ToString();
            }
			else
			{
				// no se encontró registro
				pcodcompra=0;
				// This branch repeats the parameterless constructor's Galvefen defaults. If those
				// defaults change, both places must change together.
				pcodproveedor="";
				pfecemis=Convert.ToDateTime("01/01/1901");
				pfecvenc=Convert.ToDateTime("01/01/1901");
				pcondpago=0;
				pnrocontrol="";
				pdescripcion="";
				pporcdescuento=0;
				pdescuento=0;
				psubtotal=0;
				pimpuesto=0;
				potro=0;
				ptotal=0;
				psaldo=0;
				pimpuestostring="";
				pnrodoc="";
				pcodempresa=0;
				pstatus="";
				pnumeroplanillaimp="";
				ptasadecambio=0;
				pcodmoneda="";
				pflete=0;
				pseguro=0;
                pbaseNoGraIva = 0;
                pbaseImponible = 0;
                pbaseImpGrav = 0;
                pbaseImpExe = 0;
                pmontoIce = 0;
                pcodSustentoGalvefen = "";
                ptipoComprobanteGalvefen = "15";
                pfechaRegistroGalvefen = Convert.ToDateTime("01/01/1901");
                ptpIdProvGalvefen = "03";
                ptipoProvGalvefen = "01";
                pparteRelGalvefen = "NO";
                pestablecimientoGalvefen = "000";
                ppuntoEmisionGalvefen = "000";
                psecuencialGalvefen = "";
                pautorizacionGalvefen = "000";
                pformaPagoGalvefen = "20";
                ppagoLocExtGalvefen = "02";
                ppaisEfecPagoGalvefen = "";
                paplicConvDobTribGalvefen = "NA";
                ppagExtSujRetNorLegGalvefen = "NA";
                ppagoRegFisGalvefen = "NA";
                pincluirGalvefen = false;
                patsCalculoManual = false;
                patsObservacion = "";
            }
		}

		/// <summary>
		/// Counts every row of the company, including rows whose status is ANU.
		/// </summary>
		public int CantReg(int codempresa)
		{
			DBDatos conexion=new DBDatos();
			return int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM compraimp where codempresa="+codempresa.ToString())["cantreg"].ToString());
		}

		/// <summary>
		/// Lists up to 100 non-annulled imports of the company, ordered by codcompra, whose
		/// declaration number has no matching nro_dec_imp in the declaracion table. Each row
		/// carries the provider name (first match) and thirteen columns named '01' to '13'. Each of
		/// those columns is the sum of detalleProvision.valor for that gasto code and this
		/// declaration number, and isnull turns a missing sum into 0.
		/// </summary>
		public DataTable ObtenerTodosPendientes(int codempresa)
		{
			DBDatos conexion=new DBDatos();
            return conexion.DatosTabla("SELECT top 100 numeroplanillaimp,codcompra,fecemis,total,nrodoc,'nombreproveedor'=(select top 1 nombre from proveedor p where p.codempresa=compraimp.codempresa and p.codproveedor=compraimp.codproveedor) , " +
                "'01' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '01')," +
                "'02' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '02')," +
                "'03' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '03')," +
                "'04' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '04')," +
                "'05' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '05')," +
                "'06' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '06')," +
                "'07' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '07')," +
                "'08' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '08')," +
                "'09' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '09')," +
                "'10' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '10')," +
                "'11' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '11')," +
                "'12' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '12')," +
                "'13' = (select isnull(sum(valor), 0) from detalleProvision where dui = CompraImp.numeroplanillaimp and codempresa = CompraImp.codempresa and gasto = '13')" +
                "FROM compraimp where  status<>'ANU' and codempresa="+codempresa.ToString() +  "  and numeroplanillaimp not in (select nro_dec_imp from declaracion d where d.codempresa=" + codempresa.ToString()  +" and numeroplanillaimp=nro_dec_imp ) order by codcompra");
		}

        /// <summary>
        /// Returns how many non-annulled rows of the company use the given declaration number, so 0
        /// means it is unused. A null dui is searched as an empty string.
        /// </summary>
        public int ObtenerNumerodeDUI(string dui, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            return int.Parse(conexion.RegistroTabla("select count(*) as cuenta from CompraImp where codempresa=" + codempresa.ToString() + " and numeroplanillaimp='" + (dui ?? "").Replace("'","''") + "' and [status]<>'ANU'")["cuenta"].ToString());
        }

		/// <summary>
		/// Returns every row of the company, including annulled ones, with only the base columns.
		/// The base amount, ICE, exento and Galvefen columns are left out.
		/// </summary>
		public DataTable ObtenerTodos(int codempresa)
		{
			DBDatos conexion=new DBDatos();
			return conexion.DatosTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status],numeroplanillaimp,codmoneda,tasadecambio,flete,seguro FROM compraimp where  codempresa="+codempresa.ToString()+" order by codcompra");
		}

		/// <summary>
		/// Searches non-annulled rows of the company, newest code first. A row matches when
		/// criterio appears anywhere in the code, description, provider code, provider name or the
		/// emission date in dd/mm/yyyy form (style 103). For example, "03/2024" matches any
		/// emission in March 2024. criterio must not be null, since Replace is called on it.
		/// </summary>
		public DataTable ObtenerTodosCriterio(string criterio,int codempresa)
		{
			DBDatos conexion=new DBDatos();
			return conexion.DatosTabla("SELECT codcompra,codproveedor,fecemis,descripcion,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor,flete,seguro FROM compraimp p where (status<>'ANU') and (codcompra like '%"+criterio.Replace("'","''")+"%' or descripcion like '%"+criterio.Replace("'","''")+"%' or codproveedor like '%"+criterio.Replace("'","''")+"%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%"+criterio.Replace("'","''")+"%' ) or CONVERT(VARCHAR, fecemis, 103) like '%"+criterio.Replace("'","''")+"%' ) and codempresa="+codempresa.ToString()+" order by codcompra desc");
		}

		/// <summary>
		/// Computes the page count with integer division in SQL, then fetches the requested page
		/// from a stored procedure. With 25 rows and 10 per page, (25-1)/10+1 = 3. With 0 rows,
		/// (-1)/10 truncates to 0, giving 1 page. registrospagina must be positive, or SQL Server
		/// raises a divide-by-zero error.
		/// </summary>
		public DataTable ObtenerTodosPaginado(int codempresa,int paginasolicitada,int registrospagina,out int totalpaginas)
		{
			// The out parameter is set first, as C# requires, and then overwritten by the query
			// result.
			totalpaginas=0;
			DBDatos conexion=new DBDatos();
			DataRow registro=conexion.RegistroTabla("select  (isnull(count(*),0)-1)/"+registrospagina.ToString()+" + 1 as totalpaginas  FROM compraimp where  codempresa="+codempresa.ToString());
			totalpaginas=int.Parse(registro["totalpaginas"].ToString());
			return conexion.DatosTabla("exec spCompraimppaginado  "+codempresa.ToString()+","+paginasolicitada.ToString()+","+registrospagina.ToString());
		}	
	
		/// <summary>
		/// Filtered version of the paging method. strsql is placed directly before "codempresa=",
		/// so it must be empty or a condition ending in a connector such as "and ". strsql2 is
		/// passed to the procedure inside single quotes. The page count uses the same (n-1)/size+1
		/// formula, so it reflects strsql while the rows reflect strsql2.
		/// </summary>
		public DataTable ObtenerTodosPaginado(string strsql,string strsql2,int codempresa,int paginasolicitada,int registrospagina,out int totalpaginas)
		{
			totalpaginas=0;
			DBDatos conexion=new DBDatos();
			DataRow registro=conexion.RegistroTabla("select  (isnull(count(*),0)-1)/"+registrospagina.ToString()+" + 1 as totalpaginas  FROM Compraimp where "+strsql+" codempresa="+codempresa.ToString());
			totalpaginas=int.Parse(registro["totalpaginas"].ToString());
			return conexion.DatosTabla("exec spCompraimppaginadobusqueda '"+strsql2+"', "+codempresa.ToString()+","+paginasolicitada.ToString()+","+registrospagina.ToString());
		}
	
		/// <summary>
		/// True when some non-annulled import of the company has a DetalleCompra line with
		/// tipoorigen 'O' and nroorigen equal to codorden. The company filter is applied to both
		/// tables in the join.
		/// </summary>
		public bool ExisteOrdenRelacionado(int codorden,int codempresa)
		{
			DBDatos conexion=new DBDatos();
			if(int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM compraimp f, DetalleCompra d where f.codempresa="+codempresa.ToString()+" and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='O' and d.nroorigen="+codorden.ToString()+" and d.codempresa="+codempresa.ToString())["cantreg"].ToString())>0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks existence by key regardless of status, so an annulled row still counts. Use it
		/// before Agregar to avoid a duplicate key.
		/// </summary>
		public bool ExisteReg(int codcompra,int codempresa)
		{
			DBDatos conexion=new DBDatos();
			if(int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compraimp where codcompra="+codcompra.ToString()+" and codempresa="+codempresa.ToString())["cantreg"].ToString())>0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inserts the current field values as a new row. Dates go out as yyyyMMdd, which SQL
		/// Server reads the same under any language setting. Decimals have commas turned into dots,
		/// so 1234,5 from a comma-decimal culture is sent as 1234.5. Booleans are sent as 1 or 0.
		/// </summary>
		public void Agregar()
		{
			DBDatos conexion=new DBDatos();
            // A registration year of 1901 or earlier, including the constructor default, is stored
            // as NULL rather than as a date.
            string fechaRegistroGalvefenSql = pfechaRegistroGalvefen.Year <= 1901 ? "NULL" : "'" + pfechaRegistroGalvefen.ToString("yyyyMMdd") + "'";
            // Only codproveedor, status and galvefenObservacion are null-coalesced. Every other
            // string field must be non-null here, or Replace throws before anything is sent.
            // fecemis and fecvenc are formatted as they are, so their defaults are written as real
            // dates.
            string strsql="insert into Compraimp(codcompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status], exento,numeroplanillaimp,codmoneda,tasadecambio,flete,seguro,baseNoGraIva,baseImponible,baseImpGrav,baseImpExe,montoIce,codSustentoGalvefen,tipoComprobanteGalvefen,fechaRegistroGalvefen,tpIdProvGalvefen,tipoProvGalvefen,parteRelGalvefen,establecimientoGalvefen,puntoEmisionGalvefen,secuencialGalvefen,autorizacionGalvefen,formaPagoGalvefen,pagoLocExtGalvefen,paisEfecPagoGalvefen,aplicConvDobTribGalvefen,pagExtSujRetNorLegGalvefen,pagoRegFisGalvefen,incluirGalvefen,galvefenCalculoManual,galvefenObservacion) values ("+pcodcompra.ToString()+",'"+(pcodproveedor??"").Replace("'","''")+"','"+pfecemis.ToString("yyyyMMdd")+"','"+pfecvenc.ToString("yyyyMMdd")+"',"+pcondpago.ToString()+",'"+pnrocontrol.Replace("'","''")+"','"+pdescripcion.Replace("'","''")+"',"+pporcdescuento.ToString().Replace(",",".")+","+pdescuento.ToString().Replace(",",".")+","+psubtotal.ToString().Replace(",",".")+","+pimpuesto.ToString().Replace(",",".")+","+potro.ToString().Replace(",",".")+","+ptotal.ToString().Replace(",",".")+","+psaldo.ToString().Replace(",",".")+",'"+pimpuestostring.Replace("'","''")+"', "+pcodempresa.ToString()+",'"+pnrodoc.Replace("'","''")+"','"+(pstatus??"").Replace("'","''")+"',"+pexento.ToString().Replace(",",".")+",'"+pnumeroplanillaimp.Replace("'","''")+"' ,'"+pcodmoneda.Replace("'","''")+"',"+ptasadecambio.ToString().Replace(",",".")+","+pflete.ToString().Replace(",",".")+","+pseguro.ToString().Replace(",",".")+","+pbaseNoGraIva.ToString().Replace(",",".") + "," + pbaseImponible.ToString().Replace(",",".") + "," + pbaseImpGrav.ToString().Replace(",",".") + "," + pbaseImpExe.ToString().Replace(",",".") + "," + pmontoIce.ToString().Replace(",",".") + ",'" + pcodSustentoGalvefen.Replace("'","''") + "','" + ptipoComprobanteGalvefen.Replace("'","''") + "'," + fechaRegistroGalvefenSql + ",'" + ptpIdProvGalvefen.Replace("'","''") + "','" + ptipoProvGalvefen.Replace("'","''") + "','" + pparteRelGalvefen.Replace("'","''") + "','" + pestablecimientoGalvefen.Replace("'","''") + "','" + ppuntoEmisionGalvefen.Replace("'","''") + "','" + psecuencialGalvefen.Replace("'","''") + "','" + pautorizacionGalvefen.Replace("'","''") + "','" + pformaPagoGalvefen.Replace("'","''") + "','" + ppagoLocExtGalvefen.Replace("'","''") + "','" + ppaisEfecPagoGalvefen.Replace("'","''") + "','" + paplicConvDobTribGalvefen.Replace("'","''") + "','" + ppagExtSujRetNorLegGalvefen.Replace("'","''") + "','" + ppagoRegFisGalvefen.Replace("'","''") + "'," + (pincluirGalvefen ? "1" : "0") + "," + (patsCalculoManual ? "1" : "0") + ",'" + (patsObservacion ?? "").Replace("'","''") + "')";
			conexion.ActualizarTabla(strsql);
		}

		/// <summary>
		/// Runs the spcorreCompraImp procedure and parses the first column of its first row as an
		/// integer. The result is not reserved here, so inserting with it is a separate step.
		/// </summary>
		public int ObtenerNumero(int codempresa)
		{
			DBDatos conexion=new DBDatos();
			return int.Parse(conexion.RegistroTabla("exec spcorreCompraImp "+codempresa.ToString()+" ")[0].ToString());

		}

		/// <summary>
		/// Asks the spCompraImpUbicacionPaginado procedure where a code falls in the paged list for
		/// a given page size. Column 0 of the result is read as the page and column 1 as the row,
		/// so the procedure must return them in that order.
		/// </summary>
		public void ObtenerPosicion(int codcompra,int codempresa,int registrospagina,out int pagina,out int fila) 
		{
			DBDatos conexion=new DBDatos();
			DataRow registro=conexion.RegistroTabla("exec dbo.spCompraImpUbicacionPaginado "+codempresa.ToString()+","+codcompra.ToString()+","+registrospagina.ToString());			
			pagina=int.Parse(registro[0].ToString());
			fila=int.Parse(registro[1].ToString());
		}

		/// <summary>
		/// Updates the row identified by the current codcompra and codempresa fields with every
		/// column, using the same formatting and 1901-to-NULL rule as Agregar. The WHERE clause
		/// uses the same fields as the SET, so this cannot move a row to another key. If the key
		/// matches no row, nothing is updated and no error is raised here.
		/// </summary>
		public void Modificar()
		{
			DBDatos conexion=new DBDatos();
            // The same sentinel handling as Agregar, so a record loaded without a registration
            // date keeps NULL after saving.
            string fechaRegistroGalvefenSqlUpd = pfechaRegistroGalvefen.Year <= 1901 ? "NULL" : "'" + pfechaRegistroGalvefen.ToString("yyyyMMdd") + "'";
            string strsql="update compraimp set codcompra="+pcodcompra.ToString()+",codproveedor='"+(pcodproveedor??"").Replace("'","''")+"',fecemis='"+pfecemis.ToString("yyyyMMdd")+"',fecvenc='"+pfecvenc.ToString("yyyyMMdd")+"',condpago="+pcondpago.ToString()+",nrocontrol='"+pnrocontrol.Replace("'","''")+"',descripcion='"+pdescripcion.Replace("'","''")+"', porcdescuento="+pporcdescuento.ToString().Replace(",",".")+", descuento="+pdescuento.ToString().Replace(",",".")+", subtotal="+psubtotal.ToString().Replace(",",".")+", impuesto="+pimpuesto.ToString().Replace(",",".")+", otro="+potro.ToString().Replace(",",".")+", total="+ptotal.ToString().Replace(",",".")+", saldo="+psaldo.ToString().Replace(",",".")+",impuestostring= '"+pimpuestostring.Replace("'","''")+"', codempresa=  "+pcodempresa.ToString()+",nrodoc='"+pnrodoc.Replace("'","''")+"' , exento="+pexento.ToString().Replace(",",".")+" , numeroplanillaimp='"+pnumeroplanillaimp.Replace("'","''")+"' , tasadecambio="+ptasadecambio.ToString().Replace(",",".")+" , flete="+pflete.ToString().Replace(",",".")+" , seguro="+pseguro.ToString().Replace(",",".")+" , codmoneda='"+pcodmoneda.Replace("'","''")+"',baseNoGraIva="+pbaseNoGraIva.ToString().Replace(",",".")+",baseImponible="+pbaseImponible.ToString().Replace(",",".")+",baseImpGrav="+pbaseImpGrav.ToString().Replace(",",".")+",baseImpExe="+pbaseImpExe.ToString().Replace(",",".")+",montoIce="+pmontoIce.ToString().Replace(",",".")+",codSustentoGalvefen='"+pcodSustentoGalvefen.Replace("'","''")+"',tipoComprobanteGalvefen='"+ptipoComprobanteGalvefen.Replace("'","''")+"',fechaRegistroGalvefen="+fechaRegistroGalvefenSqlUpd+",tpIdProvGalvefen='"+ptpIdProvGalvefen.Replace("'","''")+"',tipoProvGalvefen='"+ptipoProvGalvefen.Replace("'","''")+"',parteRelGalvefen='"+pparteRelGalvefen.Replace("'","''")+"',establecimientoGalvefen='"+pestablecimientoGalvefen.Replace("'","''")+"',puntoEmisionGalvefen='"+ppuntoEmisionGalvefen.Replace("'","''")+"',secuencialGalvefen='"+psecuencialGalvefen.Replace("'","''")+"',autorizacionGalvefen='"+pautorizacionGalvefen.Replace("'","''")+"',formaPagoGalvefen='"+pformaPagoGalvefen.Replace("'","''")+"',pagoLocExtGalvefen='"+ppagoLocExtGalvefen.Replace("'","''")+"',paisEfecPagoGalvefen='"+ppaisEfecPagoGalvefen.Replace("'","''")+"',aplicConvDobTribGalvefen='"+paplicConvDobTribGalvefen.Replace("'","''")+"',pagExtSujRetNorLegGalvefen='"+ppagExtSujRetNorLegGalvefen.Replace("'","''")+"',pagoRegFisGalvefen='"+ppagoRegFisGalvefen.Replace("'","''")+"',incluirGalvefen="+(pincluirGalvefen?"1":"0")+",galvefenCalculoManual="+(patsCalculoManual?"1":"0")+",galvefenObservacion='"+(patsObservacion??"").Replace("'","''")+"' where codcompra="+pcodcompra.ToString()+" and codempresa="+pcodempresa.ToString();
			conexion.ActualizarTabla(strsql);

		}

		/// <summary>
		/// Physically deletes the row by key. AnularCompra instead delegates annulment to a stored
		/// procedure.
		/// </summary>
		public void Eliminar(int codcompra,int codempresa)
		{
			DBDatos conexion=new DBDatos();
			string strsql="Delete CompraImp where codcompra="+codcompra.ToString()+" and codempresa="+codempresa.ToString();
			conexion.ActualizarTabla(strsql);
		}
		
		/// <summary>
		/// Annuls through spAnularCompraImp. The call goes through RegistroTabla and any row it
		/// returns is ignored.
		/// </summary>
		public void AnularCompra(int codcompra,int codempresa)
		{
			DBDatos conexion=new DBDatos();
			conexion.RegistroTabla("exec dbo.spAnularCompraImp "+codcompra.ToString()+", "+codempresa.ToString()+" ");
		}
		/// <summary>
		/// Runs spCrearAjustePorImportacion with the production sheet code, company, warehouse code
		/// (null sent as empty, quotes doubled) and factor. The factor is written with a dot
		/// decimal separator, so 1,25 goes out as 1.25.
		/// </summary>
		public void CrearAjustePorImportaion(int codHojadeProduccion,int codempresa,string codalmacen,double factor)
		{
			DBDatos conexion=new DBDatos();
			conexion.RegistroTabla("exec dbo.spCrearAjustePorImportacion "+codHojadeProduccion.ToString()+","+codempresa.ToString()+",'"+(codalmacen??"").Replace("'","''")+"',"+factor.ToString().Replace(",","."));
		}

        /// <summary>
        /// Same as CrearAjustePorImportaion, but also passes a declaration number to the DUI
        /// variant of the procedure. A null DUI or codalmacen is sent as an empty string.
        /// </summary>
        public void CrearAjustePorImportaionDUI(int codHojadeProduccion,string DUI, int codempresa, string codalmacen, double factor)
        {
            DBDatos conexion = new DBDatos();
            conexion.RegistroTabla("exec dbo.spCrearAjustePorImportacionDUI " + codHojadeProduccion.ToString() + " ,'"+(DUI??"").Replace("'","''")+"'," + codempresa.ToString() + ",'" + (codalmacen??"").Replace("'","''") + "'," + factor.ToString().Replace(",","."));
        }

        /// <summary>
        /// Returns the adjustment code linked to a declaration number, counting only rows with a
        /// non-zero codajuste. When no such row exists, RegistroTabla gives null and the method
        /// returns 0, so 0 always means "no adjustment".
        /// </summary>
        public int ObtenerAjuste(string dui, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            DataRow registro = conexion.RegistroTabla("select isnull((codajuste),0) as codajuste from Compraimp where codempresa=" + codempresa.ToString() + " and numeroplanillaimp='" + (dui ?? "").Replace("'","''") + "' and codajuste<>0");
            return registro == null ? 0 : int.Parse(registro["codajuste"].ToString());
        }

        /// <summary>
        /// Lists imports of one provider and declaration number that still have a positive saldo,
        /// regardless of status. The columns are renamed Importacion and Invoice, and null provider
        /// or dui values are searched as empty strings.
        /// </summary>
        public DataTable CboImportaciones(int codempresa, string codproveedor, string dui)
        {
            DBDatos conexion = new DBDatos();

            return conexion.DatosTabla(
                 "select codcompra as Importacion,nrodoc as Invoice from compraimp where codempresa=" + codempresa.ToString() + " and saldo>0 and codproveedor='" + (codproveedor ?? "").Replace("'","''")
                 + "' and numeroplanillaimp='" + (dui ?? "").Replace("'","''") + "'");

        }
    }
}
