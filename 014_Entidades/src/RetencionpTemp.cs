/*
 * Maps rows of the RetencionpTemp table to an object, with every read and write scoped by a
 * company code, and runs each query as SQL text built by concatenation and passed to a DBDatos
 * instance that the method creates itself. The two loading constructors copy one row into the
 * private fields, and Agregar and Modificar write those fields back. The other methods are
 * stand-alone counts, listings, lookups or narrow updates keyed mostly by codRetencion plus
 * codempresa. Text values are quoted by doubling single quotes, dates are written as yyyyMMdd and
 * totals with a dot as decimal separator, so the SQL literals do not depend on the current
 * culture.
 */
using System;
using System.Data;
using DBAccess;
using System.Data.SqlClient;

namespace Entidades
{
    public class RetencionpTemp
    {

        /// <summary>
        /// Together with pcodempresa this forms the key that the loaders, updates and deletes
        /// filter on.
        /// </summary>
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


        /// <summary>
        /// Stored as a double and written to SQL by Agregar and Modificar after swapping a comma
        /// decimal separator for a dot.
        /// </summary>
        private double ptotal;
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }


        /// <summary>
        /// Several queries skip rows whose status is 'ANU', ActualizarRetencion resets it to an
        /// empty string, and ActualizarStatusSRI overwrites it.
        /// </summary>
        private string pstatus;
        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }

        /// <summary>
        /// ActualizarStatusSRI matches this value against its clave argument, and
        /// InfoSerie_TipoFacturacion matches it against d_claveAcceso.
        /// </summary>
        private string pnroautorizacion;
        public string nroautorizacion
        {
            get { return pnroautorizacion; }
            set { pnroautorizacion = value; }
        }




        /// <summary>
        /// Neither loading constructor selects this column, so after loading it stays null until
        /// set; Agregar writes it and ExisteRegSer searches on it.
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
        /// Not loaded by either constructor; Agregar calls Replace on it directly, so it must be
        /// set before Agregar runs.
        /// </summary>
        private string pclaveacc;
        public string claveacc
        {
            get { return pclaveacc; }
            set { pclaveacc = value; }
        }

        /// <summary>
        /// ObtenerTodosPaginado shows a value of 1 as 'Provision' and any other value as 'Compra';
        /// ActualizarProvision changes it.
        /// </summary>
        private int pprovision;
        public int provision
        {
            get { return pprovision; }
            set { pprovision = value; }
        }



        /// <summary>
        /// Instancia a la clase RetencionpTemp
        /// </summary>
        public RetencionpTemp()
        {
        }

        /// <summary>
        /// Recupera los datos de una clase
        /// </summary>
        /// <param name="codRetencion">codRetencion de la clase a recuperar</param>
        public RetencionpTemp(int codRetencion, int codempresa)
        {
            // Loads by the numeric key; when no row comes back every loaded field is reset to
            // empty text, zero or a fixed default date instead of being left unset.
            DBDatos cnn = new DBDatos();
            DataRow fila = cnn.RegistroTabla("SELECT  codRetencion,nroretencion,codproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,codempresa,total,[status],nroautorizacion,nrodoc,provision from RetencionpTemp where codRetencion=" + codRetencion + " and codempresa=" + codempresa);

            if (fila != null)
            {
                pcodRetencion = Int32.Parse(fila["codRetencion"].ToString());
                pnroretencion = fila["nroretencion"].ToString();
                pcodproveedor = fila["codproveedor"].ToString();

                // A database NULL converts to an empty string through ToString, so a missing date
                // gets the same fixed date the not-found branch uses.
                if (fila["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(fila["fecha"].ToString());
                }



                pdescripcion = fila["descripcion"].ToString();
                ptipodocaso = fila["tipodocaso"].ToString();
                // Integer and double columns are read by parsing their text form, so these columns
                // are expected to hold values that parse in the current culture.
                pnumerodocaso = Int32.Parse(fila["numerodocaso"].ToString());
                pcodpago = Int32.Parse(fila["codpago"].ToString());
                pcodempresa = Int32.Parse(fila["codempresa"].ToString());
                ptotal = Double.Parse(fila["total"].ToString());
                pstatus = fila["status"].ToString();
                pnroautorizacion = fila["nroautorizacion"].ToString();
                pnrodoc = fila["nrodoc"].ToString();
                pprovision = Int32.Parse(fila["provision"].ToString());
            }
            else
            {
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
                pnroautorizacion = "";
                pnrodoc = "";
                pprovision = 0;
            }
        }

        /// <summary>
        /// Recupera los datos de una clase
        /// </summary>
        /// <param name="nrodoccompra">nrodoc de la clase a recuperar</param>
        public RetencionpTemp(string nrodoccompra, int codempresa)
        {
            // Same field mapping as the numeric-key constructor, but it searches by nrodoc and
            // ignores rows with status 'ANU', unlike ExisteRegCommp, which counts them.
            DBDatos cnn = new DBDatos();
            DataRow fila = cnn.RegistroTabla("SELECT  codRetencion,nroretencion,codproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,codempresa,total,[status],nroautorizacion,nrodoc,provision from RetencionpTemp where [status]<>'ANU' and nrodoc='" + Escapar(nrodoccompra) + "' and codempresa=" + codempresa);

            if (fila != null)
            {
                pcodRetencion = Int32.Parse(fila["codRetencion"].ToString());
                pnroretencion = fila["nroretencion"].ToString();
                pcodproveedor = fila["codproveedor"].ToString();

                if (fila["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(fila["fecha"].ToString());
                }


                pdescripcion = fila["descripcion"].ToString();
                ptipodocaso = fila["tipodocaso"].ToString();
                pnumerodocaso = Int32.Parse(fila["numerodocaso"].ToString());
                pcodpago = Int32.Parse(fila["codpago"].ToString());
                pcodempresa = Int32.Parse(fila["codempresa"].ToString());
                ptotal = Double.Parse(fila["total"].ToString());
                pstatus = fila["status"].ToString();
                pnroautorizacion = fila["nroautorizacion"].ToString();
                pnrodoc = fila["nrodoc"].ToString();
                pprovision = Int32.Parse(fila["provision"].ToString());
            }
            else
            {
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
                pnroautorizacion = "";
                pnrodoc = "";
                pprovision = 0;
            }
        }

        public int CantReg(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            // Counts every row of the company whatever its status.
            return Int32.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpTemp where codempresa=" + codempresa)["cantreg"].ToString());


        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos mibd = new DBDatos();
            // The supplier name comes from a correlated subquery that takes the first matching
            // Proveedor row for the same supplier code and company; results are ordered by
            // ascending codRetencion.
            return mibd.DatosTabla("SELECT codRetencion,codproveedor,(select top 1 nombre from proveedor where proveedor.codproveedor=RetencionpTemp.codproveedor and proveedor.codempresa=RetencionpTemp.codempresa ) as descripcionproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,total,[status],nroautorizacion,nrodoc FROM RetencionpTemp where  codempresa=" + codempresa + " order by codRetencion");
        }


        public DataTable Top1(int retencion, int codempresa)
        {
            DBDatos ddb = new DBDatos();
            // Returns the row for one key as a DataTable and includes nroretencion and
            // nroautorizacion, which ObtenerTodos leaves out.
            return ddb.DatosTabla("SELECT [codRetencion],[codproveedor],[fecha],[descripcion],nroretencion,nroautorizacion,[tipodocaso],[numerodocaso],total,[codpago], [status],nrodoc FROM RetencionpTemp where codRetencion=" + retencion + " and codempresa=" + codempresa);
        }

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos j = new DBDatos();
            // Returns at most 50 rows, newest code first, where criterio appears as a substring of
            // the code, description, supplier code, supplier name or the date in style 103 text
            // (day/month/year). Percent signs or underscores in criterio still act as LIKE
            // wildcards, and criterio must not be null because Replace is called on it.
            return j.DatosTabla("SELECT top 50 codRetencion,codproveedor,(select top 1 nombre from proveedor where proveedor.codproveedor=p.codproveedor and proveedor.codempresa=p.codempresa ) as descripcionproveedor,fecha,descripcion,tipodocaso,numerodocaso,codpago,total,[status],nroautorizacion,nrodoc FROM RetencionpTemp p where (codRetencion like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecha, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa + " order by codRetencion desc");
        }
        public DataTable ListadoRetenciones(int codempresa)
        {
            DBDatos j = new DBDatos();
            // Receiver name, RUC and email come from the Cliente table, matched with codcliente
            // equal to the retention's codproveedor, and the authorization date from
            // t_facturacionestadodocto, becoming an empty string when no row is found.
            return j.DatosTabla("select Fecha as 'Fecha Emisión',NroAutorizacion,ISNULL((select FechaAutorizacion from t_facturacionestadodocto where TipoOp=3 and codempresa=" + codempresa + " and IdDoc=codretencion),'') as 'Fecha Autorizacion',(select top 1 NOmbre from Cliente where codempresa=" + codempresa + " and codcliente=codproveedor) as Receptor ,(select top 1 ruc from Cliente where codempresa=" + codempresa + " and codcliente=codproveedor) as 'RUC CI' ,(select top 1 correoelectronico from Cliente where codempresa=" + codempresa + " and codcliente=codproveedor) as 'Correo Receptor' from RetencionpTemp  where codempresa= " + codempresa);
        }
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            DBDatos mibd = new DBDatos();
            // Unlike the paged overload, this returns the full list at once with display column
            // headers, newest code first.
            return mibd.DatosTabla("select codRetencion as Codigo,(select top 1 nombre from Proveedor c where c.codproveedor=RetencionpTemp.codproveedor and RetencionpTemp.codempresa= c.codempresa) as Proveedor,nroretencion as Retención,nrodoc as Factura,Fecha,[Status],Total,case when Provision=1 then 'Provision' else 'Compra' end as 'Tipo' from RetencionpTemp where codempresa=" + codempresa + "order by codRetencion desc");
        }

        /// <summary>
        /// strsql is placed directly before the company condition, so it must be empty or a
        /// condition that ends in AND. strsql2 is passed, in single quotes, as the first argument
        /// of the paging procedure.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos mibd = new DBDatos();
            // Integer division rounds up the page count: 45 rows at 20 per page gives (45-1)/20+1
            // = 3, 40 rows gives 2, and an empty table gives (0-1)/20+1 = 1, so at least one page
            // is reported.
            DataRow fila = mibd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM RetencionpTemp where " + strsql + " codempresa=" + codempresa);
            totalpaginas = Int32.Parse(fila["totalpaginas"].ToString());

            return mibd.DatosTabla("exec spRislrcppaginadobusqueda '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }
        /// <summary>
        /// True when at least one row has this key, whatever its status.
        /// </summary>
        public bool ExisteReg(int codRetencion, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            if (Int32.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpTemp where codRetencion=" + codRetencion + " and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }
        public bool ExisteRegSer(string serie, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            if (Int32.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpTemp where codcorrelativo='" + Escapar(serie) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Counts annulled rows too, so it can return true when the nrodoc constructor finds
        /// nothing.
        /// </summary>
        public bool ExisteRegCommp(string nrodoccompra, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            if (Int32.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpTemp where nrodoc='" + Escapar(nrodoccompra) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Only rows whose status is not 'ANU' count as linked to the payment.
        /// </summary>
        public bool ExisteRegPagoRelacionado(int codpago, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            if (Int32.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpTemp where codpago=" + codpago + " and codempresa=" + codempresa + " and status<>'ANU' ")["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Inserts the current fields; status and provision are not supplied, so those columns get
        /// whatever the table gives them. pnroretencion, pdescripcion and claveacc call Replace
        /// directly and must be non-null, whereas values passed through Escapar may be null and
        /// become empty strings.
        /// </summary>
        public void Agregar()
        {
            DBDatos mibd = new DBDatos();
            // Example of the total conversion: in a culture whose decimal separator is a comma,
            // 1234.5 prints as 1234,5 and is sent as 1234.5.
            string sql = @" INSERT INTO [dbo].[RetencionpTemp] ([codRetencion],[nroretencion],[fecha],[descripcion],[tipodocaso],[numerodocaso],[codpago],[codempresa],[codproveedor],total,nroautorizacion,codcorrelativo,nrodoc,claveacc) 
 values (" + pcodRetencion + ",'" + pnroretencion.Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "','" + Escapar(ptipodocaso) + "'," + pnumerodocaso + "," + pcodpago + "," + pcodempresa + ",'" + Escapar(pcodproveedor) + "'," + ptotal.ToString().Replace(",", ".") + ",'" + Escapar(pnroautorizacion) + "','" + Escapar(pcodcorrelativo) + "','" + Escapar(pnrodoc) + "','" + claveacc.Replace("'", "''") + "')";

            mibd.ActualizarTabla(sql);
        }

        /// <summary>
        /// Returns the highest codRetencion of the company plus one, or 1 when the company has
        /// none; for a highest code of 57 it returns 58. tipodoc does not take part in the query.
        /// </summary>
        public int ObtenerNumero(string tipodoc, int codempresa)
        {
            DBDatos ddb = new DBDatos();
            return Int32.Parse(ddb.RegistroTabla("declare @numero int=0 set @numero= isnull((select top 1 codRetencion from RetencionpTemp where codempresa= " + codempresa + "  order by codRetencion desc),0) select @numero+1  ")[0].ToString());
        }

        /// <summary>
        /// Takes the first series code from a Serie row joined to a CorreFactClasica entry for this
        /// document type that has usar = 1; when nothing matches, the literal series code in the
        /// return line is used.
        /// </summary>
        public string ObtenerTipoCorrelativo(string tipodoc, int codempresa)
        {
            DBDatos ddb = new DBDatos();
            DataRow fila = ddb.RegistroTabla("select top 1 co.codSerie from CorreFactClasica c, Serie co where c.codempresa= " + codempresa + " and c.coddoc= '" + Escapar(tipodoc) + "' and usar = 1 and c.codempresa= co.codempresa and c.codcorrelativo= co.codSerie");
            if (fila == null)
                return "R001001";
            else
                return fila[0].ToString();
        }

        /// <summary>
        /// The stored procedure's first column is taken as the page and the second as the row
        /// within that page for the given record and page size.
        /// </summary>
        public void ObtenerPosicion(int codfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos cnn = new DBDatos();
            DataRow indice = cnn.RegistroTabla("exec dbo.spRislrcpUbicacionPaginado " + codempresa + "," + codfactura + "," + registrospagina);

            pagina = Int32.Parse(indice[0].ToString());
            fila = Int32.Parse(indice[1].ToString());

        }

        /// <summary>
        /// Actualiza una clase
        /// </summary>
        public void Modificar()
        {
            DBDatos mibd = new DBDatos();
            // Keyed on the current pcodRetencion and pcodempresa, which it also writes back
            // unchanged; status, codcorrelativo, claveacc and provision are not touched here.
            string sql = @" update RetencionpTemp set codRetencion= " + pcodRetencion + ", nroretencion= '" + pnroretencion.Replace("'", "''") + "', fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "',tipodocaso='" + Escapar(ptipodocaso) + "',numerodocaso=" + pnumerodocaso + ",codpago=" + pcodpago + ",codempresa=" + pcodempresa + ",codproveedor='" + Escapar(pcodproveedor) + "', total= " + ptotal.ToString().Replace(",", ".") + ",nroautorizacion='" + Escapar(pnroautorizacion) + "',nrodoc='" + Escapar(pnrodoc) + "' where codRetencion=" + pcodRetencion + " and codempresa=" + pcodempresa;
            mibd.ActualizarTabla(sql);

        }
        public void ActualizaClaveAcceso()
        {
            DBDatos mibd = new DBDatos();
            // Only nroautorizacion is written, from the current field, for the row with the
            // current key.
            string sql = @" update RetencionpTemp set nroautorizacion= '" + pnroautorizacion.Replace("'", "''") + "' where codRetencion=" + pcodRetencion + " and codempresa=" + pcodempresa;
            mibd.ActualizarTabla(sql);

        }

        /// <summary>
        /// Elimina una clase
        /// </summary>
        /// <param name="codRetencion">codRetencion de la clase a eliminar</param>
        /// <param name="codempresa">codempresa de la clase a eliminar</param>
        public void Eliminar(int codRetencion, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            // Removes only the header row in RetencionpTemp for this key.
            string sql = "Delete RetencionpTemp where codRetencion=" + codRetencion + " and codempresa=" + codempresa;
            conexion.ActualizarTabla(sql);
        }

        public void AnularRislrcp(int codRetencion, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            // Runs the procedure through RegistroTabla and discards whatever row it returns.
            conexion.RegistroTabla("exec dbo.spAnularRislrcp " + codRetencion + ", " + codempresa + " ");
        }

        public void AnularRislrcp_Revertir(int codRetencion, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            conexion.RegistroTabla("exec dbo.spAnularRetencioncP_Revertir " + codRetencion + ", " + codempresa + " ");
        }


        public string Obtenerultimonumero(int codempresa)
        {

            DBDatos dbd = new DBDatos();
            // Picks the nroretencion of the row with the latest fechainc for the company, or "0"
            // when the company has no rows.
            DataRow fila = dbd.RegistroTabla("select top 1 nroretencion from RetencionpTemp c where c.codempresa= " + codempresa + "  order by fechainc desc");

            if (fila == null)
                return "0";
            else
                return fila[0].ToString();
        }

        public void ModificarNroDoc()
        {
            DBDatos mibd = new DBDatos();
            string sql = @" update RetencionpTemp set nrodoc='" + Escapar(pnrodoc) + "' where codRetencion=" + pcodRetencion + " and codempresa=" + pcodempresa;
            mibd.ActualizarTabla(sql);

        }

        public void ActualizarStatusSRI(string status, string clave, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Can update several rows, since it matches every row of the company whose
            // nroautorizacion equals clave.
            string sql = "update RetencionpTemp set [status]= '" + Escapar(status) + "' where nroautorizacion='" + Escapar(clave) + "' and codempresa=" + codempresa;
            db.ActualizarTabla(sql);
        }

        public void ActualizarProvision(int esProvision, int codRetencion, int codempresa)
        {
            DBDatos db = new DBDatos();
            string sql = "update RetencionpTemp set provision= " + esProvision + " where codempresa=" + codempresa + " and codRetencion=" + codRetencion;
            db.ActualizarTabla(sql);
        }


        /// <summary>
        /// Assigns series and number to one retention: status is cleared to an empty string and the
        /// same nroautorizacion value is written to both claveacc and nroautorizacion.
        /// </summary>
        public void ActualizarRetencion(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion)
        {
            DBDatos db = new DBDatos();
            string sql = "update RetencionpTemp set codcorrelativo='" + Escapar(serie) + "',[status]='',nroretencion='" + Escapar(retencion) + "',claveacc='" + Escapar(nroautorizacion) + "',nroautorizacion ='" + Escapar(nroautorizacion) + "' where codRetencion=" + codretencion + " and codempresa=" + codempresa;
            db.ActualizarTabla(sql);

            // The detail rows are renumbered only for company codes of zero or more; with
            // codempresa -1 only the header update runs.
            if (codempresa > -1)
            {
                sql = "update RetencionpDetalle set nroretencion='" + Escapar(retencion) + "' where codRetencion=" + codretencion + " and codempresa=" + codempresa;
                db.ActualizarTabla(sql);
            }
        }

        public void RetencionAnulada(int codretencion, int codempresa)
        {
            DBDatos db = new DBDatos();
            // The procedure is run through ActualizarTabla, so no result is read back.
            string sql = "exec spRetencionP_AnuladaGuardada " + codretencion + "," + codempresa;
            db.ActualizarTabla(sql);
        }

        public bool ExisteRegRetencion(string retencion, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            if (Int32.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpTemp where nroretencion='" + Escapar(retencion) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same check, but it ignores the row whose codRetencion equals excepto; with excepto 12 a
        /// match found only on row 12 returns false.
        /// </summary>
        public bool ExisteRegRetencion(string retencion, int codempresa, int excepto)
        {
            DBDatos cnn = new DBDatos();
            if (Int32.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpTemp where nroretencion='" + Escapar(retencion) + "' and codempresa=" + codempresa + " and codRetencion <> " + excepto)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public string ObtenerCorreoCliente(int codRetencion, int codempresa)
        {
            DBDatos ddb = new DBDatos();
            // Returns "0" when the retention row is missing, and an empty string when no Proveedor
            // row matches or its email is null, since the outer NULL becomes an empty string
            // through ToString.
            DataRow fila = ddb.RegistroTabla("select (select isnull((correoelectronico),'') from Proveedor where codempresa=RetencionpTemp.codempresa and RetencionpTemp.codproveedor=Proveedor.codproveedor) from RetencionpTemp where codempresa= " + codempresa + " and codRetencion= " + codRetencion);

            if (fila == null)
                return "0";
            else
                return fila[0].ToString();

        }

        public DataTable InfoSerie_TipoFacturacion(int codfactura, int codempresa)
        {
            DBDatos ddb = new DBDatos();
            // The series code is rebuilt from characters 1-3 and 5-7 of nroretencion, so
            // "001-002-000000123" looks up series "001002"; codfactura is compared with
            // codRetencion.
            return ddb.DatosTabla("select nroautorizacion,(select tipofacturacion from serie where codserie=SUBSTRING(nroretencion,1,3)+SUBSTRING(nroretencion,5,3) and codempresa=RetencionpTemp.codempresa) as tipofacturacion ,isnull((Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso =RetencionpTemp.nroautorizacion and codempresa=" + codempresa + "),'') as fechaAutorizacion  from RetencionpTemp where codempresa=" + codempresa + " and codRetencion=" + codfactura + " ");
        }

        private static string Escapar(string valor)
        {
            // Doubles single quotes so the value can sit inside a SQL string literal; null comes
            // back as null, and string concatenation then turns it into an empty literal.
            return valor == null ? null : valor.Replace("'", "''");
        }

    }
}
