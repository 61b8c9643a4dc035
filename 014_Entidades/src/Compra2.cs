/*
 * Maps one row of the Compra2 table, scoped by codempresa, to an object with one property per
 * column, and wraps the table's reads and writes in SQL text sent through DBDatos. The two keyed
 * constructors load a row either by codcompra or by numeroplanillaimp, and fall back to zeros,
 * empty strings and 1901-01-01 when no row matches. Agregar and Modificar write the current field
 * values back as INSERT and UPDATE statements. The remaining methods take their keys as arguments
 * and run counts, listings, paging queries and stored procedures without reading or changing the
 * instance's fields. Several queries leave out rows whose status is 'ANU'.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;

namespace Entidades
{
	/// <summary>
	/// An instance carries the fields of a single Compra2 row, but most query methods work only
	/// from their arguments, so they can be called on an instance built with the empty constructor.
	/// </summary>
	public class Compra2
	{
        /// <summary>
        /// Each backing field is named after its column with a leading p; the keyed constructors
        /// fill these from a DataRow, and Agregar and Modificar read them back when building SQL.
        /// </summary>
        private int pcodcompra;
        private string pcodproveedor;
        /// <summary>
        /// Dates hold DateTime's default (0001-01-01) until a keyed constructor runs; those
        /// constructors use 1901-01-01 instead for empty or missing values.
        /// </summary>
        private DateTime pfecemis;
        private DateTime pfecvenc;
        private DateTime pfecharegistro;
        private int pcondpago;
        private string pnrocontrol;
        private string pdescripcion;
        /// <summary>
        /// Amounts are doubles; on the way into SQL each goes through ToString with any comma
        /// turned into a dot, so 12,5 under a comma-decimal culture is written as 12.5.
        /// </summary>
        private double pporcdescuento;
        private double pdescuento;
        private double psubtotal;
        private double pimpuesto;
        private double pimpuesto5;
        private double potro;
        private double ptotal;
        private double psaldo;
        private string pimpuestostring;
        private string pserie;
        private string pnrodoc;
        private int pcodempresa;
        /// <summary>
        /// Duplicate checks, origin-link checks and the search list all skip rows whose stored
        /// status is 'ANU'.
        /// </summary>
        private string pstatus;
        private double pexento;
        private double ptarifaiva;
        private double ptarifaiva5;
        private double pice;
        private double pirbp;
        /// <summary>
        /// This is the column the string-keyed constructor searches by.
        /// </summary>
        private string pnumeroplanillaimp;
        private string pcodsustento;
        private string ptipodoc;
        private string pformadepago1;
        private string pusuario;
        /// <summary>
        /// Top1 matches this value against codretencion in retencionp, and ActualizarRetencion
        /// rewrites it on its own.
        /// </summary>
        private int pretencion;
        private int pGALVEFEN;
        /// <summary>
        /// Together with codempresa this forms the key that single-row statements filter on;
        /// Modificar uses the current value in its WHERE clause, so changing it before Modificar
        /// targets a different row rather than renumbering the loaded one.
        /// </summary>
        public int codcompra
        {
            get
            {
                return pcodcompra;
            }
            set
            {
                pcodcompra = value;
            }
        }
        public string codproveedor
        {
            get
            {
                return pcodproveedor;
            }
            set
            {
                pcodproveedor = value;
            }
        }
        public DateTime fecemis
        {
            get
            {
                return pfecemis;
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
                return pfecvenc;
            }
            set
            {
                pfecvenc = value;
            }
        }
        public DateTime fecharegistro
        {
            get
            {
                return pfecharegistro;
            }
            set
            {
                pfecharegistro = value;
            }
        }
        public int condpago
        {
            get
            {
                return pcondpago;
            }
            set
            {
                pcondpago = value;
            }
        }
        public string nrocontrol
        {
            get
            {
                return pnrocontrol;
            }
            set
            {
                pnrocontrol = value;
            }
        }
        public string descripcion
        {
            get
            {
                return pdescripcion;
            }
            set
            {
                pdescripcion = value;
            }
        }
        public double porcdescuento
        {
            get
            {
                return pporcdescuento;
            }
            set
            {
                pporcdescuento = value;
            }
        }
        public double descuento
        {
            get
            {
                return pdescuento;
            }
            set
            {
                pdescuento = value;
            }
        }
        public double subtotal
        {
            get
            {
                return psubtotal;
            }
            set
            {
                psubtotal = value;
            }
        }
        public double impuesto
        {
            get
            {
                return pimpuesto;
            }
            set
            {
                pimpuesto = value;
            }
        }
        /// <summary>
        /// Loaded only by the int-keyed constructor; the string-keyed one leaves it at 0.
        /// </summary>
        public double impuesto5
        {
            get
            {
                return pimpuesto5;
            }
            set
            {
                pimpuesto5 = value;
            }
        }

        public double otro
        {
            get
            {
                return potro;
            }
            set
            {
                potro = value;
            }
        }
        public double total
        {
            get
            {
                return ptotal;
            }
            set
            {
                ptotal = value;
            }
        }
        public double saldo
        {
            get
            {
                return psaldo;
            }
            set
            {
                psaldo = value;
            }
        }
        public string impuestostring
        {
            get
            {
                return pimpuestostring;
            }
            set
            {
                pimpuestostring = value;
            }
        }
        public string serie
        {
            get
            {
                return pserie;
            }
            set
            {
                pserie = value;
            }
        }
        public string nrodoc
        {
            get
            {
                return pnrodoc;
            }
            set
            {
                pnrodoc = value;
            }
        }
        /// <summary>
        /// Agregar inserts this value and Modificar filters on it together with codcompra.
        /// </summary>
        public int codempresa
        {
            get
            {
                return pcodempresa;
            }
            set
            {
                pcodempresa = value;
            }
        }
        /// <summary>
        /// Holds the stored value with surrounding spaces trimmed, since both keyed constructors
        /// call Trim on it.
        /// </summary>
        public string status
        {
            get
            {
                return pstatus;
            }
            set
            {
                pstatus = value;
            }
        }
        public string numeroplanillaimp
        {
            get
            {
                return pnumeroplanillaimp;
            }
            set
            {
                pnumeroplanillaimp = value;
            }
        }

        /// <summary>
        /// Written by Agregar and Modificar, but neither keyed constructor reads this column, so it
        /// stays 0 after loading.
        /// </summary>
        public double exento
        {
            get
            {
                return pexento;
            }
            set
            {
                pexento = value;
            }
        }

        public double tarifaiva
        {
            get
            {
                return ptarifaiva;
            }
            set
            {
                ptarifaiva = value;
            }
        }

        /// <summary>
        /// Loaded only by the int-keyed constructor, like tarifaiva; the string-keyed one leaves
        /// both at 0.
        /// </summary>
        public double tarifaiva5
        {
            get
            {
                return ptarifaiva5;
            }
            set
            {
                ptarifaiva5 = value;
            }
        }

        /// <summary>
        /// Agregar inserts this as ICE; Modificar and the keyed constructors do not touch it, so
        /// after loading it is 0.
        /// </summary>
        public double ice
        {
            get
            {
                return pice;
            }
            set
            {
                pice = value;
            }
        }
        /// <summary>
        /// Agregar inserts this as IRBP; Modificar and the keyed constructors do not touch it, so
        /// after loading it is 0.
        /// </summary>
        public double irbp
        {
            get
            {
                return pirbp;
            }
            set
            {
                pirbp = value;
            }
        }
        public string codsustento
        {
            get
            {
                return pcodsustento;
            }
            set
            {
                pcodsustento = value;
            }
        }
        public string tipodoc
        {
            get
            {
                return ptipodoc;
            }
            set
            {
                ptipodoc = value;
            }
        }
        public string formadepago1
        {
            get
            {
                return pformadepago1;
            }
            set
            {
                pformadepago1 = value;
            }
        }
        public string usuario
        {
            get
            {
                return pusuario;
            }
            set
            {
                pusuario = value;
            }
        }

        public int retencion
        {
            get
            {
                return pretencion;
            }
            set
            {
                pretencion = value;
            }
        }
        public int GALVEFEN
        {
            get
            {
                return pGALVEFEN;
            }
            set
            {
                pGALVEFEN = value;
            }
        }

        /// <summary>
        /// Leaves strings null and numbers zero; Agregar and Modificar call Replace on nrocontrol,
        /// descripcion, impuestostring, serie, nrodoc, numeroplanillaimp, codsustento, tipodoc and
        /// formadepago1 without a null guard, so each of these must be set first or a
        /// NullReferenceException follows.
        /// </summary>
        public Compra2()
		{

		}
        /// <summary>
        /// Both keys are ints, so they go into the SQL text directly; when a row is found its
        /// numeric columns are parsed from text, and a NULL in any of them yields an empty string
        /// that makes int.Parse or double.Parse throw.
        /// </summary>
        public Compra2(int codcompra, int codempresa)
		{
			//Constructor
			
			DBDatos db = new DBDatos();
            // RegistroTabla yields a single DataRow, or null when nothing matches, which the check
            // below relies on.
            DataRow R = db.RegistroTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,impuesto5,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc,retencion,GALVEFEN,formadepago1,tarifaiva,tarifaiva5,usuario from Compra2 where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString());
            if (R != null)
            {
                //Hay informacion de la tabla
                pcodcompra = int.Parse(R["codcompra"].ToString());
                pcodproveedor = R["codproveedor"].ToString();
                // An empty value, which is how a NULL date reads after ToString, becomes
                // 1901-01-01; "01/01/1901" gives the same date whether the culture reads day or
                // month first.
                if (R["fecemis"].ToString() == "") { pfecemis = Convert.ToDateTime("01/01/1901"); }
                else { pfecemis = Convert.ToDateTime(R["fecemis"].ToString()); }
                if (R["fecvenc"].ToString() == "") { pfecvenc = Convert.ToDateTime("01/01/1901"); }
                else { pfecvenc = Convert.ToDateTime(R["fecvenc"].ToString()); }
                if (R["fecharegistro"].ToString() == "") { pfecharegistro = Convert.ToDateTime("01/01/1901"); }
                else { pfecharegistro = Convert.ToDateTime(R["fecharegistro"].ToString()); }
                // From here on the int and double columns are parsed with no empty check, unlike
                // the three dates above.
                pcondpago = int.Parse(R["condpago"].ToString());
                pnrocontrol = R["nrocontrol"].ToString();
                pdescripcion = R["descripcion"].ToString();
                pporcdescuento = double.Parse(R["porcdescuento"].ToString());
                pdescuento = double.Parse(R["descuento"].ToString());
                psubtotal = double.Parse(R["subtotal"].ToString());
                pimpuesto = double.Parse(R["impuesto"].ToString());
                pimpuesto5 = double.Parse(R["impuesto5"].ToString());
                ptarifaiva = double.Parse(R["tarifaiva"].ToString());
                ptarifaiva5 = double.Parse(R["tarifaiva5"].ToString());
                potro = double.Parse(R["otro"].ToString());
                ptotal = double.Parse(R["total"].ToString());
                psaldo = double.Parse(R["saldo"].ToString());
                pimpuestostring = R["impuestostring"].ToString();
                pserie = R["serie"].ToString();
                pnrodoc = R["nrodoc"].ToString();
                pcodempresa = int.Parse(R["codempresa"].ToString());
                // Only status is trimmed; every other text column is kept exactly as stored.
                pstatus = R["status"].ToString().Trim();
                pnumeroplanillaimp = R["numeroplanillaimp"].ToString();
                pcodsustento = R["codsustento"].ToString();
                ptipodoc = R["tipodoc"].ToString();
                pformadepago1 = R["formadepago1"].ToString();
                pusuario = R["usuario"].ToString();
                pretencion = int.Parse(R["retencion"].ToString());
                pGALVEFEN = int.Parse(R["GALVEFEN"].ToString());

            }
            else
            {
                // With no matching row codcompra reads 0 afterwards; exento, ice and irbp are set
                // in neither branch and keep their zero defaults.
                pcodcompra = 0;
                pcodproveedor = "";
                pfecemis = Convert.ToDateTime("01/01/1901");
                pfecvenc = Convert.ToDateTime("01/01/1901");
                pfecharegistro = Convert.ToDateTime("01/01/1901");
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                psubtotal = 0;
                pimpuesto = 0;
                pimpuesto5 = 0;
                ptarifaiva = 0;
                ptarifaiva5 = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pserie = "";
                pnrodoc = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaimp = "";
                pcodsustento = "";
                ptipodoc = "";
                pretencion = 0;
                pGALVEFEN = 0;
                pformadepago1 = "";
                pusuario = "";
            }
		}
        /// <summary>
        /// Looks up the row whose numeroplanillaimp equals claveacceso; a null key is treated as an
        /// empty string and apostrophes are doubled before being placed inside the quoted literal.
        /// </summary>
        public Compra2(string claveacceso, int codempresa)
        {
            //Constructor

            DBDatos db = new DBDatos();
            // This column list leaves out impuesto5, tarifaiva and tarifaiva5, so those fields
            // stay 0 after loading through this constructor.
            DataRow R = db.RegistroTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc,retencion,GALVEFEN,formadepago1,usuario from Compra2 where numeroplanillaimp='" + (claveacceso ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + " ");
            if (R != null)
            {
                //Hay informacion de la tabla
                pcodcompra = int.Parse(R["codcompra"].ToString());
                pcodproveedor = R["codproveedor"].ToString();
                if (R["fecemis"].ToString() == "") { pfecemis = Convert.ToDateTime("01/01/1901"); }
                else { pfecemis = Convert.ToDateTime(R["fecemis"].ToString()); }
                if (R["fecvenc"].ToString() == "") { pfecvenc = Convert.ToDateTime("01/01/1901"); }
                else { pfecvenc = Convert.ToDateTime(R["fecvenc"].ToString()); }
                if (R["fecharegistro"].ToString() == "") { pfecharegistro = Convert.ToDateTime("01/01/1901"); }
                else { pfecharegistro = Convert.ToDateTime(R["fecharegistro"].ToString()); }
                pcondpago = int.Parse(R["condpago"].ToString());
                pnrocontrol = R["nrocontrol"].ToString();
                pdescripcion = R["descripcion"].ToString();
                pporcdescuento = double.Parse(R["porcdescuento"].ToString());
                pdescuento = double.Parse(R["descuento"].ToString());
                psubtotal = double.Parse(R["subtotal"].ToString());
                pimpuesto = double.Parse(R["impuesto"].ToString());
                potro = double.Parse(R["otro"].ToString());
                ptotal = double.Parse(R["total"].ToString());
                psaldo = double.Parse(R["saldo"].ToString());
                pimpuestostring = R["impuestostring"].ToString();
                pserie = R["serie"].ToString();
                pnrodoc = R["nrodoc"].ToString();
                pcodempresa = int.Parse(R["codempresa"].ToString());
                pstatus = R["status"].ToString().Trim();
                pnumeroplanillaimp = R["numeroplanillaimp"].ToString();
                pcodsustento = R["codsustento"].ToString();
                ptipodoc = R["tipodoc"].ToString();
                pformadepago1 = R["formadepago1"].ToString();
                pretencion = int.Parse(R["retencion"].ToString());
                pGALVEFEN = int.Parse(R["GALVEFEN"].ToString());
                pusuario = R["usuario"].ToString();

            }
            else
            {
                // Same defaults as the int-keyed constructor, so codcompra is 0 when no row has
                // this key.
                pcodcompra = 0;
                pcodproveedor = "";
                pfecemis = Convert.ToDateTime("01/01/1901");
                pfecvenc = Convert.ToDateTime("01/01/1901");
                pfecharegistro = Convert.ToDateTime("01/01/1901");
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                psubtotal = 0;
                pimpuesto = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pserie = "";
                pnrodoc = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaimp = "";
                pcodsustento = "";
                ptipodoc = "";
                pformadepago1 = "";
                pretencion = 0;
                pGALVEFEN = 0;
                pusuario = "";
            }
        }
        /// <summary>
        /// Returns more columns than the object holds, among them fechainc and formadepago2, plus a
        /// final unaliased column holding the status of the first retencionp row whose codretencion
        /// equals this row's retencion, or NULL when there is none.
        /// </summary>
        public DataTable Top1(int codcompra, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("select codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,retencion,GALVEFEN,impuesto5,tarifaiva5,(select top 1 status from retencionp where codempresa=Compra2.codempresa and codretencion=Compra2.retencion)  FROM Compra2 where  codempresa=" + codempresa.ToString() + " and codcompra=" + codcompra.ToString());
        }
        /// <summary>
        /// The stored procedure receives codempresa first and codcompra second, the reverse of this
        /// method's parameter order.
        /// </summary>
        public DataTable Top2(int codcompra, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("exec spCompraCompleta2 " + codempresa.ToString() + " ," + codcompra.ToString() + "");
        }

        
        /// <summary>
        /// COUNT(*) always returns exactly one row, so R is never null here; every status is
        /// counted, including 'ANU'.
        /// </summary>
        public int CantReg(int codempresa)
		{
			DBDatos db=new DBDatos();
			DataRow R =db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra2 where codempresa=" + codempresa.ToString()  );
			return int.Parse(R["cantreg"].ToString());
		}
        
        /// <summary>
        /// Lists every row of the company in ascending codcompra order, annulled ones included.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
		{
			DBDatos db=new DBDatos();
			return db.DatosTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc FROM Compra2 where  codempresa=" + codempresa.ToString()  + " order by codcompra");
		}
        /// <summary>
        /// Returns a constant Tipo of 'C' and excludes 'ANU' rows; criterio must not be null, and
        /// it matches as a substring of codcompra, descripcion, codproveedor, the supplier name or
        /// fecemis in SQL Server style 103 (dd/mm/yyyy), so "05/2023" finds any date in May 2023.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT 'C' as Tipo, codcompra,codproveedor,fecemis,serie+'-'+nrodoc as Documento,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor FROM Compra2 p where (status<>'ANU') and (codcompra like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codcompra desc ");
        }
        /// <summary>
        /// Returns one page from spComprapaginado and reports the page count through totalpaginas,
        /// which is computed by a separate query before the page is fetched.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa,int paginasolicitada,int registrospagina,int inicio,out int totalpaginas)
		{
			totalpaginas = 0;
			DBDatos db = new DBDatos();
			//Determinar Total de Páginas
			DataRow R=db.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Compra2 where  codempresa=" + codempresa.ToString() );
			totalpaginas = int.Parse(R["totalpaginas"].ToString());
			// When inicio is 0 the requested page is fetched; any other value fetches the last
			// page, using the count just computed.
			return db.DatosTabla("exec spComprapaginado  " + codempresa.ToString() + "," + ((inicio==0) ? paginasolicitada : totalpaginas).ToString() + "," + registrospagina.ToString());
		}
		/// <summary>
		/// strsql is pasted directly in front of "codempresa=", so it must be empty or end with a
		/// connective such as "and"; strsql2 is placed unchanged inside a quoted argument, so any
		/// apostrophe in it must already be doubled.
		/// </summary>
		public DataTable ObtenerTodosPaginado(string strsql,string strsql2,int codempresa,int paginasolicitada,int registrospagina,out int totalpaginas)
		{
			totalpaginas = 0;
			DBDatos db = new DBDatos();
			//Determinar Total de Páginas
            DataRow R = db.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Compra2 where " + strsql +   " codempresa=" + codempresa.ToString());
			// Same page-count formula as the overload above, applied only to rows that pass the
			// extra filter in strsql.
			totalpaginas = int.Parse(R["totalpaginas"].ToString());
            return db.DatosTabla("exec spComprapaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
		}
        /// <summary>
        /// True when any non-annulled Compra2 row has a DetalleCompra line with tipoorigen 'O'
        /// whose nroorigen equals codorden; header and line are joined on both codcompra and
        /// codempresa.
        /// </summary>
        public bool ExisteOrdenRelacionado(int codorden,int codempresa)
        {
            DBDatos db=new DBDatos();
			if(int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra2 f, DetalleCompra d where f.codempresa=" + codempresa.ToString()+" and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='O' and d.nroorigen=" + codorden.ToString() + " and d.codempresa=" + codempresa.ToString() )["cantreg"].ToString() )>0)
			{
				return true;
			}
			return false;
		}
        /// <summary>
        /// Same join and status filter as ExisteOrdenRelacionado, but for lines with tipoorigen
        /// 'R'.
        /// </summary>
        public bool ExisteRecepcionRelacionado(int codrecepcion,int codempresa)
        {
            DBDatos db=new DBDatos();
			if(int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra2 f, DetalleCompra d where f.codempresa=" + codempresa.ToString()+" and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='R' and d.nroorigen=" + codrecepcion.ToString() + " and d.codempresa=" + codempresa.ToString() )["cantreg"].ToString() )>0)
			{
				return true;
			}
			return false;
		}
        
        /// <summary>
        /// Same join and status filter again, for lines with tipoorigen 'Q'.
        /// </summary>
        public bool ExisteRequisicionRelacionado(int codrequisicion, int codempresa)
        {

            DBDatos db = new DBDatos();
            if (int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra2 f, DetalleCompra d where f.codempresa=" + codempresa.ToString() + " and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='Q' and d.nroorigen=" + codrequisicion.ToString() + " and d.codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
		/// <summary>
		/// Unlike the link checks above, this counts a row of any status, so an annulled purchase
		/// still makes the key exist.
		/// </summary>
		public bool ExisteReg(int codcompra,int codempresa)
		{
			DBDatos db=new DBDatos();
			if(int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra2 where codcompra=" + codcompra.ToString() +" and codempresa=" + codempresa.ToString() )["cantreg"].ToString() )>0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Inserts the current field values; dates are written as yyyyMMdd literals, which SQL
		/// Server reads the same under any language setting, and codcompra is taken from the field
		/// as it is, since nothing here generates it.
		/// </summary>
		public void Agregar()
		{
			DBDatos db=new DBDatos();
            string strsql = "insert into Compra2(codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,impuesto5,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status], exento,tarifaiva,tarifaiva5,numeroplanillaimp,codsustento,tipodoc,formadepago1,retencion,GALVEFEN,ICE,IRBP,usuario) values (" + pcodcompra.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + pfecharegistro.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".")  + "," + pimpuesto5.ToString().Replace(",", ".")+ "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString()  + ",'" + pserie.Replace("'", "''") + "','" + pnrodoc.Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + " , " + ptarifaiva5.ToString().Replace(",", ".") + ",'" + pnumeroplanillaimp.Replace("'", "''") + "' , '" + pcodsustento.Replace("'", "''") + "' , '" + ptipodoc.Replace("'", "''") + "' , '" + pformadepago1.Replace("'", "''") + "'," + pretencion.ToString() + "," + pGALVEFEN.ToString() + "," + pice.ToString().Replace(",", ".") + "," + pirbp.ToString().Replace(",", ".") + ",'" + (pusuario ?? "").Replace("'", "''") + "')";
			db.ActualizarTabla(strsql);
		}
        /// <summary>
        /// Parses the first column of the row returned by spcorreCompra2; if the procedure returns
        /// no row the indexer on null throws.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos db = new DBDatos();
            return int.Parse(db.RegistroTabla("exec spcorreCompra2 " + codempresa.ToString() + " ")[0].ToString());
        }
        /// <summary>
        /// Reads the page number from column 0 and the row within that page from column 1 of the
        /// procedure's single result row.
        /// </summary>
        public void ObtenerPosicion(int codcompra,int codempresa,int registrospagina,out int pagina,out int fila)
        {
            DBDatos db = new DBDatos();
            DataRow R = db.RegistroTabla("exec dbo.spCompraUbicacionPaginado " + codempresa.ToString() + "," + codcompra.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(R[0].ToString());
            fila = int.Parse(R[1].ToString());
        }

		/// <summary>
		/// Only the columns listed are rewritten; status, ICE, IRBP and usuario keep their stored
		/// values, and the row is located by the current codcompra and codempresa fields.
		/// </summary>
		public void Modificar()
		{
			DBDatos db=new DBDatos();
            string strsql = "update Compra2 set codcompra=" + pcodcompra.ToString() + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',fecharegistro='" + pfecharegistro.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", impuesto5=" + pimpuesto5.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + " ,serie ='" + pserie.Replace("'", "''") + "' ,nrodoc='" + pnrodoc.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") + " , numeroplanillaimp='" + pnumeroplanillaimp.Replace("'", "''") + "' , codsustento='" + pcodsustento.Replace("'", "''") + "' , tipodoc='" + ptipodoc.Replace("'", "''") + "' , formadepago1='" + pformadepago1.Replace("'", "''") + "',retencion=" + pretencion.ToString() + ",GALVEFEN=" + pGALVEFEN.ToString() + " where codcompra=" + pcodcompra.ToString() + " and codempresa=" + pcodempresa.ToString();
			db.ActualizarTabla(strsql);
           
		}

		/// <summary>
		/// Removes only the Compra2 row for this key; no other table is touched by this statement.
		/// </summary>
		public void Eliminar(int codcompra,int codempresa)
		{
			DBDatos db=new DBDatos();
			String strsql="Delete Compra2 where codcompra=" + codcompra.ToString()  +" and codempresa=" + codempresa.ToString() ;
			db.ActualizarTabla(strsql);
		}
        /// <summary>
        /// The procedure is run through RegistroTabla and any row it returns is discarded.
        /// </summary>
        public void ActualizarCompraDocumento(int codcompra, int codempresa)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spActualizarCompraDocumento2 " + codcompra.ToString() + ", " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// documento is compared with serie and nrodoc joined by a hyphen, so serie "001-002" with
        /// nrodoc "345" matches "001-002-345"; annulled rows are ignored and null arguments become
        /// empty strings.
        /// </summary>
        public bool ExisteRegCompra(string codproveedor, string documento,int codempresa)
        {
            DBDatos db = new DBDatos();
            if (int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg from Compra2 d where d.codproveedor='" + (codproveedor ?? "").Replace("'", "''") + "' and d.serie+'-'+d.nrodoc='" + (documento ?? "").Replace("'", "''") + "'  and d.codempresa=" + codempresa.ToString() + " and status<>'ANU'")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs through RegistroTabla with the result ignored; unlike Top2, codcompra is passed
        /// before codempresa.
        /// </summary>
        public void AnularCompra(int codcompra,int codempresa)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spAnularCompra " + codcompra.ToString() + ", " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Same argument order as AnularCompra and likewise ignores any returned row.
        /// </summary>
        public void AnularCompra_Revertir(int codcompra, int codempresa)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spAnularCompra_Revertir " + codcompra.ToString() + ", " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Always updates Compra2, and updates the matching Documcp row of tipodoc 'FACT' only when
        /// saldo is greater than -1: a saldo of 0 updates both tables, while -1 or less updates
        /// Compra2 alone.
        /// </summary>
        public void ActualizarSaldo(double saldo, int codcompra, int codempresa)
        {
            DBDatos DB = new DBDatos();
            string cmdsql = "update Compra2 set saldo=" + saldo.ToString().Replace(",", ".") + " where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString();
            DB.ActualizarTabla(cmdsql);
            if (saldo > -1)
            {
                cmdsql = "update Documcp set saldo=" + saldo.ToString().Replace(",", ".") + " where numero=" + codcompra.ToString() + " and tipodoc='FACT' and codempresa=" + codempresa.ToString();
                DB.ActualizarTabla(cmdsql);
  
            }
        }
        /// <summary>
        /// Returns "0" when no RetencionP row has this nrodoc, otherwise the first matching
        /// codRetencion as text.
        /// </summary>
        public string ObtenerRetencion(string nrocompra, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow R = db.RegistroTabla("select codRetencion from RetencionP where nrodoc='" + (nrocompra ?? "").Replace("'", "''") + "'  and codempresa=" + codempresa.ToString());
            if (R == null) { return "0"; }
            return R[0].ToString();
        }
        /// <summary>
        /// nrocompra is matched against serie and nrodoc joined by a hyphen; the result is "0" when
        /// no row matches, otherwise codcompra as text.
        /// </summary>
        public string ObtenerCodCompra(string nrocompra, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow R = db.RegistroTabla("select codcompra from Compra2 where serie+'-'+ nrodoc='" + (nrocompra ?? "").Replace("'", "''") + "'  and codempresa=" + codempresa.ToString());
            if (R == null) { return "0"; }
            return R[0].ToString();
        }
        /// <summary>
        /// Rewrites only the retencion column, leaving the rest of the row as it was.
        /// </summary>
        public void ActualizarRetencion(int retencion, int codcompra, int codempresa)
        {
            DBDatos DB = new DBDatos();
            string cmdsql = "update Compra2 set retencion=" + retencion .ToString() + " where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString();
            DB.ActualizarTabla(cmdsql);
        }
        /// <summary>
        /// Reads DetalleCompra alone, using its own codproveedor2 and fecemis2 columns; the Nombre
        /// subquery has no TOP, so an article code repeated within one company makes SQL Server
        /// raise an error for returning more than one value.
        /// </summary>
        public DataTable VentasPorProveedor(int codempresa, string codproveedor)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("select codcompra as Compra2,fecemis2 as Fecha ,dt.codarticulo as Codigo,'Nombre'=(select nombre from articulo where codempresa=dt.codempresa and codarticulo=dt.codarticulo),dt.codmedidasec as Unidad, dt.cantidadsec as Cantidad from DetalleCompra dt  where dt.codempresa=" + codempresa.ToString() + " and codproveedor2 = '" + (codproveedor ?? "").Replace("'", "''") + "' order by codcompra desc");
        }
        /// <summary>
        /// Passes codempresa first and codcompra second, as Top2 does.
        /// </summary>
        public void ActualizaPrecios(int codcompra, int codempresa)
        {
            DBDatos DB = new DBDatos();
            DB.RegistroTabla("exec dbo.ActualizaPrecios " + codempresa.ToString() + ", " + codcompra.ToString() + " ");
        }
        /// <summary>
        /// Returns a table with zero rows when the company has no purchases, otherwise one row
        /// holding the highest codCompra.
        /// </summary>
        public DataTable IniciaCompra(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("select top 1 codCompra from Compra2 where codempresa=" + codempresa.ToString() + " order by codCompra desc");
        }
        /// <summary>
        /// Impuesto adds both tax columns, and Retenido sums montoretenido over RetencionPDetalle
        /// rows of tipodoc 'FACT' whose numero equals codCompra, showing 0 when there are none;
        /// Proveedor shows the supplier code.
        /// </summary>
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("select codCompra as Codigo,  codproveedor as Proveedor , serie+'-' + nrodoc as Documento,status as Estado,fecemis as Fecha,condpago as Plazo,(Impuesto+Impuesto5) as Impuesto,Total,Saldo, isnull((select sum(k.montoretenido) from RetencionPDetalle k where k.codempresa=Compra2.codempresa  and tipodoc='FACT' and k.numero=Compra2.codCompra),0) as Retenido,Usuario  From Compra2 where codempresa = " + codempresa.ToString() + " order by codCompra desc");
        }
        /// <summary>
        /// Differs from ObtenerTodosGrid in showing the supplier's name from proveedor, or an empty
        /// string when no name is found, and in having no Usuario column.
        /// </summary>
        public DataTable ObtenerTodosGrid_OLD(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("select codCompra as Codigo,  isnull((select top 1 nombre from proveedor where codempresa = " + codempresa.ToString() + " and proveedor.codproveedor = Compra2.codproveedor), '') as Proveedor , serie+'-' + nrodoc as Documento,status as Estado,fecemis as Fecha,condpago as Plazo,(Impuesto+Impuesto5) as Impuesto,Total,Saldo, isnull((select sum(k.montoretenido) from RetencionPDetalle k where k.codempresa=Compra2.codempresa  and tipodoc='FACT' and k.numero=Compra2.codCompra),0) as Retenido  From Compra2 where codempresa = " + codempresa.ToString() + " order by codCompra desc");
        }
	}

}
