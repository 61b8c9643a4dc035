/*
 * Loads, saves and queries rows of the Retencionp table, and every SQL statement here carries a
 * company code. The constructors read one row into the private fields. Agregar, Modificar and the
 * narrower update methods build SQL text from those fields, doubling single quotes, so a caller
 * sets or loads the fields before calling them. The other methods are standalone counts, lookups,
 * listings and stored-procedure calls that take their keys as arguments and open their own
 * DBDatos. The Corregir methods run three of these in a fixed order, through either
 * ActualizarTabla or ActualizarTablaTransaccion.
 */
using System;
using System.Linq;
using System.Data;
namespace Entidades
{
    #region Retencionp
    public class Retencionp
    {
        private int pcodRetencion;

        public int codRetencion
        {
            get { return pcodRetencion; }
            set { pcodRetencion = value; }
        }

        private string pnroretencion;

        public string nroretencion
        {
            get { return pnroretencion; }
            set { pnroretencion = value; }
        }

        private string pcodproveedor;

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }

        private DateTime pfecha;

        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }

        private string pdescripcion;

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        private string ptipodocaso;

        public string tipodocaso
        {
            get { return ptipodocaso; }
            set { ptipodocaso = value; }
        }

        private int pnumerodocaso;

        public int numerodocaso
        {
            get { return pnumerodocaso; }
            set { pnumerodocaso = value; }
        }

        private int pcodpago;

        public int codpago
        {
            get { return pcodpago; }
            set { pcodpago = value; }
        }

        private int pcodempresa;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        private double ptotal;

        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }

        /// <summary>
        /// The nrodoc constructor and ExisteRegPagoRelacionado skip rows whose status is 'ANU'.
        /// ActualizarRetencion resets it to an empty string, and both ActualizarStatusSRI overloads
        /// overwrite it.
        /// </summary>
        private string pstatus;

        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }

        /// <summary>
        /// ActualizarStatusSRI(string, string, int) and InfoSerie_TipoFacturacion match this column
        /// against an access key. ActualizarRetencion writes the same string here and into
        /// claveacc.
        /// </summary>
        private string pnroautorizacion;

        public string nroautorizacion
        {
            get { return pnroautorizacion; }
            set { pnroautorizacion = value; }
        }

        /// <summary>
        /// Written only by Agregar and ActualizarRetencion, and searched by ExisteRegSer. Neither
        /// constructor selects it, so after loading it keeps whatever the caller assigned.
        /// </summary>
        private string pcodcorrelativo;

        public string codcorrelativo
        {
            get { return pcodcorrelativo; }
            set { pcodcorrelativo = value; }
        }

        private string pnrodoc;

        public string nrodoc
        {
            get { return pnrodoc; }
            set { pnrodoc = value; }
        }

        /// <summary>
        /// Neither constructor loads it, but Agregar calls Replace on it without a null fallback,
        /// so it must be assigned before Agregar runs.
        /// </summary>
        private string pclaveacc;

        public string claveacc
        {
            get { return pclaveacc; }
            set { pclaveacc = value; }
        }

        /// <summary>
        /// ObtenerTodosPaginado(int) labels a row Provision when this is 1 and Compra for any other
        /// value. Agregar does not insert it; ActualizarProvision sets it.
        /// </summary>
        private int pprovision;

        public int provision
        {
            get { return pprovision; }
            set { pprovision = value; }
        }
        
        /// <summary>
        /// Leaves every field at its type default (null strings, zero numbers, DateTime.MinValue),
        /// for callers that fill the properties themselves before Agregar.
        /// </summary>
        public Retencionp()
		{
		}

        /// <summary>
        /// Loads the row for this code and company. If RegistroTabla returns null, every field is
        /// reset to an empty string or zero and fecha to 01/01/1901. Either way, claveacc and
        /// codcorrelativo are not read.
        /// </summary>
        public Retencionp(int codRetencion,int codempresa)
		{
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            DataRow drTabla = objDB.RegistroTabla("SELECT  codRetencion,nroretencion,codproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,codempresa,total,[status],nroautorizacion,nrodoc,provision from Retencionp where codRetencion=" + codRetencion.ToString()+" and codempresa="+codempresa.ToString());

            if (drTabla != null)
            {
                pcodRetencion = int.Parse(drTabla["codRetencion"].ToString());
                pnroretencion = drTabla["nroretencion"].ToString();
                pcodproveedor = drTabla["codproveedor"].ToString();
                // A NULL fecha becomes an empty string through ToString and maps to 01/01/1901,
                // the same placeholder used when no row is found. That literal parses the same
                // whether the culture puts day or month first.
                if ((drTabla["fecha"].ToString()) == "") pfecha = Convert.ToDateTime("01/01/1901"); else
                    pfecha = Convert.ToDateTime(drTabla["fecha"].ToString());
                pdescripcion = drTabla["descripcion"].ToString();
                ptipodocaso = drTabla["tipodocaso"].ToString();
                // int.Parse and double.Parse throw on an empty string, so these columns must hold
                // values in the row. double.Parse reads the text with the same culture that
                // ToString used to produce it.
                pnumerodocaso = int.Parse(drTabla["numerodocaso"].ToString());
                pcodpago = int.Parse(drTabla["codpago"].ToString());
                pcodempresa = int.Parse(drTabla["codempresa"].ToString());
                ptotal = double.Parse(drTabla["total"].ToString());
                pstatus = drTabla["status"].ToString();
                pnroautorizacion = drTabla["nroautorizacion"].ToString();
                pnrodoc = drTabla["nrodoc"].ToString();
                pprovision = int.Parse(drTabla["provision"].ToString());
                return;
            }

            // No row was found, so each field gets a fixed empty value instead of being left at
            // its type default.
            pcodRetencion = 0;
            pnroretencion = "";
            pcodproveedor = "";
            pfecha = Convert.ToDateTime("01/01/1901");
            pdescripcion = "";
            ptipodocaso = "";
            pnumerodocaso = 0;
            pcodpago = 0;
            pcodempresa = 0;
            ptotal = 0;
            pstatus = "";
            pnroautorizacion ="";
            pnrodoc = "";
            pprovision = 0;
            return;
		}

         /// <summary>
         /// Loads the retention tied to a purchase document number and ignores rows whose status is
         /// 'ANU'. A null number searches for an empty string. The query has no ORDER BY, so when
         /// several rows match, the SQL does not fix which one comes back.
         /// </summary>
         public Retencionp(string nrodoccompra,int codempresa)
		{
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            DataRow drTabla = objDB.RegistroTabla("SELECT  codRetencion,nroretencion,codproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,codempresa,total,[status],nroautorizacion,nrodoc,provision from Retencionp where [status]<>'ANU' and nrodoc='" + (nrodoccompra ?? "").Replace("'", "''") + "'  and codempresa="+codempresa.ToString());

            if (drTabla != null)
            {
                pcodRetencion = int.Parse(drTabla["codRetencion"].ToString());
                pnroretencion = drTabla["nroretencion"].ToString();
                pcodproveedor = drTabla["codproveedor"].ToString();
                if ((drTabla["fecha"].ToString()) == "") pfecha = Convert.ToDateTime("01/01/1901"); else
                    pfecha = Convert.ToDateTime(drTabla["fecha"].ToString());
                pdescripcion = drTabla["descripcion"].ToString();
                ptipodocaso = drTabla["tipodocaso"].ToString();
                pnumerodocaso = int.Parse(drTabla["numerodocaso"].ToString());
                pcodpago = int.Parse(drTabla["codpago"].ToString());
                pcodempresa = int.Parse(drTabla["codempresa"].ToString());
                ptotal = double.Parse(drTabla["total"].ToString());
                pstatus = drTabla["status"].ToString();
                pnroautorizacion = drTabla["nroautorizacion"].ToString();
                pnrodoc = drTabla["nrodoc"].ToString();
                pprovision = int.Parse(drTabla["provision"].ToString());
                return;
            }

            pcodRetencion = 0;
            pnroretencion = "";
            pcodproveedor = "";
            pfecha = Convert.ToDateTime("01/01/1901");
            pdescripcion = "";
            ptipodocaso = "";
            pnumerodocaso = 0;
            pcodpago = 0;
            pcodempresa = 0;
            ptotal = 0;
            pstatus = "";
            pnroautorizacion ="";
            pnrodoc = "";
            pprovision = 0;
            return;
		}

        /// <summary>
        /// Returns how many rows the company has. The count is 0 when it has none.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionp where codempresa="+codempresa.ToString())["cantreg"].ToString());
        }

        /// <summary>
        /// Lists all of the company's rows in ascending code order. The provider name is taken from
        /// proveedor as descripcionproveedor, and it is NULL when no provider matches.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("SELECT codRetencion,codproveedor,(select top 1 nombre from proveedor where proveedor.codproveedor=Retencionp.codproveedor and proveedor.codempresa=Retencionp.codempresa ) as descripcionproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,total,[status],nroautorizacion,nrodoc FROM Retencionp where  codempresa="+codempresa.ToString()+" order by codRetencion" );
        }

        /// <summary>
        /// Returns as a DataTable every row with this code and company. Unlike the constructors, it
        /// includes nroretencion and nroautorizacion but leaves out provision.
        /// </summary>
        public DataTable Top1(int retencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("SELECT [codRetencion],[codproveedor],[fecha],[descripcion],nroretencion,nroautorizacion,[tipodocaso],[numerodocaso],total,[codpago], [status],nrodoc FROM RetencionP where codRetencion=" + retencion + " and codempresa=" + codempresa);
        }

        /// <summary>
        /// Search box query that returns at most 50 rows, newest code first. A row matches when the
        /// criterion appears inside its code, its description, its provider code, its provider name
        /// or its date formatted as dd/mm/yyyy (style 103). For example, the criterion "05/2023"
        /// matches every date in May 2023.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("SELECT top 50 codRetencion,codproveedor,(select top 1 nombre from proveedor where proveedor.codproveedor=p.codproveedor and proveedor.codempresa=p.codempresa ) as descripcionproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,total,[status],nroautorizacion,nrodoc FROM Retencionp p where (codRetencion like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%' or  ( (select top 1 nombre from proveedor c where c.codempresa= p.codempresa and c.codproveedor= p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or  convert(varchar, fecha, 103) like '%" + criterio.Replace("'", "''") + "%') and codempresa=" + codempresa.ToString()+ " order by codRetencion desc");
        }

        /// <summary>
        /// Builds a report of each retention with its authorization date from
        /// t_facturacionestadodocto, or '' when there is none. The receiver's name, RUC and e-mail
        /// are read from Cliente by matching codcliente to the retention's codproveedor.
        /// </summary>
        public DataTable ListadoRetenciones(int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("select Fecha as 'Fecha Emisión',NroAutorizacion,ISNULL((select FechaAutorizacion from t_facturacionestadodocto where TipoOp=3 and codempresa=" + codempresa.ToString() + " and IdDoc=codretencion),'') as 'Fecha Autorizacion'," +
                                "(select top 1 NOmbre from Cliente where codempresa=" + codempresa.ToString() + " and codcliente=codproveedor) as Receptor ," +
                                "(select top 1 ruc from Cliente where codempresa=" + codempresa.ToString() + " and codcliente=codproveedor) as 'RUC CI' ," +
                                "(select top 1 correoelectronico from Cliente where codempresa=" + codempresa.ToString() + " and codcliente=codproveedor) as 'Correo Receptor' from RetencionP " +
                                " where codempresa= " + codempresa.ToString());
        }

        public DataTable ObtenerTodosPaginado( int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // Provision = 1 is shown as 'Provision' and everything else as 'Compra'. The columns
            // get display names such as Codigo, Proveedor and Factura.
            return objDB.DatosTabla("select codRetencion as Codigo,(select top 1 nombre from Proveedor c where c.codproveedor=Retencionp.codproveedor and Retencionp.codempresa= c.codempresa) as Proveedor,nroretencion as Retención,nrodoc as Factura,Fecha,[Status],Total,case when Provision=1 then 'Provision' else 'Compra' end as 'Tipo' from RetencionP where codempresa=" + codempresa.ToString()+"order by codRetencion desc");
        }
        /// <summary>
        /// Computes the page count from strsql, then gets the requested page from a stored
        /// procedure that receives strsql2. strsql is placed right before "codempresa=", so it must
        /// be empty or end in a connector, for example "status='' and ".
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // The formula (count-1)/size + 1 uses SQL integer division. With 25 rows and 10 per
            // page it gives 24/10 + 1 = 3. With 0 rows, -1/10 truncates to 0, so it still reports
            // 1 page.
            DataRow drTabla = objDB.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Retencionp where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(drTabla["totalpaginas"].ToString());
            return objDB.DatosTabla("exec spRislrcppaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// True when at least one row has this code and company.
        /// </summary>
        public bool ExisteReg(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            if (int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionp where codRetencion=" + codRetencion.ToString()+" and codempresa="+codempresa.ToString())["cantreg"].ToString()) > 0) return true; else return false;
        }

        /// <summary>
        /// True when any row of the company uses this codcorrelativo. A null serie is searched as
        /// an empty string.
        /// </summary>
        public bool ExisteRegSer(string serie, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            if (int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionp where codcorrelativo='" + (serie ?? "").Replace("'", "''") +"' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0) return true; else return false;
        }

        /// <summary>
        /// Unlike the nrodoc constructor, this count also includes annulled rows, so a document
        /// whose only retention is 'ANU' still returns true.
        /// </summary>
        public bool ExisteRegCommp(string nrodoccompra, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            if (int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionp where nrodoc='" + (nrodoccompra ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0) return true; else return false;
        }

        /// <summary>
        /// Counts only rows whose status is not 'ANU', so a payment whose retentions were all
        /// annulled returns false.
        /// </summary>
        public bool ExisteRegPagoRelacionado(int codpago, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            if (int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionp where codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString()+" and status<>'ANU' ")["cantreg"].ToString()) > 0) return true; else return false;
        }

        /// <summary>
        /// Inserts the current field values as a new row. status and provision are not in the
        /// column list, so they take whatever the table supplies.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // pnroretencion and pdescripcion are used without a null fallback, so they must be
            // set. fecha is written as yyyyMMdd to keep its text independent of the culture. In
            // total, a decimal comma becomes a dot, so 12,5 is sent as 12.5.
            string strsql =" INSERT INTO [dbo].[Retencionp] ([codRetencion],[nroretencion],[fecha],[descripcion],[tipodocaso],[numerodocaso],[codpago],[codempresa],[codproveedor],total,nroautorizacion,codcorrelativo,nrodoc,claveacc)  values (" + pcodRetencion.ToString() + ",'" + pnroretencion.Replace("'", "''") + "','"+ pfecha.ToString("yyyyMMdd") +"','" + pdescripcion.Replace("'", "''") + "','"+(ptipodocaso ?? "").Replace("'", "''")+"'," + pnumerodocaso.ToString() + "," + pcodpago.ToString() + "," + pcodempresa.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "'," + ptotal.ToString().Replace(",",".") + ",'"+(pnroautorizacion ?? "").Replace("'", "''")+"','"+(pcodcorrelativo ?? "").Replace("'", "''")+"','"+(pnrodoc ?? "").Replace("'", "''")+"','"+this.claveacc.Replace ("'","''") +"')";
            objDB.ActualizarTabla(strsql);
        } 

        /// <summary>
        /// Returns one more than the company's highest codRetencion, or 1 when the company has no
        /// rows. For example, if the highest code is 41, it returns 42.
        /// </summary>
        public int ObtenerNumero(string tipodoc,int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return int.Parse(objDB.RegistroTabla("declare @numero int=0 " +
                "set @numero= isnull((select top 1 codRetencion from retencionP where codempresa= " + codempresa.ToString() +" order by codRetencion desc),0) " +
                "select @numero+1 ")[0].ToString());
        }

        /// <summary>
        /// Returns the first series code that is marked usar = 1 for this document type in
        /// CorreFactClasica and that also exists in Serie. If nothing matches, it returns the fixed
        /// value R001001.
        /// </summary>
        public string ObtenerTipoCorrelativo(string tipodoc,int codempresa)
        {
			DBAccess.DBDatos objDB = new DBAccess.DBDatos();
			DataRow drTabla = objDB.RegistroTabla("select top 1 co.codSerie from CorreFactClasica c, Serie co where c.codempresa= "+codempresa.ToString()+" and c.coddoc= '"+(tipodoc ?? "").Replace("'", "''")+"' and usar = 1 and c.codempresa= co.codempresa and c.codcorrelativo= co.codSerie");
			
			if(drTabla == null)
			{
                return "R001001";
			} 
			
			return drTabla[0].ToString();
        }

        /// <summary>
        /// Asks a stored procedure where a code falls in the paged listing. Column 0 of the result
        /// is taken as the page and column 1 as the row.
        /// </summary>
        public void ObtenerPosicion(int codfactura,int codempresa,int registrospagina,out int pagina,out int fila)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            DataRow drTabla = objDB.RegistroTabla("exec dbo.spRislrcpUbicacionPaginado "+codempresa.ToString()+ ","+codfactura.ToString()+ "," + registrospagina.ToString());
            pagina = int.Parse(drTabla[0].ToString());
            fila = int.Parse(drTabla[1].ToString());
        }


        /// <summary>
        /// Rewrites the row identified by the current codRetencion and codempresa. The WHERE clause
        /// uses the same values that the SET clause assigns, so this method cannot move a row to
        /// another key. It leaves status, claveacc, codcorrelativo and provision untouched.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = " update Retencionp set codRetencion= " + pcodRetencion.ToString() + ", nroretencion= '" + pnroretencion.Replace("'", "''") + "', fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "',tipodocaso='" + (ptipodocaso ?? "").Replace("'", "''") + "',numerodocaso=" + pnumerodocaso.ToString()+",codpago=" + pcodpago.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "', total= " + ptotal.ToString().Replace(",",".") + ",nroautorizacion='"+(pnroautorizacion ?? "").Replace("'", "''")+"',nrodoc='"+(pnrodoc ?? "").Replace("'", "''")+"' where codRetencion=" + pcodRetencion.ToString() + " and codempresa=" + pcodempresa.ToString();
            objDB.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Changes only nroautorizacion, keyed by the loaded code and company. pnroautorizacion
        /// must not be null.
        /// </summary>
        public void ActualizaClaveAcceso()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = " update Retencionp set nroautorizacion= '" + pnroautorizacion.Replace("'", "''") + "' where codRetencion=" + pcodRetencion.ToString() + " and codempresa=" + pcodempresa.ToString();
            objDB.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Deletes the row by key. This class does not touch RetencionpDetalle rows here.
        /// </summary>
        public void Eliminar(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = "Delete Retencionp where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString();
            objDB.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Runs the stored procedure through RegistroTabla and discards the returned row.
        /// </summary>
        public void AnularRislrcp(int codRetencion,int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            objDB.RegistroTabla("exec dbo.spAnularRislrcp "+ codRetencion.ToString()+", "+ codempresa.ToString()+" ");
        }
        public void AnularRislrcp_Revertir(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            objDB.RegistroTabla("exec dbo.spAnularRetencioncP_Revertir " + codRetencion.ToString() + ", " + codempresa.ToString() + " ");
        }

         /// <summary>
         /// Returns the nroretencion of the row with the latest fechainc, or "0" when the company
         /// has no rows.
         /// </summary>
         public string Obtenerultimonumero(int codempresa)
        {
			DBAccess.DBDatos objDB = new DBAccess.DBDatos();
			DataRow drTabla = objDB.RegistroTabla("select top 1 nroretencion from Retencionp c where c.codempresa= "+codempresa.ToString()+"  order by fechainc desc");
			
			if(drTabla == null)
			{
				return "0";
			} 
			
			return drTabla[0].ToString();
        }

          /// <summary>
          /// Updates only nrodoc, keyed by the loaded code and company. A null value is stored as
          /// an empty string.
          /// </summary>
          public void ModificarNroDoc()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = " update Retencionp set nrodoc='" + (pnrodoc ?? "").Replace("'", "''") + "' where codRetencion=" + pcodRetencion.ToString() + " and codempresa=" + pcodempresa.ToString();
            objDB.ActualizarTabla(strsql);
        }

          /// <summary>
          /// Sets status on every row of the company whose nroautorizacion equals the given key.
          /// Unlike the overload at the end of the class, it is keyed by authorization text rather
          /// than by code.
          /// </summary>
          public void ActualizarStatusSRI(string status, string clave, int codempresa)
          {
              DBAccess.DBDatos objDB = new DBAccess.DBDatos();
              string strsql = "update Retencionp set [status]= '" + (status ?? "").Replace("'", "''") + "' where nroautorizacion='" + (clave ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
              objDB.ActualizarTabla(strsql);
          }

          /// <summary>
          /// Only this method writes the provision column. Neither Agregar nor Modificar includes
          /// it.
          /// </summary>
          public void ActualizarProvision(int esProvision, int codRetencion, int codempresa)
          {
              DBAccess.DBDatos objDB = new DBAccess.DBDatos();
              string strsql = "update Retencionp set provision= " + esProvision.ToString() + " where codempresa=" + codempresa.ToString()+" and codRetencion="+codRetencion.ToString();
              objDB.ActualizarTabla(strsql);
          }

          /// <summary>
          /// Gives a retention a new series and number, clears its status, and stores the same
          /// nroautorizacion string as both claveacc and nroautorizacion. serie, retencion and
          /// nroautorizacion must not be null.
          /// </summary>
          public void ActualizarRetencion(int codretencion,int codempresa, string serie, string retencion,string nroautorizacion)
          {
              DBAccess.DBDatos objDB = new DBAccess.DBDatos();
              string strsql = "update Retencionp set codcorrelativo='" + serie.Replace("'", "''") + "',[status]='',nroretencion='" + retencion.Replace("'", "''") + "',claveacc='" + nroautorizacion.Replace("'", "''") + "',nroautorizacion ='"+nroautorizacion.Replace("'", "''")+"' where codRetencion=" + codretencion.ToString() + " and codempresa=" + codempresa.ToString();
              objDB.ActualizarTabla(strsql);

              // The detail rows get the same new nroretencion, but only when codempresa is greater
              // than -1.
              if (codempresa >- 1)
              {
                  strsql = "update RetencionpDetalle set nroretencion='" + retencion.Replace("'", "''") + "' where codRetencion=" + codretencion.ToString() + " and codempresa=" + codempresa.ToString();
                  objDB.ActualizarTabla(strsql);
              }
          }



          /// <summary>
          /// Runs the stored procedure spRetencionP_AnuladaGuardada for this retention through
          /// ActualizarTabla.
          /// </summary>
          public void RetencionAnulada(int codretencion, int codempresa)
          {
              DBAccess.DBDatos objDB = new DBAccess.DBDatos();
              string strsql = " exec spRetencionP_AnuladaGuardada " + codretencion.ToString() + "," + codempresa.ToString();
              objDB.ActualizarTabla(strsql);
          }

          /// <summary>
          /// Both stored procedures run before ActualizarRetencion, so they see the row with its
          /// old series, number and key. ActualizarRetencion then overwrites those values and
          /// clears status.
          /// </summary>
          public void CorregirRetencion(int codRetencion, int codempresa, string nuevaSerie, string nuevoNroRetencion, string nuevaClaveAcceso)
          {
              RetencionAnulada(codRetencion, codempresa);
              AnularRislrcp(codRetencion, codempresa);
              ActualizarRetencion(codRetencion, codempresa, nuevaSerie,nuevoNroRetencion, nuevaClaveAcceso);
          }

        /// <summary>
        /// Passes the adjustment to a stored procedure with a decimal comma turned into a dot. For
        /// example, -3,75 is sent as -3.75.
        /// </summary>
        public void AjustarSaldoDocumcp( int codempresa, int numeroDocumento, string tipodoc, double ajusteSaldo)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string as_ajusteSaldo = ajusteSaldo.ToString().Replace(",", ".");
            string strSql = "EXEC spAjustarSaldoDocumcp " + codempresa.ToString() + "," + numeroDocumento.ToString() + " ,'" + (tipodoc ?? "").Replace("'", "''") + "'," + as_ajusteSaldo;
            objDB.ActualizarTabla(strSql);
        }

        /// <summary>
        /// This method and the others named ConTransaccion send the same statements as their
        /// counterparts, but through ActualizarTablaTransaccion instead of ActualizarTabla or
        /// RegistroTabla.
        /// </summary>
        public void RetencionAnuladaConTransaccion(int codretencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = " exec spRetencionP_AnuladaGuardada " + codretencion.ToString() + "," + codempresa.ToString();
            objDB.ActualizarTablaTransaccion(strsql);
        }

        public void AnularRislrcpConTransaccion(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = "exec dbo.spAnularRislrcp " + codRetencion.ToString() + ", " + codempresa.ToString();
            objDB.ActualizarTablaTransaccion(strsql);
        }

        public void ActualizarRetencionConTransaccion(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = "update Retencionp set codcorrelativo='" + serie.Replace("'", "''") + "',[status]='',nroretencion='" + retencion.Replace("'", "''") + "',claveacc='" + nroautorizacion.Replace("'", "''") + "',nroautorizacion ='" + nroautorizacion.Replace("'", "''") + "' where codRetencion=" + codretencion.ToString() + " and codempresa=" + codempresa.ToString();
            objDB.ActualizarTablaTransaccion(strsql);

            if (codempresa > -1)
            {
                strsql = "update RetencionpDetalle set nroretencion='" + retencion.Replace("'", "''") + "' where codRetencion=" + codretencion.ToString() + " and codempresa=" + codempresa.ToString();
                objDB.ActualizarTablaTransaccion(strsql);
            }
        }

        /// <summary>
        /// Same order as CorregirRetencion: mark as annulled, annul, then rewrite the series,
        /// number and key. Every step goes through ActualizarTablaTransaccion.
        /// </summary>
        public void CorregirRetencionConTransaccion(int codRetencion, int codempresa, string nuevaSerie, string nuevoNroRetencion, string nuevaClaveAcceso)
        {
            RetencionAnuladaConTransaccion(codRetencion, codempresa);
            AnularRislrcpConTransaccion(codRetencion, codempresa);
            ActualizarRetencionConTransaccion(codRetencion, codempresa, nuevaSerie, nuevoNroRetencion, nuevaClaveAcceso);
        }

        public void AjustarSaldoDocumcpConTransaccion( int codempresa, int numeroDocumento, string tipodoc, double ajusteSaldo)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string as_ajusteSaldo = ajusteSaldo.ToString().Replace(",", ".");

            string strSql = "EXEC spAjustarSaldoDocumcp " + codempresa.ToString() + "," + numeroDocumento.ToString() + " ,'" + (tipodoc ?? "").Replace("'", "''") + "'," + as_ajusteSaldo;
            objDB.ActualizarTablaTransaccion(strSql);
        }

        /// <summary>
        /// True when the company already uses this nroretencion, including in annulled rows.
        /// </summary>
        public bool ExisteRegRetencion(string retencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            if (int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionP where nroretencion='" + (retencion ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0) return true; else return false;
        }

        /// <summary>
        /// Same check, but the row with code excepto is left out. This lets a record being edited
        /// keep its own number without the number counting as taken.
        /// </summary>
        public bool ExisteRegRetencion(string retencion, int codempresa, int excepto)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            if (int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionP where nroretencion='" + (retencion ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + " and codRetencion <> "+ excepto.ToString())["cantreg"].ToString()) > 0) return true; else return false;
        }

        /// <summary>
        /// Returns the provider's e-mail, or '' when the provider has none. Returns "0" when the
        /// retention row itself is not found.
        /// </summary>
        public string ObtenerCorreoCliente(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            DataRow drTabla = objDB.RegistroTabla("select (select isnull((correoelectronico),'') from Proveedor where codempresa=RetencionP.codempresa and RetencionP.codproveedor=Proveedor.codproveedor) from RetencionP where codempresa= "
                + codempresa.ToString() + " and codRetencion= " + codRetencion.ToString());

            if (drTabla == null)
            {
                return "0";
            }

            return drTabla[0].ToString();
        }

        /// <summary>
        /// Returns the first column from spDevuelveCorreoSujetoRetencion, or "0" when the procedure
        /// returns no row.
        /// </summary>
        public string ObtenerCorreoSujetoRetenido(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            DataRow drTabla = objDB.RegistroTabla(" exec spDevuelveCorreoSujetoRetencion "
                + codRetencion.ToString() + "," + codempresa.ToString()); 

            if (drTabla == null)
            {
                return "0";
            }

            return drTabla[0].ToString();
        }

        public DataTable InfoSerie_TipoFacturacion(int codfactura, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // The series code is made from characters 1-3 and 5-7 of nroretencion, skipping the
            // fourth. For example, "001-002-000000123" looks up series "001002". The authorization
            // date is matched on d_claveAcceso and is '' when none is found.
            return objDB.DatosTabla("select nroautorizacion,(select tipofacturacion from serie where codserie=SUBSTRING(nroretencion,1,3)+SUBSTRING(nroretencion,5,3) and codempresa=RetencionP.codempresa) as tipofacturacion " +
                                    ",isnull((Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso =RetencionP.nroautorizacion and codempresa="+codempresa.ToString()+"),'') as fechaAutorizacion " +
                                    " from RetencionP where codempresa=" + codempresa.ToString() + " and codRetencion=" + codfactura.ToString()+" ");
        }

        public DataTable InfoSerie_TipoFacturacionTEMPORAL(int codfactura, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // The same query as InfoSerie_TipoFacturacion, but it reads RetencionPTEMP instead of
            // RetencionP.
            return objDB.DatosTabla("select nroautorizacion,(select tipofacturacion from serie where codserie=SUBSTRING(nroretencion,1,3)+SUBSTRING(nroretencion,5,3) and codempresa=RetencionPTEMP.codempresa) as tipofacturacion " +
                                    ",isnull((Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso =RetencionPTEMP.nroautorizacion and codempresa=" + codempresa.ToString() + "),'') as fechaAutorizacion " +
                                    " from RetencionPTEMP where codempresa=" + codempresa.ToString() + " and codRetencion=" + codfactura.ToString() + " ");
        }

        /// <summary>
        /// Sets status on one retention chosen by its code, unlike the overload above that matches
        /// on nroautorizacion.
        /// </summary>
        public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = "update RetencionP set [status]= '" + (status ?? "").Replace("'", "''") + "' where codRetencion=" + codnotacredito.ToString() + " and codempresa=" + codempresa.ToString();
            objDB.ActualizarTabla(strsql);
        }
    }
    #endregion
}
