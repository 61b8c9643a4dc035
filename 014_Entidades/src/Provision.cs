/*
 * Maps a provision row, keyed by codprovision and codempresa, onto an object and supplies the
 * queries and commands that read, list, page, search, insert, update, annul and delete those rows.
 * A caller either loads a record with the two-argument constructor or fills the properties on a
 * new instance. It then calls Agregar, Modificar, ModificarDatosFactura or ModificarComentario,
 * which build their SQL from the private fields rather than from arguments. The other methods take
 * the company code and keys as arguments and never read instance state. Each database access
 * creates its own DBDatos, and most statements are built as text: doubles have their decimal comma
 * replaced by a dot, and text literals have single quotes doubled. ObtenerPaginado alone sends
 * typed parameters to a stored procedure.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
	public class Provision
	{
  /// <summary>
  /// Backing fields for the properties below. The loading constructor fills them, and Agregar,
  /// Modificar, ModificarDatosFactura and ModificarComentario read them directly, so a value set
  /// through a property reaches the database only through one of those calls.
  /// </summary>
  private int pcodprovision;
		private int pnumerocomprobante;
		private int pcodretencion;
		private string pcodproveedor;
		private DateTime pfecemis;
		private DateTime pfecvenc;
		private DateTime pfecharegistro;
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
		private string pimpuestostring;
		private string pserie;
		private string pnrodoc;
		private int pcodempresa;
		private string pstatus;
		private double pexento;
		private double ptarifaiva;
		private double pice;
		private double pirbp;
		private string pnumeroplanillaimp;
		private string pcodsustento;
		private string ptipodoc;
		private string pformadepago1;
        private string pformadepago2;
		private string pfactura;
		private string pautorizacionFact;
		private string pcodtipodoc;
		private string pusuario;
		private int pcodprovisionFact;
		/// <summary>
		/// GALVEFEN and Aux are loaded, inserted and updated as plain integers like the other int
		/// columns.
		/// </summary>
		private int pGALVEFEN;
		private int pAux;

		public string formadepago2
		{
			get { return pformadepago2;  }
			set { pformadepago2  =  value;}
		}

		public int codprovision
		{
			get { return pcodprovision; }
			set { pcodprovision = value; }
		}
		
		public int numerocomprobante
		{
			get { return pnumerocomprobante; }
			set { pnumerocomprobante = value; }
		}
		public int codretencion
		{
			get { return pcodretencion; }
			set { pcodretencion = value; }
		}
		public string codproveedor
		{
			get { return pcodproveedor; }
			set { pcodproveedor = value; }
		}
		public DateTime fecemis
		{
			get { return pfecemis; }
			set { pfecemis = value; }
		}
		public DateTime fecvenc
		{
			get { return pfecvenc; }
			set { pfecvenc = value; }
		}
		public DateTime fecharegistro
		{
			get { return pfecharegistro; }
			set { pfecharegistro = value; }
		}
		public int condpago
		{
			get { return pcondpago; }
			set { pcondpago = value; }
		}
		public string nrocontrol
		{
			get { return pnrocontrol; }
			set { pnrocontrol = value; }
		}
		public string descripcion
		{
			get { return pdescripcion; }
			set { pdescripcion = value; }
		}
		public double porcdescuento
		{
			get { return pporcdescuento; }
			set { pporcdescuento = value; }
		}
		public double descuento
		{
			get { return pdescuento; }
			set { pdescuento = value; }
		}
		public double subtotal
		{
			get { return psubtotal; }
			set { psubtotal = value; }
		}
		public double impuesto
		{
			get { return pimpuesto; }
			set { pimpuesto = value; }
		}
		public double otro
		{
			get { return potro; }
			set { potro = value; }
		}
		public double total
		{
			get { return ptotal; }
			set { ptotal = value; }
		}
		public double saldo
		{
			get { return psaldo; }
			set { psaldo = value; }
		}
		public string impuestostring
		{
			get { return pimpuestostring; }
			set { pimpuestostring = value; }
		}
		public string serie
		{
			get { return pserie; }
			set { pserie = value; }
		}
		public string nrodoc
		{
			get { return pnrodoc; }
			set { pnrodoc = value; }
		}
		public int codempresa
		{
			get { return pcodempresa; }
			set { pcodempresa = value; }
		}
		public string status
		{
			get { return pstatus; }
			set { pstatus = value; }
		}
		
		public string numeroplanillaimp
		{
			get { return pnumeroplanillaimp; }
			set { pnumeroplanillaimp = value; }
		}
        public double exento
        {
            get { return pexento; }
            set { pexento = value; }
        }
        public double tarifaiva
        {
            get { return ptarifaiva; }
            set { ptarifaiva = value; }
        }
        public double ice
        {
            get { return pice; }
            set { pice = value; }
        }
        
        public double irbp
        {
            get { return pirbp; }
            set { pirbp = value; }
        }

        public string codsustento
        {
            get { return pcodsustento; }
            set { pcodsustento = value; }
        }

        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }

        public string formadepago1
        {
            get { return pformadepago1; }
            set { pformadepago1 = value; }
        }

        public string factura
        {
            get { return pfactura; }
            set { pfactura = value; }
        }

        public string autorizacionFact
        {
            get { return pautorizacionFact; }
            set { pautorizacionFact = value; }
        }

        public string codtipodoc
        {
            get { return pcodtipodoc; }
            set { pcodtipodoc = value; }
        }

        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }

        public int codprovisionFact
        {
            get { return pcodprovisionFact; }
            set { pcodprovisionFact = value; }
        }

        public int GALVEFEN
        {
            get { return pGALVEFEN; }
            set { pGALVEFEN = value; }
        }

        public int Aux
        {
            get { return pAux; }
            set { pAux = value; }
        }
        
        
        //constructor por defecto
		public Provision()
		{
        }
		/// <summary>
		/// Loads the row matching both arguments. When RegistroTabla yields no row, the else branch
		/// resets the fields to zeros, empty strings and a fixed date, leaving codprovision at 0
		/// after a miss.
		/// </summary>
		public Provision(int codprovision, int codempresa)
		{
			DBDatos datos = new DBDatos();
			// Every column read by name below must appear in this list; the two keys are appended
			// as integers.
			DataRow fila = datos.RegistroTabla("SELECT codprovision,numerocomprobante,codretencion,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc,  factura,autorizacionFact,codtipodoc,codprovisionFact,GALVEFEN,formadepago1,Aux,usuario,exento,tarifaiva,ice,irbp,formadepago2 from provision where codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString());
			if (fila != null)
			{
				// Integer columns go through int.Parse on their text, so they must be non-NULL: a
				// NULL arrives as DBNull, whose text is empty, and int.Parse throws
				// FormatException on it.
				pcodprovision = int.Parse(fila["codprovision"].ToString());
				pnumerocomprobante = int.Parse(fila["numerocomprobante"].ToString());
				pcodretencion = int.Parse(fila["codretencion"].ToString());
				pcodproveedor = fila["codproveedor"].ToString();
				// Empty text means the date column is NULL, and the field then gets the same fixed
				// date literal the not-found branch uses; fecvenc and fecharegistro below follow
				// the same rule.
				if (fila["fecemis"].ToString() == "")
					pfecemis = Convert.ToDateTime("01/01/1901");
				else
					pfecemis = Convert.ToDateTime(fila["fecemis"].ToString());
				if (fila["fecvenc"].ToString() == "")
					pfecvenc = Convert.ToDateTime("01/01/1901");
				else
					pfecvenc = Convert.ToDateTime(fila["fecvenc"].ToString());
				if (fila["fecharegistro"].ToString() == "")
					pfecharegistro = Convert.ToDateTime("01/01/1901");
				else
					pfecharegistro = Convert.ToDateTime(fila["fecharegistro"].ToString());
				pcondpago = int.Parse(fila["condpago"].ToString());
				pnrocontrol = fila["nrocontrol"].ToString();
				pdescripcion = fila["descripcion"].ToString();
				// Decimal values are turned into text and parsed back with the current culture on
				// both sides, so the round trip keeps the value; as with the ints, a NULL here
				// makes double.Parse throw.
				pporcdescuento = double.Parse(fila["porcdescuento"].ToString());
				pdescuento = double.Parse(fila["descuento"].ToString());
				psubtotal = double.Parse(fila["subtotal"].ToString());
				pimpuesto = double.Parse(fila["impuesto"].ToString());
				potro = double.Parse(fila["otro"].ToString());
				ptotal = double.Parse(fila["total"].ToString());
				psaldo = double.Parse(fila["saldo"].ToString());
				pimpuestostring = fila["impuestostring"].ToString();
				pserie = fila["serie"].ToString();
				pnrodoc = fila["nrodoc"].ToString();
				pcodempresa = int.Parse(fila["codempresa"].ToString());
				// Only status is trimmed, so a value stored with trailing spaces still compares
				// equal to short codes such as 'ANU' and 'PAG' used elsewhere in this class.
				pstatus = fila["status"].ToString().Trim();
				pnumeroplanillaimp = fila["numeroplanillaimp"].ToString();
				pcodsustento = fila["codsustento"].ToString();
				ptipodoc = fila["tipodoc"].ToString();
				pfactura = fila["factura"].ToString();
				pautorizacionFact = fila["autorizacionFact"].ToString();
				pcodtipodoc = fila["codtipodoc"].ToString();
				pformadepago1 = fila["formadepago1"].ToString();
				pusuario = fila["usuario"].ToString();
				// codprovisionFact, GALVEFEN and Aux are parsed strictly as well, so they must
				// also be non-NULL.
				pcodprovisionFact = int.Parse(fila["codprovisionFact"].ToString());
				pGALVEFEN = int.Parse(fila["GALVEFEN"].ToString());
				pAux = int.Parse(fila["Aux"].ToString());
				// These four use TryParse instead: a NULL or unparsable value leaves the field at
				// 0, because TryParse sets its out argument to 0 on failure.
				double.TryParse(fila["exento"].ToString(), out pexento);
				double.TryParse(fila["tarifaiva"].ToString(), out ptarifaiva);
				double.TryParse(fila["ice"].ToString(), out pice);
				double.TryParse(fila["irbp"].ToString(), out pirbp);
				pformadepago2 = fila["formadepago2"].ToString();
                
			}
			else
			{
				// Not-found branch: exento, tarifaiva, ice and irbp are not assigned here and keep
				// 0 from field initialisation, and formadepago2 keeps null.
				pcodprovision=0;
				pnumerocomprobante=0;
				pcodretencion=0;
				pcodproveedor = "";
				pfecemis = Convert.ToDateTime("01/01/1901");
				pfecvenc = Convert.ToDateTime("01/01/1901");
				pfecharegistro = Convert.ToDateTime("01/01/1901");
				pcondpago=0;
				pnrocontrol = "";
				pdescripcion = "";
				pporcdescuento=0.0;
				pdescuento=0.0;
				psubtotal=0.0;
				pimpuesto=0.0;
				potro=0.0;
				ptotal=0.0;
				psaldo=0.0;
				pimpuestostring = "";
				pserie = "";
				pnrodoc = "";
				pcodempresa=0;
				pstatus = "";
				pnumeroplanillaimp = "";
				pcodsustento = "";
				ptipodoc = "";
				pfactura = "";
				pautorizacionFact = "";
				pcodtipodoc = "";
				pformadepago1 = "";
				pusuario = "";
				pcodprovisionFact = 0;
				pGALVEFEN = 0;
				pAux = 0;
			}
		}



        /// <summary>
        /// Counts the company's provisions; an aggregate without GROUP BY always returns exactly
        /// one row, which is why fila is read without a null check.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM provision where codempresa=" + codempresa.ToString());
            return int.Parse(fila["cantreg"].ToString());
        }
        /// <summary>
        /// Returns the matching rows as a table instead of filling this instance. Its column list
        /// differs from the constructor's: it adds fechainc and leaves out Aux and usuario.
        /// </summary>
        public DataTable Top1(int codempresa, int codprovision)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("SELECT codprovision,numerocomprobante,codretencion,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,status,descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,factura,autorizacionFact,codtipodoc,codprovisionFact,GALVEFEN FROM provision where  codempresa=" + codempresa.ToString() + " and codprovision =" + codprovision.ToString());
            return tabla;
        }

        /// <summary>
        /// Lists all of a company's provisions in ascending codprovision order, with a reduced
        /// column set that omits fecharegistro and the invoice columns; there is no status filter,
        /// so annulled rows are included.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("SELECT codprovision,numerocomprobante,codretencion,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc FROM provision where  codempresa=" + codempresa.ToString()  + " order by codprovision");
            return tabla;
        }
        /// <summary>
        /// Free-text search. The criterion, with each single quote doubled (ab'c is sent as ab''c),
        /// is matched as a substring of codprovision, descripcion, codproveedor, the supplier name
        /// and fecemis rendered in style 103 (dd/mm/yyyy), so part of a date also matches. Rows
        /// with status 'ANU' are excluded, and the newest code comes first. An empty criterion
        /// becomes '%%', which matches any non-NULL value.
        /// </summary>
        public DataTable ObtenerTodosCriteri2(string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("SELECT codprovision,numerocomprobante,codretencion,codproveedor,fecemis,descripcion,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa  and c.codproveedor=p.codproveedor) as nombreproveedor FROM provision p where (status<>'ANU') and (codprovision like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and  c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codprovision desc");
            return tabla;
        }
        /// <summary>
        /// Uses the same matching as ObtenerTodosCriteri2 but shapes each row differently: a
        /// constant Tipo 'P', codprovision renamed codcompra (which the ORDER BY uses), and
        /// Documento as serie and nrodoc joined by a hyphen. Only rows whose codtipodoc equals ''
        /// are returned, so NULL or any other codtipodoc is left out.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("SELECT 'P' as Tipo,codprovision as codcompra,codproveedor,fecemis,serie+'-'+nrodoc as Documento,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor FROM Provision p where (status<>'ANU') and (codprovision like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' )  and codempresa=" + codempresa.ToString() + " and codtipodoc='' order by codcompra desc");
            return tabla;
        }

        /// <summary>
        /// Makes two calls: the page count, then the page rows from spProvisionpaginado. The count
        /// is the integer division (count - 1) / registrospagina + 1: 45 rows at 20 per page gives
        /// 44/20 + 1 = 3, 40 rows gives 39/20 + 1 = 2, and no rows gives -1/20 + 1, which is 1
        /// because SQL Server truncates toward zero. A registrospagina of 0 makes the count query
        /// fail with a divide-by-zero error.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM provision where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(fila["totalpaginas"].ToString());
            // inicio picks the page: 0 requests paginasolicitada, and any other value requests the
            // last page, so 45 rows, 20 per page and inicio = 1 request page 3 whatever
            // paginasolicitada holds.
            DataTable tabla = datos.DatosTabla("exec spProvisionpaginado  " + codempresa.ToString() + "," + (inicio == 0 ? paginasolicitada : totalpaginas).ToString() + "," + registrospagina.ToString());
            return tabla;
        }

        /// <summary>
        /// Builds grid rows with correlated subqueries. Document type and supplier name fall back
        /// to ''. Retenido sums montoretenido over this provision's RetencionPDetalle rows with
        /// tipodoc 'PROVI', or 0 when there are none. Cuenta1–Cuenta4 are constant empty strings,
        /// so the column names match ObtenerTodosGrid_CTAS.
        /// </summary>
        public DataTable ObtenerTodosGrid_old(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("select codprovision as Codigo,isnull((SELECT descripcion FROM Tipodoccp where coddoc=provision.tipodoc),'') as 'Tipo Documento',  isnull((select top 1 nombre from proveedor where codempresa = " + codempresa.ToString() + " and proveedor.codproveedor = provision.codproveedor), '') as Proveedor , serie+'-' + nrodoc as Documento,status as Estado,fecemis as Fecha,condpago as Plazo,Impuesto,Total,Saldo,Descripcion,  isnull((select sum(k.montoretenido) from RetencionPDetalle k where k.codempresa=Provision.codempresa  and tipodoc='PROVI' and k.numero=Provision.codprovision),0) as Retenido,Usuario,  '' AS Cuenta1, '' AS Cuenta2, '' AS Cuenta3, '' AS Cuenta4   From provision where codempresa = " + codempresa.ToString() + " order by codprovision desc");
            return tabla;
        }

        /// <summary>
        /// Produces the same columns as ObtenerTodosGrid_old using joins. Retentions are summed in
        /// derived table r, grouped by company and number, so the join adds at most one r row per
        /// provision. ISNULL around serie and nrodoc keeps a missing part from making Documento
        /// NULL. Retenido comes before Descripcion here, so positional readers see a different
        /// order than in the other grid queries.
        /// </summary>
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            DBDatos datos = new DBDatos();

            // Only codempresa is spliced into this verbatim SQL, and only as an integer.
            string sql = @"
        SELECT 
            p.codprovision AS Codigo,
            ISNULL(td.descripcion, '') AS [Tipo Documento],
            ISNULL(pr.nombre, '') AS Proveedor,
            ISNULL(p.serie, '') + '-' + ISNULL(p.nrodoc, '') AS Documento,
            p.status AS Estado,
            p.fecemis AS Fecha,
            p.condpago AS Plazo,
            p.Impuesto,
            p.Total,
            p.Saldo,
            ISNULL(r.Retenido, 0) AS Retenido,
            p.Descripcion,
            
            p.Usuario,
            '' AS Cuenta1,
            '' AS Cuenta2,
            '' AS Cuenta3,
            '' AS Cuenta4
        FROM provision p
        LEFT JOIN Tipodoccp td 
            ON td.coddoc = p.tipodoc
        LEFT JOIN proveedor pr 
            ON pr.codempresa = p.codempresa
           AND pr.codproveedor = p.codproveedor
        LEFT JOIN
        (
            SELECT 
                k.codempresa,
                k.numero,
                SUM(ISNULL(k.montoretenido, 0)) AS Retenido
            FROM RetencionPDetalle k
            WHERE k.tipodoc = 'PROVI'
            GROUP BY k.codempresa, k.numero
        ) r
            ON r.codempresa = p.codempresa
           AND r.numero = p.codprovision
        WHERE p.codempresa = " + codempresa.ToString() + @"
        ORDER BY p.codprovision DESC";

            DataTable tabla = datos.DatosTabla(sql);
            return tabla;
        }

        /// <summary>
        /// Adds each provision's accounts. Joining detalleProvision gives one row per detail line,
        /// and GROUP BY folds them back to one row per provision. CuentaN takes, through MAX over a
        /// CASE, the line whose registro is N, formatted as code, dbo.FNombrecuenta name, ' IVA '
        /// and tariff description; registro above 4 never appears, a missing line gives '', and if
        /// two lines share a registro, MAX keeps the text that sorts last. Retenido uses MAX
        /// because the k sum repeats on every detail row: with three lines and a sum of 12.50, SUM
        /// would give 37.50 while MAX keeps 12.50.
        /// </summary>
        public DataTable ObtenerTodosGrid_CTAS(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("SELECT p.codprovision AS Codigo, td.descripcion AS [Tipo Documento], pr.nombre AS Proveedor, p.serie + '-' + p.nrodoc AS Documento, p.status AS Estado, p.fecemis AS Fecha, p.condpago AS Plazo, p.Impuesto, p.Total, p.Saldo, p.Descripcion, ISNULL(MAX(k.Retenido), 0) AS Retenido, p.Usuario, " +
                " isnull(MAX(CASE WHEN d.registro = 1 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta1, " +
                " isnull(MAX(CASE WHEN d.registro = 2 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta2, " +
                " isnull(MAX(CASE WHEN d.registro = 3 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta3," +
                " isnull(MAX(CASE WHEN d.registro = 4 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta4 " +
                "FROM Provision p " +
                "LEFT JOIN Tipodoccp td ON td.coddoc = p.tipodoc LEFT JOIN Proveedor pr ON pr.codempresa = p.codempresa AND pr.codproveedor = p.codproveedor " +
                "LEFT JOIN detalleProvision  d ON d.codempresa = p.codempresa AND d.codprovision = p.codprovision " +
                "LEFT JOIN Tarifa_IVA_Gastos tg ON tg.codigo = d.tar_iva " + 
                "LEFT JOIN (SELECT codempresa, numero, SUM(ISNULL(montoretenido, 0)) AS Retenido FROM RetencionPDetalle WHERE tipodoc = 'PROVI' GROUP BY codempresa, numero) k ON k.codempresa = p.codempresa AND k.numero = p.codprovision " +
                "WHERE p.codempresa = " + codempresa.ToString() + " GROUP BY p.codprovision,td.descripcion, P.descripcion, pr.nombre, p.serie, p.nrodoc, p.status, p.fecemis, p.condpago, p.Impuesto, p.Total, p.Saldo, p.Usuario ORDER BY p.codprovision DESC;");
            return tabla;
        }

        /// <summary>
        /// Identical to ObtenerTodosGrid_CTAS apart from the extra p.usuario filter; a null usuario
        /// is treated as '', so only rows whose usuario is '' are returned.
        /// </summary>
        public DataTable ObtenerTodosGrid_CTAS_usuario(string usuario, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("SELECT p.codprovision AS Codigo, td.descripcion AS [Tipo Documento], pr.nombre AS Proveedor, p.serie + '-' + p.nrodoc AS Documento, p.status AS Estado, p.fecemis AS Fecha, p.condpago AS Plazo, p.Impuesto, p.Total, p.Saldo, p.Descripcion, ISNULL(MAX(k.Retenido), 0) AS Retenido, p.Usuario, " +
                " isnull(MAX(CASE WHEN d.registro = 1 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta1, " +
                " isnull(MAX(CASE WHEN d.registro = 2 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta2, " +
                " isnull(MAX(CASE WHEN d.registro = 3 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta3," +
                " isnull(MAX(CASE WHEN d.registro = 4 THEN d.codcuenta + ' ' + dbo.FNombrecuenta(d.codcuenta, p.codempresa) + ' IVA ' + ISNULL(tg.descripcion, '') END),'') AS Cuenta4 " +
                "FROM Provision p " +
                "LEFT JOIN Tipodoccp td ON td.coddoc = p.tipodoc LEFT JOIN Proveedor pr ON pr.codempresa = p.codempresa AND pr.codproveedor = p.codproveedor " +
                "LEFT JOIN detalleProvision  d ON d.codempresa = p.codempresa AND d.codprovision = p.codprovision " +
                "LEFT JOIN Tarifa_IVA_Gastos tg ON tg.codigo = d.tar_iva " +
                "LEFT JOIN (SELECT codempresa, numero, SUM(ISNULL(montoretenido, 0)) AS Retenido FROM RetencionPDetalle WHERE tipodoc = 'PROVI' GROUP BY codempresa, numero) k ON k.codempresa = p.codempresa AND k.numero = p.codprovision " +
                "WHERE p.codempresa = " + codempresa.ToString() + " and p.usuario='" + (usuario ?? "").Replace("'", "''") + "' GROUP BY p.codprovision, td.descripcion, P.descripcion, " +
                " pr.nombre, p.serie, p.nrodoc, p.status, p.fecemis, p.condpago, p.Impuesto, p.Total, p.Saldo, p.Usuario ORDER BY p.codprovision DESC;");
            return tabla;
        }

        /// <summary>
        /// Uses the correlated-subquery form of ObtenerTodosGrid_old, limited to rows whose usuario
        /// equals the given name (null treated as ''), with Cuenta1–Cuenta4 left empty.
        /// </summary>
        public DataTable ObtenerTodosGrid_Usuario(string usuario, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("select codprovision as Codigo,isnull((SELECT descripcion FROM Tipodoccp where coddoc=provision.tipodoc),'') as 'Tipo Documento',  isnull((select top 1 nombre from proveedor where codempresa = " + codempresa.ToString() + " and proveedor.codproveedor = provision.codproveedor), '') as Proveedor , serie+'-' + nrodoc as Documento,status as Estado,fecemis as Fecha,condpago as Plazo,Impuesto,Total,Saldo,Descripcion, isnull((select sum(k.montoretenido) from RetencionPDetalle k where k.codempresa=Provision.codempresa  and tipodoc='PROVI' and k.numero=Provision.codprovision),0) as Retenido,  Usuario,  '' AS Cuenta1, '' AS Cuenta2, '' AS Cuenta3, '' AS Cuenta4  From provision where codempresa = " + codempresa.ToString() + "  and usuario='" + (usuario ?? "").Replace("'", "''") + "'  order by codprovision desc");
            return tabla;
        }

        /// <summary>
        /// Search variant of the paged listing. strsql is inserted verbatim into the count's WHERE
        /// directly before codempresa=, so it must be empty or end with AND. strsql2 goes inside
        /// single quotes as the first argument of spProvisionpaginadobusqueda. The page count uses
        /// the same formula as the other overload, and the page fetched is always paginasolicitada.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM provision where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(fila["totalpaginas"].ToString());
            
            DataTable tabla = datos.DatosTabla("exec spProvisionpaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return tabla;
        }


        /// <summary>
        /// Returns true when at least one row has this key pair; the count query always returns one
        /// row.
        /// </summary>
        public bool ExisteReg(int codprovision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM provision where codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString());
            if (int.Parse(fila["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts a row from the current fields; codprovision is part of the column list, so the
        /// caller must set it. Only codproveedor and status are null-guarded, and every other
        /// string field must be non-null because Replace on null throws. The default constructor
        /// leaves strings null, and a failed load leaves formadepago2 null. Doubles become
        /// current-culture text with commas turned into dots (12,5 becomes 12.5). Dates are sent as
        /// yyyyMMdd, which SQL Server reads the same under any language setting. irbp, factura,
        /// autorizacionFact, codtipodoc and codprovisionFact are not inserted.
        /// </summary>
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            string sql = "insert into Provision(codprovision,numerocomprobante,codretencion,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status], exento,tarifaiva,numeroplanillaimp,codsustento,tipodoc,formadepago1,ICE,GALVEFEN,Aux,formadepago2,usuario) values (" + pcodprovision.ToString() + "," + pnumerocomprobante.ToString() + "," + pcodretencion.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + pfecharegistro.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pserie.Replace("'", "''") + "','" + pnrodoc.Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + ",'" + pnumeroplanillaimp.Replace("'", "''") + "' , '" + pcodsustento.Replace("'", "''") + "' , '" + ptipodoc.Replace("'", "''") + "' , '" + pformadepago1.Replace("'", "''") + "'," + pice.ToString().Replace(",", ".") + "," + pGALVEFEN.ToString() + "," + pAux.ToString() + ",'" + pformadepago2.Replace("'", "''") + "','"+pusuario.Replace("'","''")+"')";
            datos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Parses the first column of the row spcorreProvision returns for the company; the
        /// procedure must return a row, because fila is used without a null check.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("exec spcorreProvision " + codempresa.ToString() + " ");
            int valor = int.Parse(fila[0].ToString());
            return valor;
        }
        /// <summary>
        /// Returns the highest codprovision for the company, read straight from the table, or 0
        /// when the company has none.
        /// </summary>
        public int UltimoNumero(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select top 1 codprovision from provision where codempresa=" + codempresa.ToString() + " order by codprovision desc ");
            if (fila == null)
                return 0;
            int valor = int.Parse(fila[0].ToString());
            return valor;
        }

        /// <summary>
        /// spProvisionUbicacionPaginado reports where a provision falls in the paged listing: the
        /// first returned column is parsed as the page and the second as the row within that page.
        /// </summary>
        public void ObtenerPosicion(int codprovision, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos datos = new DBDatos();
            DataRow valores = datos.RegistroTabla("exec dbo.spProvisionUbicacionPaginado " + codempresa.ToString() + "," + codprovision.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(valores[0].ToString());
            fila = int.Parse(valores[1].ToString());
        }

        /// <summary>
        /// Writes the editable fields back to the row named by the current codprovision and
        /// codempresa. The SET list assigns those same two values, so the key never changes here.
        /// Unlike Agregar, formadepago2 and usuario are null-guarded, while the other strings must
        /// still be non-null. status, irbp and the invoice columns are not written; in this class
        /// ActualizarSaldo is what sets status.
        /// </summary>
        public void Modificar()
        {
            DBDatos datos = new DBDatos();
            string sql = "update provision set codprovision=" + pcodprovision.ToString() + ",numerocomprobante=" + pnumerocomprobante.ToString() + ",codretencion=" + pcodretencion.ToString() + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',fecharegistro='" + pfecharegistro.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + " ,serie ='" + pserie.Replace("'", "''") + "' ,nrodoc='" + pnrodoc.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , numeroplanillaimp='" + pnumeroplanillaimp.Replace("'", "''") + "' , codsustento='" + pcodsustento.Replace("'", "''") + "' , tipodoc='" + ptipodoc.Replace("'", "''") + "' , formadepago1='" + pformadepago1.Replace("'", "''") + "',ICE=" + pice.ToString().Replace(",", ".") + ",Aux=" + pAux.ToString() + ",GALVEFEN=" + pGALVEFEN.ToString() + ",formadepago2='" + (pformadepago2 ?? "").Replace("'", "''") +"',usuario='"+(pusuario ?? "").Replace("'", "''")+"' where codprovision=" + pcodprovision.ToString() + " and codempresa=" + pcodempresa.ToString();
            datos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Updates only factura, autorizacionFact, codtipodoc and codprovisionFact for the current
        /// key, sending null strings as ''. A non-empty codtipodoc removes the row from
        /// ObtenerTodosCriterio, which lists only rows whose codtipodoc is ''.
        /// </summary>
        public void ModificarDatosFactura()
        {
            DBDatos datos = new DBDatos();
            string sql = "update provision set factura='" + (pfactura ?? "").Replace("'", "''") + "' ,autorizacionFact='" + (pautorizacionFact ?? "").Replace("'", "''") + "',codtipodoc='" + (pcodtipodoc ?? "").Replace("'", "''") + "', codprovisionFact=" + codprovisionFact.ToString() + " where codprovision=" + pcodprovision.ToString() + " and codempresa=" + pcodempresa.ToString();
            datos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Sends only codprovision, codempresa and the description to
        /// spModificarComentarioProvision; a null description becomes ''.
        /// </summary>
        public void ModificarComentario()
        {
            DBDatos datos = new DBDatos();
            string sql = " exec spModificarComentarioProvision  " + pcodprovision.ToString() + ", " + pcodempresa.ToString() + " ,'" + (pdescripcion ?? "").Replace("'", "''") + "'";
            datos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes the provision row by key; no statement here touches detalleProvision,
        /// RetencionPDetalle or other tables.
        /// </summary>
        public void Eliminar(int codprovision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string sql = "Delete provision where codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(sql);
        }



        public void ActualizarProvisionDocumento(int codprovision, int codempresa)
        {
           

        }
        /// <summary>
        /// Returns true when the same supplier already has a non-annulled provision for this
        /// document. documento is compared with serie and nrodoc joined by a hyphen, so serie
        /// 001-002 with nrodoc 345 must be passed as 001-002-345. Rows with status 'ANU' are not
        /// counted.
        /// </summary>
        public bool ExisteRegProvision(string codproveedor, string documento, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select isnull(count(*),0) as cantreg from provision d where d.codproveedor='" + (codproveedor ?? "").Replace("'", "''") + "' and d.serie+'-'+d.nrodoc='" + (documento ?? "").Replace("'", "''") + "'  and d.codempresa=" + codempresa.ToString() + " and status<>'ANU'");
            if (int.Parse(fila["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs dbo.spAnularprovision through RegistroTabla and discards any returned row.
        /// </summary>
        public void AnularProvision(int codprovision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spAnularprovision " + codprovision.ToString() + ", " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Runs dbo.spAnularProvision_Reversar for the key the same way, discarding any result.
        /// </summary>
        public void AnularProvision_Reversar(int codprovision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spAnularProvision_Reversar " + codprovision.ToString() + ", " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Always sets saldo, with the decimal comma turned into a dot, and sets status to 'PAG' in
        /// a second statement only when the new balance is zero or below. With 10.5 only the
        /// balance changes, and an existing 'PAG' status is left as it is; with 0 or -0.01 both
        /// statements run.
        /// </summary>
        public void ActualizarSaldo(double saldo, int codprovision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string sql = "update provision set saldo=" + saldo.ToString().Replace(",", ".") + " where codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(sql);

            if (saldo <= 0)
            {
                sql = "update provision set status='PAG' where codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString();
                datos.ActualizarTabla(sql);            
            }
        }
        /// <summary>
        /// Looks up codRetencion in retencionP by the given nrodoc text and returns it as a string,
        /// or "0" when RegistroTabla yields no row.
        /// </summary>
        public string ObtenerRetencion(string nroprovision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select codRetencion from retencionP where nrodoc='" + (nroprovision ?? "").Replace("'", "''") + "'  and codempresa=" + codempresa.ToString() + "");
            if (fila == null)
                return "0";

            return fila[0].ToString();
        }
        /// <summary>
        /// Turns a 'serie-nrodoc' text into the provision code as a string, or "0" when nothing
        /// matches; unlike ExisteRegProvision, annulled rows are not excluded.
        /// </summary>
        public string ObtenerCodProvision(string nroprovision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select codprovision from provision where serie+'-'+ nrodoc='" + (nroprovision ?? "").Replace("'", "''") + "'  and codempresa=" + codempresa.ToString() + "");
            if (fila == null)
                return "0";

            return fila[0].ToString();
        }
        /// <summary>
        /// Returns the account code of the registro 1 detail line of the supplier's latest
        /// provision, meaning its highest codprovision in the company. It returns '' when the
        /// supplier has no provision, because the subquery yields NULL and nothing matches, or when
        /// that provision has no registro 1 line.
        /// </summary>
        public string ObtenerCta(string codproveedor, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("select codcuenta from detalleProvision where codempresa=" + codempresa.ToString() + " and registro=1 and codprovision=(select top 1 codprovision from Provision where codempresa=" + codempresa.ToString() + " and codproveedor='" + (codproveedor ?? "").Replace("'", "''") + "' order by codprovision desc)");
            if (fila == null)
                return "";
 
            return fila[0].ToString();
        }

        /// <summary>
        /// Runs the same lookup as UltimoNumero but returns a table with one row, or none when the
        /// company has no provisions.
        /// </summary>
        public DataTable IniciaProvision(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataTable tabla = datos.DatosTabla("select top 1 codProvision from Provision where codempresa=" + codempresa.ToString() + " order by codProvision desc");
            return tabla;
        }

        /// <summary>
        /// Paged, filtered listing through dbo.sp_Provision_ObtenerPaginado using typed parameters;
        /// a null filtro is replaced by a new FiltroProvisionPaginado, so the procedure gets that
        /// instance's default values.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroProvisionPaginado filtro, int codempresa)
        {
            if (filtro == null) filtro = new FiltroProvisionPaginado();

            DBDatos datos = new DBDatos();

            System.Data.SqlClient.SqlParameter[] parametros = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@CodEmpresa", SqlDbType.Int){ Value = codempresa },
                new System.Data.SqlClient.SqlParameter("@Pagina", SqlDbType.Int){ Value = filtro.Pagina },
                new System.Data.SqlClient.SqlParameter("@TamanoPagina", SqlDbType.Int){ Value = filtro.TamanoPagina },
                new System.Data.SqlClient.SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50){ Value = (object)filtro.OrdenCampo ?? DBNull.Value },
                new System.Data.SqlClient.SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4){ Value = (object)filtro.OrdenDireccion ?? DBNull.Value },

                new System.Data.SqlClient.SqlParameter("@FiltroCodigo", SqlDbType.NVarChar, 50){ Value = ValorONullProv(filtro.FiltroCodigo) },
                new System.Data.SqlClient.SqlParameter("@FiltroTipoDoc", SqlDbType.NVarChar, 100){ Value = ValorONullProv(filtro.FiltroTipoDoc) },
                new System.Data.SqlClient.SqlParameter("@FiltroProveedor", SqlDbType.NVarChar, 200){ Value = ValorONullProv(filtro.FiltroProveedor) },
                new System.Data.SqlClient.SqlParameter("@FiltroDocumento", SqlDbType.NVarChar, 50){ Value = ValorONullProv(filtro.FiltroDocumento) },
                new System.Data.SqlClient.SqlParameter("@FiltroEstado", SqlDbType.NVarChar, 10){ Value = ValorONullProv(filtro.FiltroEstado) },
                new System.Data.SqlClient.SqlParameter("@FiltroPlazo", SqlDbType.NVarChar, 20){ Value = ValorONullProv(filtro.FiltroPlazo) },
                new System.Data.SqlClient.SqlParameter("@FiltroUsuario", SqlDbType.NVarChar, 50){ Value = ValorONullProv(filtro.FiltroUsuario) },
                new System.Data.SqlClient.SqlParameter("@FiltroDescripcion", SqlDbType.NVarChar, 200){ Value = ValorONullProv(filtro.FiltroDescripcion) },

                new System.Data.SqlClient.SqlParameter("@FiltroFechaDesde", SqlDbType.Date){ Value = (object)(filtro.FiltroFechaDesde.HasValue ? filtro.FiltroFechaDesde.Value.Date : (object)DBNull.Value) },
                new System.Data.SqlClient.SqlParameter("@FiltroFechaHasta", SqlDbType.Date){ Value = (object)(filtro.FiltroFechaHasta.HasValue ? filtro.FiltroFechaHasta.Value.Date : (object)DBNull.Value) },

                new System.Data.SqlClient.SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 200){ Value = ValorONullProv(filtro.FiltroGlobal) },
                new System.Data.SqlClient.SqlParameter("@TipoVista", SqlDbType.NVarChar, 30){ Value = (object)(filtro.TipoVista ?? "TODOS") },
                new System.Data.SqlClient.SqlParameter("@Usuario", SqlDbType.NVarChar, 50){ Value = ValorONullProv(filtro.Usuario) }
            };

            // If EjecutarSP returns null, an empty DataSet takes its place, so callers can always
            // inspect Tables.
            DataSet ds = datos.EjecutarSP("dbo.sp_Provision_ObtenerPaginado", parametros);

            if (ds == null)
            {
                ds = new DataSet();
            }

            // The first result set is named Provisiones and the second Metadatos, whatever names
            // the data layer gave them, so callers can look them up by name; sets that are absent
            // are left alone.
            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Provisiones")
            {
                ds.Tables[0].TableName = "Provisiones";
            }

            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
            {
                ds.Tables[1].TableName = "Metadatos";
            }

            return ds;
        }

        /// <summary>
        /// Maps null, empty or whitespace-only text to DBNull.Value and trims anything else, so "
        /// abc " is sent as "abc" and "   " as NULL.
        /// </summary>
        private static object ValorONullProv(string v)
        {
            return string.IsNullOrWhiteSpace(v) ? (object)DBNull.Value : v.Trim();
        }
    }
}
